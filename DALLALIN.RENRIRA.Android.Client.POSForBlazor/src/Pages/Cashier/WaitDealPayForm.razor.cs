/*
 * Runs each unpaid pay line of an order through the payment call chosen by its No while a dialog
 * shows progress. On success it closes the dialog and fires OnAcceptClick. OnInitializedAsync
 * starts DealWaitPay once. When no pay line with No "07" has a CouponId, DealWaitPay first charges
 * off the order's promotion coupons. It then walks the Unpaid pays in list order and stops at the
 * first failure. Each pay method writes a pay log, calls a MemberBusiness service, and on success
 * marks the pay Success with voucher and balance fields. ShowMsg sets the shared message and error
 * flag that BuildRenderTree draws.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 处理待支付数据弹窗
    /// </summary>
    public class WaitDealPayForm : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Text of the dialog body. ShowMsg replaces it, so each progress step overwrites the one
        /// before.
        /// </summary>
        private string dealPayMsg = string.Empty;
        /// <summary>
        /// Cleared before the pays are processed and set again in DealWaitPay's finally block, so
        /// it is true after every exit path, including the early returns on a null order or null
        /// Pays.
        /// </summary>
        private bool _canClose = false;
        /// <summary>
        /// Set only through ShowMsg. True adds the error class to the message and makes the footer
        /// with the Close button visible.
        /// </summary>
        private bool isError = false;

        /// <summary>
        /// Order being paid. The pay methods write status, voucher, balance and member fields onto
        /// it and onto its OrderPay items.
        /// </summary>
        [Parameter]
        public OrderObject orderObject { get; set; }
        /// <summary>
        /// Invoked right after the dialog is closed on success, whether every unpaid pay succeeded
        /// or only the coupon charge-off was needed. No failure path invokes it.
        /// </summary>
        [Parameter]
        public EventCallback OnAcceptClick { get; set; }

        /// <summary>
        /// Builds the markup by hand: an outer dialog-content div holding the message div and a
        /// footer div with one Close button. Sequence numbers are constants tied to each position
        /// so the renderer can diff one render against the next. Each Open call is matched by a
        /// Close call in nesting order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            // The bare b-m44tw3ph9x attribute is the marker that Blazor CSS isolation selectors
            // match. Each element carries it so the component's scoped styles apply.
            builder.AddAttribute(2, "b-m44tw3ph9x");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, "b-m44tw3ph9x");
            builder.OpenElement(6, "div");
            // The error class is appended only while isError is true; otherwise the class string
            // just ends with a space.
            builder.AddAttribute(7, "class", "pay-message ellipsis-two-line " + (isError ? "error" : ""));
            builder.AddAttribute(8, "b-m44tw3ph9x");
            builder.AddContent(9, dealPayMsg);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-dialog-footer");
            // The footer is hidden unless isError is true, so the Close button appears only
            // together with an error message.
            builder.AddAttribute(13, "style", isError ? "" : "display: none");
            builder.AddAttribute(14, "b-m44tw3ph9x");
            builder.OpenComponent<Button>(15);
            // Closes with DialogResult.Close, the same result the success paths pass.
            builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close(DialogResult.Close)));
            builder.AddAttribute(17, "Text", "关闭");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Only stores the text and flag and returns a completed task. It does not call
        /// StateHasChanged itself, so the text shows whenever the component next renders.
        /// </summary>
        private Task ShowMsg(string message, bool error = false)
        {
            isError = error;
            dealPayMsg = message;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The payment flow runs before base initialization. DealWaitPay catches its own
        /// exceptions, so initialization still completes when a pay fails.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await DealWaitPay();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Reports its outcome only through ShowMsg, Close and OnAcceptClick. Any exception lands
        /// in the catch below, including the MessageException thrown here or by
        /// PayByMemberCardAmount, and the catch replaces the message with a fixed error text.
        /// </summary>
        private async Task DealWaitPay()
        {
            try
            {
                // A null order or null Pays ends the run with an error message; the finally block
                // still runs.
                if (orderObject == null)
                {
                    await ShowMsg("订单不能为空", true);
                    return;
                }
                if (orderObject.Pays == null)
                {
                    await ShowMsg("订单支付不能为空", true);
                    return;
                }

                _canClose = false;

                //验证小程序优惠券
                var hasCoupon = orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.优惠券 && !string.IsNullOrEmpty(x.CouponId));

                // The promotion coupons are charged off here only when no "07" pay carries a
                // CouponId. When such a line exists, its own case in the loop below charges it off
                // if it is still Unpaid. VerificationCoupone sends promotion and pay coupons in
                // one call either way.
                if (!orderObject.Pays.Exists(x => x.No == "07" && !string.IsNullOrEmpty(x.CouponId)))
                {
                    if (hasCoupon)//小程序优惠券
                    {
                        // A new OrderPay is passed, so the pay log takes its fields from that
                        // object rather than from one of the order's pays.
                        var checkCouRet = await VerificationCoupone(orderObject, new OrderPay());
                        if (!checkCouRet.Item1)
                        {
                            // A failed charge-off throws before the loop, so no pay line is
                            // attempted and the catch reports the error.
                            throw new MessageException(checkCouRet.Item2);
                        }
                    }
                }

                // Only lines still Unpaid are processed, so pays already marked Success are
                // skipped. FindAll already returns a list, and ToList copies it, so the loop does
                // not run over Pays itself.
                var waitDealPays = orderObject.Pays.FindAll(x => x.Status == (int)VoucherPayStatus.Unpaid).ToList();
                // only the order's coupon was waiting: it is charged off above, so the order closes
                if (waitDealPays.Count == 0 && hasCoupon)
                {
                    LogUtil.Info("DealWaitPay：优惠券核销成功！");
                    // the dialog is shown before it closes (each pay above waits as long)
                    await Task.Delay(500);
                    await this.Close(DialogResult.Close);
                    await OnAcceptClick.InvokeAsync();
                    return;
                }
                // waitDealPays is never null here, so Count decides. With nothing unpaid and no
                // promotion coupon, the else branch logs, shows a message and throws, and the
                // catch then overwrites that message with its own.
                if (waitDealPays != null && waitDealPays.Count > 0)
                {
                    // Starts as success and is overwritten by every case, so after a fully
                    // successful loop it carries the last pay's message.
                    var payRet = new Tuple<bool, string>(true, string.Empty);
                    // Pays run one at a time in list order. The first failure breaks out, leaving
                    // earlier pays already charged and later ones Unpaid.
                    foreach (var payItem in waitDealPays)
                    {
                        switch (payItem.No)
                        {
                            case "08": //会员积分支付
                                payRet = await PayByMemberPoint(orderObject, payItem);
                                break;
                            case "02"://会员卡支付
                                payRet = await PayByMemberCardAmount(orderObject, payItem);
                                break;
                            case "10"://礼品卡支付
                                payRet = await PayByGiftCardAmount(orderObject, payItem);
                                break;
                            case "07"://电子券核销
                                if (payItem.Status == (int)VoucherPayStatus.Unpaid)
                                {
                                    // One call charges off every promotion coupon and every "07"
                                    // line with a CouponId, and on success marks all those lines
                                    // Success.
                                    payRet = await VerificationCoupone(orderObject, payItem);
                                }
                                else
                                {
                                    payRet = new Tuple<bool, string>(true, string.Empty);
                                }
                                break;
                            case "11"://会员零钱支付
                                payRet = await PayBySmallChangeAmount(orderObject, payItem);
                                break;
                            default:
                                // An unsupported No fails with the code and name in the message,
                                // which stops the loop.
                                payRet = new Tuple<bool, string>(false, $"尚未支持该支付方式:({payItem.No}){payItem.Name}");
                                break;
                        }
                        if (!payRet.Item1)
                        {
                            break;
                        }
                    }
                    // Because the loop breaks on the first false, payRet is true here only when
                    // every unpaid pay succeeded.
                    if (payRet.Item1)
                    {
                        await ShowMsg(payRet.Item2, false);
                        LogUtil.Info("DealWaitPay：支付成功！");
                        // Close comes before OnAcceptClick, so the caller's handler runs after the
                        // dialog is closed.
                        await this.Close(DialogResult.Close);
                        await OnAcceptClick.InvokeAsync();
                    }
                    else
                    {
                        await ShowMsg(payRet.Item2, true);
                        LogUtil.Error("DealWaitPay：支付异常！");
                    }
                }
                else
                {
                    await ShowMsg("等待支付列表为0", true);
                    LogUtil.Error("DealWaitPay：等待支付列表为0");
                    throw new MessageException("DealWaitPay：等待支付列表为0");
                }
            }
            catch (Exception ex)
            {
                // The exception detail, such as a MessageException's text, goes only to the log;
                // the dialog shows a fixed text.
                LogUtil.Error(ex, "处理待支付数据异常");
                await ShowMsg("处理待支付数据异常", true);
            }
            finally
            {
                this._canClose = true;
            }
        }

        /// <summary>
        /// 优惠券核销
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pay"></param>
        /// <returns></returns>
        private async Task<Tuple<bool, string>> VerificationCoupone(OrderObject order, OrderPay pay)
        {
            // Gathers coupon ids from promotions of type 优惠券 and from "07" pays, then logs a pay
            // attempt under their comma-joined list. It then calls OrderElecCouponChargeOff for
            // the whole order. Example: promotion ids A and B plus a pay with id C give
            // couponIdStr "A,B,C". Every failure returns false instead of throwing.
            var resultTuple = new Tuple<bool, string>(false, string.Empty);
            try
            {
                await ShowMsg("正在进行优惠券核销...");
                //优惠券核销
                List<string> couponIdList = new List<string>();
                var promotionCoupons = order.Promotions.FindAll(x => x.PromotionType == PromotionType.优惠券 && !string.IsNullOrEmpty(x.CouponId))
                        .ConvertAll<string>(x => x.CouponId);
                couponIdList.AddRange(promotionCoupons);

                var payCoupons = order.Pays.FindAll(x => x.No == "07" && !string.IsNullOrEmpty(x.CouponId))
                    .ConvertAll<string>(x => x.CouponId);
                couponIdList.AddRange(payCoupons);

                var couponIdStr = string.Join(",", couponIdList);
                // The pay log is saved before the count check, so it exists even when there are no
                // coupons; its id records the outcome below.
                var onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.Order, order.TradeNo, pay.PayNo, pay.PaidAmount, 0, couponIdStr, PayChannelEnum.Unknown, pay.No, pay.Name, 0, pay.Pwd, null, "");
                if (couponIdList.Count > 0)
                {
                    string couponIdsStr = JsonUtils.Serialize(couponIdList);
                    string info = $"订单[{order.TradeNo}]开始核销优惠券[{couponIdsStr}]";
                    LogUtil.Info(info);
                    await ShowMsg(info);
                    System.Collections.Generic.Dictionary<string, object> verResult = await MemberBusiness.Instance.OrderElecCouponChargeOff(order);
                    if (verResult != null)
                    {
                        // Success means the status entry reads "1". A missing status or tradeNo
                        // key throws KeyNotFoundException, which the catch turns into a false
                        // result.
                        if (verResult["status"].ToString().Equals("1"))
                        {
                            //支付成功了
                            string tradeNo = verResult["tradeNo"].ToString();
                            info = $"订单[{order.TradeNo}]核销优惠券[{couponIdsStr}]成功";
                            LogUtil.Info(info);
                            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PaySucc, verResult["status"].ToString(), tradeNo, "", "");
                            // The returned tradeNo becomes the voucher of every "07" pay with a
                            // CouponId, and all of them are marked Success together.
                            order.Pays.ForEach(x =>
                            {
                                if (x.No == "07" && !string.IsNullOrEmpty(x.CouponId))
                                {
                                    x.Status = (int)VoucherPayStatus.Success;
                                    x.VoucherNo = tradeNo;
                                }
                            });
                            resultTuple = new Tuple<bool, string>(true, info);
                        }
                        else
                        {
                            // Any status other than "1" marks the log PayFail and yields false.
                            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PayFail, resultTuple.Item2, null, "", "");
                            resultTuple = new Tuple<bool, string>(false, resultTuple.Item2);
                            LogUtil.Error($"订单[{order.TradeNo}]核销优惠券[{couponIdsStr}]失败[2]");
                        }
                    }
                    else
                    {
                        // A null response returns false at once, without updating the pay log.
                        return new Tuple<bool, string>(false, "请输入会员");
                    }
                }
                else
                {
                    // With no coupon ids the result is true, so callers carry on as after a
                    // successful charge-off.
                    resultTuple = new Tuple<bool, string>(true, "没有需要核销的卡券");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "优惠券核销异常");
                resultTuple = new Tuple<bool, string>(false, "优惠券核销异常");
            }
            return resultTuple;
        }

        /// <summary>
        /// 会员卡支付
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pay"></param>
        /// <returns></returns>
        private async Task<Tuple<bool, string>> PayByMemberCardAmount(OrderObject order, OrderPay pay)
        {
            // Charges a member card for PaidAmount plus CardChangePoint points through
            // MemberConsume, then copies the returned balances onto the pay via Fen2Yuan. Unlike
            // the other pay methods, an exception is rethrown as MessageException, so
            // DealWaitPay's catch ends the whole run.
            var resultTuple = new Tuple<bool, string>(false, string.Empty);
            try
            {
                //获取订单算积分
                var memberOrderPoint = await MemberBusiness.Instance.CalculateMemberOrderPoint(order.Member, order);

                ///会员卡支付时，抵扣的积分无需再给会员，需要减掉
                var memberPayNo = order.Pays.FirstOrDefault(x => x.No == "02" && x.CardChangePoint > 0);
                // When a "02" pay with CardChangePoint above zero exists, the part of
                // order.AddPoint beyond CalculateMemberOrderPoint's Item3 is removed from this
                // pay's CardChangePoint and from the order. Example: AddPoint 30 and Item3 20 give
                // reMovePoint 10, so CardChangePoint 50 becomes 40 and AddPoint becomes 20. A null
                // result counts as 0 and removes all 30.
                if (memberPayNo != null)
                {
                    var reMovePoint = order.AddPoint - (memberOrderPoint?.Item3 ?? 0);
                    pay.CardChangePoint = pay.CardChangePoint - reMovePoint;
                    order.AddPoint -= reMovePoint;
                }

                var memberCardNoShow = MemberBusiness.Instance.GetMemberCardNoShow(pay.CardFaceNo, pay.CardNo, pay.MemberMobileNo, null);
                string logInfo = $"正在进行会员卡[{memberCardNoShow}]支付[{pay.PaidAmount}]元...";
                LogUtil.Info(logInfo);
                await ShowMsg(logInfo);

                var onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.Order, order.TradeNo, pay.PayNo, pay.PaidAmount, pay.CardChangePoint, null, PayChannelEnum.MemberCard
                    , pay.No, pay.Name, pay.PointAmountRate, pay.Pwd, null, "");

                // Both values go to the service as hundredths. decimal.ToInt32 truncates toward
                // zero and throws OverflowException outside int range. Example: 12.34 becomes
                // 1234, and 0.005 becomes 0.
                int pointValue = decimal.ToInt32(pay.CardChangePoint * 100);//抵扣积分
                int totalAmount = decimal.ToInt32(pay.PaidAmount * 100); //抵扣金额
                var payResponse = await MemberBusiness.Instance.MemberConsume(new MemberCardPayEntity
                {
                    TradeNo = pay.PayNo,
                    MemberId = pay.MemberId,
                    Mobile = pay.MemberMobileNo,
                    CardNo = pay.CardNo,
                    IsNoPwd = !pay.UseConfirmed,
                    Passwd = pay.Pwd,
                    TotalAmount = totalAmount,
                    PointValue = pointValue
                });

                // The log is marked PaySucc with the response's Status. The pay's voucher, balance
                // and point fields are then filled from the response, with each amount and point
                // value passed through Fen2Yuan.
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PaySucc, payResponse.Status.ToString(), payResponse.VoucherNo, "", "");
                pay.Status = (int)VoucherPayStatus.Success;
                pay.VoucherNo = payResponse.VoucherNo;
                pay.CardPrePoint = DecimalUtils.Fen2Yuan(payResponse.PrePoint);
                pay.CardAftPoint = DecimalUtils.Fen2Yuan(payResponse.AftPoint);
                pay.VoucherNo = payResponse.VoucherNo;
                pay.Status = (int)VoucherPayStatus.Success;
                pay.AccountName = payResponse.Name;
                pay.CardFaceNo = payResponse.CardFaceNo;
                pay.CardPreAmount = DecimalUtils.Fen2Yuan(payResponse.PreAmount);
                pay.CardChangeAmount = DecimalUtils.Fen2Yuan(payResponse.TotalAmount);
                pay.CardAftAmount = DecimalUtils.Fen2Yuan(payResponse.AftAmount);
                pay.CardPrePoint = DecimalUtils.Fen2Yuan(payResponse.PrePoint);
                pay.CardChangePoint = DecimalUtils.Fen2Yuan(payResponse.PointValue);
                pay.CardAftPoint = DecimalUtils.Fen2Yuan(payResponse.AftPoint);
                pay.PayTime = DateTimeUtil.GetNowFormat();
                pay.Memo = payResponse.Memo;

                // Member fields are copied onto the order only when it has no MemberId yet, so an
                // order paid without a member takes the card owner's identity.
                if (string.IsNullOrEmpty(orderObject.MemberId))
                {
                    order.MemberId = payResponse.MemberId;
                    order.CardFaceNo = payResponse.CardFaceNo;
                    order.IsMember = (int)YesOrNoEnum.Y;
                    order.MemberMobileNo = payResponse.Mobile;
                    order.MemberName = payResponse.Name;
                    order.MemberNo = payResponse.CardNo;
                }
                // This runs after the fill above. Only when the order's member matches the card's
                // member are AddPoint, PrePoint, AftPoint and AftAmount replaced from the
                // response.
                if (orderObject.MemberId.Equals(payResponse.MemberId))//部分退款重新支付时，如果是同一个会员则加加积分，如果不是不加
                {
                    order.AddPoint = DecimalUtils.Fen2Yuan(payResponse.PointValue);
                    order.PrePoint = DecimalUtils.Fen2Yuan(payResponse.PrePoint);
                    order.AftPoint = DecimalUtils.Fen2Yuan(payResponse.AftPoint);
                    order.AftAmount = DecimalUtils.Fen2Yuan(payResponse.AftAmount);
                }

                LogUtil.Info("储值卡支付成功");
                await Task.Delay(500);
                resultTuple = new Tuple<bool, string>(true, "储值卡支付成功");
            }
            catch (Exception ex)
            {
                resultTuple = new Tuple<bool, string>(true, "储值卡支付异常");
                LogUtil.Error(ex, "储值卡支付异常");
                // The exception's message is appended to the MessageException text, which reaches
                // DealWaitPay's catch and stops the loop.
                throw new MessageException("储值卡支付异常:" + ex.Message);
            }
            return resultTuple;
        }

        /// <summary>
        /// 零钱支付
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pay"></param>
        /// <returns></returns>
        private async Task<Tuple<bool, string>> PayBySmallChangeAmount(OrderObject order, OrderPay pay)
        {
            // Pays PaidAmount in yuan, with no ×100 conversion, through MemberChangeAmountPay,
            // keyed by order.Member.Id. Only a non-null response with Status 1 counts. Otherwise
            // the result stays false with an empty message and the pay log is not updated.
            var resultTuple = new Tuple<bool, string>(false, string.Empty);
            try
            {
                string logInfo = $"正在进行会员零钱支付...";
                LogUtil.Info(logInfo);
                await ShowMsg(logInfo);

                var payLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.Order, order.TradeNo, pay.PayNo, pay.PaidAmount, pay.CardChangePoint, null, PayChannelEnum.Unknown
                    , pay.No, pay.Name, pay.PointAmountRate, pay.Pwd, null, "");

                var changeAmount = pay.PaidAmount;
                var changePayResponse = await MemberBusiness.Instance.MemberChangeAmountPay(order.Member.Id, changeAmount, pay.PayNo, order.MemberMobileNo);
                if (changePayResponse != null && changePayResponse.Status == 1)
                {
                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payLogId, OnLinePayPayStatusEnum.PaySucc, changePayResponse.Status.ToString(), changePayResponse.VoucherNo, "", "");
                    pay.Status = (int)VoucherPayStatus.Success;
                    pay.VoucherNo = changePayResponse.VoucherNo;
                    pay.PayTime = DateTimeUtil.GetNowFormat();
                    // Member fields come from the response only when the order has none;
                    // CardFaceNo is not set on this path.
                    if (string.IsNullOrEmpty(orderObject.MemberId))
                    {
                        order.MemberId = changePayResponse.MemberId;
                        order.IsMember = (int)YesOrNoEnum.Y;
                        order.MemberMobileNo = changePayResponse.Mobile;
                        order.MemberName = changePayResponse.Name;
                        order.MemberNo = changePayResponse.CardNo;
                    }
                    LogUtil.Info("会员零钱支付成功");
                    // Thread.Sleep blocks the calling thread for the half second, unlike the
                    // Task.Delay in PayByMemberCardAmount.
                    System.Threading.Thread.Sleep(500);
                    resultTuple = new Tuple<bool, string>(true, "会员零钱支付成功");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "会员零钱支付异常");
                resultTuple = new Tuple<bool, string>(false, "会员零钱支付异常");
            }
            return resultTuple;
        }

        /// <summary>
        /// 礼品卡支付
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pay"></param>
        /// <returns></returns>
        private async Task<Tuple<bool, string>> PayByGiftCardAmount(OrderObject order, OrderPay pay)
        {
            // Consumes PaidAmount×100 from the gift card with this CardNo, passing !UseConfirmed
            // as the no-password flag along with Pwd. Any non-null response counts as success and
            // its balances are stored through Fen2Yuan. A null response leaves false with an empty
            // message.
            var resultTuple = new Tuple<bool, string>(false, string.Empty);
            try
            {
                string logInfo = $"正在进行礼品卡[{pay.CardNo}]支付[{pay.PaidAmount}]元...";
                LogUtil.Info(logInfo);
                await ShowMsg(logInfo);

                var onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.Order, order.TradeNo, pay.PayNo, pay.PaidAmount, pay.CardChangePoint, null, PayChannelEnum.Unknown, pay.No, pay.Name, pay.PointAmountRate, pay.Pwd, null, "");

                int totalAmount = decimal.ToInt32(pay.PaidAmount * 100); //抵扣金额
                var giftCardConsumeResponse = await MemberBusiness.Instance.GiftCardConsume(pay.PayNo, pay.CardNo, !pay.UseConfirmed, pay.Pwd, totalAmount);
                if (giftCardConsumeResponse != null)
                {
                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PaySucc, giftCardConsumeResponse.Status.ToString(), giftCardConsumeResponse.VoucherNo, "", "");
                    pay.Status = (int)VoucherPayStatus.Success;
                    pay.VoucherNo = giftCardConsumeResponse.VoucherNo;
                    pay.CardFaceNo = giftCardConsumeResponse.CardFaceNo;
                    pay.CardPreAmount = DecimalUtils.Fen2Yuan(giftCardConsumeResponse.PreAmount);
                    pay.CardChangeAmount = DecimalUtils.Fen2Yuan(giftCardConsumeResponse.TotalAmount);
                    pay.CardAftAmount = DecimalUtils.Fen2Yuan(giftCardConsumeResponse.AftAmount);
                    pay.PayTime = DateTimeUtil.GetNowFormat();
                    LogUtil.Info("礼品卡支付成功");
                    System.Threading.Thread.Sleep(500);
                    resultTuple = new Tuple<bool, string>(true, "礼品卡支付成功");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "礼品卡支付异常");
                resultTuple = new Tuple<bool, string>(false, "礼品卡支付异常");
            }
            return resultTuple;
        }

        /// <summary>
        /// 会员积分支付
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pay"></param>
        /// <returns></returns>
        private async Task<Tuple<bool, string>> PayByMemberPoint(OrderObject order, OrderPay pay)
        {
            // Spends CardChangePoint points worth PaidAmount for order.Member, both sent as
            // hundredths together with PointAmountRate. Example: 3.5 points for 3.50 gives
            // pointValue 350 and phonenumber 350. Status 1 marks the pay Success and records its
            // points. Any other status, or a null response, marks the log PayFail and returns
            // false.
            var resultTuple = new Tuple<bool, string>(false, string.Empty);
            try
            {
                await ShowMsg("积分支付中。。。");

                var onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.Order, order.TradeNo, pay.PayNo, pay.PaidAmount, pay.CardChangePoint, null, PayChannelEnum.Unknown, pay.No, pay.Name, pay.PointAmountRate, pay.Pwd, null, "");

                int pointValue = decimal.ToInt32(pay.CardChangePoint * 100);//抵扣积分
                int phonenumber = decimal.ToInt32(pay.PaidAmount * 100); //抵扣金额
                // UseConfirmed is passed as is here, whereas the card and gift-card calls pass its
                // negation.
                var pointPayResponse = await MemberBusiness.Instance.MemberPointPay(pay.PayNo, order.Member.Id, order.Member.Mobile, pay.CardNo, pay.UseConfirmed, pay.Pwd, phonenumber, pointValue, pay.PointAmountRate);
                if (pointPayResponse != null)
                {
                    if (pointPayResponse.Status == 1)
                    {
                        await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PaySucc, pointPayResponse.Status.ToString(), pointPayResponse.VoucherNo, "", "");
                        pay.Status = (int)VoucherPayStatus.Success;
                        pay.VoucherNo = pointPayResponse.VoucherNo;
                        pay.CardPrePoint = DecimalUtils.Fen2Yuan(pointPayResponse.PrePoint);
                        pay.CardAftPoint = DecimalUtils.Fen2Yuan(pointPayResponse.AftPoint);

                        // Member fields are filled only when the order has none. Only a matching
                        // member then updates the order's PrePoint and AftPoint; AddPoint is not
                        // touched here.
                        if (string.IsNullOrEmpty(orderObject.MemberId))
                        {
                            order.MemberId = pointPayResponse.MemberId;
                            order.CardFaceNo = pointPayResponse.CardFaceNo;
                            order.IsMember = (int)YesOrNoEnum.Y;
                            order.MemberMobileNo = pointPayResponse.Mobile;
                            order.MemberName = pointPayResponse.Name;
                            order.MemberNo = pointPayResponse.CardNo;
                        }
                        if (orderObject.MemberId.Equals(pointPayResponse.MemberId))//部分退款重新支付时，如果是同一个会员则加加积分，如果不是不加
                        {
                            order.PrePoint = DecimalUtils.Fen2Yuan(pointPayResponse.PrePoint);
                            order.AftPoint = DecimalUtils.Fen2Yuan(pointPayResponse.AftPoint);
                        }

                        System.Threading.Thread.Sleep(500);
                        resultTuple = new Tuple<bool, string>(true, "会员积分支付成功");
                    }
                    else
                    {
                        await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PayFail, "", null, "", "");
                        resultTuple = new Tuple<bool, string>(false, $"积分支付失败:{""}");
                    }
                }
                else
                {
                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PayFail, "", null, "", "");
                    resultTuple = new Tuple<bool, string>(false, $"积分支付失败:{""}");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "会员积分支付异常");
                resultTuple = new Tuple<bool, string>(false, "会员积分支付异常");
            }
            return resultTuple;
        }
    }
}
