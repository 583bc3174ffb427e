using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 商品促销政策
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    public class PromotionProductEx : BaseEntity
    {
        /// <summary>
        /// 促销政策主表id
        /// </summary>
        [JsonProperty(PropertyName = "promotionId")]
        public string PromotionId { get; set; }
        /// <summary>
        /// 促销政策主表编码
        /// </summary>
        [JsonProperty(PropertyName = "promotionSn")]
        public string PromotionSn { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }
        /// <summary>
        /// 商品规格表ID
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }
        /// <summary>
        /// 满足金额条件
        /// </summary>
        [JsonProperty(PropertyName = "lowerAmountLimit")]
        public decimal LowerAmountLimit { get; set; }
        /// <summary>
        /// 满足数量条件
        /// </summary>
        [JsonProperty(PropertyName = "lowerQuantityLimit")]
        public decimal LowerQuantityLimit { get; set; }
        /// <summary>
        /// 优惠价
        /// </summary>
        [JsonProperty(PropertyName = "specialPrice")]
        public decimal SpecialPrice { get; set; }
        /// <summary>
        /// 优惠折扣数，0.98
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        public decimal Discount { get; set; }
        /// <summary>
        /// 优惠后金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount { get; set; }
        /// <summary>
        /// 每订单限购数量
        /// </summary>
        [JsonProperty(PropertyName = "orderNumLimit")]
        public decimal OrderNumLimit { get; set; }
        /// <summary>
        /// 赠送商品数量
        /// </summary>
        [JsonProperty(PropertyName = "giftProNumLimit")]
        public decimal GiftProNumLimit { get; set; }
        /// <summary>
        /// 赠送商品金额
        /// </summary>
        [JsonProperty(PropertyName = "giftProAmountLimit")]
        public decimal GiftProAmountLimit { get; set; }
        /// <summary>
        /// 组合编号
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        public string GroupNo { get; set; }
        /// <summary>
        /// 状态，0，进行中，1未开始，2，已结束
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        public string StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty(PropertyName = "endTime")]
        public string EndTime { get; set; }
        /// <summary>
        /// 指定每日还是每周还是大促活动每月
        /// </summary>
        [JsonProperty(PropertyName = "dayType")]
        public string DayType { get; set; }
        /// <summary>
        /// 每天或者每周
        /// </summary>
        [JsonProperty(PropertyName = "validWeek")]
        public string ValidWeek { get; set; }
        /// <summary>
        /// 每月
        /// </summary>
        [JsonProperty(PropertyName = "validMonth")]
        public string ValidMonth { get; set; }


    }
}
