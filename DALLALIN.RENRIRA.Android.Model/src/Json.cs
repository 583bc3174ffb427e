/*
 * Wraps Newtonsoft.Json with one fixed set of serializer settings that all of the model's
 * serialization and deserialization goes through.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
namespace DALLALIN.RENRIRA.Android.Model
{
    class Json
    {
        /// <summary>
        /// 新建JsonSerializerSettings对象
        /// </summary>
        public static JsonSerializerSettings NewJsonSerializerSettings()
        {
            // The camel-case resolver only affects properties without an explicit PropertyName,
            // because a JsonProperty name overrides it. NullValueHandling.Ignore omits null
            // members when writing and skips null values when reading.
            return new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                NullValueHandling = NullValueHandling.Ignore,
            };
        }

        /// <summary>
        /// 序列化对象
        /// </summary>
        public static string Serialize(object value)
        {
            // A fresh settings object is built on every call, so no state is shared between calls
            // or threads.
            JsonSerializerSettings setting = NewJsonSerializerSettings();
            return JsonConvert.SerializeObject(value, setting);
        }

        /// <summary>
        /// 泛型反序列化
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            JsonSerializerSettings setting = NewJsonSerializerSettings();
            // If the JSON lacks a member, the target property keeps its initializer value;
            // BaseEntity timestamps stay at construction time, for example.
            return JsonConvert.DeserializeObject<T>(json, setting);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static object Deserialize(string json, System.Type type)
        {
            JsonSerializerSettings setting = NewJsonSerializerSettings();
            // This works like the generic overload, but the target type is chosen at run time and
            // the result must be cast by the caller.
            return JsonConvert.DeserializeObject(json, type, setting);
        }
    }
}
