/*
 * An opt-in JSON record that adds a number and a name to BaseEntity, with no SQLite column mapping
 * declared here.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class WorkerAreaInfo : BaseEntity
    {
        [JsonProperty(PropertyName = "no")]
        public string No { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
