/*
 * Shows a dialog that recharges a member's stored-value card and records the sale. On start it
 * loads the pay types whose RechargeFlag is 1 and the card's recharge scheme. If a scheme is
 * found, gift amount, gift points and coupons come from a scheme tier. If not, or when the
 * operator ticks free recharge, the operator types the gift amount and a worker gift limit
 * applies. Submit validates the form, builds a request with amounts scaled by 100, and saves a
 * local order and an online pay log. It then calls the recharge directly when the pay type needs
 * no scan, or opens a scan-pay dialog whose success callback runs the recharge. A manual-check
 * button lets the operator settle a scan payment for the last trade number, and the layout is
 * built by hand in BuildRenderTree.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Globalization;
using System.Linq.Expressions;
using System.Text;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;

/// <summary>
/// The dialog closes with DialogResult.Yes both after a successful recharge and when the operator
/// presses cancel.
/// </summary>
public class CardRechargeDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 会员
    /// </summary>
    [Parameter]
    public Model.Member Member { get; set; }

    /// <summary>
    /// 要充值的会员卡
    /// </summary>
    [Parameter]
    public MemberCard Card { get; set; }



    /// <summary>
    /// 操作员
    /// </summary>
    [Parameter]
    [EditorRequired]
    public AuthVModel Auth { get; set; }

    /// <summary>
    /// 是否自由充值
    /// </summary>
    private bool freeFlag { get; set; } = true;

    /// <summary>
    /// 充值备注
    /// </summary>
    private String description { get; set; } = string.Empty;

    /// <summary>
    /// 允许编辑金额
    /// </summary>
    private bool inputPcFlag { get; set; } = true;
    /// <summary>
    /// 充值选项金额
    /// </summary>
    private List<decimal> amountTags { get; set; } = new List<decimal>();

    /// <summary>
    /// 充值金额
    /// </summary>
    private decimal rechargeAmount { get; set; } = 0;
    /// <summary>
    /// 赠送金额
    /// </summary>
    private decimal giftAmount { get; set; } = 0;

    /// <summary>
    /// 到账金额=充值金额+赠送金额
    /// </summary>
    private decimal TotalAmount => rechargeAmount + giftAmount;

    /// <summary>
    /// 赠送的优惠券
    /// </summary>
    private List<ElecCoupon> couponList { get; set; } = new List<ElecCoupon>();

    /// <summary>
    /// 赠送积分
    /// </summary>
    private decimal giftPoint { get; set; } = 0;

    /// <summary>
    /// 支付方式
    /// </summary>
    private PayMode payMode { get; set; }

    /// <summary>
    /// Sales worker picked through OnSelectWorker, or null when none is chosen; GetRechargeRequest
    /// sends its No and Name as SalesCode and SalesName, or empty strings when it is null.
    /// </summary>
    private Worker? worker { get; set; }
    /// <summary>
    /// Filled once in OnInitializedAsync and handed to PayModeComp as the list the operator can
    /// choose from.
    /// </summary>
    private List<PayMode> payModes { get; set; }

    /// <summary>
    /// 使用的充值方案描述
    /// </summary>
    private string rechargeSchemeDesc { get; set; }

    /// <summary>
    /// 使用的充值方案
    /// </summary>
    private MemberCardRechargeSchemeResponse? scheme { get; set; }

    /// <summary>
    /// 交易号
    /// </summary>
    private string busNo { get; set; } = string.Empty;

    /// <summary>
    /// The pay-mode list is built before the scheme is loaded, so both are ready for the first
    /// render that follows initialization.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Only cached pay types with RechargeFlag equal to 1 are offered for recharging.
        payModes = BusinessDataCache.Cache.PayTypes.Where(o => o.RechargeFlag == 1).ToList();
        // The scheme decides whether the dialog starts in scheme mode or in free mode.
        await LoadRechargeScheme();
    }

    /// <summary>
    /// The work runs only when Card is set; with a null Card nothing changes, and freeFlag keeps
    /// its default of true.
    /// </summary>
    private async Task LoadRechargeScheme()
    {
        await Invoke(async () =>
        {
            // Checked before the scheme query, inside the Invoke wrapper like every other step
            // here.
            CheckOnline();
            //查询充值方案
            if (Card != null)
            {
                MemberCardRechargeSchemeResponse response = await MemberBusiness.Instance.QueryMemberCardRechargeScheme(Card.CardNo);
                if (response != null)
                {
                    // An InputPcFlag of 1 keeps the recharge amount box editable; any other value
                    // disables it, so in scheme mode the amount can then only be set by clicking a
                    // tag.
                    inputPcFlag = response.InputPcFlag == 1;

                    if (!response.Tags.IsNullOrEmpty())
                    {
                        // Tags come as a comma-separated string: for example "100,200,500" becomes
                        // the tags 100, 200 and 500, which RenderRechargeAmountInput shows as
                        // clickable chips.
                        amountTags = response.Tags.Split(',')
                            .Select(o => o.ToDecimal()).ToList();
                    }
                    // The description is built only when a scheme was returned; otherwise
                    // rechargeSchemeDesc stays unset and the scheme textarea is empty.
                    SetRechargeSchemeDesc(response);
                    // A scheme switches the dialog into scheme mode, though the operator can still
                    // tick free recharge afterwards.
                    freeFlag = false;
                }
                else
                {
                    // The operator is told that no scheme exists before free mode is switched on.
                    await AlertDialog.ShowInfoMessage("没有充值方案，已开启自由充值");
                    freeFlag = true;
                }

                // The field is stored even when it is null, because ApplyScheme and
                // CheckBeforeRechage both test it.
                this.scheme = response;
            }

        });
    }

    /// <summary>
    /// Builds one text line per tier, for example StartAmount 100 with a gift amount of 10 and
    /// fixed points of 50 gives "充100元 赠10元 赠50积分"; an empty detail list returns early and leaves
    /// the text unchanged.
    /// </summary>
    private void SetRechargeSchemeDesc(MemberCardRechargeSchemeResponse response)
    {
        if (response.DetailList.IsNullOrEmpty())
        {
            return;
        }

        List<string> strList = new List<string>();

        // Tiers are listed from the lowest StartAmount upward; the sorted copy leaves DetailList
        // itself in its order.
        foreach (var detail in response.DetailList.OrderBy(x => x.StartAmount).ToList())
        {
            StringBuilder shcemeDesc = new StringBuilder($"充{detail.StartAmount}元");
            if (detail.GiftAmountFlag == 1)
            {
                shcemeDesc.Append($" 赠{detail.GiftAmountValue}元");
            }
            if (detail.GiftPointFlag == 1)
            {
                // Type 0 is a fixed number of points and type 1 a percentage of the recharge
                // amount, which is the same reading ApplyScheme uses; other types add no text.
                if (detail.GiftPointType == 0)
                {
                    shcemeDesc.Append($" 赠{detail.GiftPointValue}积分");
                }
                else if (detail.GiftPointType == 1)
                {
                    shcemeDesc.Append($" 赠{detail.GiftPointValue}%积分");
                }
            }
            if (detail.GiftLpFlag == 1)
            {
                // A LpNum of 0 drops the quantity part and shows only the description.
                shcemeDesc.Append($" 赠{detail.LpContentDesc} {(detail.LpNum == 0 ? "" : $"数量[{detail.LpNum}]")}");
            }
            strList.Add(shcemeDesc.ToString());
        }
        // The lines are joined with newlines for the read-only textarea in the right panel.
        rechargeSchemeDesc = strList.JoinString(Environment.NewLine);
    }
    //选择员工
    private async Task OnSelectWorker()
    {
        // Choosing a worker goes through CheckAuthz for the MemberCardRechargeSelectWorker module
        // key; the AuthVModel handed to the callback is not used when the worker list opens.
        await Invoke(async () =>
        {
            await CheckAuthz(ModuleKeyCode.MemberCardRechargeSelectWorker, async (AuthVModel auth) =>
            {
                await OnSelectWorkerCallback(auth);
            });

        });
    }
    //取消员工
    private Task OnCancelWorker()
    {
        // Clearing the worker makes the next request carry empty SalesCode and SalesName.
        worker = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// The current worker is passed as the preselection, and the change callback writes the pick
    /// back into worker; it is created with this as its receiver, so the dialog re-renders to show
    /// the new name.
    /// </summary>
    private async Task OnSelectWorkerCallback(AuthVModel auth)
    {
        await Invoke(async () =>
        {
            await AlertDialog.ShowDialog<SelectWorkerDialogComp, Worker>(new DialogCompOption()
            {
                Title = "选择营业员",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object?>
                    {
                        {nameof(SelectWorkerDialogComp.SelectedWorker), this.worker},
                        {
                            nameof(SelectWorkerDialogComp.SelectedWorkerChanged),
                            EventCallback.Factory.Create<Worker>(this, workerArg => { worker = workerArg; })
                        }
                    }
            });
        });
    }


    /// <summary>
    /// Tags act only in scheme mode; in free mode a click is ignored, and the tags are also drawn
    /// with a disabled style.
    /// </summary>
    private async Task OnAmountTagSelected(decimal amountTag)
    {
        if (freeFlag == false)
        {
            this.rechargeAmount = amountTag;
            await OnAmountValueChanged();
        }
    }

    /// <summary>
    /// 更改自由充值标识
    /// </summary>
    private async Task OnChangeFreeFlag()
    {
        // The checkbox handler has already set freeFlag before this runs, so the amounts are reset
        // and the gifts recomputed under the new mode.
        rechargeAmount = 0; giftAmount = 0;
        await OnAmountValueChanged();
    }

    /// <summary>
    /// Called after every change to the recharge amount and after each mode switch; it recomputes
    /// gift amount, points and coupons from the current mode.
    /// </summary>
    private async Task OnAmountValueChanged()
    {
        await Invoke(async () =>
        {
            // A negative amount stops the recompute with a message, so gifts keep their previous
            // values.
            ThrowMsgExIF(rechargeAmount < 0, $"充值金额不能是负数");
            ThrowMsgExIF(giftAmount < 0, $"赠送金额不能是负数");
            if (freeFlag == true)
            {
                await ApplyFreeRecharge();
            }
            else
            {
                // In scheme mode the gifts come from the scheme tier that matches rechargeAmount.
                await ApplyScheme();
            }
        });
    }

    /// <summary>
    /// 套用方案
    /// </summary>
    /// <returns></returns>
    private Task ApplyScheme()
    {
        // With no scheme or no tiers, the gifts are cleared through the free path with fromScheme
        // set, so the gift amount is reset as well.
        if (scheme == null || scheme.DetailList.IsNullOrEmpty())
        {
            return ApplyFreeRecharge(true);
        }

        //最接近此充值金额的充值方案
        var schemeDetailList = scheme.DetailList
            .FindAll(x => x.StartAmount <= rechargeAmount)
            .OrderByDescending(x => x.StartAmount)
            .ToList();
        // No tier is reached when the amount is below every StartAmount: with tiers at 100 and 200
        // and an amount of 50, every gift is cleared.
        if (schemeDetailList.IsNullOrEmpty())
        {
            return ApplyFreeRecharge(true);
        }

        // The list is sorted from the highest StartAmount down, so the first entry is the highest
        // tier still within the amount: an amount of 250 with tiers at 100, 200 and 500 picks 200.
        MemberCardRechargeSchemeDetailResponse schemeDetail = schemeDetailList.FirstOrDefault();

        // A tier without a gift-amount flag sets giftAmount to 0, so a tier picked earlier leaves
        // nothing behind.
        if (schemeDetail.GiftAmountFlag == 1)
        {
            //赠送余额
            giftAmount = schemeDetail.GiftAmountValue.ToFixed(2);
        }
        else
        {
            giftAmount = 0;
        }
        if (schemeDetail.GiftPointFlag == 1)
        {
            // With a percentage tier of 10 and an amount of 250, the points are 10 / 100 × 250 =
            // 25.00; an amount of 0 short-cuts to 0 points.
            if (schemeDetail.GiftPointType == 0)
            {
                //赠送固定积分
                giftPoint = schemeDetail.GiftPointValue.ToFixed(2);
            }
            else if (schemeDetail.GiftPointType == 1)
            {
                //赠送比例积分
                giftPoint = rechargeAmount == 0
                    ? 0
                    : OrderUtils.ToRound(schemeDetail.GiftPointValue / 100 * rechargeAmount, 2);
            }
        }
        else
        {
            giftPoint = 0;
        }

        // GiftCouponDesc holds a JSON array of ElecCoupon that feeds the coupon table; without it
        // the list is replaced with an empty one.
        if (!schemeDetail.GiftCouponDesc.IsNullOrEmpty())
        {
            //赠送优惠券
            couponList = JsonConvert.DeserializeObject<List<ElecCoupon>>(schemeDetail.GiftCouponDesc);
        }
        else
        {
            couponList = new List<ElecCoupon>();
        }

        // All the work here is synchronous, so a completed task is returned.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 启用自由充值
    /// </summary>
    /// <returns></returns>
    private Task ApplyFreeRecharge(bool fromScheme = false)
    {
        // From the scheme path the gift amount is cleared too; from free mode the typed gift
        // amount is kept, and only coupons and points are cleared, because free recharges give
        // neither.
        if (fromScheme)
        {
            giftAmount = 0;
        }
        couponList = new List<ElecCoupon>();
        giftPoint = 0;
        return Task.CompletedTask;
    }

    /// <summary>
    /// 充值
    /// </summary>
    public override async Task Submit()
    {
        // The steps run in order: validate, build the request, save the local order, create the
        // pay log, then recharge either directly or after a scan payment.
        await Invoke(async () =>
        {
            // A failed check ends the submit before any order or log is written.
            CheckBeforeRechage();

            // Each submit gets a new TradeNo, so pressing submit again creates a separate order.
            MemberCardRechargeRequest request = GetRechargeRequest();
            // The trade number is kept so that Check can later settle this payment by hand.
            busNo = request.TradeNo;
            // The returned flag is true when the chosen pay type is not in NEED_PAY_MODE_NOS,
            // meaning no scan payment is needed.
            bool isPaid = SaveRechargeOrder(request);

            // The pay number joins the store number and the trade number with an underscore, for
            // example store S1 and trade 123 give "S1_123".
            string payNo = BusinessConsts.StoreNo + "_" + request.TradeNo;
            // The log is created before payment in both branches, and its id is what later marks
            // it as a success or a failure.
            string payLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.会员充值,
                request.TradeNo, payNo, this.rechargeAmount, this.giftPoint, "",
                PayChannelEnum.银豹, request.PayTypeNo, request.PayTypeName, ObjectExtend.ToStr(DateTime.Now),
                "会员卡充值");

            // A pay type that needs a scan leaves the order unpaid, so the recharge waits for the
            // scan-pay dialog.
            if (!isPaid)
            {
                // The dialog gets the trade number, the pay number and the recharge amount in the
                // same units as rechargeAmount.
                await AlertDialog.ShowDialog<ScanPayDialogComp, DialogResult>(
                    new DialogCompOption()
                    {
                        Size = Size.Medium,
                        Title = "扫码支付",
                        ComponentParamters = new Dictionary<string, object?>
                        {
                            {nameof(ScanPayDialogComp.BusType), OnLinePayBusTypeEnum.会员充值},
                            {nameof(ScanPayDialogComp.BusNo), request.TradeNo},
                            {nameof(ScanPayDialogComp.PayNo), payNo},
                            {nameof(ScanPayDialogComp.PayAmount), rechargeAmount},
                            {
                                nameof(ScanPayDialogComp.OnPaySuccessCallback),
                                new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async (result) =>
                                {
                                    // After a successful scan, the local order status is updated
                                    // first, then the recharge runs with the pay type reported in
                                    // result, then the log is marked successful; the returned
                                    // quote ties the pay log to this trade.
                                    await MemberBusiness.Instance.UpdateRechargeStatus(result);
                                    await DoRecharge(request, result);
                                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payLogId, OnLinePayPayStatusEnum.成功, "支付成功", result.VoucherNo, request.TradeNo, result.PayType); //更新扫码订单状态
                                    return new OnlinePayQuoteVModel()
                                    {
                                        OnlinePayLogId = result.OnlinePayLogId,
                                        QuotePayNo = result.PayNo,
                                        QuoteTradeNo = request.TradeNo
                                    };
                                })
                            },
                            {
                                nameof(ScanPayDialogComp.OnPayFailedCallback),
                                new Func<ScanPayResult, Task<Task>>(async (result) =>
                                {
                                    // A failed scan updates the order status and marks the log
                                    // failed; no recharge is made.
                                    await MemberBusiness.Instance.UpdateRechargeStatus(result);
                                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payLogId, OnLinePayPayStatusEnum.失败, "支付失败", result.VoucherNo, request.TradeNo, result.PayType); //更新扫码订单状态
                                    return Task.CompletedTask;
                                })
                            }
                        }
                    });
            }
            else
            {
                // The direct path recharges with the pay mode chosen in the form, and marks the
                // log successful with an empty voucher number and pay type.
                await DoRecharge(request);
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payLogId, OnLinePayPayStatusEnum.成功, "支付成功", "", request.TradeNo, ""); //更新扫码订单状态
            }
        });
    }

    /// <summary>
    /// 充值前检查
    /// </summary>
    /// <exception cref="MessageException"></exception>
    private void CheckBeforeRechage()
    {
        // Each ThrowMsgExIF stops at the first condition that is true, so the order matters: Card
        // is tested for null before Card.Status is read.
        CheckTrainingMode();
        CheckOnline();
        ThrowMsgExIF(this.Member == null, "会员不能为空");
        ThrowMsgExIF(Card == null, "会员卡不能为空");
        // Only cards whose Status equals the 正常 value of MemberCardStatusEnum can be recharged.
        ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常, "会员卡态态非法");
        ThrowMsgExIF(rechargeAmount <= 0, "充值金额必须大于0");
        ThrowMsgExIF(giftAmount < 0, "赠送金额非法");
        ThrowMsgExIF(payMode == null, "请选择支付方式");

        // In scheme mode the amount must lie within MinAmount and MaxAmount, both ends included;
        // the null check comes first, so the two range checks can read scheme.
        if (freeFlag == false)
        {
            ThrowMsgExIF(scheme == null, "充值方案不能为空，请选择[ 自由充值 ]或者 创建充值方案");
            ThrowMsgExIF(rechargeAmount < scheme.MinAmount, $"最小充值金额为<{scheme.MinAmount}>");
            ThrowMsgExIF(rechargeAmount > scheme.MaxAmount, $"最大充值金额为<{scheme.MaxAmount}>");
        }
        else
        {
            //验证 赠送权限[ 是否允许赠送 ]
            Worker giftWorker = Auth.Worker;
            // The limit is the recharge amount times the operator's GiftRate percent, rounded to 2
            // places: recharging 200 at a GiftRate of 5 allows 10.00, so a gift of 12 is rejected
            // when GiftLimit is 1. The limit uses Auth.Worker, not the selected sales worker.
            decimal giftAmountLimit = OrderUtils.ToRound(rechargeAmount * giftWorker.GiftRate / 100, 2);
            ThrowMsgExIF(giftWorker.GiftLimit == 1 && giftAmount > giftAmountLimit, $"超出员工赠送金额权限，当前最大赠送金额 {giftAmountLimit}");
        }

        // This check runs last, after the mode-specific checks.
        ThrowMsgExIF(this.Card.IsStoredValue == 0, "当前卡类型没有开启储值功能，不允许充值");

    }


    /// <summary>
    /// 组装充值请求对象
    /// </summary>
    /// <returns></returns>
    private MemberCardRechargeRequest GetRechargeRequest()
    {
        // Amounts and points are multiplied by 100 and cast to int, which drops anything past two
        // decimals: 12.345 becomes 1234. ActualAmount equals RechargeAmount, and SchemeId is
        // filled whenever a scheme was loaded, even in free mode.
        return new MemberCardRechargeRequest()
        {
            TradeNo = SnowFlakeUtil.GetIdStr(),
            CardNo = Card.CardNo,
            RechargeAmount = (int)(rechargeAmount * 100),
            ActualAmount = (int)(rechargeAmount * 100),
            GiftAmount = (int)(giftAmount * 100),
            GiftPoint = (int)(giftPoint * 100),
            SchemeId = scheme?.Id ?? string.Empty,
            Description = description,
            PayTypeNo = payMode.No,
            PayTypeName = payMode.Name,
            SalesCode = worker?.No ?? string.Empty,
            SalesName = worker?.Name ?? string.Empty,
            FreeFlag = freeFlag ? 1 : 0,
        };
    }

    /// <summary>
    /// 从会员充值订单组装充值请求对象
    /// </summary>
    /// <param name="order"></param>
    /// <returns></returns>
    private MemberCardRechargeRequest GetRechargeRequest(CardRechargeOrder order)
    {
        // Rebuilds a request from a stored order for manual checking; FreeFlag is taken from
        // whether SchemeId is empty rather than from the form.
        return new MemberCardRechargeRequest()
        {
            TradeNo = order.TradeNo,
            CardNo = order.CardNo,
            RechargeAmount = (int)(order.ChargeAmount * 100),
            ActualAmount = (int)(order.ActualAmount * 100),
            GiftAmount = (int)(order.GiftAmount * 100),
            GiftPoint = (int)(order.GiftPoint * 100),
            SchemeId = order.SchemeId,
            Description = order.Description,
            PayTypeNo = order.PayTypeNo,
            PayTypeName = order.PayTypeName,
            SalesCode = order.SalesCode,
            SalesName = order.SalesName,
            FreeFlag = order.SchemeId.IsNullOrEmpty() ? 1 : 0,
        };
    }

    /// <summary>
    /// 根据充值请求信息组装会员充值 
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    private CardRechargeOrder GetCardRechargeOrder(MemberCardRechargeRequest request)
    {
        // Pay types listed in NEED_PAY_MODE_NOS start as UNPAID and all others as PAID;
        // RechargeStatus starts as NotPaid either way, until UpdateRechargeStatus changes it.
        bool hasPaid = !BusinessConsts.NEED_PAY_MODE_NOS.Contains(request.PayTypeNo);//是否已扫码平台
        // Amounts here stay in the dialog's own units, while RequestMessage stores the request
        // with the ×100 values; PreAmount and PrePoint capture the card balance and member points
        // before the recharge.
        return new CardRechargeOrder()
        {
            Id = SnowFlakeUtil.GetIdStr(),
            TenantId = BusinessConsts.TenantId,
            TradeNo = request.TradeNo,
            MemberId = Member.Id,
            MemberName = Member.Name,
            Mobile = Member.Mobile,
            CardNo = Card.CardNo,
            CardFaceNo = Card.CardFaceNo,
            SchemeId = scheme?.Id ?? string.Empty,
            SchemeName = scheme?.Name ?? string.Empty,
            SchemeNo = scheme?.No ?? string.Empty,
            Description = description,
            PayStatus = hasPaid ? OrderPaymentStatus.PAID : OrderPaymentStatus.UNPAID,
            RechargeStatus = RechargeStatusEnum.NotPaid,
            PreAmount = Card.TotalAmount,
            ChargeAmount = this.rechargeAmount,
            ActualAmount = this.rechargeAmount,
            TotalChargeAmount = this.TotalAmount,
            GiftAmount = this.giftAmount,
            PrePoint = Member.TotalPoint,
            GiftPoint = this.giftPoint,
            CouponDetail = null,
            GiftDetail = null,
            RequestMessage = JsonConvert.SerializeObject(request),
            SalesCode = request.SalesCode,
            SalesName = request.SalesName,
            WorkerNo = BusinessConsts.WorkerNo,
            WorkerName = BusinessConsts.WorkerName,
            StoreId = BusinessConsts.StoreId,
            StoreName = BusinessConsts.StoreName,
            StoreNo = BusinessConsts.StoreNo,
            PosNo = BusinessConsts.PosNo,
            ShiftId = BusinessConsts.ShiftId,
            ShiftName = BusinessConsts.ShiftName,
            ShiftNo = BusinessConsts.ShiftNo,
            CreateDate = DateTime.Now.ToDateTimeString(),
            CreateUser = BusinessConsts.WorkerNo,
            MemberNo = Member.No,
            PayTypeNo = request.PayTypeNo,
            PayTypeName = request.PayTypeName
        };
    }

    /// <summary>
    /// //根据充值订单信息 组装 充值支付订单 
    /// </summary>
    /// <param name="order"></param>
    /// <returns></returns>
    private CardRechargeOrderPay GetCardRechargeOrderPay(CardRechargeOrder order)
    {
        // Holds a single pay line (OrderNo 1) whose amount, input and paid values all equal
        // ChargeAmount, with no overpayment or change; PayTime is set only when the order is
        // already paid, and the point and income flags come from the pay mode selected in the
        // form.
        return new CardRechargeOrderPay()
        {
            Id = SnowFlakeUtil.GetIdStr(),
            TenantId = order.TenantId,
            TradeNo = order.TradeNo,
            OrderId = order.Id,
            OrderNo = 1,
            No = order.PayTypeNo,
            Name = order.PayTypeName,
            Amount = order.ChargeAmount,
            InputAmount = order.ChargeAmount,
            PaidAmount = order.ChargeAmount,
            OverAmount = 0,
            ChangeAmount = 0,
            Status = (int)order.PayStatus,
            StatusDesc = order.PayStatus.ToString(),
            PayTime = order.PayStatus == OrderPaymentStatus.PAID ? DateTime.Now.ToDateTimeString() : string.Empty,
            PointFlag = payMode.PointFlag,
            IncomeFlag = payMode.IncomeFlag,
            ShiftId = BusinessConsts.ShiftId,
            ShiftName = BusinessConsts.ShiftName,
            ShiftNo = BusinessConsts.ShiftNo,
            CreateDate = DateTime.Now.ToDateTimeString(),
            CreateUser = BusinessConsts.WorkerNo
        };
    }

    /// <summary>
    /// 记录会员充值订单
    /// </summary>
    private bool SaveRechargeOrder(MemberCardRechargeRequest request)
    {
        // The order and its pay line are built and handed to SaveRechargeOrder together; the
        // returned paid flag decides which branch Submit takes.
        CardRechargeOrder order = GetCardRechargeOrder(request);
        CardRechargeOrderPay orderPay = GetCardRechargeOrderPay(order);
        MemberBusiness.Instance.SaveRechargeOrder(order, orderPay);
        return order.PayStatus == OrderPaymentStatus.PAID;
    }

    /// <summary>
    /// 按扫码支付结果的结算方式执行充值
    /// </summary>
    /// <param name="request"></param>
    /// <param name="result"></param>
    private async Task DoRecharge(MemberCardRechargeRequest request, ScanPayResult result)
    {
        // The pay type reported by the scan is looked up in all cached pay types, not only the
        // recharge ones, and written into the request, so the recharge records the channel
        // actually used.
        PayMode payMode1 =
            BusinessDataCache.Cache.PayTypes.FirstOrDefault(o =>
                o.No == result.PayType);
        ThrowMsgExIF(payMode1 == null, "找不到结算方式");
        request.PayTypeNo = payMode1.No;
        request.PayTypeName = payMode1.Name;
        await DoRecharge(request);
    }

    private async Task DoRecharge(MemberCardRechargeRequest request)
    {
        // A response Status of 1 counts as success; any other value goes to the error message
        // below.
        MemberCardRechargeResponse response = await new MemberApi().MemberCardRecharge(request);
        if (response.Status == 1)
        {
            // The updated local order is returned here and later used to print the ticket.
            CardRechargeOrder order = await MemberBusiness.Instance.UpdateRechargeStatus(response);

            // Response amounts and points come in the request's ×100 form and are converted with
            // Fen2Yuan before they are shown and stored on the member.
            decimal rechargeAmountYuan = DecimalUtils.Fen2Yuan(response.RechargeAmount);
            decimal giftAmountYuan = DecimalUtils.Fen2Yuan(response.GiftAmount);
            decimal giftPointYuan = DecimalUtils.Fen2Yuan(response.GiftPoint);
            decimal aftAmountYuan = DecimalUtils.Fen2Yuan(response.AftAmount);
            decimal aftPointYuan = DecimalUtils.Fen2Yuan(response.AftPoint);
            // The Member parameter object is updated in place with the balance and points after
            // the recharge.
            this.Member.TotalAmount = aftAmountYuan;
            this.Member.TotalPoint = aftPointYuan;

            this.Member.TotalAmount = aftAmountYuan;
            List<string> tips = new List<string>() { "会员：" + response.Name, "卡号：" + response.CardNo, $"充值金额：{rechargeAmountYuan}", $"赠送金额：{giftAmountYuan}    赠送积分：{giftPointYuan}", $"账户余额：{aftAmountYuan}   剩余积分：{aftPointYuan}" };
            await AlertDialog.ShowInfoMessage(tips.JoinString(Environment.NewLine));

            string remark = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[会员卡充值]操作,会员手机号为[{response.Mobile}],充值卡号为[{response.CardNo}],充值金额为[{rechargeAmountYuan}]";
            WriteBizLog(LogAction.OTHER, ModuleKeyCode.MemberCardRecharge, remark, string.Empty, response.TradeNo,
                rechargeAmountYuan, string.Empty, string.Empty, string.Empty, string.Empty);

            // Coupons given by the server are attached to the order so that the printed ticket can
            // list them.
            if (!string.IsNullOrEmpty(response.GiftCoupon))
            {
                var couponDetails = JsonUtils.Deserialize<List<ElecCoupon>>(response.GiftCoupon);
                order.CouponList = couponDetails;
            }
            // Printing runs in the background without being awaited, so the dialog closes without
            // waiting for the printer.
            _= Task.Run(async () =>
            {
                //打印充值小票
                await PrintHelper.PrintVipRechargeTicket(PrintTicketEnum.会员卡充值, order);
            });
            await Close(DialogResult.Yes);
        }
        else
        {
            // On failure the dialog stays open and the operator is asked to confirm the result in
            // the back office.
            ThrowMsgEx($"充值异常，请到后台确认充值是否成功，状态码：{response.Status}");
        }
    }


    /// <summary>
    /// Settles a scan payment by hand for busNo, the trade number of the last submit in this
    /// dialog, or an empty string if nothing was submitted yet.
    /// </summary>
    public async Task Check()
    {
        await Invoke(async () =>
        {
            await AlertDialog.ShowDialog<OnlinePayCheckDialogComp, DialogResult>(new DialogCompOption()
            {
                Title = "会员充值核销",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>()
                        {
                            {nameof(OnlinePayCheckDialogComp.BusType), OnLinePayBusTypeEnum.会员充值 },
                            {nameof(OnlinePayCheckDialogComp.Amount), rechargeAmount },
                            {nameof(OnlinePayCheckDialogComp.TradeNo), busNo },
                            {
                                nameof(OnlinePayCheckDialogComp.OnCheckSuccessCallback),
                                new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async (result)=> {
                                    //核销成功回调
                                   var order= await MemberBusiness.Instance.UpdateRechargeStatus(result);
                                   // The request is rebuilt from the stored order, so the recharge
                                   // uses the values saved at submit time rather than the current
                                   // form.
                                   var request = GetRechargeRequest(order);

                                    // The recharge runs only while the order is still NotPaid; an
                                    // order that has already moved on gets its quote without a
                                    // second recharge.
                                    if (order.RechargeStatus == RechargeStatusEnum.NotPaid)
                                    {
                                        await DoRecharge(request, result);
                                    }
                                    return new OnlinePayQuoteVModel()
                                    {
                                        OnlinePayLogId=result.OnlinePayLogId,
                                        QuotePayNo = result.PayNo,
                                        QuoteTradeNo = request.TradeNo
                                    };
                                })
                            }
                        }
            }
            );
        });
    }

    /// <summary>
    /// 界面布局
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The outer layout is a two-column row: the left panel spans 2 columns and the right panel
        // spans 1.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dialog-main m-row-height-full");
        builder.OpenComponent<Row>(4);
        builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Two);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(main =>
        {
            main.OpenComponent<Row>(0);
            main.AddAttribute(1, "ColSpan", (int?)2);
            main.AddAttribute(2, "ChildContent", (RenderFragment)RenderLeftPanel);
            main.CloseComponent();
            main.OpenComponent<Row>(3);
            main.AddAttribute(4, "ColSpan", (int?)1);
            main.AddAttribute(5, "ChildContent", (RenderFragment)RenderRightPanel);
            main.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        //底部按钮
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-dialog-footer");
        builder.OpenComponent<Button>(9);
        builder.AddAttribute(10, "Text", "充值(Enter)");
        // The Enter label on the button is only text; the click is what calls Submit.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(12, "IsAsync", true);
        builder.CloseComponent();
        builder.OpenComponent<Button>(13);
        builder.AddAttribute(14, "Text", "取消");
        builder.AddAttribute(15, "Color", Color.Secondary);
        // Cancelling closes the dialog with DialogResult.Yes, the same result a successful
        // recharge returns.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Yes)));
        builder.CloseComponent();
        builder.OpenComponent<Button>(17);
        builder.AddAttribute(18, "Text", "手工核销");
        builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Check));
        builder.AddAttribute(20, "IsAsync", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 表单行：标签 + 内容
    /// </summary>
    private static RenderFragment FormRow(string label, RenderFragment content) => builder =>
    {
        // The label is placed as raw markup, so it must be plain text; every caller passes a
        // literal string.
        builder.OpenComponent<Row>(0);
        builder.AddAttribute(1, "ItemsPerRow", ItemsPerRow.Three);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
        {
            row.AddMarkupContent(0, $"<div class=\"m-form-label\">{label}</div>");
            row.OpenComponent<Row>(1);
            row.AddAttribute(2, "ColSpan", (int?)3);
            row.AddAttribute(3, "ChildContent", content);
            row.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The left panel stacks the recharge form card above the card that holds the gift-coupon
    /// table.
    /// </summary>
    private void RenderLeftPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-main-left");
        builder.OpenComponent<BootstrapBlazor.Components.Card>(2);
        builder.AddAttribute(3, "Class", "m-card");
        builder.AddAttribute(4, "BodyTemplate", (RenderFragment)RenderRechargeForm);
        builder.CloseComponent();
        builder.OpenComponent<BootstrapBlazor.Components.Card>(5);
        builder.AddAttribute(6, "Class", "m-card m-card-body-height-full");
        builder.AddAttribute(7, "style", "margin-top: 1rem; flex: 1;");
        builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)(header => header.AddContent(0, "赠送优惠券")));
        builder.AddAttribute(9, "BodyTemplate", (RenderFragment)RenderCouponTable);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderRechargeForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-form");
        builder.AddContent(2, FormRow("实收金额：", RenderRechargeAmountInput));
        builder.AddContent(3, FormRow("赠送金额：", RenderGiftAmountInput));
        builder.AddContent(4, FormRow("支付方式：", RenderPayModeSelect));
        builder.AddContent(5, FormRow("营业员：", RenderWorkerSelect));
        builder.AddContent(6, FormRow("充值备注：", RenderDescriptionInput));
        builder.OpenComponent<Row>(7);
        builder.AddAttribute(8, "ItemsPerRow", ItemsPerRow.Three);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(row =>
        {
            // TotalAmount is the recharge amount plus the gift amount, recomputed on every render,
            // for example 200 plus 20 shows 220.
            row.AddMarkupContent(0, "<div>到账金额：</div>");
            row.OpenElement(1, "div");
            row.AddContent(2, TotalAmount);
            row.CloseElement();
            row.AddMarkupContent(3, "<div>赠送积分：</div>");
            row.OpenElement(4, "div");
            row.AddContent(5, giftPoint);
            row.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The amount box is disabled when the scheme sets InputPcFlag to anything but 1; each edit
    /// stores the value and recomputes the gifts.
    /// </summary>
    private void RenderRechargeAmountInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "f-r-c-c");
        builder.OpenComponent<BootstrapInputNumber<decimal>>(2);
        builder.AddAttribute(3, "IsSelectAllTextOnFocus", true);
        builder.AddAttribute(4, "IsTrim", true);
        builder.AddAttribute(5, "style", "width: 10rem");
        builder.AddAttribute(6, "IsDisabled", !inputPcFlag);
        builder.AddAttribute(7, "FormatString", "#0.##");
        builder.AddAttribute(8, "Value", rechargeAmount);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<decimal>(this, async (decimal value) =>
        {
            rechargeAmount = value;
            await OnAmountValueChanged();
        }));
        builder.AddAttribute(10, "ValueExpression", (Expression<Func<decimal>>)(() => rechargeAmount));
        builder.CloseComponent();

        //充值选项金额
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "tag-list");
        if (!amountTags.IsNullOrEmpty())
        {
            foreach (decimal amountTag in amountTags)
            {
                // A tag matching the current amount is marked selected, but free mode overrides
                // every tag to the disabled style.
                string tagClass = rechargeAmount == amountTag ? "tag tag-selected" : "tag";
                tagClass = freeFlag ? "tag tag-disabled" : tagClass;
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", tagClass);
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAmountTagSelected(amountTag)));
                builder.AddAttribute(16, "tabindex", amountTag.GetHashCode());
                builder.AddContent(17, amountTag);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The gift box is editable only in free mode; its edits just store the value, and the gift
    /// limit is enforced only in CheckBeforeRechage.
    /// </summary>
    private void RenderGiftAmountInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "f-r-c-c");
        builder.OpenComponent<BootstrapInput<decimal>>(2);
        builder.AddAttribute(3, "style", "width: 10rem");
        builder.AddAttribute(4, "IsDisabled", !freeFlag);
        builder.AddAttribute(5, "FormatString", "#0.##");
        builder.AddAttribute(6, "Value", giftAmount);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (decimal value) => { giftAmount = value; }));
        builder.AddAttribute(8, "ValueExpression", (Expression<Func<decimal>>)(() => giftAmount));
        builder.CloseComponent();
        builder.OpenComponent<Checkbox<bool>>(9);
        builder.AddAttribute(10, "style", "margin-left: 0.625rem;");
        builder.AddAttribute(11, "ShowAfterLabel", true);
        builder.AddAttribute(12, "DisplayText", "自由充值");
        builder.AddAttribute(13, "Value", freeFlag);
        // Ticking or unticking free recharge sets the flag first, then OnChangeFreeFlag resets
        // both amounts to 0.
        builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<bool>(this, async (bool value) =>
        {
            freeFlag = value;
            await OnChangeFreeFlag();
        }));
        builder.AddAttribute(15, "ValueExpression", (Expression<Func<bool>>)(() => freeFlag));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Only the recharge pay modes loaded at start are offered, and the pick is stored in payMode
    /// for the request and the pay line.
    /// </summary>
    private void RenderPayModeSelect(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PayModeComp>(0);
        builder.AddAttribute(1, "IsMergeScanPay", true);
        builder.AddAttribute(2, "PayModes", payModes);
        builder.AddAttribute(3, "SelectedMode", payMode);
        builder.AddAttribute(4, "SelectedModeChanged", EventCallback.Factory.Create<PayMode>(this, (PayMode value) => { payMode = value; }));
        builder.CloseComponent();
    }

    private void RenderWorkerSelect(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "f-r-c-c");
        // The worker's name appears only when a worker with a non-empty name is selected.
        if (!string.IsNullOrEmpty(worker?.Name))
        {
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "style", "margin-right: 0.625rem;");
            builder.AddContent(4, worker?.Name);
            builder.CloseElement();
        }
        builder.OpenComponent<Button>(5);
        builder.AddAttribute(6, "Text", "选择");
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectWorker));
        builder.CloseComponent();
        builder.OpenComponent<Button>(8);
        builder.AddAttribute(9, "Text", "取消");
        builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelWorker));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderDescriptionInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BootstrapInput<string>>(0);
        builder.AddAttribute(1, "Value", description);
        builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { description = value; }));
        builder.AddAttribute(3, "ValueExpression", (Expression<Func<string>>)(() => description));
        builder.CloseComponent();
    }

    /// <summary>
    /// Rows are keyed by CouponId, so the coupon ids in couponList must be unique, because Blazor
    /// rejects duplicate keys among sibling elements.
    /// </summary>
    private void RenderCouponTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-table-wrapper");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "m-table-container");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-table-inner");
        builder.OpenElement(6, "table");
        builder.AddMarkupContent(7, "<thead><tr><th>类型</th><th>面额</th><th>数量</th></tr></thead>");
        builder.OpenElement(8, "tbody");
        if (!couponList.IsNullOrEmpty())
        {
            foreach (ElecCoupon coupon in couponList)
            {
                builder.OpenElement(9, "tr");
                builder.SetKey(coupon.CouponId);
                builder.OpenElement(10, "td");
                builder.AddContent(11, coupon.CouponName);
                builder.CloseElement();
                builder.OpenElement(12, "td");
                // Amount coupons show DiscountValue as zh-CN currency; any other type shows
                // DiscountValue / 10 rounded to one place, so 85 shows as 8.5折.
                if (coupon.DiscountType == (int)DiscountTypeEnum.AMOUNT)
                {
                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", "text-success");
                    builder.AddContent(15, coupon.DiscountValue.ToString("c", new CultureInfo("zh-CN")));
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "text-danger");
                    builder.AddContent(18, $"{DecimalUtils.ToRound(coupon.DiscountValue / 10, 1)}折");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.OpenElement(19, "td");
                builder.AddContent(20, $"X{coupon.Quantity}");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The right panel shows the scheme description in a read-only textarea and, below it, the
    /// member and card details.
    /// </summary>
    private void RenderRightPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-main-right");
        builder.OpenComponent<BootstrapBlazor.Components.Card>(2);
        builder.AddAttribute(3, "Class", "m-card m-card-body-padding-none");
        builder.AddAttribute(4, "style", "height: 40%;");
        builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)(header => header.AddContent(0, "充值方案")));
        builder.AddAttribute(6, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<Textarea>(0);
            body.AddAttribute(1, "Class", "textarea-border-none");
            body.AddAttribute(2, "readonly", "readonly");
            body.AddAttribute(3, "rows", "5");
            body.AddAttribute(4, "IsAutoScroll", true);
            body.AddAttribute(5, "Value", rechargeSchemeDesc);
            body.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<MemberInfoPartComp_3>(7);
        builder.AddAttribute(8, "style", "margin-top: 1rem; flex: 1;");
        builder.AddAttribute(9, "Member", this.Member);
        builder.AddAttribute(10, "Card", Card);
        builder.CloseComponent();
        builder.CloseElement();
    }

}
