/*
 * Keeps the cashier checkout dialog's grid, totals and payment suggestions in step with the
 * current order. RefreshUI is the main entry point. It either spreads order-level discounts over
 * the rows through UpdateGridAllRow or only refreshes the summary. It then checks whether the
 * member's small-change balance can cover the remainder, and may add a stored-value card payment
 * or run a quick pay. UpdateSplitRow handles promotions: it groups the attended promotions by plan
 * and pushes the per-row discounts into the grid. Both row methods share addRows, deleteRows and
 * rowEffectTrade, which record which rows already carry a discount for the current trade number.
 * GoEasyPay binds a small-change card as the member and then reruns the promotion and refresh
 * steps.
 */
using System.Diagnostics;
using System.Linq;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
{
    /// <summary>
    /// Shows a dialog with the amount and member number while SmallPay runs, then applies the
    /// optional action to every payment on the order.
    /// </summary>
    private async void showSmallChangeDialog(decimal money, string no = "",string memberId = "" ,Action<OrderPay> action = null)
    {
        var dialog = Extend.ShowBaseDialog(x =>
        {
            x.Add(BootstrapDynamicComponent.CreateComponent<DialogOption>(new
            {
                IsScrolling = true,
                Title = $"存入零钱",
                Size = Size.None,
                Class = "small-change-delete",
                CloseDialogCallback = async () => { },
                ShowCloseButton = true,
                IsCenter = true,
                ShowFooter = true,
                ShowMask = true,
                BodyTemplate = builder =>
                {
                    // The render-tree sequence numbers come from one counter, so each element and
                    // attribute gets a distinct, increasing index.
                    var index = 0;
                    builder.OpenElement(index++, "div");
                    builder.AddAttribute(index++, "style", "padding: 1.875rem 1.25rem; line-height: 1.8em; font-size: 1.2rem;");

                    builder.OpenElement(index++, "div");
                    builder.AddContent(index++, $"零钱金额：{money}");
                    builder.CloseElement();
                    builder.OpenElement(index++, "div");
                    builder.AddContent(index++, "存入会员零钱包：会员编号 "+no);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }));
        });

        try
        {
            await SmallPay(money, memberId, no);
            if (action != null)
            {
                orderObject.Pays.ForEach(action);
            }
        }
        finally
        {
            // The dialog is closed in finally, so it also goes away when SmallPay or the action
            // throws.
            await dialog.CloseAsync();
        }
    }

    /// <summary>
    /// needUpdate picks a full row recalculation, which also refreshes the summary, over a
    /// summary-only refresh. fromMemberChange chooses which payment-suggestion path runs
    /// afterwards.
    /// </summary>
    async Task RefreshUI(bool needUpdate, bool fromMemberChange = false)
    {
        var sw = Stopwatch.GetTimestamp();
        if (needUpdate)
        {
            await UpdateGridAllRow();
        }
        else
        {
            await RefreshSummary();
        }

        _initFinished = true;
        var isEnough = false;
        // Item1 tells whether small-change payment is on, and Item2 gives its mode. The check
        // below runs only in FullAmount mode and only before any payment has been added.
        var isSmallPay = OrderBusiness.GetSmallPayMode();
        if (isSmallPay.Item1)
        {
            if (orderObject.Member != null)
            {
                //本单会员存在的零钱
                var memberSmall = orderObject.Member.SmallChangeAmount;
                if (isSmallPay.Item2 == SmallPayTypeEnum.FullAmount && orderObject.Pays.Count() == 0)
                {
                    var needMoney = Math.Abs(this.orderObject.PaidAmount);
                    var payMoney = Math.Abs(this.orderObject.ReceivedAmount);
                    // Example: PaidAmount 12.35 and ReceivedAmount 0 give remainMoney 12.35. If
                    // more has been received than is due, it is 0.
                    decimal remainMoney = needMoney > payMoney ? needMoney - payMoney : 0.00m;
                    // The split is taken before any sign change, so the cents part always comes
                    // from the positive amount.
                    var smallPrices = remainMoney.ToString("F2").Split('.');
                    if (this.orderObject.CashierAction == CashierAction.退货)
                    {
                        remainMoney = 0 - remainMoney;
                    }
                    // A return whose exchange receivable is also negative gets negated twice,
                    // which makes the amount positive again.
                    if (orderObject.ExchangeGoods && orderObject.ReceivableAmount < 0)
                    {
                        remainMoney = 0 - remainMoney;
                    }
                    if (memberSmall >= remainMoney)
                    {
                        isEnough = true;
                    }
                    else if (smallPrices.Length > 1)
                    {
                        // The digits after the point are read as a number and divided by 100, e.g.
                        // "35" gives 0.35. The amount is written with two decimals, so 0.5 gives
                        // "50".
                        var cent = TryConvertUtil.ToDecimal(smallPrices[1], 0.00M) / 100;
                        // Example: remainMoney 12.35 and a balance of 0.50 fail the full check,
                        // but cent is 0.35 and the balance covers it, so isEnough becomes true.
                        var usableCent = memberSmall >= cent ? cent : 0.00m;
                        if (usableCent > 0.00m)
                        {
                            isEnough = true;
                        }
                    }
                }
            }
        }
        if (fromMemberChange)
        {
            if (orderObject != null && orderObject.Member != null && BusinessConsts.Online)
            {
                // A payment is suggested when promotions exist or the balance covers the
                // remainder.
                await AddCodeCardPay(p.Count > 0 || isEnough);
            }
        }
        else
        {
            // A scanned code with a payment mode other than plain checkout is paid straight away.
            // Otherwise the line setting decides whether a stored-value card payment is added by
            // default.
            if (!string.IsNullOrEmpty(_inputCode) && _inputPayModeNo != BusinessConsts.CHECKOUT_NO)
            {
                await QuickPay();
            }
            else
            {
                // A missing setting counts as "0", which means off.
                var paySDID = BusinessDataCache.Cache.GetLineSalesSetting("order_worker_default_storedvaluecard_pay") ?? "0";
                if (orderObject != null && orderObject.Member != null && paySDID == "1" &&
                    BusinessConsts.Online && !orderObject.ExchangeGoods)
                {
                    await AddCodeCardPay(p.Count > 0 || isEnough);
                }
            }
        }
        LogUtil.Info($"结账台refreshUI-BindGrid耗时<{Stopwatch.GetElapsedTime(sw).TotalMilliseconds}>");
    }
    async Task reLoadOrderObject(bool needUpdate, bool fromMemberChange = false)
    {
        await RefreshUI(needUpdate, fromMemberChange);
    }

    /// <summary>
    /// Removes every attended promotion with this PromotionId. Other promotions stay in the list.
    /// </summary>
    async Task hasAttendPromotion(string id)
    {
        attendPromotion.RemoveAll(c => c.PromotionId == id);
    }

    /// <summary>
    /// Holds the promotions offered for the order. They are read to build promotion id lists and to
    /// decide whether a card payment is suggested.
    /// </summary>
    List<PromotionOrder> p;
    /// <summary>
    /// Holds the promotions currently applied. Entries are taken out here and passed back to
    /// P_InitUserPromotion when their plan is re-applied.
    /// </summary>
    List<PromotionOrder> attendPromotion;

    /// <summary>
    /// Rebuilds promotionIds in place with the promotions whose discount the order's total discount
    /// still covers. Each listed plan is then re-applied, and payments are re-sized against the
    /// promotion result.
    /// </summary>
    async void refreshPromotionUI(List<string> applyPromotionPlans, List<string> promotionIds)
    {
        promotionIds.Clear();
        p.ForEach(pro =>
        {
            if (pro.DiscountAmount > 0 && orderObject.DiscountAmount >= pro.DiscountAmount)
            {
                promotionIds.Add(pro.PromotionId);
            }
        });
        List<PromotionOrder> newlist;
        applyPromotionPlans.ForEach(p =>
        {
            // ToList gives a list for every plan, so the block below runs even when no attended
            // promotion matches.
            newlist = attendPromotion.Where(x => x.PromotionPlan == p).ToList();
            if (newlist != null)
            {
                attendPromotion.RemoveAll(x => x.PromotionPlan == p);
                P_InitUserPromotion(newlist);
            }
        });
        if (PromotionInitFinished)
        {
            decimal amountToPay = AmountToPay;
            // Only selected payments not tied to a promotion are re-sized. Change payments and pay
            // modes "11" and "03" are set to 0.
            foreach (OrderPay pay in pays.FindAll((OrderPay x) => x.Selected && string.IsNullOrEmpty(x.PromotionId) && !x.PromotionMinus))
            {
                var num = (pay.IsChange || pay.No == "11" || pay.No == "03") ? 0 : P_MinusResultByPromotion(pay, amountToPay);
                if (pay.PaidAmountWithChange != num)
                {
                    // amountToPay grows by what the payment gives up. Example: 100 still due, and
                    // a payment going from 30 to 20, leaves 110 for the following payments.
                    amountToPay += pay.PaidAmountWithChange - num;
                    UpdateGridCell(pay, "PaidAmountWithChange", Math.Round(pay.PaidAmountWithChange, BusinessConsts.ItemPricePointInt));
                    pay.PaidAmountWithChange = num;
                }
            }
        }
        RefreshSummary();
    }

    /// <summary>
    /// Turns the attended promotions into per-row discounts. It totals each promotion's processed
    /// rows, groups the totals by plan and checks them against the promotion amounts. It then
    /// updates the discounts of the deleted rows and of each promotion's rows inside one tracker
    /// scope.
    /// </summary>
    async Task UpdateSplitRow()
    {
        decimal totalPromotionMinus = 0.00m;
        // Each callback captures the variable totalPromotionMinus rather than its value. The inner
        // ToList runs before any callback, so every UpdateTotalDiscount call receives the final
        // sum.
        List<Tuple<decimal, string, Action>> list = attendPromotion.Select((x) =>
        {
            decimal num = x.ProcessResultItemWithRemainList.Sum((OrderItem y) => y.ProcessResult);
            totalPromotionMinus += num;
            if (x.DiscountAmount < num)
            {
                x.DiscountAmount = num;
            }
            // DiscountAmount has been raised, where needed, to at least the processed sum, so a
            // promotion never shows less than its rows carry.
            return new Tuple<PromotionOrder, decimal, Action>(x, num, delegate
            {
                UpdateTotalDiscount(totalPromotionMinus);
            });
        }).ToList().GroupBy((Tuple<PromotionOrder, decimal, Action> x) => ((PromotionItem)x.Item1).PromotionPlan, (string key, IEnumerable<Tuple<PromotionOrder, decimal, Action>> g) => new Tuple<decimal, string, Action>(g.Sum((c) => c.Item2), key, delegate
        {
            g.Select((Tuple<PromotionOrder, decimal, Action> x) => x.Item3).ToList().ForEach(delegate (Action x)
            {
                x();
            });
        })).OrderByDescending((Tuple<decimal, string, Action> x) => x.Item1)
            .Select(delegate (Tuple<decimal, string, Action> x)
            {
                // Invoking inside Select means the callbacks fire during the final ToList, group
                // by group, from the largest total down.
                x.Item3();
                return x;
            })
            .ToList();
        if (!orderObject.ExchangeGoods || (orderObject.TradeNo == rowEffectTrade && orderObject.ReceivableAmount >= 0.00M))
        {
            orderObject.Promotions = attendPromotion.Select(delegate (PromotionOrder x)
            {
                // list is keyed by PromotionPlan, while this lookup compares that key with each
                // promotion's PromotionSn.
                var num = list.Find((x0) => x0.Item2 == ((PromotionItem)x).PromotionSn);
                // A promotion is kept when no group matches or its group total is below its
                // DiscountAmount. Any other case raises error 250 and stops the whole update.
                if (num == null || num.Item3 == null || num.Item1 < ((PromotionItem)x).DiscountAmount)
                {
                    return x;
                }
                throw new BsException(250, "促销分配失败，请刷新后重试");
            }).ToList();
        }
        else
        {
            // The JSON round trip builds new promotion objects. Copying ProcessResult from the
            // order rows therefore leaves the objects in the old list untouched.
            List<PromotionOrder> prmotionList = JsonConvert.DeserializeObject<List<PromotionOrder>>(JsonConvert.SerializeObject(orderObject.Promotions));
            prmotionList?.ForEach(delegate (PromotionOrder x)
            {
                x.ProcessResultItemWithRemainList.ForEach((OrderItem y) => orderObject.ProductDetails.ForEach(delegate (OrderItem z)
                {
                    if (z.NO == y.NO)
                    {
                        OrderItem orderItem = y;
                        orderItem.ProcessResult = z.ProcessResult;
                    }
                }));
                decimal num = x.ProcessResultItemWithRemainList.Sum((OrderItem y) => y.ProcessResult);
                if (x.DiscountAmount < num)
                {
                    x.DiscountAmount = num;
                }
            });
            orderObject.Promotions = prmotionList;
        }

        List<OrderItem> deleteRows = this.deleteRows;
        List<OrderItem> addRows = this.addRows;
        decimal quantity = addRows.Sum(x => x.Quantity);
        // A new trade number resets the local tracking: nothing is deleted and every row counts as
        // added.
        if (rowEffectTrade != orderObject.TradeNo)
        {
            deleteRows = new List<OrderItem>();
            addRows = orderObject.ProductDetails.ToList();
            rowEffectTrade = orderObject.TradeNo;
        }
        else
        {
            deleteRows = deleteRows.Where(x => orderObject.ProductDetails.Exists(y => y.Id == x.Id)).ToList();
        }
        // This filter reads the addRows field, not the local copy that may have just been reset.
        List<OrderItem> effectRows = orderObject.ProductDetails
            .Where(x => !this.addRows.Exists(y => y.Id == x.Id) && x.Effect).ToList();
        decimal finalAmount = 1M;
        if (!orderObject.ExchangeGoods || (orderObject.TradeNo == rowEffectTrade && orderObject.ReceivableAmount >= 0.00M))
        {
            // The ratio is the total promotion discount divided by the sum of row totals. A zero
            // total sum would throw DivideByZeroException.
            finalAmount = totalPromotionMinus / orderObject.ProductDetails.Sum(x => x.TotalAmount);
        }
        else
        {
            // During an exchange with a negative receivable, the ratio comes from the more
            // negative of the negated discount and the negated exchanged total.
            finalAmount = Math.Min(-orderObject.DiscountAmount, -orderObject.ChangeProductTotalAmount) /
                          orderObject.ProductDetails.Sum(x => x.TotalAmount);
            rowEffectTrade = orderObject.TradeNo;
        }
        Predicate<OrderItem> func = (x) => deleteRows.Exists(y => y.Id == x.Id);
        Action<OrderItem> action = delegate (OrderItem x)
        {
            // Discounts round up to the next cent. Example: 33.33 × 0.1 = 3.333, which becomes
            // 3.34.
            var DiscountAmount = Math.Ceiling(x.TotalAmount * finalAmount * 100) / 100;
            UpdateGridCell(x, "DiscountAmount", DiscountAmount);
        };
        orderObject.ProductDetails.FindAll(func).ForEach(action);

        // Effect rows whose PromotionNo1 matches no plan key and that still carry a discount are
        // written back directly to T_OrderDetail. Their discount and ProcessResult become zero,
        // and their total becomes TotalAmount minus DiscountAmount.
        if (effectRows.Exists(x => !list.Exists(y => y.Item2 == x.PromotionNo1) && x.DiscountAmount != 0))
        {
            effectRows.Where(x => !list.Exists(y => y.Item2 == x.PromotionNo1) && x.DiscountAmount != 0).ToList().ForEach(x =>
            {
                DbService.Connection.Execute("UPDATE T_OrderDetail SET DiscountAmount = 0 , TotalAmount = ?, ProcessResult=0 WHERE Id = ?", x.TotalAmount - x.DiscountAmount, x.Id);
            });
        }
        using (LogicScope.CreateTrackerScope())
        {
            foreach (var o in list)
            {
                // Groups with a negative total are skipped.
                if (o.Item1 < 0.00M)
                    continue;
                // The anchor row is looked up in the added rows first, then in all order rows.
                // When there is none, the amount is saved as a separate discount record.
                var m = addRows.Find(x => x.PromotionNo1 == o.Item2);
                if (m == null)
                    m = orderObject.ProductDetails.Find(x => x.PromotionNo1 == o.Item2);
                if (m == null)
                {
                    await AddDiscountRecord(o.Item1, o.Item2, null);
                    continue;
                }
                foreach (var item in orderObject.Promotions.Where(x => x.PromotionSn == o.Item2))
                {
                    item.ProcessResultItemWithRemainList.ForEach((OrderItem x) =>
                   {
                       int regionDecimalNumber = BusinessConsts.DiscountAmountPointInt;
                       // Each row's discount becomes the anchor's discount for this row's quantity
                       // plus the anchor's ProcessResult, minus the row's current discount, minus
                       // the quantity times the anchor's price after ProcessResult, rounded up to
                       // cents. That difference, also rounded up to cents, is added to the row's
                       // discount and rounded to DiscountAmountPointInt.
                       UpdateGridCell(x, "DiscountAmount", Math.Round(x.DiscountAmount + Math.Ceiling((m.DiscountAmount / m.Quantity * x.Quantity + m.ProcessResult - (x.DiscountAmount + Math.Ceiling((m.Price - m.ProcessResult / m.Quantity) * x.Quantity * 100) / 100)) * 100) / 100, regionDecimalNumber));
                   });
                }
            }
        }
        RefreshSummary();
    }

    ///<summary>快速结账</summary>
    private async Task GoEasyPay()
    {
        var success = true;
        // A cancelled dialog leaves success true, so nothing further runs.
        var res = await Extend.ShowQuickPayDialog<SmallCardBindingDialog>(new ShowDialogOption
        {
            Title = "添加零钱卡",
            Size = Size.None,
            ShowCloseButton = false,
            ShowFooter = true,
            ShowMask = false,
            IsCenter = true
        });
        if (res.Result == DialogResult.Ok)
        {
            //支付零钱
            var result = res.Model as SmallCardResponse;
            if (result != null)
            {
                var resDetail = await MemberBusiness.Instance.GetNewSmallCardByNo(result.cardBinding.cardNo);
                // A failed call, a non-200 code or an empty result all stop with the same
                // card-number message.
                if (resDetail == null || resDetail.Code != 200 || resDetail.Data == null || resDetail.Data.Count == 0)
                {
                    await AlertDialog.ShowErrorMessage("请确认卡号:" + result.cardBinding.cardNo + "的正确性！");
                    return;
                }
                // The first card found becomes the member. Its id, card number, mobile (empty when
                // missing) and highest discount rate are copied onto the order.
                orderObject.Member = ObjectConvertUtil.GetMapperModelByModel<Member, SmallCardResponseDetail>(resDetail.Data[0]);
                orderObject.MemberId = orderObject.Member.Id;
                orderObject.MemberCardNo = orderObject.Member.CardNo;
                orderObject.MemberMobileNo = orderObject.Member.MobileNumber ?? "";
                orderObject.OrderDiscountRate = orderObject.Member.HighestDiscountRate;
                if (orderObject.Member == null)
                {
                    await AlertDialog.ShowErrorMessage("请确认卡号:" + result.cardBinding.cardNo + "的正确性！");
                    return;
                }
                //首次添加会员的时候才查促销
                await GetMemberPromotion();
                // Member promotions are fetched first and then re-applied before the payments and
                // grid are touched.
                await ReSetPromotionResult();

                // Existing payments other than "11" and "03" are added to the order's payment list
                // and deselected.
                List<OrderPay> newList = pays.FindAll(x => x.No != "11" && x.No != "03");
                if (newList != null && newList.Count > 0)
                {
                    orderObject.Pays.AddRange(newList);
                    foreach (var item in newList)
                    {
                        item.Selected = false;
                    }
                }

                if (DisablePointDiscount && BusinessDataCache.Cache.GetLineSalesSetting("integral_use_lock") == "1")
                {
                    // Rows other than chooseNo whose conflict groups share nothing with any
                    // payment's groups lose their used points. A row that does share a group, or
                    // the chooseNo row when it exists, makes the counts differ, so the change is
                    // refused with a warning.
                    var itemsWithNt = BaseForm.FormState.CurrentOrder.ProductDetails.Where(x => x.NO != chooseNo).
                        Where(x => BaseForm.FormState.CurrentOrder.Pays == null || BaseForm.FormState.CurrentOrder.Pays.Count == 0 ||
                            !BaseForm.FormState.CurrentOrder.Pays.Exists(y => y.PromotionConflictGroups.Exists(z => z != null && x.PromotionConflictGroups.Exists(e => e == z))))
                        .ToList();
                    itemsWithNt.ForEach(x => x.UsedPoint = 0);
                    if (itemsWithNt.Count < BaseForm.FormState.CurrentOrder.ProductDetails.Count &&
                        BaseForm.FormState.CurrentOrder.ProductDetails.Exists(x => !itemsWithNt.Exists(y => x.Id == y.Id)))
                    {
                        await AlertDialog.ShowWarningMessage("互斥支付中已有会员相关支付方式无法更换会员！");
                        return;
                    }
                    else if (itemsWithNt.Count == BaseForm.FormState.CurrentOrder.ProductDetails.Count)
                    {
                        await AlertDialog.ShowWarningMessage("已撤销目前的积分抵扣活动，如有需要请赠送质贰券");
                    }
                }

                // Passes every distinct attended plan and a new list of offered promotion ids, so
                // the cleared list belongs to no other object.
                refreshPromotionUI(attendPromotion.Select(x => x.PromotionPlan).Distinct().ToList(), p.Select(x => x.PromotionId).ToList());

                // Runs the refresh on the member-change path, which may add a stored-value card
                // payment.
                await RefreshUI(false, true);

                if (orderObject.ExchangeGoods)
                {
                    await AddCodeCardPay();
                }
            }
            else
            {
                success = false;
            }
        }
        if(success == false){
            // Only an OK result without a SmallCardResponse model reaches here. It falls back to
            // the normal pay confirmation.
            await this._sureToPay(true);
        }
    }

    /// <summary>
    /// Spreads the order-level discount over the grid rows. It does nothing until payment methods
    /// are loaded or while StopUpdate is set.
    /// </summary>
    async Task UpdateGridAllRow()
    {
        if (StopUpdate)
            return;
        if (!PaymentMethodInitFinished)
            return;
        // The first run for a trade number marks every current row as added, so only rows added
        // later are picked up by newRows.
        if (rowEffectTrade != orderObject.TradeNo)
        {
            deleteRows = new List<OrderItem>();
            addRows = orderObject.ProductDetails.ToList();
            rowEffectTrade = orderObject.TradeNo;
        }
        else
        {
            deleteRows = deleteRows.Where(x => orderObject.ProductDetails.Exists(y => y.Id == x.Id)).ToList();
        }

        // 真正的新增商品（不在 addRows 里的），也需要无条件参与 effectRows
        var newRows = orderObject.ProductDetails.Where(x => !addRows.Exists(a => a.Id == x.Id)).ToList();
        // After this line addRows keeps only rows that are still present in the order.
        addRows = addRows.Where(x => orderObject.ProductDetails.Exists(a => a.Id == x.Id)).ToList();

        // 筛选出每行的 effectRows，在折扣的时候，需要重新计算
        List<OrderItem> effectRows = orderObject.ProductDetails
            .Where(x => !this.addRows.Exists(y => y.Id == x.Id) && x.Effect && !x.ExcludeManualDiscount)
            .Concat(newRows)
            .ToList();

        decimal quantity = addRows.Sum(x => x.Quantity);
        // Rows marked for deletion are kept only while they still count as effect rows.
        deleteRows = deleteRows.Where(x => effectRows.Exists(y => y.Id == x.Id)).ToList();

        // 真正参与计算的折扣商品
        var effectProductDetails = orderObject.ProductDetails.Where(x=>!x.ExcludeManualDiscount).ToList();
        decimal effectAmount = Math.Round(effectProductDetails.Sum(c => c.TotalAmount), BusinessConsts.ReceiveAmountPointInt);
        decimal finalAmount = 1M;
        // Without a member, every effect row that already has a discount is queued on the
        // deleteRows field, and the ratio comes from the order discount minus OrderDiscountMoney,
        // capped at zero.
        if (Member == null)
        {
            effectRows = orderObject.ProductDetails
                .Where(x => !this.addRows.Exists(y => y.Id == x.Id) && x.Effect && x.DiscountAmount != 0).ToList();
            this.deleteRows.AddRange(effectRows);
            var discountAmount = orderObject.OrderDiscountAmount - orderObject.OrderDiscountMoney;
            finalAmount = Math.Min(discountAmount, 0) / effectAmount;
        }
        else
        {
            if (!orderObject.ExchangeGoods)
            {
                // Positive values are capped to 0, giving a ratio of 1. Example: totals of 200 and
                // a discounted change of -20 give 1 + (-0.1) = 0.9.
                finalAmount = 1M + Math.Min(orderObject.DiscountedChangeAmount ?? 0, 0) /
                              effectProductDetails.Sum(x => x.TotalAmount);
            }
            else
            {
                finalAmount = 1M + Math.Min(orderObject.ChangeProductDiscountedAmount ?? 0, 0) /
                              effectProductDetails.Sum(x => x.TotalAmount);
            }
        }

        // The chooseNo row is handled even when it is in addRows. Other rows are handled only when
        // they are not in addRows.
        foreach (var x in effectRows.Where(x => (x.NO == chooseNo && x.DiscountAmount != null) || !this.addRows.Exists(y => y.Id == x.Id)))
        {
            var DiscountAmount = Math.Ceiling(x.TotalAmount * finalAmount * 100) / 100;
            if (x.ExcludeManualDiscount){
            }else if (x.NO == chooseNo)
            {
                // The order discount can only go down to the new row value, never up.
                orderObject.OrderDiscountAmount = Math.Min(orderObject.OrderDiscountAmount, DiscountAmount);
                if (orderObject.OrderDiscountAmount != DiscountAmount && orderObject.ExchangeGoods)
                {
                    // During an exchange with a discount amount already set, a selected
                    // non-recharge payment with a matching change mode rejects the edit. The
                    // method then returns before RefreshSummary.
                    if (orderObject.OrderDiscountMoney != 0.00M && orderObject.Pays.Any(x =>
                            x.Selected && x.PromotionGalleryType != (int)GalleryType.DepositRecharge &&
                            ((x.IsGiveChange == 0 && x.No == "01") || x.IsGiveChange == -1)))
                    {
                        await AlertDialog.ShowErrorMessage("该商品不支持修改折扣金额！");
                        return;
                    }
                }
                await UpdateGridCell(x, "DiscountAmountInput", DiscountAmount);
            }
            else if (BusinessConsts.AutoCalculateDiscount)
            {
                // Other rows are written only when automatic discounting is on and their value has
                // changed, which avoids needless grid updates.
                if (x.DiscountAmount != DiscountAmount)
                {
                    await UpdateGridCell(x, "DiscountAmount", DiscountAmount);
                }
            }
        }
        RefreshSummary();
    }

    /// <summary>
    /// 自动分配商品折扣
    /// </summary>
    Task UpdateSplitAvg(bool isSplit)
    {
        foreach (var item in orderObject.ProductDetails)
        {
            // isSplit turns on or off every row's share of the order discount.
            item.Effect = isSplit;
        }
        // Setting the trade number here keeps UpdateGridAllRow from resetting addRows and
        // deleteRows.
        rowEffectTrade = orderObject.TradeNo;

        return UpdateGridAllRow();
    }
}
