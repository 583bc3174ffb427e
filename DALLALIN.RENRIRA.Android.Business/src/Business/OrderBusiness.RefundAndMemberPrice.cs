/*
 * Saves refund orders, decides member and PLUS prices, applies member-level price promotions to
 * order items, adjusts item quantities, checks staff data permissions, computes EAN-13 check
 * digits and loads orders with their items and pays. SaveRefundOrderObject stamps one finish time
 * on a refund and all its child rows, writes a JSON snapshot with WriteOrder2File, then inserts
 * everything through ExecuteForTran and writes the source order back. The Apply* pricing methods
 * each put one offline member-level promotion on an item, with its BargainPrice raised to at least
 * MinPrice. ApplyVipPriceDiscount and ApplySalePriceDiscount both end in ApplyVipFoldUpDiscount,
 * where the "additionalDiscount" system setting chooses between stacking and best-of.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class OrderBusiness: BaseBusiness
    {
        #region 存储订单

        /// <summary>
        /// 保存退货订单
        /// </summary>
        /// <param name="refund"></param>
        /// <returns></returns>
        public async Task<bool> SaveRefundOrderObject(OrderObject source, OrderObject refund)
        {
            // This is the return value, and its meaning is inverted: true means an exception was
            // caught and the save failed, false means success.
            bool isException = false;
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                LogUtil.Info("开始保存订单信息");
                // PayCount is copied from Pays.Count, so Pays must be non-null on entry.
                refund.PayCount = refund.Pays.Count;
                if (source != null)
                {
                    // SalesCode and SalesName come from the source order only when one is passed.
                    // With a null source they keep whatever the caller set.
                    refund.SalesCode = source.SalesCode;
                    refund.SalesName = source.SalesName;
                }

                // The time is read once and written to the order and to every promotion, item,
                // flavor, item pay and pay row. All rows of one refund therefore share an
                // identical FinishDate.
                string finishDate = DateTimeUtil.GetNowFormat();
                refund.FinishDate = finishDate;

                // Shift details come from the current BusinessConsts.Shift at save time, not from
                // the source order.
                refund.ShiftId = BusinessConsts.Shift.Id;
                refund.ShiftNo = BusinessConsts.Shift.No;
                refund.ShiftName = BusinessConsts.Shift.Name;
                if (refund.Promotions.Count > 0)
                {
                    foreach (var item in refund.Promotions)
                    {
                        item.FinishDate = finishDate;
                    }
                }

                foreach (var item in refund.Items)
                {
                    item.FinishDate = finishDate;
                    
                    // Flavors and ItemPayList may be null and are checked for it. Item Promotions
                    // must be non-null, because its Count is read without a check.
                    if (item.Flavors != null && item.Flavors.Count > 0)
                    {
                        foreach (var flavor in item.Flavors)
                        {
                            flavor.FinishDate = finishDate;
                        }
                    }
                    if (item.Promotions.Count > 0)
                    {
                        foreach (var promotion in item.Promotions)
                        {
                            promotion.FinishDate = finishDate;
                        }
                    }

                    if (item.ItemPayList != null && item.ItemPayList.Count > 0)
                    {
                        item.ItemPayList.ForEach(x=>x.FinishDate=finishDate);
                    }
                }

                foreach (var pay in refund.Pays)
                {
                    pay.FinishDate = finishDate;
                }
                // The snapshot file is written before any database work. The catch block writes it
                // again with the extra true argument.
                WriteOrder2File(refund.Id, JsonUtils.Serialize(refund));

                // Every insert runs inside this one lambda passed to ExecuteForTran and is
                // awaited. A throw from any insert reaches the catch below.
                await ExecuteForTran((db) =>
                {
                    // The header row is inserted first, then order promotions, then each item's
                    // flavors, promotions and item pays, and only then the items and pays
                    // themselves.
                    db.Insert(refund);
                    if (refund.Promotions.Count > 0)
                    {
                        db.InsertAll(refund.Promotions);
                    }
                    foreach (var item in refund.Items)
                    {
                        if (item.Flavors != null && item.Flavors.Count > 0)
                        {
                            db.InsertAll(item.Flavors);
                        }
                        if (item.Promotions.Count > 0)
                        {
                            db.InsertAll(item.Promotions);
                        }
                        if (item.ItemPayList != null && item.ItemPayList.Count > 0)
                        {
                            db.InsertAll(item.ItemPayList);
                        }
                    }
                    db.InsertAll(refund.Items);
                    db.InsertAll(refund.Pays);
                    // 处理退货单 无小票情况之后的保存情况
                    if (source != null)
                    {
                        // Source rows use InsertOrReplace, so the caller's in-memory state of the
                        // original order's items, item pays, pays and header replaces any rows
                        // with the same key, or is inserted if absent.
                        foreach (var item in source.Items)
                        {
                            db.InsertOrReplace(item);
                            if (item.ItemPayList != null && item.ItemPayList.Count > 0)
                            {
                                foreach (var payItem in item.ItemPayList)
                                {
                                    db.InsertOrReplace(payItem);
                                }
                            }
                        }
                        foreach (var pay in source.Pays)
                        {
                            db.InsertOrReplace(pay);
                        }
                        db.InsertOrReplace(source);
                    }
                });
                // This flag is set only after the database lambda finishes without throwing.
                BusinessConsts.UploadData4Order = true;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged and not rethrown. The caller sees
                // only the true return value.
                isException = true;
                WriteOrder2File(refund.Id, JsonUtils.Serialize(refund), true);
                LogUtil.Error(ex, "订单保存异常");
            }

            return isException;
        }
        #endregion

        #region PLUS会员判断

        /// <summary>
        /// Returns true only when member is non-null, PlusEndDateStr is non-empty and calTime is on
        /// or before the parsed end. For example, a date-only string parses to midnight, so a
        /// calTime later that same day returns false. Convert.ToDateTime throws on a string it
        /// cannot parse.
        /// </summary>
        public bool CheckPlusMemberDate(Member member, DateTime calTime)
        {
            var result = false;
            if (member == null)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(member.PlusEndDateStr))
            {
                DateTime plusEndDate = Convert.ToDateTime(member.PlusEndDateStr);
                if (calTime.CompareTo(plusEndDate) <= 0)
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false when ProductExt is missing, PlusPrice is 0, or the current local time lies
        /// outside ValidStartDate..ValidendDate inclusive. Otherwise it returns true. The time used
        /// is DateTime.Now, not a passed-in value.
        /// </summary>
        public bool CheckPlusProductDate(OrderItem order)
        {
            var result = true;
            if (order.ProductExt == null)
            {
                return false;
            }

            if (order.ProductExt.PlusPrice == 0)
            {
                return false;
            }

            DateTime today = DateTime.Now;
            DateTime validStartDate = Convert.ToDateTime(order.ProductExt.ValidStartDate);
            DateTime validendDate = Convert.ToDateTime(order.ProductExt.ValidendDate);
            if (today.CompareTo(validStartDate) < 0 || today.CompareTo(validendDate) > 0)
            {
                return false;
            }

            return result;
        }
        #endregion
        #region 业务应用方法
        /// <summary>
        /// levelDiscountWay picks one of five price fields: 1 gives VipPrice, 5 to 8 give VipPrice2
        /// to VipPrice5. Any other value, or a selected price of 0, leaves nothing to apply and
        /// returns false.
        /// </summary>
        public bool ApplyVipPrice(OrderItem item, MemberLevel memberLevel, int levelDiscountWay)
        {
            bool isApply = false;
            decimal vipPriceDiscount = 0;
            switch (levelDiscountWay)
            {
                case 1:
                    vipPriceDiscount = item.VipPrice;
                    break;
                case 5:
                    vipPriceDiscount = item.VipPrice2;
                    break;
                case 6:
                    vipPriceDiscount = item.VipPrice3;
                    break;
                case 7:
                    vipPriceDiscount = item.VipPrice4;
                    break;
                case 8:
                    vipPriceDiscount = item.VipPrice5;
                    break;
            }
            if (vipPriceDiscount == 0)
            {
                return isApply;
            }

            // Applies only when strictly below the current Price, and then clears every existing
            // promotion on the item. Example: VipPrice2 8, Price 10, MinPrice 9 gives a
            // BargainPrice of 9.
            if (vipPriceDiscount < item.Price)
            {
                item.Promotions.Clear();
                if (vipPriceDiscount < item.MinPrice)
                {
                    vipPriceDiscount = item.MinPrice;
                }

                // The new promotion is marked OFFLINE and Enabled = false, and its Reason carries
                // the member level's name.
                PromotionItem promotion = PromotionBusiness.NewPromotion(item, PromotionType.会员等级优惠);
                promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                promotion.Reason = $"会员等级优惠<{memberLevel.Name}>";
                promotion.BargainPrice = vipPriceDiscount;
                promotion.Enabled = false;
                item.Promotions.Add(promotion);
                isApply = true;
            }
            return isApply;
        }

        /// <summary>
        /// Unlike ApplyVipPrice this uses &lt;=, so a PLUS price equal to Price still replaces all
        /// promotions. A PlusPrice of 0 is not rejected here; it passes and is raised to MinPrice.
        /// CheckPlusProductDate is the method that returns false for it. member must be non-null,
        /// because its Name is read.
        /// </summary>
        public bool ApplyPlusPrice(OrderItem item, Member member)
        {
            bool isApply = false;
            decimal vipPriceDiscount = 0;
            if (item.ProductExt == null)
            {
                return false;
            }

            vipPriceDiscount = item.ProductExt.PlusPrice;
            if (vipPriceDiscount <= item.Price)
            {
                item.Promotions.Clear();
                if (vipPriceDiscount < item.MinPrice)
                {
                    vipPriceDiscount = item.MinPrice;
                }

                PromotionItem promotion = PromotionBusiness.NewPromotion(item, PromotionType.PLUS会员价优惠);
                promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                promotion.Reason = $"PLUS会员价优惠<{member.Name}>";
                promotion.BargainPrice = vipPriceDiscount;
                promotion.Enabled = false;
                item.Promotions.Add(promotion);
                isApply = true;
            }
            return isApply;
        }

        /// <summary>
        /// BatchPrice is used with no zero check. Example: BatchPrice 0, Price 10, MinPrice 6
        /// yields a promotion with BargainPrice 6.
        /// </summary>
        public bool ApplyVipBatchPrice(OrderItem item, MemberLevel memberLevel)
        {
            bool isApply = false;
            decimal vipBatchPriceDiscount = item.BatchPrice;
            if (vipBatchPriceDiscount < item.Price)
            {
                item.Promotions.Clear();
                if (vipBatchPriceDiscount < item.MinPrice)
                {
                    vipBatchPriceDiscount = item.MinPrice;
                }

                PromotionItem promotion = PromotionBusiness.NewPromotion(item, PromotionType.会员等级优惠);
                promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                promotion.Reason = $"会员等级优惠<{memberLevel.Name}>";
                promotion.BargainPrice = vipBatchPriceDiscount;
                promotion.Enabled = false;
                item.Promotions.Add(promotion);
                isApply = true;
            }
            return isApply;
        }

        /// <summary>
        /// The discount factor comes from ToCalculateDiscount of the level's Discount. It is
        /// replaced by the first CategoryDiscountList entry whose CategoryId matches the item,
        /// unless that entry computes to 0, in which case the level factor stays.
        /// </summary>
        public bool ApplyVipPriceDiscount(OrderItem item, MemberLevel memberLevel)
        {
            bool isApply = false;
            Decimal discount = ToCalculateDiscount(memberLevel.Discount);
            Decimal categoryDiscount = 0;
            if (memberLevel.CategoryDiscountList != null)
            {
                var categoryDis = memberLevel.CategoryDiscountList.FirstOrDefault(x => x.CategoryId == item.CategoryId);
                if (categoryDis != null)
                {
                    categoryDiscount = ToCalculateDiscount(categoryDis.Discount);
                }
            }

            if (categoryDiscount != 0)
            {
                discount = categoryDiscount;
            }

            // A zero VipPrice is overwritten with SalePrice on the item itself, so the change
            // persists after this call.
            if (item.VipPrice == 0)
            {
                item.VipPrice = item.SalePrice;
            }
            // Example: VipPrice 20 and a factor of 0.9 give 18 before rounding. That is applied
            // only if it is below the current Price.
            decimal vipPriceDiscount = ToRound(item.VipPrice * discount);
            if (vipPriceDiscount < item.Price)
            {
                // isVipPrice true makes best-of mode recompute from VipPrice rather than
                // SalePrice.
                isApply = ApplyVipFoldUpDiscount(item, memberLevel, ref vipPriceDiscount, discount, true);
            }
            return isApply;
        }
        
        /// <summary>
        /// Chooses the factor the same way as ApplyVipPriceDiscount, but bases the discount on the
        /// item's current Price instead of VipPrice.
        /// </summary>
        public bool ApplySalePriceDiscount(OrderItem item, MemberLevel memberLevel)
        {
            bool isApply = false;
            Decimal discount = ToCalculateDiscount(memberLevel.Discount);
            Decimal categoryDiscount = 0;
            if (memberLevel.CategoryDiscountList != null)
            {
                var categoryDis = memberLevel.CategoryDiscountList.FirstOrDefault(x => x.CategoryId == item.CategoryId);
                if (categoryDis != null)
                {
                    categoryDiscount = ToCalculateDiscount(categoryDis.Discount);
                }
            }

            if (categoryDiscount != 0)
            {
                discount = categoryDiscount;
            }
            // 如果商品已经参与促销则先取消促销再参与会员优化
            if (item.AttendPromotions != null && item.AttendPromotions.Any())
            {
                // If none of the item's AttendPromotions plans already appears among its
                // Promotions, CalculateItem is called with the first AttendPromotions entry before
                // the member discount is computed.
                List<string>? attentPromotionList = item.AttendPromotions?.Select(c => c.PromotionPlan!).ToList();
                List<string>? itemPromotionList = item.Promotions?.Select(c => c.PromotionPlan!).ToList();
                bool isFind = false;
                if (attentPromotionList != null)
                {
                    foreach (var attentPromotion in attentPromotionList)
                    {
                        if (itemPromotionList!=null&&itemPromotionList.Contains(attentPromotion))
                        {
                            isFind = true;
                            break;
                        }
                    }
                }
                if (!isFind)
                {
                    CalculateItem(item,item.AttendPromotions?.FirstOrDefault()); 
                }
            }
            // Uses item.Price as it stands after the step above.
            decimal vipPriceDiscount = ToRound(item.Price * discount);
            if (vipPriceDiscount < item.Price)
            {
                // isVipPrice is left false here, so best-of mode recomputes from SalePrice.
                isApply = ApplyVipFoldUpDiscount(item, memberLevel, ref vipPriceDiscount, discount);
            }
            return isApply;
        }

        /// <summary>
        /// Always adds exactly one member-level promotion and returns true. Because
        /// vipPriceDiscount is passed by ref, the caller's variable ends up holding the final
        /// BargainPrice.
        /// </summary>
        private static bool ApplyVipFoldUpDiscount(OrderItem item, MemberLevel memberLevel, ref decimal vipPriceDiscount,Decimal discount,bool isVipPrice=false)
        {
            // A missing "additionalDiscount" setting falls back to "0", which selects best-of
            // mode.
            var addDisVal = BusinessDataCache.Cache.GetLineSystemSet(LineSystemSetGroupEnum.System.ToString(),"additionalDiscount")??"0";
            // 1: 内外叠加  ，0：取优
            if (addDisVal == "1")
            {
                // 叠加：先删掉之前的会员等级优惠,再次叠加
                item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.会员等级优惠);
            }
            else
            {
                //取优：清除需要重新计算会员等级优惠
                item.Promotions.Clear();
                // Example: SalePrice 10, Price already 8 from another promotion, factor 0.9.
                // Stacking keeps the other promotions and a BargainPrice of 7.2 before rounding.
                // Best-of clears them and gives 9.
                decimal original = isVipPrice ? item.VipPrice : item.SalePrice;
                vipPriceDiscount = ToRound(original * discount);
            }

            // Whichever branch ran, the result is raised to MinPrice when it falls below it.
            if (vipPriceDiscount < item.MinPrice)
            {
                vipPriceDiscount = item.MinPrice;
            }

            PromotionItem promotion = PromotionBusiness.NewPromotion(item, PromotionType.会员等级优惠);
            promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
            promotion.Reason = $"会员等级优惠<{memberLevel.Name}>";
            promotion.BargainPrice = vipPriceDiscount;
            promotion.Enabled = false;
            item.Promotions.Add(promotion);
            return true;
        }
        #endregion

        #region 数量加

        /// <summary>
        /// 正常数量加
        /// 套餐数量加
        /// </summary>
        /// <param name="orderItem"></param>
        public List<OrderItem> QuantityPlus(OrderObject orderObject, OrderItem orderItem)
        {
            // The returned list holds the main item plus any bundle detail rows that changed. It
            // is left as collected so far if an exception occurs.
            var result = new List<OrderItem>();
            try
            {
                // One is added to the magnitude, and the sign follows the action. Example:
                // Stockout with -2 becomes -3; a normal item with 2 becomes 3.
                var absQuantity = Math.Abs(orderItem.Quantity) + 1;

                if (orderItem.CashierAction == CashierAction.Stockout)
                {
                    orderItem.Quantity = 0 - absQuantity;
                }
                else
                {
                    orderItem.Quantity = absQuantity;
                }

                result.Add(orderItem);
                // orderItem must be in orderObject.Items. An index of -1 makes the indexer throw,
                // which is caught and logged, and by then Quantity has already been changed.
                var itemIndex = orderObject.Items.IndexOf(orderItem);
                orderObject.Items[itemIndex] = orderItem;

                #region 存在的套包明细

                // For a bundle master row, every detail row with the same ProductId is rescaled
                // from the master quantity. Example: master 3, SuitQuantity 2, SuitAddPrice 1.5
                // gives Quantity 6 and SuitAmount 4.5, both negative for Stockout.
                if (orderItem.RowType == OrderRowType.捆绑主)
                {
                    var suitItems = orderObject.Items.FindAll(f =>
                        f.ProductId == orderItem.ProductId &&
                        f.RowType == OrderRowType.捆绑明);
                    foreach (var suitItem in suitItems)
                    {
                        suitItem.SuitAmount = ToRound(orderItem.Quantity * suitItem.SuitAddPrice);
                        suitItem.Quantity = orderItem.Quantity * suitItem.SuitQuantity;
                        var suitItemIndex = orderObject.Items.IndexOf(suitItem);
                        orderObject.Items[suitItemIndex] = suitItem;
                        result.Add(suitItem);
                    }
                }

                #endregion 存在的套包明细
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and the partial result is still returned.
                LogUtil.Error(ex, "数量加操作发生异常");
            }

            return result;
        }
        #endregion

        #region 获取可快捷现金支付的付款列表
        /// <summary>
        /// Returns null when the cache has no PayTypes. Otherwise it returns a new list holding
        /// only the entries with FrontFlag 1, leaving the cached list unchanged.
        /// </summary>
        public static List<PayMode>? GetEnableForePayMode()
        {
            List<PayMode>? payTypes = BusinessDataCache.Cache.PayTypes;
            if (payTypes != null)
            {
                payTypes = payTypes.Where(x => x.FrontFlag == 1).ToList();
            }

            return payTypes;
        }
        #endregion

        #region 检查数据权限 不允许销售
        /// <summary>
        /// Reads three permission lists keyed "1", "2" and "3". A null or empty list places no
        /// restriction. The first failing check returns false with its message; if all pass, it
        /// returns true and an empty message.
        /// </summary>
        public Tuple<bool, string> CheckDataAuth(ProductExt product)
        {
            // 品牌的权限校验
            var brand = BusinessDataCache.Cache.WorkerDataAuth("1");
            // 分类的权限校验
            var category = BusinessDataCache.Cache.WorkerDataAuth("2");
            // 商品的权限校验
            var productAuth = BusinessDataCache.Cache.WorkerDataAuth("3");
            if (brand!=null&&brand.Any() && brand.FirstOrDefault(x => x==product.BrandId)==null)
            {
                return new Tuple<bool, string>(false, $"当前登录员工没有操作品牌[{product.BrandName}]下所属商品[{product.Name}]的权限，不允许销售！");
            }

            if (category!=null&&category.Any())
            {
                // The product's category must be found in Catgories by Path containing its
                // CategoryId, because selfCategory is dereferenced next. Access is allowed when
                // any permitted entry is contained in that Path.
                var selfCategory = BusinessDataCache.Cache.Catgories!.FirstOrDefault(c => c.Path.Contains(product.CategoryId));
                if (category.FirstOrDefault(x => selfCategory!.Path.Contains(x))==null)
                {
                    return new Tuple<bool, string>(false, $"当前登录员工没有操作分类[{product.CategoryName}]下所属商品[{product.Name}]的权限，不允许销售！");
                }
            }

            if (productAuth!=null&&productAuth.Any() && productAuth.FirstOrDefault(x=>x==product.Id)==null)
            {
                return new Tuple<bool, string>(false, $"当前登录员工没有操作商品[{product.Name}]的权限，不允许销售！");
            }

            return new Tuple<bool, string>(true, "");
        }
        #endregion
        
        #region 刷新挂单信息

        /// <summary>
        /// Returns the row count of pos_order_temp.
        /// </summary>
        public async Task<int> UpdateGdNum() => await this.ExecuteScalar<int>("select count(1) from pos_order_temp");

        #endregion
        #region 打印标签

        /// <summary>
        /// Queues a label only when the item's LabelPrintFlag is non-zero, the order is a StockIn
        /// and EnablePrintPackageLabel is on. The queue receives the enum paired with the item
        /// itself.
        /// </summary>
        public void PrintItemLabel(OrderObject order, OrderItem item)
        {
            if (item.LabelPrintFlag == 0)
            {
                return;
            }
            if (order.CashierAction == CashierAction.StockIn&&BusinessConsts.EnablePrintPackageLabel)
            {
                PrinterQueue.Instance.Enqueue(new Tuple<PrintTicketEnum, object>(PrintTicketEnum.包装价签,
                    item));
            }
        }

        #endregion
        #region 获取称重商品累计

        /// <summary>
        /// Sums Quantity over WeightContinueItems that have WeightFlag 1 and Steelyard weighing.
        /// When item is itself such an item, rows with its Id are left out. Example: rows 1.2 and
        /// 0.8, with item being the 0.8 row, give 1.2.
        /// </summary>
        public decimal GetWeightProductTotalQuantity(OrderObject orderObject, OrderItem item = null)
        {
            if (item != null && item.WeightFlag == 1 && item.WeightWay == ProductWeightWay.Steelyard)
            {
                LogUtil.Info("===>"+ orderObject.WeightContinueItems.Count.ToString());
                return orderObject.WeightContinueItems.FindAll(x => x.WeightFlag == 1 && x.WeightWay == ProductWeightWay.Steelyard && x.Id != item.Id).Sum(x=>x.Quantity);
            }
            return orderObject.WeightContinueItems.FindAll(x => x.WeightFlag == 1 && x.WeightWay == ProductWeightWay.Steelyard).Sum(x=>x.Quantity);
        }

        #endregion
        #region 判断是否能向广客通传输订单总金额（5元以上前7天内是否有订单）

        /// <summary>
        /// 判断前7天内是否有订单（5元以上）
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CanSendTotalAmountToGuestShow()
        {
            // Once computed, the answer stays in the field and later calls return it without
            // querying again.
            if (_canSendTotalAmountToGuestShow.HasValue)
            {
                return _canSendTotalAmountToGuestShow.Value;
            }
            // AddDays(-6) on today's date gives a seven-day window that includes today, and
            // finishDate is compared against a 'yyyy-MM-dd' string. Only the count of returned
            // rows matters.
            var sql =
                $"select OrderNo from pos_order_pay where finishDate>='{DateTime.Now.Date.AddDays(-6).ToString("yyyy-MM-dd")}' and paidAmount>=5 and [no] in ('05','04')";
            var list = await Query<int>(sql);
            if (list.Count >= 1)
            {
                _canSendTotalAmountToGuestShow = true;
            }
            else
            {
                // With no matching pay rows, the answer falls back to the store config's
                // EnableGuestShow.
                StoreConfigResponse? config = await StoreBusiness.GetStoreConfigFromCache();
                if (config == null)
                {
                    // A null config returns false without caching or setting IsUseVelviNix, so the
                    // next call repeats the whole check.
                    return false;
                }

                //config.EnableGuestShow == 1  表示为开启
                if (config.EnableGuestShow == 1)
                {
                    _canSendTotalAmountToGuestShow = true;
                }
                else
                {
                    _canSendTotalAmountToGuestShow = false;
                }
            }
            // IsUseVelviNix is set to the same value that is cached and returned.
            BusinessConsts.IsUseVelviNix = _canSendTotalAmountToGuestShow!.Value;

            return _canSendTotalAmountToGuestShow!.Value;
        }

        #endregion

        #region 计算条形码的最后检验位

        /// <summary>
        /// Digits at even indexes are summed once and digits at odd indexes are weighted by 3. For
        /// twelve digits this is the EAN-13 check digit. Example: "123456789012" gives 26 + 22×3 =
        /// 92, and 10 - 2 = 8.
        /// </summary>
        public int CalculateEAN13LastNum(string inputVal)
        {
            // A non-digit character makes int.Parse throw; that is logged and this initial 9 is
            // returned.
            int result = 9;
            try
            {
                List<int> oddArray = new List<int>();
                List<int> evenArray = new List<int>();
                for (var k = 0; k <= inputVal.Length - 1; k++)
                {
                    if (k % 2 == 0)
                    {
                        oddArray.Add(int.Parse(inputVal[k].ToString()));
                    }
                    else
                    {
                        evenArray.Add(int.Parse(inputVal[k].ToString()));
                    }
                }
                //要生成的数 = 10-(奇数位数字之和+偶数位数字之和*3) mod 10,如果要生成的数等于10、则条形码序号是0；
                result = 10 - ((oddArray.Sum() + (evenArray.Sum() * 3))) % 10;
            // A weighted sum that is a multiple of 10 gives 10, which maps to 0. An empty input
            // therefore also returns 0.
            if (result == 10)
            {
                result = 0;
            }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "生成EAN13条码的最后检验位异常");
            }
    return result;
}
#endregion

#region 检查当前称重地磅是否有打印小票
        /// <summary>
        /// True only when the cached PrinterTickets contain an entry whose PrintTicket string
        /// equals the enum member's name. A null list returns false.
        /// </summary>
        public bool EnablePrintWaterLabel()
        {
            List<PrinterTicket>? printerTickets = BusinessDataCache.Cache.PrinterTickets;
            if (printerTickets != null)
            {
                if (printerTickets.Exists(x=>x.PrintTicket == PrintTicketEnum.水吧贴杯签.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region 检查会员自动找零的开启策略
        public static Tuple<bool,SmallPayTypeEnum> GetSmallPayMode()
        {
            //会员自动化零是否开启
        var isOpenMemberSmallPay =  BusinessDataCache.Cache
                .GetLineSystemSet(LineSystemSetGroupEnum.System.ToString(), "memberAutoChangePay") == "1";
        // Cash is the default and stays when the first setting is anything but "1", including
        // missing. Member is chosen only when both settings are "1".
        var memberChangePayWay = SmallPayTypeEnum.Cash;
        if (isOpenMemberSmallPay)
        {
            //会员找零方式
            memberChangePayWay = BusinessDataCache.Cache
                .GetLineSystemSet(LineSystemSetGroupEnum.System.ToString(), "memberChangePayWay") == "1" 
                ? SmallPayTypeEnum.Member : SmallPayTypeEnum.Cash;
        }
            return new Tuple<bool,SmallPayTypeEnum>(isOpenMemberSmallPay,memberChangePayWay);
        }
        #endregion
        #region 获取订单

        /// <summary>
        /// 获取未完成的订单
        /// </summary>
        /// <returns></returns>
        public async Task<OrderObject?> GetUnFinishedOrder()
        {
            // Returns the first order whose OrderStatus is Hanging, as resolved by the base Get.
            return await Get<OrderObject>(o => o.OrderStatus == OrderStatus.Hanging);
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="isFullOrder"></param>
        /// <returns></returns>
        public async Task<OrderObject?> GetOrder(string orderId, bool isFullOrder = false, bool forceError = false)
        {
            // With isFullOrder, the order must be found, because its Items and Pays are then
            // loaded. Each item's ProductExt is matched by ProductId among the sellable products,
            // and an empty ProductExt is used when no match exists.
            var order = await Get<OrderObject>(orderId, forceError, "订单找不到");
            if (isFullOrder)
            {
                order.Items = await GetOrderItems(orderId);
                var productExts = ProductBusiness.Instance.GetPosCanSaleProduct();
                foreach (var item in order.Items)
                {
                    item.ProductExt = productExts.FirstOrDefault(x => x.Id == item.ProductId)!;
                    if (item.ProductExt == null)
                    {
                        item.ProductExt = new ProductExt();
                    }
                }
                order.Pays = await GetOrderPays(orderId);
            }

            return order;
        }
        
        /// <summary>
        /// 获取订单ItemsMap
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public Task<List<OrderItem>> GetOrderItems(string orderId)
        {
            return Query<OrderItem>(o => o.OrderId == orderId);
        }
        
        /// <summary>
        /// 获取订单列表批量获取ItemsMap
        /// </summary>
        /// <param name="orderIds"></param>
        /// <returns></returns>
        public async Task<List<OrderItem>> GetOrderItems(List<string> orderIds)
        {
            // When IsNullOrEmpty is true, an empty list is returned without running a query.
            if (orderIds.IsNullOrEmpty())
            {
                return new List<OrderItem>();
            }
            return await Query<OrderItem>(o => orderIds.Contains(o.OrderId));
        }    
        public Task<List<OrderPay>> GetOrderPays(string orderId)
        {
            return Query<OrderPay>(o => o.OrderId == orderId);
        }
        
        public async Task<List<OrderPay>> GetOrderPays(List<string> orderIds)
        {
            // Mirrors the item overload: it returns an empty list instead of querying for no ids.
            if (orderIds.IsNullOrEmpty())
            {
                return new List<OrderPay>();
            }
            return await Query<OrderPay>(o => orderIds.Contains(o.OrderId));
        }
        /// <summary>
        /// Returns the per-item pay rows stored under the given order id.
        /// </summary>
        public Task<List<OrderItemPay>> GetOrderItemPays(string orderId)
        {
            return Query<OrderItemPay>(o => o.OrderId == orderId);
        }
        #endregion
    }
}
