/*
 * Holds one promotion rule attached to a product: its promotion identity, thresholds by amount and
 * quantity, the special price or discount it grants, purchase limits, status, and the period and
 * days on which it applies. ProductExt carries a list of these in PromotionList, which is Ignored
 * for SQLite, so that list reaches a ProductExt only through JSON or code, not from a database
 * row.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// No Table or Column attributes appear, unlike the other records here, and every property is
    /// opt-in JSON. Time fields and day lists are kept as strings: ValidWeek and ValidMonth hold
    /// comma-separated numbers that code checking a day must split and parse first. StartTime and
    /// EndTime are not parsed in this class.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProductPromotion : BaseEntity
    {
        /// <summary>
        /// Parameterless constructor used by Json.NET; numeric limits and Status start at 0, and
        /// strings at null, until JSON sets them.
        /// </summary>
        public ProductPromotion()
        {
        }

        /// <summary>
        /// 促销活动Id
        /// </summary>
        [JsonProperty(PropertyName = "promotionId")]
        public string PromotionId { get; set; }

        /// <summary>
        /// 促销活动编号
        /// </summary>
        [JsonProperty(PropertyName = "promotionSn")]
        public string PromotionSn { get; set; }


        /// <summary>
        /// 下限金额
        /// </summary>
        [JsonProperty(PropertyName = "lowerAmountLimit")]
        public decimal LowerAmountLimit { get; set; }


        /// <summary>
        /// 下限数量
        /// </summary>
        [JsonProperty(PropertyName = "lowerQuantityLimit")]
        public decimal LowerQuantityLimit { get; set; }


        /// <summary>
        /// 特价
        /// </summary>
        [JsonProperty(PropertyName = "specialPrice")]
        public decimal SpecialPrice { get; set; }


        /// <summary>
        /// 让利百分比
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        public decimal Discount { get; set; }


        /// <summary>
        /// 让利金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount { get; set; }


        /// <summary>
        /// 限购数量（零售订单）
        /// </summary>
        [JsonProperty(PropertyName = "orderNumLimit")]
        public decimal OrderNumLimit { get; set; }


        /// <summary>
        /// 赠品数量(实际上没有数据)
        /// </summary>
        [JsonProperty(PropertyName = "giftProNumLimit")]
        public decimal GiftProNumLimit { get; set; }


        /// <summary>
        /// 赠品金额(实际上没有数据)
        /// </summary>
        [JsonProperty(PropertyName = "giftProAmountLimit")]
        public decimal GiftProAmountLimit { get; set; }

        /// <summary>
        /// 折扣组编号
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        public string GroupNo { get; set; }

        /// <summary>
        /// 状态：0待审核 1未开始 2进行中 3已结束 9审核拒绝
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
        /// 特殊日设置：全部、工作日、周末、自定义
        /// </summary>
        [JsonProperty(PropertyName = "dayType")]
        public string DayType { get; set; }

        /// <summary>
        /// 限制周几（如果按周设置，那么这里就是字符串“1,3,5”）
        /// </summary>
        [JsonProperty(PropertyName = "validWeek")]
        public string ValidWeek { get; set; }

        /// <summary>
        /// 限制几号（如果按月设置，那么这里就是字符串“1,3,5”）
        /// </summary>
        [JsonProperty(PropertyName = "validMonth")]
        public string ValidMonth { get; set; }

    }
}
