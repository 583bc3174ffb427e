/*
 * Maps a channel sales setting to the SQLite table pos_line_sales_setting and to JSON under
 * matching names. Each row holds a key and value pair plus a template id and number, all as
 * strings.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 通道销售设置
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_line_sales_setting")]
    public class LineSalesSetting : BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LineSalesSetting() : base()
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
        /// 通道编码
        /// </summary>
        [JsonProperty(PropertyName = "setKey")]
        [Column("setKey")]
        public String SetKey
        {
            get;set;
        }

        /// <summary>
        /// 销售方式
        /// </summary>
        [JsonProperty(PropertyName = "setValue")]
        [Column("setValue")]
        public String SetValue
        {
            // The value is text, so any number or choice it stands for must be parsed by the
            // reader; nothing here checks it.
            get;set;
        }

        /// <summary>
        /// 灯光
        /// </summary>
        [JsonProperty(PropertyName = "templateId")]
        [Column("templateId")]
        public String TemplateId
        {
            // TemplateId and TemplateNo are two separate strings, and the class does not keep them
            // in step.
            get;set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "templateNo")]
        [Column("templateNo")]
        public String TemplateNo
        {
            get;set;
        }
    }
}
