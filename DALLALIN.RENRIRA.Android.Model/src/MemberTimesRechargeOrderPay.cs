/*
 * Records one payment toward a times-card recharge as a row of pos_member_times_recharge_order_pay
 * and as JSON; opt-in serialization keeps any property without JsonProperty out of JSON. OrderId
 * points at the recharge order the payment belongs to, while PayNo, PrePayNo, ChannelNo and
 * VoucherNo hold references from the payment side. All the amount fields are independent decimals,
 * and nothing here derives change, overpayment or platform amounts from one another. ChangeAmount
 * is the one property whose JSON name, rchange, differs from its column name, changeAmount, so raw
 * JSON or raw SQL must each use their own name.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 次卡充值支付表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_times_recharge_order_pay")]
    public class MemberTimesRechargeOrderPay : BaseEntity
    {
        /// <summary>
        /// 支付渠道
        /// </summary>
        [JsonProperty(PropertyName = "payChannel")]
        [Column("payChannel")]
        public PayChannelEnum PayChannel { get; set; } = PayChannelEnum.无;

        /// <summary>
        /// Parameterless constructor used by sqlite-net and Newtonsoft.Json. The PayChannel
        /// initializer runs first and sets PayChannelEnum.无, so a payment whose JSON has no
        /// payChannel keeps that value. Status is a plain integer rather than an enum, so any code
        /// outside the listed ones is stored and sent unchanged. UseConfirmed is a bool, which
        /// sqlite-net keeps as an integer column.
        /// </summary>
        public MemberTimesRechargeOrderPay()
        {
        }

        /// <summary>
        /// 租户编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 单号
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
        /// 订单号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// 原始支付金额
        /// </summary>
        [JsonProperty(PropertyName = "inputAmount")]
        [Column("inputAmount")]
        public decimal InputAmount { get; set; }

        /// <summary>
        /// 面值
        /// </summary>
        [JsonProperty(PropertyName = "faceAmount")]
        [Column("faceAmount")]
        public decimal FaceAmount { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount")]
        [Column("paidAmount")]
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 超收
        /// </summary>
        [JsonProperty(PropertyName = "overAmount")]
        [Column("overAmount")]
        public decimal OverAmount { get; set; }

        /// <summary>
        /// 找零金额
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
        /// 平台实收
        /// </summary>
        [JsonProperty(PropertyName = "platformPaid")]
        [Column("platformPaid")]
        public decimal PlatformPaid { get; set; }

        /// <summary>
        /// 支付单号
        /// </summary>
        [JsonProperty(PropertyName = "payNo")]
        [Column("payNo")]
        public string PayNo { get; set; }

        /// <summary>
        /// 预下单流水号
        /// </summary>
        [JsonProperty(PropertyName = "prePayNo")]
        [Column("prePayNo")]
        public string PrePayNo { get; set; }

        /// <summary>
        /// 渠道单号（支付宝或微信订单号）
        /// </summary>
        [JsonProperty(PropertyName = "channelNo")]
        [Column("channelNo")]
        public string ChannelNo { get; set; }

        /// <summary>
        /// 核销码（第三方支付平台提供的唯一性销售券码，一个核销码只能参与一次交易）
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        [Column("voucherNo")]
        public string VoucherNo { get; set; }

        /// <summary>
        /// 支付状态（0未支付、1支付中、2成功、3失败、9取消）
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        /// <summary>
        /// 支付状态描述
        /// </summary>
        [JsonProperty(PropertyName = "statusDesc")]
        [Column("statusDesc")]
        public string StatusDesc { get; set; }

        /// <summary>
        /// 关注信息
        /// </summary>
        [JsonProperty(PropertyName = "subscribe")]
        [Column("subscribe")]
        public string Subscribe { get; set; }

        /// <summary>
        /// 使用三方平台核销码确认完成支付（POS端点击点击支付完成时，调用第三方支付平台查询接口，确认支付成功才能点击成功）
        /// </summary>
        [JsonProperty(PropertyName = "useConfirmed")]
        [Column("useConfirmed")]
        public bool UseConfirmed { get; set; }

        /// <summary>
        /// 账号名称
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
        /// 付款时间
        /// </summary>
        [JsonProperty(PropertyName = "payTime")]
        [Column("payTime")]
        public string PayTime { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { get; set; }

        /// <summary>
        /// 是否积分1积分，0不积分
        /// </summary>
        [JsonProperty(PropertyName = "pointFlag")]
        [Column("pointFlag")]
        public int PointFlag { get; set; }

        /// <summary>
        /// 是否入账1入账，0不入账
        /// </summary>
        [JsonProperty(PropertyName = "incomeFlag")]
        [Column("incomeFlag")]
        public int IncomeFlag { get; set; }

        /// <summary>
        /// 班次记录ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次记录单号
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
        /// 来源相关单据值1,20,3,4,5,6,8,9分别从会员月结单（APP或管理后台）退款或会员月结单收款单后金额修改引起的
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 备用字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 备用字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
