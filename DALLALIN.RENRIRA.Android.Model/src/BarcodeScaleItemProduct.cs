/*
 * Holds one product as assigned to one barcode scale in pos_barcode_scale_item_product, linked to
 * its scale by ScaleItemId and to the catalogue by ProductId and SpecId. It also records the
 * price, code and weighing settings that are sent to the scale, together with a transfer counter.
 * The IEquatable implementation decides whether two such rows carry the same scale-relevant
 * content.
 */
using SQLite;
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_barcode_scale_item_product")]
    public class BarcodeScaleItemProduct : BaseEntity, IEquatable<BarcodeScaleItemProduct>
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 对应的秤的ID
        /// </summary>
        [JsonProperty(PropertyName = "scaleItemId")]
        [Column("scaleItemId")]
        public string ScaleItemId { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 商品规格ID
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        [JsonProperty(PropertyName = "barCode")]
        [Column("barCode")]
        public string BarCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 简称
        /// </summary>
        [JsonProperty(PropertyName = "shortName")]
        [Column("shortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        [JsonProperty(PropertyName = "unitName")]
        [Column("unitName")]
        public string UnitName { get; set; }

        /// <summary>
        /// 称重方式
        /// </summary>
        [JsonProperty(PropertyName = "weightWay")]
        [Column("weightWay")]
        public int WeightWay { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [JsonProperty(PropertyName = "validDays")]
        [Column("validDays")]
        public decimal ValidDays { get; set; }

        /// <summary>
        /// 生鲜商品使用的价格
        /// </summary>
        [JsonProperty(PropertyName = "transPrice")]
        [Column("transPrice")]
        public decimal TransPrice { get; set; }

        /// <summary>
        /// 自定义编码
        /// </summary>
        [JsonProperty(PropertyName = "steelyardCode")]
        [Column("steelyardCode")]
        public string SteelyardCode { get; set; }

        /// <summary>
        /// 是否手动输入秤码
        /// </summary>
        [JsonProperty(PropertyName = "handCodeFlag")]
        [Column("handCodeFlag")]
        public int HandCodeFlag { get; set; }

        /// <summary>
        /// 传输次数
        /// </summary>
        [JsonProperty(PropertyName = "transCount")]
        [Column("transCount")]
        public int TransCount { get; set; }

        /// <summary>
        /// 备用字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 备用字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 备用字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// Compares only the nine fields that describe what the scale shows and prices. Id,
        /// TenantId, ScaleItemId, ProductId, HandCodeFlag, TransCount, the Ext fields and the audit
        /// columns are ignored, so the same product on two different scales, or with different
        /// transfer counts, still compares equal. List.Contains and IndexOf go through this method
        /// because they use the type's IEquatable implementation.
        /// </summary>
        public bool Equals(BarcodeScaleItemProduct other)
        {
            // Strings compare by ordinal, case-sensitive equality, and two null strings count as
            // equal. Decimals compare by value, so a TransPrice of 12.5 equals 12.50, while a
            // change from 12.50 to 12.80 makes the result false.
            if (Name == other.Name && ShortName == other.ShortName && BarCode == other.BarCode && SpecId == other.SpecId && SteelyardCode == other.SteelyardCode && TransPrice == other.TransPrice && UnitName == other.UnitName && ValidDays == other.ValidDays && WeightWay == other.WeightWay)
                return true;
            // Any single differing field, for example only a new ShortName, is enough to return
            // false.
            return false;
        }
    }
}
