/*
 * Calculate prices one order line against every cached online promotion and reports what changed.
 * It reads the promotion entities that CachePromotionTicket stores in BusinessDataCache, so that
 * method must have run first or nothing applies. Each ticket passes through CheckPromotionEffect
 * and CheckProductBlack, then ticket.Type picks a pricing case that builds PromotionItem entries
 * carrying a bargain price. Entries for the current line gather in a local list that replaces
 * item.AttendPromotions at the end, while tier and pair cases also edit other lines, split lines,
 * add new ones to order.Items and rerun OrderBusiness.Calculate. The limited special price case
 * may call QueryPromotionSaleQuantity for a member's sold quantities.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;


namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class PromotionBusiness
    {
        /// <summary>
        /// 单品促销引擎
        /// </summary>
        public static async Task<Tuple<bool, bool, decimal>> Calculate(OrderObject order, OrderItem item)
        {
            //称出的重量价格促销不生效
            if (item.Product18IsSteelyardPrice) //开启了称重商品称重出价格，那就不能再参与促销
            {
                // Items priced by weighing never take part in promotions.
                return new Tuple<bool, bool, decimal>(false, false, 0);
            }
            // Starts timing the whole run; the elapsed milliseconds are logged after the ticket
            // loop and again after the try block.
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            // Set by every case that reaches its end, including tier and pair cases that may have
            // matched nothing.
            var isEffect = false; //标记单品是否有促销生效
            // Raised only by the tier and pair cases, because they change other lines and possibly
            // the number of lines in the order.
            var effectOrder = false; //标记pointUseMoney上限是否有变更
            // Only the direct special price case writes this; every other path returns it as 0.
            decimal effectiveNum = 0;
            // Either argument missing gives the all-false result before any cache read or line
            // change.
            if (order == null || item == null)
            {
                return new Tuple<bool, bool, decimal>(false, false, 0);
            }
            // Everything that reads the cache or edits lines sits inside this block, so a failure
            // anywhere ends in the catch below.
            try
            {
                // Each entity pairs a ticket with its brand, category, gift, mix-rule, product and
                // blacklist rows; any of those lists may be null when the source cache was empty.
                var promotionCaches = BusinessDataCache.Cache.PromotionEntitys;
                if (promotionCaches == null || promotionCaches.Count == 0)
                {
                    // Without cached promotions nothing can apply, and the item is left untouched.
                    return new Tuple<bool, bool, decimal>(false, false, 0);
                }

                // Collects entries for the current line only; other lines touched by tier and pair
                // cases get their entries written directly.
                List<PromotionItem> attendPromotions = new List<PromotionItem>();
                // Every cached ticket is visited in list order, and a ticket that fails a check or
                // does not match the item is skipped with continue rather than ending the loop.
                foreach (var promotionCache in promotionCaches)
                {
                    // The ticket holds the plan type, mode, scope, serial and schedule copied onto
                    // every entry built below.
                    var ticket = promotionCache.Ticket;
                    //检查临时有效期、排除指定的商品和客户、过滤生效时间
                    if (!CheckPromotionEffect(order, ticket))
                    {
                        // If a ticket is no longer in effect, entries of its plan type are removed
                        // from this line, so stale prices do not stay applied.
                        if (item.Promotions != null)
                        {
                            // item.Promotions is not reassigned anywhere in this method, so this
                            // removal is what clears a lapsed plan from it; the match is by plan
                            // type, so entries of other tickets with the same type go too.
                            item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销 && x.PromotionPlan == ticket.Type);
                        }
                        if (item.AttendPromotions != null)
                        {
                            // AttendPromotions is replaced by the local list when the loop
                            // finishes, so this removal mainly matters when an exception stops the
                            // pass before that assignment.
                            item.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销 && x.PromotionPlan == ticket.Type);
                        }
                        // A lapsed ticket adds nothing and does not touch the effect flags.
                        continue;
                    }

                    // When CheckProductBlack returns false, the item is excluded from this
                    // promotion.
                    if (!CheckProductBlack(promotionCache.ProductBlacks, item.SpecId))
                    {
                        // Unlike a lapsed ticket, a blacklisted item has nothing removed here; its
                        // AttendPromotions still gets replaced at the end by the local list, which
                        // holds no entry from this ticket.
                        continue;
                    }
                    // Stored on each entry as PromotionId; the tier case matches on it when
                    // clearing, and the special price case uses it to find lines already using
                    // this promotion.
                    var promotionId = ticket.Id;
                    // These lists come from the cached entity and may be null, so each case checks
                    // the one it needs before use.
                    var products = promotionCache.Products;
                    var mixRules = promotionCache.MixRules;
                    var categorys = promotionCache.Categorys;
                    var brands = promotionCache.Brands;
                    // Left empty when the ticket lists no products, which the category and brand
                    // pair cases read as no spec filter.
                    var whiteSpecIds = new List<string>();
                    // The product list, when present, also acts as a spec whitelist for the
                    // category and brand pair rules.
                    if (products != null && products.Count > 0)
                    {
                        // Holds one SpecId per product row, so duplicates are possible and
                        // harmless for the Contains checks below.
                        whiteSpecIds = products.Select(x => x.SpecId).ToList();
                    }

                    // Plan types with no matching case fall through the switch, adding no entry
                    // and leaving both flags unchanged.
                    var promotionPlan = ticket.Type;

                    switch (promotionPlan)
                    { 
                        // Tier quantity price: the special price depends on the total units of the
                        // spec across the order.
                        case PromotionPlan.p_t_s_fullquantity:
                            // Without product rows there are no tiers, so the ticket adds nothing.
                            if (products == null || products.Count == 0)
                            {
                                continue;
                            }
                            // Tier price: all lines of the same spec are summed, and the highest
                            // tier whose lower limit is reached wins. Example: tiers 3 at 9.00 and
                            // 5 at 8.00 with 6 units in total gives 8.00 on every line.
                            var itemsSame = order.Items.FindAll(x => x.SpecId == item.SpecId);
                            // Units on separate lines of the same spec count together toward a
                            // tier, so adding a second line can lift every line into a deeper
                            // tier.
                            decimal totalQuantity = itemsSame.Sum(x => x.Quantity);
                            // Each matching product row is one tier with its own
                            // LowerQuantityLimit and SpecialPrice.
                            List<PromotionProduct> ps = products.FindAll(x => x.SpecId == item.SpecId);
                            // The item's spec has no tier in this ticket, so neither its lines nor
                            // the flags change.
                            if (ps == null || ps.Count <= 0)
                            {
                                continue;
                            }
                            // Example: tiers at 3 and 5 units with 4 units in total keep only the
                            // 3-unit tier.
                            List<PromotionProduct> matchedProducts = ps.FindAll(x => totalQuantity >= x.LowerQuantityLimit);
                            // An empty match means the total fell below every tier, handled in the
                            // else branch.
                            if (matchedProducts != null && matchedProducts.Count > 0)
                            {
                                // The tier with the largest lower limit wins; among rows with
                                // equal limits the stable ordering keeps the first one in list
                                // order.
                                PromotionProduct fullQuantityProduct = matchedProducts.OrderByDescending(x => x.LowerQuantityLimit).First();

                                // The chosen tier price is then adjusted per line, since MinPrice
                                // and SalePrice can differ between lines of the same spec.
                                decimal bargainPrice = fullQuantityProduct.SpecialPrice;
                                // Every line of the spec is repriced, the current line included,
                                // so one call updates the whole group.
                                foreach(var temp in itemsSame)
                                {
                                    // A line without a list gets one so the removal and add below
                                    // can run.
                                    if (temp.AttendPromotions == null)
                                    {
                                        // The new list is assigned to the line itself, so it stays
                                        // after the method ends.
                                        temp.AttendPromotions = new List<PromotionItem>();
                                    }
                                    // Clears this plan type before adding again, so repeated calls
                                    // leave at most one fresh tier entry per line from this pass.
                                    temp.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销
                                                                         && x.PromotionPlan == ticket.Type);
                                    // A per-line copy, so one line's MinPrice clamp does not carry
                                    // over to the next line.
                                    decimal tempBargainPrice = bargainPrice;//原始价
                                    // The price never goes below the item's minimum price. It is
                                    // applied only if it is still below the sale price.
                                    if (tempBargainPrice < temp.MinPrice)
                                    {
                                        // Example: a tier price of 8.00 with MinPrice 8.50 becomes
                                        // 8.50, and is applied only if SalePrice is above 8.50.
                                        tempBargainPrice = temp.MinPrice;
                                    }
                                    // When the clamped price is not below SalePrice, no entry is
                                    // added and the line's earlier entry of this plan stays
                                    // removed.
                                    if (tempBargainPrice < temp.SalePrice)
                                    {
                                        // NewPromotion builds the base entry from the line and the
                                        // type; the fields set below tie it to this ticket.
                                        var tempPromotionItem = NewPromotion(temp, PromotionType.线上促销);
                                        // The tier entry is enabled at once, with no quantity
                                        // limit check as in the direct special price case.
                                        tempPromotionItem.Enabled = true;
                                        tempPromotionItem.PromotionId = promotionId;
                                        tempPromotionItem.PromotionMode = ticket.Mode;
                                        tempPromotionItem.ScopeType = ticket.ScopeType;
                                        tempPromotionItem.PromotionSn = ticket.Sn;
                                        tempPromotionItem.PromotionPlan = ticket.Type;
                                        tempPromotionItem.BargainPrice = tempBargainPrice;
                                        tempPromotionItem.ScheduleId = ticket.ScheduleId;
                                        tempPromotionItem.ScheduleSn = ticket.ScheduleSn;
                                        // The Reason text marks the entry as a piece-count special
                                        // price.
                                        tempPromotionItem.Reason = "件数特价";
                                        // Entries for the current line are collected locally and
                                        // assigned at the end. Other lines of the same spec
                                        // receive the tier price directly.
                                        if (temp.Id == item.Id)
                                        {
                                            // This entry reaches item.AttendPromotions only
                                            // through the local list assigned after the loop.
                                            attendPromotions.Add(tempPromotionItem);
                                        }
                                        else
                                        {
                                            // Other lines keep this entry directly in their own
                                            // lists.
                                            temp.AttendPromotions.Add(tempPromotionItem);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // If no tier is reached any more, this ticket's entries are
                                // removed from every line of the spec.
                                foreach (var temp in itemsSame)
                                {
                                    // Both lists are checked for null because lines may have
                                    // neither list yet.
                                    if (temp.AttendPromotions != null)
                                    {
                                        // Matching here is by ticket Id rather than plan type, so
                                        // entries of other tickets with the same plan survive.
                                        temp.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销
                                                                            && x.PromotionId == ticket.Id);
                                    }
                                    if (temp.Promotions != null)
                                    {
                                        // Promotions is cleared too, so a price already applied
                                        // from this ticket is withdrawn once the tier is no longer
                                        // reached.
                                        temp.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销
                                                                           && x.PromotionId == ticket.Id);
                                    }
                                }
                            }
                            // The order-level flag is set even when no tier matched, because other
                            // lines may have been changed.
                            isEffect = true;
                            // Signals the caller that order-level totals may need recalculating.
                            effectOrder = true;
                            // Ends this ticket; the loop continues with the next cached ticket.
                            break;
                        // Direct discount on listed products: the rate comes from the product row
                        // for the item's spec.
                        case PromotionPlan.p_d_s_zjzk://直接折扣-单品
                            // A ticket without product rows cannot match this plan.
                            if (products == null || products.Count == 0)
                            {
                                continue;
                            }
                            // Only the first row for the spec is used; further rows for the same
                            // spec are ignored.
                            var ProductDiscount = products.FirstOrDefault(x => x.SpecId == item.SpecId);
                            // The item's spec is not listed, so no discount applies.
                            if (ProductDiscount == null)
                            {
                                continue;
                            }
                            // The discounted price is the rate times the sale price, rounded to 2
                            // places. Example: a rate of 0.85 on 19.99 gives 16.9915, which
                            // becomes 16.99. It is raised to MinPrice if needed and dropped when
                            // not cheaper.
                            decimal productDiscountBargainPrice = OrderBusiness.Convert2CalculateRate(ProductDiscount.Discount) * item.SalePrice;
                            //原始价
                            productDiscountBargainPrice = DecimalUtils.ToRound(productDiscountBargainPrice, 2);
                            // The rounded price is clamped up to MinPrice before the saving check.
                            if (productDiscountBargainPrice < item.MinPrice)
                            {
                                productDiscountBargainPrice = item.MinPrice;
                            }
                            // An equal price gives no saving, so no entry is made; example:
                            // MinPrice equal to SalePrice always ends here.
                            if (productDiscountBargainPrice >= item.SalePrice)
                            {
                                continue;
                            }
                            // Only the current line is touched, so this case leaves effectOrder
                            // unchanged.
                            var attendProductDiscountPromotion = NewPromotion(item, PromotionType.线上促销);
                            attendProductDiscountPromotion.Enabled = true;
                            attendProductDiscountPromotion.PromotionId = promotionId;
                            attendProductDiscountPromotion.PromotionMode = ticket.Mode;
                            attendProductDiscountPromotion.ScopeType = ticket.ScopeType;
                            attendProductDiscountPromotion.PromotionSn = ticket.Sn;
                            attendProductDiscountPromotion.PromotionPlan = ticket.Type;
                            attendProductDiscountPromotion.BargainPrice = productDiscountBargainPrice;
                            attendProductDiscountPromotion.ScheduleId = ticket.ScheduleId;
                            attendProductDiscountPromotion.ScheduleSn = ticket.ScheduleSn;
                            attendProductDiscountPromotion.Reason = "直接折扣";
                            // The entry goes into the local list only, which becomes the line's
                            // AttendPromotions after the loop.
                            attendPromotions.Add(attendProductDiscountPromotion);
                            // isEffect is raised only when an entry was actually built for this
                            // line.
                            isEffect = true;
                            break;
                        // Direct discount by brand: same steps as the product case, keyed by the
                        // item's BrandId.
                        case PromotionPlan.b_d_s_zjzk:
                            if (brands == null || brands.Count == 0)
                            {
                                continue;
                            }
                            // BrandType is not checked here, unlike the mixed category and brand
                            // case further down.
                            var brandDiscount = brands.FirstOrDefault(x => x.BrandId == item.BrandId);
                            if (brandDiscount == null)
                            {
                                continue;
                            }
                            // The stored Discount goes through OrderBusiness.Convert2CalculateRate
                            // and the result multiplies SalePrice; rounding to 2 places follows.
                            decimal brandDiscountBargainPrice = OrderBusiness.Convert2CalculateRate(brandDiscount.Discount) * item.SalePrice;
                            //原始价
                            brandDiscountBargainPrice = DecimalUtils.ToRound(brandDiscountBargainPrice, 2);
                            // Clamped to MinPrice, then dropped below when it would not be cheaper
                            // than SalePrice.
                            if (brandDiscountBargainPrice < item.MinPrice)
                            {
                                brandDiscountBargainPrice = item.MinPrice;
                            }
                            // No saving means no entry, and the flags stay as they were.
                            if (brandDiscountBargainPrice >= item.SalePrice)
                            {
                                continue;
                            }
                            // Built the same way as the product discount entry, differing only in
                            // the price source.
                            var attendBrandDiscountPromotion = NewPromotion(item, PromotionType.线上促销);
                            attendBrandDiscountPromotion.Enabled = true;
                            attendBrandDiscountPromotion.PromotionId = promotionId;
                            attendBrandDiscountPromotion.PromotionMode = ticket.Mode;
                            attendBrandDiscountPromotion.ScopeType = ticket.ScopeType;
                            attendBrandDiscountPromotion.PromotionSn = ticket.Sn;
                            attendBrandDiscountPromotion.PromotionPlan = ticket.Type;
                            attendBrandDiscountPromotion.BargainPrice = brandDiscountBargainPrice;
                            attendBrandDiscountPromotion.ScheduleId = ticket.ScheduleId;
                            attendBrandDiscountPromotion.ScheduleSn = ticket.ScheduleSn;
                            attendBrandDiscountPromotion.Reason = "直接折扣";
                            // Only the current line changes in this case, so effectOrder is not
                            // raised.
                            attendPromotions.Add(attendBrandDiscountPromotion);
                            isEffect = true;
                            break;
                        // Direct discount by category: the rate comes from the first row whose
                        // CategoryId matches the item.
                        case PromotionPlan.c_d_s_zjzk://直接折扣-类别
                            if (categorys == null || categorys.Count <= 0)
                            {
                                continue;
                            }
                            // The item's category must appear among the ticket's category rows.
                            var category = categorys.FirstOrDefault(x => x.CategoryId == item.CategoryId);
                            if (category == null)
                            {
                                continue;
                            }
                            // Same rate conversion and rounding as the other discount cases.
                            decimal categoryBargainPrice = OrderBusiness.Convert2CalculateRate(category.Discount) * item.SalePrice;
                            //原始价
                            categoryBargainPrice = DecimalUtils.ToRound(categoryBargainPrice, 2);
                            // Raised to MinPrice when the discount would go below it.
                            if (categoryBargainPrice < item.MinPrice)
                            {
                                categoryBargainPrice = item.MinPrice;
                            }
                            // A price that is not lower than SalePrice produces no entry.
                            if (categoryBargainPrice >= item.SalePrice)
                            {
                                continue;
                            }
                            // The entry gets the same ticket fields as the other direct discount
                            // cases.
                            var attendCategoryDiscountPromotion = NewPromotion(item, PromotionType.线上促销);
                            attendCategoryDiscountPromotion.Enabled = true;
                            attendCategoryDiscountPromotion.PromotionId = promotionId;
                            attendCategoryDiscountPromotion.PromotionMode = ticket.Mode;
                            attendCategoryDiscountPromotion.ScopeType = ticket.ScopeType;
                            attendCategoryDiscountPromotion.PromotionSn = ticket.Sn;
                            attendCategoryDiscountPromotion.PromotionPlan = ticket.Type;
                            attendCategoryDiscountPromotion.BargainPrice = categoryBargainPrice;
                            attendCategoryDiscountPromotion.ScheduleId = ticket.ScheduleId;
                            attendCategoryDiscountPromotion.ScheduleSn = ticket.ScheduleSn;
                            attendCategoryDiscountPromotion.Reason = "直接折扣";
                            // Added to the local list only; other lines are not touched.
                            attendPromotions.Add(attendCategoryDiscountPromotion);
                            isEffect = true;
                            break;
                        // Whole-store discount: no product, brand or category match is needed, so
                        // every item not blacklisted qualifies.
                        case PromotionPlan.a_d_s_zjzk://直接折扣-全部商品米
                            // Without a mix rule there is no rate to apply.
                            if (mixRules == null || mixRules.Count <= 0)
                            {
                                continue;
                            }
                            // Only the first mix rule's discount is used for the whole-store
                            // discount.
                            decimal globalDiscountBargainPrice = OrderBusiness.Convert2CalculateRate(mixRules[0].Discount) * item.SalePrice;
                            //原始价
                            globalDiscountBargainPrice = DecimalUtils.ToRound(globalDiscountBargainPrice, 2);
                            // MinPrice clamp as in the other discount cases.
                            if (globalDiscountBargainPrice < item.MinPrice)
                            {
                                globalDiscountBargainPrice = item.MinPrice;
                            }
                            // No entry when the discounted price is not below SalePrice.
                            if (globalDiscountBargainPrice >= item.SalePrice)
                            {
                                continue;
                            }
                            // Built and tagged like the other discount entries.
                            var attendGlobalDiscountPromotion = NewPromotion(item, PromotionType.线上促销);
                            attendGlobalDiscountPromotion.Enabled = true;
                            attendGlobalDiscountPromotion.PromotionId = promotionId;
                            attendGlobalDiscountPromotion.PromotionMode = ticket.Mode;
                            attendGlobalDiscountPromotion.ScopeType = ticket.ScopeType;
                            attendGlobalDiscountPromotion.PromotionSn = ticket.Sn;
                            attendGlobalDiscountPromotion.PromotionPlan = ticket.Type;
                            attendGlobalDiscountPromotion.BargainPrice = globalDiscountBargainPrice;
                            attendGlobalDiscountPromotion.ScheduleId = ticket.ScheduleId;
                            attendGlobalDiscountPromotion.ScheduleSn = ticket.ScheduleSn;
                            attendGlobalDiscountPromotion.Reason = "直接折扣";
                            // Added to the local list for the current line only.
                            attendPromotions.Add(attendGlobalDiscountPromotion);
                            isEffect = true;
                            break;
                        // Direct special price on a listed product, optionally limited per order,
                        // per day and over the campaign.
                        case PromotionPlan.p_t_s_zjtj://直接特价-单品
                            //直接特价-直接特价-特价商品
                            if (products == null)
                            {
                                // Only null is rejected here; an empty list passes and the lookup
                                // below then finds nothing.
                                continue;
                            }
                            // The first product row for the item's spec supplies the price and all
                            // three limits.
                            PromotionProduct p = products.FirstOrDefault(x => x.SpecId == item.SpecId);
                            if (p == null)
                            {
                                continue;
                            }
                            // SpecialPrice is clamped to MinPrice later, after the quantity limits
                            // are worked out.
                            decimal bargainPrice2 = p.SpecialPrice;
                            decimal orderNumLimit2 = p.OrderNumLimit;     //设置次订单可享受特价数量
                            decimal dayNumLimit2 = p.DayNumLimit;         //设置每日限购数量
                            decimal allNumLimit2 = p.AllNumLimit;         //设置活动期间限购数量
                            // Quantities already sold to this member today and over the campaign;
                            // they stay 0 unless fetched below.
                            decimal dayTotalQuantity = 0;
                            decimal totalQuantity2 = 0;
                            bool result = true;
                            // Units on other lines of this order already using this promotion.
                            decimal tempTotalOrderNum = 0;
                            // A line not yet in the order cannot be counted against the limits, so
                            // it is skipped until it has been added.
                            if (!order.Items.Exists(x => x.Id == item.Id)) //订单不存在该商品,在新的商品添加过程中触发
                            {
                                // Skipping here leaves the flags and effectiveNum unchanged for
                                // this ticket.
                                continue;
                            }
                            // This counts units on other lines of the order that already carry
                            // this promotion. They use up the same per-order, daily and campaign
                            // allowance.
                            order.Items.ForEach(x =>
                            {
                                // The current line is excluded so its own quantity is not counted
                                // against itself.
                                if (x.Id != item.Id && x.AttendPromotions != null &&
                                    x.AttendPromotions.Exists(y => y.PromotionId == promotionId && x.SpecId == p.SpecId))
                                {
                                    // Sums Quantity of each such line, whatever its price.
                                    tempTotalOrderNum += x.Quantity;
                                }
                            });
                            // Sold quantities are fetched only for a member when a daily or
                            // campaign limit is set. If the device is offline or the query returns
                            // null, the promotion is skipped rather than risk exceeding a limit.
                            // For non-members the used counts stay 0.
                            if (p.DayNumLimit > 0 || p.AllNumLimit > 0)
                            {
                                // A non-member gets no sold-quantity lookup, so the daily and
                                // campaign allowances are the full configured limits.
                                if (order.Member != null)
                                {
                                    // When offline the promotion is skipped rather than applied
                                    // without knowing what was sold.
                                    if (!BusinessConsts.Online)
                                    {
                                        continue;
                                    }
                                    // Results are reused from the 3-second cache for the same
                                    // member, promotion and spec, which limits repeated calls
                                    // while a line is being edited.
                                    QueryPromotionSaleQuantityResponse quantity = await QueryPromotionSaleQuantity(order.Member.Id, p.PromotionId, item.SpecId);
                                    // A null result means the query failed or returned nothing,
                                    // and the ticket is skipped.
                                    if (quantity == null)
                                    {
                                        continue;
                                    }
                                    // DayQuantity and TotalQuantity are subtracted from the daily
                                    // and campaign limits below.
                                    dayTotalQuantity = quantity.DayQuantity;
                                    totalQuantity2 = quantity.TotalQuantity;
                                }
                            }
                            // With all three limits at 0 the whole line gets the special price and
                            // effectiveNum is not touched.
                            if (dayNumLimit2 > 0 || orderNumLimit2 > 0 || allNumLimit2 > 0)
                            {
                                // The allowance is the smallest of three limits, and a limit of 0
                                // means no limit. Example: order limit 5; daily limit 10 with 7
                                // already used gives 3; campaign limit 20 with 4 used gives 16.
                                // The allowance is 3. If other lines already use 1, 2 remain, so a
                                // line of 4 is cut to 2.
                                decimal tempEffectiveNum = Math.Min(orderNumLimit2 > 0 ? orderNumLimit2 : decimal.MaxValue, dayNumLimit2 > 0 ? dayNumLimit2 - dayTotalQuantity : decimal.MaxValue);
                                // The allowance can go negative when more has been sold than the
                                // limit, which the 0 branch below handles.
                                tempEffectiveNum = Math.Min(allNumLimit2 > 0 ? allNumLimit2 - totalQuantity2 : decimal.MaxValue, tempEffectiveNum);

                                // Example: allowance 3 with other lines using 1 leaves 2, so a
                                // line of 2 units is priced in full.
                                if ((tempEffectiveNum - tempTotalOrderNum) >= item.Quantity)
                                {
                                    // The full line quantity is reported as covered by the special
                                    // price.
                                    effectiveNum = item.Quantity;
                                }
                                else
                                {
                                    // When no allowance is left, the line gets no special price
                                    // and the reported effective quantity is 0.
                                    if (tempEffectiveNum <= tempTotalOrderNum)
                                    {
                                        // Reported as 0 units so the caller knows none of this
                                        // line is covered.
                                        effectiveNum = 0;
                                        // Leaves the ticket without an entry; earlier entries on
                                        // other lines are not changed.
                                        continue;
                                    }
                                    else
                                    {
                                        // The remaining allowance becomes both the reported
                                        // quantity and the line's new quantity.
                                        effectiveNum = tempEffectiveNum - tempTotalOrderNum;
                                        // This shrinks the current line to the quantity still
                                        // allowed at the special price. The caller gets that
                                        // quantity back as the third tuple value.
                                        item.Quantity = effectiveNum;
                                    }
                                }
                            }

                            // The price clamp comes after the limit step, so the line's quantity
                            // may already be reduced when the check below skips the entry.
                            if (bargainPrice2 < item.MinPrice)
                            {
                                bargainPrice2 = item.MinPrice;
                            }
                            // No entry when the special price is not below SalePrice.
                            if (bargainPrice2 >= item.SalePrice)
                            {
                                continue;
                            }
                            var attendPointProductDiscountPromotion = NewPromotion(item, PromotionType.线上促销);
                            // Enabled takes result, which holds true at this point.
                            attendPointProductDiscountPromotion.Enabled = result;
                            attendPointProductDiscountPromotion.PromotionId = promotionId;
                            attendPointProductDiscountPromotion.PromotionMode = ticket.Mode;
                            attendPointProductDiscountPromotion.ScopeType = ticket.ScopeType;
                            attendPointProductDiscountPromotion.PromotionSn = ticket.Sn;
                            attendPointProductDiscountPromotion.PromotionPlan = ticket.Type;
                            attendPointProductDiscountPromotion.BargainPrice = bargainPrice2;
                            attendPointProductDiscountPromotion.ScheduleId = ticket.ScheduleId;
                            attendPointProductDiscountPromotion.ScheduleSn = ticket.ScheduleSn;
                            attendPointProductDiscountPromotion.Reason = "直接特价";
                            // The entry goes into the local list; lines that used this promotion
                            // earlier are left as they are.
                            attendPromotions.Add(attendPointProductDiscountPromotion);
                            isEffect = true;
                            break;
                        // Mixed category and brand discount: the item must match both a listed
                        // category and a listed brand row.
                        case PromotionPlan.cab_d_m_zjzk:
                            if (categorys == null || categorys.Count == 0)
                            {
                                continue;
                            }
                            // The category row only gates eligibility; the rate comes from the
                            // brand row.
                            var categoryBrandCategory = categorys.FirstOrDefault(x => x.CategoryId == item.CategoryId); //适用类别
                            // A missing category match or an empty brand list ends this ticket for
                            // the item.
                            if (categoryBrandCategory == null || brands == null || brands.Count == 0)
                            {
                                continue;
                            }
                            // Only brand rows with BrandType 2 take part in the mixed category and
                            // brand discount, and the item's category must also be listed.
                            var categoryBrand = brands.FindAll(x => x.BrandType == 2).FirstOrDefault(x => x.BrandId == item.BrandId);
                            // No brand row of type 2 matches the item's brand, so the ticket adds
                            // nothing.
                            if (categoryBrand == null)
                            {
                                continue;
                            }
                            // Rate conversion and rounding as in the other discount cases, using
                            // the brand row's Discount.
                            decimal cateBarandPrice = OrderBusiness.Convert2CalculateRate(categoryBrand.Discount) * item.SalePrice;
                            //原始价
                            cateBarandPrice = DecimalUtils.ToRound(cateBarandPrice, 2);
                            // Clamped up to MinPrice before the saving check.
                            if (cateBarandPrice < item.MinPrice)
                            {
                                cateBarandPrice = item.MinPrice;
                            }
                            // An equal or higher price produces no entry.
                            if (cateBarandPrice >= item.SalePrice)
                            {
                                continue;
                            }
                            // Built like the other discount entries, with its own Reason text.
                            var attendCategoryBrandDiscountPromotion = NewPromotion(item, PromotionType.线上促销);
                            attendCategoryBrandDiscountPromotion.Enabled = true;
                            attendCategoryBrandDiscountPromotion.PromotionId = promotionId;
                            attendCategoryBrandDiscountPromotion.PromotionMode = ticket.Mode;
                            attendCategoryBrandDiscountPromotion.ScopeType = ticket.ScopeType;
                            attendCategoryBrandDiscountPromotion.PromotionSn = ticket.Sn;
                            attendCategoryBrandDiscountPromotion.PromotionPlan = ticket.Type;
                            attendCategoryBrandDiscountPromotion.BargainPrice = cateBarandPrice;
                            attendCategoryBrandDiscountPromotion.ScheduleId = ticket.ScheduleId;
                            attendCategoryBrandDiscountPromotion.ScheduleSn = ticket.ScheduleSn;
                            attendCategoryBrandDiscountPromotion.Reason = "直接折(混合)";
                            // Only the current line is affected, so effectOrder stays unchanged.
                            attendPromotions.Add(attendCategoryBrandDiscountPromotion);
                            isEffect = true;
                            break;
                        // Pair price by product: every listed spec is handled, not only the item's
                        // own.
                        case PromotionPlan.p_t_s_doubleprice:
                            // Without product rows there is no spec to pair.
                            if (products == null || products.Count == 0)
                            {
                                continue;
                            }
                            // Because every product row is visited, one call can reprice lines of
                            // specs other than the current item's.
                            foreach (var pro in products)
                            {
                                // Pair-price rule: half the total units of a spec, rounded down,
                                // get the special price. The cheapest lines are chosen first.
                                // Example: 5 units gives 2 discounted units.
                                var even = new List<OrderItem>(); //平分的商品
                                // All lines of this spec in the order form the pairing group.
                                var temp = order.Items.FindAll(x => x.SpecId == pro.SpecId);
                                // Specs not in the order are skipped.
                                if (temp == null || temp.Count <= 0)
                                {
                                    continue;
                                }
                                // Sorted ascending by SalePrice so the cheapest lines get the
                                // special price first.
                                temp = temp.OrderBy(x => x.SalePrice).ToList();
                                // Quantities of every line in the group are summed before halving.
                                decimal totalQuantity3 = temp.Sum(x => x.Quantity);
                                // The special price for this spec's pairs comes from the product
                                // row.
                                decimal price = pro.SpecialPrice; //偶数特价
                                // Fewer than two units give no pair and fall to the else branch
                                // that clears old pair entries.
                                if (Math.Floor(totalQuantity3 / 2m) > 0)
                                {
                                    // Example: 5 units give a discounted count of 2, and 4 units
                                    // also give 2.
                                    var batchNum = Math.Floor(totalQuantity3 / 2m);
                                    // The cheapest line is tested first against the discounted
                                    // count.
                                    OrderItem tt = temp.First();
                                    // A line holding exactly the discounted count is used whole. A
                                    // larger first line is split: it keeps the remainder, and a
                                    // new line with the discounted count is created and priced.
                                    if (tt.Quantity == batchNum)
                                    {
                                        // This line alone covers the discounted count, so no split
                                        // is needed.
                                        even.Add(tt);
                                    }
                                    else
                                    {
                                        // Example: a single line of 5 units keeps 3 at the normal
                                        // price and a new line of 2 is created for the special
                                        // price.
                                        if (tt.Quantity > batchNum)
                                        {
                                            // The original line keeps the remainder.
                                            tt.Quantity = tt.Quantity - batchNum;
                                            // ProductExt supplies the product data for building
                                            // the split-off line.
                                            var newP = tt.ProductExt;
                                            // The new line is created with join type
                                            // OrderTyingLink and then given the discounted count.
                                            var newItem = OrderBusiness.Instance.NewOrderItem(order, newP, OrderItemJoinType.OrderTyingLink);
                                            newItem.Quantity = batchNum;
                                            // GenerateOrderItem returns a tuple whose first item
                                            // reports success and whose third holds the lines
                                            // produced.
                                            var resultInfo = OrderBusiness.Instance.GenerateOrderItem(order, newP, newItem, false);
                                            // Only on success are the produced lines added and
                                            // recalculated.
                                            if (resultInfo.Item1)
                                            {
                                                foreach (var od in resultInfo.Item3)
                                                {
                                                    // Each produced line is calculated on its own before
                                                    // joining the order.
                                                    OrderBusiness.Calculate(od, false);
                                                    // The order grows by these lines, so later tickets
                                                    // and callers see them.
                                                    order.Items.Add(od);
                                                    even.Add(od);
                                                }
                                                // The order is recalculated once after all produced
                                                // lines are in.
                                                OrderBusiness.Calculate(order);
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the cheapest lines are taken whole until
                                            // the count is used up. The line that would overshoot
                                            // is split in the same way.
                                            for (int i = 0; i < temp.Count; i++)
                                            {
                                                // Example: sorted lines of 1 and 4 units with a
                                                // count of 2 take the first line whole, then split 1
                                                // unit off the second.
                                                decimal curr = temp[i].Quantity;
                                                if (curr < batchNum)
                                                {
                                                    // What is still needed shrinks by the line taken
                                                    // whole.
                                                    batchNum -= curr;
                                                    // The whole line joins the priced set.
                                                    even.Add(temp[i]);
                                                }
                                                else if (curr == batchNum)
                                                {
                                                    // This line exactly finishes the count, so no split
                                                    // is needed.
                                                    even.Add(temp[i]);
                                                    break;
                                                }
                                                else
                                                {
                                                    // The overshooting line keeps what exceeds the
                                                    // remaining count.
                                                    temp[i].Quantity = temp[i].Quantity - batchNum;
                                                    var newP = temp[i].ProductExt;
                                                    var newItem = OrderBusiness.Instance.NewOrderItem(order, newP, OrderItemJoinType.OrderTyingLink);
                                                    newItem.Quantity = batchNum;
                                                    var resultInfo = OrderBusiness.Instance.GenerateOrderItem(order, newP, newItem, false);
                                                    // If the split line cannot be created, the loop
                                                    // stops and only the lines gathered so far get the
                                                    // price.
                                                    if (resultInfo.Item1 == false)
                                                    {
                                                        // Stops without adding the split line.
                                                        break;
                                                    }
                                                    foreach (var od in resultInfo.Item3)
                                                    {
                                                        OrderBusiness.Calculate(od, false);
                                                        order.Items.Add(od);
                                                        even.Add(od);
                                                    }
                                                    // The order is recalculated after the split lines
                                                    // are added.
                                                    OrderBusiness.Calculate(order);
                                                    // The split line completes the count, so the loop
                                                    // ends.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Nothing to price if no line could be gathered.
                                    if (even != null && even.Count > 0)
                                    {
                                        // All promotion entries on every line of the group are
                                        // cleared, not only this plan's, before the chosen lines
                                        // are tagged again. This keeps pairs from an earlier pass
                                        // from counting twice.
                                        foreach (var oi in temp) //用于之前的偶数特价规则失效
                                        {
                                            if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                            {
                                                oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                            }
                                            if (oi.Promotions != null && oi.Promotions.Count > 0)
                                            {
                                                oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                            }
                                        }
                                        // Each gathered line, including split-off lines, gets the
                                        // pair price.
                                        foreach (var tempItem in even)
                                        {
                                            // Split-off lines may start without a list, so one is
                                            // created.
                                            if (tempItem.AttendPromotions == null)
                                            {
                                                tempItem.AttendPromotions = new List<PromotionItem>();
                                            }
                                            // Split-off lines are not in temp, so this is where
                                            // any entry of this plan on them is cleared.
                                            tempItem.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销
                                                                       && x.PromotionPlan == ticket.Type);
                                            //进行价格设置
                                            decimal tempPrice = price;
                                            // Clamped to the line's MinPrice before comparison.
                                            if (tempPrice < tempItem.MinPrice)
                                            {
                                                tempPrice = tempItem.MinPrice;
                                            }
                                            // Lines where the pair price gives no saving get no
                                            // entry.
                                            if (tempPrice < tempItem.SalePrice)
                                            {

                                                // Built with the same ticket fields as the other
                                                // entries.
                                                var attendPromotion = NewPromotion(tempItem, PromotionType.线上促销);
                                                attendPromotion.Enabled = true;
                                                attendPromotion.PromotionId = promotionId;
                                                attendPromotion.PromotionMode = ticket.Mode;
                                                attendPromotion.ScopeType = ticket.ScopeType;
                                                attendPromotion.PromotionSn = ticket.Sn;
                                                attendPromotion.PromotionPlan = ticket.Type;
                                                attendPromotion.BargainPrice = tempPrice;
                                                attendPromotion.ScheduleId = ticket.ScheduleId;
                                                attendPromotion.ScheduleSn = ticket.ScheduleSn;
                                                attendPromotion.Reason = "偶数特价";
                                                // The current line's entry goes into the local list,
                                                // which replaces its AttendPromotions at the end.
                                                // Other lines are updated in place.
                                                if (tempItem.Id == item.Id)
                                                {
                                                    // The current line's entry reaches it through the
                                                    // local list after the loop.
                                                    attendPromotions.Add(attendPromotion);
                                                }
                                                else
                                                {
                                                    // Other lines in the group hold their entry
                                                    // directly.
                                                    tempItem.AttendPromotions.Add(attendPromotion);
                                                }
                                            }
                                        }
                                        // The order is recalculated after the group is retagged.
                                        OrderBusiness.Calculate(order);
                                    }
                                }
                                else
                                {
                                    // With fewer than two units there is no pair, so earlier pair
                                    // prices on these lines are removed.
                                    foreach (var oi in temp) //如果没有偶数了，那就之前的偶数特价规则失效
                                    {
                                        if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                        {
                                            oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                        }
                                        if (oi.Promotions != null && oi.Promotions.Count > 0)
                                        {
                                            oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                        }
                                    }
                                }
                            }
                            // Both flags are raised once the product rows exist, even if no line
                            // was priced.
                            isEffect = true;
                            effectOrder = true;
                            break;
                        // Pair price by category: the same pairing steps as the product case,
                        // grouped by CategoryId and priced from the category row.
                        case PromotionPlan.c_t_s_doubleprice:
                            // Without category rows there is nothing to group by.
                            if (categorys == null || categorys.Count == 0)
                            {
                                continue;
                            }

                            // Each category row forms its own group, so lines of several
                            // categories can change in one call.
                            foreach (var cate in categorys)
                            {
                                var even = new List<OrderItem>(); //平分的商品
                                // When the promotion lists products, only those specs count toward
                                // the category pairs. Otherwise every item in the category counts.
                                var temp = order.Items.FindAll(x => (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true) && x.CategoryId == cate.CategoryId);
                                // Categories with no qualifying lines in the order are skipped.
                                if (temp == null || temp.Count <= 0)
                                {
                                    continue;
                                }
                                // Cheapest first, so the lowest-priced lines in the category get
                                // the pair price.
                                temp = temp.OrderBy(x => x.SalePrice).ToList();
                                // Units of every qualifying line in the category are summed.
                                decimal totalQuantity4 = temp.Sum(x => x.Quantity);
                                // The pair price comes from the category row's Price.
                                decimal price = cate.Price; //偶数特价
                                // Below two units the else branch clears earlier pair entries on
                                // these lines.
                                if (Math.Floor(totalQuantity4 / 2m) > 0)
                                {
                                    // Half the category total, rounded down, gets the pair price.
                                    var batchNum = Math.Floor(totalQuantity4 / 2m);
                                    OrderItem tt = temp.First();
                                    // A cheapest line that holds exactly the count is used whole.
                                    if (tt.Quantity == batchNum)
                                    {
                                        even.Add(tt);
                                    }
                                    else
                                    {
                                        if (tt.Quantity > batchNum)
                                        {
                                            // The larger cheapest line keeps the remainder and a
                                            // new line takes the discounted count.
                                            tt.Quantity = tt.Quantity - batchNum;
                                            var newP = tt.ProductExt;
                                            var newItem = OrderBusiness.Instance.NewOrderItem(order, newP, OrderItemJoinType.OrderTyingLink);
                                            newItem.Quantity = batchNum;
                                            // Success of GenerateOrderItem decides whether the new
                                            // lines are added.
                                            var resultInfo = OrderBusiness.Instance.GenerateOrderItem(order, newP, newItem, false);
                                            if (resultInfo.Item1)
                                            {
                                                foreach (var od in resultInfo.Item3)
                                                {
                                                    OrderBusiness.Calculate(od, false);
                                                    order.Items.Add(od);
                                                    even.Add(od);
                                                }
                                                OrderBusiness.Calculate(order);
                                            }
                                        }
                                        else
                                        {
                                            // Lines are taken whole until the count is met,
                                            // splitting the one that would overshoot.
                                            for (int i = 0; i < temp.Count; i++)
                                            {
                                                decimal curr = temp[i].Quantity;
                                                if (curr < batchNum)
                                                {
                                                    batchNum -= curr;
                                                    even.Add(temp[i]);
                                                }
                                                else if (curr == batchNum)
                                                {
                                                    even.Add(temp[i]);
                                                    break;
                                                }
                                                else
                                                {
                                                    temp[i].Quantity = temp[i].Quantity - batchNum;
                                                    var newP = temp[i].ProductExt;
                                                    var newItem = OrderBusiness.Instance.NewOrderItem(order, newP, OrderItemJoinType.OrderTyingLink);
                                                    newItem.Quantity = batchNum;
                                                    var resultInfo = OrderBusiness.Instance.GenerateOrderItem(order, newP, newItem, false);
                                                    // Stops gathering if the split-off line cannot be
                                                    // created.
                                                    if (resultInfo.Item1 == false)
                                                    {
                                                        break;
                                                    }
                                                    foreach (var od in resultInfo.Item3)
                                                    {
                                                        OrderBusiness.Calculate(od, false);
                                                        order.Items.Add(od);
                                                        even.Add(od);
                                                    }
                                                    OrderBusiness.Calculate(order);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (even != null && even.Count > 0)
                                    {
                                        // All online entries on the group are cleared before
                                        // retagging, as in the product pair case.
                                        foreach (var oi in temp) //用于之前的偶数特价规则失效
                                        {
                                            if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                            {
                                                oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                            }
                                            if (oi.Promotions != null && oi.Promotions.Count > 0)
                                            {
                                                oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                            }
                                        }
                                        foreach (var tempItem in even)
                                        {
                                            if (tempItem.AttendPromotions == null)
                                            {
                                                tempItem.AttendPromotions = new List<PromotionItem>();
                                            }
                                            // Clears this plan from split-off lines, which are not
                                            // part of temp.
                                            tempItem.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销
                                                                       && x.PromotionPlan == ticket.Type);
                                            //进行价格设置
                                            decimal tempPrice = price;
                                            if (tempPrice < tempItem.MinPrice)
                                            {
                                                tempPrice = tempItem.MinPrice;
                                            }
                                            // Only lines that save money get an entry.
                                            if (tempPrice < tempItem.SalePrice)
                                            {
                                                var attendPromotion = NewPromotion(tempItem, PromotionType.线上促销);
                                                attendPromotion.Enabled = true;
                                                attendPromotion.PromotionId = promotionId;
                                                attendPromotion.PromotionMode = ticket.Mode;
                                                attendPromotion.ScopeType = ticket.ScopeType;
                                                attendPromotion.PromotionSn = ticket.Sn;
                                                attendPromotion.PromotionPlan = ticket.Type;
                                                attendPromotion.BargainPrice = tempPrice;
                                                attendPromotion.ScheduleId = ticket.ScheduleId;
                                                attendPromotion.ScheduleSn = ticket.ScheduleSn;
                                                attendPromotion.Reason = "偶数特价";
                                                // The current line's entry goes through the local
                                                // list; others are updated in place.
                                                if (tempItem.Id == item.Id)
                                                {
                                                    attendPromotions.Add(attendPromotion);
                                                }
                                                else
                                                {
                                                    tempItem.AttendPromotions.Add(attendPromotion);
                                                }
                                            }
                                        }
                                        // The order is recalculated after the category group is
                                        // retagged.
                                        OrderBusiness.Calculate(order);
                                    }
                                }
                                else
                                {
                                    // Earlier pair entries are dropped when the category no longer
                                    // has two units.
                                    foreach (var oi in temp) //如果没有偶数了，那就之前的偶数特价规则失效
                                    {
                                        if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                        {
                                            oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                        }
                                        if (oi.Promotions != null && oi.Promotions.Count > 0)
                                        {
                                            oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                        }
                                    }
                                }
                            }
                            // Raised whenever category rows exist, even if no line was priced.
                            isEffect = true;
                            effectOrder = true;
                            break;
                        // Pair price by brand: the same pairing steps, grouped by BrandId and
                        // priced from the brand row.
                        case PromotionPlan.b_t_s_doubleprice:
                            // For the brand pair rule, the effect flags are set only when brands
                            // are configured.
                            if (brands != null && brands.Count > 0)
                            {
                                // Each brand row is its own group, and BrandType is not checked
                                // here.
                                foreach (var brand in brands)
                                {
                                    var even = new List<OrderItem>(); //平分的商品
                                    // The same product filter applies to brand pairs.
                                    var temp = order.Items.FindAll(x => (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true) && x.BrandId == brand.BrandId);
                                    if (temp == null || temp.Count <= 0)
                                    {
                                        continue;
                                    }
                                    temp = temp.OrderBy(x => x.SalePrice).ToList();
                                    decimal totalQuantity5 = temp.Sum(x => x.Quantity);
                                    // The pair price comes from the brand row's Price.
                                    decimal price = brand.Price; //偶数特价
                                    if (Math.Floor(totalQuantity5 / 2m) > 0)
                                    {
                                        // Half the brand total, rounded down, gets the pair price.
                                        var batchNum = Math.Floor(totalQuantity5 / 2m);
                                        OrderItem tt = temp.First();
                                        if (tt.Quantity == batchNum)
                                        {
                                            even.Add(tt);
                                        }
                                        else
                                        {
                                            if (tt.Quantity > batchNum)
                                            {
                                                // The cheapest line keeps the remainder when it
                                                // exceeds the count.
                                                tt.Quantity = tt.Quantity - batchNum;
                                                var newP = tt.ProductExt;
                                                var newItem = OrderBusiness.Instance.NewOrderItem(order, newP, OrderItemJoinType.OrderTyingLink);
                                                newItem.Quantity = batchNum;
                                                var resultInfo = OrderBusiness.Instance.GenerateOrderItem(order, newP, newItem, false);
                                                if (resultInfo.Item1)
                                                {
                                                    foreach (var od in resultInfo.Item3)
                                                    {
                                                        OrderBusiness.Calculate(od, false);
                                                        order.Items.Add(od);
                                                        even.Add(od);
                                                    }
                                                    OrderBusiness.Calculate(order);
                                                }
                                            }
                                            else
                                            {
                                                // Takes lines whole until the count is met,
                                                // splitting the one that overshoots.
                                                for (int i = 0; i < temp.Count; i++)
                                                {
                                                    decimal curr = temp[i].Quantity;
                                                    if (curr < batchNum)
                                                    {
                                                        batchNum -= curr;
                                                        even.Add(temp[i]);
                                                    }
                                                    else if (curr == batchNum)
                                                    {
                                                        even.Add(temp[i]);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        temp[i].Quantity = temp[i].Quantity - batchNum;
                                                        var newP = temp[i].ProductExt;
                                                        var newItem = OrderBusiness.Instance.NewOrderItem(order, newP, OrderItemJoinType.OrderTyingLink);
                                                        newItem.Quantity = batchNum;
                                                        var resultInfo = OrderBusiness.Instance.GenerateOrderItem(order, newP, newItem, false);
                                                        if (resultInfo.Item1 == false)
                                                        {
                                                            break;
                                                        }
                                                        foreach (var od in resultInfo.Item3)
                                                        {
                                                            OrderBusiness.Calculate(od, false);
                                                            order.Items.Add(od);
                                                            even.Add(od);
                                                        }
                                                        OrderBusiness.Calculate(order);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        if (even != null && even.Count > 0)
                                        {
                                            // All online entries on the group are cleared before
                                            // retagging.
                                            foreach (var oi in temp) //用于之前的偶数特价规则失效
                                            {
                                                if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                                {
                                                    oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                                }
                                                if (oi.Promotions != null && oi.Promotions.Count > 0)
                                                {
                                                    oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                                }
                                            }

                                            foreach (var tempItem in even)
                                            {
                                                if (tempItem.AttendPromotions == null)
                                                {
                                                    tempItem.AttendPromotions = new List<PromotionItem>();
                                                }
                                                // Clears this plan from split-off lines outside
                                                // temp.
                                                tempItem.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销
                                                                           && x.PromotionPlan == ticket.Type);
                                                //进行价格设置
                                                decimal tempPrice = price;
                                                if (tempPrice < tempItem.MinPrice)
                                                {
                                                    tempPrice = tempItem.MinPrice;
                                                }
                                                if (tempPrice < tempItem.SalePrice)
                                                {

                                                    var attendPromotion = NewPromotion(tempItem, PromotionType.线上促销);
                                                    attendPromotion.Enabled = true;
                                                    attendPromotion.PromotionId = promotionId;
                                                    attendPromotion.PromotionMode = ticket.Mode;
                                                    attendPromotion.ScopeType = ticket.ScopeType;
                                                    attendPromotion.PromotionSn = ticket.Sn;
                                                    attendPromotion.PromotionPlan = ticket.Type;
                                                    attendPromotion.BargainPrice = tempPrice;
                                                    attendPromotion.ScheduleId = ticket.ScheduleId;
                                                    attendPromotion.ScheduleSn = ticket.ScheduleSn;
                                                    attendPromotion.Reason = "偶数特价";
                                                    // The current line's entry goes through the local
                                                    // list; others are updated in place.
                                                    if (tempItem.Id == item.Id)
                                                    {
                                                        attendPromotions.Add(attendPromotion);
                                                    }
                                                    else
                                                    {
                                                        tempItem.AttendPromotions.Add(attendPromotion);
                                                    }
                                                }
                                            }
                                            // The order is recalculated after the brand group is
                                            // retagged.
                                            OrderBusiness.Calculate(order);
                                        }
                                    }
                                    else
                                    {
                                        // Earlier pair entries are dropped when the brand no
                                        // longer has two units.
                                        foreach (var oi in temp) //如果没有偶数了，那就之前的偶数特价规则失效
                                        {
                                            if (oi.AttendPromotions != null && oi.AttendPromotions.Count > 0)
                                            {
                                                oi.AttendPromotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                            }
                                            if (oi.Promotions != null && oi.Promotions.Count > 0)
                                            {
                                                oi.Promotions.RemoveAll(x => x.PromotionType == PromotionType.线上促销);
                                            }
                                        }
                                    }
                                }
                                // Raised inside the brand check, so a ticket without brand rows
                                // leaves both flags unchanged.
                                isEffect = true;
                                effectOrder = true;
                            }
                            // With no brand rows this case adds nothing.
                            break;
                    }
                }
                // Logged only when the loop completes without an exception.
                LogUtil.Info($"Calculate 耗时2：{sw.ElapsedMilliseconds}");

                // The current line's entries are replaced as a whole. If an exception is thrown
                // first, the previous list stays.
                item.AttendPromotions = attendPromotions;
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. The flags gathered up to that point are
                // still returned.
                LogUtil.Error(ex, "单品促销引擎异常");
            }
            // Logged on both paths, so it also records the time of a failed run.
            LogUtil.Info($"Calculate 耗时3：{sw.ElapsedMilliseconds}");
            // The tuple holds: whether any promotion applied, whether order-level limits may have
            // changed, and the quantity kept at a limited special price.
            return new Tuple<bool, bool, decimal>(isEffect, effectOrder, effectiveNum);
        }
    }
}
