/*
 * Works out the single-item promotions for one order line. It takes the cached promotion entities
 * that are active now and of the ten handled types, checks each against the order, the ticket's
 * blacklist and the line's spec, brand or category, and builds special-price entries of type ZJTJ.
 * Entries for the line itself are collected in a local list that replaces item.AttendPromotions at
 * the end. The quantity-tier and pair deals also write entries straight into other lines, split
 * lines, add new ones through OrderBusiness and recalculate the order. The result tuple says
 * whether a promotion took effect, whether one acted on the whole order, and how much quantity a
 * limited special price covered.
 */
using NLog;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.Consts;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class PromotionEngine
    {
        /// <summary>
        /// 促销方案此刻是否生效：状态为进行中（0/1），且在开始/结束日期、每日开始/结束时间之内（开始含，结束不含）
        /// </summary>
        private static bool IsActivity(PromotionTicket ticket, DateTime now)
        {
            // A null ticket counts as not active, and so does any status other than 0 or 1.
            if (ticket == null || (ticket.Status != 0 && ticket.Status != 1)) return false;
            // Both strings have fixed widths with zero padding, so an ordinal compare orders them
            // like the dates and times themselves, as long as the ticket fields use the same
            // layouts.
            var date = now.ToString("yyyy-MM-dd");
            var time = now.ToString("HH:mm:ss");
            // The date range and the daily time window are checked separately, so the window
            // repeats on each day of the range. Example: StartTime 08:00:00 and EndTime 22:00:00
            // admit 21:59:59 but not 22:00:00. A window whose end is not later than its start
            // never matches.
            return string.CompareOrdinal(ticket.StartDate, date) <= 0 && string.CompareOrdinal(ticket.EndDate, date) >= 0
                && string.CompareOrdinal(ticket.StartTime, time) <= 0 && string.CompareOrdinal(ticket.EndTime, time) > 0;
        }

        /// <summary>
        /// 计算促销
        /// </summary>
        /// <param name="order"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public async static Task<Tuple<bool, bool, decimal>> Calculate(OrderObject order, OrderItem item)
        {
            // A line with Product18IsSteelyardPrice set gets no promotion: the result is (false,
            // false, 0) and its promotion lists are left as they are.
            if(item.Product18IsSteelyardPrice) return Tuple.Create(false, false, 0m);
            // Times the run for the two Info log lines near the end.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            bool isEffect = false;//是否生效
            bool effectOrder = false;//是否整单生效
            // Only the p_t_s_zjtj branch sets this, to the quantity the limited special price may
            // cover.
            decimal effectiveNum = 0;//生效数量
            // A null order yields (false, false, 0) with no changes made.
            if (order == null || item == null) return Tuple.Create(false, false, 0m);
            try
            {
                // Only these ten promotion types are handled here. Any other type in the cache is
                // filtered out before the loop, so the default branch of the switch gets nothing
                // from the filtered list.
                List<string> applyPromotions = new List<string>() { "p_t_s_fullquantity", "p_d_s_zjzk", "b_d_s_zjzk", "c_d_s_zjzk", "a_d_s_zjzk", "p_t_s_zjtj", "cab_d_m_zjzk", "p_t_s_doubleprice", "c_t_s_doubleprice", "b_t_s_doubleprice" };
                // An entity is kept when its ticket is active at the current clock time, its Mode
                // equals its ScopeType or its ScopeType is PromotionMode.ORDER, and its Type is in
                // the list above. DateTime.Now is read once per entity. If the cache holds no
                // list, the ?. gives null and the method returns on the next line.
                var cachePromotions = BusinessDataCache.Cache.PromotionEntitys?.FindAll(x => IsActivity(x.Ticket, DateTime.Now) && (x.Ticket.Mode == x.Ticket.ScopeType || x.Ticket.ScopeType == PromotionMode.ORDER) && applyPromotions.Contains(x.Ticket.Type));
                // No candidate promotions gives (false, false, 0), and the line's existing entries
                // stay untouched.
                if (cachePromotions == null || cachePromotions.Count == 0) return Tuple.Create(false, false, 0m);
                List<PromotionEntity> newAllPromotions = new List<PromotionEntity>();
                // Copies the filtered entities into a new list, which the ticket loop below walks.
                cachePromotions.ForEach(x => { PromotionEntity promotion = x; newAllPromotions.Add(promotion); });
                //单时段活动取较优商品活动
                foreach (var group in ObjectCopyUtil.DeepCloneByEmit(newAllPromotions).GroupBy(x => x.Ticket.Type))
                {
                    var promotions = group.ToList();
                    if (promotions.Count > 1)
                    {
                        //每个时段活动内部按照第一个货品id再次分组
                        var promotionGroup = promotions.GroupBy(c => c.Products?.FirstOrDefault()?.ProductId)?.ToList();
                        if (promotionGroup != null && promotionGroup.Count > 1)
                        {
                            promotionGroup.ForEach(a =>
                            {
                                var oldTicketId = a.Max(m => m.Ticket.Id);
                            });
                        }
                    }
                }
                // Entries for item itself are gathered here and only assigned to
                // item.AttendPromotions after every ticket is handled, so the line's earlier
                // attended list is replaced as a whole.
                List<PromotionItem> attendPromotions = new List<PromotionItem>();
                foreach (var ticketAll in newAllPromotions)
                {
                    var ticket = ticketAll.Ticket;
                    var promotionId = ticket.Id;
                    // When CheckPromotionEffect rejects the order for this ticket, all entries
                    // with the ticket's Sn, of any type, are dropped from the line's applied and
                    // attended lists, and the ticket is skipped.
                    if (!CheckPromotionEffect(order, ticket))
                    {
                        if (item.Promotions != null)
                        {
                            item.Promotions.RemoveAll(a => a.PromotionSn == ticket.Sn);
                        }
                        if (item.AttendPromotions != null)
                        {
                            item.AttendPromotions.RemoveAll(a => a.PromotionSn == ticket.Sn);
                        }
                        continue;
                    }
                    // A ticket whose product blacklist rejects the line's SpecId is skipped, and
                    // no entries are removed for it.
                    if (!CheckProductBlack(ticketAll.ProductBlacks, item.SpecId!)) continue;
                    var products = ticketAll.Products;
                    var mixRules = ticketAll.MixRules;
                    var categorys = ticketAll.Categorys;
                    var brands = ticketAll.Brands;
                    // These are the spec ids the ticket lists. The quantity-tier and limited
                    // special price branches use them to find the order lines that count toward
                    // the ticket. The list is empty when the ticket lists no products.
                    List<string> whiteSpecIds = new List<string>();
                    if (products != null && products.Count > 0)
                    {
                        whiteSpecIds = products.Select(x => x.SpecId).ToList();
                    }
                    // Every branch fills ZJTJ entries with the same ticket fields. The branches
                    // differ in how the line is matched and how the bargain price is found.
                    // continue skips to the next ticket, and break ends the switch.
                    switch (ticket.Type)
                    {
                        // Quantity-tier special price, measured over all lines of the listed specs
                        // together.
                        case "p_t_s_fullquantity":
                            if (products == null || products.Count == 0) continue;
                            //总数量
                            var orderItems = order.Items.FindAll(x => whiteSpecIds.Contains(x.SpecId!));
                            // Quantities of all lines whose spec is listed are added up, so
                            // separate lines count together. Example: lines of 2 and 3 units give
                            // a total of 5.
                            var totalQuantity = orderItems.Sum(x => x.Quantity);
                            // The ticket may hold several tiers per spec. Only the tiers of the
                            // item's spec are used, and the ticket is skipped when the item's spec
                            // has none.
                            var itemProducts = products.FindAll(x => x.SpecId == item.SpecId);
                            if (itemProducts == null || itemProducts.Count <= 0) continue;
                            //参与货品
                            var attendProducts = itemProducts.FindAll(x => (x.UpperQuantityLimit >= totalQuantity && x.LowerQuantityLimit <= totalQuantity) || (x.LowerQuantityLimit <= totalQuantity && x.Up == FU.LessThanEqual));
                            // The matching tiers are those whose LowerQuantityLimit and
                            // UpperQuantityLimit enclose the total, plus those whose lower limit
                            // is met and whose Up is FU.LessThanEqual. Of these, the tier with the
                            // highest LowerQuantityLimit sets the price. Example: with a total of
                            // 6, tiers from 1 at 9.00 and from 5 at 8.00 that both reach past 6
                            // match, and 8.00 is used.
                            if (attendProducts != null && attendProducts.Count > 0)
                            {
                                //价格取满足的最低价格
                                var specialPrice = attendProducts.OrderByDescending(x => x.LowerQuantityLimit).First().SpecialPrice;
                                // Every counted line gets the tier price, not only item. Each
                                // line's old ZJTJ entry for this ticket is removed first, so
                                // running again for another line does not pile up entries.
                                orderItems.ForEach(orderitem =>
                                {
                                    if (orderitem.AttendPromotions == null) orderitem.AttendPromotions = new List<PromotionItem>();
                                    orderitem.AttendPromotions.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                    decimal DiscountPrice = specialPrice;
                                    // The price is raised to the line's MinPrice when it falls
                                    // below it, and the entry is only added when the result is
                                    // still below the line's SalePrice.
                                    if (DiscountPrice < orderitem.MinPrice)
                                        DiscountPrice = orderitem.MinPrice;
                                    if (DiscountPrice < orderitem.SalePrice)
                                    {
                                        var pi = PromotionBusiness.NewPromotion(orderitem, PromotionType.ZJTJ);
                                        pi.Enabled = true;
                                        pi.PromotionId = promotionId;
                                        pi.PromotionMode = ticket.Mode;
                                        pi.ScopeType = ticket.ScopeType;
                                        pi.PromotionSn = ticket.Sn;
                                        pi.PromotionPlan = ticket.Type;
                                        pi.BargainPrice = DiscountPrice;
                                        pi.ScheduleId = ticket.ScheduleId;
                                        pi.ScheduleSn = ticket.ScheduleSn;
                                        pi.Reason = "件数特价";
                                        // The entry for item goes to the local list, because
                                        // item.AttendPromotions is overwritten with that list at
                                        // the end. The other lines keep their entries in place.
                                        if (orderitem.Id == item.Id)
                                        {
                                            attendPromotions.Add(pi);
                                        }
                                        else
                                        {
                                            orderitem.AttendPromotions.Add(pi);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                // No tier fits the total, so this ticket's ZJTJ entries are
                                // removed from every counted line, in both the attended and the
                                // applied lists.
                                orderItems.ForEach(orderitem =>
                                {
                                    if (orderitem.AttendPromotions != null)
                                    {
                                        orderitem.AttendPromotions.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                    }
                                    if (orderitem.Promotions != null)
                                    {
                                        orderitem.Promotions.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                    }
                                });
                            }
                            // Reached whenever the item's spec has a tier, whether or not a tier
                            // matched the total. It marks the result as acting on the whole order.
                            isEffect = true;
                            effectOrder = true;
                            break;

                        // Per-spec direct discount: the listed product with the item's SpecId
                        // gives the discount.
                        case "p_d_s_zjzk":
                            if (products == null || products.Count == 0) continue;
                            var product = products.FirstOrDefault(x => x.SpecId == item.SpecId);
                            if (product == null) continue;
                            // The bargain price is the rate from Convert2CalculateRate times
                            // SalePrice, rounded to two places. Example: if the rate comes out as
                            // 0.85 on 19.99, the product 16.9915 rounds to 16.99. A MinPrice of
                            // 17.00 raises it to 17.00, which is still below 19.99, so an entry is
                            // made.
                            var discountPrice2 = OrderBusiness.Convert2CalculateRate(product.Discount) * item.SalePrice;
                            discountPrice2 = discountPrice2.ToRound(2);
                            if (discountPrice2 < item.MinPrice) discountPrice2 = item.MinPrice;
                            // A price that does not end below SalePrice adds no entry and leaves
                            // isEffect as it was, for example when MinPrice is at or above
                            // SalePrice.
                            if (discountPrice2 < item.SalePrice)
                            {
                                var pi = PromotionBusiness.NewPromotion(item, PromotionType.ZJTJ);
                                pi.Enabled = true;
                                pi.PromotionId = promotionId;
                                pi.PromotionMode = ticket.Mode;
                                pi.ScopeType = ticket.ScopeType;
                                pi.PromotionSn = ticket.Sn;
                                pi.PromotionPlan = ticket.Type;
                                pi.BargainPrice = discountPrice2;
                                pi.ScheduleId = ticket.ScheduleId;
                                pi.ScheduleSn = ticket.ScheduleSn;
                                pi.Reason = "直接折扣";
                                attendPromotions.Add(pi);
                                isEffect = true;
                            }
                            break;

                        // Per-brand direct discount: the first listed brand with the item's
                        // BrandId gives the discount.
                        case "b_d_s_zjzk":
                            if (brands == null || brands.Count == 0) continue;
                            var matchBrand = brands.FirstOrDefault(x => x.BrandId == item.BrandId);
                            if (matchBrand == null) continue;
                            // Priced the same way as the spec discount, using the brand's
                            // Discount: rate times SalePrice, rounded, raised to MinPrice, and
                            // kept only below SalePrice.
                            var brandDiscountPrice2 = OrderBusiness.Convert2CalculateRate(matchBrand.Discount) * item.SalePrice;
                            brandDiscountPrice2 = brandDiscountPrice2.ToRound(2);
                            if (brandDiscountPrice2 < item.MinPrice) brandDiscountPrice2 = item.MinPrice;
                            if (brandDiscountPrice2 < item.SalePrice)
                            {
                                var pi = PromotionBusiness.NewPromotion(item, PromotionType.ZJTJ);
                                pi.Enabled = true;
                                pi.PromotionId = promotionId;
                                pi.PromotionMode = ticket.Mode;
                                pi.ScopeType = ticket.ScopeType;
                                pi.PromotionSn = ticket.Sn;
                                pi.PromotionPlan = ticket.Type;
                                pi.BargainPrice = brandDiscountPrice2;
                                pi.ScheduleId = ticket.ScheduleId;
                                pi.ScheduleSn = ticket.ScheduleSn;
                                pi.Reason = "直接折扣";
                                attendPromotions.Add(pi);
                                isEffect = true;
                            }
                            break;

                        // Category direct discount. The first category whose CategoryId matches the
                        // item sets the rate.
                        case "c_d_s_zjzk":
                            if (categorys == null || categorys.Count <= 0) continue;
                            var category = categorys.FirstOrDefault(x => x.CategoryId == item.CategoryId);
                            if (category == null) continue;
                            var cattegoryDiscountPrice2 = OrderBusiness.Convert2CalculateRate(category.Discount) * item.SalePrice;
                            cattegoryDiscountPrice2 = cattegoryDiscountPrice2.ToRound(2);
                            if (cattegoryDiscountPrice2 < item.MinPrice) cattegoryDiscountPrice2 = item.MinPrice;
                            // As in the other direct discounts, no entry is made when the clamped
                            // price reaches SalePrice.
                            if (cattegoryDiscountPrice2 < item.SalePrice)
                            {

                                var pi = PromotionBusiness.NewPromotion(item, PromotionType.ZJTJ);
                                pi.Enabled = true;
                                pi.PromotionId = promotionId;
                                pi.PromotionMode = ticket.Mode;
                                pi.ScopeType = ticket.ScopeType;
                                pi.PromotionSn = ticket.Sn;
                                pi.PromotionPlan = ticket.Type;
                                pi.BargainPrice = cattegoryDiscountPrice2;
                                pi.ScheduleId = ticket.ScheduleId;
                                pi.ScheduleSn = ticket.ScheduleSn;
                                pi.Reason = "直接折扣";
                                attendPromotions.Add(pi);
                                isEffect = true;
                            }
                            break;

                        // Whole-range direct discount. The item is not compared with the mix rules
                        // and only the first rule's Discount is used, so every line that passes
                        // the checks above qualifies.
                        case "a_d_s_zjzk":
                            if (mixRules == null || mixRules.Count <= 0) continue;
                            var mixDiscountPrice2 = OrderBusiness.Convert2CalculateRate(mixRules[0].Discount) * item.SalePrice;
                            mixDiscountPrice2 = mixDiscountPrice2.ToRound(2);
                            if (mixDiscountPrice2 < item.MinPrice) mixDiscountPrice2 = item.MinPrice;
                            // Same clamp and SalePrice check as the other direct discounts. The
                            // Reason text is the same too, so entries of the four discount types
                            // differ only in their ticket fields.
                            if (mixDiscountPrice2 < item.SalePrice)
                            {

                                var pi = PromotionBusiness.NewPromotion(item, PromotionType.ZJTJ);
                                pi.Enabled = true;
                                pi.PromotionId = promotionId;
                                pi.PromotionMode = ticket.Mode;
                                pi.ScopeType = ticket.ScopeType;
                                pi.PromotionSn = ticket.Sn;
                                pi.PromotionPlan = ticket.Type;
                                pi.BargainPrice = mixDiscountPrice2;
                                pi.ScheduleId = ticket.ScheduleId;
                                pi.ScheduleSn = ticket.ScheduleSn;
                                pi.Reason = "直接折扣";
                                attendPromotions.Add(pi);
                                isEffect = true;
                            }
                            break;
                        // Direct special price for the item's spec, with optional per-order,
                        // per-day and overall quantity limits.
                        case "p_t_s_zjtj":
                            // An empty product list passes this check, but then finds no product
                            // on the next line and is skipped there.
                            if (products == null) continue;
                            var product2 = products.FirstOrDefault(x => x.SpecId == item.SpecId);
                            if (product2 == null) continue;
                            var specialPrice3 = product2.SpecialPrice;
                            // A limit of 0 or less means that limit is not set.
                            var orderNumLimit = product2.OrderNumLimit;
                            var dayNumLimit = product2.DayNumLimit;
                            var allNumLimit = product2.AllNumLimit;
                            // cut and dic receive the member's quantity already sold today and in
                            // total. They stay 0 for a non-member, or when neither a day nor an
                            // overall limit is set.
                            decimal cut = 0, dic = 0;
                            // Nothing below changes this, so the entry is created enabled.
                            bool enable = true;
                            // Quantity of this ticket already attended on the order's other lines.
                            decimal tempTotalOrderNum = 0;
                            // If the order has no line of a listed spec, the ticket is skipped.
                            if (order.Items.Exists(x => whiteSpecIds.Contains(x.SpecId!)))
                            {
                                // Quantity already counted against the limit: the quantities of
                                // this ticket's entries attended on the other lines (also those
                                // PromotionBusiness.Calculate attends). The item itself (the
                                // callers add it to order.Items first) and lines of its spec sold
                                // at the normal price beyond the limit are not counted.
                                order.Items.ForEach(or =>
                                {
                                    // Lines without a SpecId, and the item itself, are left out of
                                    // the count.
                                    if (or.SpecId == null || or == item) return;
                                    if (or.AttendPromotions != null)
                                    {
                                        var promotionItems = or.AttendPromotions.FindAll(x => x.PromotionSn == ticket.Sn);
                                        if (promotionItems != null && promotionItems.Count > 0)
                                            promotionItems.ForEach(x => tempTotalOrderNum += or.Quantity);
                                    }
                                });
                                // The sold quantities only matter for the day or overall limit,
                                // and are only fetched for a known member.
                                if (product2.DayNumLimit > 0 || product2.AllNumLimit > 0)
                                {
                                    if (order.Member != null)
                                    {
                                        // When offline, a member gets no limited special price at
                                        // all: the ticket is skipped, since the sold quantities
                                        // are not queried.
                                        if (!BusinessConsts.Online) continue;
                                        //1、 计算当日累计
                                        var resp = await PromotionBusiness.QueryPromotionSaleQuantity(order.Member!.Id, product2.PromotionId, item.SpecId!);
                                        // A null reply from the query also skips the ticket.
                                        if (resp == null) continue;
                                        cut = resp.DayQuantity;
                                        dic = resp.TotalQuantity;
                                    }
                                }
                                // With no limit set, effectiveNum stays 0, and the special price
                                // still applies to the line's whole quantity.
                                if (dayNumLimit > 0 || orderNumLimit > 0 || allNumLimit > 0)
                                {
                                    // minNum is the smallest remaining allowance among three
                                    // values: the order limit, the day limit less today's sales,
                                    // and the overall limit less all sales. An unset limit counts
                                    // as decimal.MaxValue. Example: order limit 5, day limit 3
                                    // with 1 sold today, and no overall limit gives 2.
                                    var minNum = Math.Min(orderNumLimit > 0 ? orderNumLimit : decimal.MaxValue, dayNumLimit > 0 ? dayNumLimit - cut : decimal.MaxValue);
                                    minNum = Math.Min(allNumLimit > 0 ? allNumLimit - dic : decimal.MaxValue, minNum);
                                    // Continuing the example with 0 taken by other lines and
                                    // item.Quantity 3: 2 - 0 is less than 3, so the partial branch
                                    // runs.
                                    if (minNum - tempTotalOrderNum >= item.Quantity)
                                    {
                                        // The line's whole quantity fits in the remaining
                                        // allowance.
                                        effectiveNum = item.Quantity;
                                    }
                                    else
                                    {
                                        if (minNum > tempTotalOrderNum)
                                        {
                                            // In a partial fit, both effectiveNum and the line's
                                            // Quantity become the remainder. In the example, both
                                            // are set to 2.
                                            effectiveNum = minNum - tempTotalOrderNum;
                                            item.Quantity = effectiveNum;
                                        }
                                        else
                                        {
                                            // Once the allowance is used up, nothing is priced,
                                            // the special price already applied is taken off and
                                            // effectiveNum is reported as 0.
                                            effectiveNum = 0;
                                            item.Promotions?.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                continue;
                            }
                            // The special price is raised to MinPrice and only used while it is
                            // below SalePrice, as in the other branches.
                            if (specialPrice3 < item.MinPrice) specialPrice3 = item.MinPrice;
                            if (specialPrice3 < item.SalePrice)
                            {
                                var pi = PromotionBusiness.NewPromotion(item, PromotionType.ZJTJ);
                                pi.Enabled = enable;
                                pi.PromotionId = promotionId;
                                pi.PromotionMode = ticket.Mode;
                                pi.ScopeType = ticket.ScopeType;
                                pi.PromotionSn = ticket.Sn;
                                pi.PromotionPlan = ticket.Type;
                                pi.BargainPrice = specialPrice3;
                                pi.ScheduleId = ticket.ScheduleId;
                                pi.ScheduleSn = ticket.ScheduleSn;
                                pi.Reason = "直接特价";
                                attendPromotions.Add(pi);
                                isEffect = true;
                            }
                            break;
                        // Mixed category-and-brand discount. The item must match a category by
                        // CategoryId and a brand by BrandId, and the brand's Discount sets the rate.
                        case "cab_d_m_zjzk":
                            // An item whose category is not listed, or a ticket without brands,
                            // skips the ticket.
                            if (categorys == null || categorys.Count == 0) continue;
                            var mixCategory = categorys.FirstOrDefault(x => x.CategoryId == item.CategoryId);
                            if (mixCategory == null || brands == null || brands.Count == 0) continue;
                            // Both lines pick the first brand with the item's BrandId. An unlisted
                            // brand adds nothing and simply ends the switch.
                            var findBrands = brands.FindAll(x => x.BrandId == item.BrandId);
                            var mixBrand = findBrands.FirstOrDefault(x => x.BrandId == item.BrandId);
                            //检测满足混合直接折扣条件
                            if (mixBrand != null)
                            {
                                // Example: if the rate comes out as 0.9 on a SalePrice of 50.00,
                                // the entry's price is 45.00, unless MinPrice is higher.
                                var cattegoryMixDiscountPrice2 = OrderBusiness.Convert2CalculateRate(mixBrand.Discount) * item.SalePrice;
                                cattegoryMixDiscountPrice2 = cattegoryMixDiscountPrice2.ToRound(2);
                                if (cattegoryMixDiscountPrice2 < item.MinPrice) cattegoryMixDiscountPrice2 = item.MinPrice;
                                if (cattegoryMixDiscountPrice2 < item.SalePrice)
                                {
                                    var pi = PromotionBusiness.NewPromotion(item, PromotionType.ZJTJ);
                                    pi.Enabled = true;
                                    pi.PromotionId = promotionId;
                                    pi.PromotionMode = ticket.Mode;
                                    pi.ScopeType = ticket.ScopeType;
                                    pi.PromotionSn = ticket.Sn;
                                    pi.PromotionPlan = ticket.Type;
                                    pi.BargainPrice = cattegoryMixDiscountPrice2;
                                    pi.ScheduleId = ticket.ScheduleId;
                                    pi.ScheduleSn = ticket.ScheduleSn;
                                    pi.Reason = "直接折(混合)";
                                    attendPromotions.Add(pi);
                                    isEffect = true;
                                }
                            }
                            break;

                        // Pair deal per listed spec. This covers every spec on the ticket, not
                        // only the item's. Half the spec's total quantity, rounded down, is priced
                        // at the product's SpecialPrice, cheapest lines first.
                        case "p_t_s_doubleprice":
                            if (products == null || products.Count == 0) continue;
                            foreach (var pro in products)
                            {
                                List<OrderItem> discountItems = new List<OrderItem>();
                                // This includes item and any lines split off earlier for the same
                                // spec.
                                var doubles = order.Items.FindAll(x => x.SpecId == pro.SpecId);
                                if (doubles != null && doubles.Count > 0)
                                {
                                    // Sorting by SalePrice in ascending order puts the special
                                    // price on the cheapest units.
                                    doubles = doubles.OrderBy(x => x.SalePrice).ToList();
                                    var sum = doubles.Sum(x => x.Quantity);
                                    var specialPrice = pro.SpecialPrice;
                                    // Example: a total of 5 gives floor(2.5) = 2 discounted units.
                                    // A total of 1 gives 0 and goes to the clearing branch below.
                                    if (Math.Floor(sum / 2) > 0)
                                    {
                                        var discountQuantity = Math.Floor(sum / 2);
                                        var firstItem = doubles.First();
                                        // If the cheapest line holds exactly the discounted
                                        // quantity, the whole line takes the price.
                                        if (firstItem.Quantity == discountQuantity)
                                        {
                                            discountItems.Add(firstItem);
                                        }
                                        else if (firstItem.Quantity > discountQuantity)
                                        {
                                            // If the cheapest line holds more, it is split. It
                                            // keeps Quantity - discountQuantity at its own price, and a new
                                            // 系统自动添加 line carries discountQuantity. Example: quantity 5
                                            // with discountQuantity = 2 leaves 3 on the old line and 2 on the
                                            // new one.
                                            firstItem.Quantity -= discountQuantity;
                                            var pe = firstItem.ProductExt;
                                            // The new line is built from the cheapest line's
                                            // ProductExt through OrderBusiness. GenerateOrderItem
                                            // reports success in Item1 and the lines to add in
                                            // Item3.
                                            var newoi2 = OrderBusiness.Instance.NewOrderItem(order, pe!, OrderItemJoinType.系统自动添加);
                                            newoi2.Quantity = discountQuantity;
                                            var generate2 = OrderBusiness.Instance.GenerateOrderItem(order, pe!, newoi2);
                                            if (generate2.Item1)
                                            {
                                                foreach (var oi2 in generate2.Item3)
                                                {
                                                    // Each generated line is priced before it joins the
                                                    // order and the discount list. The order is then
                                                    // recalculated as a whole.
                                                    OrderBusiness.Calculate(oi2, false);
                                                    order.Items.Add(oi2);
                                                    discountItems.Add(oi2);
                                                }
                                                OrderBusiness.Calculate(order);
                                            }
                                        }
                                        else
                                        {
                                            // If the cheapest line holds less than discountQuantity, lines are
                                            // taken in price order until discountQuantity is used up. The line
                                            // where the count runs out is split the same way as
                                            // above.
                                            for (int i = 0; i < doubles.Count; i++)
                                            {
                                                var q = doubles[i].Quantity;
                                                if (q < discountQuantity)
                                                {
                                                    // Example: lines of 1, 1 and 4 have a sum of 6 and
                                                    // discountQuantity = 3. The first two lines are taken whole,
                                                    // leaving 1, and the third line is split into 3 and
                                                    // 1.
                                                    discountQuantity -= q;
                                                    discountItems.Add(doubles[i]);
                                                }
                                                else if (q == discountQuantity)
                                                {
                                                    // An exact fit ends the walk, and this line joins
                                                    // the discounted lines whole.
                                                    discountItems.Add(doubles[i]);
                                                    break;
                                                }
                                                else
                                                {
                                                    // The line where the count runs out keeps its
                                                    // surplus, and a split line carries the discounted
                                                    // units still owed, as in the single-line case.
                                                    doubles[i].Quantity -= discountQuantity;
                                                    var pe = doubles[i].ProductExt;
                                                    var newoi2 = OrderBusiness.Instance.NewOrderItem(order, pe!, OrderItemJoinType.系统自动添加);
                                                    newoi2.Quantity = discountQuantity;
                                                    var generate2 = OrderBusiness.Instance.GenerateOrderItem(order, pe!, newoi2);
                                                    if (generate2.Item1)
                                                    {
                                                        foreach (var oi2 in generate2.Item3)
                                                        {
                                                            OrderBusiness.Calculate(oi2, false);
                                                            order.Items.Add(oi2);
                                                            discountItems.Add(oi2);
                                                        }
                                                        OrderBusiness.Calculate(order);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        // Before pricing, ZJTJ entries of any ticket are cleared
                                        // from all lines of the spec, so earlier special prices on
                                        // the dearer units are dropped as well.
                                        if (discountItems != null && discountItems.Count > 0)
                                        {
                                            foreach (var oi in doubles)
                                            {
                                                if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                                {
                                                    oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                }
                                                if (oi.Promotions != null && oi.Promotions.Count > 0)
                                                {
                                                    oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                }
                                            }
                                            // Each discounted line gets the special price raised
                                            // to its own MinPrice, and only if the result is below
                                            // its SalePrice. As with the quantity tiers, item's
                                            // entry goes to the local list.
                                            discountItems.ForEach(oi =>
                                            {
                                                if (oi.AttendPromotions == null) oi.AttendPromotions = new List<PromotionItem>();
                                                oi.AttendPromotions.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                                decimal DiscountPrice = specialPrice;
                                                if (DiscountPrice < oi.MinPrice)
                                                    DiscountPrice = oi.MinPrice;
                                                if (DiscountPrice < oi.SalePrice)
                                                {
                                                    var pi = PromotionBusiness.NewPromotion(oi, PromotionType.ZJTJ);
                                                    pi.Enabled = true;
                                                    pi.PromotionId = promotionId;
                                                    pi.PromotionMode = ticket.Mode;
                                                    pi.ScopeType = ticket.ScopeType;
                                                    pi.PromotionSn = ticket.Sn;
                                                    pi.PromotionPlan = ticket.Type;
                                                    pi.BargainPrice = DiscountPrice;
                                                    pi.ScheduleId = ticket.ScheduleId;
                                                    pi.ScheduleSn = ticket.ScheduleSn;
                                                    pi.Reason = "偶数特价";
                                                    if (oi.Id == item.Id)
                                                    {
                                                        attendPromotions.Add(pi);
                                                    }
                                                    else
                                                    {
                                                        oi.AttendPromotions.Add(pi);
                                                    }
                                                }
                                            });
                                            // Recalculates the order after its lines' entries have
                                            // changed.
                                            OrderBusiness.Calculate(order);
                                        }
                                    }
                                    else
                                    {
                                        // Fewer than two units make no pair, so every ZJTJ entry
                                        // is cleared from these lines.
                                        doubles.ForEach(oi =>
                                        {
                                            if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                            {
                                                oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                            }
                                            if (oi.Promotions != null && oi.Promotions.Count > 0)
                                            {
                                                oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                            }
                                        });
                                    }
                                }
                                // Set for each listed product, even one with no lines in the
                                // order.
                                isEffect = true;
                                effectOrder = true;
                            }
                            break;
                        // Half-price-pair deal per category. The steps are the same as the spec
                        // case, with lines grouped by CategoryId and priced at cate.Price.
                        case "c_t_s_doubleprice":
                            {
                                // A ticket without categories is skipped.
                                if (categorys == null || categorys.Count == 0) continue;
                                foreach (var cate in categorys)
                                {
                                    List<OrderItem> discountItems = new List<OrderItem>();
                                    var doubles = order.Items.FindAll(x => x.CategoryId == cate.CategoryId);
                                    if (doubles != null && doubles.Count > 0)
                                    {
                                        doubles = doubles.OrderBy(x => x.SalePrice).ToList();
                                        var sum = doubles.Sum(x => x.Quantity);
                                        // Example: category lines of 2 and 4 units total 6, so 3
                                        // units get cate.Price. The 2-unit line is taken whole,
                                        // and the 4-unit line is split into 3 and 1.
                                        var specialPrice = cate.Price;
                                        if (Math.Floor(sum / 2) > 0)
                                        {
                                            var discountQuantity = Math.Floor(sum / 2);
                                            var firstItem = doubles.First();
                                            if (firstItem.Quantity == discountQuantity)
                                            {
                                                discountItems.Add(firstItem);
                                            }
                                            else if (firstItem.Quantity > discountQuantity)
                                            {
                                                // The cheapest line keeps its surplus, and a new
                                                // line carries the discounted units.
                                                firstItem.Quantity -= discountQuantity;
                                                var pe = firstItem.ProductExt;
                                                var newoi2 = OrderBusiness.Instance.NewOrderItem(order, pe!, OrderItemJoinType.系统自动添加);
                                                newoi2.Quantity = discountQuantity;
                                                var generate2 = OrderBusiness.Instance.GenerateOrderItem(order, pe!, newoi2);
                                                if (generate2.Item1)
                                                {
                                                    foreach (var oi2 in generate2.Item3)
                                                    {
                                                        OrderBusiness.Calculate(oi2, false);
                                                        order.Items.Add(oi2);
                                                        discountItems.Add(oi2);
                                                    }
                                                    OrderBusiness.Calculate(order);
                                                }
                                            }
                                            else
                                            {
                                                for (int i = 0; i < doubles.Count; i++)
                                                {
                                                    var q = doubles[i].Quantity;
                                                    if (q < discountQuantity)
                                                    {
                                                        discountQuantity -= q;
                                                        discountItems.Add(doubles[i]);
                                                    }
                                                    else if (q == discountQuantity)
                                                    {
                                                        discountItems.Add(doubles[i]);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        doubles[i].Quantity -= discountQuantity;
                                                        var pe = doubles[i].ProductExt;
                                                        // The split line gets the units still owed at the
                                                        // point where the count runs out.
                                                        var newoi2 = OrderBusiness.Instance.NewOrderItem(order, pe!, OrderItemJoinType.系统自动添加);
                                                        newoi2.Quantity = discountQuantity;
                                                        var generate2 = OrderBusiness.Instance.GenerateOrderItem(order, pe!, newoi2);
                                                        if (generate2.Item1)
                                                        {
                                                            foreach (var oi2 in generate2.Item3)
                                                            {
                                                                OrderBusiness.Calculate(oi2, false);
                                                                order.Items.Add(oi2);
                                                                discountItems.Add(oi2);
                                                            }
                                                            OrderBusiness.Calculate(order);
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                            // ZJTJ entries of any ticket are cleared from the
                                            // category's lines before this price is applied.
                                            if (discountItems != null && discountItems.Count > 0)
                                            {
                                                foreach (var oi in doubles)
                                                {
                                                    if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                                    {
                                                        oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                    }
                                                    if (oi.Promotions != null && oi.Promotions.Count > 0)
                                                    {
                                                        oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                    }
                                                }
                                                // Clamp and SalePrice check per line. item's entry
                                                // goes to the local list and other lines take theirs
                                                // directly.
                                                discountItems.ForEach(oi =>
                                                {
                                                    if (oi.AttendPromotions == null) oi.AttendPromotions = new List<PromotionItem>();
                                                    oi.AttendPromotions.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                                    decimal DiscountPrice = specialPrice;
                                                    if (DiscountPrice < oi.MinPrice)
                                                        DiscountPrice = oi.MinPrice;
                                                    if (DiscountPrice < oi.SalePrice)
                                                    {
                                                        var pi = PromotionBusiness.NewPromotion(oi, PromotionType.ZJTJ);
                                                        pi.Enabled = true;
                                                        pi.PromotionId = promotionId;
                                                        pi.PromotionMode = ticket.Mode;
                                                        pi.ScopeType = ticket.ScopeType;
                                                        pi.PromotionSn = ticket.Sn;
                                                        pi.PromotionPlan = ticket.Type;
                                                        pi.BargainPrice = DiscountPrice;
                                                        pi.ScheduleId = ticket.ScheduleId;
                                                        pi.ScheduleSn = ticket.ScheduleSn;
                                                        pi.Reason = "偶数特价";
                                                        if (oi.Id == item.Id)
                                                        {
                                                            attendPromotions.Add(pi);
                                                        }
                                                        else
                                                        {
                                                            oi.AttendPromotions.Add(pi);
                                                        }
                                                    }
                                                });
                                                OrderBusiness.Calculate(order);
                                            }
                                        }
                                        else
                                        {
                                            // Fewer than two units in the category clear the ZJTJ
                                            // entries from its lines.
                                            doubles.ForEach(oi =>
                                            {
                                                if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                                {
                                                    oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                }
                                                if (oi.Promotions != null && oi.Promotions.Count > 0)
                                                {
                                                    oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                }
                                            });
                                        }
                                    }
                                }
                                // Set once the ticket lists a category, whether or not any line
                                // matched.
                                isEffect = true;
                                effectOrder = true;
                                break;
                            }
                        // Pair deal per listed brand. Lines are matched by BrandId and brand.Price
                        // is the special price. The splitting and pricing follow the spec and
                        // category pair deals.
                        case "b_t_s_doubleprice":
                            {
                                if (brands == null || brands.Count == 0) continue;
                                foreach (var brand in brands)
                                {
                                    List<OrderItem> discountItems = new List<OrderItem>();
                                    var doubles = order.Items.FindAll(x => x.BrandId == brand.BrandId);
                                    if (doubles != null && doubles.Count > 0)
                                    {
                                        doubles = doubles.OrderBy(x => x.SalePrice).ToList();
                                        var sum = doubles.Sum(x => x.Quantity);
                                        var specialPrice = brand.Price;
                                        // Example: brand lines of 1 and 2 units total 3, so 1 unit
                                        // is priced. The cheapest line holds exactly 1 and takes
                                        // the price whole.
                                        if (Math.Floor(sum / 2) > 0)
                                        {
                                            var discountQuantity = Math.Floor(sum / 2);
                                            var firstItem = doubles.First();
                                            if (firstItem.Quantity == discountQuantity)
                                            {
                                                discountItems.Add(firstItem);
                                            }
                                            else if (firstItem.Quantity > discountQuantity)
                                            {
                                                // The cheapest line keeps its surplus, and a
                                                // generated line carries the discounted units.
                                                firstItem.Quantity -= discountQuantity;
                                                var pe = firstItem.ProductExt;
                                                var newoi2 = OrderBusiness.Instance.NewOrderItem(order, pe!, OrderItemJoinType.系统自动添加);
                                                newoi2.Quantity = discountQuantity;
                                                var generate2 = OrderBusiness.Instance.GenerateOrderItem(order, pe!, newoi2);
                                                if (generate2.Item1)
                                                {
                                                    foreach (var oi2 in generate2.Item3)
                                                    {
                                                        OrderBusiness.Calculate(oi2, false);
                                                        order.Items.Add(oi2);
                                                        discountItems.Add(oi2);
                                                    }
                                                    OrderBusiness.Calculate(order);
                                                }
                                            }
                                            else
                                            {
                                                for (int i = 0; i < doubles.Count; i++)
                                                {
                                                    var q = doubles[i].Quantity;
                                                    if (q < discountQuantity)
                                                    {
                                                        discountQuantity -= q;
                                                        discountItems.Add(doubles[i]);
                                                    }
                                                    else if (q == discountQuantity)
                                                    {
                                                        discountItems.Add(doubles[i]);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // The line where the count runs out keeps its
                                                        // surplus, and a new line carries the remaining
                                                        // discounted units.
                                                        doubles[i].Quantity -= discountQuantity;
                                                        var pe = doubles[i].ProductExt;
                                                        var newoi2 = OrderBusiness.Instance.NewOrderItem(order, pe!, OrderItemJoinType.系统自动添加);
                                                        newoi2.Quantity = discountQuantity;
                                                        var generate2 = OrderBusiness.Instance.GenerateOrderItem(order, pe!, newoi2);
                                                        if (generate2.Item1)
                                                        {
                                                            foreach (var oi2 in generate2.Item3)
                                                            {
                                                                OrderBusiness.Calculate(oi2, false);
                                                                order.Items.Add(oi2);
                                                                discountItems.Add(oi2);
                                                            }
                                                            OrderBusiness.Calculate(order);
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                            // ZJTJ entries of any ticket are cleared from the
                                            // brand's lines before this price is applied.
                                            if (discountItems != null && discountItems.Count > 0)
                                            {
                                                foreach (var oi in doubles)
                                                {
                                                    if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                                    {
                                                        oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                    }
                                                    if (oi.Promotions != null && oi.Promotions.Count > 0)
                                                    {
                                                        oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                    }
                                                }
                                                // Same per-line clamp, SalePrice check and routing
                                                // of item's entry to the local list as in the other
                                                // pair deals.
                                                discountItems.ForEach(oi =>
                                                {
                                                    if (oi.AttendPromotions == null) oi.AttendPromotions = new List<PromotionItem>();
                                                    oi.AttendPromotions.RemoveAll(x => x.PromotionSn == ticket.Sn && x.PromotionType == PromotionType.ZJTJ);
                                                    decimal DiscountPrice = specialPrice;
                                                    if (DiscountPrice < oi.MinPrice)
                                                        DiscountPrice = oi.MinPrice;
                                                    if (DiscountPrice < oi.SalePrice)
                                                    {
                                                        var pi = PromotionBusiness.NewPromotion(oi, PromotionType.ZJTJ);
                                                        pi.Enabled = true;
                                                        pi.PromotionId = promotionId;
                                                        pi.PromotionMode = ticket.Mode;
                                                        pi.ScopeType = ticket.ScopeType;
                                                        pi.PromotionSn = ticket.Sn;
                                                        pi.PromotionPlan = ticket.Type;
                                                        pi.BargainPrice = DiscountPrice;
                                                        pi.ScheduleId = ticket.ScheduleId;
                                                        pi.ScheduleSn = ticket.ScheduleSn;
                                                        pi.Reason = "偶数特价";
                                                        if (oi.Id == item.Id)
                                                        {
                                                            attendPromotions.Add(pi);
                                                        }
                                                        else
                                                        {
                                                            oi.AttendPromotions.Add(pi);
                                                        }
                                                    }
                                                });
                                                OrderBusiness.Calculate(order);
                                            }
                                        }
                                        else
                                        {
                                            // Fewer than two units of the brand make no pair, so
                                            // the ZJTJ entries are cleared.
                                            doubles.ForEach(oi =>
                                            {
                                                if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                                {
                                                    oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                }
                                                if (oi.Promotions != null && oi.Promotions.Count > 0)
                                                {
                                                    oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.ZJTJ);
                                                }
                                            });
                                        }
                                    }
                                }
                                // Set once the ticket lists a brand, whether or not any line
                                // matched.
                                isEffect = true;
                                effectOrder = true;
                                break;
                            }
                        default:
                            break;
                    }
                    
                }
                // Logs the milliseconds spent on all tickets.
                LogUtil.Info($"Calculate 耗时2：{sw.ElapsedMilliseconds}");
                // Replaces the line's attended list with the entries collected for it. A ticket
                // that produced nothing for item leaves nothing there.
                item.AttendPromotions = attendPromotions;
            }
            catch (Exception err)
            {
                // Any exception is logged and swallowed. The flags keep whatever was set before
                // it, and item.AttendPromotions keeps its old list because the assignment was not
                // reached. Changes already made to other lines stay.
                LogUtil.Error(err, "单品促销引擎异常");
            }
            LogUtil.Info($"Calculate 耗时3：{sw.ElapsedMilliseconds}");
            // Item1 holds isEffect, Item2 whether a quantity-tier or pair deal acted on the whole
            // order, and Item3 the quantity covered by a limited special price.
            return new Tuple<bool, bool, decimal>(isEffect, effectOrder, effectiveNum);
        }
    }
}
