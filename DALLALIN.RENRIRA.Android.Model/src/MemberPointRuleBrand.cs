/*
 * Stores one brand line of a member point rule in pos_member_point_rule_brand, and is the element
 * type of MemberPointRule.BrandList in JSON. PointRuleId names the owning rule and BrandId the
 * brand, with Name kept beside it for display. Amount and Point are decimals that the existing
 * comments call the brand amount and the award ratio. Both start at 0 until JSON or a database
 * load sets them.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员积分品牌列表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_point_rule_brand")]
    public class MemberPointRuleBrand : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor required by sqlite-net and Newtonsoft.Json; ids and
        /// text start null and both decimals start at 0.
        /// </summary>
        public MemberPointRuleBrand()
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
        /// 品牌Id
        /// </summary>
        [JsonProperty(PropertyName = "brandId")]
        [Column("brandId")]
        public string BrandId { get; set; }


        /// <summary>
        /// 品牌名称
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
