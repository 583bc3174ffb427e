/*
 * Holds one payment line of a gift card sale. It maps to the SQLite table
 * pos_gift_card_sale_order_pay and to JSON with opt-in serialization, so only members marked
 * JsonProperty are read or written as JSON. ClientId and ClientOrderId carry [Ignore], so they
 * travel in JSON but are not stored as columns, and they come back null when a row is loaded from
 * the table. PayTime and FinishDate start as the local time at construction in yyyy-MM-dd HH:mm:ss
 * text, and PayChannel starts as PayChannelEnum.无. A JSON payload that lacks payTime, finishDate
 * or payChannel keeps these defaults.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
    /// <summary>
    /// 卡券销售-订单支付明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_gift_card_sale_order_pay")]
    public class GiftCardSaleOrderPay : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string? TenantId { get; set; }
        /// <summary>
        /// 销售单ID 
        /// </summary>
        [JsonProperty(PropertyName = "orderId"), Column("orderId")]
        public string? OrderId { get; set; }

        /// <summary>
        /// 子订单id
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        [Ignore]
        public string? ClientId { get; set; }

        /// <summary>
        /// 客户端单号
        /// </summary>
        [JsonProperty(PropertyName = "clientOrderId")]
        [Ignore]
        public string? ClientOrderId { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo"), Column("tradeNo")]
        public string? TradeNo { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "StoreId"), Column("storeId")]
        public string? StoreId { get; set; }
        /// <summary>
        /// Store number, kept next to StoreId and StoreName. Both the JSON key and the column are
        /// storeNo, so the value is persisted locally and also sent in the payload. The
        /// neighbouring StoreId is written to JSON under the key StoreId with a capital S, while
        /// its column is storeId.
        /// </summary>
        [JsonProperty(PropertyName = "storeNo"), Column("storeNo")]
        public string? StoreNo { get; set; }
        /// <summary>
        /// Store name, persisted in the storeName column and serialized as storeName. As a nullable
        /// string it starts as null. Under Newtonsoft's default null handling, a null value is
        /// still written to JSON as null rather than being left out.
        /// </summary>
        [JsonProperty(PropertyName = "storeName"), Column("storeName")]
        public string? StoreName { get; set; }
        /// <summary>
        /// 付款顺序0，1，2，3
        /// </summary>
        [JsonProperty(PropertyName = "orderNo"), Column("orderNo")]
        public int OrderNo { get; set; }
        /// <summary>
        /// POS付款方式编号
        /// </summary>
        [JsonProperty(PropertyName = "no"), Column("no")]
        public string? No { get; set; }
        /// <summary>
        /// POS付款方式名称
        /// </summary>
        [JsonProperty(PropertyName = "name"), Column("name")]
        public string? Name { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        [JsonProperty(PropertyName = "amount"), Column("amount")]
        public decimal Amount { get; set; }
        /// <summary>
        /// 实际支付金额
        /// </summary>
        [JsonProperty(PropertyName = "inputAmount"), Column("inputAmount")]
        public decimal InputAmount { get; set; }
        /// <summary>
        /// 实际面值
        /// </summary>
        [JsonProperty(PropertyName = "faceAmount"), Column("faceAmount")]
        public decimal FaceAmount { get; set; }
        /// <summary>
        /// 实际支付金额
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount"), Column("paidAmount")]
        public decimal PaidAmount { get; set; }
        /// <summary>
        /// 超额支付
        /// </summary>
        [JsonProperty(PropertyName = "overAmount"), Column("overAmount")]
        public decimal OverAmount { get; set; }
        /// <summary>
        /// 找零
        /// </summary>
        [JsonProperty(PropertyName = "changeAmount"), Column("changeAmount")]
        public decimal ChangeAmount { get; set; }
        /// <summary>
        /// 平台抵扣金额
        /// </summary>
        [JsonProperty(PropertyName = "platformDiscount"), Column("platformDiscount")]
        public decimal PlatformDiscount { get; set; }
        /// <summary>
        /// 平台付款金额
        /// </summary>
        [JsonProperty(PropertyName = "platformPaid"), Column("platformPaid")]
        public decimal PlatformPaid { get; set; }
        /// <summary>
        /// 支付流水号
        /// </summary>
        [JsonProperty(PropertyName = "payNo"), Column("payNo")]
        public string? PayNo { get; set; }
        /// <summary>
        /// 预支付流水号
        /// </summary>
        [JsonProperty(PropertyName = "prePayNo"), Column("prePayNo")]
        public string? PrePayNo { get; set; }
        /// <summary>
        /// 渠道流水号
        /// </summary>
        [JsonProperty(PropertyName = "channelNo"), Column("channelNo")]
        public string? ChannelNo { get; set; }
        /// <summary>
        /// 支付优惠券
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo"), Column("voucherNo")]
        public string? VoucherNo { get; set; }
        /// <summary>
        /// 状态：0成功 1在途 2其他
        /// </summary>
        [JsonProperty(PropertyName = "status"), Column("status")]
        public int Status { get; set; }
        /// <summary>
        /// 状态描述
        /// </summary>
        [JsonProperty(PropertyName = "statusDesc"), Column("statusDesc")]
        public string? StatusDesc { get; set; }
        /// <summary>
        /// 已关注
        /// </summary>
        [JsonProperty(PropertyName = "subscribe"), Column("subscribe")]
        public int Subscribe { get; set; }
        /// <summary>
        /// 0否 1是 使用微信支付券需要此字段
        /// </summary>
        [JsonProperty(PropertyName = "useConfirmed"), Column("useConfirmed")]
        public int UseConfirmed { get; set; }
        /// <summary>
        /// Account name, mapped to accountName in both the table and JSON. Nothing in this class
        /// assigns it, so it stays null until a caller or a deserialized payload fills it.
        /// </summary>
        [JsonProperty(PropertyName = "accountName"), Column("accountName")]
        public string? AccountName { get; set; }
        /// <summary>
        /// 回调参数
        /// </summary>
        [JsonProperty(PropertyName = "bankType"), Column("bankType")]
        public string? BankType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo"), Column("memo")]
        public string? Memo { get; set; }
        /// <summary>
        /// 交易关注appId、openid
        /// </summary>
        [JsonProperty(PropertyName = "payChannelNo"), Column("payChannelNo")]
        public string? PayChannelNo { get; set; }

        /// <summary>
        /// 是否累计积分
        /// </summary>
        [JsonProperty(PropertyName = "pointFlag"), Column("pointFlag")]
        public int PointFlag { get; set; }
        /// <summary>
        /// 是否累计账户
        /// </summary>
        [JsonProperty(PropertyName = "incomeFlag"), Column("incomeFlag")]
        public int IncomeFlag { get; set; }
        /// <summary>
        /// 会员卡号（从微信卡包中获取）
        /// </summary>
        [JsonProperty(PropertyName = "cardno"), Column("cardNo")]
        public string? CardNo { get; set; }
        /// <summary>
        /// 会员卡操作前账户余额
        /// </summary>
        [JsonProperty(PropertyName = "cardPreAmount"), Column("cardPreAmount")]
        public decimal CardPreAmount { get; set; }
        /// <summary>
        /// 会员卡支付后账户余额
        /// </summary>
        [JsonProperty(PropertyName = "cardAftAmount"), Column("cardAftAmount")]
        public decimal CardAftAmount { get; set; }
        /// <summary>
        /// 会员卡操作金额
        /// </summary>
        [JsonProperty(PropertyName = "cardChangeAmount"), Column("cardChangeAmount")]
        public decimal CardChangeAmount { get; set; }
        /// <summary>
        /// 会员卡充值前积分
        /// </summary>
        [JsonProperty(PropertyName = "cardPrePoint"), Column("cardPrePoint")]
        public decimal CardPrePoint { get; set; }
        /// <summary>
        /// 会员卡充值积分
        /// </summary>
        [JsonProperty(PropertyName = "cardChangePoint"), Column("cardChangePoint")]
        public decimal CardChangePoint { get; set; }
        /// <summary>
        /// 会员卡充值后积分
        /// </summary>
        [JsonProperty(PropertyName = "cardAftPoint"), Column("cardAftPoint")]
        public decimal CardAftPoint { get; set; }
        /// <summary>
        /// 会员手机号码
        /// </summary>
        [JsonProperty(PropertyName = "memberMobileNo"), Column("memberMobileNo")]
        public string? MemberMobileNo { get; set; }
        /// <summary>
        /// Face number of a physical card. It uses the same JSON key and column name, cardFaceNo,
        /// as GiftCardSaleOrderItem.CardFaceNo. It is separate from CardNo above, whose JSON key is
        /// cardno while its column is cardNo.
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo"), Column("cardFaceNo")]
        public string? CardFaceNo { get; set; }
        /// <summary>
        /// 班次ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId"), Column("shiftId")]
        public string? ShiftId { get; set; }
        /// <summary>
        /// 班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo"), Column("shiftNo")]
        public string? ShiftNo { get; set; }
        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName"), Column("shiftName")]
        public string? ShiftName { get; set; }
        /// <summary>
        /// 系统备用字段
        /// </summary>
        [JsonProperty(PropertyName = "ext1"), Column("ext1")]
        public string? Ext1 { get; set; }
        /// <summary>
        /// 系统备用字段
        /// </summary>
        [JsonProperty(PropertyName = "ext2"), Column("ext2")]
        public string? Ext2 { get; set; }
        /// <summary>
        /// 系统备用字段
        /// </summary>
        [JsonProperty(PropertyName = "ext3"), Column("ext3")]
        public string? Ext3 { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        [JsonProperty(PropertyName = "payTime"), Column("payTime")]
        public string? PayTime { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 完成日期
        /// </summary>
        [JsonProperty(PropertyName = "finishDate"), Column("finishDate")]
        public string? FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 支付渠道（现金、POS刷卡、微信、支付宝等）
        /// </summary>
        [JsonProperty(PropertyName = "payChannel"), Column("payChannel")]
        public PayChannelEnum PayChannel { get; set; } = PayChannelEnum.无;
    }

}
