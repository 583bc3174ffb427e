/*
 * Holds a set of product listing options: several int switches, an image type, a sort order, a
 * font and a column-by-row grid. The class uses opt-in serialization, so only the members marked
 * JsonProperty are written. Two instances are equal when JsonUtils.Serialize gives the same text
 * for both.
 */
using Newtonsoft.Json;
using System;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProductStyleParam : IEquatable<ProductStyleParam>
    {
        [JsonProperty(PropertyName = "hidePrice")]
        public int HidePrice { get; set; }

        [JsonProperty(PropertyName = "showBarcode")]
        public int ShowBarcode { get; set; }

        [JsonProperty(PropertyName = "showUsejin")]
        public int ShowUsejin { get; set; }

        [JsonProperty(PropertyName = "showWeight")]
        public int ShowWeight { get; set; }

        [JsonProperty(PropertyName = "showUnit")]
        public int ShowUnit { get; set; }

        [JsonProperty(PropertyName = "showPicture")]
        public int ShowPicture { get; set; }

        [JsonProperty(PropertyName = "showPictureType")]
        public ImageType ShowPictureType { get; set; }

        [JsonProperty(PropertyName = "productSortType")]
        public ProductOrderByType ProductSortType { get; set; }

        [JsonProperty(PropertyName = "font")]
        public SystemFont Font { get; set; } = SystemFont.正常加粗;

        /// <summary>
        /// Columns and Rows both start at 5, giving a 5 by 5 grid of 25 cells unless the JSON
        /// supplies other values.
        /// </summary>
        [JsonProperty(PropertyName = "columns")]
        public int Columns { get; set; } = 5;

        [JsonProperty(PropertyName = "rows")]
        public int Rows { get; set; } = 5;

        public bool Equals(ProductStyleParam other)
        {
            // A null argument is never equal, and checking it first keeps null away from
            // Serialize.
            if (other is null) { return false; }

            // For example, two instances left at their defaults serialize alike and compare equal.
            return JsonUtils.Serialize(this).Equals(JsonUtils.Serialize(other));
        }
    }
}
