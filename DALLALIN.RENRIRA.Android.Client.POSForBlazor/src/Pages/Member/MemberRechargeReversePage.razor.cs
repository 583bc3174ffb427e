/*
 * Lets a cashier correct a member's stored-value top-up. The page loads the member and first card
 * from the route card number, then the card's recharge scheme and a page of the card's recharge
 * orders. The operator picks an order row and enters a new received amount, a pay mode, an
 * optional salesperson and a remark. Changes to the amount go through OnAmountChanged, which takes
 * the gift from the scheme tier, or leaves it to be typed in when there is no scheme. Submit runs
 * CheckData, matches the selected row to its local order and payment in the current shift, and
 * shows ConfirmFragment's before-and-after balances; on confirmation DoRechargeReverse calls the
 * server, cancels the original and stores a replacement in one transaction, reloads the member,
 * prints a ticket and resets the form. The form fields, the selected row and the paging state are
 * page fields shared by these methods and by BuildRenderTree, which lays out the whole page by
 * hand.
 */
#nullable disable warnings
using Android.Content.Res;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ZXing.Aztec.Internal;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    /// <summary>
    /// Opened with the card number in the route; LoadMember fails with a message when it is empty
    /// or matches no member or card.
    /// </summary>
    [Route("/member-recharge-reverse/{cardNo}")]
    public class MemberRechargeReversePage : BasePage
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-5s1mspgoaa";

        /// <summary>
        /// 是否显示动画
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// 会员卡号
        /// </summary>
        [Parameter]
        public string CardNo { get; set; } = null;

        /// <summary>
        /// 会员对象
        /// </summary>
        public Model.Member Member { get; set; } = null;

        /// <summary>
        /// 卡片对象
        /// </summary>
        private MemberCard Card { get; set; } = null;

        /// <summary>
        /// 充值单号
        /// </summary>
        private string RechargeNo { get; set; } = null;

        /// <summary>
        /// 支付方式
        /// </summary>
        private List<PayMode> PayModes { get; set; } = null;

        /// <summary>
        /// 实收金额
        /// </summary>
        private decimal Amount { get; set; } = decimal.Zero;

        /// <summary>
        /// Invoked by the received-amount input after it has stored the new value in Amount. Under
        /// a scheme it sets GiftAmount and GiftPoint from the matched tier. Without a scheme it
        /// only applies the zero floor and clears both gifts.
        /// </summary>
        private async Task OnAmountChanged()
        {
            // A negative entry is clamped to zero and the gift is then recalculated for zero.
            if (Amount < decimal.Zero)
            {
                Amount = decimal.Zero;
                await AlertDialog.ShowErrorMessage("实收金额不能为负");
                await Task.CompletedTask;
            }

            // Gifts are cleared before recalculating, so lowering the amount below every tier
            // removes any gift computed earlier.
            GiftAmount = decimal.Zero;
            // GiftPoint is reset along with GiftAmount, so a tier that grants only money or only
            // points leaves the other at zero.
            GiftPoint = decimal.Zero;
            // In free recharge this block is skipped. A gift typed in earlier has just been set
            // back to zero, so it has to be entered again after each change to the amount.
            if (RechargeScheme != null) //非自由充值
            {
                // Chooses the tier with the highest StartAmount that the received amount reaches.
                // For example, tiers of 100 and 500 with an Amount of 300 use the 100 tier. If no
                // tier is reached, both gifts stay zero.
                var details = RechargeScheme.DetailList.FindAll(x => x.StartAmount <= Amount)
                    .OrderByDescending(x => x.StartAmount).ToList();
                // Among tiers with the same StartAmount, the one listed first in DetailList wins,
                // because FindAll keeps list order and OrderByDescending is a stable sort.
                if (details.Count > 0)
                {
                    var detail = details[0];
                    //赠送金额处理
                    if (detail.GiftAmountFlag == 1)
                    {
                        // The gift is a fixed value taken from the tier and is not scaled by
                        // Amount. For example, a GiftAmountValue of 20 gives 20 whether Amount is
                        // 100 or 400.
                        GiftAmount = OrderUtils.ToRound(detail.GiftAmountValue, 2);
                    }

                    //赠送积分处理
                    if (detail.GiftPointFlag == 1)
                    {
                        // A GiftPointType other than 0 or 1 matches no case, so GiftPoint stays at
                        // the zero set above.
                        switch (detail.GiftPointType)
                        {
                            // 自定义积分
                            case 0:
                                // Custom points are used as given, with no rounding.
                                GiftPoint = detail.GiftPointValue;
                                break;

                            // 按百分比换积分
                            case 1:
                                // GiftPointValue is a percentage of the received amount. For
                                // example, 5 with an Amount of 200 gives 10 points, rounded to 2
                                // decimals.
                                GiftPoint = OrderUtils.ToRound((detail.GiftPointValue / 100 * Amount), 2);
                                break;
                        }
                    }
                }
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Typed in by hand during free recharge, or set by OnAmountChanged from the scheme tier.
        /// It is sent to the server, stored on the new order and set back to zero by ResetData.
        /// </summary>
        private decimal GiftAmount { get; set; } = decimal.Zero;

        private async Task OnGiftAmountChanged()
        {
            if (GiftAmount < decimal.Zero)
            {
                GiftAmount = decimal.Zero;
                await AlertDialog.ShowErrorMessage("赠送金额不能为负");
                await Task.CompletedTask;
            }
        }

        /// <summary>
        /// Read-only sum shown in the disabled top-up input and saved as TotalChargeAmount. For
        /// example, an Amount of 200 with a GiftAmount of 20 gives 220.
        /// </summary>
        private decimal TotalAmount => Amount + GiftAmount;

        private decimal GiftPoint { get; set; } = decimal.Zero;

        /// <summary>
        /// Chosen through PayModeComp from PayModes. CheckData requires it, and its No and Name go
        /// to the server and onto the new payment row.
        /// </summary>
        private PayMode PayMode { get; set; }

        /// <summary>
        /// Optional salesperson picked in the worker dialog. When it is null, empty strings are
        /// sent and stored as the sales code and name.
        /// </summary>
        private Worker Worker { get; set; }

        /// <summary>
        /// Remark from the remark input. It is passed to the server and printed on the ticket,
        /// where a null value becomes an empty string.
        /// </summary>
        private string Description { get; set; }

        /// <summary>
        /// Row clicked in the order list. Its voucherNo identifies the order to the server, its
        /// tradeNo finds the local rows, and its actualAmount and giftAmount feed the balance
        /// preview.
        /// </summary>
        private MemberRechargeOrderVModel SelectRechargeOrder { get; set; }

        /// <summary>
        /// Target of the header's back link. With no card loaded it resolves to member-index/ with
        /// nothing after the slash.
        /// </summary>
        private string ReturnUrl => $"member-index/{Card?.CardNo}";

        /// <summary>
        /// Set by LoadRechargeScheme. Null means free recharge, which enables the gift input and
        /// skips tier matching in OnAmountChanged.
        /// </summary>
        private MemberCardRechargeSchemeResponse RechargeScheme { get; set; }

        private bool IsFreeRecharge => RechargeScheme == null;

        /// <summary>
        /// The loads run one after another because LoadRechargeScheme and LoadRechargeOrder read
        /// Card, which LoadMember sets. If Card is still null, the scheme load does nothing and the
        /// order query receives a null card number.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await LoadMember();
            await LoadRechargeScheme();

            // Only pay modes flagged for recharge are offered.
            PayModes = BusinessDataCache.Cache.PayTypes.Where(o => o.RechargeFlag == 1).ToList();

            // Starts the list on page 1 with no number filter, since RechargeNo is still null at
            // this point.
            await LoadRechargeOrder(1);
        }

        /// <summary>
        /// Only stores the clicked row. The next render marks it as selected by comparing
        /// voucherNo, and nothing is submitted until the confirm button is pressed.
        /// </summary>
        private Task OnItemSelected(MemberRechargeOrderVModel order)
        {
            SelectRechargeOrder = order;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 加载会员
        /// </summary>
        /// <returns></returns>
        private async Task LoadMember()
        {
            // Also called after a finished correction, so Member and Card are replaced with fresh
            // data for the balance panel and any later preview.
            await Invoke(async () =>
            {
                ThrowMsgExIF(CardNo.IsNullOrEmpty(), "会员卡号不能为空");

                Member = await MemberBusiness.Instance.GetMember(CardNo, true, false);
                ThrowMsgExIF(Member == null, "会员找不到");

                // Only the member's first card is used, and the page works with that card from
                // here on.
                Card = Member.CardList.FirstOrDefault();
                ThrowMsgExIF(Card == null, "会员卡找不到");
            });
        }


        /// <summary>
        /// 加载储值充值方案
        /// </summary>
        /// <returns></returns>
        private async Task LoadRechargeScheme()
        {
            await Invoke(async () =>
            {
                // The online check comes before the scheme query. The query is skipped when no
                // card was loaded, which leaves RechargeScheme null.
                CheckOnline();

                if (Card != null)
                {
                    MemberCardRechargeSchemeResponse loadRechargeScheme = await MemberBusiness.Instance.QueryMemberCardRechargeScheme(Card.CardNo);
                    // A null scheme means free recharge. IsFreeRecharge and the gift input depend
                    // on RechargeScheme staying null in that case.
                    if (loadRechargeScheme == null) await AlertDialog.ShowInfoMessage("没有充值方案，已开启自由充值");

                    // Assigned whether or not a scheme came back, so a missing scheme switches the
                    // page to free recharge.
                    RechargeScheme = loadRechargeScheme;
                }
            });
        }

        /// <summary>
        /// 提交充值
        /// </summary>
        /// <returns></returns>
        private async Task Submit()
        {
            // The steps depend on one another and run in order: validation, local lookup, shift
            // check, confirmation, then the reversal.
            await Invoke(async () =>
            {
                // CheckData comes first because the lookups below read
                // SelectRechargeOrder.tradeNo, and the reversal later reads PayMode.
                await CheckData();

                // The local order and payment are looked up by the selected row's tradeNo. Both
                // must exist on this device.
                var order = await MemberBusiness.Instance.Get<CardRechargeOrder>(o => o.TradeNo == SelectRechargeOrder.tradeNo);
                var orderPay = await MemberBusiness.Instance.Get<CardRechargeOrderPay>(o => o.TradeNo == SelectRechargeOrder.tradeNo);
                ThrowMsgExIF(order == null || orderPay == null, "充值订单找不到");
                // Only top-ups from the current shift can be corrected. Both the order and its
                // payment row must match.
                ThrowMsgExIF(order.ShiftId != BusinessConsts.ShiftId || orderPay.ShiftId != BusinessConsts.ShiftId, "不允许错充处理其他班次的充值");

                // The reversal runs only on Yes. Cancelling leaves the data unchanged.
                var confirmRet = await AlertDialog.ShowConfirm(ConfirmFragment, "操作提示", true, true, Size.Medium, "确认", "取消");
                // Any result other than Yes, such as the cancel button, ends Submit without a
                // server call.
                if (confirmRet == DialogResult.Yes)
                {
                    await DoRechargeReverse(order, orderPay);
                }
            });
        }

        /// <summary>
        /// 执行撤销错冲
        /// </summary>
        /// <returns></returns>
        private async Task DoRechargeReverse(CardRechargeOrder order, CardRechargeOrderPay orderPay)
        {
            // The server reversal runs before anything is written locally, so if this call throws,
            // the local orders stay untouched. Amount and GiftAmount are sent as entered, and the
            // response balances come back in fen.
            var response = await new MemberApi().MemberCardRechargeReverse(
                SelectRechargeOrder.voucherNo,
                Amount,
                GiftAmount,
                PayMode.No,
                PayMode.Name,
                Worker?.No ?? "",
                Worker?.Name ?? "",
                Description);

            // Both copies are taken before the original is marked Cancel below. The new order
            // therefore starts from the original's fields and status, and every field that differs
            // is overwritten explicitly afterwards.
            var newOrder = ObjectCopyUtil.DeepCloneByEmit(order);
            // The payment row is cloned the same way, so any payment field not assigned below
            // keeps the original payment's value.
            var newOrderPay = ObjectCopyUtil.DeepCloneByEmit(orderPay);

            // This changes only the in-memory original. It is persisted inside the transaction
            // below, together with the new rows or alone.
            order.RechargeStatus = RechargeStatusEnum.Cancel;

            // A fresh id keeps the inserted clone apart from the original row it was copied from.
            newOrder.Id = SnowFlakeUtil.GetIdStr();
            newOrder.TenantId = BusinessConsts.TenantId;

            // The new local TradeNo is generated here, and the server's number is kept separately
            // as VoucherNo. The list selection and row keys use voucherNo.
            newOrder.TradeNo = SnowFlakeUtil.GetIdStr();
            newOrder.VoucherNo = response.TradeNo;
            // The status copied from the original is replaced, so the new order counts as finished
            // while the original is saved as cancelled.
            newOrder.RechargeStatus = RechargeStatusEnum.TradeFinished;
            // The server reports balances in fen. For example, a PreAmount of 12345 is stored as
            // 123.45.
            newOrder.PreAmount = DecimalUtils.Fen2Yuan(response.PreAmount);
            // Both the charged and the actual amount take the newly entered Amount in place of the
            // original order's figures.
            newOrder.ChargeAmount = Amount;
            newOrder.ActualAmount = Amount;

            newOrder.TotalChargeAmount = TotalAmount;
            newOrder.GiftAmount = GiftAmount;
            // The after balance also comes from the server in fen. The stored balances therefore
            // reflect the server's result, not the preview computed in ConfirmFragment.
            newOrder.AftAmount = DecimalUtils.Fen2Yuan(response.AftAmount);
            newOrder.PrePoint = DecimalUtils.Fen2Yuan(response.PrePoint);
            newOrder.GiftPoint = DecimalUtils.Fen2Yuan(response.GiftPoint);
            newOrder.AftPoint = DecimalUtils.Fen2Yuan(response.AftPoint);
            // Member details come from the page state loaded by LoadMember and override whatever
            // the original order held.
            newOrder.MemberId = Member.Id;
            newOrder.MemberName = Member.Name;
            newOrder.Mobile = Member.Mobile;
            newOrder.CardNo = Card.CardNo;
            // The new order is marked paid at once, because the server reversal above has already
            // completed by this point.
            newOrder.PayStatus = OrderPaymentStatus.Payed;
            // Sales fields follow the chosen Worker and become empty strings when none was picked.
            newOrder.SalesCode = Worker?.No ?? "";
            newOrder.SalesName = Worker?.Name ?? "";

            // Operator fields come from BusinessConsts and are separate from the salesperson
            // fields above.
            newOrder.WorkerNo = BusinessConsts.WorkerNo;
            newOrder.WorkerName = BusinessConsts.WorkerName;

            // Store and POS fields are taken from BusinessConsts, not from the copied original.
            newOrder.StoreId = BusinessConsts.StoreId;
            newOrder.StoreNo = BusinessConsts.StoreNo;
            newOrder.StoreName = BusinessConsts.StoreName;

            newOrder.PosNo = BusinessConsts.PosNo;

            // Each timestamp calls DateTime.Now separately before formatting, so the finish,
            // create and modify times can differ slightly.
            newOrder.FinishDate = DateTimeExtend.ToDateTimeString(DateTime.Now);

            // The new order is placed in the current shift. Submit has already required the
            // original to be in this shift too.
            newOrder.ShiftId = BusinessConsts.ShiftId;
            newOrder.ShiftNo = BusinessConsts.ShiftNo;
            newOrder.ShiftName = BusinessConsts.ShiftName;

            newOrder.CreateUser = BusinessConsts.WorkerNo;
            newOrder.CreateDate = DateTimeExtend.ToDateTimeString(DateTime.Now);

            newOrder.ModifyUser = BusinessConsts.WorkerNo;
            newOrder.ModifyDate = DateTimeExtend.ToDateTimeString(DateTime.Now);


            // The payment clone also gets a new id before it is inserted.
            newOrderPay.Id = SnowFlakeUtil.GetIdStr();
            newOrderPay.TenantId = BusinessConsts.TenantId;

            // Links the payment row to the new order by both trade number and id. The order's
            // fields must be set before this point.
            newOrderPay.TradeNo = newOrder.TradeNo;
            newOrderPay.OrderId = newOrder.Id;

            // The amount, input amount and paid amount all equal the new received amount.
            // GiftAmount is not part of the payment row.
            newOrderPay.Amount = Amount;
            newOrderPay.InputAmount = Amount;
            newOrderPay.PaidAmount = Amount;
            newOrderPay.FinishDate = DateTimeExtend.ToDateTimeString(DateTime.Now);

            newOrderPay.CreateUser = BusinessConsts.WorkerNo;
            newOrderPay.CreateDate = DateTimeExtend.ToDateTimeString(DateTime.Now);

            newOrderPay.ModifyUser = BusinessConsts.WorkerNo;
            newOrderPay.ModifyDate = DateTimeExtend.ToDateTimeString(DateTime.Now);

            // The correction always records a single payment line using the chosen pay mode for
            // the full received amount.
            newOrderPay.OrderNo = 1;

            // The payment line takes the pay mode chosen on the page, not the original payment's
            // mode.
            newOrderPay.No = PayMode.No;
            newOrderPay.Name = PayMode.Name;

            newOrderPay.Status = 1;
            newOrderPay.IncomeFlag = 1;
            newOrderPay.PointFlag = 0;

            // The shift fields match the new order's, so both new rows belong to the current
            // shift.
            newOrderPay.ShiftId = BusinessConsts.ShiftId;
            newOrderPay.ShiftNo = BusinessConsts.ShiftNo;
            newOrderPay.ShiftName = BusinessConsts.ShiftName;

            // The cancel update and the two inserts share one transaction, so the original is
            // never left voided while only part of its replacement is stored.
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                // With no trade number from the server there is nothing to link a new order to.
                // The original is still saved as cancelled, and no replacement order or payment
                // row is inserted.
                if (response.TradeNo.IsNullOrEmpty())
                {
                    // 没有返回单号时只更新原充值订单
                    db.Update(order);

                    // This returns from the transaction callback only. The member reload, ticket
                    // and form reset that follow still run, and the ticket's order number is
                    // empty.
                    return;
                }

                // 将原充值订单设置为作废状态
                db.Update(order);

                // 保存新充值订单及支付数据
                db.Insert(newOrder);
                db.Insert(newOrderPay);
            });

            //刷新会员
            await LoadMember();

            // 打印充值小票（取重置前的金额、赠送与备注）
            var dic = new Dictionary<string, object>()
            {
                {"memberName", Member.Name},
                {"phone", Member.Mobile},
                {"cardNo", response.CardNo},
                {"remark", Description ?? string.Empty},
                {"amount", Amount},
                {"giftAmount", GiftAmount},
                {"preAmount", DecimalUtils.Fen2Yuan(response.PreAmount.ToDecimal())},
                {"aftAmount", DecimalUtils.Fen2Yuan(response.AftAmount.ToDecimal())},
                {"orderNo", response.TradeNo?.ToString() ?? string.Empty}
            };

            //打印小票不要阻塞处理
            _ = Task.Run(async () =>
            {
                // The print runs through Task.Run and is not awaited, so ResetData proceeds at
                // once. The dictionary already holds boxed copies of Amount and GiftAmount and the
                // old Description string, so the reset does not change the ticket.
                await PrintHelper.PrintVipRechargeErrorTicket(PrintTicketEnum.会员卡错冲小票, dic);
            });

            // 充值后重置数据，以充许多次充值
            await ResetData();
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        private Task ResetData()
        {
            // Clears the amount inputs, remark and search number so the next correction starts
            // from an empty form.
            Amount = decimal.Zero;
            GiftAmount = decimal.Zero;
            // PayMode and Worker go back to null, so the picker and salesperson label render empty
            // and CheckData asks for a pay mode again.
            PayMode = null;
            Worker = null;
            Description = string.Empty;
            RechargeNo = string.Empty;

            // Passing -1 reloads the list at the current page instead of jumping back to page 1.
            // RechargeNo is cleared first, so the search filter is dropped.
            return LoadRechargeOrder(-1);
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        private Task CheckData()
        {
            // The training-mode and online checks run before any field check, so they take
            // precedence over input errors.
            CheckTrainingMode();
            CheckOnline();

            ThrowMsgExIF(Member == null, "会员不能为空");
            // Card is checked for null before its Status is read in the next check.
            ThrowMsgExIF(Card == null, "会员卡不能为空");
            // Only a card whose Status is 1 may be corrected.
            ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常, "会员卡态态非法");
            ThrowMsgExIF(SelectRechargeOrder == null, "请选择一项充值单");
            ThrowMsgExIF(PayMode == null, "请选择支付方式");
            // A zero Amount passes and only negatives are refused. OnAmountChanged has already
            // clamped negative input to zero.
            ThrowMsgExIF(Amount < decimal.Zero, "实收金额不能是负");

            return Task.CompletedTask;
        }

        /// <summary>
        /// 确认对话框对话
        /// </summary>
        private RenderFragment ConfirmFragment => builder =>
        {
            // The current balances come from Card as loaded by LoadMember. The fragment is shown
            // only after CheckData, so Card and SelectRechargeOrder are set.
            decimal cardGlobalAmount = Card.GlobalAmount;
            decimal cardGiftAmount = Card.GiftAmount;
            decimal cardTotalAmount = Card.TotalAmount;

            // Shows the expected balance after swapping the selected order's amounts for the new
            // ones. For example, a balance of 500 with an old received amount of 100 and a new
            // amount of 80 gives 480. The gift balance follows the same rule.
            decimal afterGlobalAmount = cardGlobalAmount - SelectRechargeOrder.actualAmount + Amount;
            decimal afterGiftAmount = cardGiftAmount - SelectRechargeOrder.giftAmount + GiftAmount;
            // The total after the change is the sum of the two new balances. For example, 480 and
            // 30 give 510.
            decimal afterTotalAmount = afterGlobalAmount + afterGiftAmount;

            // A local counter supplies the sequence numbers. The fragment has no branches, so each
            // element gets the same number on every render.
            var i = 0;

            // First block: a red caption, then the card's current received, gift and total
            // balances as three label and value pairs in a flex row.
            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: red; margin-right: 0.3125rem;");
            builder.AddContent(i++, "修改前");
            builder.CloseElement();
            builder.AddContent(i++, "会员余额如下：");

            builder.CloseElement();

            builder.OpenElement(i++, "div");
            builder.AddAttribute(i++, "style", "display: flex; justify-content: space-between; margin-top: 0.5rem;");

            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "lable");
            builder.AddAttribute(i++, "style", "color: gray;");
            builder.AddContent(i++, "实收金额余额：");
            builder.CloseElement();

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: red;");
            builder.AddContent(i++, cardGlobalAmount);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "lable");
            builder.AddAttribute(i++, "style", "color: gray;");
            builder.AddContent(i++, "赠送金额余额：");
            builder.CloseElement();

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: red;");
            builder.AddContent(i++, cardGiftAmount);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "lable");
            builder.AddAttribute(i++, "style", "color: gray;");
            builder.AddContent(i++, "卡合计余额：");
            builder.CloseElement();

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: red;");
            builder.AddContent(i++, cardTotalAmount);
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();

            /////////////////////////////////////////
            builder.OpenElement(i++, "div");
            // The second block mirrors the first in green and shows the computed balances after
            // the change.
            builder.AddAttribute(i++, "style", "margin-top: 0.5rem;");

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: green; margin-right: 0.3125rem;");
            builder.AddContent(i++, "修改后");
            builder.CloseElement();
            builder.AddContent(i++, "会员余额如下：");

            builder.CloseElement();

            builder.OpenElement(i++, "div");
            builder.AddAttribute(i++, "style", "display: flex; justify-content: space-between; margin-top: 0.5rem;");

            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "lable");
            builder.AddAttribute(i++, "style", "color: gray;");
            builder.AddContent(i++, "实收金额余额：");
            builder.CloseElement();

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: green;");
            builder.AddContent(i++, afterGlobalAmount);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "lable");
            builder.AddAttribute(i++, "style", "color: gray;");
            builder.AddContent(i++, "赠送金额余额：");
            builder.CloseElement();

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: green;");
            builder.AddContent(i++, afterGiftAmount);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(i++, "div");

            builder.OpenElement(i++, "lable");
            builder.AddAttribute(i++, "style", "color: gray;");
            builder.AddContent(i++, "卡合计余额：");
            builder.CloseElement();

            builder.OpenElement(i++, "span");
            builder.AddAttribute(i++, "style", "color: green;");
            builder.AddContent(i++, afterTotalAmount);
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        };

        /// <summary>
        /// 选择营业员
        /// </summary>
        private async Task OnSelectWorker()
        {
            await Invoke(async () =>
            {
                // The salesperson dialog opens only from the callback handed to CheckAuthz, after
                // the authorization check for this module key.
                await CheckAuthz(ModuleKeyCode.Key116, async (auth) => await OnSelectWorkerCallback(auth));
            });
        }

        /// <summary>
        /// 选择员工权限回调
        /// </summary>
        private async Task OnSelectWorkerCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                // The dialog receives the current Worker and reports a new choice through
                // SelectedWorkerChanged, which assigns Worker on this page. The next render then
                // shows the name.
                await AlertDialog.ShowDialog<POSForBlazor.Components.SelectWorkerDialogComp, Worker>
               (
                   new POSForBlazor.Components.DialogCompOption()
                   {
                       Title = "选择营业员",
                       Size = Size.Medium,
                       ComponentParamters = new Dictionary<string, object>()
                       {
                           { "SelectedWorker", Worker },
                           { "SelectedWorkerChanged", EventCallback.Factory.Create<Worker>(this, v =>  Worker = v) }
                       }
                   }
               );
            });
        }

        #region List

        /// <summary>
        /// The current page of rows from QueryRechargeOrder, replaced as a whole on each load.
        /// </summary>
        private List<MemberRechargeOrderVModel> listData = new List<MemberRechargeOrderVModel>();

        /// <summary>
        /// The total number of pages for the Pagination component, recomputed from the record count
        /// on each load.
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// One-based index of the page shown. Only a positive page argument to LoadRechargeOrder
        /// changes it.
        /// </summary>
        private int pageIndex = 1;

        /// <summary>
        /// Rows per page, also used to number rows continuously across pages.
        /// </summary>
        private int pageSize = 30;

        private Task LoadRechargeOrder(int page)
        {
            // Only positive page numbers move the pager. Zero or negative values keep the current
            // pageIndex.
            if (page > 0) pageIndex = page;

            // Set before the query so the next render shows the spinner and an empty table body.
            // The last callback passed to Invoke clears it, rerenders and calls initTable.
            isLoading = true;

            return Invoke(async () =>
            {
                // Filters by the page's card and the optional RechargeNo. Item1 holds the rows and
                // Item2 the total record count.
                var ret = await MemberBusiness.Instance.QueryRechargeOrder(Card?.CardNo, RechargeNo, pageIndex, pageSize);
                listData = ret.Item1;
                listData.ForEach(o =>
                {
                    // Every row gets the page card's group number, or an empty string when no card
                    // is loaded.
                    o.groupNo = Card?.GroupNo ?? "";
                });
                // Rounds up so a partial last page still counts. For example, 61 records with a
                // page size of 30 give 3 pages, and 0 records give 0 pages.
                pageCount = (int)Math.Ceiling(ret.Item2 * 1M / (decimal)pageSize);
            },
            null,
            () => { isLoading = false; StateHasChanged(); JSRuntime.InvokeVoidAsync("initTable"); return Task.CompletedTask; }
            );
        }

        #endregion List

        #region Render

        /// <summary>
        /// 页面布局
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page is a Layout with two parts: a header holding the back link, and a main area
            // with the form and order table on the left and the search, keypad and member panel on
            // the right.
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", ReturnUrl);
                header.AddAttribute(4, "Title", "储值错冲");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenElement(6, "div");
                main.AddAttribute(7, "class", "m-main f-r-c");
                // The scope attribute is added with no value to each scoped element so the page's
                // isolated CSS rules match it.
                main.AddAttribute(8, CssScope);

                // 左侧：充值信息及充值单列表
                main.OpenElement(9, "div");
                main.AddAttribute(10, "class", "main-left");
                main.AddAttribute(11, CssScope);

                main.OpenElement(12, "div");
                main.AddAttribute(13, "class", "search-wrap m-form");
                main.AddAttribute(14, CssScope);

                // 金额
                main.OpenComponent<Row>(15);
                main.AddAttribute(16, "ItemsPerRow", ItemsPerRow.Two);
                main.AddAttribute(17, "RowType", RowType.Inline);
                main.AddAttribute(18, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<BootstrapInput<decimal>>(19);
                    row.AddAttribute(20, "ShowLabel", (bool?)true);
                    row.AddAttribute(21, "DisplayText", "实收金额：");
                    row.AddAttribute(22, "IsTrim", true);
                    row.AddAttribute(23, "FormatString", "#0.##");
                    row.AddAttribute(24, "Value", Amount);
                    // Stores the value before OnAmountChanged runs, so the clamp and tier lookup
                    // see the new amount.
                    row.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<decimal>(this, async v =>
                    {
                        Amount = v;
                        await OnAmountChanged();
                    }));
                    // ValueExpression tells the input which field it is bound to.
                    row.AddAttribute(26, "ValueExpression", (Expression<Func<decimal>>)(() => Amount));
                    row.CloseComponent();
                    row.AddMarkupContent(27, "\n");

                    row.OpenComponent<BootstrapInput<decimal>>(28);
                    row.AddAttribute(29, "ShowLabel", (bool?)true);
                    row.AddAttribute(30, "DisplayText", "赠送金额：");
                    // The gift amount can only be typed in during free recharge. Under a scheme it
                    // is derived from the tier in OnAmountChanged.
                    row.AddAttribute(31, "IsDisabled", !IsFreeRecharge);
                    row.AddAttribute(32, "FormatString", "#0.##");
                    row.AddAttribute(33, "Value", GiftAmount);
                    // Typing a gift only sets GiftAmount. It does not go through OnAmountChanged,
                    // so no tier lookup or clamp runs for it.
                    row.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => GiftAmount = v));
                    row.AddAttribute(35, "ValueExpression", (Expression<Func<decimal>>)(() => GiftAmount));
                    row.CloseComponent();
                    row.AddMarkupContent(36, "\n");

                    row.OpenComponent<BootstrapInput<decimal>>(37);
                    row.AddAttribute(38, "ShowLabel", (bool?)true);
                    row.AddAttribute(39, "DisplayText", "充值金额：");
                    row.AddAttribute(40, "IsDisabled", true);
                    // Display only. It has no ValueChanged and is recomputed from Amount and
                    // GiftAmount on each render.
                    row.AddAttribute(41, "Value", TotalAmount);
                    row.AddAttribute(42, "FormatString", "#0.##");
                    row.CloseComponent();
                }));
                main.CloseComponent();
                main.AddMarkupContent(43, "\n");

                // 支付方式
                main.OpenComponent<Row>(44);
                main.AddAttribute(45, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(46, "div");
                    row.AddAttribute(47, "class", "m-form-item");
                    row.AddAttribute(48, CssScope);
                    row.AddMarkupContent(49, $"<div class=\"m-form-label\" {CssScope}>支付方式：</div>");
                    // The pay mode picker is omitted when no pay mode has the recharge flag, but
                    // the confirm button still renders. CheckData then stops Submit because
                    // PayMode stays null.
                    if (!PayModes.IsNullOrEmpty())
                    {
                        row.OpenComponent<PayModeComp>(50);
                        row.AddAttribute(51, "style", "flex: 1; margin-right: 0.9375rem;");
                        row.AddAttribute(52, "IsMergeScanPay", false);
                        row.AddAttribute(53, "PayModes", PayModes);
                        row.AddAttribute(54, "SelectedMode", PayMode);
                        row.AddAttribute(55, "SelectedModeChanged", EventCallback.Factory.Create<PayMode>(this, v => PayMode = v));
                        row.CloseComponent();
                    }
                    row.OpenComponent<Button>(56);
                    row.AddAttribute(57, "style", "width: 5.125rem");
                    row.AddAttribute(58, "Text", "确认修改");
                    row.AddAttribute(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                    row.CloseComponent();
                    row.CloseElement();
                }));
                main.CloseComponent();
                main.AddMarkupContent(60, "\n");

                // 营业员
                main.OpenComponent<Row>(61);
                main.AddAttribute(62, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(63, "div");
                    row.AddAttribute(64, "class", "m-form-item");
                    row.AddAttribute(65, CssScope);
                    row.AddMarkupContent(66, $"<div class=\"m-form-label\" {CssScope}>营业员：</div>");
                    // The salesperson name is shown only when one has been chosen.
                    if (!string.IsNullOrEmpty(Worker?.Name))
                    {
                        row.OpenElement(67, "label");
                        row.AddAttribute(68, "style", "margin-right: 0.9375rem;");
                        row.AddAttribute(69, CssScope);
                        row.AddContent(70, Worker?.Name);
                        row.CloseElement();
                    }
                    row.OpenComponent<Button>(71);
                    row.AddAttribute(72, "Text", "选择");
                    row.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectWorker));
                    row.CloseComponent();
                    row.CloseElement();
                }));
                main.CloseComponent();
                main.AddMarkupContent(74, "\n");

                // 充值备注
                main.OpenComponent<Row>(75);
                main.AddAttribute(76, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(77, "div");
                    row.AddAttribute(78, "class", "m-form-item");
                    row.AddAttribute(79, CssScope);
                    row.AddMarkupContent(80, $"<div class=\"m-form-label\" {CssScope}>充值备注：</div>\n");
                    row.OpenComponent<BootstrapInput<string>>(81);
                    row.AddAttribute(82, "style", "flex: 1");
                    row.AddAttribute(83, "Value", Description);
                    row.AddAttribute(84, "ValueChanged", EventCallback.Factory.Create<string>(this, v => Description = v));
                    row.AddAttribute(85, "ValueExpression", (Expression<Func<string>>)(() => Description));
                    row.CloseComponent();
                    row.CloseElement();
                }));
                main.CloseComponent();

                main.CloseElement();
                main.AddMarkupContent(86, "\n");

                // 充值单列表
                main.OpenElement(87, "div");
                main.AddAttribute(88, "class", "m-table-wrapper");
                main.AddAttribute(89, CssScope);

                main.OpenElement(90, "div");
                main.AddAttribute(91, "class", "m-table-container");
                main.AddAttribute(92, CssScope);

                main.OpenElement(93, "div");
                main.AddAttribute(94, "class", "m-table-inner");
                main.AddAttribute(95, CssScope);

                main.OpenElement(96, "table");
                main.AddAttribute(97, CssScope);
                main.AddMarkupContent(98,
                    $"<thead {CssScope}><tr {CssScope}>" +
                    $"<th {CssScope}>行号</th>\n" +
                    $"<th {CssScope}>分组</th>\n" +
                    $"<th {CssScope}>充值单号</th>\n" +
                    $"<th {CssScope}>充值日期</th>\n" +
                    $"<th {CssScope}>卡号</th>\n" +
                    $"<th {CssScope}>会员姓名</th>\n" +
                    $"<th {CssScope}>手机号</th>\n" +
                    $"<th {CssScope}>实收金额</th>\n" +
                    $"<th {CssScope}>赠送金额</th>\n" +
                    $"<th {CssScope}>充值金额</th>\n" +
                    $"<th {CssScope}>付款方式</th>\n" +
                    $"<th {CssScope}>导购</th></tr></thead>\n");

                main.OpenElement(99, "tbody");
                main.AddAttribute(100, CssScope);
                // While loading, the body is left empty and the spinner below is shown instead.
                if (!isLoading && !listData.IsNullOrEmpty())
                {
                    var rowNo = 1;
                    foreach (var data in listData)
                    {
                        main.OpenElement(101, "tr");
                        // A row is highlighted when its voucherNo equals the selected order's, so
                        // the highlight survives reloads while that voucher is still listed.
                        main.AddAttribute(102, "class", SelectRechargeOrder?.voucherNo == data.voucherNo ? "selected" : "");
                        // Each handler captures its own row, because the foreach variable is new
                        // on each iteration.
                        main.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnItemSelected(data)));
                        main.AddAttribute(104, CssScope);
                        // Rows are keyed by voucherNo so Blazor keeps row identity across reloads.
                        // Blazor rejects duplicate keys within one list.
                        main.SetKey(data.voucherNo);

                        main.OpenElement(105, "td");
                        main.AddAttribute(106, CssScope);
                        // Row numbers continue across pages. For example, on page 2 with a page
                        // size of 30, the first row shows 31.
                        main.AddContent(107, (pageIndex - 1) * pageSize + rowNo++);
                        main.CloseElement();
                        main.AddMarkupContent(108, "\n");

                        main.OpenElement(109, "td");
                        main.AddAttribute(110, CssScope);
                        // groupNo is the value LoadRechargeOrder copied from the page's card.
                        main.AddContent(111, data.groupNo);
                        main.CloseElement();
                        main.AddMarkupContent(112, "\n");

                        main.OpenElement(113, "td");
                        main.AddAttribute(114, CssScope);
                        main.AddContent(115, data.voucherNo);
                        main.CloseElement();
                        main.AddMarkupContent(116, "\n");

                        main.OpenElement(117, "td");
                        main.AddAttribute(118, CssScope);
                        main.AddContent(119, data.finishDate);
                        main.CloseElement();
                        main.AddMarkupContent(120, "\n");

                        main.OpenElement(121, "td");
                        main.AddAttribute(122, CssScope);
                        main.AddContent(123, data.cardNo);
                        main.CloseElement();
                        main.AddMarkupContent(124, "\n");

                        main.OpenElement(125, "td");
                        main.AddAttribute(126, CssScope);
                        main.AddContent(127, data.memberName);
                        main.CloseElement();
                        main.AddMarkupContent(128, "\n");

                        main.OpenElement(129, "td");
                        main.AddAttribute(130, CssScope);
                        main.AddContent(131, data.mobile);
                        main.CloseElement();
                        main.AddMarkupContent(132, "\n");

                        main.OpenElement(133, "td");
                        main.AddAttribute(134, CssScope);
                        // The actualAmount and giftAmount shown here are the values
                        // ConfirmFragment subtracts when it previews the new balances.
                        main.AddContent(135, data.actualAmount);
                        main.CloseElement();
                        main.AddMarkupContent(136, "\n");

                        main.OpenElement(137, "td");
                        main.AddAttribute(138, CssScope);
                        main.AddContent(139, data.giftAmount);
                        main.CloseElement();
                        main.AddMarkupContent(140, "\n");

                        main.OpenElement(141, "td");
                        main.AddAttribute(142, CssScope);
                        main.AddContent(143, data.totalChargeAmount);
                        main.CloseElement();
                        main.AddMarkupContent(144, "\n");

                        main.OpenElement(145, "td");
                        main.AddAttribute(146, CssScope);
                        main.AddContent(147, data.payTypeName);
                        main.CloseElement();
                        main.AddMarkupContent(148, "\n");

                        main.OpenElement(149, "td");
                        main.AddAttribute(150, CssScope);
                        main.AddContent(151, data.salesName);
                        main.CloseElement();

                        main.CloseElement();
                    }
                }
                main.CloseElement();
                main.CloseElement();
                main.CloseElement();

                // The spinner overlay is rendered only while a load is in progress.
                if (isLoading)
                {
                    main.OpenElement(152, "div");
                    main.AddAttribute(153, "class", "m-table-loader");
                    main.AddAttribute(154, CssScope);
                    main.OpenComponent<Spinner>(155);
                    main.CloseComponent();
                    main.AddMarkupContent(156, "\n");
                    main.AddMarkupContent(157, $"<span {CssScope}>数据加载中....</span>");
                    main.CloseElement();
                }
                main.CloseElement();
                main.AddMarkupContent(158, "\n");

                // Page links call LoadRechargeOrder with the clicked page number and keep the
                // current RechargeNo filter.
                main.OpenComponent<Pagination>(159);
                main.AddAttribute(160, "PageCount", pageCount);
                main.AddAttribute(161, "PageIndex", pageIndex);
                main.AddAttribute(162, "OnPageLinkClick", new Func<int, Task>(LoadRechargeOrder));
                main.CloseComponent();

                main.CloseElement();
                main.CloseElement();
                main.AddMarkupContent(163, "\n");

                // 右侧：查询、键盘及会员信息
                main.OpenElement(164, "div");
                main.AddAttribute(165, "class", "main-right");
                main.AddAttribute(166, CssScope);

                main.OpenElement(167, "div");
                main.AddAttribute(168, "class", "search-wrap");
                main.AddAttribute(169, CssScope);
                main.OpenComponent<BootstrapInput<string>>(170);
                main.AddAttribute(171, "PlaceHolder", "充值单号");
                // The search box only stores RechargeNo. The list is filtered when the query
                // button is pressed.
                main.AddAttribute(172, "Value", RechargeNo);
                main.AddAttribute(173, "ValueChanged", EventCallback.Factory.Create<string>(this, v => RechargeNo = v));
                main.CloseComponent();
                main.AddMarkupContent(174, "\n");
                main.OpenComponent<Button>(175);
                main.AddAttribute(176, "Text", "查询");
                // A search goes back to page 1, so a shorter result is not requested at a page
                // beyond its end.
                main.AddAttribute(177, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => LoadRechargeOrder(1)));
                main.CloseComponent();
                main.CloseElement();
                main.AddMarkupContent(178, "\n");

                main.OpenElement(179, "div");
                main.AddAttribute(180, "class", "keyboard-wrap");
                main.AddAttribute(181, CssScope);
                // The numeric keypad is placed without any parameters from this page.
                main.OpenComponent<POSForBlazor.Components.IntNoKeyboardComp>(182);
                main.CloseComponent();
                main.CloseElement();
                main.AddMarkupContent(183, "\n");

                // The member panel shows Member and Card as currently loaded, without its buttons,
                // and picks up refreshed values after LoadMember runs again.
                main.OpenComponent<MemberInfoPlanComp>(184);
                main.AddAttribute(185, "style", "margin-top: 0.9375rem; flex: 1;");
                main.AddAttribute(186, "ShowBtn", false);
                main.AddAttribute(187, "Member", Member);
                main.AddAttribute(188, "Card", Card);
                main.CloseComponent();

                main.CloseElement();

                main.CloseElement();
            }));
            builder.CloseComponent();
        }

        #endregion Render
    }
}
