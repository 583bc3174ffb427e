/*
 * Stores one per-category discount of a member level in pos_member_level_category_discount, and is
 * also the element type of MemberLevel.CategoryDiscountList in JSON. The level is referenced
 * twice, by LevelId and LevelNo, and the category by CategoryId, No and Name. Here the JSON keys
 * "no" and "name" describe the category, not the level. Discount is a decimal whose scale this
 * class does not fix.
 */
using Newtonsoft.Json;
using System;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员等级 分类折扣
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_level_category_discount")]
    public class MemberLevelCategoryDiscount : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor required by sqlite-net and Newtonsoft.Json; all ids and
        /// names start null and Discount starts at 0.
        /// </summary>
        public MemberLevelCategoryDiscount()
        {
        }

        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 会员等级id
        /// </summary>
        [JsonProperty(PropertyName = "levelId")]
        [Column("levelId")]
        public string LevelId { get; set; }

        /// <summary>
        /// 会员等级编号
        /// </summary>
        [JsonProperty(PropertyName = "levelNo")]
        [Column("levelNo")]
        public string LevelNo { get; set; }
       

        /// <summary>
        /// 关联分类id
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        [Column("categoryId")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 关联分类编号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }
     
        /// <summary>
        /// 关联分类名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }
    }
}
