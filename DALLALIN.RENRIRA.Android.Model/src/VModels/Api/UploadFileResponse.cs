using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 上传文件返回数据类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class UploadFileResponse : UploadResponse
    {
        /// <summary>
        /// 文件url
        /// </summary>
        [JsonProperty(PropertyName = "fileUrl")]
        public string? FileUrl { set; get; }

    }
}
