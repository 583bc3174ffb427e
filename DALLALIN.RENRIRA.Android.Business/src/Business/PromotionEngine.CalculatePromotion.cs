/*
 * Checks category and brand threshold promotions against an order for one order line, and records
 * which lines take part by writing promotion entries onto the lines' AttendPromotions lists.
 * CalculatePromotion walks MatchPromotions, which must be set first. For each Category or Brand
 * ticket it calls the local CheckPromotionEffect, which dispatches to ValidateCategory or
 * ValidateBrand. Those sum whitelisted line quantities against each lower limit and, on success,
 * add or update contract entries in place. Failing tickets have their entries of that type
 * stripped from the current line. Passing, non-blacklisted tickets are narrowed to the highest Sn
 * per type.
 */
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Business;

// 满减优惠引擎
public partial class PromotionEngine
{
    // 与阈值匹配的满减活动
    public List<PromotionEntity> MatchPromotions { get; set; }

    // 当前订单
    public OrderEntity Order { get; set; }

    public List<PromotionEntity> MatchSameKindPromotions { get; set; }

    /// <summary>
    /// Protected, so instances come only from derived types or from code inside this class;
    /// properties start unset and MatchPromotions must be assigned before CalculatePromotion reads
    /// it.
    /// </summary>
    protected PromotionEngine()
    {
    }


    /// <summary>
    /// Strips the PromotionItem-type entries tied to this ticket's Id from every order line; lines
    /// with a null AttendPromotions are skipped by the filter, and their other entries are left in
    /// place.
    /// </summary>
    private void RemovePromotionItemGiftExtraProducts(OrderEntity order, PromotionTicket ticket)
    {
        // 移除参加商品促销
        var items = order.Items.FindAll(x =>
            x.AttendPromotions != null
            && x.AttendPromotions.Exists(y =>
                y.PromotionType == PromotionType.PromotionItem
                && y.PromotionId == ticket.Id));
        if (items is { Count: > 0 })
            items.ForEach(i =>
            {
                i.AttendPromotions?.RemoveAll(p => p.PromotionType == PromotionType.PromotionItem
                                                  && p.PromotionId == ticket.Id);
            });
    }

