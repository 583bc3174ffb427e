using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 系统配置表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_config")]
    public class Config : BaseEntity
    {
        /// <summary>
        /// A key/value setting stored per tenant and group. The JSON names "keys" and "values" are
        /// plural and differ from the C# property names only in case. The server must use exactly
        /// these names, because OptIn ignores anything unmapped. InitValue holds the starting
        /// value, separate from the current Values.
        /// </summary>
        public Config() : base()
        {

        }


        /// <summary>
        /// 企业编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]//租户
        public string TenantId { get; set; }

        /// <summary>
        /// 分组
        /// </summary>
        [JsonProperty(PropertyName = "group")]
        [Column("group")]//分组 
        public string Group { get; set; }

        /// <summary>
        /// 键
        /// </summary>
        [JsonProperty(PropertyName = "keys")]
        [Column("keys")]//键
        public string Keys { get; set; }


        /// <summary>
        /// 值
        /// </summary>
        [JsonProperty(PropertyName = "values")]
        [Column("values")]//值
        public string Values { get; set; }


        /// <summary>
        /// 初始值
        /// </summary>
        [JsonProperty(PropertyName = "initValue")]
        [Column("initValue")]//初始值
        public string InitValue { get; set; }


    }
}
