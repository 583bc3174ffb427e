/*
 * Carries the JSON body of a refund request. It is neither a table entity nor derived from
 * BaseEntity, so it has no id or audit fields and is only serialized.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// TotalAmount is an int, so the amount can only be a whole number, and 12.50 cannot be
    /// represented.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseRefundParameter
    {
        /// <summary>
        /// 商户退款单号，商户系统内部的退款单号，商户系统内部唯一。
        /// </summary>
        [JsonProperty(PropertyName = "refundTradeNo")]
        public string RefundTradeNo { get; set; }

        /// <summary>
        /// 商户支付单号，基于该单号执行退款。
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 退款原因。
        /// </summary>
        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; }

        /// <summary>
        /// 退款金额（元）。
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public int TotalAmount { get; set; }

        /// <summary>
        /// Written as marketRefundNo and given no meaning by this class.
        /// </summary>
        [JsonProperty(PropertyName = "marketRefundNo")]
        public string MarketRefundNo { get; set; }
    }
}
