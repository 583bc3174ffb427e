/*
 * Carries one gift entry received as JSON: product, spec and unit identifiers, a point value,
 * total, per-member and per-shop limits, a date range kept as strings, and quantities. Unlike the
 * stored entities, it has no Table or Column attributes. ValidQuantity is recomputed from LimitNum
 * and UsedQuantity on every read, and because it lacks JsonProperty under OptIn it is never
 * serialized.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberGiftInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "barcode")]
        public string Barcode { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }

        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }

        [JsonProperty(PropertyName = "unitId")]
        public string UnitId { get; set; }

        [JsonProperty(PropertyName = "unitName")]
        public string UnitName { get; set; }

        [JsonProperty(PropertyName = "point")]
        public decimal Point { get; set; }

        [JsonProperty(PropertyName = "totalNum")]
        public decimal TotalNum { get; set; }

        [JsonProperty(PropertyName = "limitNum")]
        public decimal LimitNum { get; set; }

        [JsonProperty(PropertyName = "startDate")]
        public string StartDate { get; set; }

        [JsonProperty(PropertyName = "endDate")]
        public string EndDate { get; set; }

        [JsonProperty(PropertyName = "shopLimitNum")]
        public decimal ShopLimitNum { get; set; }

        [JsonProperty(PropertyName = "shopIssuedNum")]
        public decimal ShopIssuedNum { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity { get; set; }

        [JsonProperty(PropertyName = "usedQuantity")]
        public decimal UsedQuantity { get; set; }

        /// <summary>
        /// Remaining quantity as display text: when LimitNum is positive it returns LimitNum minus
        /// UsedQuantity rounded to two places, e.g. 10 minus 3.456 gives 6.544, shown as "6.54";
        /// decimal.Round without a mode rounds halves to even, so 2.345 becomes 2.34.
        /// </summary>
        public string ValidQuantity {
            get {
                if (LimitNum > 0) {
                    var validQuantity = decimal.Round(LimitNum - UsedQuantity, 2);
                    // Clamps overuse to zero, e.g. LimitNum 5 with UsedQuantity 7 gives -2 and
                    // returns "0".
                    if (validQuantity < 00) {
                        validQuantity = 0;
                    }
                    // decimal.ToString uses the current culture, so the decimal separator follows
                    // the device locale.
                    return validQuantity.ToString();
                }
                else {
                    // A LimitNum of zero or below counts as no limit and returns the fixed text
                    // "不限" instead of a number.
                    return "不限";
                }
            }
        }
    }
}
