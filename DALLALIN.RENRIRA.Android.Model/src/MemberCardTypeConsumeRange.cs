/*
 * Holds one consumption-range row for a member card type: CardTypeId points at the card type, the
 * category is given by id, number and name, and Proportion holds a decimal ratio for that
 * category. Each property carries matching JsonProperty and Column names, so one object serves
 * both the server JSON and the pos_member_card_type_consume_range table. With
 * MemberSerialization.OptIn, only the marked properties are read or written as JSON. Ext1 to Ext3
 * are free string columns whose meaning is not set here.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员卡类型消费范围
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_card_type_consume_range")]
    public class MemberCardTypeConsumeRange : BaseEntity
    {
        /// <summary>
        /// Parameterless constructor kept public because sqlite-net builds row objects through it
        /// and Newtonsoft.Json uses it when deserializing; every string property starts null and
        /// Proportion starts at 0.
        /// </summary>
        public MemberCardTypeConsumeRange()
        {
        }


        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 卡类型ID
        /// </summary>
        [JsonProperty(PropertyName = "cardTypeId")]
        [Column("cardTypeId")]
        public string CardTypeId { get; set; }

        /// <summary>
        /// 消费分类id
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        [Column("categoryId")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 消费分类编号
        /// </summary>
        [JsonProperty(PropertyName = "categoryNo")]
        [Column("categoryNo")]
        public string CategoryNo { get; set; }

        /// <summary>
        /// 消费分类
        /// </summary>
        [JsonProperty(PropertyName = "categoryName")]
        [Column("categoryName")]
        public string CategoryName { get; set; }

        /// <summary>
        /// 比例
        /// </summary>
        [JsonProperty(PropertyName = "proportion")]
        [Column("proportion")]
        public decimal Proportion { get; set; }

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
