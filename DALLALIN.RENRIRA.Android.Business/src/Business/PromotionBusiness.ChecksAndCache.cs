/*
 * Decides whether a promotion applies and prepares promotion data for lookup. CheckPromotionEffect
 * accepts a ticket only if every check passes in turn: the member level for member-only
 * promotions, then the overall date range, then the daily time window, then the monthly or weekly
 * day rule. QueryPromotionSaleQuantity reads a shared three-second cache of sale-quantity
 * responses before calling the promotion API. CachePromotionTicket groups the cached brands,
 * categories, gifts, mix rules, products and blacklist rows under each ticket's Id and publishes
 * the result as PromotionEntitys.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Business
{
	public partial class PromotionBusiness
	{
		/// <summary>
		/// 检查满金额促销是否存在特例商品
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		static List<OrderItem> CheckSpecialPriceForPromotionFullAmount(List<OrderItem> items)
        {
            return items;
        }
		/// <summary>
		/// 产品是否可用【未在黑名单里，则可用】
		/// </summary>
		/// <param name="black">此活动设置的黑名单数据</param>
		/// <param name="specId">实际商品标识</param>
		/// <returns></returns>
		static bool CheckProductBlack(List<PromotionProductBlack> black, string specId)
		{
			// With no blacklist for the activity, every product is usable.
			if (black == null)
				return true;
			// Match is exact SpecId equality, so an empty list also yields true.
			return !black.Exists(x => x.SpecId == specId);
		}
		/// <summary>
		/// 检查促销是否生效
		/// </summary>
		/// <param name="order">订单</param>
		/// <param name="ticket">促销对象</param>
		/// <returns></returns>
		static bool CheckPromotionEffect(OrderObject order, PromotionTicket ticket)
		{
			//VIP促销,验证会员等级
            if (ticket.OnlyMemberFlag == (int)OnlyMemberFlagEnum.Need)
            {
                // A member-only promotion never applies to an order without a member.
                if (order.Member == null)
					return false;
				if (ticket.MemberLevel == null)
				{
					LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置会员等级，无效促销");
					return false;
				}
				if (order.Member.MemberLevel == null)
                {
					LogUtil.Error($"会员<{order.Member.Mobile}-{order.Member.No}>等级为空，会员异常，无效促销<{ticket.Sn}>");
					return false;
				}
                string memberLevel = order.Member.MemberLevel.No;
                // MemberLevel is a comma-separated list of level numbers compared by exact string,
                // with no trimming, so "1, 2" would not match level "2".
                var validLevel = ticket.MemberLevel.Split(',').ToList();
                if (!validLevel.Contains(memberLevel))
                    return false;
            }
            //验证时间
            DateTime now = DateTime.Now;
            //仅跨天的需要拼接时间
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {
                // A cross-midnight window, where StartTime sorts after EndTime as strings (e.g.
                // "22:00" > "02:00"), may run into the day after EndDate. So the range ends at
                // EndDate plus EndTime plus one day, e.g. end date D with 02:00 gives D+1 02:00.
                DateTime startdate = Convert.ToDateTime(string.Format("{0} 00:00:00",ticket.StartDate));//开始日期
                DateTime enddate = Convert.ToDateTime(string.Format("{0} {1}", ticket.EndDate, ticket.EndTime)).AddDays(1);//结束日期加结束时间,再加1天
                if (now.CompareTo(startdate) < 0 || now.CompareTo(enddate) >0)
                {
                    return false;
                }
            }
            else
            {
                // For a same-day window the range covers from the start of StartDate to 23:59:59
                // of EndDate, inclusive.
                DateTime startdate = Convert.ToDateTime(string.Format("{0} 00:00:00",ticket.StartDate));//开始日期
                DateTime enddate = Convert.ToDateTime(string.Format("{0} 23:59:59",ticket.EndDate));//结束日期
                if (now.CompareTo(startdate) < 0 || now.CompareTo(enddate) > 0)
                {
                    return false;
                }
            }
            //信息设置时间
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {
                // The window is first assumed to start today and end tomorrow.
                DateTime start = Convert.ToDateTime(string.Format("{0} {1}",now.ToString("yyyy-MM-dd"),ticket.StartTime));
                DateTime end =  Convert.ToDateTime(string.Format("{0} {1}",now.AddDays(1).ToString("yyyy-MM-dd"),ticket.EndTime));
                //凌晨时段属于前一天开始的时段
                if (now.CompareTo(start) < 0)
                {
                    // Before today's start, now can only fall in the window begun yesterday. With
                    // 22:00–02:00, at 01:00 the window becomes yesterday 22:00 to today 02:00 and
                    // passes. At 10:00 it shifts the same way, but now is past the 02:00 end, so
                    // the check fails.
                    start = start.AddDays(-1);
                    end = end.AddDays(-1);
                }
                if (now.CompareTo(start) < 0 || now.CompareTo(end) > 0)
                {
                    return false;
                }
            }
            else
            {
                // Both ends are placed on today's date, and the comparison includes both bounds.
                DateTime start = Convert.ToDateTime(string.Format("{0} {1}", now.ToString("yyyy-MM-dd"), ticket.StartTime));
                DateTime end = Convert.ToDateTime(string.Format("{0} {1}", now.ToString("yyyy-MM-dd"), ticket.EndTime));
                if (now.CompareTo(start) < 0 || now.CompareTo(end) > 0)
                {
                    return false;
                }
            }
            //验证日期类型M|每月，W|每周，N|自定义时间
            switch (ticket.DayType)
            {
                // ValidMonth holds days of the month as strings. Today's Day, with no leading
                // zero, must appear exactly, so "05" never matches the 5th.
                case "M":
                    var validMonth = ticket.ValidMonth;
                    if (string.IsNullOrEmpty(validMonth))
                    {
						LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每月值，无效促销");
						return false;
					}
                    var months = validMonth.Split(',');
                    int day = DateTime.Now.Day;
                    if(!months.Contains(day.ToString()))
                        return false;
                    break;
                case "W":
                    var validWeek = ticket.ValidWeek;
                    if (string.IsNullOrEmpty(validWeek))
                    {
						LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每周值，无效促销");
						return false;
					}
                    // Format "d" yields the numeric DayOfWeek, 0 for Sunday through 6 for
                    // Saturday.
                    int week = Convert.ToInt32(now.DayOfWeek.ToString("d"));
                    //周日是0，接口存储是7
                    if(week ==0)
                        week = 7;
                    var weeks = validWeek.Split(',').ToList();
                    if (!weeks.Contains(week.ToString()))
                        return false;
                    break;
                // "N" adds no extra rule. Any DayType value not listed also falls through and the
                // ticket is accepted.
                case "N":
                    break;
            }
            return true;
		}

		/// <summary>
		/// 查询促销的汇总数量，并处理缓存
		/// </summary>
		/// <param name="memberId"></param>
		/// <param name="promotionId"></param>
		/// <returns></returns>
		public static async Task<QueryPromotionSaleQuantityResponse> QueryPromotionSaleQuantity(string memberId, string promotionId, string specId)
        {
			// The cache key joins member, promotion and spec, so each combination is cached
			// separately.
			string key = $"{memberId}_{promotionId}_{specId}";
			var find = _cacheQuantity.Find(t => t.Item1 == key);
			if(find != null)
			{
				//如果3秒内的数据还在使用
				if(((DateTime.Now - find.Item2).TotalSeconds) <= 3)
                {
					return find.Item3;
                }
                else
                {
					_cacheQuantity.Remove(find);
                }
			}
			QueryPromotionSaleQuantityResponse result = null;
			var msg = "查询促销汇总数量";
			try
			{
				// If the API call throws, the exception is logged and the method returns null, so
				// callers must handle a null result.
				result = await new PromotionApi().QueryPromotionSaleQuantity(memberId: memberId, promotionId: promotionId, specId: specId);
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex, $"{msg}发生异常");
			}
			return result;
		}

		/// <summary>
		/// Shared by all callers. Each entry holds the key, the time it was stored and the
		/// response, and Find returns the first entry whose key matches.
		/// </summary>
		private static List<Tuple<string, DateTime, QueryPromotionSaleQuantityResponse>> _cacheQuantity = new List<Tuple<string, DateTime, QueryPromotionSaleQuantityResponse>>();
		/// <summary>
		/// 处理促销单
		/// </summary>
		public static void CachePromotionTicket()
		{
			// A fresh list is built and swapped in at the end, so readers never see a list that is
			// being filled.
			var list = new List<PromotionEntity>();
			try
			{
				var tickets = BusinessDataCache.Cache.PromotionTickets;
				if (tickets != null && tickets.Count > 0)
				{
					var brands = BusinessDataCache.Cache.PromotionBrands;
					var categorys = BusinessDataCache.Cache.PromotionCategorys;
					var giftproducts = BusinessDataCache.Cache.PromotionGiftProducts;
					var mixrules = BusinessDataCache.Cache.PromotionMixRules;
					var products = BusinessDataCache.Cache.PromotionProducts;
					var productblacks = BusinessDataCache.Cache.PromotionProductBlacks;
					foreach (var item in tickets)
					{
						var entity = new PromotionEntity();
						entity.Ticket = item;
						var promotionId = item.Id;
						// When a related list is null or empty, the matching entity property keeps
						// its default value rather than an empty list.
						if(brands != null && brands.Count > 0)
						{
							entity.Brands = brands.FindAll(x => x.PromotionId == promotionId);
						}
						if (categorys != null && categorys.Count > 0)
						{
							entity.Categorys = categorys.FindAll(x => x.PromotionId == promotionId);
						}
						if (giftproducts != null && giftproducts.Count > 0)
						{
							entity.GiftProducts = giftproducts.FindAll(x => x.PromotionId == promotionId);
						}
						if (mixrules != null && mixrules.Count > 0)
						{
							entity.MixRules = mixrules.FindAll(x => x.PromotionId == promotionId);
						}
						if (products != null && products.Count > 0)
						{
							entity.Products = products.FindAll(x => x.PromotionId == promotionId);
						}
						if (productblacks != null && productblacks.Count > 0)
						{
							entity.ProductBlacks = productblacks.FindAll(x => x.PromotionId == promotionId);
						}
						list.Add(entity);
					}
				}
			}
			catch(Exception ex)
			{
				LogUtil.Error(ex, "缓存促销单异常");
			}
			// Runs even after an exception, so PromotionEntitys then holds only the entities built
			// before the failure, or an empty list.
			BusinessDataCache.Cache.PromotionEntitys = list;
		}
	}
}
