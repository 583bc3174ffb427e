/*
 * Applies an order's promotions and writes the result back onto the order. Promotions are taken in
 * ascending PriorityNo order. TicketDetailMatched checks each ticket's product, category, brand or
 * mixture conditions against the order items and hands the qualifying items and reached tiers to
 * PromotionApi.FillPromotionOrder, with 0 for amount rules and 1 for quantity rules. The attended
 * promotions are then trimmed to their highest reached tier, unless some ticket type uses
 * MixRuleMode 1. MixRuleAndPeriodRules turns them into PromotionOrder records and calls
 * DiscountApi and UpdateLefts along the way. AggregatePromotion regroups the items and spreads the
 * promotion totals, and ComputePromotions finally restores Tax and names, recalculates, stamps
 * times and maps sub-tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RENRIRA.Android.Common.Extension;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.DataAccess;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class PromotionEngine
    {
        /// <summary>
        /// The order object passed in is changed in place, because AggregatePromotion returns the
        /// same instance it receives. productLoadModel supplies the whitelist and the spec info
        /// used for tax, and promotionloadModel supplies the promotions and ticket types.
        /// </summary>
        public void ComputePromotions(ProdLoadModel productLoadModel, PromotionLoadModel promotionloadModel, OrderObject
            order)
        {
            // Gathers one entry per matched ticket through UpdateAttendPromotionOrder. Later steps
            // trim, filter and aggregate this list.
            var attendPromotions = new List<PromotionOrder>();

            //-----1按优先级排序 从小到大
            var promotionList = promotionloadModel.PromotionList.OrderBy(r => r.PromotionEntity.PriorityNo).ToList();

            //扫描整张单据是否符合该活动参与条件
            foreach (var ticket in promotionList.Select(o => o.Ticket))
            {
                // The whitelist for this ticket is the entries with IsBlackList == 0 and a
                // matching TicketId. In the product rule an empty list means no whitelist
                // restriction. In the category rule an empty list means only category paths
                // decide.
                var whiteSpecIds = productLoadModel.WhiteSpecIdList
                    .Where(o => o.TicketId == ticket.Id && o.IsBlackList == 0).Select(x => x.SpecId).ToList();
                // The promotion id comes from the ticket itself. Tickets are visited in promotion
                // priority order, and tickets with equal PriorityNo keep their input order because
                // OrderBy is stable.
                var promotionId = ticket.PromotionId;

                //step.1  根据每个订单 匹配活动
                //---过滤不符合条件的商品
                if (TicketDetailMatched(order, ticket, promotionId, whiteSpecIds))
                {
                    //step.2  更新活动订单
                    PromotionApi.Instance.UpdateAttendPromotionOrder(attendPromotions, ticket, promotionId);
                }
            }

            //-----3叠加规则处理
            //1.是否有叠加规则 没有叠加规则按“阶梯优先级最高规则”计算
            if (promotionloadModel.TicketTypeList.All(r => r.MixRuleModel.MixRuleMode != 1))
            {
                //按照商品满足阶梯最高层级 计算优惠
                foreach (var attendPromotion in attendPromotions)
                {
                    //1-1 过滤临界值
                    switch (attendPromotion.PromotionEntity.RuleType)
                    {
                        // RuleType 0 is an amount rule: only tiers and gifts whose
                        // LowerAmountLimit is at or below the promotion's TotalAmount are kept.
                        // For example, tiers at 100, 200 and 300 with TotalAmount 250 leave the
                        // 100 and 200 tiers.
                        case 0:
                            // PeriodRules and GiftProducts are filtered independently here. Both
                            // are narrowed again to a single threshold in the next switch.
                            attendPromotion.PeriodRules =
                                attendPromotion.PeriodRules.Where(
                                    r => r.LowerAmountLimit <= attendPromotion.TotalAmount).ToList();
                            attendPromotion.GiftProducts =
                                attendPromotion.GiftProducts.Where(
                                    r => r.LowerAmountLimit <= attendPromotion.TotalAmount).ToList();
                            break;
                        // RuleType 1 does the same with quantities. Any other RuleType passes
                        // through both switches unchanged.
                        case 1:
                            attendPromotion.PeriodRules =
                                attendPromotion.PeriodRules.Where(
                                    r => r.LowerQuantityLimit <= attendPromotion.TotalQuantity).ToList();
                            attendPromotion.GiftProducts =
                                attendPromotion.GiftProducts.Where(
                                    r => r.LowerQuantityLimit <= attendPromotion.TotalQuantity).ToList();
                            break;
                    }

                    //1-2 临界值blur 修正
                    switch (attendPromotion.PromotionEntity.RuleType)
                    {
                        // Keeps only the highest reached amount threshold. Continuing the example,
                        // the 100 and 200 tiers reduce to the 200 tier.
                        case 0:
                        {
                            // The maximum is taken from PeriodRules alone. Gift tiers are then
                            // kept only if their threshold equals that same value, so a gift set
                            // at 100 is dropped once the 200 tier is reached.
                            var maxAmountLimit = attendPromotion.PeriodRules.Max(x => x.LowerAmountLimit);
                            attendPromotion.PeriodRules = attendPromotion.PeriodRules.Where(x => x.LowerAmountLimit == maxAmountLimit)
                                .ToList();

                            // Gifts use the tier threshold found in PeriodRules, not their own
                            // maximum.
                            attendPromotion.GiftProducts = attendPromotion.GiftProducts.Where(x => x.LowerAmountLimit == maxAmountLimit)
                                .ToList();
                        }
                            break;
                        case 1:
                        {
                            // The quantity version of the same trimming: the largest reached
                            // LowerQuantityLimit among PeriodRules decides which tiers and gifts
                            // stay.
                            var maxQuantity = attendPromotion.PeriodRules.Max(x => x.LowerQuantityLimit);
                            attendPromotion.PeriodRules =
                                attendPromotion.PeriodRules.Where(x => x.LowerQuantityLimit == maxQuantity).ToList();

                            attendPromotion.GiftProducts = attendPromotion.GiftProducts.Where(x => x.LowerQuantityLimit == maxQuantity)
                                .ToList();
                        }
                            break;
                    }
                }
            }

            //1-3 叠加规则处理
            var promotionOrders = MixRuleAndPeriodRules(attendPromotions
                .Where(o => o.PeriodRules.Count > 0 || o.GiftProducts.Count > 0).ToList(), promotionloadModel);

            // Only promotions that kept at least one tier or gift were passed to
            // MixRuleAndPeriodRules. order_ is the same object as order, with its item list
            // rebuilt by AggregatePromotion.
            OrderObject order_ = AggregatePromotion(order, promotionOrders);

            // With no items left after aggregation, no tax or name lookup is done and the items
            // are left as they are.
            if (order_.OrderItemList.Count > 0)
            {
                var list = new List<OrderItem>();
                // Tax and ProductName are restored here because AggregatePromotion does not copy
                // Tax onto the regrouped items.
                if (productLoadModel.SpecInfos.Any())
                {
                    // SpecInfos can repeat a SpecId. Only the first entry of each group supplies
                    // Tax and SkuName, and any later entries are ignored.
                    list = productLoadModel.SpecInfos.GroupBy(l => l.SpecId)
                        .Select(l => new OrderItem() { SpecId = l.First().SpecId, Tax = l.First().Tax, ProductName = l.First().SkuName }).ToList();
                    if (list.Any())
                    {
                        foreach (var orderItem in order_.OrderItemList)
                        {
                            // Items whose SpecId has no spec info get Tax 0 and an empty name,
                            // replacing whatever they held before.
                            var matchItem = list.Where(p => p.SpecId == orderItem.SpecId).FirstOrDefault();
                            orderItem.Tax = matchItem?.Tax ?? 0;
                            orderItem.ProductName = matchItem?.ProductName ?? "";
                        }
                    }
                }
            }


            // Runs after Tax and ProductName are written, so the recalculation sees the restored
            // values.
            OrderCalculator.RecalculateOnPromotion(order_);
            // One timestamp is taken so that UpdateTime and CreateTime are equal. This replaces
            // the UpdateTime set inside AggregatePromotion.
            var time = DateTime.Now;
            order_.UpdateTime = time;
            order_.CreateTime = time;
            // Sub-table mapping comes last, after the amounts and times are final.
            Mapper.MapToSubTable(order_);
        }

        /// <summary>
        /// 验活动参与条件
        /// </summary>
        /// <param name="order"></param>
        /// <param name="ticket"></param>
        /// <param name="promotionId"></param>
        /// <param name="whiteSpecIds"></param>
        /// <returns></returns>
        private bool TicketDetailMatched(OrderObject order, PromotionTicket ticket, string promotionId,
            List<string> whiteSpecIds)
        {
            // ticket.Type is compared with EnumPromotionRule values. A type outside the four cases
            // does nothing and still returns true. Each case may call FillPromotionOrder several
            // times for one ticket, for example once for amount and once for quantity.
            switch (ticket.Type)
            {
                // Product rule: an item takes part only if its SpecId is listed in
                // ticket.Products, is not in ProductsBlackList, and is in the whitelist when a
                // whitelist exists.
                case (int)EnumPromotionRule.PromotionProduct:
                {
                    var products = ticket.Products.Select(x => x.SpecId).ToList();
                    var blackSpecIds = ticket.ProductsBlackList.Select(x => x.SpecId).ToList();

                    // Example: Products {A,B}, black list {B}, empty whitelist; items A and B
                    // leave only A. With whitelist {C}, A is dropped too.
                    var attendProducts = order.OrderItemList
                        .Where(x => !blackSpecIds.Contains(x.SpecId)
                                    && (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true)
                                    && (products.Contains(x.SpecId)))
                        .ToList();

                    ////-------阶梯处理-------

                    //1-1 金额 商品阶梯
                    if (attendProducts.Sum(x => x.TotalAmount) > ticket.LowerTotalAmountLimit - Mapper.AmountBlur
                        && attendProducts.Sum(x => x.TotalReceivableAmonut) >
                        ticket.LowerTotalAmountLimit - Mapper.AmountBlur)
                    {
                        // Both the TotalAmount sum and the TotalReceivableAmonut sum had to be
                        // strictly above LowerTotalAmountLimit minus Mapper.AmountBlur, so a sum
                        // slightly below the limit still passes. Despite its name, this variable
                        // holds the TotalAmount sum, and tiers are chosen by LowerAmountLimit
                        // against it.
                        var totalQuantity = attendProducts.Sum(x => x.TotalAmount);
                        var periodRules = ticket.Products.Where(x => x.LowerAmountLimit <= totalQuantity).ToList();
                        var giftProducts = ticket.GiftProductsBought.Where(x => x.LowerAmountLimit <= totalQuantity)
                            .ToList();
                        // Mode 0 marks an amount-based fill. The same attendProducts are reused by
                        // the quantity branch below.
                        PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 0,
                            periodRules, giftProducts, 0);
                    }

                    //1-2 数量 商品阶梯
                    if (attendProducts.Sum(x => x.Quantity) >= ticket.LowerQuantity)
                    {
                        // Unlike the amount check above, quantity uses >= against LowerQuantity,
                        // so an order with exactly LowerQuantity units qualifies. Both branches
                        // can fire for the same ticket.
                        var totalQuantity = attendProducts.Sum(x => x.Quantity);
                        var periodRules = ticket.Products.Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();

                        var giftProducts =
                            ticket.GiftProductsBought.Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();
                        PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 1,
                            periodRules,
                            giftProducts, 0);
                    }

                    break;
                }
                // Category rule: each category id on the ticket is evaluated separately, so a
                // ticket with N categories can produce up to 2N FillPromotionOrder calls.
                case (int)EnumPromotionRule.PromotionCategory:
                {
                    var itemCategoryIds = ticket.Categories.Select(x => x.CategoryId).ToList();
                    // Loads the category records for the ticket's ids so that their Path strings
                    // can be read.
                    var categories = Context.GetService<IProductCategoryDal>().GetListByIds(itemCategoryIds);

                    foreach (var categoryId in itemCategoryIds)
                    {
                        // Rebuilt for every category id. It collects every path segment of any
                        // loaded category whose comma-split Path contains the current id.
                        var pathList = new List<string>();
                        //认为该树上所有商品都满足品类规则
                        foreach (var item in categories.Where(x => itemCategoryIds.Contains(x.Id)))
                        {
                            // Example: current id C2 and a loaded Path "C1,C2,C3" adds C1, C2 and
                            // C3 to pathList. Items in any of those categories then count toward
                            // C2. A Path without C2 adds nothing.
                            var key = item.Path.Split(',');
                            if (key.Contains(categoryId))
                            {
                                pathList.AddRange(key);
                            }
                        }

                        //计算活动订单数量
                        var totalQuantity = order.OrderItemList
                            .Where(x => ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => x.CategoryId == categoryId || pathList.Contains(x.CategoryId))
                            .Sum(x => x.Quantity);

                        // Quantity is compared against LowerQuantity here, while the tiers
                        // below are picked by LowerQuantityLimit.
                        if (totalQuantity >= ticket.LowerQuantity)
                        {
                            //满足品类规则
                            var periodRules = ticket.Categories.Where(x => x.LowerQuantityLimit <= totalQuantity)
                                .ToList();
                            // Gift tiers reached by the same quantity. Tiers themselves come from
                            // ticket.Categories, including those of every category on the ticket.
                            var giftProducts =
                                ticket.GiftProductsBought.Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();

                            // The items passed on must match the whitelist or pathList. The
                            // quantity above was counted by categoryId or pathList, so the two
                            // sets can differ when a whitelist is present. Spec ids in
                            // ticket.Products and in any of the three black lists are excluded in
                            // both.
                            var attendProducts = order.OrderItemList
                                .Where(x =>
                                    ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => whiteSpecIds.Contains(x.SpecId) ||
                                            pathList.Contains(x.CategoryId))
                                .ToList();


                            // Quantity mode 1 for the category just counted.
                            PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 1,
                                periodRules,
                                giftProducts, 0);
                        }

                        //金额规则规则>最低金额 满足品类规则
                        var totalAmount = order.OrderItemList
                            .Where(x => ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => x.CategoryId == categoryId || pathList.Contains(x.CategoryId))
                            .Sum(x => x.TotalAmount);

                        // The amount check uses >= LowerAmountLimit, with no AmountBlur allowance
                        // as in the product rule.
                        if (totalAmount >= ticket.LowerAmountLimit)
                        {
                            // Tiers and gifts whose LowerAmountLimit is at or below the category's
                            // amount sum are the ones passed on.
                            var periodRules = ticket.Categories.Where(x => x.LowerAmountLimit <= totalAmount).ToList();
                            var giftProducts =
                                ticket.GiftProductsBought.Where(x => x.LowerAmountLimit <= totalAmount).ToList();
                            var attendProducts = order.OrderItemList
                                .Where(x =>
                                    ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => whiteSpecIds.Contains(x.SpecId) || pathList.Contains(x.CategoryId))
                                .ToList();

                            // Amount mode 0. It is called after the quantity branch for the same
                            // category, so both calls can happen for one category id.
                            PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 0,
                                periodRules,
                                giftProducts, 0);
                        }
                    }

                    break;
                }
                // Brand rule: first a whole-order amount check over every item not excluded by the
                // four spec lists, regardless of brand, and then separate amount and quantity
                // checks for each brand on the ticket.
                case (int)EnumPromotionRule.PromotionBrand:
                {
                    //金额规则> 最低金额
                    var totalAmount = order.OrderItemList
                        .Where(x => ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                        .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                        .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                        .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                        .Sum(x => x.TotalAmount);

                    // Example: items from brands X and Y worth 60 and 50 against a limit of 100
                    // pass this check with 110, even though neither brand alone reaches 100.
                    if (totalAmount >= ticket.LowerAmountLimit)
                    {
                        // Tiers come from ticket.Brands, filtered against the whole-order amount.
                        var periodRules =
                            ticket.Brands.Where(x => x.LowerAmountLimit <= totalAmount).ToList();
                        var giftProducts =
                            ticket.GiftProductsBought.Where(x => x.LowerAmountLimit <= totalAmount).ToList();
                        // All non-excluded items are passed on, whatever their brand.
                        var attendProducts = order.OrderItemList
                            .Where(x => ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .ToList();

                        // Amount mode 0 for the whole-order check.
                        PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 0, periodRules,
                            giftProducts, 0);
                    }

                    // A BrandId that appears twice in ticket.Brands is evaluated twice.
                    var brands = ticket.Brands.Select(x => x.BrandId).ToList();

                    foreach (var brandId in brands)
                    {
                        //计算活动订单金额
                        var totalAmount1 = order.OrderItemList
                            .Where(x => ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => x.BrandId == brandId)
                            .Sum(x => x.TotalAmount);

                        // The per-brand amount is compared with the same LowerAmountLimit that the
                        // whole-order check used.
                        if (totalAmount1 >= ticket.LowerAmountLimit)
                        {
                            // Per-brand amount tiers, selected from all of ticket.Brands against
                            // this brand's sum.
                            var periodRules = ticket.Brands.Where(x => x.LowerAmountLimit <= totalAmount1).ToList();
                            var giftProducts = ticket.GiftProductsBought
                                .Where(x => x.LowerAmountLimit <= totalAmount1).ToList();
                            var attendProducts = order.OrderItemList
                                .Where(x =>
                                    ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => x.BrandId == brandId)
                                .ToList();

                            // A brand that passes here can also have been filled by the
                            // whole-order check above.
                            PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 0,
                                periodRules,
                                giftProducts, 0);
                        }

                        //数量规则 >= 最低数量 
                        var totalQuantity = order.OrderItemList
                            .Where(x => ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                            .Where(x => x.BrandId == brandId)
                            .Sum(x => x.Quantity);

                        // The quantity test runs for each brand even if its amount test failed.
                        if (totalQuantity >= ticket.LowerQuantity)
                        {
                            // Quantity tiers are taken from ticket.Brands by LowerQuantityLimit
                            // against the brand's unit count.
                            var periodRules = ticket.Brands.Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();
                            var giftProducts = ticket.GiftProductsBought
                                .Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();
                            var attendProducts = order.OrderItemList
                                .Where(x =>
                                    ticket.CategoriesBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.Products.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.ProductsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => ticket.BrandsBlackList.Select(x => x.SpecId).Contains(x.SpecId) == false)
                                .Where(x => x.BrandId == brandId)
                                .ToList();

                            // Quantity mode 1 for this brand.
                            PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 1,
                                periodRules,
                                giftProducts, 0);
                        }
                    }

                    break;
                }
                // Mixture rule: only ProductsBlackList excludes items, and no whitelist is
                // applied.
                case (int)EnumPromotionRule.Mixture:
                {
                    // Spec ids excluded from both the mixture totals and the items passed on.
                    var blackSpecIds = ticket.ProductsBlackList.Select(x => x.SpecId)
                        .ToList();

                    //--------阶梯处理-------

                    //1-1 组合规则 金额> 最低金额
                    var totalAmount = order.OrderItemList
                        .Where(x => blackSpecIds.Contains(x.SpecId) == false)
                        .Sum(x => x.TotalAmount);

                    // The amount total includes items with zero or negative amounts. Only the
                    // attending items below drop them.
                    if (totalAmount >= ticket.LowerAmountLimit)
                    {
                        // Tiers come from MixRuleList, filtered by the mixture amount.
                        var periodRules =
                            ticket.MixRuleList.Where(x => x.LowerAmountLimit <= totalAmount)
                                .ToList();
                        // Gifts reached by the same amount.
                        var giftProducts = ticket.GiftProductsBought
                            .Where(x => x.LowerAmountLimit <= totalAmount).ToList();

                        // Items are passed on only if both TotalAmount and TotalReceivableAmonut
                        // are positive, so the passed set can be smaller than the set summed
                        // above.
                        var attendProducts = order.OrderItemList.Where(x => blackSpecIds.Contains(x.SpecId) == false)
                            .Where(x => x.TotalAmount > 0 && x.TotalReceivableAmonut > 0).ToList();

                        // Amount mode 0 for the mixture rule.
                        PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 0,
                            periodRules,
                            giftProducts, 0);
                    }

                    //1-2 组合规则 数量 >= 最低数量
                    var totalQuantity = order.OrderItemList
                        .Where(x => blackSpecIds.Contains(x.SpecId) == false)
                        .Sum(x => x.Quantity);

                    // The quantity total uses the same black-list filter and includes non-positive
                    // lines.
                    if (totalQuantity >= ticket.LowerQuantity)
                    {
                        // Mixture quantity tiers by LowerQuantityLimit.
                        var periodRules = ticket.MixRuleList.Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();
                        var giftProducts = ticket.GiftProductsBought
                            .Where(x => x.LowerQuantityLimit <= totalQuantity).ToList();

                        // Same positive-amount filter as in the amount branch.
                        var attendProducts = order.OrderItemList.Where(x => blackSpecIds.Contains(x.SpecId) == false)
                            .Where(x => x.TotalAmount > 0 && x.TotalReceivableAmonut > 0).ToList();

                        // The quantity branch passes type 1, unlike the amount branch.
                        PromotionApi.Instance.FillPromotionOrder(attendProducts, ticket, promotionId, 1,
                            periodRules,
                            giftProducts, 0);
                    }

                    // The mixture case may make zero, one or two fill calls.
                    break;
                }
            }

            // Every path returns true, so the caller runs UpdateAttendPromotionOrder for every
            // ticket, whatever fills were made here.
            return true;
        }

        /// <summary>
        /// 叠加规则处理
        /// </summary>
        /// <param name="attendPromotions"></param>
        /// <param name="promotionloadModel"></param>
        /// <returns></returns>
        private List<PromotionOrder> MixRuleAndPeriodRules(List<PromotionOrder> attendPromotions,
            PromotionLoadModel promotionloadModel)
        {
            // Only RuleType 0 and 3 add records to this result. Types 1 and 2 only recompute and
            // store remaining amounts through UpdateLefts, and other types are skipped.
            var promotionResult = new List<PromotionOrder>();
            foreach (var attendPromotion in attendPromotions)
            {
                // Each recognised branch ends with the chain FillOrderItems, then
                // FillPromotionRules, then CalculateTicketRelateAmount, then UpdateLefts with 0 as
                // the last argument. In the type 3 branch this chain runs only when a rule is
                // found.
                switch (attendPromotion.PromotionEntity.RuleType)
                {
                    //  商品规则--------------------> 享受金额阶梯折扣
                    case 0:
                        // First throws InvalidOperationException if no loaded promotion has a
                        // TicketDetail.PromotionId equal to this promotion's id.
                        var promotion1 = promotionloadModel.PromotionList.First(r =>
                            r.TicketDetail.PromotionId == attendPromotion.PromotionId);

                        // Whitelisted spec ids for this ticket, taken from the promotion's own
                        // ProductLoadModel rather than the product model used in
                        // ComputePromotions.
                        var whilteSpecIds1 = promotion1.ProductLoadModel.WhiteSpecIdList
                            .Where(o => o.IsBlackList == 0 && o.TicketId == attendPromotion.TicketId)
                            .Select(y => y.SpecId)
                            .ToList();

                        //-------step.1.1 系统遍历已参与商品规则,寻找最优的叠加规则
                        var ticket1 = attendPromotion.Ticket;

                        // Spec ids of attending items, one entry per item line, before duplicates
                        // are removed.
                        var categories1 = attendPromotion.AttendOrderItems.Select(o => o.SpecId).ToList();

                        // The items' spec ids and whitelisted spec ids are merged into one key
                        // list. Each key is then matched against SpecId.
                        categories1.AddRange(whilteSpecIds1);

                        // Example: items A with quantity 3, A with quantity 2, and whitelist {A,
                        // B} give the keys A and B. A sums to 5, and B sums to 0 because no item
                        // carries it.
                        var uniqueElements1 = categories1.Distinct().ToList();

                        // CalculateMaximizationMixRule is called once per distinct key, always
                        // with the whole ticket.
                        foreach (var specId in uniqueElements1)
                        {
                            // The quantity for a key is the sum over every attending line with
                            // that SpecId.
                            var leftQuantity = attendPromotion.AttendOrderItems
                                .Where(x => x.SpecId == specId).Sum(x => x.Quantity);

                            // Only successful results are used. Their Data is expected to be a
                            // PromotionOrder.
                            var result = DiscountApi.Instance.CalculateMaximizationMixRule(attendPromotion.Ticket,
                                leftQuantity);

                            if (result.Success)
                            {
                                var mixRuleResult = result.Data as PromotionOrder;
                                // Every successful result becomes its own record, so one promotion
                                // can add several.
                                promotionResult.Add(mixRuleResult);
                                // The amount each record takes is removed from the attending
                                // promotion's total.
                                attendPromotion.PromotionAmount -= mixRuleResult.PromotionAmount;
                            }
                        }

                        //-------step.1.2 剩余阶梯金额临界值计算--------
                        var fillOrder =
                            PromotionApi.Instance.FillOrderItems(attendPromotion.AttendOrderItems, ticket1);
                        // Builds rules from the items filled for the ticket. These feed the
                        // remaining-amount calculation.
                        var fillRules = PromotionApi.Instance.FillPromotionRules(fillOrder);

                        var remainPromotionAmount =
                            DiscountApi.Instance.CalculateTicketRelateAmount(fillRules);

                        // The remaining amount is stored against this promotion's product load
                        // model.
                        PromotionApi.Instance.UpdateLefts(attendPromotion.PromotionId, promotion1.ProductLoadModel,
                            remainPromotionAmount, 0);

                        break;
                    //  品类规则--------------------> 组合规则  满数量
                    case 1:
                        // Same lookup as type 0 and the same failure if it is missing. No record
                        // is added for category rules.
                        var promotion2 = promotionloadModel.PromotionList.First(r =>
                            r.TicketDetail.PromotionId == attendPromotion.PromotionId);

                        var ticket2 = attendPromotion.Ticket;

                        //-------step.2.2 剩余阶梯金额临界值--------
                        var fillOrder2 =
                            PromotionApi.Instance.FillOrderItems(attendPromotion.AttendOrderItems, ticket2);
                        // The type 1 remaining-amount chain starts from the attending items and
                        // the ticket.
                        var fillRules2 = PromotionApi.Instance.FillPromotionRules(fillOrder2);

                        var remainPromotionAmount2 =
                            DiscountApi.Instance.CalculateTicketRelateAmount(fillRules2);

                        // Stores the remaining amount for the category promotion.
                        PromotionApi.Instance.UpdateLefts(attendPromotion.PromotionId, promotion2.ProductLoadModel,
                            remainPromotionAmount2, 0);


                        break;
                    //  品牌规则--------------------> 组合规则  满数量
                    case 2:
                        // Brand rules take the same path as category rules: only a remaining
                        // amount is stored.
                        var promotion3 = promotionloadModel.PromotionList.First(r =>
                            r.TicketDetail.PromotionId == attendPromotion.PromotionId);

                        var ticket3 = attendPromotion.Ticket;

                        //-------step.3.2 该品类下 剩余阶梯 金额临界值--------
                        var fillOrder3 =
                            PromotionApi.Instance.FillOrderItems(attendPromotion.AttendOrderItems, ticket3);
                        // Rules built from the brand ticket's filled items.
                        var fillRules3 = PromotionApi.Instance.FillPromotionRules(fillOrder3);

                        var remainPromotionAmount3 =
                            DiscountApi.Instance.CalculateTicketRelateAmount(fillRules3);

                        // Stores the remaining amount for the brand promotion.
                        PromotionApi.Instance.UpdateLefts(attendPromotion.PromotionId, promotion3.ProductLoadModel,
                            remainPromotionAmount3, 0);

                        break;
                    //  组合规则---------------> 满数量计算
                    case 3:
                        // Mixture, full-quantity promotion. Both lists below are read from this
                        // promotion's ProductLoadModel.
                        var promotion4 = promotionloadModel.PromotionList.First(r =>
                            r.TicketDetail.PromotionId == attendPromotion.PromotionId);

                        // Ticket whitelist. When it is empty, the count below is not restricted by
                        // it.
                        var whilteSpecIds4 = promotion4.ProductLoadModel.WhiteSpecIdList
                            .Where(o => o.IsBlackList == 0 && o.TicketId == attendPromotion.TicketId)
                            .Select(y => y.SpecId)
                            .ToList();


                        // Black-list entries apply when they name this ticket or have an empty
                        // TicketId, so ticketless entries exclude items for every ticket.
                        var blackSpecIds4 = promotion4.ProductLoadModel.BlackSpecIdList
                            .Where(o => o.IsBlackList == 1 && (o.TicketId == attendPromotion.TicketId || string.IsNullOrEmpty(o.TicketId)))
                            .Select(y => y.SpecId)
                            .ToList();

                        var ticket4 = attendPromotion.Ticket;
                        // The candidate rules are the ticket detail's NotGiftedMixrule list.
                        var mixRules = promotion4.TicketDetail.NotGiftedMixrule;

                        // Counts units of attending items that are not black-listed and are
                        // whitelisted when a whitelist exists.
                        var totalQuantity = attendPromotion.AttendOrderItems.Where(x =>
                                !blackSpecIds4.Contains(x.SpecId)
                                && (whilteSpecIds4.Count > 0 ? whilteSpecIds4.Contains(x.SpecId) : true))
                            .Sum(x => x.Quantity);

                        // Among rules whose LowerQuantityLimit is reached, the one with the
                        // largest ExecutionSequenceNumber wins, not the one with the highest
                        // limit. Example: rules (limit 5, seq 1) and (limit 10, seq 2) with 12
                        // units pick seq 2, and with 7 units pick seq 1.
                        var fineRule = mixRules.Where(x => x.LowerQuantityLimit <= totalQuantity)
                            .OrderByDescending(y => y.ExecutionSequenceNumber).FirstOrDefault();

                        // When no rule is reached, nothing is added and UpdateLefts is not called
                        // for this promotion.
                        if (fineRule != null)
                        {
                            //------ 更新赠送数量
                            //-- 商品特价--------------
                            Context.GetService<IPromotionGiftProductDal>().List()
                                .Where(r => r.RuleId == fineRule.Id).ToList().ForEach(g =>
                                {
                                    // Gift quantities of the chosen rule are scaled by how many
                                    // times its limit fits. Example: 12 units, limit 5, gift
                                    // quantity 1 gives Floor(2.4) = 2, so the gift quantity
                                    // becomes 2.
                                    g.Quantity = g.Quantity *
                                                 Math.Floor(totalQuantity / fineRule.LowerQuantityLimit);
                                });


                            //--------满数量折扣
                            var promotionFineOrder = new PromotionOrder
                            {
                                PromotionId = ticket4.PromotionId,
                                TicketId = ticket4.Id,
                                PromotionRuleId = fineRule.Id,
                                RuleName = fineRule.Id,
                                PromotionAmount = (attendPromotion.TotalAmount - attendPromotion.TotalReceivableAmonut) + fineRule.Discount,
                                DepartmentAmount = fineRule.Discount,
                                SectionAmount = 0,
                                MerchantDepartmentCustomerId = "",
                                MerchantDepartmentCustomerName = "",
                                MerchantSectionCustomerId = "",
                                MerchantSectionCustomerName = "",
                                RepresentationQuantity = totalQuantity,
                                ActualQuantity = attendPromotion.AttendOrderItems.Where(x =>
                                        !blackSpecIds4.Contains(x.SpecId)
                                        && (whilteSpecIds4.Count > 0 ? whilteSpecIds4.Contains(x.SpecId) : true))
                                    .Sum(x => x.Quantity),
                                StartTime = ticket4.BeginTime,
                                EndTime = ticket4.EndTime,
                                RepresentationAmount = attendPromotion.AttendOrderItems.Where(x =>
                                        !blackSpecIds4.Contains(x.SpecId)
                                        && (whilteSpecIds4.Count > 0 ? whilteSpecIds4.Contains(x.SpecId) : true))
                                    .Sum(x => x.TotalAmount),
                            };

                            // PromotionAmount is the attending promotion's existing markdown plus
                            // the rule's Discount. Example: TotalAmount 100, receivable 90 and
                            // Discount 5 give 15. RepresentationQuantity and ActualQuantity both
                            // hold the same filtered count.
                            promotionResult.Add(promotionFineOrder);
                            // The record's amount is removed from the attending promotion's total,
                            // as in the type 0 branch.
                            attendPromotion.PromotionAmount -= promotionFineOrder.PromotionAmount;


                            //-------step.2.2 剩余阶梯金额临界值--------
                            var fillOrder4 =
                                PromotionApi.Instance.FillOrderItems(attendPromotion.AttendOrderItems, ticket4);
                            // The remaining-amount chain runs only after a rule was applied.
                            var fillRules4 = PromotionApi.Instance.FillPromotionRules(fillOrder4);

                            var remainPromotionAmount4 =
                                DiscountApi.Instance.CalculateTicketRelateAmount(fillRules4);

                            // Stores what is left for the mixture promotion.
                            PromotionApi.Instance.UpdateLefts(attendPromotion.PromotionId,
                                promotion4.ProductLoadModel,
                                remainPromotionAmount4, 0);
                        }


                        break;
                }
            }

            // The records collected from the type 0 and type 3 branches, in the order they were
            // produced.
            return promotionResult;
        }


        
        
        
        
        
        /// <summary>
        /// Returns the same order instance it receives, after replacing its item list and its
        /// promotion totals.
        /// </summary>
        private OrderObject AggregatePromotion(OrderObject order, List<PromotionOrder> promotionOrders)
        {
            // Lines that agree on every key field collapse into one line. Quantity and TotalAmount
            // come from the key and are not summed. Example: two identical lines of quantity 2 and
            // amount 20 become a single line of quantity 2 and amount 20. Tax,
            // TotalReceivableAmonut and PromotionContractNo are not copied onto the new items.
            var list = order.OrderItemList.GroupBy(r => new
            {
                r.CategoryId, r.BrandId, r.ProductId, r.SpecId, r.ProductName, r.Price, r.PromotionPrice,
                r.TotalAmount, r.Quantity, r.PromotionContractNo
            }).Select(z => new OrderItem
            {
                CategoryId = z.Key.CategoryId,
                BrandId = z.Key.BrandId,
                ProductId = z.Key.ProductId,
                SpecId = z.Key.SpecId,
                ProductName = z.Key.ProductName,
                Price = z.Key.Price,
                PromotionPrice = z.Key.PromotionPrice,
                TotalAmount = z.Key.TotalAmount,
                Quantity = z.Key.Quantity,
            }).ToList();

            // From here on the totals and proration use the regrouped items.
            order.OrderItemList = list;

            #region -----
            if (order.PromotionAmount < 0)
            {
                var leftPromotionZero = order.PromotionAmount;
                    
                var allotPromotionOrders = promotionOrders.OrderByDescending(x => x.PromotionAmount).ToList();

                while (leftPromotionZero-- < 0 && leftPromotionZero >= -0.05M && allotPromotionOrders.Count > 0)
                {
                    allotPromotionOrders.First().PromotionAmount--;
                    leftPromotionZero++;
                    allotPromotionOrders.Remove(allotPromotionOrders.First());
                }
            }

            // The PromotionOrder list from MixRuleAndPeriodRules becomes the order's list.
            order.PromotionOrders = promotionOrders;
            // Counts come from the regrouped list, so collapsed duplicate lines count once.
            order.TotalQuantity = order.OrderItemList.Sum(x => x.Quantity);
            // TotalNumber is the number of distinct lines, not units.
            order.TotalNumber = order.OrderItemList.Count;

            //优惠金额
            order.PromotionAmount = order.PromotionOrders.Sum(x => x.PromotionAmount);

            // SetAmount runs after PromotionAmount has been replaced by the sum of the records,
            // and before the promotion amount is prorated across items.
            OrderCalculator.SetAmount(order);

            //订单优惠分摊
            OrderCalculator.ProratePromotionAmount(order);

            
            // ComputePromotions overwrites this later with its own shared timestamp.
            order.UpdateTime = DateTime.Now;
            
            #endregion

            // The same object that was passed in.
            return order;
        }


    }
}
