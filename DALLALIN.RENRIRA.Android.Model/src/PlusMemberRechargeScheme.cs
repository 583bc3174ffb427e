/*
 * Describes one stored-value recharge rule as received in JSON: prices, purchase limits and the
 * coupons or coupon packages given with it. Unlike the payment and printer classes it has no Table
 * attribute and no base entity, so it is only a JSON shape and never a local table. Per the field
 * comments, gifts come as plain and fixed coupons and coupon packages, each with an int flag, a
 * validity in days and a list. The four lists have no initializer and stay null when the JSON
 * omits them, so readers must check before iterating.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员储值方案（充值规则）
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class PlusMemberRechargeScheme
    {
        /// <summary>
        /// Rule identifier as a string; with opt-in serialization it is only read from or written
        /// to JSON under the key id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Ticket identifier, kept as sent; nothing in this class ties it to TicketNo.
        /// </summary>
        [JsonProperty(PropertyName = "ticketId")]
        public string TicketId { get; set; }

        /// <summary>
        /// Ticket number, carried under its own JSON key beside TicketId.
        /// </summary>
        [JsonProperty(PropertyName = "ticketNo")]
        public string TicketNo { get; set; }

        /// <summary>
        /// 明细编号
        /// </summary>
        [JsonProperty(PropertyName = "detailNo")]
        public string DetailNo { get; set; }

        /// <summary>
        /// 明细名
        /// </summary>
        [JsonProperty(PropertyName = "detailName")]
        public string DetailName { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [JsonProperty(PropertyName = "effectiveDay")]
        public int EffectiveDay { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        [JsonProperty(PropertyName = "salePrice")]
        public decimal SalePrice { get; set; }

        /// <summary>
        /// 首充价
        /// </summary>
        [JsonProperty(PropertyName = "firstPrice")]
        public decimal FirstPrice { get; set; }

        /// <summary>
        /// 等级价
        /// </summary>
        [JsonProperty(PropertyName = "isLevelPrice")]
        public int IsLevelPrice { get; set; }

        /// <summary>
        /// 消费限额
        /// </summary>
        [JsonProperty(PropertyName = "consumptionQuota")]
        public decimal ConsumptionQuota { get; set; }

        /// <summary>
        /// 购买限次
        /// </summary>
        [JsonProperty(PropertyName = "purchaseTimes")]
        public int PurchaseTimes { get; set; }

        /// <summary>
        /// 购买次数
        /// </summary>
        [JsonProperty(PropertyName = "buyTimes")]
        public int BuyTimes { get; set; }


        /// <summary>
        /// 是否赠券
        /// </summary>
        [JsonProperty(PropertyName = "isCoupon")]
        public int IsCoupon { get; set; }

        /// <summary>
        /// 赠电子卡有效期
        /// </summary>
        [JsonProperty(PropertyName = "couponGiftDay")]
        public int CouponGiftDay { get; set; }

        /// <summary>
        /// 是否赠套餐
        /// </summary>
        [JsonProperty(PropertyName = "isCouponPackage")]
        public int IsCouponPackage { get; set; }


        /// <summary>
        /// 赠套餐有效期
        /// </summary>
        [JsonProperty(PropertyName = "couponPackageGiftDay")]
        public int CouponPackageGiftDay { get; set; }


        /// <summary>
        /// 是否定赠
        /// </summary>
        [JsonProperty(PropertyName = "isCouponFixed")]
        public int IsCouponFixed { get; set; }


        /// <summary>
        /// 固定赠电子卡有效期
        /// </summary>
        [JsonProperty(PropertyName = "couponDay")]
        public int CouponDay { get; set; }

        /// <summary>
        /// 是否固定赠套餐
        /// </summary>
        [JsonProperty(PropertyName = "isCouponPackageFixed")]
        public int IsCouponPackageFixed { get; set; }

        /// <summary>
        /// 固定赠套餐有效期
        /// </summary>
        [JsonProperty(PropertyName = "couponPackageDay")]
        public int CouponPackageDay { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// 面额;
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public decimal Price { get; set; }

        /// <summary>
        /// 赠券
        /// </summary>
        [JsonProperty(PropertyName = "giftCoupon")]
        public List<ElecCoupon> GiftCoupon { get; set; }

        /// <summary>
        /// 赠套餐券
        /// </summary>
        [JsonProperty(PropertyName = "giftCouponPackage")]
        public List<ElecCouponPackage> GiftCouponPackage { get; set; }

        /// <summary>
        /// 赠固定券
        /// </summary>
        [JsonProperty(PropertyName = "giftCouponFixed")]
        public List<ElecCoupon> GiftCouponFixed { get; set; }
        /// <summary>
        /// 赠套餐固定券
        /// </summary>
        [JsonProperty(PropertyName = "giftCouponPackageFixed")]
        public List<ElecCouponPackage> GiftCouponPackageFixed { get; set; }



        /// <summary>
        /// Pager is set to 0 explicitly, the same as the int default, so a scheme built in code and
        /// serialized sends pager 0 unless a caller sets it, and JSON without the key also leaves
        /// it at 0.
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        public int Pager { get; set; } = 0;

    }
}
