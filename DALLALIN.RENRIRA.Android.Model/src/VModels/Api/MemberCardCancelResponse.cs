using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员卡销卡响应
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class MemberCardCancelResponse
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
        /// 流水号
        /// </summary>
        [JsonProperty(PropertyName = "subjectId")]
        public string? SubjectId { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        [JsonProperty(PropertyName = "globalAmount")]
        public decimal GlobalAmount { get; set; }

        /// <summary>
        /// 扣除额
        /// </summary>
        [JsonProperty(PropertyName = "deductitonFee")]
        public decimal DeductitonFee { get; set; }

        /// <summary>
        /// 退款额
        /// </summary>
        [JsonProperty(PropertyName = "refundAmount")]
        public decimal RefundAmount { get; set; }
    }
}
