/*
 * Holds one resource-permission row in pos_resources, exchanged as JSON with keys equal to the
 * column names. Two property names differ from their keys: KeyCode maps to keycode and
 * PermissionCode to permission, so queries written against column names must use those spellings.
 * Enable is a plain int with no range check.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 资源权限表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_resources")]
    public class Resources : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor that SQLite-net and Json.NET can use to create
        /// instances.
        /// </summary>
        public Resources() { }

        /// <summary>
        /// Tenant key, stored and serialized as tenantId.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 组
        /// </summary>
        [JsonProperty(PropertyName = "group")]
        [Column("group")]
        public string Group { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 类型编码
        /// </summary>
        [JsonProperty(PropertyName = "keycode")]
        [Column("keycode")]
        public string KeyCode { get; set; }

        /// <summary>
        /// 数据值1
        /// </summary>
        [JsonProperty(PropertyName = "keydata")]
        [Column("keydata")]
        public string KeyData { get; set; }

        /// <summary>
        /// 激活
        /// </summary>
        [JsonProperty(PropertyName = "enable")]
        [Column("enable")]
        public int Enable { get; set; }

        /// <summary>
        ///权限码
        /// </summary>
        [JsonProperty(PropertyName = "permission")]
        [Column("permission")]
        public string PermissionCode { get; set; }

    }
}
