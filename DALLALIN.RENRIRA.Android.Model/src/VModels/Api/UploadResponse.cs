using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 上传数据返回数据类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class UploadResponse
    {
        /// <summary>
        /// 状态码
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string? Status { set; get; }
        /// <summary>
        /// 返回订单主键
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        public string? ServerId { set; get; }
        /// <summary>
        /// 提示信息
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string? Msg { set; get; }
    }
}
