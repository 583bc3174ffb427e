/*
 * Envelope types that Newtonsoft.Json maps to and from the server's JSON. BaseResponse reads code
 * and msg, ApiResponse<T> adds a typed data payload, and BasePagerResponseData<T> builds on
 * BasePagerResponse with a page list, a page count and a sum row. RequestModel is the outgoing
 * signed request. The JsonProperty names fix the wire keys, so renaming a C# property leaves the
 * JSON unchanged.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 接口返回 {code, msg}，code 为 0 表示成功
    /// </summary>
    [Serializable]
    public class BaseResponse
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }
    }

    /// <summary>
    /// 接口返回 {code, msg, data}
    /// </summary>
    [Serializable]
    public class ApiResponse<T> : BaseResponse
    {
        [JsonProperty(PropertyName = "data")]
        public T Data { get; set; }
    }

    /// <summary>
    /// 分页返回数据 {totalCount, pageCount, list, sum}
    /// </summary>
    [Serializable]
    public class BasePagerResponseData<T> : BasePagerResponse
    {
        [JsonProperty(PropertyName = "list")]
        public List<T> ListData { get; set; }

        [JsonProperty(PropertyName = "pageCount")]
        public int pageCount { get; set; }

        /// <summary>
        /// 合计行（报表接口返回）
        /// </summary>
        [JsonProperty(PropertyName = "sum")]
        public object sum { get; set; }
    }

    /// <summary>
    /// 签名请求报文，timestamp 按签名时的格式 yyyy-MM-dd HH:mm:ss 发送
    /// </summary>
    [Serializable]
    public class RequestModel
    {
        /// <summary>
        /// These properties carry no JsonProperty, so Newtonsoft writes each key exactly as the
        /// property is spelled, and renaming one changes the key the server receives.
        /// </summary>
        public string app_key { get; set; }
        public string data { get; set; }
        public string format { get; set; }
        public string name { get; set; }
        public string sign { get; set; }
        [JsonConverter(typeof(SignTimestampConverter))]
        public DateTime timestamp { get; set; }
        public string version { get; set; }
    }

    /// <summary>
    /// Replaces the ISO round-trip output with a fixed 24-hour pattern that has no milliseconds and
    /// no offset. The sent timestamp must match the text that was signed, so changing this pattern
    /// would make the two differ.
    /// </summary>
    internal class SignTimestampConverter : IsoDateTimeConverter
    {
        public SignTimestampConverter()
        {
            DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
    }
}
