/*
 * Runs a point-of-sale dialog for selling an unused gift card. The cashier enters a card number,
 * the card is looked up and judged sellable, and then an amount and a pay mode are chosen.
 * Choosing a pay mode is what saves the sale order and starts payment; the submit action only
 * repeats the lookup. Cash, scan or card, and other modes each lead to DoRecharge, which completes
 * the sale with the service, logs it, shows the order number and closes the dialog. The looked-up
 * card, amount and pay mode are properties shared between the render tree and these handlers.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using ScanPayDialogComp = DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.ScanPayDialogComp;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public class GiftCardSaleDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Filled once at initialization; the pay mode row is rendered only when this list is
        /// non-empty.
        /// </summary>
        private List<PayMode> PayModes { get; set; } = new List<PayMode>();

        /// <summary>
        /// Set by the pay mode component right before OnPayModeChanged runs, so each selection
        /// starts a payment attempt.
        /// </summary>
        private PayMode? PayMode { get; set; }

        private string? GiftCardNo { get; set; }

        private Model.VModels.Api.GiftCard? GiftCard { get; set; }

        /// <summary>
        /// Preset to the card's Price when the card is sellable; the amount input is editable only
        /// while IsSale is true.
        /// </summary>
        private decimal PayAmount { get; set; }

        private bool IsSale { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            LoadPayMode();
        }

        private void LoadPayMode()
        {
            // Keeps pay types whose PlusFlag and FrontFlag are both 1 and whose No is not "02".
            // This is a snapshot taken when the dialog opens, so later cache changes are not seen.
            PayModes = BusinessDataCache.Cache.PayTypes.Where(o => o.PlusFlag == 1 && o.FrontFlag == 1 && o.No != "02").ToList();
        }

        public override async Task Submit()
        {
            // Submitting runs the card lookup, not the sale, so the same lookup is reachable from
            // the query button and the dialog's submit action.
            await QueryGiftCard();
        }

        private async Task QueryGiftCard()
        {
            await Invoke(async () =>
            {
                // The online check comes first, so being offline is reported even before an empty
                // card number.
                CheckOnline();

                ThrowMsgExIF(GiftCardNo.IsNullOrEmpty(), "请输入信息");

                // The lookup needs a non-empty number, which the check above has already enforced.
                var giftCard = await MemberBusiness.Instance.QueryGiftCardInfo(GiftCardNo);
                ThrowMsgExIF(giftCard == null, "找不到礼品卡");
                GiftCard = giftCard;

                // A card is sellable only when it is unsold, inactive and its balance equals its
                // face value. For example, flags 0 and 0 with Amount 100 and FaceAmount 100 give
                // true, and PayAmount becomes Price. Amount 80 gives false, and PayAmount keeps
                // its previous value behind a disabled input.
                IsSale = GiftCard.SaleFlag == 0 && GiftCard.ActiveFlag == 0 && GiftCard.Amount == GiftCard.FaceAmount;
                if (IsSale)
                {
                    PayAmount = GiftCard.Price;
                }
            });
        }

        private async Task OnPayModeChanged()
        {
            await InvokeInLoading(async () =>
            {
                // Validation runs before SaveGiftCardSaleOrder, so a bad card state, a
                // non-positive amount or a missing pay mode stops the flow before any order is
                // saved.
                CheckData();

                // The order is saved before payment; its TradeNo and PaidAmount drive the payment
                // dialogs and DoRecharge.
                var order = await MemberBusiness.Instance.SaveGiftCardSaleOrder(GiftCard, PayMode, PayAmount);

                switch (PayMode.No)
                {
                    case "04":
                    case "05":
                    case "09":
                    case "0405":
                        //扫码支付(微信支付宝) || 刷闪付或银行卡
                        await OnlinePay(order);
                        break;

                    case "01":
                        await CashPay(order);
                        break;

                    default:
                        // Other modes need no payment dialog. Only a Yes answer goes on to
                        // DoRecharge, and any other answer ends the handler without completing the
                        // sale.
                        var result = await AlertDialog.ShowConfirm("确认购买礼品卡吗？");
                        if (result == DialogResult.Yes)
                        {
                            await DoRecharge(order.TradeNo, order);
                        }
                        break;
                }
            });
        }

        private async Task OnlinePay(GiftCardSaleOrder order)
        {
            // Joins the store number and trade number with an underscore; for example, store "S01"
            // and trade "T9" give "S01_T9".
            var payNo = BusinessConsts.StoreNo + "_" + order.TradeNo;
            await AlertDialog.ShowDialog<ScanPayDialogComp, DialogResult>(new DialogCompOption
            {
                Size = Size.Medium,
                Title = "扫码支付",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["BusType"] = OnLinePayBusTypeEnum.购买礼品卡,
                    ["BusNo"] = order.TradeNo,
                    ["PayNo"] = payNo,
                    ["PayAmount"] = order.PaidAmount,
                    ["OnPaySuccessCallback"] = new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async result =>
                    {
                        // Reassigns the captured order with the one returned after marking payment
                        // successful, so DoRecharge and the returned quote both use the updated
                        // order.
                        order = await MemberBusiness.Instance.UpdateGiftCardSalePayStatus(order.TradeNo, OrderPaymentStatus.Success, result);
                        await DoRecharge(order.TradeNo, order);
                        // Links the online pay log id and pay number back to this trade for the
                        // scan pay component.
                        return new OnlinePayQuoteVModel
                        {
                            OnlinePayLogId = result.OnlinePayLogId,
                            QuotePayNo = result.PayNo,
                            QuoteTradeNo = order.TradeNo
                        };
                    })
                }
            });
        }

        private async Task CashPay(GiftCardSaleOrder order)
        {
            // The cash dialog collects the amount due, and its OnSuccess callback passes the
            // change on, so DoRecharge can store it and show it.
            await AlertDialog.ShowDialog<CashPayDialogComp, DialogResult>(new DialogCompOption
            {
                Size = Size.Medium,
                Title = "现金收款",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["PayAmount"] = order.PaidAmount,
                    ["OnSuccess"] = new Func<decimal, Task>(async (changeAmount) =>
                    {
                        await DoRecharge(order.TradeNo, order, changeAmount);
                    })
                }
            });
        }

        private void CheckData()
        {
            // Mirrors the IsSale rule but gives a separate message for each failed condition. Card
            // state is checked before the amount and the pay mode.
            ThrowMsgExIF(GiftCard == null, "请刷礼品卡");
            ThrowMsgExIF(GiftCard.SaleFlag == 1, "礼品卡已销售");
            ThrowMsgExIF(GiftCard.ActiveFlag == 1, "礼品卡已经激活，不能销售");
            ThrowMsgExIF(GiftCard.Amount != GiftCard.FaceAmount, "礼品卡已使用，不能销售");

            // Zero is rejected as well as negatives, even though a sellable card presets PayAmount
            // to its Price.
            ThrowMsgExIF(PayAmount <= 0, "付款金额非法，请输入大于零的金额");
            ThrowMsgExIF(PayMode == null, "请选择支付方式");
        }

        private async Task DoRecharge(string tradeNo, GiftCardSaleOrder order, decimal changeAmount = 0)
        {
            // The service result is read as a dictionary keyed by "msg", "status", "serverId" and
            // "tradeNo".
            var data = await (Task<Dictionary<string, object>>)MemberBusiness.Instance.GiftCardSale(order, GiftCard.CardNo);
            var msg = data["msg"].ToString();
            // A status of "0" is the only value treated as success; only then is the sale status
            // written back with the returned server id. Any other value shows the returned message
            // and keeps the dialog open.
            if (data["status"].ToString() == "0")
            {
                var serverId = data["serverId"].ToString();
                // changeAmount is 0 on every path except cash, where it carries the change given.
                await MemberBusiness.Instance.UpdateOrderSaleStatusForGiftCard(tradeNo, serverId, changeAmount);
                // The order number shown to the cashier comes from the service response, not from
                // the local trade number.
                var operNumberStr = data["tradeNo"];
                var msgLog = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[购买礼品卡]操作,礼品卡号为[{GiftCard.CardNo}]";
                // The same message goes to the business log under this module code and to the
                // local log.
                WriteBizLog(LogAction.Add, ModuleKeyCode.XXSCM179, msgLog);
                LogUtil.Info(msgLog);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendLine("单号:"+operNumberStr?.ToString());
                // The change line is added only when change is nonzero, so for example a change of
                // 0 shows just the order number.
                if (changeAmount != 0)
                {
                    sb.AppendLine("找零：" + OrderUtils.ToRound(changeAmount).ToString());
                }

                await AlertDialog.ShowInfoMessage(sb.ToString());
                // The dialog closes with Yes only on success, which tells the caller that a sale
                // completed.
                await Close(DialogResult.Yes);
            }
            else
            {
                await AlertDialog.ShowErrorMessage(msg);
            }
        }

        /// <summary>
        /// Builds the UI by hand. Each sequence number is a fixed constant per call site, as
        /// Blazor's diffing expects.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main m-form");

            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(searchBuilder =>
            {
                searchBuilder.OpenElement(6, "div");
                searchBuilder.AddAttribute(7, "class", "search-wrap");

                searchBuilder.OpenComponent<BootstrapInput<string>>(8);
                searchBuilder.AddAttribute(9, "PlaceHolder", "请输入礼品卡号");
                searchBuilder.AddAttribute(10, "Value", GiftCardNo);
                // Two-way binds the card number, so the lookup reads the latest typed value.
                searchBuilder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => GiftCardNo = value));
                searchBuilder.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => GiftCardNo));
                searchBuilder.CloseComponent();

                searchBuilder.OpenComponent<Button>(13);
                searchBuilder.AddAttribute(14, "Text", "查询(Enter)");
                // The query button runs the same lookup as Submit.
                searchBuilder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, QueryGiftCard));
                searchBuilder.CloseComponent();

                searchBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(16);
            builder.AddAttribute(17, "RowType", RowType.Inline);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(amountBuilder =>
            {
                amountBuilder.OpenComponent<BootstrapInputNumber<decimal>>(19);
                amountBuilder.AddAttribute(20, "ShowLabel", (bool?)true);
                amountBuilder.AddAttribute(21, "DisplayText", "付款金额：");
                // Locks the amount unless the last looked-up card was sellable.
                amountBuilder.AddAttribute(22, "IsDisabled", !IsSale);
                amountBuilder.AddAttribute(23, "FormatString", "#0.##");
                amountBuilder.AddAttribute(24, "Value", PayAmount);
                amountBuilder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => PayAmount = value));
                amountBuilder.AddAttribute(26, "ValueExpression", (Expression<Func<decimal>>)(() => PayAmount));
                amountBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            if (!PayModes.IsNullOrEmpty())
            {
                builder.OpenComponent<Row>(27);
                builder.AddAttribute(28, "ChildContent", (RenderFragment)(payModeBuilder =>
                {
                    payModeBuilder.OpenComponent<Components.PayModeComp>(29);
                    payModeBuilder.AddAttribute(30, "IsMergeScanPay", true);
                    payModeBuilder.AddAttribute(31, "PayModes", PayModes);
                    payModeBuilder.AddAttribute(32, "SelectedMode", PayMode);
                    // Selecting a mode immediately validates, saves an order and starts payment
                    // for that mode.
                    payModeBuilder.AddAttribute(33, "SelectedModeChanged", EventCallback.Factory.Create<PayMode>(this, async mode =>
                    {
                        PayMode = mode;
                        await OnPayModeChanged();
                    }));
                    payModeBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<Row>(34);
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<Components.GiftCardInfoComp>(36);
                // Receives null before any lookup succeeds; afterwards, the last card found.
                cardBuilder.AddAttribute(37, "Card", GiftCard);
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
