/*
 * Wraps a JSON response holding a status string, a message and MarketingList of
 * MemberSmallRecharge offers; MarketingList has no initializer, so it stays null when the key is
 * absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberSmallRechargeResponse
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }

        [JsonProperty(PropertyName = "marketingList")]
        public List<MemberSmallRecharge> MarketingList { get; set; }
    }
}
