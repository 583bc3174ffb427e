/*
 * Runs checkout steps on an in-memory OrderObject: it adds a payment record for the rounding-off
 * (maling) amount and spreads that amount and each payment across the order lines. It also expands
 * composite products into binding rows, attaches a coupon promotion, stamps finish time and shift
 * data, and moves leftover change into a member's small-change wallet. OrderObjectCheck verifies
 * that the order totals, the payments and every non-binding line agree with one another. Binding
 * rows are skipped by the checks and by both sharing methods, so amounts are taken over parent and
 * ordinary lines only. Several methods edit the passed order in place, rerun Calculate on changed
 * lines or the whole order, and return a (success, message) tuple.
 */
namespace DALLALIN.RENRIRA.Android.Business;

using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

public partial class OrderBusiness : BaseBusiness
{

    /// <summary>
    /// 检查订单收银明细数据是否准确
    /// </summary>
    /// <param name="orderObject"></param>
    public Tuple<bool, string> OrderObjectCheck(OrderObject orderObject)
    {
        // Checks run in a fixed order and the first mismatch returns false with a message naming
        // the field; a payment whose Status is not Success fails before any amount is compared.
        OrderPay orderPayException = orderObject.Pays.FirstOrDefault(x => x.Status != (int)VoucherPayStatus.Success);
        if (orderPayException != null)
        {
            return new Tuple<bool, string>(false, string.Format("订单支付流水存在未支付记录:{0}-金额：{1}", orderPayException.Name, orderPayException.PaidAmount));
        }

        // The order's change and overpayment must each equal the plain sum over all payments, so
        // any edit to one side (as ChangeWalletAsync does) must be matched on the other.
        decimal payChangeAmount = orderObject.Pays.Sum(x => x.ChangeAmount);
        if (orderObject.ChangeAmount != payChangeAmount)
        {
            return new Tuple<bool, string>(false, "订单找零金额<changeAmount>错误");
        }

        decimal payOverAmount = orderObject.Pays.Sum(x => x.OverAmount);
        if (orderObject.OverAmount != payOverAmount)
        {
            return new Tuple<bool, string>(false, "订单溢收金额<overAmount>错误");
        }

        // The maling payment added by BuilderMalingPayMode carries PaidAmount equal to
        // MalingAmount, so it is subtracted back out: pays of 95.00 cash plus 0.50 maling give
        // 95.50, and PaidAmount must be 95.00.
        decimal payPaidAmount = orderObject.Pays.Sum(x => x.PaidAmount);
        if (orderObject.PaidAmount != (payPaidAmount - orderObject.MalingAmount))
        {
            return new Tuple<bool, string>(false, "订单实收金额<paidAmount>错误");
        }

        // Binding rows are excluded from every order-level sum here; only parent and ordinary
        // lines count toward discount, receivable and consumption totals.
        decimal itemDiscountAmount = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Binding).Sum(x => x.TotalDiscountAmount);
        if (orderObject.DiscountAmount != itemDiscountAmount)
        {
            return new Tuple<bool, string>(false, "订单优惠金额<discountAmount>错误");
        }

        // The line sum plus freight is rounded to 2 places before the exact comparison, e.g.
        // 10.005 + 5.00 becomes 15.01 with banker's-free ToRound semantics as implemented by
        // ToRound.
        decimal itemReceivableAmount = ToRound(orderObject.Items.FindAll(x => x.RowType != OrderRowType.Binding).Sum(x => x.TotalReceivableAmonut) + orderObject.FreightAmount, 2);
        if (orderObject.ReceivableAmount != itemReceivableAmount)
        {
            return new Tuple<bool, string>(false, "订单应收金额<receivableAmount>错误");
        }

        // Unlike PaidAmount, ReceivedAmount must equal the full payment sum including any maling
        // payment.
        if (orderObject.ReceivedAmount != payPaidAmount)
        {
            return new Tuple<bool, string>(false, "订单已收金额<receivedAmount>错误");
        }

