/*
 * Models a product unit, with a number and name per tenant, both as JSON and as a row of the local
 * table pos_product_unit. Every property is stored and none is marked Ignore, so a row read back
 * from SQLite carries the same values that were parsed from JSON.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 商品单位表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_product_unit")]
    public class ProductUnit : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// DeleteFlag is kept as the int received. This class does not hide or filter units by it.
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
