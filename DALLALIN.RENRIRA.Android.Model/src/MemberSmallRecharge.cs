/*
 * Describes one recharge offer read from a JSON response: it names the scheme and its detail by id
 * and number, and gives start, recharge, gift and receivable amounts as decimals, with no table
 * mapping.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberSmallRecharge
    {
        /// <summary>
        /// Amounts deserialize into decimal, so a JSON value that cannot convert makes
        /// Newtonsoft.Json throw instead of leaving 0.
        /// </summary>
        [JsonProperty(PropertyName = "receivableAmount")]
        public decimal ReceivableAmount { get; set; }

        [JsonProperty(PropertyName = "schemeId")]
        public string SchemeId { get; set; }

        [JsonProperty(PropertyName = "schemeNo")]
        public string SchemeNo { get; set; }

        [JsonProperty(PropertyName = "schemeDetailId")]
        public string SchemeDetailId { get; set; }

        [JsonProperty(PropertyName = "startAmount")]
        public decimal StartAmount { get; set; }

        [JsonProperty(PropertyName = "rechargeAmount")]
        public decimal RechargeAmount { get; set; }

        [JsonProperty(PropertyName = "giftAmount")]
        public decimal GiftAmount { get; set; }
    }
}
