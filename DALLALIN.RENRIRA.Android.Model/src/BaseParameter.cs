/*
 * Holds one row of the pos_base_parameter table: a tenant's code and name record with a parent
 * reference, a sort number, an enabled flag, a memo and three spare text fields. sqlite-net maps
 * each property to the column named in its Column attribute. Json.NET, set to opt-in, reads and
 * writes only the properties marked JsonProperty, under the same camelCase names. Pager and Mark
 * are excluded from both by Ignore and JsonIgnore, so they exist only on the object in memory and
 * come back as 0 and null after any load from the table or from JSON.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 基础参数表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_base_parameter")]
    public class BaseParameter : BaseEntity
    {
        /// <summary>
        /// sqlite-net calls this parameterless constructor for each row it reads, and Json.NET
        /// calls it before filling properties. It adds nothing beyond BaseEntity and no property
        /// has an initializer, so OrderNo and Enabled start at 0 and every string starts at null
        /// until a column or JSON field fills it.
        /// </summary>
        public BaseParameter() : base()
        {

        }

        /// <summary>
        /// 企业编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "parentId")]
        [Column("parentId")]
        public string ParentId { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        [Column("code")]
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 启用状态 
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "enabled")]
        [Column("enabled")]
        public int Enabled { get; set; }


        /// <summary>
        /// 扩展字段1
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get;  set; }
        
        /// <summary>
        /// 用来多对一标记用法
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int Pager { get; set; }

        /// <summary>
        /// 自定义标记属性
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string Mark { get; set; }

    }
}
