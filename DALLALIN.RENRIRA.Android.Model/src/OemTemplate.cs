using Newtonsoft.Json;
using System;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// OEM页面模板设置
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_oem")]
    public class OemTemplate : BaseEntity
    {
        /// <summary>
        /// 租户编号 
        /// </summary>    
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 模板编号
        /// </summary>    
        [JsonProperty(PropertyName = "templateId")]
        [Column("templateId")]
        public string TemplateId { get; set; }

        /// <summary>
        /// 对象（Login/Setting）
        /// </summary>    
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public string Type { get; set; }

        /// <summary>
        /// ItemKey
        /// </summary>    
        [JsonProperty(PropertyName = "itemKey")]
        [Column("itemKey")]
        public string ItemKey { get; set; }

        /// <summary>
        ///  ItemValue
        /// </summary>    
        [JsonProperty(PropertyName = "itemValue")]
        [Column("itemValue")]
        public string ItemValue { get; set; }

        /// <summary>
        /// 备用字段1
        /// </summary>    
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 备用字段2
        /// </summary>    
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 备用字段3
        /// </summary>    
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

    }
}
