/*
 * Carries one message as five string fields, each bound to a camel-case JSON name through
 * Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class MqttData
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "subType")]
        public string SubType { get; set; }

        [JsonProperty(PropertyName ="resTopic")]

        public string ResTopic { get; set; }

        [JsonProperty(PropertyName = "sendDate")]
        public string SendDate { get; set; }


        /// <summary>
        /// The payload stays a plain string, so any nested content is not parsed by this class.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; }
    }
}
