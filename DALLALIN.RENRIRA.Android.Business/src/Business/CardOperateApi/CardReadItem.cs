/*
 * Holds reader settings read from JSON under the keys name, port and baud; only these marked
 * properties are mapped, and a missing port or baud keeps COM1 or 9600.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business.CardOperateApi
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CardReadItem
    {
        [JsonProperty(PropertyName = "name")]
        public CardReadBrandEnum Name { get; set; }
        [JsonProperty(PropertyName = "port")]
        public string Port { get; set; } = "COM1";
        [JsonProperty(PropertyName = "baud")]
        public int Baud { get; set; } = 9600;
    }
}
