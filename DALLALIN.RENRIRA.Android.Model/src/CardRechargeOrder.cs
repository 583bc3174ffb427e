/*
 * Describes a stored-value card recharge order as a row of pos_card_recharge_order and as a JSON
 * object. It holds the member and card identity, the recharge scheme, payment and recharge states
 * typed as enums, balances and points before and after, charge, actual, total and gift amounts,
 * gift goods and coupon text, and the sales person, cashier, store, POS and shift. Stored members
 * share their column and JSON names. PayTypeNo, PayTypeName, CouponList and RePrint are marked
 * Ignore, so they travel only in JSON; PayTypeNo and PayTypeName are written under capitalized
 * keys. FinishDate is the only property given a value at construction.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 储值卡充值订单表 
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_card_recharge_order")]
    public class CardRechargeOrder : BaseEntity
    {
        /// <summary>
        /// The FinishDate initializer runs before the BaseEntity constructor and this empty body.
        /// It stamps the current local time as text in yyyy-MM-dd HH:mm:ss form, on a 24-hour clock
        /// with zero padding, so five past two in the afternoon shows as 14:05:00 in the time part.
        /// sqlite-net and Json.NET both create orders through this constructor and then assign
        /// stored or received values, so a loaded finishDate replaces the stamp. A JSON payload
        /// without finishDate keeps the time the object was built, which is not the time the order
        /// finished.
        /// </summary>
        public CardRechargeOrder():base() {
               
        }

        /// <summary>
        /// 企业编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]//租户
        public string TenantId { get; set; }

        /// <summary>
        /// 交易单号 
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 交易订单号 
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        [Column("voucherNo")]
        public string VoucherNo { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary> 
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 会员
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        [JsonProperty(PropertyName = "memberNo")]
        [Column("memberNo")]
        public string MemberNo { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        [Column("mobile")]
        public string Mobile { get; set; }
        
        /// <summary>
        /// 电子卡卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        [Column("cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        [Column("cardFaceNo")]
        public string CardFaceNo { get; set; }
        
        /// <summary>
        /// 充值方案ID
        /// </summary>
        [JsonProperty(PropertyName = "schemeId")]
        [Column("schemeId")]
        public string SchemeId { get; set; }

        /// <summary>
        /// 充值方案编码
        /// </summary>
        [JsonProperty(PropertyName = "schemeNo")]
        [Column("schemeNo")]
        public string SchemeNo { get; set; }

        /// <summary>
        /// 充值方案name
        /// </summary>
        [JsonProperty(PropertyName = "schemeName")]
        [Column("schemeName")]
        public string SchemeName { get; set; }
        
        /// <summary>
        /// 单据备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 付款状态
        /// </summary> 
        [JsonProperty(PropertyName = "payStatus")]
        [Column("payStatus")]
        public OrderPaymentStatus PayStatus { get; set; }

        /// <summary>
        /// 充值状态
        /// </summary> 
        [JsonProperty(PropertyName = "rechargeStatus")]
        [Column("rechargeStatus")]
        public RechargeStatusEnum RechargeStatus { get; set; }

        /// <summary>
        /// 充值前余额
        /// </summary>
        [JsonProperty(PropertyName = "preAmount")]
        [Column("preAmount")]
        public decimal PreAmount { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        [JsonProperty(PropertyName = "chargeAmount")]
        [Column("chargeAmount")]
        public decimal ChargeAmount { get; set; }
        /// <summary>
        /// 实际充值金额
        /// </summary>
        [JsonProperty(PropertyName = "actualAmount")]
        [Column("actualAmount")]
        public decimal ActualAmount { get; set; }
        /// <summary>
        /// 总充值金额
        /// </summary>
        [JsonProperty(PropertyName = "totalChargeAmount")]
        [Column("totalChargeAmount")]
        public decimal TotalChargeAmount { get; set; }


        /// <summary>
        /// 赠送金额
        /// </summary>
        [JsonProperty(PropertyName = "giftAmount")]
        [Column("giftAmount")]
        public decimal GiftAmount { get; set; }

        /// <summary>
        /// 充值后金额
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount")]
        [Column("aftAmount")]
        public decimal AftAmount { get; set; }


        /// <summary>
        /// 充值前积分
        /// </summary>
        [JsonProperty(PropertyName = "prePoint")]
        [Column("prePoint")]
        public decimal PrePoint { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        [JsonProperty(PropertyName = "giftPoint")]
        [Column("giftPoint")]
        public decimal GiftPoint { get; set; }

        /// <summary>
        /// 充值后积分
        /// </summary>
        [JsonProperty(PropertyName = "aftPoint")]
        [Column("aftPoint")]
        public decimal AftPoint { get; set; }

        /// <summary>
        /// 赠送实物 
        /// </summary>
        [JsonProperty(PropertyName = "giftDetail")]
        [Column("giftDetail")]
        public string GiftDetail { get; set; }

        /// <summary>
        /// 赠送券
        /// </summary>
        [JsonProperty(PropertyName = "couponDetail")]
        [Column("couponDetail")]
        public string CouponDetail { get; set; }
        
        /// <summary>
        /// 请求信息
        /// </summary>
        [JsonProperty(PropertyName = "requestMessage")]
        [Column("requestMessage")]
        public string RequestMessage { get; set; }

        /// <summary>
        /// 销售人员编码 
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        [Column("salesCode")]
        public string SalesCode { get; set; }

        /// <summary>
        /// 销售人员姓名 
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        [Column("salesName")]
        public string SalesName { get; set; }
        /// <summary>
        /// 收银员编码 
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 收银员 
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 营业点ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 营业点编码
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 营业点名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }
        
        /// <summary>
        /// POS机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }
        /// <summary>
        /// 班次Id
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 支付方式编码
        /// </summary>
        [JsonProperty(PropertyName = "PayTypeNo")]
        [Ignore]
        public string PayTypeNo { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [JsonProperty(PropertyName = "PayTypeName")]
        [Ignore]
        public string PayTypeName { get; set; }


        /// <summary>
        /// Coupons attached to the order, carried only in JSON under couponList. Ignore keeps the
        /// list out of the table, so an order read back from pos_card_recharge_order has CouponList
        /// null, and code that loops over it after a load must check for null or refill it. Nothing
        /// initializes the list, so a new order or a payload without couponList also leaves it
        /// null, while an empty JSON array gives an empty list. The stored couponDetail text column
        /// is separate, and nothing here builds it from this list or this list from it.
        /// </summary>
        [JsonProperty(PropertyName = "couponList")]
        [Ignore]
        public List<ElecCoupon> CouponList { get; set; } //赠送的优惠券

        /// <summary>
        /// Flag sent in JSON as rePrint and never written to the table. As a bool with no
        /// initializer, it is false on every new order, on every order loaded from the table, and
        /// on any payload that leaves out rePrint. Only an explicit true in the JSON or an
        /// assignment in code sets it. Because bool is not nullable, Json.NET raises an error if a
        /// payload sends rePrint as null, where leaving the key out gives false.
        /// </summary>
        [JsonProperty(PropertyName = "rePrint")]
        [Ignore]
        public bool RePrint { get; set; } //是否再次打印
        
        /// <summary>
        /// 完成时间
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    }
}
