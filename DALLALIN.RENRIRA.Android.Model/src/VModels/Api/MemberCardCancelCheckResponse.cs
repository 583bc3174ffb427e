using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员卡销卡校验响应
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class MemberCardCancelCheckResponse
    {
        /// <summary>
        /// 0成功，大于0失败
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string? Message { get; set; }

        /// <summary>
        /// 是否可以销卡：1可以，0不可以
        /// </summary>
        [JsonProperty(PropertyName = "isCancel")]
        public int IsCancel { get; set; }

        /// <summary>
        /// 扣款方式1金额，2比例
        /// </summary>
        [JsonProperty(PropertyName = "debitType")]
        public int DebitType { get; set; }

        /// <summary>
        /// debitType等于1时为实际扣款金额，等于2时为付款比例
        /// </summary>
        [JsonProperty(PropertyName = "debitValue")]
        public decimal DebitValue { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        [JsonProperty(PropertyName = "globalAmount")]
        public decimal GlobalAmount { get; set; }

        /// <summary>
        /// 扣除额
        /// </summary>
        [JsonProperty(PropertyName = "deductionAmount")]
        public decimal DeductionAmount { get; set; }

        /// <summary>
        /// 退款额
        /// </summary>
        [JsonProperty(PropertyName = "refundAmount")]
        public decimal RefundAmount { get; set; }
    }
}
