/*
 * Maps one pos_worker_data row linking a worker, by WorkerId, to a typed and grouped Auth string.
 * The same properties are read from JSON through opt-in JsonProperty and written to SQLite-net
 * through Column names identical to the JSON keys, so a deserialized object can be stored as is.
 * Auth and the ext fields are opaque strings that nothing here parses.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_worker_data")]
    public class WorkerData : BaseEntity
    {
        /// <summary>
        /// An empty constructor that SQLite-net and Newtonsoft.Json use to create instances before
        /// setting properties.
        /// </summary>
        public WorkerData()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        [Column("workerId")]
        public string WorkerId { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public string Type { get; set; }

        /// <summary>
        /// 组名
        /// </summary>
        [JsonProperty(PropertyName = "groupName")]
        [Column("groupName")]
        public string GroupName { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        [JsonProperty(PropertyName = "auth")]
        [Column("auth")]
        public string Auth { get; set; }

        /// <summary>
        /// 扩展1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
