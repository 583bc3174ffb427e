/*
 * Lists the order-level promotions an order qualifies for. Only cached full-amount reduction and
 * full-quantity gift promotions that take effect on the order are considered. For each one, the
 * eligible items are totalled and the highest rule tier reached is chosen. The promotions are
 * returned unapplied, each carrying its items and entity.
 */
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Business
{
	public partial class PromotionBusiness
	{
		/// <summary>
		/// 整单促销方案：本单满足的全场满送促销（a_f_s_singlensm 买满{0}元减{1}元，a_f_s_quantitygiftproduct 买满{0}个商品送赠品），
		/// 每个促销取已达到的最高一档混合规则，供结账时选择（CheckoutDialog.OpenSelectPromotion）
		/// </summary>
		public static List<PromotionOrder> OrderPromotions(OrderObject order)
		{
			var result = new List<PromotionOrder>();
			foreach (var entity in BusinessDataCache.Cache.PromotionEntitys ?? new List<PromotionEntity>())
			{
				var ticket = entity.Ticket;
				if (ticket.Type is not ("a_f_s_singlensm" or "a_f_s_quantitygiftproduct") || !CheckPromotionEffect(order, ticket))
					continue;
				// 赠品行不计入满额
				var items = order.Items.FindAll(x => x.RowType != OrderRowType.捆绑明 && x.JoinType != OrderItemJoinType.PromotionGift && CheckProductBlack(entity.ProductBlacks, x.SpecId));
				var gift = ticket.Type == "a_f_s_quantitygiftproduct";
				// 满额按应收金额，满件按数量
				var total = gift ? items.Sum(x => x.Quantity) : items.Sum(x => x.ReceivableAmount);
				// Example: with tiers at 100 and 200, a total of 150 picks the 100 tier, and a
				// total of 90 finds no tier, so the promotion is skipped. Tiers with equal
				// thresholds keep MixRules order, so the first one listed wins.
				var rule = entity.MixRules?.Where(x => (gift ? x.LowerQuantityLimit : x.LowerAmountLimit) <= total).OrderByDescending(x => gift ? x.LowerQuantityLimit : x.LowerAmountLimit).FirstOrDefault();
				// An order with no eligible items is skipped even when a tier's threshold is zero.
				if (rule == null || items.Count == 0)
					continue;
				var promotion = NewPromotion(order, PromotionType.ordinaryVipReduce);
				promotion.Enabled = true;
				promotion.PromotionId = ticket.Id;
				promotion.PromotionSn = ticket.Sn;
				promotion.PromotionPlan = ticket.Type;
				promotion.PromotionMode = ticket.Mode;
				promotion.ScopeType = ticket.ScopeType;
				promotion.ScheduleId = ticket.ScheduleId;
				promotion.ScheduleSn = ticket.ScheduleSn;
				promotion.Reason = ticket.ScheduleName;
				promotion.GiftFlag = gift;
				// Gift promotions carry no reduction amount.
				promotion.DiscountAmount = gift ? 0 : rule.Amount;
				promotion.EffectItems = items;
				promotion.PromotionEntity = entity;
				result.Add(promotion);
			}
			return result;
		}
	}
}
