/*
 * Holds one mixed-combination rule of a promotion, read from JSON and stored in
 * pos_promotion_mix_rule. A row carries quantity and amount thresholds, a discount, result
 * quantity and amount, and gift limits, tied to the promotion by PromotionId and PromotionSn. It
 * has no Ignore members, so every property round-trips through the table unchanged. All limits are
 * unchecked decimals that read as 0 when the JSON omits them.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 组合规则表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_promotion_mix_rule")]
    public class PromotionMixRule : BaseEntity
    {
        /// <summary>
        /// TenantId is a stored column; scoping rows by tenant is left to the code that queries
        /// them.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

		/// <summary>
		/// 促销政策主表id
		/// </summary>
		[JsonProperty(PropertyName = "promotionId")]
        [Column("promotionId")]
        public string PromotionId { get; set; }
        /// <summary>
        /// 促销政策主表编码
        /// </summary>
        [JsonProperty(PropertyName = "promotionSn")]
        [Column("promotionSn")]
        public string PromotionSn { get; set; }
        /// <summary>
        /// 满足数量条件
        /// </summary>
        [JsonProperty(PropertyName = "lowerQuantityLimit")]
        [Column("lowerQuantityLimit")]
        public decimal LowerQuantityLimit { get; set; }
        /// <summary>
        /// 满足金额条件
        /// </summary>
        [JsonProperty(PropertyName = "lowerAmountLimit")]
        [Column("lowerAmountLimit")]
        public decimal LowerAmountLimit { get; set; }
        /// <summary>
        /// 优惠折扣数，0.98
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }
        /// <summary>
        /// 优惠后数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        [Column("quantity")]
        public decimal Quantity { get; set; }
        /// <summary>
        /// 优惠后金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }
        /// <summary>
        /// 赠送商品数量
        /// </summary>
        [JsonProperty(PropertyName = "giftProNumLimit")]
        [Column("giftProNumLimit")]
        public decimal GiftProNumLimit { get; set; }
        /// <summary>
        /// 赠送商品金额
        /// </summary>
        [JsonProperty(PropertyName = "giftProAmountLimit")]
        [Column("giftProAmountLimit")]
        public decimal GiftProAmountLimit { get; set; }

    }
}
