/*
 * Holds one payment line of a member stored-value recharge order, as a flat record that goes both
 * to JSON through Newtonsoft and to the local SQLite table pos_member_plus_recharge_order_pay.
 * Serialization is opt-in, and every property here carries JsonProperty. ClientId is the one
 * property marked Ignore, so it travels in JSON but has no column and comes back unset when a row
 * is read from the database. JSON key and column name are set separately per property and differ
 * in places, such as cardno against cardNo, so a rename must touch the right attribute. The class
 * keeps no rules of its own: amounts, balances and points are stored as given, and flags are plain
 * ints.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员储值支付信息
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_plus_recharge_order_pay")]
    public class PlusMemberRechargePays : BaseEntity
    {
	    //商家ID
	    [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

	    //订单ID
	    [JsonProperty(PropertyName = "orderId")]
        [Column("orderId")]
        public string OrderId { get; set; }

	    //客户端编号
        [JsonProperty(PropertyName = "clientId")]
        [Ignore]
        public string ClientId { get; set; }

        //客户端单号
	    [JsonProperty(PropertyName = "clientOrderId")]
        [Column("clientOrderId")]
        public string ClientOrderId { get; set; }

	    //三方交易号
	    [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { get; set; }

        //入账门店id
        [JsonProperty(PropertyName = "StoreId")]
        [Column("storeId")]
        public string StoreId { get; set; }

	    //入账门店编号
	    [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

	    //入账门店名
	    [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }

	    //订单编号
	    [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

	    //支付编号
	    [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

	    //支付方式
	    [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

	    //金额
	    [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }

	    //实付金额
	    [JsonProperty(PropertyName = "paidAmount")]
        [Column("paidAmount")]
        public decimal PaidAmount { get; set; }

	    //平台优惠
	    [JsonProperty(PropertyName = "platformDiscount")]
        [Column("platformDiscount")]
        public decimal PlatformDiscount { get; set; }

	    //平台实付
	    [JsonProperty(PropertyName = "platformPaid")]
        [Column("platformPaid")]
        public decimal PlatformPaid { get; set; }

	    //退款编号
	    [JsonProperty(PropertyName = "refundNo")]
        [Column("refundNo")]
        public string RefundNo { get; set; }

	    //支付单号(用于支付成功后冲正）
	    [JsonProperty(PropertyName = "payNo")]
        [Column("payNo")]
        public string PayNo { get; set; }

	    //预支付单号
	    [JsonProperty(PropertyName = "prePayNo")]
        [Column("prePayNo")]
        public string PrePayNo { get; set; }

	    //渠道单号
	    [JsonProperty(PropertyName = "channelNo")]
        [Column("channelNo")]
        public string ChannelNo { get; set; }

	    //支付凭证兑换码
	    [JsonProperty(PropertyName = "voucherNo")]
        [Column("voucherNo")]
        public string VoucherNo { get; set; }

	    //状态
	    [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

	    //状态说明
	    [JsonProperty(PropertyName = "statusDesc")]
        [Column("statusDesc")]
        public string StatusDesc { get; set; }

	    //关注
	    [JsonProperty(PropertyName = "subscribe")]
        [Column("subscribe")]
        public int Subscribe { get; set; }

	    //使用确认
	    [JsonProperty(PropertyName = "useConfirmed")]
        [Column("useConfirmed")]
        public int UseConfirmed { get; set; }

	    //交易账户名称
	    [JsonProperty(PropertyName = "accountName")]
        [Column("accountName")]
        public string AccountName { get; set; }

	    //银行类型
	    [JsonProperty(PropertyName = "bankType")]
        [Column("bankType")]
        public string BankType { get; set; }

	    //备注
	    [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }

	    //积分标记
	    [JsonProperty(PropertyName = "pointFlag")]
        [Column("pointFlag")]
        public int PointFlag { get; set; }

	    //0-没计营业额 1-计营业额
	    [JsonProperty(PropertyName = "incomeFlag")]
        [Column("incomeFlag")]
        public int IncomeFlag { get; set; }

	    //卡号
	    [JsonProperty(PropertyName = "cardno")]
        [Column("cardNo")]
        public string CardNo { get; set; }

	    //充值之前卡余额
	    [JsonProperty(PropertyName = "cardPreAmount")]
        [Column("cardPreAmount")]
        public decimal CardPreAmount { get; set; }

	    //充值之后卡余额
	    [JsonProperty(PropertyName = "cardAftAmount")]
        [Column("cardAftAmount")]
        public decimal CardAftAmount { get; set; }

	    //卡充值金额
	    [JsonProperty(PropertyName = "cardChangeAmount")]
        [Column("cardChangeAmount")]
        public decimal CardChangeAmount { get; set; }

	    //充值之前卡积分
	    [JsonProperty(PropertyName = "cardPrePoint")]
        [Column("cardPrePoint")]
        public decimal CardPrePoint { get; set; }

	    //充值卡积分
	    [JsonProperty(PropertyName = "cardChangePoint")]
        [Column("cardChangePoint")]
        public decimal CardChangePoint { get; set; }

	    //充值之后卡积分
	    [JsonProperty(PropertyName = "cardAftPoint")]
        [Column("cardAftPoint")]
        public decimal CardAftPoint { get; set; }

	    //会员手机号
	    [JsonProperty(PropertyName = "memberMobileNo")]
        [Column("memberMobileNo")]
        public string MemberMobileNo { get; set; }

	    //会员工卡号
	    [JsonProperty(PropertyName = "cardFaceNo")]
        [Column("cardFaceNo")]
        public string CardFaceNo { get; set; }

	    //班次ID
	    [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

	    //班次号
	    [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

	    //班次名
	    [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

	    /// <summary>
	    /// Extra text slot with the same JSON key and column name; nothing in this class gives it a
	    /// meaning or reads it, so it holds whatever the caller or the server supplies.
	    /// </summary>
	    [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

	    /// <summary>
	    /// Second extra text slot, stored and serialized the same way as Ext1, and null unless set.
	    /// </summary>
	    [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

	    /// <summary>
	    /// Third extra text slot; like Ext1 and Ext2 it has no initializer, so on a new object it
	    /// starts as null.
	    /// </summary>
	    [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

	    /// <summary>
	    /// Payment time is kept as text, not DateTime, and the initializer stamps it with the local
	    /// clock when the object is constructed, as year-month-day then 24-hour time, 19
	    /// characters. Newtonsoft and SQLite both construct the object before filling its
	    /// properties, so a loaded value replaces the stamp, while a JSON body or row without this
	    /// field keeps the time of loading. In a .NET custom format the colon is the culture's time
	    /// separator, so the text follows the current culture.
	    /// </summary>
	    [JsonProperty(PropertyName = "payTime")]
        [Column("payTime")]
        public string PayTime { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

	    /// <summary>
	    /// Gets the same construction-time stamp as PayTime but from a separate DateTime.Now call,
	    /// so on a new object the two can differ if the clock crosses a second between the
	    /// initializers; a real finish time has to be set by the caller.
	    /// </summary>
	    [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


        /// <summary>
        /// 付款渠道
        /// </summary>
        [JsonProperty(PropertyName = "payChannel")]
        [Column("payChannel")]
        public PayChannelEnum PayChannel { get; set; } = PayChannelEnum.无;


    }
}
