/*
 * Lists one gift product a promotion can hand out, read from JSON and stored in
 * pos_promotion_gift_product. It names the promotion by id and code, the rule it belongs to, and
 * the product and spec given, with the quantity given.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
	/// <summary>
	/// 赠送商品表
	/// </summary>
	[Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_promotion_gift_product")]
    public class PromotionGiftProduct : BaseEntity
    {
        /// <summary>
        /// TenantId is stored as a plain column with no checks.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 促销政策主表Id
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
        /// 提取ruleId
        /// </summary>
        [JsonProperty(PropertyName = "ruleId")]
        [Column("ruleId")]
        public string RuleId { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }
        /// <summary>
        /// 商品规格表ID
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        [Column("quantity")]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Product is Ignore, so the nested product object is kept only while the gift row lives in
        /// memory after JSON parsing. It is null on any row loaded from the table.
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        [Ignore]
        public ProductExt Product { get; set; }

    }
}
