/*
 * Stores one category line of a member point rule in pos_member_point_rule_category, and is the
 * element type of MemberPointRule.CategoryList in JSON. PointRuleId names the owning rule. Unlike
 * MemberLevelCategoryDiscount there is no category id field, so No is the only category key this
 * row holds besides Name. Amount and Point are decimals that start at 0 until set.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员积分分类规则
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_point_rule_category")]
    public class MemberPointRuleCategory : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor required by sqlite-net and Newtonsoft.Json; ids and
        /// text start null and both decimals start at 0.
        /// </summary>
        public MemberPointRuleCategory()
        {
        }

        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }
        
        /// <summary>
        /// 会员积分规则Id
        /// </summary>
        [JsonProperty(PropertyName = "pointRuleId")]
        [Column("pointRuleId")]
        public string PointRuleId { get; set; }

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
        /// 品牌金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// 赠送比例
        /// </summary>
        [JsonProperty(PropertyName = "point")]
        [Column("point")]
        public decimal Point { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }
    }
}
