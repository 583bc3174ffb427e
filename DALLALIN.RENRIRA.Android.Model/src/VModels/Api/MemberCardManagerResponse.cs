using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员卡管理响应（开卡/充值）
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class MemberCardManagerResponse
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
        public string? CardNo { get; set; }
    }
}
