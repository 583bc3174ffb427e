/*
 * Maps one master–slave product link to the SQLite table pos_product_contact and to JSON. Each row
 * pairs a master product and spec with a slave product and spec, and SlaveNum gives how many of
 * the slave go with one master as a decimal, so a fractional quantity such as 0.5 is allowed.
 * DeleteFlag and OrderNo mark removal and order as plain integers.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// Opt-in JSON: only the JsonProperty-marked properties travel, all under the same names as
    /// their columns. The Ext fields are annotated as nullable, while the other strings are not.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product_contact")]
    public class ProductContact : BaseEntity
    {
        /// <summary>
        /// Parameterless constructor for sqlite-net and Json.NET instance creation.
        /// </summary>
        public ProductContact()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 主商品Id
        /// </summary>
        [JsonProperty(PropertyName = "masterId")]
        [Column("masterId")]
        public string MasterId { get; set; }

        /// <summary>
        /// 主商品规格Id
        /// </summary>
        [JsonProperty(PropertyName = "masterSpecId")]
        [Column("masterSpecId")]
        public string MasterSpecId { get; set; }
        /// <summary>
        /// 从商品Id
        /// </summary>
        [JsonProperty(PropertyName = "slaveId")]
        [Column("slaveId")]
        public string SlaveId { get; set; }

        /// <summary>
        /// 从商品规格Id
        /// </summary>
        [JsonProperty(PropertyName = "slaveSpecId")]
        [Column("slaveSpecId")]
        public string SlaveSpecId { get; set; }


        /// <summary>
        /// 从商品数量
        /// </summary>
        [JsonProperty(PropertyName = "slaveNum")]
        [Column("slaveNum")]
        public decimal SlaveNum { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 备用1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string? Ext1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string? Ext2 { get; set; }

        /// <summary>
        /// 备用3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string? Ext3 { get; set; }
    }
}
