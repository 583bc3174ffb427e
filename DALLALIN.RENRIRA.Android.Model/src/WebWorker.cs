/*
 * Maps a worker record from JSON: an online flag plus tenant, store, number and name strings.
 * OptIn means only these attributed properties are read or written. StoreId is a string here,
 * while ProductStockList uses a long for its storeId.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class WebWorker
    {
        /// <summary>
        /// Online is false when the key is absent from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "online")]
        public bool Online { get; set; }

        /// <summary>
        /// 商户ID
        /// </summary>
        /// 
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        /// 
        [JsonProperty(PropertyName = "no")]
        public string No { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        /// 
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
