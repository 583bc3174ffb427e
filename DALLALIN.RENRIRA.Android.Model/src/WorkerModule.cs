/*
 * Maps one pos_worker_module row that ties module ModuleNo to user UserId within a tenant. Column
 * names equal the JSON keys, so a deserialized object can be inserted into the table directly.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_worker_module")]
    public class WorkerModule : BaseEntity
    {
        public WorkerModule()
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
        [JsonProperty(PropertyName = "userId")]
        [Column("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 功能模块编号
        /// </summary>
        [JsonProperty(PropertyName = "moduleNo")]
        [Column("moduleNo")]
        public string ModuleNo { get; set; }
    }
}
