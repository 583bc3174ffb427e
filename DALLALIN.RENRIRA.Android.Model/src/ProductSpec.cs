/*
 * Models one product specification row with its price list. It maps both to JSON through
 * Newtonsoft.Json and to the local SQLite table pos_product_spec through sqlite-net attributes.
 * The JsonProperty name and the Column name of each stored property are spelled the same, so a
 * parsed server record can be inserted without remapping. Properties marked Ignore travel in JSON
 * only and are dropped on save, so after a load from the table they hold their defaults (false, 0
 * or null). Because the class opts out of member selection, every public property is serialized
 * unless something excludes it.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 商品价格表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_product_spec")]
    public class ProductSpec : BaseEntity
    {
        /// <summary>
        /// sqlite-net's generic query methods need a public parameterless constructor to create
        /// rows before filling them. This one sets nothing, so every property starts at its type
        /// default.
        /// </summary>
        public ProductSpec() { }
        /// <summary>
        /// TenantId and ProductId link this spec to its tenant and product. Neither is checked or
        /// required by this class.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "specNo")]
        [Column("specNo")]
        public string SpecNo { get; set; }

        [JsonProperty(PropertyName = "specCode")]
        [Column("specCode")]
        public string SpecCode { get; set; }

        [JsonProperty(PropertyName = "specification")]
        [Column("specification")]
        public string Specification { get; set; }

        /// <summary>
        /// The price fields from here through OtherPrice are non-nullable decimals with no range
        /// checks. A price missing from the JSON is left at 0, so a reader cannot tell an absent
        /// price from a real zero.
        /// </summary>
        [JsonProperty(PropertyName = "purPrice")]
        [Column("purPrice")]
        public decimal PurPrice { get; set; }

        [JsonProperty(PropertyName = "salePrice")]
        [Column("salePrice")]
        public decimal SalePrice { get; set; }

        [JsonProperty(PropertyName = "minPrice")]
        [Column("minPrice")]
        public decimal MinPrice { get; set; }

        [JsonProperty(PropertyName = "vipPrice")]
        [Column("vipPrice")]
        public decimal VipPrice { get; set; }

        /// <summary>
        /// VipPrice2 to VipPrice5 and BatchPrice2 to BatchPrice8 sit beside VipPrice and BatchPrice
        /// as numbered tiers. This class stores them all and picks none of them.
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice2")]
        [Column("vipPrice2")]
        public decimal VipPrice2 { get; set; }

        [JsonProperty(PropertyName = "vipPrice3")]
        [Column("vipPrice3")]
        public decimal VipPrice3 { get; set; }

        [JsonProperty(PropertyName = "vipPrice4")]
        [Column("vipPrice4")]
        public decimal VipPrice4 { get; set; }

        [JsonProperty(PropertyName = "vipPrice5")]
        [Column("vipPrice5")]
        public decimal VipPrice5 { get; set; }

        [JsonProperty(PropertyName = "postPrice")]
        [Column("postPrice")]
        public decimal PostPrice { get; set; }

        [JsonProperty(PropertyName = "batchPrice")]
        [Column("batchPrice")]
        public decimal BatchPrice { get; set; }

        [JsonProperty(PropertyName = "batchPrice2")]
        [Column("batchPrice2")]
        public decimal BatchPrice2 { get; set; }

        [JsonProperty(PropertyName = "batchPrice3")]
        [Column("batchPrice3")]
        public decimal BatchPrice3 { get; set; }

        [JsonProperty(PropertyName = "batchPrice4")]
        [Column("batchPrice4")]
        public decimal BatchPrice4 { get; set; }

        [JsonProperty(PropertyName = "batchPrice5")]
        [Column("batchPrice5")]
        public decimal BatchPrice5 { get; set; }

        [JsonProperty(PropertyName = "batchPrice6")]
        [Column("batchPrice6")]
        public decimal BatchPrice6 { get; set; }

        [JsonProperty(PropertyName = "batchPrice7")]
        [Column("batchPrice7")]
        public decimal BatchPrice7 { get; set; }

        [JsonProperty(PropertyName = "batchPrice8")]
        [Column("batchPrice8")]
        public decimal BatchPrice8 { get; set; }

        [JsonProperty(PropertyName = "otherPrice")]
        [Column("otherPrice")]
        public decimal OtherPrice { get; set; }

        /// <summary>
        /// PlusFlag and PlusPrice are Ignore, so they exist only in JSON. A spec reloaded from
        /// pos_product_spec has PlusFlag false and PlusPrice 0.
        /// </summary>
        [JsonProperty(PropertyName = "plusFlag")]
        [Ignore]
        public bool PlusFlag { get; set; }

        [JsonProperty(PropertyName = "plusPrice")]
        [Ignore]
        public decimal PlusPrice { get; set; }

        /// <summary>
        /// The validity dates are kept as raw strings and are never parsed into DateTime here.
        /// Being Ignore, both are null on a row read back from the table.
        /// </summary>
        [JsonProperty(PropertyName = "validStartDate")]
        [Ignore]
        public string ValidStartDate { get; set; }

        [JsonProperty(PropertyName = "validendDate")]
        [Ignore]
        public string ValidendDate { get; set; }

        [JsonProperty(PropertyName = "purchaseSpec")]
        [Column("purchaseSpec")]
        public decimal PurchaseSpec { get; set; }

        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public int StorageType { get; set; }

        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }

        /// <summary>
        /// DeleteFlag is a plain int with no enum behind it. This class neither filters deleted
        /// specs nor fixes what each value means.
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }


        /// <summary>
        /// IsDefault is held as the raw int flag rather than a bool. Nothing here ensures that only
        /// one spec per product is the default.
        /// </summary>
        [JsonProperty(PropertyName = "isDefault")]
        [Column("isDefault")]
        public int IsDefault { get; set; }

        /// <summary>
        /// TopLimit and LowerLimit are independent decimals. Nothing here keeps LowerLimit at or
        /// below TopLimit.
        /// </summary>
        [JsonProperty(PropertyName = "topLimit")]
        [Column("topLimit")]
        public decimal TopLimit { get; set; }

        [JsonProperty(PropertyName = "lowerLimit")]
        [Column("lowerLimit")]
        public decimal LowerLimit { get; set; }

        /// <summary>
        /// Pager is Ignore for the table but has no JsonProperty. Under OptOut it is still written
        /// to JSON under its own name, "Pager".
        /// </summary>
        [Ignore]
        public int Pager { get; set; }


        /// <summary>
        /// Ext1 to Ext3 are spare string columns with no meaning fixed by this class.
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        [JsonProperty(PropertyName = "sizeId")]
        [Column("sizeId")]
        public string SizeId { get; set; }

        [JsonProperty(PropertyName = "colorId")]
        [Column("colorId")]
        public string ColorId { get; set; }

        /// <summary>
        /// The property is named isBag in lower case, unlike its neighbours. Its column and JSON
        /// key are both isBag, and the int holds the raw flag value.
        /// </summary>
        [JsonProperty(PropertyName = "isBag")]
        [Column("isBag")]
        public int isBag { get; set; }
    }
}
