/*
 * Describes one product brand, stored in the pos_product_brand table and exchanged as opt-in JSON
 * whose keys match the column names. It carries tenant scoping, a brand number and name, an
 * integer product count, an integer return rate, a storage type and address, a sort position in
 * OrderNo, three spare text fields and a soft-delete flag where 0 means kept and 1 deleted. Unlike
 * Product, whose ReturnRate is decimal, the return rate here is an int, so a fractional rate
 * cannot be held.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Utils;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 品类信息
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product_brand")]
    public class ProductBrand : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor used by SQLite-net when it materializes rows and by
        /// Newtonsoft.Json when deserializing. With no initializers in the class, a new brand has
        /// null strings and zero numbers, so DeleteFlag starts at 0.
        /// </summary>
        public ProductBrand()
        {
        }
        /// <summary>
        /// 租户
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 品牌编号
        /// </summary>
        [JsonProperty(PropertyName = "brandNo")]
        [Column("brandNo")]
        public string BrandNo { get; set; }
        /// <summary>
        /// 品牌名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        [JsonProperty(PropertyName = "products")]
        [Column("products")]
        public int Products { get; set; }
        /// <summary>
        /// 退货商品比例
        /// </summary>
        [JsonProperty(PropertyName = "returnRate")]
        [Column("returnRate")]
        public int ReturnRate { get; set; }
        /// <summary>
        /// 仓储类型
        /// </summary>
        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public int StorageType { get; set; }
        /// <summary>
        /// 仓储地址
        /// </summary>
        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }
        /// <summary>
        /// 预留1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 预留2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 预留3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
        /// <summary>
        /// 删除标记，0未删除，1已删除
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }
    }
}
