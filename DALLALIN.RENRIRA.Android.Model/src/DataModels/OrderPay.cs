using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
	/// <summary>
	/// 订单付款
	/// </summary>
	[Serializable, JsonObject(MemberSerialization.OptIn), Table("pos_order_pay")]
	public class OrderPay : BaseEntity, IEqualityComparer<OrderPay>
	{
		/// <summary>
		/// SQLite-net and Newtonsoft.Json both build this record through the parameterless
		/// constructor, so it has to stay public and take no arguments.
		/// </summary>
		public OrderPay() { }

		/// <summary>
		/// 租户ID
		/// </summary>
		[JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
		public string? TenantId { get; set; }

		/// <summary>
		/// 订单交易流水号
		/// </summary>
		[JsonProperty(PropertyName = "tradeNo"), Column("tradeNo")]
		public string? TradeNo { get; set; }

		/// <summary>
		/// 零售订单ID
		/// </summary>
		[JsonProperty(PropertyName = "orderId"), Column("orderId")]
		public string? OrderId { get; set; }

		/// <summary>
		/// 零售订单编号
		/// </summary>
		[JsonProperty(PropertyName = "orderNo"), Column("orderNo")]
		public int OrderNo { get; set; }

		/// <summary>
		/// 原支付ID
		/// </summary>
		[JsonProperty(PropertyName = "orgPayId"), Column("orgPayId")]
		public string OrgPayId { get; set; } = string.Empty;

		/// <summary>
		/// 付款方式
		/// </summary>
		[JsonProperty(PropertyName = "no"), Column("no")]
		public string? No { get; set; }

		/// <summary>
		/// 付款名称
		/// </summary>
		[JsonProperty(PropertyName = "name"), Column("name")]
		public string? Name { get; set; }

		/// <summary>
		/// 批次号
		/// </summary>
		[JsonProperty(PropertyName = "couponId"), Column("couponId")]
		public string? CouponId { get; set; }

		/// <summary>
		/// 批次编号
		/// </summary>
		[JsonProperty(PropertyName = "couponNo"), Column("couponNo")]
		public string? CouponNo { get; set; }

		/// <summary>
		/// 来源标志[plus微信，weixin普通微信]
		/// </summary>
		[JsonProperty(PropertyName = "sourceSign"), Column("sourceSign")]
		public string? SourceSign { get; set; }

		/// <summary>
		/// 批次名称
		/// </summary>
		[JsonProperty(PropertyName = "couponName"), Column("couponName")]
		public string? CouponName { get; set; }

		/// <summary>
		/// 支付金额
		/// </summary>
		[JsonProperty(PropertyName = "amount"), Column("amount")]
		public decimal Amount { get; set; }

		/// <summary>
		/// 付款渠道
		/// </summary>
		[JsonProperty(PropertyName = "payChannel"), Column("payChannel")]
		public PayChannelEnum PayChannel { get; set; } = PayChannelEnum.无;

		/// <summary>
		/// 输入金额
		/// </summary>
		[JsonProperty(PropertyName = "inputAmount"), Column("inputAmount")]
		public decimal InputAmount { get; set; }

		/// <summary>
		/// 面额
		/// </summary>
		[JsonProperty(PropertyName = "faceAmount"), Column("faceAmount")]
		public decimal FaceAmount { get; set; }

		/// <summary>
		/// 实付金额
		/// </summary>
		[JsonProperty(PropertyName = "paidAmount"), Column("paidAmount")]
		public decimal PaidAmount { get; set; }

		/// <summary>
		/// 退款金额
		/// </summary>
		[JsonProperty(PropertyName = "ramount"), Column("ramount")]
		public decimal RefundAmount { get; set; }

		/// <summary>
		/// 溢额
		/// </summary>
		[JsonProperty(PropertyName = "overAmount"), Column("overAmount")]
		public decimal OverAmount { get; set; }

		/// <summary>
		/// 找零/溢额
		/// </summary>
		[JsonProperty(PropertyName = "rchange"), Column("changeAmount")]
		public decimal ChangeAmount { get; set; }

		/// <summary>
		/// 批次消费下限
		/// </summary>
		[JsonProperty(PropertyName = "couponLeastCost"), Column("couponLeastCost")]
		public decimal CouponLeastCost { get; set; }

		/// <summary>
		/// 平台优惠
		/// </summary>
		[JsonProperty(PropertyName = "platformDiscount"), Column("platformDiscount")]
		public decimal PlatformDiscount { get; set; }

		/// <summary>
		/// 平台实收
		/// </summary>
		[JsonProperty(PropertyName = "platformPaid"), Column("platformPaid")]
		public decimal PlatformPaid { get; set; }

		/// <summary>
		/// 付款流水号
		/// </summary>
		[JsonProperty(PropertyName = "payNo"), Column("payNo")]
		public string PayNo { get; set; }

		/// <summary>
		/// 预交易号
		/// </summary>
		[JsonProperty(PropertyName = "prePayNo"), Column("prePayNo")]
		public string? PrePayNo { get; set; }

		/// <summary>
		/// 交易流水号
		/// </summary>
		[JsonProperty(PropertyName = "channelNo"), Column("channelNo")]
		public string ChannelNo { get; set; }

		/// <summary>
		/// 卷号
		/// </summary>
		[JsonProperty(PropertyName = "voucherNo"), Column("voucherNo")]
		public string? VoucherNo { get; set; }

		/// <summary>
		/// 付款时间
		/// </summary>
		[JsonProperty(PropertyName = "payTime"), Column("payTime")]
		public string PayTime { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		/// <summary>
		/// 付款完成时间
		/// </summary>
		[JsonProperty(PropertyName = "finishDate"), Column("finishDate")]
		public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		/// <summary>
		/// 状态[0:未付款,1:已付款,4:等待买家付款(扫码付款)]
		/// </summary>
		[JsonProperty(PropertyName = "status"), Column("status")]
		public int Status { get; set; }

		/// <summary>
		/// 状态描述
		/// </summary>
		[JsonProperty(PropertyName = "statusDesc"), Column("statusDesc")]
		public string? StatusDesc { get; set; }

		/// <summary>
		/// 微信订阅消息
		/// </summary>
		[JsonProperty(PropertyName = "subscribe"), Column("subscribe")]
		public string Subscribe { get; set; }

		/// <summary>
		/// 是否确认使用
		/// </summary>
		[JsonProperty(PropertyName = "useConfirmed"), Column("useConfirmed")]
		public bool UseConfirmed { get; set; }

		/// <summary>
		/// 换卡密码
		/// </summary>
		[JsonProperty(PropertyName = "pwd"), Ignore]
		public string? Pwd { get; set; }

		/// <summary>
		/// 代客账户
		/// </summary>
		[JsonProperty(PropertyName = "accountName"), Column("accountName")]
		public string? AccountName { get; set; }

		/// <summary>
		/// 对方账户类型
		/// </summary>
		[JsonProperty(PropertyName = "bankType"), Column("bankType")]
		public string? BankType { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		[JsonProperty(PropertyName = "memo"), Column("memo")]
		public string? Memo { get; set; }

		/// <summary>
		/// 是否积分
		/// </summary>
		[JsonProperty(PropertyName = "pointFlag"), Column("pointFlag")]
		public int PointFlag { get; set; }

		/// <summary>
		/// 是否有效消费
		/// </summary>
		[JsonProperty(PropertyName = "incomeFlag"), Column("incomeFlag")]
		public int IncomeFlag { get; set; }

		/// <summary>
		/// 卡号
		/// </summary>
		[JsonProperty(PropertyName = "cardno"), Column("cardNo")]
		public string? CardNo { get; set; }

		/// <summary>
		/// 卡之前金额
		/// </summary>
		[JsonProperty(PropertyName = "cardPreAmount"), Column("cardPreAmount")]
		public decimal CardPreAmount { get; set; }

		/// <summary>
		/// 卡之后金额
		/// </summary>
		[JsonProperty(PropertyName = "cardAftAmount"), Column("cardAftAmount")]
		public decimal CardAftAmount { get; set; }

		/// <summary>
		/// 卡找零金额
		/// </summary>
		[JsonProperty(PropertyName = "cardChangeAmount"), Column("cardChangeAmount")]
		public decimal CardChangeAmount { get; set; }

		/// <summary>
		/// 卡之前积分
		/// </summary>
		[JsonProperty(PropertyName = "cardPrePoint"), Column("cardPrePoint")]
		public decimal CardPrePoint { get; set; }

		/// <summary>
		/// 卡变动积分
		/// </summary>
		[JsonProperty(PropertyName = "cardChangePoint"), Column("cardChangePoint")]
		public decimal CardChangePoint { get; set; }

		/// <summary>
		/// 卡之后积分
		/// </summary>
		[JsonProperty(PropertyName = "cardAftPoint"), Column("cardAftPoint")]
		public decimal CardAftPoint { get; set; }

		/// <summary>
		/// 会员手机号
		/// </summary>
		[JsonProperty(PropertyName = "memberMobileNo"), Column("memberMobileNo")]
		public string MemberMobileNo { get; set; }

		/// <summary>
		/// 会员ID
		/// </summary>
		[JsonProperty(PropertyName = "memberId"), Ignore]
		public string? MemberId { get; set; }

		/// <summary>
		/// 卡面号
		/// </summary>
		[JsonProperty(PropertyName = "cardFaceNo"), Column("cardFaceNo")]
		public string? CardFaceNo { get; set; }

		/// <summary>
		/// 积分金额比例
		/// </summary>
		[JsonProperty(PropertyName = "pointAmountRate"), Column("pointAmountRate")]
		public decimal PointAmountRate { get; set; }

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
		/// 扩展字段1
		/// </summary>
		[JsonProperty(PropertyName = "ext1"), Column("ext1")]
		public string? Ext1 { get; set; }

		/// <summary>
		/// 扩展字段2
		/// </summary>
		[JsonProperty(PropertyName = "ext2"), Column("ext2")]
		public string? Ext2 { get; set; }

		/// <summary>
		/// 扩展字段3
		/// </summary>
		[JsonProperty(PropertyName = "ext3"), Column("ext3")]
		public string? Ext3 { get; set; }

		/// <summary>
		/// 微信折扣比例
		/// </summary>
		[JsonProperty(PropertyName = "tempRate"), Ignore]
		public string? TempRate { get; set; }

		/// <summary>
		/// 优惠券信息
		/// </summary>
		[JsonProperty(PropertyName = "coupon"), Ignore]
		public ElecCoupon? Coupon { get; set; }

		/// <summary>
		/// 折扣比例(传入下载不定时可为空)
		/// </summary>
		[JsonProperty(PropertyName = "rate"), Ignore]
		public decimal Rate { get; set; }

		/// <summary>
		/// Records are matched only by Id. Both arguments must be non-null, because a null x or y
		/// throws instead of comparing as unequal.
		/// </summary>
		public bool Equals(OrderPay? x, OrderPay? y)
		{
			// Id comes from BaseEntity, so two payments with the same Id count as equal even when
			// their amounts or status differ.
			return x.Id.Equals(y.Id);
		}
		/// <summary>
		/// The hash is built from Id, so two copies with the same Id land in the same bucket,
		/// in line with Equals.
		/// </summary>
		public int GetHashCode(OrderPay obj)
		{
			// A null record hashes to 0, although Equals has no such null case.
			return obj == null ? 0 : (((object)obj.Id)?.GetHashCode() ?? 0);
		}
	}
}
