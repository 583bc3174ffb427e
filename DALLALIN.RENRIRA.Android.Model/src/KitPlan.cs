/*
 * Maps a kit plan to the SQLite table pos_kit_plan and to JSON under matching names. Every
 * property is a plain string with no default, validation or logic.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 套餐方案
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_kit_plan")]
    public class KitPlan : BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public KitPlan() : base()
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
        /// 编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public String No
        {
            // No is a string code. Nothing in the class makes it unique, so uniqueness rests on
            // whatever writes the rows.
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
        /// 类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public String Type
        {
            // Type is free text here, while MakeCategory.Type is an int, so the two cannot share
            // one set of constants.
            get;set;
        }
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public String Description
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
            // Ext1 to Ext3 are general-purpose text columns with no meaning fixed by this class.
            // Because they share JSON and column names, anything put in them is both stored and
            // sent.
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
