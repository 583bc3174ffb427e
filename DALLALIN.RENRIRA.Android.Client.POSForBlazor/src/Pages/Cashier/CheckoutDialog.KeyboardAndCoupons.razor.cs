/*
 * Handles the checkout dialog's amount keypad, the accept-and-pay sequence, the coupon and
 * gift-promotion dialogs, member recharge, and the member and order change notifications. Each key
 * press on the virtual keyboard edits amountText, and every edit goes through
 * OnAmountValueChanged, which recomputes changeAmount from the order's pays and the typed amount.
 * The accept key checks the order and takes the isAccepting guard under _lock. It then adds either
 * a pay for a scanned code or a cash pay. Finally it opens the write-off dialog through
 * OpenWaitDealPay or finishes the order through DoCheckOut. The coupon and recharge handlers
 * reload member or coupon data into orderObject and elecCoupons, and the order change notification
 * clears these when it receives no order.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
    {
        /// <summary>
        /// Returns true when either of two checks passes for the given promotion. First check: the
        /// order must already hold a promotion with the same PromotionId. Any effect item's
        /// ProductId must also appear in that held promotion's effect items, the plan must not
        /// contain "p_t_s_tjzh", and the line sales setting auto_add_quantity_when_sale must be "0"
        /// (a missing setting counts as "0"). Second check: any effect item matches an order line
        /// by Id whose promotions include a TryPlay one and none whose plan contains one of the
        /// four listed codes.
        /// </summary>
        private bool CalculatePromotionUse(PromotionOrder promotionOrder)
        {
            bool result = false;
            PromotionOrder matchedPromotion = orderObject.Promotions.FirstOrDefault(x => x.PromotionId == promotionOrder.PromotionId);
            if (matchedPromotion != null && orderObject.Promotions != null && matchedPromotion.EffectItems != null && promotionOrder.EffectItems != null && promotionOrder.EffectItems.Count > 0)
            {
                foreach (var item in promotionOrder.EffectItems)
                {
                    // The setting is read again for every effect item but does not depend on the
                    // item, so each pass of the loop sees the same value.
                    string auto_add_quantity_when_sale = BusinessDataCache.Cache.GetLineSalesSetting("auto_add_quantity_when_sale") ?? "0";
                    if (matchedPromotion.EffectItems.Exists(x => x.ProductId == item.ProductId) 
                        && (promotionOrder.PromotionPlan == null || !promotionOrder.PromotionPlan.Contains("p_t_s_tjzh")) 
                        && auto_add_quantity_when_sale == "0")
                    {
                        result = true;
                        break;
                    }
                }
            }
            // The second check runs only when the first found nothing. An effect item with no
            // matching order line, or a line without promotions, is skipped.
            if (!result && promotionOrder.EffectItems != null && promotionOrder.EffectItems.Count > 0)
            {
                foreach (var item in promotionOrder.EffectItems)
                {
                    var target = orderObject.Items.FirstOrDefault(x => x.Id == item.Id); //已买商品
                    if (target != null && target.Promotions != null && target.Promotions.Count > 0)
                    {
                        if (target.Promotions.Exists(x => x.PromotionType == PromotionType.TryPlay) &&
                            !target.Promotions.Exists(y =>
                            y.PromotionPlan != null && (y.PromotionPlan.Contains("d_s_zjzk") || y.PromotionPlan.Contains("t_s_doubleprice") || y.PromotionPlan.Contains("t_s_zjtj") || y.PromotionPlan.Contains("t_s_fullquantity"))))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copied onto orderObject.IsPrint by SetTickPrint.
        /// </summary>
        private bool isPrint = false;
        /// <summary>
        /// 计算找零金额
        /// </summary>
        private decimal changeAmount = 0;
        /// <summary>
        /// 未付款金额
        /// </summary>
        private decimal unReceivedAmount = 0;
        /// <summary>
        /// Reset to zero by the clear key and by the scan path. After a successful code lookup it
        /// takes the unreceived amount that the scanned pay is added for.
        /// </summary>
        private decimal _oldPayAmount = 0.00M;
        /// <summary>
        /// Zeroed when an accept call takes the guard. Set to Environment.TickCount just before the
        /// unpaid pays are handed to write-off or checkout.
        /// </summary>
        private int LastPayTickCount;
        /// <summary>
        /// Member whose coupons and recharge this dialog works with. LoadElecCoupon and
        /// OpenRechargeForm stop when it is null, and OrderChangeEventNotify clears it when no
        /// order arrives.
        /// </summary>
        private DALLALIN.RENRIRA.Android.Model.Member member;
        /// <summary>
        /// Component reference for the amount box. It is used to select the whole text after clear
        /// and after a pay button is pressed.
        /// </summary>
        private BootstrapInput<string> inputAmount;

        private string MemberFormat(object showValue)
        {
            var value = (showValue ?? "");
            if(string.IsNullOrWhiteSpace(value.ToString()))
            {
                return "-";
            }
            return value.ToString();
        }

        /// <summary>
        /// Stores the typed text and recomputes the change. The change is the absolute sum of the
        /// order's pay input amounts, plus the typed amount, minus the absolute PaidAmount, rounded
        /// to two places. For example, pays of 50, typed "30" and a PaidAmount of 70 give 50 + 30 -
        /// 70 = 10. Text that does not parse counts as 0. With no order, only the text and the
        /// scanner flag are updated.
        /// </summary>
        private async Task OnAmountValueChanged(string value)
        {
            amountText = value;

            var now = DateTime.Now;
            var span = now.Subtract(lastInput);
            // A keystroke arriving less than 50 ms after the previous one is treated as scanner
            // input, and cash is then not added on accept. The whole gap is measured, so a gap
            // of 1.02 s does not count as a scan.
            _scaningFlag = span.TotalMilliseconds < 50;
            lastInput = now;
            if (orderObject != null)
            {
                //相应付款方式已付
                var paidPayAmount = System.Math.Abs(orderObject.Pays.Sum(x => x.InputAmount));
                var currentPayAmount = TryConvertUtil.ToDecimal(amountText, 0.00M);
                var paidAmount = System.Math.Abs(orderObject.PaidAmount);
                // The local changeAmount shadows the field. The field is written only through
                // this.changeAmount on the next line.
                var changeAmount = paidPayAmount + currentPayAmount - paidAmount;

                this.changeAmount = OrderBusiness.ToRound(changeAmount,2);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Set by OnAmountValueChanged from the gap between keystrokes. Read by the accept key to
        /// skip the automatic cash pay.
        /// </summary>
        private bool _scaningFlag = false;

        /// <summary>
        /// 虚拟键盘
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task OnKbTouchClick(string value)
        {
            // Dispatches one virtual keyboard key. The "clear", "back" and "accept" keys return
            // from inside the switch, so only the default digit keys reach the recalculation after
            // it. Any exception from a key is logged and not shown to the cashier.
            try
            {
                switch (value)
                {
                    case "clear":
                        {
                            // Editing the amount clears isAccepting, so a following accept is not
                            // turned away by the guard.
                            isAccepting = false;
                            _oldPayAmount = 0.00M;
                            amountText = "";
                            //重新计算金额
                            await OnAmountValueChanged(amountText);
                            // Selecting the whole text lets the next typed digit replace it
                            // instead of appending to it.
                            await inputAmount.SelectAllTextAsync();
                            return;
                        }
                    case "back":
                        {
                            isAccepting = false;
                            // An empty or whitespace-only amount is left as it is. Otherwise the
                            // last character is dropped, so "12.5" becomes "12.".
                            if (!string.IsNullOrWhiteSpace(amountText))
                            {
                                amountText = amountText.Substring(0, amountText.Length - 1);
                                //重新计算金额
                                await OnAmountValueChanged(amountText);
                            }
                            return;
                        }
                    case "accept":
                        {
                            // Marks whether this call set isAccepting, so the finally block clears
                            // only a flag this call set itself.
                            bool ownsAccept = false;
                            try
                            {
                                // The raw text is kept before any reset. The scan path below
                                // overwrites amountText with "0.00", and later checks still need
                                // the original length.
                                var inputVal = amountText;

                                //重新计算金额
                                await OnAmountValueChanged(amountText);

                                // CheckPay(true) runs before the guard, so a false result ends the
                                // accept with no state changed.
                                if (!await CheckPay(true))
                                    return;

                                if (orderObject == null)
                                    return;
                                // Only an order in the waiting-for-payment status can be paid. Any
                                // other status shows an error and stops.
                                if (orderObject.OrderStatus != OrderStatus.等待付款)
                                {
                                    await AlertDialog.ShowErrorMessage("订单状态非法，不能进行付款");
                                    return;
                                }

                                // The flag is checked first without the lock, then again inside
                                // it. Only one accept gets past this point at a time. The finally
                                // block below clears the flag on every exit path of the call that
                                // set it.
                                if (isAccepting)
                                    return;
                                lock (_lock)
                                {
                                    if (isAccepting)
                                        return;
                                    LastPayTickCount = 0;
                                    isAccepting = true;
                                    ownsAccept = true;
                                }

                                // The typed amount. It is negated for a cancel-sell order.
                                var amount = TryConvertUtil.ToDecimal(amountText);

                                if (orderObject.CashierAction == CashierAction.CancelSell)
                                {
                                    amount = decimal.Zero - amount;
                                }
                                else
                                {
                                    // Text of 16 characters or more is treated as a payment code
                                    // rather than an amount, so the unreceived amount is used
                                    // instead. A scanned code therefore always passes the change
                                    // limit below.
                                    if (amountText.Length >= 16)
                                        amount = unReceivedAmount;
                                }

                                // Unless the global setting allows it or the order is an exchange,
                                // the typed amount may exceed the unreceived amount by at most
                                // 100. For example, typing 250 against 120 unreceived gives 130,
                                // which shows the error, refreshes the summary and stops.
                                if (!BusinessDataCache.Cache.GlobalConfigBoolValue("checkout_allow_change_amount_gt_100", false) && amount - unReceivedAmount > 100 && !orderObject.ExchangeGoods)
                                {
                                    await AlertDialog.ShowErrorMessage($"找零金额不能大于100");
                                    await RefreshSummary();
                                    return;
                                }

                                //扫支付码 return
                                if (inputVal.Length >= 16)
                                {
                                    // Code lookup is skipped in practice mode and for cancel-sell
                                    // orders. Before the lookup, the amount box is reset to "0.00"
                                    // so the change is recomputed without the code digits.
                                    if (BusinessConsts.CashierMenuItemMode != CashierMenuItemModeEnum.练习模式 && orderObject.CashierAction != CashierAction.CancelSell)
                                    {
                                        amountText = "0.00";
                                        //重新计算金额
                                        await OnAmountValueChanged(amountText);
                                        _oldPayAmount = 0.00M;
                                        // Resolves the pay mode from the scanned code. When none
                                        // is found, or a pay numbered "05" or "04" is already on
                                        // the order, control falls through to the checks below
                                        // with amountText still "0.00".
                                        var pm = OrderBusiness.Instance.GetSearchValuePayMode(inputVal);
                                        if (pm != null)
                                        {
                                            //正在使用储值支付或微信别的支付方式 不能再添加微信
                                            if (!orderObject.Pays.Exists(t => t.No == "05" || t.No == "04"))
                                            {
                                                // The scanned pay is added for the full unreceived
                                                // amount. The accept ends here, without the full-pay
                                                // check or checkout.
                                                amountText = unReceivedAmount.ToString();
                                                _oldPayAmount = TryConvertUtil.ToDecimal(amountText);
                                                await AddPay(pm, inputVal);
                                                //重新计算金额
                                                await OnAmountValueChanged(amountText);

                                                return;
                                            }
                                        }
                                    }

                                }
                                //找零金额不为0 且不是扫码需（排除扫码枪连续扫码数据 长度<=7）先加现金
                                if (amount != decimal.Zero && amount < 99999999 && !_scaningFlag && inputVal.Length <= 7)
                                {
                                    // Cash is added only for a nonzero amount below 99999999 that
                                    // was not flagged as scanner input and is at most 7 characters
                                    // long. A scanned code of 16 or more characters therefore
                                    // always skips this step. When AddPay reports failure, the
                                    // accept stops. The 100 ms delay comes after the pay and
                                    // before the full-pay check.
                                    var pm = OrderBusiness.GetPayMode("01", false);
                                    var isSucc = await AddPay(pm);
                                    await Task.Delay(100);
                                    if (!isSucc)
                                        return;
                                }

                                // Nothing proceeds until OrderBusiness reports the order fully
                                // paid. This also stops a scan whose code lookup fell through.
                                if (!OrderBusiness.Instance.CheckOrderFullPay(orderObject))
                                {
                                    await AlertDialog.ShowErrorMessage("未付款或未全额付款，请检查");
                                    return;
                                }

                                //练习模式直接就return 保存订单
                                if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
                                {
                                    // In practice mode the order is finished directly, without the
                                    // write-off step for unpaid pays or coupons.
                                    await DoCheckOut();
                                    LogUtil.Info("练习模式下订单" + orderObject.TradeNo + "不执行实际扣款！");
                                    return;
                                }

                                // Pays still marked Unpaid need a write-off step before the order
                                // can be finished.
                                var payList = orderObject.Pays.FindAll(x => x.Status == (int)VoucherPayStatus.Unpaid).ToList();


                                //如果有卡券优惠转会员储值就需要刷储值核销扣减券码
                                bool existsTryPlayCoupon = orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.优惠券 && !string.IsNullOrEmpty(x.CouponId));

                                LastPayTickCount = Environment.TickCount;

                                // With unpaid pays, or a coupon promotion that carries a CouponId,
                                // checkout is left to the write-off dialog. Otherwise the order is
                                // finished at once.
                                if ((payList != null && payList.Count > 0) || existsTryPlayCoupon)
                                {
                                    //需要先核销卡券
                                    await OpenWaitDealPay();
                                    return;
                                }else
                                {
                                    await DoCheckOut();
                                }

                                return;
                            }
                            finally
                            {
                                if (ownsAccept)
                                    isAccepting = false;
                            }
                        }
                    default:
                        // Digit keys: when the JavaScript function getRangeText returns empty
                        // text, the key is appended, so "12" followed by "5" gives "125".
                        // Otherwise the key replaces the whole amount.
                        var text = await this.JSRuntime.InvokeAsync<string>("getRangeText");
                        if (StringExtend.IsNullOrEmpty(text))
                        {
                            amountText += value;
                        }
                        else
                        {
                            amountText = value;
                        }

                        break;
                }

                //重新计算金额
                await OnAmountValueChanged(amountText);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "PayMainControl键盘异常");
            }
        }

        #region 核销卡券

        /// <summary>
        /// 打开代处理的支付方式
        /// </summary>
        /// <returns></returns>
        private async Task OpenWaitDealPay()
        {
            //刷卡核销校验
            var checkOrderResp = OrderBusiness.Instance.OrderObjectCheckBeforSettle(orderObject);
            // OrderObjectCheckBeforSettle returns a flag and a message. A failed check shows the
            // message, and the write-off dialog does not open.
            if (!checkOrderResp.Item1)
            {
                await AlertDialog.ShowErrorMessage(checkOrderResp.Item2);
                return;
            }

            //订单储值卡抵扣需要刷充值卡核销，抵金券需要刷抵金券核销
            await AlertDialog.ShowDialog<WaitDealPayForm, DialogResult>(new DialogCompOption()
            {
                Title = "核销",
                Size = Size.Medium,
                ShowHeaderCloseButton = false,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["OnAcceptClick"] = EventCallback.Factory.Create(this, async (object _) =>
                    {
                        // The write-off form reaches checkout only through this callback. The
                        // dialog's header close button is hidden.
                        await DoCheckOut();
                    }),
                    ["orderObject"] = orderObject
                }
            });
        }

        /// <summary>
        /// 结账
        /// </summary>
        /// <returns></returns>
        private Task DoCheckOut()
        {
            // Runs OrderObjectFinished inside InvokeInLoading with a loading message. The
            // write-off callback, the accept key and practice mode all finish the order through
            // here.
            return InvokeInLoading(async () =>
            {
                await OrderObjectFinished();
            }, null, null, "结账中，请稍候...");
        }
        #endregion

        #region 优惠券

        /// <summary>
        /// Loads the member's electronic coupons into elecCoupons. The list is reset to empty
        /// first, so with no member the dialog shows no coupons. Up to 1000 coupons from the first
        /// page are requested. An exception from the effect check is logged, and it is shown to the
        /// cashier only when online.
        /// </summary>
        private Task LoadElecCoupon()
        {
            return Invoke(async () =>
            {
                elecCoupons = new List<ElecCoupon>();
                if (member == null)
                    return;
                var pagorder = 1;
                var PageSize = 1000;
                ElecCouponResponse elecCouponList = await MemberBusiness.Instance.ElecCouponList(member.Id, null, pagorder, 1, PageSize);
                elecCoupons = elecCouponList.list;
                try
                {
                    if (MemberBusiness.Instance.CheckCouponEffect(elecCoupons, orderObject))
                    {
                        // OrderByDescending on a bool puts true first, so enabled coupons move
                        // ahead of disabled ones.
                        elecCoupons = elecCoupons.OrderByDescending(x => x.Enable).ToList();
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"加载会员[{member.Id}]加载优惠券失败：{ex}");

                    if (BusinessConsts.Online)
                        await AlertDialog.ShowErrorMessage("加载会员[" + member.Id + "]加载优惠券失败");
                }
            });
        }

        #endregion

        #region 卡充值功能

        /// <summary>
        /// Opens member recharge after guards that run in order: online, a member, a default card,
        /// a stored-value card, and not in practice mode. The first guard that fails shows its
        /// message and stops. The dialog opens inside CheckAuthz for module V016 and receives the
        /// granted authorization. Exceptions are logged only.
        /// </summary>
        private async Task OpenRechargeForm()
        {
            try
            {
                if (!BusinessConsts.Online)
                {
                    await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                    return;
                }

                if (member == null)
                {
                    await AlertDialog.ShowErrorMessage("会员信息不能为空");
                    return;
                }

                if (member.DefaultCard == null)
                {
                    await AlertDialog.ShowErrorMessage("默认卡类型不能为空");
                    return;
                }

                if (member.DefaultCard.IsStoredValue == 0)
                {
                    await AlertDialog.ShowErrorMessage("当前卡类型没有开启储值功能，不允许充值");
                    return;
                }

                if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
                {
                    await AlertDialog.ShowErrorMessage("当前为练习模式！");
                    LogUtil.Info("练习模式下不执行会员充值！");
                    return;
                }

                //否则就显示卡充值窗体，使用充值卡快速收银
                //输入卡号信息先，充值金额，充值完毕后开订单开始收银
                await CheckAuthz(ModuleKeyCode.V016, async (AuthVModel auth) =>
                {
                    // The dialog takes the member and card from orderObject, not from the member
                    // field that the guards checked. On close, the member is re-queried by mobile,
                    // so the order's member data is reloaded after the recharge.
                    await AlertDialog.ShowDialog<CardRechargeDialog, DialogResult>(new DialogCompOption()
                    {
                        Title = "会员充值",
                        Size = Size.Large,
                        ComponentParamters = new Dictionary<string, object>()
                        {
                            ["Member"] = orderObject.Member,
                            ["Card"] = orderObject.Member?.DefaultCard,
                            ["Auth"] = auth
                        },
                        OnCloseAsync = async () =>
                        {
                            if (orderObject.Member != null && orderObject.Member.DefaultCard != null)
                            {
                                await QueryMemberInfo(orderObject.Member?.Mobile);
                            }
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打开储值充值发生异常");
            }
        }

        private Task QueryMemberInfo(string mobile)
        {
            // Reloads a member by mobile and attaches it to the order. A non-empty level number
            // loads its MemberLevel, the first card in CardList becomes the default card, and
            // MEMBER_INFO_CHANGE2 is sent with the member. A null result changes nothing. The
            // local member shadows the field, which is not updated here.
            return Invoke(async () =>
            {
                Tuple<MemberCardNoType, DALLALIN.RENRIRA.Android.Model.Member> memberInfo = await MemberBusiness.Instance.QueryMemberInfo(mobile);
                if (memberInfo != null)
                {
                    DALLALIN.RENRIRA.Android.Model.Member member = memberInfo.Item2;

                    if (!string.IsNullOrEmpty(member.MemberLevelNo))
                    {
                        MemberLevel memberLevel = MemberBusiness.Instance.GetMemberLevel(member.MemberLevelNo);
                        member.MemberLevel = memberLevel;
                    }

                    this.orderObject.Member = member;
                    if (member.CardList != null && member.CardList.Count > 0)
                    {
                        MemberCard cardInfo = member.CardList[0];
                        this.orderObject.Member.DefaultCard = cardInfo;
                    }

                    EventsManager.MsgEvent.Send(BusinessConsts.MEMBER_INFO_CHANGE2, member);
                }
            });
        }

        #endregion

        #region 整单促销，满赠商品

        /// <summary>
        /// Shows the gift selection dialog for a promotion and adds the chosen gifts as order lines
        /// when the dialog reports SelectItem. Returns true only when showing the dialog throws,
        /// and false otherwise. promotionTotal is reset to 0 before the dialog opens.
        /// </summary>
        private async Task<bool> OpenSelectGiftProduct(PromotionOrder promotionOrder)
        {
            bool isException = false;
            promotionTotal = 0;

            try
            {
                await AlertDialog.ShowDialog<SelectGiftProductForm, DialogResult>(new DialogCompOption()
                {
                    Title = "选择赠品",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                        {
                            if (args.Action == TransparentAction.SelectItem)
                            {
                                List<PromotionGiftProduct> list = args.Data as List<PromotionGiftProduct>;
                                if (list != null)
                                {
                                    bool added = false;
                                    foreach (PromotionGiftProduct promotionGiftProduct in list)
                                    {
                                        // Gifts with zero quantity are skipped. Every other gift
                                        // becomes a PromotionGift order item, and
                                        // GenerateOrderItem may return several items for it.
                                        if (promotionGiftProduct.Quantity != 0m)
                                        {
                                            ProductExt target = promotionGiftProduct.Product;
                                            OrderItem targetItem = OrderBusiness.Instance.NewOrderItem(orderObject, target, OrderItemJoinType.PromotionGift);

                                            Tuple<bool, string, List<OrderItem>> generateRes = OrderBusiness.Instance.GenerateOrderItem(orderObject, target, targetItem, false);
                                            if (generateRes.Item1)
                                            {
                                                foreach (OrderItem item in generateRes.Item3)
                                                {
                                                    // Only ordinary rows take the gift quantity and the
                                                    // promotion details. Every generated row is still
                                                    // calculated and added to the order.
                                                    if (item.RowType == OrderRowType.普通 || item.RowType == OrderRowType.普通)
                                                    {
                                                        item.Quantity = promotionGiftProduct.Quantity;
                                                        switch (promotionOrder.PromotionPlan)
                                                        {
                                                            case "p_f_s_npmgiftproduct":
                                                            case "b_f_s_npmgiftproduct":
                                                            case "c_f_s_npmgiftproduct":
                                                            case "a_f_s_npmgiftproduct":
                                                            case "cab_f_m_npmgiftproduct":
                                                            case "cob_f_m_npmgiftproduct":
                                                                // For the npmgiftproduct plans, the gift amount
                                                                // comes from the first rule of the scope's list:
                                                                // MixRules for scopes A, CAB and COB, Categorys for
                                                                // C, Brands for B, and Products for P. An unknown
                                                                // scope or an empty list leaves the amount at 0, and
                                                                // AddPromotion is still called with it.
                                                                var having = promotionOrder.PromotionEntity;
                                                                if (having != null)
                                                                {
                                                                    decimal amount = 0.00M;
                                                                    switch (promotionOrder.ScopeType)
                                                                    {
                                                                        case "A":
                                                                        case "CAB":
                                                                        case "COB":
                                                                            {
                                                                                var mixs = having.MixRules;
                                                                                if (mixs != null && mixs.Count > 0)
                                                                                {
                                                                                    var foundMix = mixs[0];
                                                                                    amount = CalculatePromotionGiftAmount(list, item, having, foundMix.Amount);
                                                                                }
                                                                                break;
                                                                            }
                                                                        case "C":
                                                                            {
                                                                                var mixs = having.Categorys;
                                                                                if (mixs != null && mixs.Count > 0)
                                                                                {
                                                                                    var foundMix = mixs[0];
                                                                                    amount = CalculatePromotionGiftAmount(list, item, having, foundMix.Amount);
                                                                                }
                                                                                break;
                                                                            }
                                                                        case "B":
                                                                            {
                                                                                var mixs = having.Brands;
                                                                                if (mixs != null && mixs.Count > 0)
                                                                                {
                                                                                    var foundMix = mixs[0];
                                                                                    amount = CalculatePromotionGiftAmount(list, item, having, foundMix.Amount);
                                                                                }
                                                                                break;
                                                                            }
                                                                        case "P":
                                                                            {
                                                                                var mixs = having.Products;
                                                                                if (mixs != null && mixs.Count > 0)
                                                                                {
                                                                                    var foundMix = mixs[0];
                                                                                    amount = CalculatePromotionGiftAmount(list, item, having, foundMix.Amount);
                                                                                }
                                                                                break;
                                                                            }
                                                                    }

                                                                    AddPromotion(promotionOrder, item, amount);
                                                                }
                                                                break;
                                                            case "p_f_s_quantitygiftproduct":
                                                            case "b_f_s_quantitygiftproduct":
                                                            case "c_f_s_quantitygiftproduct":
                                                            case "a_f_s_quantitygiftproduct":
                                                            case "cab_f_m_quantitygiftproduct":
                                                            case "cob_f_m_quantitygiftproduct":
                                                                // For the quantitygiftproduct plans, the quantity is
                                                                // recorded as a gift quantity with the promotion's
                                                                // reason instead of as an amount. Any other plan
                                                                // leaves the row with only its quantity set.
                                                                item.GiftQuantity = promotionGiftProduct.Quantity;
                                                                item.GiftReason = promotionOrder.Reason;
                                                                break;
                                                        }
                                                    }

                                                    OrderBusiness.Calculate(item);
                                                    orderObject.Items.Add(item);
                                                }
                                            }

                                            // added is set for every nonzero gift, even when
                                            // GenerateOrderItem fails and adds no rows. The order
                                            // is still recalculated in that case.
                                            added = true;
                                        }
                                    }

                                    if (added)
                                    {
                                        // The whole order is recalculated and the summary
                                        // refreshed once, after all gifts are added, not once per
                                        // item.
                                        OrderBusiness.Calculate(orderObject);
                                        await RefreshSummary();
                                    }
                                }
                            }
                        }),
                        ["promotionOrder"] = promotionOrder
                    }
                });
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "整单促销选择商品异常");
            }

            return isException;
        }
        #endregion

        #region 电子券

        /// <summary>
        /// 点击电子券
        /// </summary>
        /// <returns></returns>
        private async Task OnElecCouponClick(ElecCoupon coupon)
        {
            // A disabled coupon only shows its reason. An enabled one toggles Selected and reruns
            // the coupon calculation, so a second click deselects it.
            if (!coupon.Enable)
            {
                await AlertDialog.ShowInfoMessage(coupon.Reason);
                return;
            }

            coupon.Selected = !coupon.Selected;
            await RefreshCalculateCoupon();
        }
        #endregion

        private Task Add(string chr)
        {
            // Returns a completed task without using chr.
            return Task.CompletedTask;
        }

        private async Task OnMoreCouponTouchClick()
        {
            // Opens the coupon list dialog with the same coupon objects as elecCoupons, in a new
            // list ordered enabled first. Selected changes made in the dialog therefore show in
            // elecCoupons too. Failures in opening the dialog are logged and shown.
            try
            {
                //打开更多优惠券弹窗
                await AlertDialog.ShowDialog<ElecCouponForm, DialogResult>(new DialogCompOption()
                {
                    Title = "更多优惠券",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["OnElecCouponClick"] = EventCallback.Factory.Create<ElecCoupon>(this, OnElecCouponClick),
                        ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                        {
                            // A SelectItem action that carries an ElecCoupon is handled like a
                            // direct coupon click. Other actions and other data are ignored.
                            if (args.Action == TransparentAction.SelectItem)
                            {
                                var coupon = args.Data as ElecCoupon;
                                if (coupon != null)
                                {
                                    await OnElecCouponClick(coupon);
                                }
                            }
                        }),
                        ["orderObject"] = orderObject,
                        ["elecCoupons"] = elecCoupons.OrderByDescending(x => x.Enable).ToList()
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打开更多优惠券异常");
                await AlertDialog.ShowErrorMessage("打开更多优惠券异常");
            }
        }

        #region 自定义事件通知
        /// <summary>
        /// 会员信息更新通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected async Task MemberChangeEventNotify(object sender, MsgEventArgs args)
        {
            // Reacts only when the sender is a Member, which is loaded through LoadMember. Other
            // senders and the event args are ignored. Errors are logged and shown.
            try
            {
                DALLALIN.RENRIRA.Android.Model.Member member = null;
                if (sender is DALLALIN.RENRIRA.Android.Model.Member)
                {
                    member = sender as DALLALIN.RENRIRA.Android.Model.Member;
                    await LoadMember(member);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("PayMainControl.MemberChangeEventNotify Error：" + ex.Message, ex);
                await AlertDialog.ShowErrorMessage("会员更新通知异常");
            }
        }
        /// <summary>
        /// 订单更新通知
        /// </summary>
        /// <param name="args"></param>
        protected async Task OrderChangeEventNotify(object sender, MsgEventArgs args)
        {
            // A sender that is an OrderObject is loaded. Any other sender clears the order,
            // member, amount text and coupons. A loaded order whose status is completed closes the
            // dialog through OnCancel. Errors are logged only.
            try
            {
                OrderObject _orderObject = null;
                if (sender is OrderObject)
                {
                    _orderObject = sender as OrderObject;
                    await LoadOrderObject(_orderObject);
                }
                else
                {
                    orderObject = null;
                    member = null;
                    amountText = "0";
                    elecCoupons = new List<ElecCoupon>();
                }
                //如果订单已结算，关闭窗体
                if (_orderObject != null)
                {
                    if (_orderObject.OrderStatus == OrderStatus.已完成)
                        await OnCancel();
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error("PayMainControl.OrderChangeEventNotify Error：" + ex.Message, ex);
            }
        }

        #endregion

        /// <summary>
        /// 设置小票打印
        /// </summary>
        private async Task SetTickPrint()
        {
            // When the global ticketPrintEnable setting is off (a missing setting counts as on),
            // the cashier is asked about turning it on. A DialogResult.No answer runs
            // ChangeOpenTicketPrintSwitch on a thread-pool task. Whatever the answer, the order's
            // IsPrint then takes the isPrint field.
            if (!BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true))
            {
                var result = await AlertDialog.ShowConfirm("全局打印开关已关闭，是否开启？", "提示", true, true, Size.Small, "确认", "取消");
                if (result == DialogResult.No)
                {
                    await Task.Run(async () =>
                    {
                        await PrintHelper.ChangeOpenTicketPrintSwitch();
                    });
                }
            }
            orderObject.IsPrint = isPrint;
        }

        private async Task OnPayItemDeleted(List<OrderPay> payList)
        {
            //此处 重算order的Amount 会无限调用。所以只能在此处重载一个重算方法
            await InvokeAsync(async () =>
            {
                // The work runs on the component's dispatcher through InvokeAsync. The deleted
                // pays go to MyChange as the event data, and the summary is refreshed afterwards.
                if (payList.Exists(x => x.No == "04"))
                {
                    //会员储值支付
                    //此处可以执行订单删除储值支付方式后逻辑
                }
                if (payList.Exists(x => x.No == "05"))
                {
                    //电子券支付
                    //此处可以执行订单删除优惠券支付后逻辑
                }
                // MyChange takes the pays off the order and its lines and frees a coupon they used.
                await MyChange(new MsgEventArgs(nameof(OnPayItemDeleted)) { Data = payList });
                await RefreshSummary();
            });
        }

        /// <summary>
        /// 支付方式按钮点击事件
        /// </summary>
        /// <param name="no">支付方式编号</param>
        /// <returns></returns>
        async Task PayItemChange(string no)
        {
            // BeforeAddPayType gates every pay button. Number "0405" is added as a PayMode with
            // only No set, without a lookup. Any other number is looked up through GetPayMode.
            // Errors are logged, and the amount text is selected in every case without awaiting
            // the call.
            try
            {
                if (!await BeforeAddPayType())
                    return;
                else {
                    if (no == "0405")
                    {
                        var creditmethod = new PayMode();
                        creditmethod.No = "0405";
                        await AddPay(creditmethod);
                    }
                    else
                    {
                        var pm = OrderBusiness.GetPayMode(no);
                        await AddPay(pm);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "点击支付方式发生异常");
            }
            finally
            {
                inputAmount?.SelectAllTextAsync();
            }
        }

    }
}
