/*
 * Serializes and deserializes JSON with a fresh settings object on every call. Property names are
 * camelCase, null values are left out, and dates are written as yyyy-MM-dd HH:mm:ss.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// JSON 序列化（与 Model 的 Json 相同的设置：camelCase、忽略 null、日期 yyyy-MM-dd HH:mm:ss）
    /// </summary>
    public static class JsonUtils
    {
        public static JsonSerializerSettings NewJsonSerializerSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                NullValueHandling = NullValueHandling.Ignore,
            };
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, NewJsonSerializerSettings());
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, NewJsonSerializerSettings());
        }
    }
}
