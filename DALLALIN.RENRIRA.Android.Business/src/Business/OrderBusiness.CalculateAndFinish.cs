/*
 * Computes a point-of-sale order's totals and runs it through checkout. Calculate rebuilds the
 * order-level figures from the item rows, pay records and promotions: quantities, amounts,
 * discounts, the maling amount and the member fields. OrderObjectFinished runs the finishing steps
 * in a fixed order: maling pay mode, binding items, item pay shares, an optional audit, status,
 * points, coupon charge-off and saving, followed by sound, printing and deposit handling.
 * RefreshItemOrderNo and CalculateBindingShare work on combo rows and the binding rows tied to
 * them by Group and ParentId. ToRound, a string-based rounding helper, is shared by the amount
 * calculations.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using static DALLALIN.RENRIRA.Android.Common.EnumExtensions;

namespace DALLALIN.RENRIRA.Android.Business
{
    using DALLALIN.RENRIRA.Android.Model.DataModels;
    using static DALLALIN.RENRIRA.Android.Common.EnumExtensions;


    public partial class OrderBusiness : BaseBusiness
    {
        /// <summary>
        /// Recomputes the order-level totals from Items, Pays and Promotions and overwrites the
        /// existing values, so it should run again after any row or payment change. Items and Pays
        /// are read without a null check.
        /// </summary>
        public static void Calculate(OrderObject orderObject)
        {
            // ItemCount counts every row, remark rows included.
            orderObject.ItemCount = orderObject.Items.Count;
            // Unweighed quantities are summed and rounded up, and each weighed row counts as one
            // piece. For example, unweighed quantities 1.5 and 2 give Ceiling(3.5) = 4, and two
            // weighed rows make TotalQuantity 6.
            decimal tmpTotalQuantity = Math.Ceiling(orderObject.Items.FindAll((x) => x.RowType != OrderRowType.Remark && x.WeightFlag == 0).Sum(m => m.Quantity));
            int tmpWeightRecordCount = orderObject.Items.Count(x => x.RowType != OrderRowType.Remark && x.WeightFlag == 1);
            // On a sale-back the weighed-row count is subtracted instead of added.
            if (orderObject.CashierAction == CashierAction.SALEBACK)
            {
                tmpWeightRecordCount = 0 - tmpWeightRecordCount;
            }
            orderObject.TotalQuantity = tmpTotalQuantity + tmpWeightRecordCount;
            orderObject.Amount = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Remark).Sum(m => m.TotalAmount);
            orderObject.DiscountAmount = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Remark).Sum(m => m.TotalDiscountAmount);
            // The zero check prevents a division by zero. For example, discount 12.5 on amount 100
            // gives 0.125, which ToRound with scale 2 turns into 0.13.
            orderObject.DiscountRate = orderObject.Amount == 0 ? 0 : ToRound(orderObject.DiscountAmount / orderObject.Amount, 2);
            // For example, amount 100 plus freight 5 minus discount 12.5 gives 92.50.
            orderObject.ReceivableAmount = ToRound(orderObject.Amount + orderObject.FreightAmount - orderObject.DiscountAmount, 2);
            orderObject.ReceivableRemoveCouponAmount = orderObject.Items.Sum(x => x.TotalReceivableRemoveCouponAmount);
            orderObject.OverAmount = orderObject.Pays.Sum(x => x.OverAmount);
            // Only pay records with IncomeFlag 1 count toward RealPayAmount, while OverAmount
            // above sums across all pays.
            orderObject.RealPayAmount = orderObject.Pays.FindAll(x => x.IncomeFlag == 1).Sum(x => x.PaidAmount);

            //订单-加价折扣汇总字段
            //订单多件折扣 + 订单折扣券 + 订单单品折扣券拆分减行
            decimal orderPromotionTotalDiscount = orderObject.Pays.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_COUPON && x.SourceSign == CouponSourceSignEnum.XUS.ToString()).Sum(x => x.PaidAmount);
            //订单单品折扣券
            decimal itemPromotionTotalDiscount = orderObject.Promotions.FindAll(x => !string.IsNullOrEmpty(x.CouponId) && x.SourceSign == CouponSourceSignEnum.XUS.ToString()).Sum(x => x.DiscountAmount);
            //商品加价
            decimal itemPlusDiscountAmount = orderObject.Items.FindAll(x => x.IsPlusPrice == 1).Sum(y => y.Promotions.FindAll(z => z.PromotionType == PromotionType.PLUS会员价优惠).Sum(z => z.DiscountAmount));
            // The three coupon and plus-price parts are added before rounding to two places, so
            // only the final sum is rounded.
            orderObject.PlusDiscountAmount = DecimalUtils.ToRound(orderPromotionTotalDiscount + itemPromotionTotalDiscount + itemPlusDiscountAmount, 2);

            if (orderObject.CashierAction == CashierAction.SALEBACK)
            {
                // A sale-back that references an original trade takes its maling from that order's
                // maling pay records whose StatusDesc is null. Without an original trade, the
                // maling rule is applied to the absolute receivable and the result is negated.
                if (!string.IsNullOrEmpty(orderObject.OrgTradeNo))
                {
                    orderObject.MalingAmount = orderObject.Pays == null ? 0 : orderObject.Pays.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_MALING && x.StatusDesc == null).Sum(x => x.PaidAmount);
                }
                else
                {
                    orderObject.MalingAmount = 0 - Instance.CalculateMaling(Math.Abs(orderObject.ReceivableAmount), "malingRule", "malingEnable");
                }
            }
            else
            {
                decimal totalMalingAmount = default;
                // When per-item maling is enabled, each row's receivable is run through the
                // single-item rule. Rows carrying a POINT_DEDUCT or COMBO_BTOB promotion are
                // skipped, and the running total is rounded to two places after every row.
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("malingSignleEnable", false))
                {
                    orderObject.Items?.ForEach(x =>
                    {
                        if (x.Promotions.Find(c => c.PromotionType == PromotionType.POINT_DEDUCT) == null)
                        {
                            if (x.Promotions.Find(c => c.PromotionType == PromotionType.COMBO_BTOB) == null)
                            {
                                var tmpAmount = x.TotalReceivableAmonut;
                                var itemMalingAmount = Instance.CalculateMaling(tmpAmount, "malingSingleRule", "malingSignleEnable");
                                totalMalingAmount += itemMalingAmount;
                                totalMalingAmount = ToRound(totalMalingAmount, 2);
                            }
                        }
                    });

                }
                // The order-level rule sees only what the item-level maling left. For example,
                // receivable 25.37 with item maling 0.07 is evaluated as 25.30, and any order
                // maling is added to the 0.07.
                var calcMalingAmount = orderObject.ReceivableAmount - totalMalingAmount;
                var orderMalingAmonut = Instance.CalculateMaling(calcMalingAmount, "malingRule", "malingEnable");
                if (orderMalingAmonut != 0)
                {
                    totalMalingAmount = ToRound(orderMalingAmonut + totalMalingAmount, 2);
                }

                orderObject.MalingAmount = totalMalingAmount;
            }

            // This step runs after maling has been computed, so it overrides it. If any
            // electronic, card, bank or point pay is present, maling becomes 0 and the
            // pay-real-amount flag is set.
            if (BusinessDataCache.Cache.PayRealAmount())
            {
                if (orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_ALIPAY || x.No == BusinessConsts.PAYMODE_CODE_WEIXIN || x.No == BusinessConsts.PAYMODE_CODE_YUNSHANFU || x.No == BusinessConsts.PAYMODE_CODE_SCANPAY || x.No == BusinessConsts.PAYMODE_CODE_CARD || x.No == BusinessConsts.PAYMODE_CODE_BANK || x.No == BusinessConsts.PAYMODE_CODE_POINTPAY))
                {
                    orderObject.MalingAmount = 0;
                    orderObject.PayRealAmountFlag = true;
                }
                else
                {
                    orderObject.PayRealAmountFlag = false;
                }
            }
            else
            {
                orderObject.PayRealAmountFlag = false;
            }


            // PaidAmount is the amount the customer owes after maling. With PayRealAmountFlag set
            // it equals ReceivableAmount.
            orderObject.PaidAmount = orderObject.ReceivableAmount - orderObject.MalingAmount;
            orderObject.ReceivedAmount = orderObject.Pays == null ? 0 : orderObject.Pays.Sum(m => m.PaidAmount);
            // ChangeAmount is cleared only when there is no cash pay; with a cash pay it keeps
            // whatever value it already had.
            if (!orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_CASH))
            {
                orderObject.ChangeAmount = 0;
            }
            var member = orderObject.Member;
            // An attached member takes precedence. The order's member fields are copied from it,
            // and the card numbers are cleared when it has no default card.
            if (member != null)
            {
                orderObject.IsMember = (int)YesOrNoEnum.Y;
                orderObject.MemberMobileNo = member.Mobile;
                orderObject.MemberName = member.Name;
                orderObject.MemberId = member.Id;
                if (member.DefaultCard != null)
                {
                    orderObject.MemberNo = member.DefaultCard.CardNo;
                    orderObject.CardFaceNo = member.DefaultCard.CardFaceNo;
                }
                else
                {
                    orderObject.MemberNo = null;
                    orderObject.CardFaceNo = null;
                }
                orderObject.IsPlus = member.IsPlus;
            }
            else
            {
                // Without a member, only a sale looks for a card pay to fill the member and point
                // fields. In a sale-back without a member, these fields are left unchanged.
                if (orderObject.CashierAction == CashierAction.SELL)
                {
                    orderObject.IsMember = (int)YesOrNoEnum.N;
                    if (orderObject.Pays != null && orderObject.Pays.Count > 0)
                    {
                        var vipPay = orderObject.Pays.FirstOrDefault(x => x.No == BusinessConsts.PAYMODE_CODE_CARD);
                        if (vipPay != null)
                        {
                            orderObject.CardFaceNo = vipPay.CardFaceNo;
                            orderObject.IsMember = (int)YesOrNoEnum.Y;
                            orderObject.MemberMobileNo = vipPay.MemberMobileNo;
                            orderObject.MemberName = vipPay.AccountName;
                            orderObject.MemberNo = vipPay.CardNo;
                            orderObject.AddPoint = vipPay.CardChangePoint;
                            orderObject.PrePoint = vipPay.CardPrePoint;
                            orderObject.AftPoint = vipPay.CardAftPoint;
                            orderObject.AftAmount = vipPay.CardAftAmount;
                        }
                    }

                    // A sale with neither a member nor a card pay has all member identity fields
                    // cleared, so values from an earlier member do not remain.
                    if (orderObject.IsMember == (int)YesOrNoEnum.N)
                    {
                        orderObject.MemberMobileNo = null;
                        orderObject.MemberName = null;
                        orderObject.MemberId = null;
                        orderObject.MemberNo = null;
                        orderObject.CardFaceNo = null;
                    }
                    orderObject.IsPlus = 0;
                }
            }
        }


        /// <summary>
        /// Uses scale 0, which takes the "0.###" formatting branch below.
        /// </summary>
        public static decimal ToRound(decimal num)
        {
            return ToRound(num, 0);
        }

        /// <summary>
        /// The int goes through its string form into a decimal; for example, 7 becomes 7.
        /// </summary>
        public static decimal ToRound(int num)
        {
            decimal.TryParse(num.ToString(), out decimal number);
            return ToRound(number);
        }


        /// <summary>
        /// 四舍五入 scale 保留几位小数
        /// </summary>
        /// <param name="num"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static decimal ToRound(decimal num, int scale)
        {
            string number = string.Empty;
            if (scale == 0)
            {
                number = num.ToString("0.###");
            }
            else
            {
                number = Math.Round(num, scale, MidpointRounding.AwayFromZero).ToString();
                int index = number.IndexOf(".");
                // Covers a result with no dot or with fewer digits than scale. For example, 3 at
                // scale 2 becomes "3.00" through the F2 format applied to the original num.
                if (index == -1 || number.Length < index + scale + 1)
                {
                    number = string.Format("{0:F" + scale.ToString() + "}", num);
                }
                else
                {
                    int endIndex = index;
                    if (scale != 0)
                    {
                        endIndex = index + scale + 1;
                    }

                    number = number.Substring(0, endIndex);
                }
            }


            // When parsing fails, result keeps its default of 0.
            decimal.TryParse(number, out decimal result);

            return result;
        }

        /// <summary>
        /// Discount prices are kept to four decimal places.
        /// </summary>
        public static decimal ToDiscountPrice(decimal num)
        {
            return ToRound(num, 4);
        }

        /// <summary>
        /// Turns a percentage into a factor; for example, 85 becomes 0.85.
        /// </summary>
        public static decimal ToCalculateDiscount(decimal discount)
        {
            return discount / 100;
        }

        /// <summary>
        /// Divides by 100 in the same way as ToCalculateDiscount; for example, 12.5 becomes 0.125.
        /// </summary>
        public static decimal Convert2CalculateRate(decimal num)
        {
            return num / 100.0M;
        }

        /// <summary>
        /// 获取抹零的支付方式
        /// </summary>
        /// <returns></returns>
        public static PayMode GetMalingPayMode()
        {
            // Looks up the pay mode by the maling code, passing false as the second argument of
            // GetPayMode.
            PayMode payMode = GetPayMode(BusinessConsts.PAYMODE_CODE_MALING, false);

            return payMode;
        }


        /// <summary>
        /// A null worker cache gives an empty list. Otherwise, workers whose Type string contains
        /// the character "2" are returned.
        /// </summary>
        public static List<Worker> GetAllCashier()
        {
            List<Worker> allCashiers = BusinessDataCache.Cache.Workers;
            if (allCashiers == null)
            {
                allCashiers = new List<Worker>();
            }
            return allCashiers.FindAll(x => x.Type.Contains("2"));
        }

        /// <summary>
        /// The same as GetAllCashier, but matches workers whose Type string contains the character
        /// "1".
        /// </summary>
        public static List<Worker> GetAllSales()
        {
            List<Worker> allSales = BusinessDataCache.Cache.Workers;
            if (allSales == null)
            {
                allSales = new List<Worker>();
            }

            return allSales.FindAll(x => x.Type.Contains("1"));
        }

        /// <summary>
        /// Renumbers rows so that each combo's binding rows directly follow it, then re-sorts Items
        /// by the new numbers.
        /// </summary>
        public void RefreshItemOrderNo(OrderObject order)
        {
            int no = 1;
            // The counter advances once for every row, including remark and binding rows, so gaps
            // are left. For example, [normal A, combo C, binding b1, binding b2] gives A=1, C=2,
            // b1=3, b2=4, and the counter ends at 7.
            foreach (var item in order.Items)
            {
                switch (item.RowType)
                {
                    case OrderRowType.普通:
                        item.OrderNo = no;
                        break;
                    // Binding rows are numbered from their combo. When the loop reaches them
                    // later, they fall into the default case and keep those numbers.
                    case OrderRowType.Combo:

                        item.OrderNo = no;
                        var bindingItems = order.Items.FindAll(x => x.Group == item.Group && x.ParentId == item.Id);
                        if (bindingItems != null && bindingItems.Count > 0)
                        {
                            foreach (var bindingItem in bindingItems)
                            {
                                no += 1;
                                bindingItem.OrderNo = no;
                            }
                        }
                        break;

                    default:
                        break;
                }
                no += 1;
            }
            order.Items = order.Items.OrderBy(x => x.OrderNo).ToList();
        }

        /// <summary>
        /// Splits each combo's receivable across its binding rows in proportion to their own
        /// receivables, and writes a BINDING_SHARE promotion for each row whose share differs. The
        /// result is always (true, "").
        /// </summary>
        public Tuple<bool, string> CalculateBindingShare(OrderObject orderObject)
        {
            foreach (var item in orderObject.Items)
            {
                if (item.RowType == OrderRowType.Combo)
                {
                    decimal comboReceivableAmonut = item.TotalReceivableAmonut;
                    //统计绑定商品总金额
                    var bindingItems = orderObject.Items.FindAll(x => x.Group == item.Group && x.ParentId == item.Id);
                    decimal bindingItemAmonutSum = bindingItems.Sum(x => x.TotalReceivableAmonut);
                    decimal remainAmount = 0;
                    //每个商品的应收金额按比例计算
                    var sortedBindingItems = bindingItems.OrderBy(x => x.TotalReceivableAmonut).ToList();
                    for (int i = 0; i < sortedBindingItems.Count; i++)
                    {
                        var bindingItem = sortedBindingItems[i];
                        // A share is the row's fraction of the bindings' total times the combo
                        // amount. When the bindings' total is 0, every share before the last is 0
                        // and the last row takes the whole combo amount.
                        decimal bindingSharingReceivableAmonut = bindingItemAmonutSum == 0 ? 0 : ToRound(bindingItem.TotalReceivableAmonut / bindingItemAmonutSum * comboReceivableAmonut);
                        // The last row gets the combo amount minus the earlier shares, so the
                        // shares add up exactly. For example, with combo 9 and bindings 2 and 4,
                        // the first share is 2/6*9 = 3 and the last is 9 - 3 = 6.
                        if (i + 1 == sortedBindingItems.Count)
                        {
                            bindingSharingReceivableAmonut = comboReceivableAmonut - remainAmount;
                        }
                        //商品金额现与分摊金额不一致则生成折扣信息
                        if (bindingSharingReceivableAmonut != bindingItem.TotalReceivableAmonut)
                        {
                            PromotionItem promotion = null;
                            promotion = PromotionBusiness.NewPromotion(bindingItem, PromotionType.BINDING_SHARE);
                            bindingItem.Promotions.Add(promotion);

                            promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                            // The bargain price is the unit price that produces the share, to four
                            // places; it is 0 when Quantity is 0.
                            promotion.BargainPrice = bindingItem.Quantity == 0 ? 0 : ToRound(bindingSharingReceivableAmonut / bindingItem.Quantity, 4);
                            promotion.Reason = PromotionType.BINDING_SHARE.ToString();
                            promotion.Enabled = false;
                            // The promotion is added and filled in before the row is recalculated
                            // with the two-argument Calculate overload.
                            OrderBusiness.Calculate(bindingItem, false);

                        }
                        remainAmount += bindingSharingReceivableAmonut;
                    }

                }
            }
            return new Tuple<bool, string>(true, "");
        }


        /// <summary>
        /// For a sale, payments must reach the rounded PaidAmount. For a sale-back, the comparison
        /// is reversed. Any other cashier action returns false.
        /// </summary>
        public bool CheckOrderFullPay(OrderObject order)
        {
            bool checkFullPay = false;
            switch (order.CashierAction)
            {
                case CashierAction.SELL:
                    checkFullPay = order.Pays.Sum(x => x.PaidAmount) >= ToRound(order.PaidAmount, 2);
                    break;
                case CashierAction.SALEBACK:
                    checkFullPay = order.Pays.Sum(x => x.PaidAmount) <= ToRound(order.PaidAmount, 2);
                    break;
            }

            return checkFullPay;
        }

        /// <summary>
        /// 打印最近一笔结账单
        /// </summary>
        public Task PrintLastSaleOrder() => Task.Run(async () =>
                                                    {
                                                        // Looks for the newest order with the completed
                                                        // status finished within the last three days; the
                                                        // cutoff is passed as a formatted date string.
                                                        string sqlText = "select * from pos_order where finishDate > @0 and orderStatus = @1 order by finishDate desc LIMIT 1";
                                                        OrderObject lastOrder = (await Query<OrderObject>(sqlText, DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss"), (int)OrderStatus.已完成)).FirstOrDefault();
                                                        if (lastOrder != null)
                                                        {

                                                            // The order is rebuilt by its Id and marked as a
                                                            // reprint before it is sent to the checkout ticket
                                                            // printer.
                                                            OrderObject latestOrder = await BuilderOrderObject(lastOrder.Id);
                                                            if (latestOrder != null)
                                                            {
                                                                latestOrder.RePrint = true;
                                                            }
                                                            PrintHelper.PrintCheckoutTicket(PrintTicketEnum.结账单, latestOrder);
                                                        }
                                                        else
                                                        {
                                                            // With no recent completed order, the exception
                                                            // faults the returned task.
                                                            throw new MessageException("暂无结账单");
                                                        }
                                                    });

        /// <summary>
        /// Finishes a paid order and returns (success, message). The steps run in order because the
        /// audit and save rely on the maling pay mode, binding items and item pay shares built
        /// first.
        /// </summary>
        public async Task<Tuple<bool, string>> OrderObjectFinished(OrderObject orderObject, bool checkAmount = true)
        {
            Stopwatch sw = Stopwatch.StartNew();

            if (orderObject == null)
            {
                return new Tuple<bool, string>(false, "保存失败！订单不能为空");
            }

            if (orderObject.Pays.Count == 0)
            {
                return new Tuple<bool, string>(false, "保存失败！订单没有支付记录");
            }

            //因为抹零金额支付方式只在保存时构建，所以需要处理抹零单独的本币本位币汇率
            BuilderMalingPayMode(orderObject);

            // Binding items are added before pay shares are built, so the shares include those
            // rows.
            AddBindingItems2Order(orderObject);


            //构建商品实收以及优惠
            BuilderItemPayShared(orderObject);

            // When checkAmount is false, the audit is skipped and only a log line is written.
            if (checkAmount)
            {
                Stopwatch swCheckOrderObject = Stopwatch.StartNew();

                Tuple<bool, string> checkResult = OrderObjectCheck(orderObject);
                LogUtil.Info($"订单稽核耗时<{swCheckOrderObject.ElapsedMilliseconds}>");
                if (checkResult.Item1)
                {
                    LogUtil.Info($"订单<{orderObject.TradeNo}>稽核通过");
                }
                else
                {
                    return new Tuple<bool, string>(false, $"订单稽核：{checkResult.Item2}");
                }
            }
            else
            {
                LogUtil.Info($"订单<{orderObject.TradeNo}> 不启用金额校验");
            }



            // The status is set before the practice-mode check, so practice orders also carry a
            // finished status.
            if (orderObject.CashierAction == CashierAction.SALEBACK)
            {
                orderObject.OrderStatus = OrderStatus.已退单;
            }
            else
            {
                orderObject.OrderStatus = OrderStatus.已完成;
            }
            orderObject.PaymentStatus = OrderPaymentStatus.PAID;


            // Practice mode plays the sound and prints, then returns success without points,
            // coupon charge-off or saving.
            if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
            {

                await PlayMedia(orderObject);
                PrintTicket(orderObject);
                return new Tuple<bool, string>(true, "当前为练习模式！");
            }
            LogUtil.Info($"订单补充耗时：<{sw.ElapsedMilliseconds}>");

            sw.Restart();
            // Points are calculated only for an attached member while the terminal is online.
            if (orderObject.Member != null && BusinessConsts.Online)
            {
                await CalculatePoint(orderObject);//调用积分计算
            }
            LogUtil.Info($"订单会员积分耗时：<{sw.ElapsedMilliseconds}>");



            sw.Restart();
            // Coupon charge-off runs at most once per order. It runs when the first row with a
            // single-item discount promotion is found, and a failed charge-off stops the save.
            foreach (var item in orderObject.Items)
            {
                if (item.Promotions.Find(x => x.PromotionType == PromotionType.单品折扣) != null)
                {
                    if (ElecCouponChargeOff(orderObject))
                    {
                        break;
                    }
                    else
                    {
                        return new Tuple<bool, string>(false, "保存失败！折扣券核销异常");
                    }
                }
            }
            var result = await Instance.SaveOrderObject(orderObject, false);


            LogUtil.Info($"订单保存耗时：<{sw.ElapsedMilliseconds}>");


            if (!result)
            {
                //保存订单成功后，播放语音
                await PlayMedia(orderObject);
                //保存订单成功后，异步打印小票

                if (orderObject.IsPrint)
                {
                    PrintTicket(orderObject);
                }
                // The stopwatch was not restarted after saving, so this figure covers both saving
                // and printing.
                LogUtil.Info($"小票打印完成耗时：<{sw.ElapsedMilliseconds}>");

                // A separate deposit order is saved only when some row has a DepositQuantity above
                // 0.
                if (orderObject.Items.Exists(x => x.DepositQuantity > 0))
                {
                    await SaveDepositOrder(orderObject);
                }
                if (orderObject.Member != null)
                {
                    _ = BusinessDataCache.Cache.GetLineSystemSet(LineSystemSetGroupEnum.YPOS_BASEINFO.ToString(), "sendElecBill") == "1";
                }
                return new Tuple<bool, string>(true, "保存成功");
            }
            else
            {
                return new Tuple<bool, string>(false, "订单保存异常，请联系管理员");
            }
        }

        /// <summary>
        /// Walks the pay records and plays the packaged newOrder.wav sound only for the Alipay
        /// code; the other listed codes do nothing.
        /// </summary>
        private static async Task PlayMedia(OrderObject orderObject)
        {
            if (orderObject.Pays != null && orderObject.Pays.Any())
            {
                orderObject.Pays.ForEach(async x =>
                {
                    switch (x.No)
                    {
                        case BusinessConsts.PAYMODE_CODE_ALIPAY:
                            Plugin.Maui.Audio.AudioManager.Current.CreatePlayer(await Microsoft.Maui.Storage.FileSystem.OpenAppPackageFileAsync("newOrder.wav")).Play();
                            break;
                        case BusinessConsts.PAYMODE_CODE_WEIXIN:
                            break;
                        case BusinessConsts.PAYMODE_CODE_YUNSHANFU:
                            break;
                        case BusinessConsts.PAYMODE_CODE_CARD:
                            break;
                    }
                });
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// The order is deep-cloned on a background task, so the checkout ticket and cup label are
        /// printed from a snapshot rather than the live order.
        /// </summary>
        private async Task PrintTicket(OrderObject orderObject)
        {
            await Task.Run(() =>
            {
                OrderObject newOrderObject = ObjectCopyUtil.DeepCloneByEmit<OrderObject>(orderObject);
                PrintHelper.PrintCheckoutTicket(PrintTicketEnum.结账单, newOrderObject);
                PrintHelper.PrintOrderLabel(PrintTicketEnum.水吧贴杯签, newOrderObject, true);
            });
        }
    }

}
