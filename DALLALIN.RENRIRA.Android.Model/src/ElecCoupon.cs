/*
 * Defines the JSON shapes for electronic coupons. ElecCoupon holds one coupon's identity, discount
 * rule, validity and scope. Its nested lists of ElecCouponCategory, ElecCouponBrand,
 * ElecCouponGoods, ElecCouponStore and ElecCouponTime rows narrow where and when it applies.
 * ElecCouponPackage groups ElecCoupon records, and ElecCouponCheckDetail pairs a coupon id with an
 * amount. Each class uses Newtonsoft.Json opt-in mode, so only members tagged with JsonProperty
 * are read from or written to JSON. The logic sits in three read-only getters: StatusDes and
 * FitRangeDes turn codes into display text, and ElecCouponTime.CheckTime tests a stored time
 * against a weekday and a clock window.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// In opt-in mode, a property without JsonProperty is neither read nor written. FitRangeDes
    /// below has no JsonProperty, so it never appears in JSON. StatusDes is excluded twice over: it
    /// has no JsonProperty and it also carries JsonIgnore.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCoupon
    {
        /// <summary>
        /// A plain flag with no logic in this class; if the selected key is absent during
        /// deserialization, it keeps the bool default of false.
        /// </summary>
        [JsonProperty(PropertyName = "selected")]
        public bool Selected { get; set; }

        /// <summary>
        /// Kept as an int code rather than a bool; nothing in this class reads or interprets its
        /// values.
        /// </summary>
        [JsonProperty(PropertyName = "isFreeze")]
        public int IsFreeze { get; set; }

        /// <summary>
        /// Carried as a raw string; this class never compares it with any other tenant value.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 优惠券Id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string CouponId { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        [JsonProperty(PropertyName = "typeId")]
        public string TypeId { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [JsonProperty(PropertyName = "typeNo")]
        public string TypeNo { get; set; }

        /// <summary>
        /// 优惠券计划ID
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponPlanId { get; set; }

        /// <summary>
        /// 优惠券计划号
        /// </summary>
        [JsonProperty(PropertyName = "couponCode")]
        public string CouponPlanCode { get; set; }

        /// <summary>
        /// 优惠券号
        /// </summary>
        [JsonProperty(PropertyName = "couponNo")]
        public string CouponNo { get; set; }

        /// <summary>
        /// 优惠券名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Stored as delivered, with no checks or derived values built on it here.
        /// </summary>
        [JsonProperty(PropertyName = "sourceSign")]
        public string SourceSign { get; set; }

        /// <summary>
        /// Read from JSON key couponName and independent of Name, which reads key name; neither
        /// getter in this class falls back from one to the other.
        /// </summary>
        [JsonProperty(PropertyName = "couponName")]
        public string CouponName { get; set; }

        /// <summary>
        /// Free text stored as received; FitRangeDes and StatusDes do not use it.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// 优惠类型（0全额折扣 1金额折扣 2兑换消费）
        /// </summary>
        [JsonProperty(PropertyName = "discountType")]
        public int DiscountType { get; set; }

        /// <summary>
        /// 会员
        /// </summary>
        [JsonProperty(PropertyName = "member")]
        public Member Member { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        [JsonProperty(PropertyName = "cardList")]
        public List<MemberCard> CardList { get; set; }

        /// <summary>
        /// 优惠值
        /// </summary>
        [JsonProperty(PropertyName = "discountValue")]
        public decimal DiscountValue { get; set; }

        /// <summary>
        /// 状态（0:未领取 1已领取 2已核销 3已失效）
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Computed fresh on every read from Status, using the labels listed in Status's doc
        /// comment. Any code outside 0 to 3, for example 4 or -1, matches no case and returns the
        /// invalid-status default instead. The value is never cached, so it always reflects the
        /// current Status.
        /// </summary>
        [JsonIgnore]
        public string StatusDes
        {
            get
            {
                // This is the fallback for unknown codes; the switch overwrites it only when one
                // of the four cases matches.
                string statusDes = "非法";
                switch (this.Status)
                {
                    // The cases follow the 0 to 3 order of Status's doc comment; a new status code
                    // needs its own case here, or it shows the fallback label.
                    case 0:
                        statusDes = "未领取";
                        break;
                    case 1:
                        statusDes = "已领取";
                        break;
                    case 2:
                        statusDes = "已核销";
                        break;
                    case 3:
                        statusDes = "已失效";
                        break;
                }

                // Exactly one label is returned for each Status value, and the result is never
                // null.
                return statusDes;
            }
        }

        /// <summary>
        /// An int code rather than a bool; nothing in this class reads it.
        /// </summary>
        [JsonProperty(PropertyName = "canUnionUse")]
        public int CanUnionUse { get; set; }

        /// <summary>
        /// 有效开始时间
        /// </summary>
        [JsonProperty(PropertyName = "beginEffectiveTime")]
        public string BeginEffectiveTime { get; set; }

        /// <summary>
        /// 有效结束时间
        /// </summary>
        [JsonProperty(PropertyName = "endEffectiveTime")]
        public string EndEffectiveTime { get; set; }

        /// <summary>
        /// The scope code read by FitRangeDes. Value 1 means store-wide, 2 part of the goods, 3
        /// part of the categories and 4 part of the brands, per the labels there. Any other value
        /// yields empty text.
        /// </summary>
        [JsonProperty(PropertyName = "fitRange")]
        public int FitRange { get; set; }

        /// <summary>
        /// 范围描述
        /// </summary>
        public string FitRangeDes
        {
            // Builds the text in two stages: first a label chosen by FitRange, then, for a
            // disabled coupon with a reason, that label is thrown away and replaced. Example:
            // FitRange = 2, Enable = false and Reason = "X" gives the unavailable-reason prefix
            // followed by X. The same coupon with Enable = true gives the part-of-goods label.
            get
            {
                // Empty rather than null, so a FitRange outside 1 to 4, such as 0, still returns a
                // usable string.
                string fitRangeDes = "";
                // The checks are exclusive, so at most one label is chosen.
                if (this.FitRange == 1)
                {
                    fitRangeDes = "全场通用";
                }
                else if (this.FitRange == 2)
                {
                    fitRangeDes = "部分商品";
                }
                else if (this.FitRange == 3)
                {
                    fitRangeDes = "部分类别";

                }
                else if (this.FitRange == 4)
                {
                    fitRangeDes = "部分品牌";
                }

                // Both conditions are needed. A disabled coupon with a null or empty Reason keeps
                // its range label, and an enabled coupon ignores any Reason it carries.
                if (!this.Enable && !string.IsNullOrEmpty(this.Reason))
                {
                    // The range label is dropped entirely, not appended to; the output holds only
                    // the fixed prefix, a colon and Reason.
                    fitRangeDes = string.Format("不可用原因:{0}", this.Reason);
                }

                // Callers get either a range label, an unavailable-reason message or an empty
                // string.
                return fitRangeDes;
            }
        }

        /// <summary>
        /// Defaults to true, so a coupon deserialized without an enable key counts as enabled, and
        /// FitRangeDes shows its range label.
        /// </summary>
        [JsonProperty(PropertyName = "enable")]
        public bool Enable { get; set; } = true;

        /// <summary>
        /// Starts as an empty string rather than null. An explicit JSON null still replaces it,
        /// which FitRangeDes tolerates through IsNullOrEmpty.
        /// </summary>
        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; } = string.Empty;

        /// <summary>
        /// 配送类型
        /// </summary>
        [JsonProperty(PropertyName = "deliveryType")]
        public int DeliveryType { get; set; }

        /// <summary>
        /// Stored as delivered; nothing in this class compares it with Quantity, GetLimit or
        /// DayLimitQuantity.
        /// </summary>
        [JsonProperty(PropertyName = "usedNum")]
        public int UsedNum { get; set; }

        /// <summary>
        /// 总发放数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// 封面图片
        /// </summary>
        [JsonProperty(PropertyName = "coverLogo")]
        public string CoverLogo { get; set; }

        /// <summary>
        /// 封面文字
        /// </summary>
        [JsonProperty(PropertyName = "coverContext")]
        public string CoverContext { get; set; }

        /// <summary>
        /// 时间类型
        /// </summary>
        [JsonProperty(PropertyName = "dateType")]
        public int DateType { get; set; }

        /// <summary>
        /// 固定时间起始周期
        /// </summary>
        [JsonProperty(PropertyName = "fixedBeginTerm")]
        public int FixedBeginTerm { get; set; }

        /// <summary>
        /// 固定时间周期
        /// </summary>
        [JsonProperty(PropertyName = "fixedTerm")]
        public int FixedTerm { get; set; }

        /// <summary>
        /// 最低消费
        /// </summary>
        [JsonProperty(PropertyName = "leastCost")]
        public decimal LeastCost { get; set; }

        /// <summary>
        /// 领取限制
        /// </summary>
        [JsonProperty(PropertyName = "getLimit")]
        public int GetLimit { get; set; }

        /// <summary>
        /// 使用时间标识
        /// </summary>
        [JsonProperty(PropertyName = "useTimeFlag")]
        public int UseTimeFlag { get; set; }

        /// <summary>
        /// 是否参与单品打折
        /// </summary>
        [JsonProperty(PropertyName = "canUseForDiscount")]
        public int CanUseForDiscount { get; set; }

        /// <summary>
        /// 是否参与变价
        /// </summary>
        [JsonProperty(PropertyName = "canUseForBargin")]
        public int CanUseForBargin { get; set; }

        /// <summary>
        /// 是否参与会员折扣
        /// </summary>
        [JsonProperty(PropertyName = "canUseForMemberDiscount")]
        public int CanUseForMemberDiscount { get; set; }

        /// <summary>
        /// 是否参与促销
        /// </summary>
        [JsonProperty(PropertyName = "canUseForPromotion")]
        public int CanUseForPromotion { get; set; }

        /// <summary>
        /// 使用时间类型
        /// </summary>
        [JsonProperty(PropertyName = "useTimeType")]
        public string UseTimeType { get; set; }

        /// <summary>
        /// 领取时间标识
        /// </summary>
        [JsonProperty(PropertyName = "gainTimeFlag")]
        public string GainTimeFlag { get; set; }

        /// <summary>
        /// 领取时间类型
        /// </summary>
        [JsonProperty(PropertyName = "gainTimeType")]
        public string GainTimeType { get; set; }

        /// <summary>
        /// 可否转赠朋友
        /// </summary>
        [JsonProperty(PropertyName = "canGiveFriend")]
        public string CanGiveFriend { get; set; }

        /// <summary>
        /// 消费门店id
        /// </summary>
        [JsonProperty(PropertyName = "consumeStoreId")]
        public string ConsumeStoreId { get; set; }

        /// <summary>
        /// 消费门店编号
        /// </summary>
        [JsonProperty(PropertyName = "consumeStoreNo")]
        public string ConsumeStoreNo { get; set; }

        /// <summary>
        /// 消费门店名称
        /// </summary>
        [JsonProperty(PropertyName = "consumeStoreName")]
        public string ConsumeStoreName { get; set; }

        /// <summary>
        /// 消费门店标识
        /// </summary>
        [JsonProperty(PropertyName = "consumeStoreFlag")]
        public int ConsumeStoreFlag { get; set; }

        /// <summary>
        /// 每天限制数量
        /// </summary>
        [JsonProperty(PropertyName = "dayLimitQuantity")]
        public int DayLimitQuantity { get; set; }

        /// <summary>
        /// 范围分类
        /// </summary>
        [JsonProperty(PropertyName = "categoryList")]
        public List<ElecCouponCategory> CategoryList { get; set; }

        /// <summary>
        /// 范围品牌
        /// </summary>
        [JsonProperty(PropertyName = "brandList")]
        public List<ElecCouponBrand> BrandList { get; set; }

        /// <summary>
        /// 范围商品
        /// </summary>
        [JsonProperty(PropertyName = "goodsList")]
        public List<ElecCouponGoods> GoodsList { get; set; }

        /// <summary>
        /// 排除商品
        /// </summary>
        [JsonProperty(PropertyName = "exgoodsList")]
        public List<ElecCouponGoods> ExgoodsList { get; set; }

        /// <summary>
        /// 消费门店列表
        /// </summary>
        [JsonProperty(PropertyName = "consumeStoreList")]
        public List<ElecCouponStore> ConsumeStoreList { get; set; }

        /// <summary>
        /// 使用时间列表
        /// </summary>
        [JsonProperty(PropertyName = "useTimeList")]
        public List<ElecCouponTime> UseTimeList { get; set; }

    }

    /// <summary>
    /// 类别
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponCategory
    {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponId { get; set; }

        /// <summary>
        /// 优惠券号
        /// </summary>
        [JsonProperty(PropertyName = "couponCode")]
        public string CouponCode { get; set; }

        /// <summary>
        /// 类别Id
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 类别编号
        /// </summary>
        [JsonProperty(PropertyName = "categoryCode")]
        public string CategoryCode { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [JsonProperty(PropertyName = "categoryName")]
        public string CategoryName { get; set; }

        /// <summary>
        /// 类别树节点
        /// </summary>
        [JsonProperty(PropertyName = "categoryPath")]
        public string CategoryPath { get; set; }
    }

    /// <summary>
    /// 品牌
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponBrand
    {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponId { get; set; }

        /// <summary>
        /// 优惠券号
        /// </summary>
        [JsonProperty(PropertyName = "couponCode")]
        public string CouponCode { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        [JsonProperty(PropertyName = "brandId")]
        public string BrandId { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        [JsonProperty(PropertyName = "brandName")]
        public string BrandName { get; set; }

    }

    /// <summary>
    /// 商品
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponGoods
    {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponId { get; set; }

        /// <summary>
        /// 优惠券号
        /// </summary>
        [JsonProperty(PropertyName = "couponCode")]
        public string CouponCode { get; set; }

        /// <summary>
        /// 材料Id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 材料编号
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }

        /// <summary>
        /// 材料名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 规格Id
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }

    }

    /// <summary>
    /// 指定门店
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponStore
    {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponId { get; set; }

        /// <summary>
        /// 优惠券号
        /// </summary>
        [JsonProperty(PropertyName = "couponCode")]
        public string CouponCode { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }
    }

    /// <summary>
    /// 限制使用时间
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponTime
    {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponId { get; set; }

        /// <summary>
        /// 优惠券号
        /// </summary>
        [JsonProperty(PropertyName = "couponCode")]
        public string CouponCode { get; set; }

        /// <summary>
        /// 限制类型
        /// </summary>
        [JsonProperty(PropertyName = "limitType")]
        public int LimitType { get; set; }

        /// <summary>
        /// 星期
        /// </summary>
        [JsonProperty(PropertyName = "week")]
        public int Week { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        [JsonProperty(PropertyName = "beginDate")]
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [JsonProperty(PropertyName = "endDate")]
        public string EndDate { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty(PropertyName = "beginTime")]
        public string BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty(PropertyName = "endTime")]
        public string EndTime { get; set; }

        /// <summary>
        /// 当前时间
        /// </summary>
        [JsonProperty(PropertyName = "currentTime")]
        public DateTime CurrentTime { get; set; }


        /// <summary>
        /// 是否符合时间
        /// </summary>
        public bool CheckTime
        {
            // Tests the object's own CurrentTime, which comes from JSON key currentTime, not from
            // the device clock. It applies up to two filters and returns false on the first
            // failure. When LimitType is 0, the weekday of CurrentTime must equal Week. For every
            // LimitType, CurrentTime must fall inside the half-open window from BeginTime
            // (inclusive) to EndTime (exclusive). BeginDate and EndDate play no part in this
            // check.
            get
            {
                // Returned only when no check has returned false; nothing ever sets it to false.
                bool pass = true;
                //按天
                if (this.LimitType == 0)
                {
                    // DayOfWeek numbers Sunday as 0 through Saturday as 6, so Week must use the
                    // same numbering. A Monday CurrentTime gives 1 and matches only Week = 1.
                    int week = (int)this.CurrentTime.DayOfWeek;
                    if (week != this.Week)
                    {
                        // A weekday mismatch ends the check before any time parsing takes place.
                        return false;
                    }
                }

                // Convert.ToDateTime parses according to the current culture. Any string it
                // rejects, including an empty one, throws here and is caught below.
                try
                {
                    // A time-only string such as "08:00" parses to that time on the current date,
                    // so the window is anchored to today rather than to CurrentTime's date.
                    DateTime began = Convert.ToDateTime(this.BeginTime);
                    DateTime end = Convert.ToDateTime(this.EndTime);
                    // CompareTo compares full date and time. Example: with BeginTime "08:00",
                    // EndTime "20:00" and a CurrentTime on the same date, 08:00 and 19:59 pass but
                    // 20:00 fails. If EndTime is not later than BeginTime, no time can pass.
                    if (this.CurrentTime.CompareTo(began) < 0 || this.CurrentTime.CompareTo(end) >= 0)
                    {
                        // Falling outside the window fails the check regardless of LimitType.
                        return false;
                    }
                }
                catch (System.Exception)
                {
                    // A parse failure counts as outside the allowed time, so a malformed time
                    // string makes CheckTime false instead of raising an exception to the caller.
                    return false;
                }

                // Reaching this line means the weekday test, if it applied, and the time window
                // both passed.
                return pass;
            }
        }
    }

    /// <summary>
    /// 优惠券校验明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponCheckDetail
    {
        /// <summary>
        /// 优惠券Id
        /// </summary>
        [JsonProperty(PropertyName = "couponId")]
        public string CouponId { get; set; }

        /// <summary>
        /// 兑换的消费金额
        /// </summary>
        [JsonProperty(PropertyName = "consumAmount")]
        public decimal ConsumAmount { get; set; }
    }

    /// <summary>
    /// 优惠券套餐
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponPackage
    {
        /// <summary>
        /// 套餐Id
        /// </summary>
        [JsonProperty(PropertyName = "packageId")]
        public string PackageId { get; set; }

        /// <summary>
        /// 套餐编号
        /// </summary>
        [JsonProperty(PropertyName = "packageNo")]
        public string PackageNo { get; set; }

        /// <summary>
        /// 套餐名称
        /// </summary>
        [JsonProperty(PropertyName = "packageName")]
        public string PackageName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        [JsonProperty(PropertyName = "details")]
        public List<ElecCoupon> Details { get; set; }
    }
}
