/*
 * Holds one member tag category as a row of pos_member_tag_group and as JSON with matching field
 * names; opt-in serialization keeps any property without JsonProperty out of JSON. MemberTag rows
 * refer to a category through their GroupId and GroupNo. Enable, DefaultFlag and DeleteFlag are
 * plain integers that nothing here checks, so whatever value a caller writes is stored and sent
 * unchanged.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员标签分类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_tag_group")]
    public class MemberTagGroup : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor, which sqlite-net's generic queries and table creation
        /// require.
        /// </summary>
        public MemberTagGroup()
        {
        }

        /// <summary>
        /// 租户编号
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty(PropertyName = "enable")]
        [Column("enable")]
        public int Enable { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 默认
        /// </summary>
        [JsonProperty(PropertyName = "defaultFlag")]
        [Column("defaultFlag")]
        public int DefaultFlag { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }
    }
}
