/*
 * Lists one product or spec excluded from a promotion, read from JSON and stored in
 * pos_promotion_product_black. Each row names the promotion by PromotionId and PromotionSn and the
 * item by ProductId and SpecId. All properties are stored.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 指定除外柜台商品政策表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_promotion_product_black")]
    public class PromotionProductBlack : BaseEntity
    {
        /// <summary>
        /// TenantId is a plain stored column. Matching blacklist rows against a sale is done
        /// outside this class.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 促销政策Id
        /// </summary>
        [JsonProperty(PropertyName = "promotionId")]
        [Column("promotionId")]
        public string PromotionId { get; set; }
        /// <summary>
        /// 促销政策编码
        /// </summary>
        [JsonProperty(PropertyName = "promotionSn")]
        [Column("promotionSn")]
        public string PromotionSn { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }

    }
}
