/*
 * Maps one channel system setting to the SQLite table pos_line_system_set and to JSON under
 * matching names. Each row is a key and value pair grouped under GroupName, with a display name
 * and a memo. All of these are plain strings, so the class adds no typing or defaults, and lookups
 * by key are left to callers.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 通道系统设置
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_line_system_set")]
    public class LineSystemSet : BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LineSystemSet() : base()
        {

        }

        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public String TenantId
        {
            get;set;
        }

        /// <summary>
        /// 分组名
        /// </summary>
        [JsonProperty(PropertyName = "groupName")]
        [Column("groupName")]
        public String GroupName
        {
            get;set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public String Name
        {
            get;set;
        }

        /// <summary>
        /// 键
        /// </summary>
        [JsonProperty(PropertyName = "setKey")]
        [Column("setKey")]
        public String SetKey
        {
            // Nothing here makes SetKey unique, so two rows with the same key can both be stored,
            // and a reader must choose between them.
            get;set;
        }

        /// <summary>
        /// 值
        /// </summary>
        [JsonProperty(PropertyName = "setValue")]
        [Column("setValue")]
        public String SetValue
        {
            // Stored as text, so a flag or number kept here must be parsed by the caller. Null is
            // also possible, since no default is set.
            get;set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public String Memo
        {
            get;set;
        }

        /// <summary>
        /// 扩展值1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public String Ext1
        {
            get;set;
        }

        /// <summary>
        /// 扩展值2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public String Ext2
        {
            get;set;
        }

        /// <summary>
        /// 扩展值3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public String Ext3
        {
            get;set;
        }
    }
}
