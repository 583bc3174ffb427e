using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
	/// <summary>
	/// 订单优惠
	/// </summary>
	[Serializable, JsonObject(MemberSerialization.OptIn), Table("pos_order_promotion")]
	public class PromotionOrder : PromotionItem
	{
		/// <summary>
		/// SQLite-net maps this class to its own table while keeping every column inherited from
		/// PromotionItem.
		/// </summary>
		public PromotionOrder() { }

		/// <summary>
		/// 拼团优惠/一口价页面显示
		/// </summary>
		[JsonIgnore, Ignore]
		public int Pager { get; set; }

		/// <summary>
		/// 拆分阶梯折扣/调价优惠
		/// </summary>
		[JsonIgnore, Ignore]
		public List<Tuple<decimal, PromotionEntity>>? SplitList { get; set; }

		/// <summary>
		/// 赠送象限体现时的影响商品
		/// </summary>
		[JsonIgnore, Ignore]
		public List<OrderItem>? EffectItems { get; set; }

		/// <summary>
		/// 是否是赠送商品(赠送象限体现时使用)
		/// </summary>
		[JsonIgnore, Ignore]
		public bool GiftFlag { get; set; }

		/// <summary>
		/// 是否是赠送低价商品(赠送象限体现时使用)
		/// </summary>
		[JsonIgnore, Ignore]
		public bool GiftLowPriceFlag { get; set; }

		/// <summary>
		/// 优惠对象
		/// </summary>
		[JsonIgnore, Ignore]
		public PromotionEntity PromotionEntity { get; set; }
	}
}
