/*
 * Maps a pos_data_version row that pairs a tenant and a data type name with a version string, plus
 * three spare text columns. Each property is both a column and a JSON field under the same
 * camelCase name, and none has a default.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 数据版本表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_data_version")]
    public class DataVersion : BaseEntity
    {
        /// <summary>
        /// sqlite-net and Json.NET call this parameterless constructor before filling properties.
        /// It adds nothing to BaseEntity, so DataType and Version stay null when the JSON leaves
        /// them out.
        /// </summary>
        public DataVersion() : base()
        {

        }

        /// <summary>
        /// 企业编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [JsonProperty(PropertyName = "dataType")]
        [Column("dataType")]
        public string DataType { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        [Column("version")]
        public string Version { get; set; }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }
        /// <summary>
        /// 扩展字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }


    }
}
