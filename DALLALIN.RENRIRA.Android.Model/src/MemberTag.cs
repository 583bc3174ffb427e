/*
 * Holds one member tag both as a row of the SQLite table pos_member_tag and as a JSON object, with
 * matching field names in both forms. Because serialization is opt-in, only properties marked with
 * JsonProperty are read or written as JSON. GroupId and GroupNo tie the tag to its category, which
 * is stored as a MemberTagGroup row. Pager travels only in JSON, and ToString makes the tag show
 * as its name.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员标签
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_tag")]
    public class MemberTag : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor, which sqlite-net's generic queries and table creation
        /// require.
        /// </summary>
        public MemberTag() { }

        /// <summary>
        /// 租户编号
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 标签分类ID
        /// </summary>
        [JsonProperty(PropertyName = "groupId")]
        [Column("groupId")]
        public string GroupId { get; set; }

        /// <summary>
        /// 标签分类编
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        [Column("groupNo")]
        public string GroupNo { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        [JsonProperty(PropertyName = "color")]
        [Column("color")]
        public string Color { get; set; }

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

        /// <summary>
        /// Read and written as the JSON field pager but marked Ignore, so it has no column, and a
        /// tag loaded from the table holds 0 here.
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        [Ignore]
        public int Pager { get; set; }

        /// <summary>
        /// Lets a tag be shown directly wherever its string form is used, such as in formatting. It
        /// returns null, not an empty string, while Name is unset.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
