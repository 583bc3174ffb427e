/*
 * Handles the side actions of the checkout dialog for the current order. These are checking for
 * unfinished online payments, dispatching menu and hotkey commands, opening the whole-order
 * discount and bargain dialogs, putting the cash-change remainder into a member's wallet, and
 * quick payment from a typed or scanned code. Hotkeys and toolbar clicks both resolve a permission
 * code and go through MenuAction, which checks order state before CheckAuthz opens the discount or
 * bargain dialog. The callbacks of those dialogs edit orderObject's promotions, recalculate,
 * refresh the grid and then the coupons. Checkout ends by raising OnAcceptClick with an Accept
 * event, while voiding and suspending raise it with SyncOrder after closing the form.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using Plugin.Maui.Audio;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
{
    /// <summary>
    /// Code typed or scanned for a quick payment; QuickPay acts on it only when it is non-empty,
    /// and InitUi resets it to null.
    /// </summary>
    private string _inputCode = default!;

    /// <summary>
    /// Pay mode number that goes with _inputCode; when it equals BusinessConsts.CHECKOUT_NO,
    /// QuickPay adds nothing.
    /// </summary>
    private string _inputPayModeNo = default!;

    /// <summary>
    /// 是否已核销，只是辅助验证
    /// </summary>
    private bool checkState = false;

    /// <summary>
    /// 第三方支付检查
    /// </summary>
    /// <param name="isCheck"></param>
    /// <returns></returns>
    private async Task<bool> CheckPay(bool isCheck = false)
    {
        // A previous call made with isCheck true, in which the cashier declined manual
        // verification, leaves this flag set. This call then passes without querying and clears
        // the flag, so only one check is skipped.
        if (checkState == true)
        {
            checkState = false;
            return true;
        }

        // Loads the sale pay logs for this trade number and keeps only pay type codes "05" and
        // "04"; every later step looks at these records only.
        var payLogs = (await OnLinePayLogBusiness.Instance.QueryPayLogRecord(OnLinePayBusTypeEnum.Sale, orderObject.TradeNo)).Where(x => x.PayTypeNo == "05" || x.PayTypeNo == "04").ToList();

        if (payLogs != null && payLogs.Any())
        {
            //无支付成功的记录才
            if (payLogs.Where(x => x.PayStatus == OnLinePayPayStatusEnum.Success).FirstOrDefault() == null)
            {
                //判断是否有正在支付中记录
                var payingRecord = payLogs.Where(x => x.PayStatus == OnLinePayPayStatusEnum.Pay && x.QuoteStatus == OnlinePayQuoteStatusEnum.None).FirstOrDefault();
                // A record still in Pay status with QuoteStatus None has started but is not yet
                // tied to any receipt; only the first such record is offered for manual
                // verification.
                if (payingRecord != null)
                {
                    var confirmRes = await AlertDialog.ShowConfirm("当前订单存在正在进行的支付,是否立即手工核销?", "支付提醒", true, true, Size.Small, "确认", "取消");
                    if (confirmRes == DialogResult.Yes)
                    {
                        // The amount to verify is what is still unpaid, plus the order's
                        // MalingAmount when the PayRealAmount setting is on. For example, 48.50
                        // unpaid plus a MalingAmount of 0.50 gives 49.00.
                        decimal amount = unReceivedAmount;
                        if (BusinessDataCache.Cache.PayRealAmount())
                        {
                            amount += orderObject.MalingAmount;
                        }

                        // The verification dialog receives the amount, the business type and pay
                        // type of the pending record, IsRefund set to false, and a callback it
                        // runs after a successful verification.
                        DialogCompOption option = new DialogCompOption()
                        {
                            Title = "在线支付核销",
                            Size = Size.Large,
                            ComponentParamters = new Dictionary<string, object?>(){
                                { nameof(POSForBlazor.Components.OnlinePayCheckDialogComp.OnCheckSuccessCallback), new Func<ScanPayResult,Task<OnlinePayQuoteVModel>>(
                                    async (data)=>{
                                        // The callback finishes the order in a fixed order: it
                                        // adds the verified payment, recalculates when
                                        // PayRealAmount is on, refreshes the summary and then runs
                                        // DoCheckOut, so checkout sees the new payment in the
                                        // totals.
                                        await AlertDialog.ShowInfoMessage("核销成功！确定后本单完成结账");
                                        if(data!=null)
                                        {
                                            //处理在线支付，回执操作
                                            await AddMPayType(data);

                                            if (BusinessDataCache.Cache.PayRealAmount())
                                            {
                                                OrderBusiness.Calculate(orderObject);
                                            }
                                            await RefreshSummary();

                                            await DoCheckOut();
                                        }
                                        else
                                        {
                                            await AlertDialog.ShowErrorMessage( "支付信息为空");
                                        }

                                        //返回关联数据
                                        return new OnlinePayQuoteVModel()
                                        {
                                            OnlinePayLogId=data.OnlinePayLogId,
                                            QuotePayNo=data.PayNo,
                                            QuoteTradeNo = orderObject.TradeNo
                                        };
                                    })
                                },
                                //传入参数
                                {
                                    nameof(POSForBlazor.Components.OnlinePayCheckDialogComp.Amount),amount
                                },
                                {
                                    nameof(POSForBlazor.Components.OnlinePayCheckDialogComp.BusType),payingRecord.BusType
                                },
                                {
                                    nameof(POSForBlazor.Components.OnlinePayCheckDialogComp.PayTypeNo),payingRecord.PayTypeNo
                                },
                                {
                                    nameof(POSForBlazor.Components.OnlinePayCheckDialogComp.IsRefund),false
                                }
                            }
                        };

                        // The dialog is awaited, but CheckPay still returns false so the caller
                        // does not go on with its own checkout; completion happens only through
                        // the callback above.
                        await AlertDialog.ShowDialog<POSForBlazor.Components.OnlinePayCheckDialogComp, DialogResult>(option);

                        return false;
                    }
                    else
                    {
                        // Declining stores isCheck in checkState, so when isCheck is true the next
                        // CheckPay call returns true at once.
                        checkState = isCheck;
                    }
                }
            }
        }

        // With no matching logs, a success already logged, no pending record, or a declined prompt
        // with isCheck false, the order is allowed to proceed.
        return true;
    }

    private async Task ActionHootkey(HookKeyItem hookItem)
    {
        // Hotkeys carry the module as a string; it is parsed to ModuleKeyCode, mapped to a
        // permission code and dispatched through MenuAction like a toolbar click.
        var moduleKey = ModuleKeyCode.None;
        // The TryParse result is not checked: when hookItem.Module names no ModuleKeyCode,
        // moduleKey holds the enum's zero value and is still passed on.
        var hotKeyResult = Enum.TryParse<ModuleKeyCode>(hookItem.Module, out moduleKey);
        var permissionCode = PermissionUtils.GetModulePermission(moduleKey);

        await MenuAction(moduleKey, permissionCode);
    }

    private async Task AddCodeCardPay(bool isAddCardPay = false)
    {
        // Looks up the pay mode numbered "02"; a null result means it is not enabled, and the user
        // sees an error with no payment added.
        var payMode = OrderBusiness.GetPayMode("02");
        if (payMode == null)
        {
            await AlertDialog.ShowErrorMessage("未启用储值卡支付");
            return;
        }
        // With isAddCardPay true the call only checks that the pay mode exists and adds no
        // payment.
        if (isAddCardPay)
        {
            return;
        }
        await AddPay(payMode);
    }

    /// <summary>
    /// 结账窗体的事件：找零尾数存入零钱后（accept）提示存入的金额；单据随后由 CheckoutBySmallChange 最后的 accept 完成结账
    /// </summary>
    private Task OnEvent(TransparentEventArgs args)
    {
        // Data must be an OrderObject or the cast throws. InvokeAsync runs the message on the
        // component's dispatcher, which matters because CheckoutBySmallChange calls this from
        // inside Task.Run.
        var order = (OrderObject)args.Data;
        return InvokeAsync(() => AlertDialog.ShowInfoMessage($"成功存入会员零钱：{order.SmallChangeAmount}元"));
    }

    /// <summary>
    /// Injected toast service used to show errors from the wallet deposit.
    /// </summary>
    [Inject]
    private ToastService Toast { get; set; } = default!;

    /// <summary>
    /// 提示音播放
    /// </summary>
    private readonly IAudioManager audioProvider = AudioManager.Current;

    /// <summary>
    /// Offers to put the remainder of a cash change into the member's wallet, then accepts the
    /// order through OnAcceptClick. The wallet step needs both MEMBER settings present, a member on
    /// the order, a changeWalletSelect that parses to a value other than None, and
    /// memberChangeWallet equal to "1".
    /// </summary>
    private async Task CheckoutBySmallChange()
    {
        // Stays true on every path here, so the final accept runs whether the deposit was skipped,
        // declined, succeeded or reported an error; only a thrown exception stops it.
        bool isCheckout = true;
        try
        {
            string? changeWallet = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "memberChangeWallet");
            string? changeWalletSelect = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "changeWalletSelect");
            if (changeWallet != null && changeWalletSelect != null && orderObject.Member != null)

            {
                //小于多少需要存入。如5角0,1元0,5元0
                SmallChangeLessAmountEnum smallChangeLessAmountEnum = SmallChangeLessAmountEnum.None;
                Enum.TryParse(changeWalletSelect, out smallChangeLessAmountEnum);
                if (smallChangeLessAmountEnum != SmallChangeLessAmountEnum.None)
                {

                    // The enum's underlying number divided by 10 and rounded to 2 places is the
                    // step the change is cut to; for example, an underlying value of 10 gives
                    // 1.00.
                    decimal roundAmount = OrderBusiness.ToRound((decimal)smallChangeLessAmountEnum / 10m, 2);
                    if (roundAmount > new decimal(0))
                    {
                        // The remainder is the part of ChangeAmount above the largest whole
                        // multiple of roundAmount. With roundAmount 1.00 and ChangeAmount 7.35,
                        // Math.Floor gives 7 and the remainder is 0.35; a change of exactly 7.00
                        // leaves 0, and nothing is offered.
                        var changAmountRemaind = orderObject.ChangeAmount - Math.Floor(orderObject.ChangeAmount / roundAmount) * roundAmount;
                        // The deposit is offered only when both the remainder and the change
                        // itself are positive.
                        bool isShow = (changAmountRemaind > 0 && orderObject.ChangeAmount > 0);
                        if (changeWallet == "1" && isShow)
                        {
                            var money = changAmountRemaind;
                            // The deposit uses Member.No, while the prompt shows MemberNo; the
                            // prompt appears only when MemberId is set and MemberNo is not blank.
                            var no = orderObject.Member.No;

                            var memberId = orderObject.MemberId;
                            var memberNo = orderObject.MemberNo;

                            if (memberId != null && !string.IsNullOrWhiteSpace(memberNo))
                            {
                                // Choosing the second button skips the deposit but still reaches
                                // the accept at the end of the method.
                                var result = await AlertDialog.ShowConfirm($"会员[{memberNo}],现金找零金额:[{orderObject.ChangeAmount}],是否将尾数[{changAmountRemaind}]存入零钱", "存入零钱", true, true, Size.Medium, "存入零钱", "不存,立即结账");
                                if (result == DialogResult.Yes)
                                {
                                    //存入 走支付判断
                                    await Task.Run(async () =>
                                    {
                                        // The deposit runs on a worker thread through Task.Run and
                                        // is awaited, so it finishes before the order is accepted.
                                        OrderBusiness orderBusiness = new OrderBusiness();
                                        var orderResult = await orderBusiness.ChangeWalletAsync(money, no, new CheckoutPayModeDto()
                                        {
                                            Order = orderObject
                                        });
                                        // A non-empty Success collection shows the deposited
                                        // amount through OnEvent; Error is checked separately, so
                                        // one result can trigger both messages.
                                        if (orderResult.Success != null && orderResult.Success.Any())
                                        {
                                            TransparentEventArgs newArgs = new TransparentEventArgs(TransparentAction.Accept, "accept", orderObject);
                                            await OnEvent(newArgs);
                                        }

                                        if (orderResult.Error != null)
                                        {
                                            SystemSound.Vibrate();
                                            await Toast.ShowError($"{orderResult.Error.Message}");
                                            // Error feedback is a vibration, a toast with the
                                            // error message, and the speech_error.wav asset played
                                            // through audioProvider.
                                            audioProvider.CreateFromAsset("speech_error.wav")!.Play();//播报错误
                                        }
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            isCheckout = true;
            // The failure is logged and rethrown, so the accept below does not run and the caller
            // sees the exception.
            LogUtil.Error("会员零钱处理异常：payForm.CheckoutBySmallChange " + ex.Message);
            throw;
        }

        //如果需要执行结账
        if (isCheckout)
        {
            TransparentEventArgs newArgs = new TransparentEventArgs(TransparentAction.Accept, "accept", orderObject);
            // The Accept event passed to OnAcceptClick completes the checkout of orderObject.
            await OnAcceptClick.InvokeAsync(newArgs);
        }
    }

    private Task OnOrderOperateClick(ModuleKeyCode module)
    {
        // Toolbar clicks look up the permission code for the module the same way ActionHootkey
        // does, so both routes share MenuAction.
        var permissionCode = PermissionUtils.GetModulePermission(module);
        return MenuAction(module, permissionCode);
    }

    private async Task MenuAction(ModuleKeyCode module, string _permissionCode)
    {
        // Every case, including the ones that only break, goes on to the focus step after the
        // switch.
        switch (module)
        {
            //消单
            case ModuleKeyCode.OrderDelete:

                var confrimResult = await AlertDialog.ShowConfirm("确定消单？", "操作提醒", true, true, Size.Small, "确认", "取消");
                if (confrimResult == DialogResult.Yes)
                {
                    // A checkout already in progress (isAccepting) turns the void into a no-op,
                    // even after the cashier confirmed it.
                    if (isAccepting)
                    {
                        return;
                    }

                    // The order's online payment state is reset before the void is sent on.
                    OrderBusiness.Instance.RestoreOnlinePayToInit(orderObject);

                    //走消单
                    await CloseForm();
                    // The form is closed first, then SyncOrder with "消单" is raised so the owner
                    // handles the void.
                    TransparentEventArgs newArgs = new TransparentEventArgs(TransparentAction.SyncOrder, "消单", orderObject);
                    await OnAcceptClick.InvokeAsync(newArgs);
                }
                break;
            //挂单
            case ModuleKeyCode.OrderSuspend:
                //练习模式下禁止挂单
                if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
                {
                    // Practice mode stops here with an error; the form stays open.
                    await AlertDialog.ShowErrorMessage("练习模式不能使用此功能！");
                    break;
                }

                // Suspending asks for no confirmation: it closes the form and passes the order to
                // the owner with SyncOrder and "挂单".
                await CloseForm();

                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.SyncOrder, "挂单", orderObject));
                break;
            //议价
            case ModuleKeyCode.PriceBargain:
                {
                    // isGo gates each rule in turn; once one rule blocks, the later rules and the
                    // permission check are skipped.
                    bool isGo = true;
                    //如果支付不成功，就不做议价（防止银行卡，微信，支付宝提示信息存在，再修改价格，不联动操作报错）
                    if (isGo && orderObject != null)
                    {
                        if (orderObject.Pays != null && orderObject.Pays.Count > 0)
                        {
                            isGo = false;
                            await AlertDialog.ShowErrorMessage("已存在支付信息，禁止整单议价，如需继续，请先清空支付");
                        }
                    }

                    // 其他 2065策略  包含促销商品，不可以做议价
                    if (isGo && orderObject != null)
                    {
                        // When the sales setting allow_order_discount_for_promotioned_product is
                        // "0", any item that carries a coupon promotion blocks the bargain; an
                        // empty value or any other value lets it pass.
                        string value = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");
                        if (!(string.IsNullOrEmpty(value) == true) && value.Equals("0"))
                        {
                            foreach (var item in orderObject.Items)
                            {
                                if (item.Promotions.Exists(x => x.PromotionType == PromotionType.优惠券))
                                {
                                    isGo = false;
                                    await AlertDialog.ShowErrorMessage("当前订单中包含促销商品,不允许做整单议价");
                                    break;
                                }
                            }
                        }
                    }

                    //不是议价情况下走权限验证
                    if (isGo)
                    {
                        // CheckAuthz is given the PriceBargain permission code and a callback that
                        // opens the bargain dialog with the auth data it returns.
                        await CheckAuthz(module, PermissionUtils.GetModulePermission(ModuleKeyCode.PriceBargain), async args =>
                        {
                            await OpenBargainDialog(orderObject, args);
                        });
                    }
                }
                break;
            //折扣
            case ModuleKeyCode.Discount:
                {
                    // Same gating as the bargain case: existing payments block the discount before
                    // any promotion rule is checked.
                    bool isGo = true;
                    //目前正常的支付方式，定金还未触发支付
                    if (isGo && orderObject != null)
                    {
                        if (orderObject.Pays != null && orderObject.Pays.Count > 0)
                        {
                            isGo = false;
                            await AlertDialog.ShowErrorMessage("已存在支付信息，禁止整单折扣，如需继续，请先清空支付");
                        }
                    }

                    //2065策略
                    if (isGo && orderObject != null)
                    {
                        //处理2065，全部是促销商品
                        List<OrderItem> coupons = new List<OrderItem>();
                        // Unlike bargaining, the discount is blocked only when every item carries
                        // a coupon promotion; a single item without one is enough to allow it.
                        string value = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");
                        if (!(string.IsNullOrEmpty(value) == true) && value.Equals("0"))
                        {
                            foreach (var item in orderObject.Items)
                            {
                                if (item.Promotions.Exists(x => x.PromotionType == PromotionType.优惠券))
                                {
                                    coupons.Add(item);
                                }
                            }
                        }

                        // When the setting is not "0", coupons stays empty, so this matches only
                        // an order whose Items list is empty. The break leaves the switch, and the
                        // focus step still runs.
                        if (coupons.Count == orderObject.Items.Count)
                        {
                            isGo = false;
                            await AlertDialog.ShowErrorMessage("当前订单中全为促销商品,不允许做整单折扣");
                            break;
                        }
                    }

                    //不是折扣情况下走权限验证
                    if (isGo)
                    {
                        // Opens the discount dialog only after the Discount permission check
                        // succeeds.
                        await CheckAuthz(module, PermissionUtils.GetModulePermission(ModuleKeyCode.Discount), async args =>
                        {
                            await OpenDiscountDialog(orderObject, args);
                        });
                    }
                }
                break;
            //金额键盘
            case ModuleKeyCode.IntelliAmount:
                //目前只是阻止付款界面默认占用
                break;
            //numEvent
            case ModuleKeyCode.NumberEvent:
                // NumberEvent, like IntelliAmount above, is accepted and does nothing on this
                // page.
                break;
            //开钱箱
            case ModuleKeyCode.OpenBox:
            // Both the button code and the hotkey code open the cash drawer after CheckAuthz
            // succeeds with the permission code passed in.
            case ModuleKeyCode.OpenCashBox://结账页[开钱箱]按钮与快捷键
                await CheckAuthz(module, _permissionCode, async (args) =>
                {
                    // Every manual drawer opening is logged with the cashier's number.
                    LogUtil.Info("收银员<" + BusinessConsts.Worker.No + ">在订单结账页手动打开钱箱");
                    //走打印类
                    await Task.Run(async () =>
                    {
                        // The drawer is opened on a worker thread; a null result or a false Item1
                        // shows Item2 as the error.
                        var result = await PrintHelper.OpenCashBox(orderObject);
                        if (result?.Item1 != true)
                        {
                            await AlertDialog.ShowErrorMessage(result?.Item2);
                        }
                    });
                });
                break;

            // BlockList and OrderRefund are listed so that they do nothing here apart from the
            // focus step.
            case ModuleKeyCode.BlockList:
                break;

            case ModuleKeyCode.OrderRefund:
                break;
        }

        //控制焦点
        if (inputAmount != null)
        {
            // Selecting all text in the amount input returns focus there, so the next keystroke
            // replaces the amount.
            await inputAmount.SelectAllTextAsync();
        }
    }

    /// <summary>
    /// 打开折扣
    /// </summary>
    /// <param name="orderObject"></param>
    /// <param name="authc"></param>
    /// <returns></returns>
    private async Task<bool> OpenDiscountDialog(DALLALIN.RENRIRA.Android.Model.DataModels.OrderObject orderObject, DALLALIN.RENRIRA.Android.Model.VModels.AuthVModel authc)
    {
        // Returns true only when building or showing the dialog threw; the exception is logged,
        // not rethrown.
        bool isException = false;

        try
        {
            DialogCompOption option = new DialogCompOption()
            {
                Title = "整单折扣",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?> {
                {
                    nameof(OrderDiscountDialogForm.OnAcceptClick),
                    EventCallback.Factory.Create<TransparentEventArgs>(
                        this, async (args) =>
                        {
                            // The dialog reports the cashier's choice through Action. Any action,
                            // including one not listed, still ends with RefreshCalculateCoupon
                            // after the switch.
                            switch (args.Action)
                            {
                                //删除
                                case TransparentAction.Delete:
                                case TransparentAction.Cancel://折扣窗口恢复原价
                                    // Delete and Cancel remove the whole-order discount from the
                                    // order and from every item, then refresh the grid; with no
                                    // such promotion nothing changes.
                                    if (orderObject.Promotions != null)
                                    {
                                        if (orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.整单折扣))
                                        {
                                            orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.整单折扣);
                                            orderObject.Items.ForEach(x =>
                                            {
                                                x.Promotions.RemoveAll(y => y.PromotionType == PromotionType.整单折扣);
                                            });

                                            await UpdateGridAllRow();
                                        }
                                    }
                                    break;
                                //更新
                                case TransparentAction.Accept:
                                case TransparentAction.Confirm://折扣窗口确认
                                    // Confirm needs Data to be a Tuple<decimal, string> holding
                                    // the discount value and the reason.
                                    var discountAndReason = args.Data as Tuple<decimal, string>;
                                    var discount = discountAndReason.Item1;
                                    var reason = discountAndReason.Item2;

                                    // An existing whole-order discount is reused, so repeated
                                    // confirms edit one promotion instead of adding another.
                                    PromotionOrder? currPromotion = null;
                                    if (orderObject.Promotions != null)
                                    {
                                        if (orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.整单折扣))
                                        {
                                            currPromotion = orderObject.Promotions.Find(x => x.PromotionType == PromotionType.整单折扣);
                                        }
                                        else
                                        {
                                            currPromotion = PromotionBusiness.NewPromotion(orderObject, PromotionType.整单折扣);
                                            orderObject.Promotions.Add(currPromotion);
                                        }
                                    }
                                    else
                                    {
                                        currPromotion = PromotionBusiness.NewPromotion(orderObject, PromotionType.整单折扣);
                                        orderObject.Promotions.Add(currPromotion);
                                    }

                                    //促销基本类型
                                    currPromotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                                    currPromotion.Reason = reason;
                                    currPromotion.Amount = orderObject.Amount;

                                    //计算订单优惠应减的金额
                                    currPromotion.DiscountRate = OrderBusiness.ToRound(discount / 100, 2);
                                    // The entered discount is divided by 100 and rounded to 2
                                    // places, and DiscountAmount is Amount times that rate. An
                                    // entry of 85 on an Amount of 200.00 gives a rate of 0.85 and
                                    // 170.00.
                                    currPromotion.DiscountAmount = OrderBusiness.ToRound(orderObject.Amount * currPromotion.DiscountRate, 2);
                                    currPromotion.Enabled = false;//不启用优惠，交由PromotionBusiness.Calculate转换到红冲
                                    //计算重新开票价格
                                    PromotionBusiness.Calculate(orderObject, currPromotion);

                                    //刷新表格
                                    await UpdateGridAllRow();

                                    //日志
                                    string showTips = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[整单折扣]操作,折扣原因为[{reason}],折扣为[{discount}]";
                                    LogUtil.Info(showTips);
                                    // The business log records the operation with the trade number
                                    // and the receivable amount after recalculation.
                                    WriteBizLog(LogAction.KeySuccess, ModuleKeyCode.Discount, showTips, "", orderObject.TradeNo, orderObject.ReceivableAmount);

                                    //任务提醒
                                    if (BusinessConsts.EnableVice)
                                    {
                                        // When BusinessConsts.EnableVice is set, the updated order
                                        // is published on the "vice:order" message channel as an
                                        // orderItem notice.
                                        EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.orderItem, orderObject));
                                    }

                                    break;
                            }

                            //最后刷新促销
                            await RefreshCalculateCoupon();
                        })
                },
                {
                    nameof(OrderDiscountDialogForm.orderObject),
                    orderObject
                },
                {
                    nameof(OrderDiscountDialogForm.auth),
                    authc
                }
            }
            };

            // The dialog gets the callback, the order to edit and the auth data from the
            // permission check.
            await AlertDialog.ShowDialog<OrderDiscountDialogForm, DialogResult>(option);
        }
        catch (Exception ex)
        {
            isException = true;
            LogUtil.Error(ex, "整单折扣异常");
        }

        return isException;
    }

    /// <summary>
    /// 打开议价
    /// </summary>
    private async Task<bool> OpenBargainDialog(DALLALIN.RENRIRA.Android.Model.DataModels.OrderObject orderObject, DALLALIN.RENRIRA.Android.Model.VModels.AuthVModel authc)
    {
        // Returns true only when building or showing the bargain dialog threw; the error is logged
        // and not rethrown.
        bool isException = false;

        try
        {
            DialogCompOption option = new DialogCompOption()
            {
                Title = "整单议价",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?> {
                {
                    nameof(OrderBargainDialog.OnAcceptClick),
                    EventCallback.Factory.Create<TransparentEventArgs>(
                        this, async (args) =>
                        {
                            // Handles the bargain dialog's actions the same way the discount
                            // dialog's are handled, but for the 单品议价 promotion type.
                            switch (args.Action)
                            {
                                //删除
                                case TransparentAction.Delete:
                                case TransparentAction.BargainCancel://议价窗口恢复原价

                                    // Delete and BargainCancel remove the bargain promotion from
                                    // the order and from every item, then refresh the grid.
                                    if (orderObject.Promotions != null)
                                    {
                                        if (orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.单品议价))
                                        {
                                            orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);
                                            orderObject.Items.ForEach(x =>
                                            {
                                                x.Promotions.RemoveAll(y => y.PromotionType == PromotionType.单品议价);
                                            });

                                            await UpdateGridAllRow();
                                        }
                                    }

                                    break;
                                //更新
                                case TransparentAction.Accept:
                                case TransparentAction.BargainOK://议价窗口确认

                                    // Data carries the new order total and the reason as a
                                    // Tuple<decimal, string>.
                                    var amountAndReason = args.Data as Tuple<decimal, string>;
                                    var amount = amountAndReason.Item1;
                                    var reason = amountAndReason.Item2;

                                    PromotionOrder? currPromotion = null;
                                    if (orderObject.Promotions != null)
                                    {
                                        if (orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.单品议价))
                                        {
                                            currPromotion = orderObject.Promotions.Find(x => x.PromotionType == PromotionType.单品议价);
                                        }
                                        else
                                        {
                                            currPromotion = PromotionBusiness.NewPromotion(orderObject, PromotionType.单品议价);
                                            orderObject.Promotions.Add(currPromotion);
                                        }
                                    }
                                    else
                                    {
                                        currPromotion = PromotionBusiness.NewPromotion(orderObject, PromotionType.单品议价);
                                        orderObject.Promotions.Add(currPromotion);
                                    }

                                    //促销基本类型
                                    currPromotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                                    // BargainPrice stores the new total entered by the cashier.
                                    currPromotion.BargainPrice = amount;
                                    currPromotion.Reason = reason;
                                    currPromotion.Enabled = false;//不启用优惠，交由PromotionBusiness.Calculate转换到红冲

                                    //计算折扣
                                    if (orderObject.Amount == 0)
                                    {
                                        // A zero order amount would make the division below fail,
                                        // so the rate is set to 100 instead.
                                        currPromotion.DiscountRate = 100;
                                    }
                                    else
                                    {
                                        // The rate is the new total over the original, rounded to
                                        // 2 places. The reduction set next is Amount minus
                                        // MalingAmount minus the new total: bargaining 200.00 with
                                        // a MalingAmount of 0.50 down to 150.00 gives a rate of
                                        // 0.75 and a reduction of 49.50.
                                        currPromotion.DiscountRate = OrderBusiness.ToRound(amount / orderObject.Amount, 2);
                                    }

                                    //计算订单优惠应减的金额
                                    currPromotion.DiscountAmount = OrderUtils.ToRound(orderObject.Amount + orderObject.MalingAmount * -1 - amount, 2);
                                    currPromotion.Enabled = false;
                                    //计算重新开票价格
                                    PromotionBusiness.Calculate(orderObject, currPromotion);

                                    //刷新表格
                                    await UpdateGridAllRow();

                                    //日志
                                    string showTips = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[整单议价]操作,改价原因为[{reason}],改价金额为[{amount}]";
                                    LogUtil.Info(showTips);
                                    // Logged under PriceBargain with the trade number and the
                                    // recalculated receivable amount.
                                    WriteBizLog(LogAction.KeySuccess, ModuleKeyCode.PriceBargain, showTips, "", orderObject.TradeNo, orderObject.ReceivableAmount);

                                    //任务提醒
                                    if (BusinessConsts.EnableVice)
                                    {
                                        EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.orderItem, orderObject));
                                    }

                                    break;
                            }

                            //最后刷新促销
                            await RefreshCalculateCoupon();
                        })
                },
                {
                    nameof(OrderBargainDialog.orderObject),
                    orderObject
                },
                {
                    nameof(OrderBargainDialog.auth),
                    authc
                }
            }
            };

            // Shows the bargain dialog; its callback applies or removes the promotion.
            await AlertDialog.ShowDialog<OrderBargainDialog, DialogResult>(option);
        }
        catch (Exception ex)
        {
            isException = true;
            LogUtil.Error(ex, "整单议价异常");
        }

        return isException;
    }

    /// <summary>
    /// 快速付款
    /// </summary>
    private async Task QuickPay()
    {
        // Quick payment needs a non-empty code and a pay mode other than
        // BusinessConsts.CHECKOUT_NO; otherwise nothing is added.
        if (!string.IsNullOrEmpty(_inputCode) && _inputPayModeNo != BusinessConsts.CHECKOUT_NO)
        {
            // A 100 ms pause comes before the payment is added.
            await Task.Delay(100);

            //扫码枪
            if (_inputPayModeNo == "04" || _inputPayModeNo == "05" || _inputPayModeNo == "09")
            {
                // Codes "04", "05" and "09" share one PayMode with No "0405", which is built here
                // rather than looked up, and the scanned code is passed with it.
                await AddPay(new PayMode() { No = "0405" }, _inputCode);
            }
            //快捷支付
            else
            {
                // Other numbers are looked up with GetPayMode, and the result is passed to AddPay
                // even when it is null.
                var payMode = OrderBusiness.GetPayMode(_inputPayModeNo);
                await AddPay(payMode, _inputCode);
            }
        }
        await Task.CompletedTask;
    }

    private void InitUi()
    {
        // Clears the quick-pay input so QuickPay does nothing until new values are set.
        _inputCode = null!;
        _inputPayModeNo = null!;
    }
}
