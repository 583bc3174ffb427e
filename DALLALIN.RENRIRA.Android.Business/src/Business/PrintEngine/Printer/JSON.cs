/*
 * Turns objects into JSON text and back through Json.NET, building the same settings in both
 * directions so names and dates written by Serialize read back through Deserialize.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// JSON序列化
    /// </summary>
    public class JSON
    {
        /// <summary>
        /// Property names are written in camel case, so OrderId becomes orderId; null members are
        /// left out, and dates follow a fixed year-month-day hour:minute:second pattern.
        /// </summary>
        public static JsonSerializerSettings NewJsonSerializerSettings()
        {
            // Each call builds new settings, so a caller changing them affects no other call.
            return new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                NullValueHandling = NullValueHandling.Ignore,
            };
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public static string Serialize(object value)
        {
            JsonSerializerSettings settings = NewJsonSerializerSettings();
            return JsonConvert.SerializeObject(value, settings);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            JsonSerializerSettings settings = NewJsonSerializerSettings();
            // Members missing from the text, including nulls dropped on writing, keep their
            // default values in the new T.
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
