using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员卡调卡响应
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class MemberCardExchangeResponse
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
        /// 会员卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 实体卡号
        /// </summary>
        [JsonProperty(PropertyName = "faceNo")]
        public string? FaceNo { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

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
        /// 赠送额
        /// </summary>
        [JsonProperty(PropertyName = "giftAmount")]
        public decimal GiftAmount { get; set; }

        /// <summary>
        /// 冻结金额
        /// </summary>
        [JsonProperty(PropertyName = "stageAmount")]
        public decimal StageAmount { get; set; }
    }
}
