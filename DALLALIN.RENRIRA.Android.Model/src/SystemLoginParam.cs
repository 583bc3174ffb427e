/*
 * Stores a worker number with login and out times, all as opt-in JSON string properties. Two
 * instances are equal when their JsonUtils.Serialize output matches.
 */
using Newtonsoft.Json;
using System;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SystemLoginParam : IEquatable<SystemLoginParam>
    {
        [JsonProperty(PropertyName = "workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// The times are strings, so no date parsing or format check happens in this class.
        /// </summary>
        [JsonProperty(PropertyName = "loginTime")]
        public string LoginTime { get; set; }

        [JsonProperty(PropertyName = "outTime")]
        public string OutTime { get; set; }

        public bool Equals(SystemLoginParam other)
        {
            if (other is null) { return false; }

            return JsonUtils.Serialize(this).Equals(JsonUtils.Serialize(other));
        }
    }
}
