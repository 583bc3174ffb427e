/*
 * Runs the promotion and finishing steps of the checkout dialog. Gift-type promotion orders are
 * filtered against line sales settings; the rest are grouped by promotion id and either applied
 * directly or offered in a selection dialog, and each applied plan is recalculated into
 * orderObject before the grid is refreshed. RefreshSummary recomputes the amounts shown in the
 * dialog, may add a member's small-change pay, and pushes the order to the secondary and customer
 * displays. OrderObjectFinished settles the first pay numbered "01", checks full payment and
 * closes the dialog. All methods read and change the orderObject parameter in place.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class CheckoutDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Cleared by CloseForm when the dialog closes.
        /// </summary>
        private bool _initFinished = false;

        /// <summary>
        /// 已输金额
        /// </summary>
        private decimal receivedAmount = 0;
        /// <summary>
        /// 应收
        /// </summary>
        private decimal receivableAmount = 0;


        /// <summary>
        /// 选择促销方案
        /// </summary>
        private async Task<bool> OpenSelectPromotion(List<PromotionOrder> promotionOrderList, Action Action)
        {
            // Returned to the caller: it becomes true only when the catch block runs, so a normal
            // run returns false even when nothing was applied.
            bool isException = false;
            // Only orders whose plan is one of these codes are checked against the settings below.
            // When the full-amount setting is on, these are also the plans whose apply step clears
            // item promotions first.
            List<string> giftPromotions = new List<string> { "p_f_s_npmgiftproduct", "b_f_s_npmgiftproduct", "c_f_s_npmgiftproduct", "a_f_s_npmgiftproduct", "cab_f_m_npmgiftproduct", "cob_f_m_npmgiftproduct", "p_f_s_quantitygiftproduct", "b_f_s_quantitygiftproduct", "c_f_s_quantitygiftproduct", "a_f_s_quantitygiftproduct", "cab_f_m_quantitygiftproduct", "cob_f_m_quantitygiftproduct", "p_f_s_singlensm", "p_f_s_doublensm", "b_f_s_singlensm", "b_f_s_doublensm", "c_f_s_singlensm", "c_f_s_doublensm", "a_f_s_singlensm", "a_f_s_doublensm", "f_s_giftlowerproduct","b_f_s_giftlowerproduct","c_f_s_giftlowerproduct"};
            try
            {
                // Each setting is compared with "1"; a missing setting falls back to "0" and
                // counts as off.
                string AllowFullPromotionForDiscount = BusinessDataCache.Cache.GetLineSalesSetting("allow_full_promotion_for_discount") ?? "0";
                string AllowFullPromotionForDiscountProduct = BusinessDataCache.Cache.GetLineSalesSetting("allow_full_promotion_for_discount_product") ?? "0";
                string AllowFullPromotionForBargin = BusinessDataCache.Cache.GetLineSalesSetting("allow_full_promotion_for_bargin") ?? "0";
                string AllowFullPromotionForVip = BusinessDataCache.Cache.GetLineSalesSetting("allow_full_promotion_for_vip") ?? "0";
                string AllowFullPromotionForMember = BusinessDataCache.Cache.GetLineSalesSetting("allow_full_promotion_for_member") ?? "0";
                string AllowFullPromotionForPromotion = BusinessDataCache.Cache.GetLineSalesSetting("allow_full_promotion_for_promotion") ?? "0";

                // Declared once outside both loops, so its value carries from one item and one
                // order to the next. An item with no promotions sets it and skips the add check
                // for that item.
                bool isdel =false;
                List<PromotionOrder> promotionOrders = new List<PromotionOrder>();
                foreach (PromotionOrder order in promotionOrderList)
                {
                    if(giftPromotions.Contains(order.PromotionPlan) && order.EffectItems != null)
                    {
                        foreach (OrderItem item in order.EffectItems)
                        {
                            if (item.Promotions == null || item.Promotions.Count == 0)
                            {
                                isdel = true;
                                continue;
                            }
                            // Only the first promotion on the item decides. Its type picks which
                            // setting sets isdel, and any type not listed sets it to true.
                            PromotionItem pit = item.Promotions.FirstOrDefault();
                            if (pit != null)
                            {
                                switch (pit.PromotionType)
                                {
                                    case PromotionType.整单折扣:
                                        isdel = AllowFullPromotionForDiscount == "1";
                                        break;
                                    case PromotionType.单品折扣:
                                        isdel = AllowFullPromotionForBargin == "1";
                                        break;
                                    case PromotionType.会员等级优惠:
                                        // Either the VIP or the member setting is enough for
                                        // member-level discounts.
                                        isdel = AllowFullPromotionForVip == "1" || AllowFullPromotionForMember == "1";
                                        break;
                                    case PromotionType.线上促销:
                                        isdel = AllowFullPromotionForPromotion == "1";
                                        break;
                                    default:
                                        isdel = true;
                                        break;
                                }
                            }

                            // An order with several effect items is collected at most once.
                            if (!promotionOrders.Contains(order))
                            {
                                // The order is collected when isdel is false, or whenever the
                                // discount-product setting is "0". For example, a single-item
                                // discount with the bargain setting "1" and the discount-product
                                // setting "1" leaves the order in the caller's list.
                                if(!isdel || AllowFullPromotionForDiscountProduct == "0")
                                {
                                    promotionOrders.Add(order);
                                }
                            }
                        }
                    }
                }
                // Each order was already decided per line while it was collected.
                // The collected orders are removed from the caller's list in place.
                if (promotionOrders.Count > 0) 
                {
                    promotionOrders.ForEach(x =>
                    {
                        promotionOrderList.Remove(x);
                    });
                }
                
                
                // When every order was filtered out, the callback still runs so the caller can
                // continue, and false is returned without showing anything.
                if (promotionOrderList.Any() == false)
                {
                    Action?.Invoke();

                    return false;
                }

                // Orders sharing a PromotionId form one group keyed by that id.
                var poGroupList = promotionOrderList.GroupBy(x => x.PromotionId).ToDictionary(k => k.Key, v => v.ToList());
                List<PromotionOrderGroup> promotionOrderGroupList = new List<PromotionOrderGroup>();
                // Read once here and captured by the dialog callback below, so later setting
                // changes do not affect this run.
                bool orderAmountForPromotionFullAmount = BusinessDataCache.Cache.GetLineSalesSetting("order_amount_for_promotion_full_amount") == "1";
                foreach (var k in poGroupList.Keys)
                {
                    var pro = poGroupList[k].First();
                    // Only the first order of a group is checked. Groups for which
                    // CalculatePromotionUse returns false are the ones offered or applied, each
                    // keeping that order's Reason unless the group holds several orders.
                    if (!CalculatePromotionUse(pro))
                    {
                        string reason = pro.Reason;
                        StringBuilder sbReason = new StringBuilder();
                        // Finds the same orders as poGroupList[k], located again by id.
                        List<PromotionOrder> itemList = promotionOrderList.FindAll(x => x.PromotionId == pro.PromotionId);
                        if (itemList.Count > 1)
                        {
                            // Duplicate reasons collapse to one. For example, reasons "A", "A",
                            // "B" give "A；B；", and the Substring then drops the trailing separator
                            // to leave "A；B".
                            var list = itemList.GroupBy(x => x.Reason).Select(x => x.First()).ToList();
                            sbReason = new StringBuilder();
                            foreach (var orderItem in list)
                            {

                                sbReason.Append(orderItem.Reason + "；");
                            }
                            reason = sbReason.ToString().Substring(0, sbReason.ToString().Length - 1);
                        }
                        PromotionOrderGroup groupItem = new PromotionOrderGroup { PromotionId = k, Promotions = poGroupList[k], Reason = reason };
                        promotionOrderGroupList.Add(groupItem);
                    }
                }

                // With more than one candidate group, the cashier chooses in
                // SelectPromotionPlanForm. The callback, not this method, invokes Action:
                // immediately on No, or after applying each returned order on Yes.
                if (promotionOrderGroupList.Count > 1)
                {
                    await AlertDialog.ShowDialog<SelectPromotionPlanForm, DialogResult>(new DialogCompOption
                    {
                        Title = "促销方案",
                        Size = Size.Medium,
                        ComponentParamters = new Dictionary<string, object>
                        {
                            {"OnAcceptClick",EventCallback.Factory.Create<TransparentEventArgs>(this, async args =>
                            {
                                TransparentAction action = args.Action;
                                switch (action)
                                {
                                    case TransparentAction.No:
                                        Action?.Invoke();
                                        return;
                                    case TransparentAction.Yes:
                                        // Only a List<PromotionOrder> in args.Data is applied; any
                                        // other data still ends with Action.
                                        if (args.Data is List<PromotionOrder> promotionOrders)
                                        {
                                            foreach (var promotion in promotionOrders)
                                            {
                                                // The second argument is true only for gift-type
                                                // plans while the full-amount setting is on, which
                                                // makes ApplyPromotionPlan clear existing item
                                                // promotions before calculating.
                                                await ApplyPromotionPlan(promotion, orderAmountForPromotionFullAmount && giftPromotions.Contains(promotion.PromotionPlan));
                                            }
                                        }
                                        Action?.Invoke();
                                        break;
                                }


                            })},
                            {"promotionOrderGroupList",promotionOrderGroupList},
                        }
                    });
                }
                else if (promotionOrderGroupList.Count == 1)
                {
                    // A single group is applied without asking, each of its orders in turn.
                    foreach (var promotion in promotionOrderGroupList[0].Promotions)
                    {
                        await ApplyPromotionPlan(promotion, orderAmountForPromotionFullAmount && giftPromotions.Contains(promotion.PromotionPlan));
                    }
                    Action?.Invoke();
                }
                else
                {
                    Action?.Invoke();
                }
            }
            catch (Exception ex)
            {
                // The callback still runs on failure so the checkout flow continues; the error is
                // logged and true is returned.
                Action?.Invoke();
                isException = true;
                LogUtil.Error(ex, "选择整单促销异常");
            }
            return isException;
        }

        /// <summary>
        /// 应用促销方案
        /// </summary>
        private async Task ApplyPromotionPlan(PromotionOrder promotion, bool orderAmountForPromotionFullAmount)
        {
            // Gift promotions go only through gift product selection; they are not added to
            // orderObject.Promotions or calculated here.
            if (promotion.GiftFlag)
            {
                await OpenSelectGiftProduct(promotion);
            }

            else
            {
                if (promotion.GiftLowPriceFlag)
                {
                    // Low-price gift handling runs before the promotion is recorded and
                    // calculated.
                    GiftLowPriceProduct(promotion);

                }
                    
                // Recorded on the order before the calculation, so it is part of
                // orderObject.Promotions when PromotionBusiness.Calculate runs.
                orderObject!.Promotions.Add(promotion);

                List<OrderItem> updateItems = promotion.EffectItems;
                if (orderAmountForPromotionFullAmount)
                {
                    // Clears promotions on every order item, not only the effect items, so the
                    // calculation starts from items with no earlier promotions.
                    orderObject.Items.ForEach(x => { x.Promotions.Clear(); });
                }

                // Recalculates the order with this promotion over its effect items; the grid
                // refresh after it shows the new amounts.
                PromotionBusiness.Calculate(orderObject!, promotion, updateItems);

                await UpdateGridAllRow();
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Adds a zero-amount, success-status pay using pay mode "01". Returns false with an error
        /// message when that mode cannot be found, leaving the pays unchanged.
        /// </summary>
        private async Task<bool> AddDefaultZeroPay()
        {
            var defaultPayNo = "01";
            var payMode = OrderBusiness.GetPayMode(defaultPayNo, false);
            if (payMode is null)
            {
                await AlertDialog.ShowErrorMessage("没有现金支付方式");
                return false;
            }
            OrderPay orderPay = new OrderPay();
            orderPay.Id = SnowFlakeUtil.GetIdStr();
            orderPay.TenantId = BusinessDataCache.Cache.Authc.TenantId;
            orderPay.TradeNo = orderObject.TradeNo;
            orderPay.OrderId = orderObject.Id;
            // The sequence number is one past the current count, so the first pay gets 1.
            orderPay.OrderNo = orderObject.Pays.Count + 1;
            orderPay.No = payMode.No;
            orderPay.Name = payMode.Name;
            orderPay.Amount = 0;
            orderPay.InputAmount = 0;
            orderPay.PaidAmount = 0;
            orderPay.OverAmount = 0;
            orderPay.ChangeAmount = 0;
            orderPay.PlatformDiscount = 0;
            orderPay.PlatformPaid = 0;
            orderPay.PayNo = null;
            orderPay.Status = (int)VoucherPayStatus.Success;
            // Pay time and create date are both taken from DateTimeUtil at the moment the pay is
            // built.
            orderPay.PayTime = DateTimeUtil.GetNowFormat();
            orderPay.IncomeFlag = payMode.IncomeFlag;
            orderPay.PointFlag = payMode.PointFlag;
            orderPay.ShiftId = BusinessConsts.Shift.Id;
            orderPay.ShiftNo = BusinessConsts.Shift.No;
            orderPay.ShiftName = BusinessConsts.Shift.Name;
            orderPay.CreateUser = BusinessConsts.Worker.No;
            orderPay.CreateDate = DateTimeUtil.GetNowFormat();
            orderObject.Pays.Add(orderPay);
            return true;
        }

        /// <summary>
        /// Final step of checkout. The dialog closes only when OrderBusiness reports the order as
        /// fully paid; otherwise an error message is shown and the dialog stays open.
        /// </summary>
        private async Task OrderObjectFinished()
        {
            // Find returns the first pay numbered "01", and that pay alone takes the rest of the
            // paid amount.
            var paidPay = orderObject.Pays.Find(x => x.No == "01");
            if (paidPay != null)
            {
                var unpaidPays = orderObject.Pays.FindAll(x => x.No != "01").Sum(x => x.PaidAmount);
                // For example, PaidAmount 100 with other pays of 30 and 20 gives this pay an
                // amount of 50.
                var amount = orderObject.PaidAmount - unpaidPays;
                paidPay.Amount = amount;
            }

            // Coupons are copied onto the order before the full-pay check, and the print flag
            // before closing.
            orderObject.CouponList = elecCoupons;
            var isFullPaid = OrderBusiness.Instance.CheckOrderFullPay(orderObject);
            orderObject.IsPrint = enableTicketPrint;

            if (isFullPaid)
            {
                // A fully paid order with no pays still gets one zero pay record. Closing goes
                // ahead even when AddDefaultZeroPay returns false.
                if (orderObject.Pays.Count == 0)
                {
                    await AddDefaultZeroPay();
                }
                // Small-change checkout is skipped for cancelled orders, which still close.
                if (orderObject.OrderStatus != OrderStatus.已取消)
                {
                    await CheckoutBySmallChange();
                }
                await CloseForm();
            }
            else
            {
                await AlertDialog.ShowErrorMessage("未付款或未全额付款，请检查");
            }
        }

        /// <summary>
        /// Recomputes the dialog's totals through the component's Invoke. CalculateOrderPays runs
        /// first so the order's received and change amounts include the current pays.
        /// </summary>
        private Task RefreshSummary()
        {
            return Invoke(async () =>
            {
                CalculateOrderPays();
                if (orderObject != null)
                {
                    receivedAmount = OrderBusiness.ToRound(orderObject.ReceivedAmount, 2);
                    changeAmount = OrderBusiness.ToRound(orderObject.ChangeAmount, 2);
                    receivableAmount = Math.Abs(orderObject.PaidAmount);
                    var received = Math.Abs(orderObject.ReceivedAmount);
                    // Never negative here: receivable 50 with 20 received gives 30, while 60
                    // received gives 0.
                    unReceivedAmount = receivableAmount > received ? receivableAmount - received : 0.00M;

                    // Returns, and exchanges whose receivable is below zero, show the outstanding
                    // amount as negative; for example, 30 becomes -30.
                    if (orderObject.CashierAction == CashierAction.退货)
                    {
                        unReceivedAmount = 0.00M - unReceivedAmount;
                    }

                    if (orderObject.ExchangeGoods && orderObject.ReceivableAmount < 0)
                    {
                        unReceivedAmount = 0.00M - unReceivedAmount;
                    }
                    bool check_fullpay_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("check_fullpay_enable", true);
                    // The amount box shows the absolute outstanding amount, or "0.00" when the
                    // full-pay check is off. The setting defaults to on.
                    amountText = check_fullpay_enable ? Math.Abs(OrderBusiness.ToRound(unReceivedAmount, 2)).ToString() : "0.00";

                    // Holds the parsed value of the text just placed in the amount box.
                    _oldPayAmount = TryConvertUtil.ToDecimal(amountText);
                    // Called without awaiting, so the rest of the refresh does not wait for the
                    // text selection.
                    inputAmount?.SelectAllTextAsync();

                    // A member's small-change balance is offered only while no pay numbered "11"
                    // exists and something is still owed. The check for a positive amount excludes
                    // the negative amounts of returns.
                    var smallChange = orderObject.Pays.Find(c => c.No == "11");
                    if (orderObject.Member is not null && unReceivedAmount > 0 && smallChange is null)
                    {
                        // The first value turns the feature on; the second picks automatic or
                        // manual use.
                        var (smallPayMode, smallPayType) = OrderBusiness.GetSmallPayMode();
                        if (smallPayMode)
                        {
                            var payMode = OrderBusiness.GetPayMode("11", false);
                            var unReceivedAmountToArray = unReceivedAmount.ToString("F2").Split('.');
                            var smallChangeAmount = orderObject.Member.SmallChangeAmount;
                            if (payMode is not null)
                            {
                                // Automatic use applies only before any pay exists. A balance
                                // covering the whole outstanding amount is added as a pay of the
                                // full balance; otherwise only the cents part is covered, when the
                                // balance allows.
                                if (smallPayType == SmallPayTypeEnum.Auto && !orderObject.Pays.Any())
                                {
                                    if (smallChangeAmount >= unReceivedAmount)
                                    {
                                        await AddPay(payMode, smallChangeAmount.ToString());
                                    }
                                    else if (unReceivedAmountToArray.Length > 1)
                                    {
                                        // For example, 12.35 owed splits into "12" and "35",
                                        // giving 0.35. A balance of 0.50 then pays 0.35, while a
                                        // balance of 0.20 pays nothing.
                                        var fractionalAmount = TryConvertUtil.ToDecimal(unReceivedAmountToArray[1], 0) / 100;
                                        var result = smallChangeAmount >= fractionalAmount ? fractionalAmount : 0;
                                        if (result > 0)
                                        {
                                            await AddPay(payMode, result.ToString());
                                        }
                                    }
                                }
                                else if (smallPayType == SmallPayTypeEnum.Human && smallChangeAmount >= unReceivedAmount && orderObject.Pays.Any())
                                {
                                    // Manual use applies only after another pay exists and when
                                    // the balance covers the whole outstanding amount, which is
                                    // then paid exactly.
                                    await AddPay(payMode, unReceivedAmount.ToString());
                                }
                            }
                        }

                    }
                }
                // With the secondary screen enabled, the current order is sent as an update
                // message on every refresh.
                if (BusinessConsts.EnableVice)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(Model.ViceNotifyType.updateOrder, orderObject));
                }
                // Customer display errors are logged and not rethrown, so the summary refresh
                // still completes.
                try
                {
                    // Shows the order's PaidAmount with two decimals.
                    await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.货码合一, orderObject.PaidAmount.ToString("f2"));
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "客显异常");
                }
            });
        }
        /// <summary>
        /// Resets _initFinished, then closes with DialogResult.No. This is also the result after a
        /// finished checkout.
        /// </summary>
        protected async Task CloseForm()
        {
            _initFinished = false;
            
            await Close(DialogResult.No);
        }

        #region init

        private object _lock = new object();
        string scanPayNo = "0405";
        /// <summary>
        /// Text of the amount input; RefreshSummary sets it to the outstanding amount.
        /// </summary>
        private string amountText = "0.00";
        private string destoryOrderText = string.Empty;
        private string bargainText = string.Empty;
        private string discountText = string.Empty;
        private string gdText = string.Empty;
        private string cashBoxText = string.Empty;
        private string printText = string.Empty;
        private string remarkText = string.Empty;
        private string backText = string.Empty;
        private string compText = string.Empty;

        /// <summary>
        /// 用户当然会员卡
        /// </summary>
        MemberCard defaultCard = new MemberCard();
        /// <summary>
        /// 购物车
        /// </summary>
        [Parameter]
        public OrderObject orderObject { get; set; } = new OrderObject();

        /// <summary>
        /// 优惠券
        /// </summary>
        List<ElecCoupon> elecCoupons = new List<ElecCoupon>();
        /// <summary>
        /// 支付方式列表
        /// </summary>
        List<PayMode> payModeList = new List<PayMode>();

        #endregion

        #region 按键

        /// <summary>
        /// 快捷键
        /// </summary>
        private List<HookKeyItem> hookKeyItems = new List<HookKeyItem>();

        /// <summary>
        /// 扫码值
        /// </summary>
        private StringBuilder _sbScanValue = new StringBuilder();
        private Dictionary<string, string> payTypeDic = new Dictionary<string, string>();

        /// <summary>
        /// Time of the last key input, starting at construction of the dialog.
        /// </summary>
        private DateTime lastInput = DateTime.Now;

        /// <summary>
        /// 快捷键确认
        /// </summary>
        private async Task 快捷键()
        {
            // The shortcut follows the same path as pressing the on-screen "accept" key, then asks
            // the component to rerender.
            await OnKbTouchClick("accept");

            // 重新渲染
            await InvokeAsync(StateHasChanged);
        }

        #endregion
    }
}
