/*
 * A plain holder, with no serialization attributes, for one member payment's trade number, member,
 * total, memo and order status.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class MemberSmallChangePayEntity
    {
        public string TradeNo { get; set; }

        public string MemberId { get; set; }

        public decimal TotalAmount { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderPaymentStatus { get; set; }
    }
}
