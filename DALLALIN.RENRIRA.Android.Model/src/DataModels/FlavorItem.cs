using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
	/// <summary>
	/// 订单明细口味/加料
	/// </summary>
	[Serializable, JsonObject(MemberSerialization.OptIn), Table("pos_order_item_make")]
	public class FlavorItem : BaseEntity, IEqualityComparer<FlavorItem>
	{
		/// <summary>
		/// SQLite-net and Newtonsoft.Json need this public parameterless constructor to load rows
		/// and payloads.
		/// </summary>
		public FlavorItem() { }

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
		/// 零售订单明细ID
		/// </summary>
		[JsonProperty(PropertyName = "orderItemId"), Column("itemId")]
		public string? ItemId { get; set; }

		/// <summary>
		/// 制作方式ID/口味
		/// </summary>
		[JsonProperty(PropertyName = "makeId"), Column("makeId")]
		public string? MakeId { get; set; }

		/// <summary>
		/// 编码
		/// </summary>
		[JsonProperty(PropertyName = "code"), Column("code")]
		public string? Code { get; set; }

		/// <summary>
		/// 名称
		/// </summary>
		[JsonProperty(PropertyName = "name"), Column("name")]
		public string? Name { get; set; }

		/// <summary>
		/// 数量影响标识
		/// </summary>
		[JsonProperty(PropertyName = "qtyFlag"), Column("qtyFlag")]
		public int QtyFlag { get; set; }

		/// <summary>
		/// 数量
		/// </summary>
		[JsonProperty(PropertyName = "count"), Column("quantity")]
		public decimal Quantity { get; set; }

		/// <summary>
		/// 退货数量
		/// </summary>
		[JsonProperty(PropertyName = "rcount"), Column("refund")]
		public decimal RefundQuantity { get; set; }

		/// <summary>
		/// 单价
		/// </summary>
		[JsonProperty(PropertyName = "salePrice"), Column("salePrice")]
		public decimal SalePrice { get; set; }

		/// <summary>
		/// 调整价格
		/// </summary>
		[JsonProperty(PropertyName = "price"), Column("price")]
		public decimal Price { get; set; }

		/// <summary>
		/// 分类 0:口味 1:加料
		/// </summary>
		[JsonProperty(PropertyName = "type"), Column("type")]
		public int Type { get; set; }

		/// <summary>
		/// 排斥标识
		/// </summary>
		[JsonProperty(PropertyName = "isRadio"), Column("isRadio")]
		public int IsRadio { get; set; }

		/// <summary>
		/// 分组
		/// </summary>
		[JsonProperty(PropertyName = "group"), Column("group")]
		public string? Group { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		[JsonProperty(PropertyName = "description"), Column("description")]
		public string? Description { get; set; }

		/// <summary>
		/// 完成日期
		/// </summary>
		[JsonProperty(PropertyName = "finishDate"), Column("finishDate")]
		public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		/// <summary>
		/// 小计
		/// </summary>
		[JsonProperty(PropertyName = "amount"), Column("amount")]
		public decimal Amount { get; set; }

		/// <summary>
		/// 整单折扣分摊
		/// </summary>
		[JsonProperty(PropertyName = "discountAddTotal"), Column("discountAmount")]
		public decimal DiscountAmount { get; set; }

		/// <summary>
		/// 折扣比例
		/// </summary>
		[JsonProperty(PropertyName = "discount"), Column("discountRate")]
		public decimal DiscountRate { get; set; }

		/// <summary>
		/// 应收金额
		/// </summary>
		[JsonProperty(PropertyName = "receivableAmount"), Column("receivableAmount")]
		public decimal ReceivableAmount => Amount - DiscountAmount;

		/// <summary>
		/// 手工折扣[1手工0:自动]
		/// </summary>
		[JsonProperty(PropertyName = "hand"), Column("hand")]
		public int Hand { get; set; }

		/// <summary>
		/// 明细数量
		/// </summary>
		[JsonProperty(PropertyName = "itemQuantity"), Column("itemQuantity")]
		public decimal OrderItemQuantity { get; set; }

		/// <summary>
		/// 口味/加料基础数量
		/// </summary>
		[JsonProperty(PropertyName = "baseQuantity"), Column("baseQuantity")]
		public decimal BaseQuantity { get; set; }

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
		/// Equality depends on Id alone, and a null argument throws rather than returning false.
		/// </summary>
		public bool Equals(FlavorItem? x, FlavorItem? y)
		{
			return x.Id.Equals(y.Id);
		}
		/// <summary>
		/// The hash is per Id, so it agrees with Equals for separate copies.
		/// </summary>
		public int GetHashCode(FlavorItem obj)
		{
			return obj == null ? 0 : EqualityComparer<object>.Default.GetHashCode(obj.Id);
		}

		/// <summary>
		/// This builds the label text. The base quantity is added only when the line quantity, or
		/// the refund quantity if the line quantity is 1 or less, is above 1. For example, with
		/// Name "Sugar", Quantity 2 and BaseQuantity 3, the label is "Sugar*3". With BaseQuantity 1
		/// it stays "Sugar".
		/// </summary>
		public string ToLabelString()
		{
			// Name may be null. String concatenation treats null as empty, so a nameless item can
			// yield "*3" or null.
			string str = Name;
			if (Quantity > 1)
			{
				if (BaseQuantity != 1M)
				{
					str = str + "*" + BaseQuantity.ToString();
				}
			}
			else if (RefundQuantity > 1 && BaseQuantity != 1M)
			{
				str = str + "*" + BaseQuantity.ToString();
			}
			return str;
		}
		public override string ToString()
		{
			// Charged add-ons show the unit price Price, not SalePrice or Amount. For example,
			// Name "Pearl", Price 2 and Quantity 3 give "Pearl*¥2*3".
			if (Amount > 0M)
			{
				if (Quantity > 1M)
				{
					return string.Format("{0}*{1}{2}*{3}", Name, "¥", Price, Quantity);
				}
				return string.Format("{0}*{1}{2}", Name, "¥", Price);
			}
			// Free items show only the name, plus the quantity when it is above 1. For example,
			// "Ice*2".
			if (Quantity > 1)
			{
				return string.Format("{0}*{1}", Name, Quantity);
			}
			return string.Format("{0}", Name);
		}
	}
}
