/*
 * Keeps serial-port settings (port, baud, rate) plus an IP address and port, with defaults of
 * COM1, 9600 and 200. Equality compares the JsonUtils.Serialize output of both instances, so every
 * opt-in JSON property takes part.
 */
using Newtonsoft.Json;
using System;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 电子秤参数
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SteelyardParam : IEquatable<SteelyardParam>
    {
        [JsonProperty(PropertyName = "port")]
        public string Port { get; set; } = "COM1";

        [JsonProperty(PropertyName = "baud")]
        public int Baud { get; set; } = 9600;

        [JsonProperty(PropertyName = "name")]

        public SteelyardBrandEnum Name { get; set; }

        [JsonProperty(PropertyName = "rate")]
        public int Rate { get; set; } = 200;

        [JsonProperty(PropertyName = "aiIp")]
        public string AiIp { get; set; }

        /// <summary>
        /// AiPort has no initializer, so it stays 0 unless the JSON supplies it.
        /// </summary>
        [JsonProperty(PropertyName = "aiPort")]
        public int AiPort { get; set; }

        public bool Equals(SteelyardParam other)
        {
            // Null is never equal, and this check keeps Serialize from being given null.
            if (other is null) { return false; }

            return JsonUtils.Serialize(this).Equals(JsonUtils.Serialize(other));
        }
    }
}
