/*
 * Holds one product or spec rule of a promotion, read from JSON and stored in
 * pos_promotion_product. Besides the shared threshold, discount, amount and gift fields, it
 * carries an upper quantity limit with its comparison setting Up, a special price, and per-order,
 * per-day and per-activity purchase limits. It also has a group number that lets rows be grouped
 * together. Every limit is a decimal defaulting to 0 when missing, and this class does not keep
 * the lower limit below the upper one. Only Status is kept out of the table.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
	/// <summary>
	/// 商品促销政策
	/// </summary>
	[Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    [Table("pos_promotion_product")]
    public class PromotionProduct : BaseEntity
    {
     

        #region ignore
        /// <summary>
        /// Status is Ignore, so it is lost on save and reads back as 0. Only an object parsed
        /// directly from JSON holds the sent value.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Ignore]
        public int Status { get; set; }


        #endregion ignore

        /// <summary>
        /// TenantId is a stored column with no check in this class.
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
        /// 满足金额条件
        /// </summary>
        [JsonProperty(PropertyName = "lowerAmountLimit")]
        [Column("lowerAmountLimit")]
        public decimal LowerAmountLimit { get; set; }
        /// <summary>
        /// 满足数量条件
        /// </summary>
        [JsonProperty(PropertyName = "lowerQuantityLimit")]
        [Column("lowerQuantityLimit")]
        public decimal LowerQuantityLimit { get; set; }
        /// <summary>
        /// 数量上限
        /// </summary>
        [JsonProperty(PropertyName = "upperQuantityLimit")]
        [Column("upperQuantityLimit")]
        public decimal UpperQuantityLimit { get; set; }
        /// <summary>
        /// 数量上限比较方式
        /// </summary>
        [JsonProperty(PropertyName = "up")]
        [Column("up")]
        public Consts.FU Up { get; set; }
        /// <summary>
        /// 优惠价
        /// </summary>
        [JsonProperty(PropertyName = "specialPrice")]
        [Column("specialPrice")]
        public decimal SpecialPrice { get; set; }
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
        /// 每订单限购数量
        /// </summary>
        [JsonProperty(PropertyName = "orderNumLimit")]
        [Column("orderNumLimit")]
        public decimal OrderNumLimit { get; set; }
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
        /// <summary>
        /// 组合编号
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        [Column("groupNo")]
        public string GroupNo { get; set; }

        /// <summary>
        /// 购买每天限购数量
        /// </summary>
        [JsonProperty(PropertyName = "dayNumLimit")]
        [Column("dayNumLimit")]
        public decimal DayNumLimit { get; set; }

        /// <summary>
        /// 每次活动限购数量
        /// </summary>
        [JsonProperty(PropertyName = "allNumLimit")]
        [Column("allNumLimit")]
        public decimal AllNumLimit { get; set; }
    }
}
