/*
 * Holds one payment line of a stored-value card recharge as a row of pos_card_recharge_order_pay
 * and as a JSON object. It carries the tenant, trade number, and the order's id and number, which
 * share column names with the recharge order table. It records the amounts in base and foreign
 * currency, face value, paid, excess and change amounts, platform discount and paid share,
 * third-party and voucher references, status, point and income flags, bank details, pay and finish
 * times as plain strings, shift, spare text and an enum pay channel. Every property is stored and
 * serialized. ChangeAmount is the one member whose JSON key, rchange, differs from its column,
 * changeAmount, so payloads must use rchange.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 储值卡充值订单支付信息
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_card_recharge_order_pay")]
    public class CardRechargeOrderPay : BaseEntity
    {
        /// <summary>
        /// PayChannel is the only property with an initializer, and it is set to 无 before the
        /// BaseEntity constructor and this empty body run. A payment read from JSON without
        /// payChannel therefore keeps 无, while rows read through sqlite-net take whatever the
        /// payChannel column holds. Every other number starts at 0, which for PointFlag and
        /// IncomeFlag is the initial state their comments describe. UseConfirmed starts at false,
        /// and the strings start at null, including PayTime and FinishDate, which unlike the
        /// order's FinishDate get no timestamp here.
        /// </summary>
        public CardRechargeOrderPay() : base()
        {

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
        /// 订单ID
        /// </summary>

        [JsonProperty(PropertyName = "orderId")]
        [Column("orderId")]
        public string OrderId { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 支付方式编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 订单金额、本位币
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }


        /// <summary>
        /// 输入（支付）金额，外币
        /// </summary> 
        [JsonProperty(PropertyName = "inputAmount")]
        [Column("inputAmount")]
        public decimal InputAmount { get; set; }

        /// <summary>
        /// 券面额
        /// </summary> 
        [JsonProperty(PropertyName = "faceAmount")]
        [Column("faceAmount")]
        public decimal FaceAmount { get; set; }

        /// <summary>
        /// 支付金额、本位币
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount")]
        [Column("paidAmount")]
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 超出金额
        /// </summary>
        [JsonProperty(PropertyName = "overAmount")]
        [Column("overAmount")]
        public decimal OverAmount { get; set; }
        /// <summary>
        /// 找零
        /// </summary>
        [JsonProperty(PropertyName = "rchange")]
        [Column("changeAmount")]
        public decimal ChangeAmount { get; set; }
        /// <summary>
        /// 平台优惠
        /// </summary>
        [JsonProperty(PropertyName = "platformDiscount")]
        [Column("platformDiscount")]
        public decimal PlatformDiscount { get; set; }

        /// <summary>
        /// 平台支付在支付信息中显示的金额
        /// </summary>
        [JsonProperty(PropertyName = "platformPaid")]
        [Column("platformPaid")]
        public decimal PlatformPaid { get; set; }

        /// <summary>
        /// 支付流水号、第三方订单号
        /// </summary>
        [JsonProperty(PropertyName = "payNo")]
        [Column("payNo")]
        public string PayNo { get; set; }

        /// <summary>
        /// 预下单ID、公众号支付关键参数
        /// </summary>
        [JsonProperty(PropertyName = "prePayNo")]
        [Column("prePayNo")]
        public string PrePayNo { get; set; }

        /// <summary>
        /// 交易渠道号、微信公众号标识
        /// </summary>
        [JsonProperty(PropertyName = "channelNo")]
        [Column("channelNo")]
        public string ChannelNo { get; set; }

        /// <summary>
        /// 交易凭证
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        [Column("voucherNo")]
        public string VoucherNo { get; set; }

        /// <summary>
        ///  支付状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }
        
        /// <summary>
        ///  状态描述
        /// </summary>
        [JsonProperty(PropertyName = "statusDesc")]
        [Column("statusDesc")]
        public string StatusDesc { get; set; }

        /// <summary>
        /// 用户标识
        /// </summary>
        [JsonProperty(PropertyName = "subscribe")]
        [Column("subscribe")]
        public string Subscribe { get; set; }

        /// <summary>
        /// 使用确认标志
        /// </summary>
        [JsonProperty(PropertyName = "useConfirmed")]
        [Column("useConfirmed")]
        public bool UseConfirmed { get; set; }

        /// <summary>
        /// 银行账户名称
        /// </summary>
        [JsonProperty(PropertyName = "accountName")]
        [Column("accountName")]
        public string AccountName { get; set; }


        /// <summary>
        /// 银行类型
        /// </summary>
        [JsonProperty(PropertyName = "bankType")]
        [Column("bankType")]
        public string BankType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        [JsonProperty(PropertyName = "payTime")]
        [Column("payTime")]
        public string PayTime { get; set; }

        /// <summary>
        /// 交易完成时间
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { get; set; }

        /// <summary>
        /// 积分标志（0初始状态、1已获取、2不符合获取条件）
        /// </summary>
        [JsonProperty(PropertyName = "pointFlag")]
        [Column("pointFlag")]
        public int PointFlag { get; set; }

        /// <summary>
        /// 是否计入收入标志（0初始状态、1已计入、2不符合计入条件）
        /// </summary>
        [JsonProperty(PropertyName = "incomeFlag")]
        [Column("incomeFlag")]
        public int IncomeFlag { get; set; }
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
        /// 扩展字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// 支付渠道
        /// amount RMB 
        /// inputamount 用户显示金额 可以是外币
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "payChannel")]
        [Column("payChannel")]
        public PayChannelEnum PayChannel { get; set; } = PayChannelEnum.无;
    }
}
