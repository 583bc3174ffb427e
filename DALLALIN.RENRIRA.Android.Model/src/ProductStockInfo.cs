/*
 * Carries the stock quantity of one spec, keyed by SpecId, together with the time it was last
 * updated. It has no Table or Column attributes, so only its JSON keys are set explicitly.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{

    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    public class ProductStockInfo: BaseEntity
    {

        [JsonProperty(PropertyName = "specId")]
        
        public string SpecId { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        
        public decimal Quantity { get; set; }

        /// <summary>
        /// Newtonsoft.Json converts the incoming value into a DateTime during deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "updateTime")]
        
        public DateTime UpdateTime { get; set; }
    }
}
