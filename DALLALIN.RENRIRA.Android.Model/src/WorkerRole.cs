/*
 * Maps one pos_worker_role row that assigns role RoleId to user UserId in a tenant, with per-role
 * discount and free-amount limits stored as decimals under the same names in JSON and SQLite.
 * Worker has its own Discount and FreeAmount columns, and nothing here combines the two.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_worker_role")]
    public class WorkerRole : BaseEntity
    {
        /// <summary>
        /// An empty constructor used when SQLite-net or Newtonsoft.Json creates instances.
        /// </summary>
        public WorkerRole()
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
        /// 角色Id
        /// </summary>
        [JsonProperty(PropertyName = "roleId")]
        [Column("roleId")]
        public string RoleId { get; set; }

        /// <summary>
        /// 折扣上限
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }

        /// <summary>
        /// 赠送金额上限
        /// </summary>
        [JsonProperty(PropertyName = "freeAmount")]
        [Column("freeAmount")]
        public decimal FreeAmount { get; set; }
    }
}