        decimal itemAmount = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Binding).Sum(x => x.TotalAmount);
        if (orderObject.Amount != itemAmount)
        {
            return new Tuple<bool, string>(false, "订单消费金额<totalAmount>错误");
        }

        // Non-weighed quantities are summed and rounded up, while each weighed line counts as one
        // unit: quantities 1.5 and 2 give ceiling 4, plus two weighed lines gives 6. Math.Ceiling
        // moves toward positive infinity, so a negative sum such as -3.5 becomes -3.
        decimal totalQuantity = Math.Ceiling(orderObject.Items.FindAll(x => x.RowType != OrderRowType.Binding && x.WeightFlag == 0).Sum(m => m.Quantity));
        int weighItemQty = orderObject.Items.Count(x => x.RowType != OrderRowType.Binding && x.WeightFlag == 1);
        // For a Cut order the weighed-line count is negated so it adds in the same sign as the
        // other quantities.
        if (orderObject.CashierAction == CashierAction.Cut)
        {
            weighItemQty = 0 - weighItemQty;
        }
        if (orderObject.TotalQuantity != totalQuantity + weighItemQty)
        {
            return new Tuple<bool, string>(false, "订单商品总数<totalQuantity>错误");
        }

        // ItemCount is compared against all rows, binding rows included, unlike the sums above.
        if (orderObject.ItemCount != orderObject.Items.Count)
        {
            return new Tuple<bool, string>(false, "订单商品明细行数<itemCount>错误");
        }

        // 商品明细
        foreach (var itemInfo in orderObject.Items)
        {
            // Binding rows carry no checked amounts of their own; only their parents are
            // validated.
            if (itemInfo.RowType == OrderRowType.Binding)
            {
                continue;
            }

            var displayName = itemInfo.ProductName + itemInfo.SpecName;
            // Line amount is price times quantity rounded to 2 places, e.g. 3.33 x 3 = 9.99; gift
            // lines are exempt from this comparison because their Amount can differ.
            decimal amount = ToRound(itemInfo.SalePrice * itemInfo.Quantity, 2);
            if (amount != itemInfo.Amount && itemInfo.JoinType != OrderItemJoinType.Gift)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<amount>错误");
            }

            decimal itemDiscountAmt;
            itemDiscountAmt = default;
            // Only the last promotion in the list counts as the line discount; earlier entries are
            // ignored here, and a line with no promotions must have a zero DiscountAmount.
            if (itemInfo.Promotions != null && itemInfo.Promotions.Any())
            {
                itemDiscountAmt = itemInfo.Promotions.LastOrDefault().DiscountAmount;
            }
            if (itemInfo.DiscountAmount != itemDiscountAmt)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<DiscountAmount>错误");
            }

            // A null Flavors list is treated as zero for all three flavor sums.
            decimal flavorAmount = itemInfo.Flavors?.Sum(m => m.Amount) ?? decimal.Zero;
            if (itemInfo.FlavorAmount != flavorAmount)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<flavorAmount>错误");
            }

            decimal flavorDisccountAmount = itemInfo.Flavors?.Sum(m => m.DiscountAmount) ?? decimal.Zero;
            if (itemInfo.FlavorDiscountAmount != flavorDisccountAmount)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<flavorDiscountAmount>错误");
            }

            decimal flavorReceivableAmount = itemInfo.Flavors?.Sum(m => m.ReceivableAmount) ?? decimal.Zero;
            if (itemInfo.FlavorReceivableAmount != flavorReceivableAmount)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<flavorReceivableAmount>错误");
            }

            // Gift amount is checked for every non-binding line, gift or not.
            decimal giftAmount = ToRound(itemInfo.GiftQuantity * itemInfo.SalePrice, 2);
            if (itemInfo.GiftAmount != giftAmount)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<giftAmount>错误");
            }

            // Receivable and total checks apply only to non-gift lines; for them receivable =
            // amount - line discount, total = amount + flavors, and total receivable = amount +
            // flavors - total discount.
            if (itemInfo.JoinType != OrderItemJoinType.Gift)
            {
                if (itemInfo.ReceivableAmount != amount - itemDiscountAmt)
                {
                    return new Tuple<bool, string>(false, "商品" + displayName + "<receivableAmount>错误");
                }

                if (itemInfo.TotalAmount != amount + flavorAmount)
                {
                    return new Tuple<bool, string>(false, "商品" + displayName + "<totalAmount>错误");
                }

                if (itemInfo.TotalReceivableAmonut != amount + flavorAmount - itemInfo.TotalDiscountAmount)
                {
                    return new Tuple<bool, string>(false, "商品" + displayName + "<totalReceivableAmonut>错误");
                }
            }

            // Total discount is line discount plus flavor discount and, unlike the checks above,
            // applies to gift lines too.
            if (itemInfo.TotalDiscountAmount != itemDiscountAmt + flavorDisccountAmount)
            {
                return new Tuple<bool, string>(false, "商品" + displayName + "<totalDiscountAmount>错误");
            }
        }

        // Reaching here means every order-level and line-level check matched.
        return new Tuple<bool, string>(true, "校验通过");
    }

    /// <summary>
    /// 订单抹零 并执行抹零分摊
    /// </summary>
    /// <param name="orderObject"></param>
    /// <returns></returns>
    public Tuple<bool, string> BuilderMalingPayMode(OrderObject orderObject)
    {
        // Nothing is added when MalingAmount is zero; the method still reports success.
        if (orderObject.MalingAmount != decimal.Zero)
        {
            // A maling payment whose StatusDesc is not the hand-entered marker causes a skip, so
            // repeated calls add at most one such payment; a hand-entered one does not block
            // adding another.
            if (orderObject.Pays != null && orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_MALING && x.StatusDesc != BusinessConsts.PAYMODE_MALING_HAND))
            {
                return new Tuple<bool, string>(true, "已存在抹零支付方式，跳过本次执行");
            }

            // When no configured maling pay mode is found, a default with code
            // PAYMODE_CODE_MALING, name 抹零 and both flags 0 is used.
            PayMode malingPayModeDB = GetMalingPayMode();
            if (malingPayModeDB == null)
            {
                malingPayModeDB = new PayMode { No = BusinessConsts.PAYMODE_CODE_MALING, Name = "抹零", IncomeFlag = 0, PointFlag = 0 };
            }
            // The new payment is marked Success with PaidAmount equal to MalingAmount, which is
            // what OrderObjectCheck subtracts back out of the paid total; OrderNo continues after
            // the existing payments.
            OrderPay orderPayInfo = new OrderPay()
            {
                Id = SnowFlakeUtil.GetId().ToString(),
                TenantId = BusinessDataCache.Cache.Authc.TenantId,
                TradeNo = orderObject.TradeNo,
                OrderId = orderObject.Id,
                OrderNo = orderObject.Pays.Count + 1,
                No = malingPayModeDB.No,
                Name = malingPayModeDB.Name,
                Amount = orderObject.MalingAmount,
                InputAmount = orderObject.MalingAmount,
                PaidAmount = orderObject.MalingAmount,
                OverAmount = 0.00m,
                ChangeAmount = 0.00m,
                PlatformDiscount = 0.00m,
                PlatformPaid = 0.00m,
                PayNo = null,
                Status = (int)VoucherPayStatus.Success,
                PayTime = DateTimeUtil.GetNowFormat(),
                IncomeFlag = malingPayModeDB.IncomeFlag,
                PointFlag = malingPayModeDB.PointFlag,
                ShiftId = BusinessConsts.Shift.Id,
                ShiftNo = BusinessConsts.Shift.No,
                ShiftName = BusinessConsts.Shift.Name,
                CreateUser = BusinessConsts.Worker.No,
                CreateDate = DateTimeUtil.GetNowFormat()
            };
            // The payment is appended first so that Calculate sees it when recomputing the order.
            orderObject.Pays.Add(orderPayInfo);
            Calculate(orderObject);
        }
        return new Tuple<bool, string>(true, "处理成功");
    }

    /// <summary>
    /// 支付方式分摊
    /// </summary>
    /// <param name="orderObject"></param>
    /// <returns></returns>
    public Tuple<bool, string> BuilderItemPayShared(OrderObject orderObject)
    {

        var requireRes = new Tuple<bool, string>(false, "初始错误");
        try
        {

            // Only payments not yet referenced by any line's ItemPayList (matched by PayId) are
            // shared, so rerunning the method does not split the same payment twice.
            var payList = orderObject.Pays.FindAll(x => !orderObject.Items.Exists(
                                                     y => y.ItemPayList.Exists(
                                                              z => z.PayId == x.Id)));
            if (payList != null && payList.Count > 0)
            {
                foreach (var payInfo in payList)
                {
                    // payRemainAmount stays fixed at the payment's PaidAmount for the whole loop;
                    // residualAmount accumulates what has been handed out so far.
                    decimal payRemainAmount = payInfo.PaidAmount;
                    decimal residualAmount = decimal.Zero;
                    // The base for ratios is each non-binding line's receivable still unshared,
                    // taken once per payment before this payment's shares are added, so every
                    // line's ratio uses the same denominator.
                    decimal totalReceivableAmonut = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Binding).Sum(x => x.TotalReceivableAmonut - x.ItemPayList.Sum(y => y.ShareAmount));
                    int i = 0;
                    foreach (var itemInfo in orderObject.Items)
                    {
                        i++;
                        if (itemInfo.RowType == OrderRowType.Binding)
                        {
                            continue;
                        }

                        // A line's weight is its receivable minus shares it already holds from
                        // earlier payments.
                        decimal itemRemainingAmount = itemInfo.TotalReceivableAmonut - itemInfo.ItemPayList.Sum(x => x.ShareAmount);
                        decimal shareAmount;
                        OrderItemPay orderItemPay;
                        shareAmount = default;
                        // The remainder is forced onto the last non-binding line of Items, so
                        // rounding leftovers are always assigned even when binding rows come
                        // last.
                        if (itemInfo == orderObject.Items.FindLast(x => x.RowType != OrderRowType.Binding))
                        {
                            // Example: a 10.00 payment over three lines each with 1.00 remaining
                            // gives 3.33, 3.33 and then 10.00 - 6.66 = 3.34 on the last line, so
                            // the shares always sum to the payment.
                            shareAmount = payRemainAmount - residualAmount;
                        }
                        else if (totalReceivableAmonut != decimal.Zero)
                        {
                            //  (余额支付 * 自身剩余应收 / 自身总量应收金额剩余)
                            var shareRatio = itemRemainingAmount / totalReceivableAmonut;
                            // Each non-last share is rounded to 2 places; the rounding differences
                            // end up in the last line's remainder.
                            shareAmount = DecimalUtils.ToRound(payRemainAmount * shareRatio, 2);
                        }
                        else
                        {
                            // When nothing is left unshared, non-last lines get nothing and the
                            // whole payment falls to the last non-binding line.
                            shareAmount = decimal.Zero;
                        }

                        // Zero shares create no OrderItemPay record.
                        if (shareAmount != decimal.Zero)
                        {
                            orderItemPay = new OrderItemPay()
                            {
                                Id = SnowFlakeUtil.GetId().ToString(),
                                TenantId = payInfo.TenantId,
                                OrderId = payInfo.OrderId,
                                TradeNo = payInfo.TradeNo,
                                PayId = payInfo.Id,
                                ItemId = itemInfo.Id,
                                No = payInfo.No,
                                Name = payInfo.Name,
                                ProductId = itemInfo.ProductId,
                                SpecId = itemInfo.SpecId,
                                CouponId = payInfo.CouponId,
                                CouponNo = payInfo.CouponNo,
                                SourceSign = payInfo.SourceSign,
                                CouponName = payInfo.CouponName,
                                FaceAmount = payInfo.FaceAmount,
                                ShareAmount = shareAmount,
                                ShareCouponLeastCost = decimal.Zero,
                                RefundAmount = decimal.Zero
                            };
                            itemInfo.ItemPayList.Add(orderItemPay);
                            residualAmount += shareAmount;
                        }
                    }
                }
            }

            // Every line, binding rows included, is recalculated after sharing, even when no
            // payment needed sharing.
            foreach (var itemInfo in orderObject.Items)
            {
                Calculate(itemInfo, false);
            }
            requireRes = new Tuple<bool, string>(true, "分摊完成");
        }
        catch (Exception ex)
        {
            // Shares added before the exception stay on the lines; only the result and log reflect
            // the failure.
            requireRes = new Tuple<bool, string>(false, "支付方式分摊发生异常");
            LogUtil.Error(ex, "支付方式分摊异常");
        }
        return requireRes;
    }

    /// <summary>
    /// 抹零分摊
    /// </summary>
    /// <param name="orderObject"></param>
    /// <returns></returns>
    public Tuple<bool, string> BuilderMalingShared(OrderObject orderObject)
    {
        try
        {
            // Maling is spread by adding a ManualMaling promotion to lines, largest
            // ReceivableAmount first, until the amount is used up.
            if (orderObject.MalingAmount != decimal.Zero)
            {
                var itemList = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Binding).OrderByDescending(x => x.ReceivableAmount);
                decimal remainAmount = orderObject.MalingAmount;

                foreach (var itemInfo in itemList)
                {
                    decimal discountAmount;
                    discountAmount = default;
                    // A zero or negative remainder skips the switch and is put on the current line
                    // in full.
                    if (remainAmount > decimal.Zero)
                    {
                        switch (orderObject.CashierAction)
                        {
                            case CashierAction.Collect:
                                // 此项应收-抹零金额 >= 0 或者此项金额小于分摊金额 全额分摊
                                if (itemInfo.ReceivableAmount - remainAmount >= decimal.Zero)
                                {
                                    discountAmount = remainAmount;
                                }
                                else if (itemInfo.ReceivableAmount > decimal.Zero)
                                {
                                    discountAmount = itemInfo.ReceivableAmount;
                                }
                                break;
                            case CashierAction.Cut:
                                // 此项应收-抹零金额 <= 0 或者此项金额大于分摊金额 全额分摊
                                if (itemInfo.ReceivableAmount - remainAmount <= decimal.Zero)
                                {
                                    discountAmount = remainAmount;
                                }
                                else if (itemInfo.ReceivableAmount < decimal.Zero)
                                {
                                    discountAmount = itemInfo.ReceivableAmount;
                                }
                                break;
                        }
                    }
                    else
                    {
                        discountAmount = remainAmount;
                    }
                    // remainAmount drops by what this line took; a line that took nothing leaves
                    // it unchanged.
                    remainAmount -= discountAmount;

                    // The promotion is built for every line visited but is attached only when its
                    // discount is non-zero, and it is stored with Enabled false.
                    PromotionItem promotionItemInfo = PromotionBusiness.NewPromotion(itemInfo, PromotionType.ManualMaling);
                    promotionItemInfo.Reason = PromotionType.ManualMaling.ToString();
                    promotionItemInfo.DiscountAmount = discountAmount;
                    promotionItemInfo.Enabled = false;
                    if (discountAmount != decimal.Zero)
                    {
                        // AttendPromotions is reset before Calculate so the line is recomputed
                        // with the new maling promotion in its Promotions list.
                        itemInfo.Promotions.Add(promotionItemInfo);
                        itemInfo.AttendPromotions = new List<PromotionItem>();
                        Calculate(itemInfo, false);
                    }
                    // Lines after the one that empties the remainder get no maling promotion.
                    if (remainAmount == decimal.Zero)
                    {
                        //分摊完成
                        break;
                    }
                }
                // The order is recalculated even when some maling could not be placed, before the
                // failure is reported.
                Calculate(orderObject);
                if (remainAmount != decimal.Zero)
                {
                    LogUtil.Error(string.Format("订单<{0}>抹零分摊失败", orderObject.TradeNo));
                    return new Tuple<bool, string>(false, "抹零分摊失败");
                }
            }
        }
        catch (Exception ex)
        {
            // After a caught exception control reaches the final return, so the result is (true,
            // 处理成功) in that case as well.
            LogUtil.Error(ex, "抹零分摊异常");
        }
        return new Tuple<bool, string>(true, "处理成功");
    }

    /// <summary>
    /// 添加绑定商品明细
    /// </summary>
    /// <param name="orderObject"></param>
    private Tuple<bool, string> AddBindingItems2Order(OrderObject orderObject)
    {
        // Binding rows are collected in a separate list and appended after the loop, since adding
        // to Items while enumerating it with foreach would throw.
        List<OrderItem> orderItemBindingList = new List<OrderItem>();
        foreach (var itemInfo in orderObject.Items)
        {
            // Composite and assembly products become Group rows whether or not they have a binding
            // list.
            if (itemInfo.ProductType == (int)ProductType.Composite || itemInfo.ProductType == (int)ProductType.Assembly)
            {
                itemInfo.RowType = OrderRowType.Group;
                // Each binding detail becomes a Binding row linked to the parent by ParentId and
                // sharing its Group, with suit price and amount zeroed.
                var bindItemList = itemInfo.ProductExt.BindingList;
                if (bindItemList != null && bindItemList.Count > 0)
                {
                    decimal quantity = itemInfo.Quantity;
                    foreach (var detail in bindItemList)
                    {
                        var orderItem = NewOrderItem(orderObject, detail, OrderItemJoinType.Binding);
                        orderItem.RowType = OrderRowType.Binding;
                        orderItem.SuitQuantity = detail.SlaveNum;
                        orderItem.SuitAddPrice = decimal.Zero;
                        orderItem.SuitAmount = decimal.Zero;
                        orderItem.Group = itemInfo.Group;
                        orderItem.ParentId = itemInfo.Id;
                        // Child quantity is parent quantity times SlaveNum rounded to 3 places:
                        // parent 2 with SlaveNum 1.5 gives 3.000.
                        orderItem.Quantity = ToRound(quantity * detail.SlaveNum, 3);
                        Calculate(orderItem, false);
                        orderItemBindingList.Add(orderItem);
                    }
                }
            }
        }
        // Order numbers, binding share and order totals are refreshed only when at least one
        // binding row was added.
        if (orderItemBindingList.Count > 0)
        {
            orderObject.Items.AddRange(orderItemBindingList);
            RefreshItemOrderNo(orderObject);
            CalculateBindingShare(orderObject);
            Calculate(orderObject);
        }
        return new Tuple<bool, string>(true, "处理成功");
    }

    /// <summary>
    /// 处理电子优惠券
    /// </summary>
    /// <returns></returns>
    public bool ElecCouponChargeOff(OrderObject orderInfo)
    {
        // All further changes are made on the object returned by DeepCloneByEmit, not on orderInfo
        // itself.
        OrderObject orderObject = ObjectCopyUtil.DeepCloneByEmit<OrderObject>(orderInfo);
        bool verification = true;
        try
        {
            // With no member on the order the method returns true without looking at coupons.
            if (orderObject.Member != null)
            {
                List<string> couponIdList = new List<string>();
                PromotionItem promotionItem = null;
                foreach (OrderItem item in orderObject.Items)
                {
                    // Every coupon-type promotion on every line adds its CouponId to the list, and
                    // promotionItem ends up as the last one found.
                    foreach (var item2 in item.Promotions.FindAll(x => x.PromotionType == Model.PromotionType.优惠券))
                    {
                        promotionItem = item2;
                        couponIdList.Add(item2.CouponId);
                    }
                }
                if (couponIdList.Count > 0)
                {
                    // The collected ids are serialized only for the log line.
                    string couponIds = JsonUtils.Serialize(couponIdList);
                    LogUtil.Info("订单[" + orderObject.TradeNo + "]开始核销优惠券" + couponIds);

                    // A single order-level coupon promotion is built, copying amounts and coupon
                    // fields from that last line coupon only.
                    PromotionOrder promotionOrderInfo = PromotionBusiness.NewPromotion(orderObject, Model.PromotionType.优惠券);
                    promotionOrderInfo.OnlineFlag = promotionItem.OnlineFlag;
                    promotionOrderInfo.Reason = promotionItem.Reason;
                    promotionOrderInfo.Amount = promotionItem.Amount;
                    promotionOrderInfo.DiscountRate = promotionItem.DiscountRate;
                    promotionOrderInfo.DiscountAmount = promotionItem.DiscountAmount;
                    promotionOrderInfo.Enabled = promotionItem.Enabled;
                    promotionOrderInfo.CouponId = promotionItem.CouponId;
                    promotionOrderInfo.CouponName = promotionItem.CouponName;
                    promotionOrderInfo.CouponNo = promotionItem.CouponNo;
                    orderObject.Promotions.Add(promotionOrderInfo);
                }
                else
                {
                    // A member order without any coupon promotion is logged and returns false.
                    LogUtil.Error(string.Format("订单[{0}]核销优惠券:该单没有使用优惠券", orderObject.TradeNo));
                    verification = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged with the trade number and returns false.
            LogUtil.Error(string.Format("订单[{0}]核销优惠券失败[{1}]", orderObject.TradeNo, ex.Message));
            verification = false;
        }
        return verification;
    }

    /// <summary>
    /// 临时订单补全时间数据
    /// </summary>
    /// <param name="orderObject"></param>
    private void SaveOrderDecorate(OrderObject orderObject)
    {
        // One timestamp is taken so the order and all its child records share the same FinishDate.
        string nowDate = DateTimeUtil.GetNowFormat();
        orderObject.FinishDate = nowDate;
        // Shift fields come from the current BusinessConsts.Shift, overwriting any existing values
        // on the order.
        orderObject.ShiftId = BusinessConsts.Shift.Id;
        orderObject.ShiftNo = BusinessConsts.Shift.No;
        orderObject.ShiftName = BusinessConsts.Shift.Name;
        if (orderObject.Promotions.Count > 0)
        {
            foreach (var item in orderObject.Promotions)
            {
                item.FinishDate = nowDate;
            }
        }
        // Each line takes the order's sales code and name; flavors and item payments are stamped
        // only when present, while line promotions are read without a null check.
        foreach (var item in orderObject.Items)
        {
            item.SalesCode = orderObject.SalesCode;
            item.SalesName = orderObject.SalesName;
            item.FinishDate = nowDate;
            if (item.Flavors != null && item.Flavors.Count > 0)
            {
                foreach (var item2 in item.Flavors)
                {
                    item2.FinishDate = nowDate;
                }
            }
            if (item.Promotions.Count > 0)
            {
                foreach (var item2 in item.Promotions)
                {
                    item2.FinishDate = nowDate;
                }
            }
            if (item.ItemPayList != null && item.ItemPayList.Count > 0)
            {
                foreach (var item2 in item.ItemPayList)
                {
                    item2.FinishDate = nowDate;
                }
            }
        }
        // Payments are stamped last, completing the same timestamp across the whole order.
        foreach (var item in orderObject.Pays)
        {
            item.FinishDate = nowDate;
        }
    }

    /// <summary>
    /// 找零的尾数存入会员零钱包：存入成功后从单据的找零（及现金支付的找零）中扣除，记下存入金额和存入后的零钱余额
    /// </summary>
    /// <param name="money">存入金额</param>
    /// <param name="no">会员编号</param>
    /// <param name="dto">结账的单据</param>
    /// <returns>成功时 Success 为零钱存入的应答，失败时 Error 为失败原因</returns>
    public async Task<CheckoutPayModeResult> ChangeWalletAsync(decimal money, string no, CheckoutPayModeDto dto)
    {
        var result = new CheckoutPayModeResult();
        var orderObject = dto.Order;
        // 存入失败（接口异常已记日志）时应答为 null，单据不变
        var resSmall = await MemberBusiness.Instance.MemberChangeAmountSave(orderObject.MemberId, money, orderObject.TradeNo, orderObject.MemberMobileNo);
        // On failure the error is returned in result.Error and the order's change fields are left
        // as they were.
        if (resSmall == null)
        {
            LogUtil.Error($"会员<{no}>存入会员零钱失败！");
            result.Error = new Exception("存入会员零钱失败！");
            return result;
        }

        //扣除零钱金额
        orderObject.ChangeAmount -= money;
        // Each payment with the cash code has its change cut by the full stored amount; with one
        // cash payment this keeps the sum of payment change equal to the order's change, as
        // OrderObjectCheck requires. Example: change 0.80 stored in full leaves both at 0.00.
        orderObject.Pays.ForEach(x =>
        {
            if (x.No == BusinessConsts.PAYMODE_CODE_CASH)
            {
                x.ChangeAmount -= money;
            }
        });
        // The balance after saving is the member's previous SmallChangeAmount plus the stored
        // amount, computed locally rather than read from the response.
        orderObject.SmallChangeAmount = money;
        orderObject.AftSmallAmount = orderObject.Member.SmallChangeAmount + money;
        LogUtil.Info(resSmall.Msg);
        // On success the deposit response is returned as the only element of result.Success.
        result.Success = new List<MemberSmallChangePayResponse> { resSmall };
        return result;
    }
}