    /// <summary>
    /// Evaluates every matched category and brand ticket for the given line, clearing that type's
    /// contract entries from the line when the threshold fails and collecting the ticket when it
    /// passes and the spec is not blacklisted.
    /// </summary>
    public void CalculatePromotion(OrderEntity order, OrderItem item)
    {
        // Candidate tickets for this line; the grouping step below prunes it in place.
        var newAllPromotions = new List<PromotionEntity>();

        // 类别满减活动
        var applyPromotions = new List<string>
        {
            PromotionSubType.Category.ToString()
            , PromotionSubType.Brand.ToString()
        };

        // Ticket.Type is compared with the enum names, so only Category and Brand tickets get
        // through this filter.
        MatchPromotions.Where(x => applyPromotions.Contains(x.Ticket.Type)).ForEach(c =>
        {
            var ticket = c.Ticket;
            // The threshold check is not read-only: on success the validators add or update
            // contract entries on order lines, so the order changes even for tickets later pruned
            // by Sn.
            if (CheckPromotionEffect(order, ticket) == false)
            {
                // 如果不再满足条件，直接删除类型数据
                if (item.Promotions != null)
                    item.Promotions.RemoveAll(x =>
                        x.PromotionType == PromotionType.PromotionContract && x.PromotionPlan == ticket.Type);
                if (item.AttendPromotions != null)
                    item.AttendPromotions.RemoveAll(x =>
                        x.PromotionType == PromotionType.PromotionContract && x.PromotionPlan == ticket.Type);
            }
            else
            {
                // 判定是否有黑名单
                if (CheckProductBlack(c.ProductBlacks, item.SpecId))
                    newAllPromotions.Add(c);
            }
        });

        // 同一类型的活动只保留序号最大的一个
        newAllPromotions.GroupBy(x => x.Ticket.Type).ForEach(p =>
        {
            // Sorted so the first element carries the highest Sn in the group.
            var list = p.OrderByDescending(c => c.Ticket.Sn).ToList();

            // A group of one ticket has nothing to prune.
            if (list.Count > 1)
            {
                // Ties survive: with Sn values 5, 5 and 3, only the ticket with 3 is listed here,
                // and both tickets with 5 stay.
                var notAllowedList = list.FindAll(f => f.Ticket.Sn != list.FirstOrDefault()!.Ticket.Sn)?.ToList();
                // Removal matches on Ticket.Id, so every candidate sharing a dropped ticket's Id
                // goes, not only the one in this group.
                notAllowedList?.ForEach(r => { newAllPromotions.RemoveAll(x => x.Ticket.Id == r.Ticket.Id); });
            }
        });


        // The local functions below are reached only through the calls above, and they capture
        // item from the enclosing call.
        return;

        // 促销活动阈值逻辑
        bool CheckPromotionEffect(OrderEntity order, PromotionTicket ticket)
        {
            // Starts false and flips to true at most once, because the loop stops calling the
            // validators after the first success.
            var result = false;
            // 白名单规格ID
            var whiteSpecIds = ticket.ProductWhites?.Select(x => x.SpecId).ToList() ?? new List<string>();

            // 验证时排除已有促销（购物车加商品时，要排除掉原来已存在促销，可能促销已经不满足）
            order.Items.Where(p => p.AttendPromotions == null
                                   || (
                                       p.AttendPromotions != null
                                       && p.AttendPromotions.Exists(x => x.PromotionType == PromotionType.PromotionContract &&
                                                             x.PromotionPlan == ticket.Type) == false
                                   ) || ReferenceEquals(p, item)).ForEach(x =>
            {
                // The validators ignore the line x and always look at the whole order, so each
                // pass yields the same result; only whether at least one line lacks this type,
                // or is the current line, matters.
                if (result == false)
                {
                    // 已满足阈值，直接返回，不继续验证
                    result = ticket.Type switch
                    {
                        var s when s == PromotionSubType.Category.ToString() => ValidateCategory(
                            ticket.PromotionCategories, ticket, order),
                        var s when s == PromotionSubType.Brand.ToString() => ValidateBrand(ticket.PromotionBrands,
                            ticket, order),
                        _ => false
                    };
                }
            });


            // False when every line already carries a contract entry of this type and the current
            // line is not in the order, because the loop body never runs.
            return result;

            // 协议类别阈值
            bool ValidateCategory(List<PromotionCategory> promotionCategories, PromotionTicket ticket,
                OrderEntity order)
            {
                // TrueForAll requires every category to pass and stops at the first failure; an
                // empty category list therefore counts as met.
                return promotionCategories.TrueForAll(cate =>
                {
                    // 当前商品类别累加
                    var totalQuantity = 0m;

                    // An empty whitelist lets every line of the category count; otherwise only
                    // whitelisted spec ids add to the sum.
                    var result = order.Items.Where(x =>
                            (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true)
                            && x.CategoryId == cate.CategoryId)
                        .Sum(x => x.Quantity);
                    // LowerQuantityLimit is nullable, and a lifted comparison against null is
                    // false, so a category with no limit always passes this check.
                    if (result < cate.LowerQuantityLimit)
                    {
                        return false;
                    }
                    else
                    {
                        // totalQuantity is reset for each category, so after this step it equals
                        // result. The limit minus it is then zero or negative (null with no
                        // limit), which leaves Flag false in this branch.
                        totalQuantity += result;
                        // 与已添加商品需求数量叠加
                        var tempTotalOrderNum = cate.LowerQuantityLimit - totalQuantity; // 计算是否到达协议要求
                        // 如果订单已存在的商品促销
                        if (item.AttendPromotions.AnyOne())
                        {
                            // 必须先赠送的促销
                            var giftPromotion = item.AttendPromotions.Find(x =>
                                x.PromotionType == PromotionType.PromotionContract && x.PromotionPlan ==
                                PromotionSubType.Gift.ToString());
                            // 同一个赠品促销
                            var attendPromotion = item.AttendPromotions.Find(x =>
                                x.PromotionType == PromotionType.PromotionContract && x.PromotionId == ticket.Id);
                            // 所有符合促销的商品都要叠加购买量
                            var attendResult = order.Items.Where(x =>
                                    (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true)
                                    && x.CategoryId == cate.CategoryId)
                                .Sum(x => x.Quantity);
                            // 全部商品总数 -促销所需数量 - 之前促销已包含的商品数
                            var goods = totalQuantity - (cate.LowerQuantityLimit ?? 0) -
                                        (attendPromotion?.AttendQuantity ?? 0);
                            // 赠品促销后购买商品总数
                            var total = giftPromotion == null
                                ? 0
                                : (giftPromotion.AttendQuantity ?? 0) + (cate.LowerQuantityLimit ?? 0);
                            // 新赠品促销 购买数量 
                            decimal? newCount = giftPromotion == null
                                ? 0
                                : ((goods / total) - Decimal.ToInt32(goods / (decimal)total)) * total;
                            // 如果叠加购买量新赠品促销已满足
                            if (totalQuantity >= (giftPromotion?.AttendQuantity ?? 0) + (cate.LowerQuantityLimit ?? 0))
                            {
                                // With no gift entry and a set limit this branch is always taken,
                                // because the threshold check above already ensured the sum
                                // reaches the limit. Example: sum 12, limit 5, earlier
                                // AttendQuantity 4 gives newCount 3.
                                tempTotalOrderNum = 0;
                                // 记录之前赠品促销 次数
                                newCount = attendPromotion != null
                                    ? totalQuantity - attendPromotion.AttendQuantity - cate.LowerQuantityLimit
                                    : totalQuantity - (cate.LowerQuantityLimit ?? 0);
                            }

                            // 为订单所有可参与赠品促销商品设置参与促销信息
                            order.Items.Where(x =>
                                    (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true)
                                    && x.CategoryId == cate.CategoryId)
                                .ForEach(x =>
                                {
                                    // Before this branch, newCount is the remainder of goods over
                                    // total when a gift entry exists. Example: goods 7, total 5
                                    // gives 1.4 minus the truncated 1, then 0.4 × 5 = 2.
                                    x.AttendPromotions ??= new List<PromotionItem>();
                                    // 新活动商品记录
                                    if (x.AttendPromotions.Find(x =>
                                            x.PromotionType == PromotionType.PromotionContract
                                            && x.PromotionPlan == ticket.Type) ==
                                        null)
                                    {
                                        // AttendQuantity holds the whole category sum on every
                                        // line, while CurrentQuantity holds the shared newCount
                                        // rather than the line's own quantity.
                                        x.AttendPromotions.Add(new PromotionItem()
                                        {
                                            PromotionType = PromotionType.PromotionContract,
                                            PromotionPlan = ticket.Type,
                                            PromotionId = ticket.Id,
                                            PlanMainId = cate.Id,
                                            PromotionPlanMainName = $"{cate.CategoryName}{cate.LowerQuantityLimit}",
                                            AttendQuantity = attendResult,
                                            CurrentQuantity = newCount ?? 0, // 参加促销后的商品数量
                                            Flag = tempTotalOrderNum > 0,
                                            MaxQuantity = x.Quantity
                                        });
                                        // 如果已存在记录则叠加
                                        if (attendPromotion != null)
                                            attendPromotion.AttendQuantity += x.Quantity;
                                    }
                                    else
                                    {
                                        // 之前记录的同类活动需要更新
                                        var item = x.AttendPromotions.Find(x =>
                                            x.PromotionType == PromotionType.PromotionContract
                                            && x.PromotionPlan == ticket.Type);
                                        if (item != null)
                                        {
                                            // An existing entry of this type keeps its
                                            // PromotionId, even if it came from another ticket;
                                            // only the counts and Flag are refreshed.
                                            item.AttendQuantity = attendResult;
                                            item.CurrentQuantity = newCount ?? 0;
                                            item.MaxQuantity = x.Quantity;
                                            item.Flag = tempTotalOrderNum > 0;
                                        }
                                    }
                                });
                        }
                        else // 不存在需要新建
                        {
                            // This sum uses the same filter as the threshold check, so it equals
                            // the total that already passed.
                            var attendResult = order.Items.Where(x =>
                                    (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true)
                                    && x.CategoryId == cate.CategoryId)
                                .Sum(x => x.Quantity);

                            order.Items.Where(x =>
                                    (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true) &&
                                    x.CategoryId == cate.CategoryId)
                                .ForEach(x =>
                                {
                                    // Lines that already carry a contract entry of this type are
                                    // skipped, so no second entry is appended to them.
                                    x.AttendPromotions ??= new List<PromotionItem>();
                                    // The check matches on plan type, not ticket Id, so a line
                                    // keeps whatever contract entry of this type it already had.
                                    if (x.AttendPromotions.Exists(p => p.PromotionType == PromotionType.PromotionContract
                                                                       && p.PromotionPlan == ticket.Type))
                                        return;
                                    // Unlike the branch above, PlanMainId here takes
                                    // cate.CategoryId rather than cate.Id, and CurrentQuantity is
                                    // the line's own quantity.
                                    x.AttendPromotions.Add(new PromotionItem()
                                    {
                                        PromotionType = PromotionType.PromotionContract,
                                        PromotionPlan = ticket.Type,
                                        PromotionId = ticket.Id,
                                        PlanMainId = cate.CategoryId,
                                        AttendQuantity = attendResult,
                                        CurrentQuantity = x.Quantity,
                                        Flag = true,
                                        MaxQuantity = x.Quantity
                                    });

                                    // The display name comes from the cached repository by ticket
                                    // Id and category id; when that lookup returns null, the new
                                    // entry keeps no name.
                                    PromotionCategory? category =
                                        category = CachedPromotionRepository.GetInstance().GetPromotionCategoryById(ticket.Id,
                                            cate.CategoryId);
                                    if (category != null)
                                    {
                                        // The last entry is the one just added, since Add appends
                                        // and lines that already had one returned early.
                                        x.AttendPromotions[x.AttendPromotions.Count - 1].PromotionPlanMainName =
                                            $"{category.CategoryName}({category.LowerQuantityLimit}){x.SpecName}";
                                    }
                                });
                        }
                    }

                    return true;
                });
            }

            // 品牌阈值
            bool ValidateBrand(List<PromotionBrand> promotionBrands, PromotionTicket ticket, OrderEntity order)
            {
                // Same all-brands rule as the category check, but a passing brand writes an entry
                // only onto the current line, not onto every matching line.
                return promotionBrands.TrueForAll(brand =>
                {
                    var result = order.Items.Where(x =>
                            (whiteSpecIds.Count > 0 ? whiteSpecIds.Contains(x.SpecId) : true)
                            && x.BrandId == brand.BrandId)
                        .Sum(x => x.Quantity);
                    // As with categories, a null brand limit makes this comparison false, so the
                    // brand passes.
                    if (result < brand.LowerQuantityLimit)
                    {
                        return false;
                    }
                    else
                    {
                        // Example: 8 matching units against a limit of 5 gives a new entry with
                        // AttendQuantity 8 and CurrentQuantity 3.
                        item.AttendPromotions ??= new List<PromotionItem>();
                        // 如果已有相应的促销数据，不进行记录新生成
                        if (item.AttendPromotions.Find(x =>
                                x.PromotionType == PromotionType.PromotionContract && x.PromotionPlan == ticket.Type) ==
                            null)
                            item.AttendPromotions.Add(new PromotionItem()
                            {
                                PromotionType = PromotionType.PromotionContract,
                                PromotionPlan = ticket.Type,
                                PromotionId = ticket.Id,
                                PlanMainId = brand.Id,
                                AttendQuantity = result,
                                CurrentQuantity = (result - (brand.LowerQuantityLimit ?? 0)),
                                Flag = true,
                                MaxQuantity = item.Quantity
                            });

                        PromotionBrand? promotionBrand = null;
                        // The name is set on whichever entry is last in the list, which is the new
                        // brand entry only when one was added just above.
                        promotionBrand = CachedPromotionRepository.GetInstance().GetPromotionBrandById(ticket.Id, brand.BrandId);
                        if (promotionBrand != null)
                        {
                            item.AttendPromotions[item.AttendPromotions.Count - 1].PromotionPlanMainName =
                                $"{promotionBrand.BrandName}（{promotionBrand.LowerQuantityLimit}）{item.Category.Name}";
                        }
                    }

                    return true;
                });
            }
        }
    }

    // 构造请求
    public class Request
    {
        /// <summary>
        /// item and order are init-only, so they are fixed once the request is built, while Type
        /// stays settable.
        /// </summary>
        public OrderItem item { get; init; }
        public string Type { get; set; }
        public OrderEntity order { get; init; }
    }
}
