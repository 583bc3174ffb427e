using DALLALIN.RENRIRA.Android.Common;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
	/// <summary>
	/// 订单明细营销
	/// </summary>
	[Serializable, JsonObject(MemberSerialization.OptIn), Table("pos_order_item_promotion")]
	public class PromotionItem : BaseEntity, IEqualityComparer<PromotionItem>
	{
		/// <summary>
		/// SQLite-net and Newtonsoft.Json need this public parameterless constructor.
		/// PromotionOrder also inherits it.
		/// </summary>
		public PromotionItem() { }

		/// <summary>
		/// 租户ID
		/// </summary>
		[JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
		public string? TenantId { get; set; }

		/// <summary>
		/// 零售订单ID
		/// </summary>	
		[JsonProperty(PropertyName = "orderId"), Column("orderId")]
		public string? OrderId { get; set; }

		/// <summary>
		/// 订单明细ID
		/// </summary>
		[JsonProperty(PropertyName = "itemId"), Column("itemId")]
		public string? ItemId { get; set; }

		/// <summary>
		/// 关联优惠ID 
		/// </summary>
		[JsonProperty(PropertyName = "relationId"), Column("relationId")]
		public string RelationId { get; set; } = string.Empty;

		/// <summary>
		/// 交易流水号
		/// </summary>
		[JsonProperty(PropertyName = "tradeNo"), Column("tradeNo")]
		public string? TradeNo { get; set; }

		/// <summary>
		/// 线上优惠标识
		/// </summary>
		[JsonProperty(PropertyName = "onlineFlag"), Column("onlineFlag")]
		public int OnlineFlag { get; set; }

		/// <summary>
		/// 优惠类型
		/// </summary>
		[JsonProperty(PropertyName = "promotionType"), Column("promotionType")]
		public PromotionType PromotionType { get; set; }

		/// <summary>
		/// 优惠原因
		/// </summary>
		[JsonProperty(PropertyName = "reason"), Column("reason")]
		public string? Reason { get; set; }

		/// <summary>
		/// 优惠方案ID
		/// </summary>
		[JsonProperty(PropertyName = "scheduleId"), Column("scheduleId")]
		public string? ScheduleId { get; set; }

		/// <summary>
		/// 优惠方案编号
		/// </summary>
		[JsonProperty(PropertyName = "scheduleSn"), Column("scheduleSn")]
		public string? ScheduleSn { get; set; }

		/// <summary>
		/// 优惠活动ID
		/// </summary>
		[JsonProperty(PropertyName = "promotionId"), Column("promotionId")]
		public string? PromotionId { get; set; }

		/// <summary>
		/// 优惠活动编号
		/// </summary>
		[JsonProperty(PropertyName = "promotionSn"), Column("promotionSn")]
		public string? PromotionSn { get; set; }

		/// <summary>
		/// 优惠方式
		/// </summary>
		[JsonProperty(PropertyName = "promotionMode"), Column("promotionMode")]
		public string? PromotionMode { get; set; }

		/// <summary>
		/// 适用范围
		/// </summary>
		[JsonProperty(PropertyName = "scopeType"), Column("scopeType")]
		public string? ScopeType { get; set; }

		/// <summary>
		/// 优惠方案
		/// </summary>
		[JsonProperty(PropertyName = "promotionPlan"), Column("promotionPlan")]
		public string? PromotionPlan { get; set; }

		/// <summary>
		/// 单价
		/// </summary>
		[JsonProperty(PropertyName = "price"), Column("price")]
		public decimal Price { get; set; }

		/// <summary>
		/// 优惠价格
		/// </summary>
		[JsonProperty(PropertyName = "bargainPrice"), Column("bargainPrice")]
		public decimal BargainPrice { get; set; }

		/// <summary>
		/// 优惠总价
		/// </summary>
		[JsonProperty(PropertyName = "amount"), Column("amount")]
		public decimal Amount { get; set; }

		/// <summary>
		/// 优惠金额
		/// </summary>
		[JsonProperty(PropertyName = "discountAmount"), Column("discountAmount")]
		public decimal DiscountAmount { get; set; }

		/// <summary>
		/// 应收金额
		/// </summary>
		[JsonProperty(PropertyName = "receivableAmount"), Column("receivableAmount")]
		public decimal ReceivableAmount { get; set; }

		/// <summary>
		/// 折扣比例
		/// </summary>
		[JsonProperty(PropertyName = "discountRate"), Column("discountRate")]
		public decimal DiscountRate { get; set; }

		/// <summary>
		/// 是否启用优惠
		/// </summary>
		[JsonProperty(PropertyName = "enabled"), Column("enabled")]
		public bool Enabled { get; set; }

		/// <summary>
		/// 批次ID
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
		/// 优惠限制日期
		/// </summary>
		[JsonProperty(PropertyName = "limitDate"), Ignore]
		public DateTime LimitDate { get; set; }

		/// <summary>
		/// 完成日期
		/// </summary>
		[JsonProperty(PropertyName = "finishDate"), Column("finishDate")]
		public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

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
		/// The display text is Reason when Reason is set. Otherwise it is the PromotionType enum
		/// name (the first one defined for the value), or the number when the value is undefined.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}", string.IsNullOrEmpty(Reason) ? PromotionType.ToString() : Reason);
		}
		/// <summary>
		/// This summary adds the discount amount in brackets, using decimal's default formatting.
		/// For example, Reason "Member day" with DiscountAmount 5.50 gives "Member day优惠[5.50]".
		/// </summary>
		public string ToDescString()
		{
			return string.Format("{0}优惠[{1}]", string.IsNullOrEmpty(Reason) ? PromotionType.ToString() : Reason, DiscountAmount);
		}

		/// <summary>
		/// Only Id is compared. The parameters are non-nullable here, and a null argument throws.
		/// </summary>
		public bool Equals(PromotionItem x, PromotionItem y)
		{
			return x.Id.Equals(y.Id);
		}

		/// <summary>
		/// The hash follows Id equality, so copies with the same Id hash the same.
		/// </summary>
		public int GetHashCode(PromotionItem obj)
		{
			return obj == null ? 0 : obj.Id.GetHashCode();
		}
	}
}
