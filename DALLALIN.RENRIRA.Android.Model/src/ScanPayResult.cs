/*
 * Holds a payment outcome as plain settable properties: a success flag, several identifier
 * strings, three decimal amounts, a PayChannelEnum channel, a pay time and a MemberCardPayEntity.
 * It has no serialization attributes or logic.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ScanPayResult
    {
        public string OnlinePayLogId { get; set; }

        public bool IsSucc { get; set; }

        public string TradeNo { get; set; }

        public string PayNo { get; set; }

        public decimal PaidAmount { get; set; }

        public decimal PlatformPaid { get; set; }

        public decimal PlatformDiscount { get; set; }

        public string PayType { get; set; }

        public PayChannelEnum PayChannel { get; set; }

        public string VoucherNo { get; set; }

        public string ChannelNo { get; set; }

        public string Subscribe { get; set; }

        public string BankType { get; set; }

        public string AccountName { get; set; }

        public string StatusDesc { get; set; }

        /// <summary>
        /// DateTime is a value type, so an unset PayTime is DateTime.MinValue.
        /// </summary>
        public DateTime PayTime { get; set; }

        public MemberCardPayEntity MemberCardPayEntity { get; set; }

    }
}
