/*
 * Holds one brand rule of a promotion, read from JSON and stored in pos_promotion_brand. Each row
 * points back to its promotion twice, by PromotionId and by PromotionSn, and also names a rule,
 * category and brand by id. The quantity and amount thresholds, the result values (price,
 * discount, amount, quantity) and the gift limits are plain decimals. They carry no checks or
 * defaults beyond 0, so a missing value reads as 0. Only Status is kept out of the table.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
	/// <summary>
	/// 品牌促销政策
	/// </summary>
	[Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_promotion_brand")]
    public class PromotionBrand : BaseEntity
    {
        /// <summary>
        /// TenantId is stored like every other column. Filtering rows by tenant is left to the
        /// queries that read this table.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

		#region ignore
		/// <summary>
		/// Status is marked Ignore, so it is dropped when the row is saved and reads back as 0 from
		/// pos_promotion_brand. Only a freshly parsed JSON object carries the real value.
		/// </summary>
		[JsonProperty(PropertyName = "status")]
        [Ignore]
        public int Status { get; set; }

        #endregion ignore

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
        /// 规则id
        /// </summary>
        [JsonProperty(PropertyName = "ruleId")]
        [Column("ruleId")]
        public string RuleId { get; set; }
        /// <summary>
        /// 类目id
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        [Column("categoryId")]
        public string CategoryId { get; set; }
        /// <summary>
        /// 品牌id
        /// </summary>
        [JsonProperty(PropertyName = "brandId")]
        [Column("brandId")]
        public string BrandId { get; set; }
        /// <summary>
        /// 品牌类型（2：类别+品牌混合折扣）
        /// </summary>
        [JsonProperty(PropertyName = "brandType")]
        [Column("brandType")]
        public int BrandType { get; set; }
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
        /// 优惠后单价
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        [Column("price")]
        public decimal Price { get; set; }
        /// <summary>
        /// 优惠折扣数，0.98
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }
        /// <summary>
        /// 优惠后金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }
        /// <summary>
        /// 优惠后数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        [Column("quantity")]
        public decimal Quantity { get; set; }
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
