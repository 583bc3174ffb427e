/*
 * Holds one reason entry, mapped to pos_reason and to JSON with matching names. TypeId carries the
 * type key, while TypeName and Pager are marked [Ignore], so neither is stored in the table. Memo
 * starts as an empty string, so a new instance reports null there only if a caller assigns null.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 本类表示一个POS中的一个原因类型基本资料项目.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_reason")]
    public class Reason : BaseEntity
    {
        /// <summary>
        /// Tenant key, stored and serialized as tenantId, like the other persisted members here.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 类型键码.
        /// </summary>
        [JsonProperty(PropertyName = "typeId")]
        [Column("typeId")]
        public string TypeId { get; set; }

        /// <summary>
        /// 原因码.
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 原因名称.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 备注.
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; } = string.Empty;

        /// <summary>
        /// 扩展1.
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展2.
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展3.
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// 类型名称.
        /// </summary>
        [JsonProperty(PropertyName = "typeName")]
        [Ignore]
        public string TypeName { get; set; }

        /// <summary>
        /// Neither stored nor serialized: [Ignore] keeps it out of the table and [JsonIgnore] keeps
        /// it out of JSON. It lives only in memory and defaults to 0.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int Pager { get; set; }

    }
}
