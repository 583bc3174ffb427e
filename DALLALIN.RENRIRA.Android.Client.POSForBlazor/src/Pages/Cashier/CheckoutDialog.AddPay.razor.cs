/*
 * Adds a payment to the open order in the checkout dialog. AddPay checks the amount typed in
 * amountText against unReceivedAmount and against the return and exchange state of the order. It
 * then either writes an OrderPay row at once (cash, bank card and any unlisted mode, through
 * AddPayType) or opens a payment dialog whose callbacks add the row later (stored-value card, scan
 * pay, points, gift card, coupon, member change). Card results pass through AfterCardPay into
 * AddCardPayType, which builds the row and copies the card holder onto the order. Most paths
 * change the shared orderObject.Pays list and then call RefreshSummary; when the PayRealAmount
 * setting is on, OrderBusiness.Calculate runs first and MalingAmount is added to what card, bank
 * card and scan payments charge. Several callbacks trigger the accept shortcut once nothing
 * remains unpaid.
 */
using BootstrapBlazor.Components;

using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
    {
        /// <summary>
        /// 更新支付方式
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="inputVal"></param>
        /// <returns></returns>
        private async Task<bool> AddPay(PayMode? mode, string inputVal = null)
        {
            // Exceptions raised while validating or dispatching are logged in the catch below and
            // not rethrown, so control then reaches the final return true.
            try
            {
                // A null mode is refused before any of its members is read; the caller gets false
                // and no row is added.
                if (mode == null)
                {
                    await AlertDialog.ShowErrorMessage("不支持的支付方式"); return false;
                }
                //预判断，并提示 20220923 增加 退货需要
                decimal inputAmount = amountText.ToDecimal();
                // Cash, 06 and bank card need a positive typed amount unless the order carries
                // exchange items: an input of 0 with ExchangeOrderItems null is refused, while an
                // exchange order may post zero or a negative amount.
                if (mode.No == "01" || mode.No == "06" || mode.No == "03")
                {
                    if (inputAmount <= decimal.Zero && orderObject.ExchangeOrderItems == null)
                    {
                        await RefreshSummary();
                        await AlertDialog.ShowErrorMessage("支付金额必须大于零"); return false;
                    }
                }
                // For a return action only modes 01 and 02 pass; every other mode stops here with
                // false.
                if (orderObject.CashierAction == CashierAction.退货)
                {
                    if (mode.No != "01" && mode.No != "02")
                    {
                        await AlertDialog.ShowErrorMessage("退货仅支持现金和储值卡退款"); return false;
                    }
                }
                LogUtil.Info("支付操作，方式<" + mode.No + ">" + mode.Name);
                // Modes 01 and 02 are held to a change ceiling of 100 unless the global config
                // checkout_allow_change_amount_gt_100 is true; all other modes are instead checked
                // for overpayment in the else branch.
                if (mode.No == "01" || mode.No == "02")
                {
                    // On a return the sum inputAmount + unReceivedAmount is tested: with cash, 150
                    // typed and unReceivedAmount of -40 gives 110, which is at least 100 and is
                    // refused unless the config allows it; with stored-value card any positive sum
                    // is refused.
                    if (orderObject.CashierAction == CashierAction.退货)
                    {
                        //现金找零不能大于100
                        if (!BusinessDataCache.Cache.GlobalConfigBoolValue("checkout_allow_change_amount_gt_100", false) && mode.No == "01" && (inputAmount + unReceivedAmount) >= 100)
                        {
                            await AlertDialog.ShowErrorMessage("找零金额不能大于100");
                            await RefreshSummary();
                            return false;
                        }
                        if (mode.No == "02" && (inputAmount + unReceivedAmount) > 0)
                        {
                            await AlertDialog.ShowErrorMessage("无单退货金额已退回储值卡，无需重复退货");
                            await RefreshSummary(); return false;
                        }
                    }
                    else
                    {
                        // In a sale the change is inputAmount - unReceivedAmount: with 35 due, 150
                        // typed gives 115 and is refused, while 134.99 gives 99.99 and passes.
                        // Orders flagged ExchangeGoods skip the ceiling, and the same test also
                        // applies when mode is 02.
                        if (!BusinessDataCache.Cache.GlobalConfigBoolValue("checkout_allow_change_amount_gt_100", false) && (inputAmount - unReceivedAmount) >= 100 && !orderObject.ExchangeGoods)
                        {
                            await AlertDialog.ShowErrorMessage("找零金额不能大于100");
                            await RefreshSummary();
                            return false;
                        }
                    }

                }
                else
                {
                    // Modes other than 01 and 02 may not exceed what is still due: 80 typed
                    // against 50 unreceived is refused, while exactly 50 passes. Mode 06 and bank
                    // card 03 fall here as well.
                    if (inputAmount > unReceivedAmount)
                    {
                        await AlertDialog.ShowErrorMessage("已满足付款条件，无需再付款");
                        await RefreshSummary();
                        return false;
                    }
                }
                // _malingAmount stays 0 unless the PayRealAmount setting is on; the card, bank
                // card and scan branches add it to the amount they charge, so MalingAmount becomes
                // part of that payment.
                decimal _malingAmount = 0M;
                if (BusinessDataCache.Cache.PayRealAmount())
                {
                    _malingAmount = orderObject.MalingAmount;
                }
                // Each case handles one mode number; cases that open a dialog break once the
                // dialog closes, and their rows are added only from the dialog callbacks.
                switch (mode.No)
                {
                    case "01"://现金
                        // The mode is fetched again by number, and a null result from GetPayMode
                        // refuses cash even though mode itself came from the caller.
                        var cashMode = OrderBusiness.GetPayMode("01", false);
                        if (cashMode == null)
                        { await AlertDialog.ShowErrorMessage("未启用现金支付"); return false; }
                        // AddPayType negates the amount on returns and merges repeated cash into
                        // one row; the summary is refreshed only when it reports success.
                        if (AddPayType(cashMode, inputAmount))
                        { await RefreshSummary(); }
                        else
                        { return false; }

                        break;
                    case "02"://储值卡
                        var scardMode = OrderBusiness.GetPayMode("02", false);
                        if (scardMode == null)
                        { await AlertDialog.ShowErrorMessage("未启用储值卡支付"); return false; }

                        // point is the points value handed to the card dialog; it stays zero
                        // unless the mode's PointFlag is 1 and CalculateMemberOrderPoint succeeds.
                        decimal point = decimal.Zero;

                        Model.Member? payMember = null;
                        MemberCard? defaultMemberCard = null;

                        // Only the first card payment of an order presets the member and default
                        // card; later card payments pass null member and card to the dialog, and
                        // usedCardNos lists the cards already charged.
                        bool existCardPay = orderObject.Pays.Exists(x => x.No == "02");
                        if (orderObject.Member != null && !existCardPay)
                        {
                            payMember = orderObject.Member;
                            defaultMemberCard = orderObject.Member.DefaultCard;
                            if (defaultMemberCard == null)
                            { await AlertDialog.ShowErrorMessage("当前会员在本门店暂无储值金额,请使用其他方式付款"); return false; }
                            // A default card without stored value is dropped, so the dialog gets
                            // no preset member and the balance check below is skipped.
                            if (defaultMemberCard.IsStoredValue == 0)
                            {
                                payMember = null;
                                defaultMemberCard = null;
                                point = decimal.Zero;
                            }
                        }

                        // Points are quoted for orderObject.Member, not payMember, so this runs
                        // even when the preset member was cleared; Item3 is used only when Item1
                        // reports success.
                        if (mode.PointFlag == 1)
                        {
                            //获取积分计算方式
                            var quotePointRst = await MemberBusiness.Instance.CalculateMemberOrderPoint(orderObject.Member, orderObject);
                            if (quotePointRst.Item1)
                            {
                                point = quotePointRst.Item3;
                            }
                        }
                        //计算本次支付，取未支付金额大值
                        decimal payAmount = unReceivedAmount + _malingAmount;
                        decimal inputAmtd = amountText.ToDecimal();
                        // A typed value equal to unReceivedAmount gets _malingAmount added so that
                        // it matches payAmount: with 99.6 due and MalingAmount 0.4, payAmount is
                        // 100, typing 99.6 becomes 100 and charges 100, typing 50 charges 50, and
                        // typing 0 or 120 leaves 100.
                        if (BusinessDataCache.Cache.PayRealAmount() && unReceivedAmount == inputAmtd)
                        {
                            inputAmtd += _malingAmount;
                        }

                        if (inputAmtd <= payAmount && inputAmtd > 0)
                        {
                            payAmount = inputAmtd;
                        }

                        //检查储值卡支付是否超有最大限额
                        var limitPayRst = OrderBusiness.Instance.CardPayLimitAmount(orderObject);
                        // Item1 tells whether a card limit applies and Item2 is that limit; with
                        // no limit, payAmount is left as computed.
                        if (limitPayRst.Item1)
                        {
                            decimal csLimit = limitPayRst.Item2;
                            // Earlier card payments count against the limit. With a limit of 500
                            // and 300 already paid, at most 200 is charged. The remaining limit
                            // only caps payAmount and never raises it above the amount due.
                            if (existCardPay)
                            {
                                decimal hisCardPayTotal = orderObject.Pays.FindAll(x => x.No == "02").Sum(y => y.PaidAmount);
                                if (hisCardPayTotal >= csLimit)
                                {
                                    await AlertDialog.ShowErrorMessage("储值卡消费已达到限额");
                                    return false;
                                }
                                else
                                {
                                    payAmount = Math.Min(payAmount, csLimit - hisCardPayTotal);
                                }
                            }
                            else
                            {
                                // For a first card payment the limit is a plain cap: 700 due with
                                // a limit of 500 charges 500.
                                if (payAmount > csLimit)
                                    payAmount = csLimit;
                            }
                        }

                        //储值卡支付时，检查卡内金额是否满足支付，不满足提示
                        if (payMember != null && payMember.DefaultCard != null && payMember.DefaultCard.TotalAmount < payAmount)
                        {
                            // Reached only when a member was preset and the balance is below
                            // payAmount; declining returns false, and accepting lowers payAmount
                            // to the balance, so a balance of 60 against 100 charges 60.
                            var confirm = await AlertDialog.ShowConfirm(
                                $"储值卡余额：{payMember.DefaultCard.TotalAmount}，不足本次消费，\n请确认是否使用储值卡付款？", "操作提示", true, true,Size.Small);
                            if (confirm != DialogResult.Yes)
                            { return false; }
                            payAmount = payMember.DefaultCard.TotalAmount;
                        }

                        // The card, scan and gift card dialogs all get the same pay number, the
                        // store code and the trade number joined by an underscore.
                        string payNo = $"{BusinessConsts.Store.Code}_{orderObject.TradeNo}";
                        var usedCardNos = orderObject.Pays.FindAll(x => x.No == "02").ConvertAll(x => x.CardNo);
                        // The dialog reports back through three callbacks: the member callback
                        // broadcasts MEMBER_INFO_USED with the member and order, the check and pay
                        // callbacks both go through AfterCardPay, and the pay callback also
                        // returns a quote linking the online pay log and pay number to this trade.
                        var opt = new DialogCompOption()
                        {
                            Size = Size.Medium,
                            Title = "会员卡支付",
                            Class = "m-dialog-width-auto",
                            ComponentParamters = new Dictionary<string, object>(){
                                {"Member",payMember},{"Card",defaultMemberCard},{"BusType",OnLinePayBusTypeEnum.Cashier},{"BusNo",orderObject.TradeNo},{"PayNo",payNo },{"PayAmount",payAmount},
                                { "UnReceivedAmount",unReceivedAmount},
                                { "Order",orderObject},{"UsedCardNos",usedCardNos},
                                {"PointValue",point},
                                { "OnApplyMemberCallback", new Func<Model.Member, Task>((Model.Member member) =>
                                {
                                    //会员改变时通知更新用户信息
                                    EventsManager.MsgEvent.Send(BusinessConsts.MEMBER_INFO_USED, new Tuple<Model.Member, OrderObject>(member,orderObject));

                                    return Task.CompletedTask;
                                }) },
                                {
                                    "OnCheckSuccessCallback", new Func<MemberCardPayEntity, Task>(async (data) =>
                                    {
                                        // A check result carries its own status string, which
                                        // AfterCardPay turns into the row's status.
                                        await AfterCardPay(data);
                                    })
                                },
                                {
                                    "OnPaySuccessCallback", new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async (data) =>
                                    {
                                        //添加储值卡支付信息
                                        if (data.MemberCardPayEntity != null)
                                        {
                                            // A pay result without a card entity adds no card row
                                            // but still returns the quote.
                                            await AfterCardPay(data.MemberCardPayEntity);
                                        }

                                        OnlinePayQuoteVModel quote = new OnlinePayQuoteVModel
                                        {
                                            OnlinePayLogId = data.OnlinePayLogId,
                                            QuotePayNo = data.PayNo,
                                            QuoteTradeNo = orderObject.TradeNo,
                                        };
                                        return quote;
                                    })
                                }
                            }
                        };
                        // The card row is added by the callbacks, not here; for mode 02 AddPay
                        // itself adds nothing and returns true once the dialog closes.
                        await AlertDialog.ShowDialog<CardPayDialogComp, DialogResult>(opt);

                        break;
                    case "03"://银行卡
                        var bankcardMode = OrderBusiness.GetPayMode("03", false);
                        if (bankcardMode == null)
                        { await AlertDialog.ShowErrorMessage("未启用银行卡支付"); return false; }
                        // The bank card row is posted with _malingAmount added: with PayRealAmount
                        // on, 99.6 typed and MalingAmount 0.4 records 100, and the order is
                        // recalculated before the summary refresh.
                        if (AddPayType(bankcardMode, inputAmount + _malingAmount))
                        {
                            if (BusinessDataCache.Cache.PayRealAmount())
                            {//抹零后需要重新计算
                                OrderBusiness.Calculate(orderObject);
                            }
                            await RefreshSummary();
                        }
                        else
                        { return false; }
                        break;
                    // Wallet and scan modes share one flow; when CheckPay fails the case breaks
                    // without a dialog, so AddPay still returns true.
                    case "04"://微信支付
                    case "05"://支付宝支付
                    case "09"://美团支付
                    case "0405":
                        //code 需要验证支付参数
                        if (!await CheckPay())
                        {
                            break;
                        }
                        string scanQuotePayNo = $"{BusinessConsts.Store.Code}_{orderObject.TradeNo}";

                        // The amount requested is unReceivedAmount plus _malingAmount rounded to 2
                        // places, and inputVal is passed on as AuthCode.
                        var dialogOption = new DialogCompOption()
                        {
                            Title = "扫码支付",
                            Size = Size.Medium,
                            ComponentParamters = new Dictionary<string, object>() {
                                    { "OnPaySuccessCallback", new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async (data) =>
                                        {
                                            //添加支付对象
                                            await AddMPayType(data);
                                            // After the wallet row is added, the order is
                                            // recalculated when PayRealAmount is on, the summary
                                            // is refreshed, isAccepting is cleared and the accept
                                            // shortcut is triggered, in that order; unlike the
                                            // card and gift card callbacks, accept fires without
                                            // checking unReceivedAmount.
                                            if (BusinessDataCache.Cache.PayRealAmount()) {
                                                OrderBusiness.Calculate(orderObject);
                                            }

                                            await RefreshSummary();
                                            //设置防止重复支付标识
                                            isAccepting = false;
                                            //使用收款快捷键触发收款逻辑
                                            await OnKbTouchClick("accept");
                                            //返回支付业务ID，设置已支付与订单已付渠道
                                            OnlinePayQuoteVModel quote = new OnlinePayQuoteVModel
                                            {
                                                OnlinePayLogId = data.OnlinePayLogId,
                                                QuotePayNo = data.PayNo,
                                                QuoteTradeNo = orderObject.TradeNo,
                                            };
                                            return quote;
                                        })
                                    },
                                    {"BusType",OnLinePayBusTypeEnum.Cashier},
                                    {"BusNo",orderObject.TradeNo},
                                    { "PayNo", scanQuotePayNo},
                                    { "PayAmount",OrderUtils.ToRound(unReceivedAmount + _malingAmount, 2)},
                                    { "AuthCode",inputVal},
                                }
                        };
                        await AlertDialog.ShowDialog<ScanPayDialogComp, DialogResult>(dialogOption);
                        break;
                    // Points payment needs IsMember set to Y, at most one 08 row per order and,
                    // when a Member object is present, a default card; an order with IsMember Y
                    // and a null Member passes the card check.
                    case "08"://积分
                        if (orderObject != null && orderObject.IsMember == (int)YesOrNoEnum.Y)
                        {
                            //判断是否使用过
                            foreach (OrderPay pay in orderObject.Pays)
                            {
                                if (pay.No == "08")
                                {
                                    await AlertDialog.ShowErrorMessage("当前已使用过积分付款"); return false;
                                }
                            }
                            //判断是否有会员卡
                            if (orderObject.Member != null && orderObject.Member.DefaultCard == null)
                            {
                                await AlertDialog.ShowErrorMessage("无会员卡不能进行积分支付"); return false;
                            }

                            // MalingAmount is read once when the dialog opens and added to the
                            // balance passed as blance; payAfter is captured so the callback
                            // recalculates according to the setting as it stood at that moment.
                            decimal valBeforeCalc = 0M;
                            bool payAfter = BusinessDataCache.Cache.PayRealAmount();
                            if (payAfter)
                            {
                                valBeforeCalc = orderObject.MalingAmount;
                            }
                            await AlertDialog.ShowDialog<PointPayForm, DialogResult>(new DialogCompOption() { Title = "积分支付", Size = BootstrapBlazor.Components.Size.Large, ComponentParamters = new Dictionary<string, object> { { "OnAcceptButtonClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                            {
                                // The form must hand back a
                                // Tuple<decimal,decimal,decimal,string,bool>; any other data casts
                                // to null and shows an error instead of adding a row, and
                                // StateHasChanged runs in both cases.
                                var vals = args.Data as Tuple<decimal,decimal ,decimal,string,bool>;
                                if (vals != null)
                                {
                                   await AddPointPayType(vals.Item1, vals.Item2, vals.Item3, vals.Item4, vals.Item5);////添加积分支付
                                   if (payAfter)
                                   {
                                       OrderBusiness.Calculate(orderObject);
                                   }
                                    await RefreshSummary();
                                }
                                else
                                {
                                    await AlertDialog.ShowErrorMessage("支付信息为空");
                                }
                                StateHasChanged();
                            } ) }, { "orderObject", orderObject }, {"blance",OrderBusiness.ToRound(unReceivedAmount + valBeforeCalc,2)} } });
                        }
                        else
                        {
                            // A non-member gets the message and the switch breaks, so AddPay
                            // reaches return true rather than false.
                            await AlertDialog.ShowErrorMessage("请刷会员"); break;
                        }

                        break;
                    // Cards already used for mode 10 are passed as cardList, and payAmount is the
                    // raw unReceivedAmount, without _malingAmount or rounding.
                    case "10"://礼品卡
                        var giftCardMode = OrderBusiness.GetPayMode("10", false);
                        if (giftCardMode == null)
                        { await AlertDialog.ShowErrorMessage("未启用礼品卡支付"); return false; }
                        var giftCardPayNo = $"{BusinessConsts.Store.Code}_{orderObject.TradeNo}";
                        List<string> usedCards = orderObject.Pays.FindAll(x => x.No == "10").ConvertAll(x => x.CardNo);
                        await AlertDialog.ShowDialog<GiftCardPayForm, DialogResult>(new DialogCompOption() { Title = "礼品卡支付", Size = Size.Medium, ComponentParamters = new Dictionary<string, object> {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                            {
                                var vals = args.Data as GiftCardPayEntity;
                                if (vals != null)
                                {
                                   await AddGiftCardPayType(vals);////添加礼品卡支付
                                   await RefreshSummary();
                                   // Once nothing is left to pay, the accept shortcut runs; a
                                   // partial gift card payment only refreshes.
                                   if (unReceivedAmount <= 0)
                                   {
                                       //使用收款快捷键
                                       await OnKbTouchClick("accept");
                                   }
                                }
                                else
                                {
                                    await AlertDialog.ShowErrorMessage("支付信息为空");
                                }
                                StateHasChanged();
                            } )
                            },{ "payNo",giftCardPayNo},{ "cardList",usedCards },{ "busNo",orderObject.TradeNo},{ "payAmount", unReceivedAmount } } });
                        break;
                    // Coupons are not looked up with GetPayMode; the dialog receives the order and
                    // the amount due rounded to 2 places.
                    case "07"://电子券
                        await AlertDialog.ShowDialog<SearchElecCouponForm, DialogResult>(new DialogCompOption()
                        {
                            Title = "代金券",
                            Size = Size.Medium,
                            ComponentParamters = new Dictionary<string, object> {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                            {
                                var coupon = args.Data as Tuple<decimal, ElecCoupon>;
                                if (coupon != null)
                                {
                                   // The follow-up below runs only when AddCouponPayType returns
                                   // false; a true result skips even the summary refresh and
                                   // leaves only StateHasChanged.
                                   if(!await AddCouponPayType(coupon))
                                   {
                                      // Percent coupons recalculate every item first and then the
                                      // order, so the order total is rebuilt from the updated
                                      // items.
                                      if(orderObject != null && orderObject.Items != null && coupon?.Item2 != null && coupon.Item2.DiscountType == (int)DiscountTypeEnum.PERCENT)
                                      {
                                           foreach (OrderItem item in orderObject.Items)
                                            {
                                                OrderBusiness.Calculate(item, false);
                                            }
                                            OrderBusiness.Calculate(orderObject);
                                      }
                                        // The line setting MEMBER/scanCoupon_queryMember_auto
                                        // counts as 0 when absent; only the value 1 lets a coupon
                                        // bring its member onto an order that has none.
                                        string lineConfigQueryMember = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "scanCoupon_queryMember_auto") ?? "0";
                                        //1.扫码代金券自动查询会员请求成功/失败
                                        if (orderObject.Member == null && lineConfigQueryMember == "1" && coupon?.Item2 != null)
                                        {
                                            Model.Member memberC = coupon.Item2.Member;
                                            //会员和会员卡信息为空 更新会员信息&&刷会员业务操作
                                            if (coupon.Item2.CardList != null && coupon.Item2.CardList.Any())
                                            {
                                                memberC.CardList = coupon.Item2.CardList;
                                                memberC.DefaultCard = memberC.CardList[0];
                                                OrderObject newOrderCp = ObjectCopyUtil.DeepCloneByEmit(orderObject);
                                                newOrderCp.Member = memberC;
                                                EventsManager.MsgEvent.Send(BusinessConsts.MEMBER_INFO_CHANGE, new Tuple<OrderObject, ElecCoupon>(newOrderCp, coupon.Item2));
                                            }
                                        }
                                        await RefreshSummary();
                                   }
                                }
                                StateHasChanged();
                            } )},{ "orderObject", orderObject},{ "amount", OrderBusiness.ToRound(this.unReceivedAmount, 2) } } });
                        break;
                    // Member change applies the same member, one-use and default-card checks as
                    // points payment.
                    case "11"://会员零钱
                        if (orderObject != null && orderObject.IsMember == (int)YesOrNoEnum.Y)
                        {
                            //判断是否使用过
                            foreach (OrderPay pay in orderObject.Pays)
                            {
                                if (pay.No == "11")
                                {
                                    await AlertDialog.ShowErrorMessage("当前已使用过会员零钱付款"); return false;
                                }
                            }
                            //判断是否有会员卡
                            if (orderObject.Member != null && orderObject.Member.DefaultCard == null)
                            {
                                await AlertDialog.ShowErrorMessage("无会员卡不能进行会员零钱支付"); return false;
                            }
                            // A positive inputVal sets the preset amount, and zero or less falls
                            // back to unReceivedAmount: 20 stays 20, while 0 becomes whatever is
                            // due.
                            decimal payAmt = inputVal.ToDecimal();
                            payAmt = payAmt > 0 ? payAmt : unReceivedAmount;
                            await AlertDialog.ShowDialog<MemberSmallChangePayForm, DialogResult>(new DialogCompOption()
                            {
                                Title = "会员零钱",
                                Size = Size.Medium,
                                ComponentParamters = new Dictionary<string, object> {
                                { "OnAcceptClick", EventCallback.Factory.Create<decimal>(this, async (decimal payAmount) =>
                                {
                                    // The form returns the chosen amount; zero or less shows an
                                    // error and adds nothing.
                                    if (payAmount > 0)
                                    {
                                       await AddMemberSmallChangePayType(payAmount);
                                       await RefreshSummary();
                                       if (unReceivedAmount <= 0)
                                       {
                                           //使用收款快捷键
                                           await OnKbTouchClick("accept");
                                       }
                                    }
                                    else
                                    {
                                        await AlertDialog.ShowErrorMessage("支付信息为空");
                                    }
                                    StateHasChanged();
                                } )},{ "orderObject", orderObject},{"payAmount",payAmt } } });
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("请刷会员"); break;
                        }
                        break;
                    // Any other mode number, including 06, posts directly through AddPayType with
                    // the typed amount.
                    default:
                        if (AddPayType(mode, inputAmount))
                        { await RefreshSummary(); }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged with a fixed message only; no dialog is shown, and any row already added
                // stays in Pays.
                LogUtil.Error(ex, "添加支付异常");
            }

            // Reached after a direct posting, after a dialog closes, after a non-member or
            // CheckPay break, and after a caught exception.
            return true;
        }

        /// <summary>
        /// Turns a card result into an order row and runs the accept shortcut when nothing is left
        /// unpaid; both card dialog callbacks come through here, so a checked-only card and a
        /// charged card share one path and differ only in the stored status. The order is
        /// recalculated when PayRealAmount is on and the summary is refreshed, and the unpaid check
        /// reads unReceivedAmount only after both steps.
        /// </summary>
        private async Task AfterCardPay(MemberCardPayEntity data)
        {
            // Without a status the card was only checked (member.trade.pay.check): the row stays unpaid (0)
            // and WaitDealPayForm charges it (member.trade.pay) before the order closes.
            OrderPaymentStatus orderPaymentStatus = OrderPaymentStatus.未付款;
            if (!String.IsNullOrEmpty(data.OrderPaymentStatus))
            {
                // When the status string does not parse, TryParse still overwrites the out value
                // with the enum's default.
                Enum.TryParse<OrderPaymentStatus>(data.OrderPaymentStatus, out orderPaymentStatus);
            }
            //添加储值卡支付信息
            await AddCardPayType(data, orderPaymentStatus);
            if (BusinessDataCache.Cache.PayRealAmount())
            {//抹零后需要重新计算应收
                OrderBusiness.Calculate(orderObject);
            }
            await RefreshSummary();
            if (unReceivedAmount <= decimal.Zero)
            {
                //使用收款快捷键
                await OnKbTouchClick("accept");
            }
        }

        /// <summary>
        /// Builds the stored-value card row from a card result and appends it to orderObject.Pays,
        /// then returns an already finished task. The default status is succeeded, but AfterCardPay
        /// always passes one; a null card pay mode is guarded by ThrowMsgExIF before any row is
        /// built.
        /// </summary>
        private Task AddCardPayType(MemberCardPayEntity result, OrderPaymentStatus orderPaymentStatus = OrderPaymentStatus.succeeded)
        {
            //更新支付方式
            var payType = BusinessDataCache.Cache.GetCardPayMode();
            ThrowMsgExIF(payType == null, "不支持的支付方式");
            OrderPay orderPay = new OrderPay();
            orderPay.Id = SnowFlakeUtil.GetIdStr();
            orderPay.TenantId = BusinessConsts.TenantId;
            orderPay.TradeNo = orderObject.TradeNo;
            orderPay.OrderId = orderObject.Id;
            // OrderNo is the row's place in the order: with two rows present, the new one gets 3.
            orderPay.OrderNo = orderObject.Pays.Count + 1;
            orderPay.No = payType.No;
            orderPay.Name = payType.Name;
            // The card result amount goes through Fen2Yuan before it is stored, and the same value
            // fills Amount, InputAmount and PlatformPaid, while CardChangeAmount is converted
            // again from the same source.
            var cpToAmt = DecimalUtils.Fen2Yuan(result.TotalAmount);
            orderPay.Amount = cpToAmt; //订单金额
            orderPay.InputAmount = cpToAmt;//输入金额
                                           /*销售、退货时，支付金额一致*/
            if (orderObject.CashierAction == CashierAction.退货)
            {
                // Returns add ChangeAmount to InputAmount; sales in the else branch subtract it.
                orderPay.PaidAmount = orderPay.InputAmount + orderPay.ChangeAmount;
            }
            else
            {
                orderPay.PaidAmount = orderPay.InputAmount - orderPay.ChangeAmount;
            }
            orderPay.OverAmount = 0.00M;
            orderPay.ChangeAmount = 0.00M;
            //第三方抵扣
            orderPay.PlatformDiscount = 0.00M;
            orderPay.PlatformPaid = cpToAmt;//第三方支付
            orderPay.PayNo = result.TradeNo; //交易单
            orderPay.ChannelNo = null;
            orderPay.PayChannel = PayChannelEnum.UNKNOW;
            orderPay.VoucherNo = result.VoucherNo;
            orderPay.Status = (int)orderPaymentStatus;
            orderPay.AccountName = result.MemberName;
            orderPay.MemberId = result.MemberId;
            orderPay.CardNo = result.CardNo;
            //使用会员卡面号
            orderPay.CardFaceNo = result.CardFaceNo;
            orderPay.MemberMobileNo = result.Mobile;
            orderPay.CardChangeAmount = DecimalUtils.Fen2Yuan(result.TotalAmount);
            // Points go on the row only when the card's IsConsumePoint is Y; otherwise
            // CardChangePoint is 0.
            orderPay.CardChangePoint = result.MemCard.IsConsumePoint == (int)YesOrNoEnum.Y ? DecimalUtils.Fen2Yuan(result.PointValue) : 0M;
            orderPay.Pwd = result.Passwd;
            // UseConfirmed is true unless the result reports a password-free payment.
            orderPay.UseConfirmed = !result.IsNoPwd;
            orderPay.IncomeFlag = payType.IncomeFlag;
            orderPay.PointFlag = payType.PointFlag;
            orderPay.ShiftId = BusinessConsts.Shift.Id;
            orderPay.ShiftNo = BusinessConsts.Shift.No;
            orderPay.ShiftName = BusinessConsts.Shift.Name;
            orderPay.CreateUser = BusinessConsts.WorkerNo;
            orderPay.CreateDate = DateTime.Now.ToDateTimeString();
            //缓存更新
            orderObject.Pays.Add(orderPay);

            //更新会员信息&&更新标记
            if (string.IsNullOrEmpty(orderObject.MemberId))
            {
                // An order without a MemberId takes the card holder as its member, with MemberNo
                // set to the card number.
                orderObject.MemberId = result.MemberId;
                orderObject.CardFaceNo = result.CardFaceNo;
                orderObject.IsMember = (int)YesOrNoEnum.Y;
                orderObject.MemberMobileNo = result.Mobile;
                orderObject.MemberName = result.MemberName;
                orderObject.MemberNo = result.CardNo;
            }
            //积分需判断会员信息是否匹配
            if (orderObject.MemberId.Equals(result.MemberId))
            {
                // AddPoint is set only when the order's member is the card holder: an order
                // already bound to member A that pays with member B's card keeps its AddPoint.
                orderObject.AddPoint = DecimalUtils.Fen2Yuan(result.PointValue);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 添加现金或会员卡或银行卡支付
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private bool AddPayType(PayMode? mode, decimal amount)
        {
            // On returns the amount is negated before anything is stored, so 50 typed becomes -50.
            if (orderObject.CashierAction == CashierAction.退货)
            {
                amount = 0 - amount;
            }
            bool found = false;
            // Only cash merges into an existing row; every other mode, and the first cash payment,
            // appends a new row.
            if (mode.No == "01")
            {
                #region 查找支付记录
                found = false;
                OrderPay findOrderPay = orderObject.Pays.FirstOrDefault(x => x.No == mode.No);
                if (findOrderPay != null)
                {
                    // The extra cash is added to the existing row's InputAmount, and ChangeAmount
                    // is read from the order only after CalculateOrderPays has run on the updated
                    // row.
                    findOrderPay.InputAmount += amount;//客户支付
                                                       //调用支付重新计算方法
                    CalculateOrderPays();
                    findOrderPay.ChangeAmount = orderObject.ChangeAmount;//优惠找零
                                                                         //后结计算
                    findOrderPay.PaidAmount = findOrderPay.InputAmount - findOrderPay.ChangeAmount;//订单支付
                    findOrderPay.Amount = orderObject.PaidAmount;
                    found = true;
                }
                #endregion
            }
            if (found)
            {
                // After a merge, the first cash row's Amount is overwritten with its InputAmount
                // rounded to 2 places, replacing the order PaidAmount set just above: 50 earlier
                // plus 30 now gives InputAmount 80 and Amount 80.00.
                foreach (var item in orderObject.Pays)
                {
                    if (item.No == "01")
                    {
                        item.Amount = OrderBusiness.ToRound(item.InputAmount, 2);
                        break;
                    }
                }
            }
            else
            {
                // A new row starts with Amount, InputAmount and PaidAmount all equal to the signed
                // amount, and with status Success.
                OrderPay orderPay = new OrderPay();
                orderPay.Id = SnowFlakeUtil.GetIdStr();
                orderPay.TenantId = BusinessDataCache.Cache.Authc.TenantId;
                orderPay.TradeNo = orderObject.TradeNo;
                orderPay.OrderId = orderObject.Id;
                orderPay.OrderNo = orderObject.Pays.Count + 1;//（订单支付）序号
                orderPay.No = mode.No;
                orderPay.Name = mode.Name;
                orderPay.Amount = amount; //实收支付             
                orderPay.InputAmount = amount;//输入支付          
                orderPay.PaidAmount = amount;//支付金额
                orderPay.OverAmount = 0.00M;
                orderPay.ChangeAmount = 0.00M;
                orderPay.PlatformDiscount = 0.00M;
                orderPay.PlatformPaid = 0.00M;
                orderPay.PayNo = null;
                orderPay.Status = (int)VoucherPayStatus.Success; //付款状态
                // Mode 06 rows get a fixed status description.
                if (orderPay.No == "06")
                {
                    orderPay.StatusDesc = "手工抹零";
                }
                orderPay.PayTime = DateTimeUtil.GetNowFormat();
                orderPay.IncomeFlag = mode.IncomeFlag; //收入标记，0非收入1收入
                orderPay.PointFlag = mode.PointFlag; //计算积分标记，0否1是
                orderPay.ShiftId = BusinessConsts.Shift.Id;
                orderPay.ShiftNo = BusinessConsts.Shift.No;
                orderPay.ShiftName = BusinessConsts.Shift.Name;
                orderPay.CreateUser = BusinessConsts.Worker.No;
                orderPay.CreateDate = DateTimeUtil.GetNowFormat();

                //缓存更新
                orderObject.Pays.Add(orderPay);
                // A new cash row is added to Pays before CalculateOrderPays runs, so the
                // calculation includes it; its PaidAmount then nets ChangeAmount, adding it on
                // returns and subtracting it on sales, so 100 typed with change 15 pays 85.
                if (orderPay.No == "01")
                {
                    //调用支付重新计算方法
                    CalculateOrderPays();
                    orderPay.ChangeAmount = orderObject.ChangeAmount;//优惠找零
                                                                     //重新设置相关付款项的值
                    if (orderObject.CashierAction == CashierAction.退货)
                    {
                        orderPay.PaidAmount = orderPay.InputAmount + orderPay.ChangeAmount;//订单支付
                    }
                    else
                    {
                        orderPay.PaidAmount = orderPay.InputAmount - orderPay.ChangeAmount;//订单支付
                    }
                }
            }

            // The result is true on every path through this method.
            return true;
        }
    }
}
