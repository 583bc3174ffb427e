/*
 * Maps a custom category to the SQLite table pos_make_category and to JSON under matching names.
 * Its state is held in small int codes (Type, IsRadio and DeleteFlag) whose meanings come only
 * from the summaries. The class checks none of them and adds no defaults, so each int starts at 0.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 定制类目
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_make_category")]
    public class MakeCategory : BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MakeCategory() : base()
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
        //类型（出，加出配菜，加价）
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type
        {
            get; set;
        }

        /// <summary>
        //生产方式: 1: 按类目强制单选，默认0:不单选
        /// </summary>
        [JsonProperty(PropertyName = "isRadio")]
        [Column("isRadio")]
        public int IsRadio {
            // An int, so a value other than 1 or 0 is stored unchanged; 0 is also the value of a
            // new object.
            get; set;
        }

        /// <summary>
        /// 排序
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public String OrderNo
        {
            // A string, so a text sort puts "10" before "2". Order numerically only after parsing,
            // or keep all values padded to one width, such as "02" and "10".
            get;set;
        }

        /// <summary>
        /// 颜色
        /// </summary>
        [JsonProperty(PropertyName = "color")]
        [Column("color")]
        public String Color
        {
            get;set;
        }

        /// <summary>
        /// 1：有效，0：无效,-1:已删除
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag
        {
            // Three states rather than a bool, so a test for valid rows should compare with 1. A
            // nonzero check would also accept -1.
            get; set;
        }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public String Ext1
        {
            get;set;
        }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public String Ext2
        {
            get;set;
        }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public String Ext3
        {
            get;set;
        }
    }
}
