/*
 * Carries the point and amount figures of an exchange as returned in JSON, every one as a string,
 * with no table mapping.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberPointExchange
    {
        /// <summary>
        /// Values stay as text exactly as received, so any arithmetic on them must parse them
        /// first.
        /// </summary>
        [JsonProperty(PropertyName = "preTotalPoint")]
        public string PreTotalPoint { get; set; }

        [JsonProperty(PropertyName = "shouldPoint")]
        public string ShouldPoint { get; set; }

        [JsonProperty(PropertyName = "aftTotalPoint")]
        public string AftTotalPoint { get; set; }

        [JsonProperty(PropertyName = "preTotalAmount")]
        public string PreTotalAmount { get; set; }

        [JsonProperty(PropertyName = "shouldAmount")]
        public string ShouldAmount { get; set; }

        [JsonProperty(PropertyName = "aftTotalAmount")]
        public string AftTotalAmount { get; set; }
    }
}
