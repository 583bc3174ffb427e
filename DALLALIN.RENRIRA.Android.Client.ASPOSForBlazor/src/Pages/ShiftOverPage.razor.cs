/*
 * Renders the shift handover page and carries out the handover. OnInitializedAsync creates an
 * OverShiftBusiness and loads the shift summary, then clears isLoading so the render tree shows
 * whichever report sections ShiftOverValues enables. The confirm button runs OverShift. It checks
 * for an unfinished order, held orders and refunded orders, then asks the service to close the
 * shift, prints the returned ticket, runs two upload jobs and navigates back through the captured
 * GoBackNavComp. Every table is drawn by the generic AddReportTable, fed by one adapter for pay
 * lists and one for dictionary rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    [Route("/shift-over")]
    public class ShiftOverPage : BasePage
    {
        /// <summary>
        /// Every element this page emits carries this valueless attribute, both through
        /// AddAttribute and written inside the raw markup strings, so an added element needs it too
        /// to match its siblings.
        /// </summary>
        private const string ScopeId = "b-9z83b5rtoj";

        /// <summary>
        /// Starts true, so the first render shows the spinner and disables the confirm button until
        /// loading finishes.
        /// </summary>
        private bool isLoading = true;
        private decimal amount = 0;
        /// <summary>
        /// Two-way bound to the notes input; its current text is what OverShift and BuildTicket
        /// receive.
        /// </summary>
        private string memo = string.Empty;

        /// <summary>
        /// Stays null until OnInitializedAsync runs, which is why BuildRenderTree checks it before
        /// reading Shift.
        /// </summary>
        private OverShiftBusiness service;

        private bool isShifting;

        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is only available after
        /// the first render.
        /// </summary>
        private GoBackNavComp? refGoBackNav;

        protected override async Task OnInitializedAsync()
        {
            service = new OverShiftBusiness();
            await Invoke(async () =>
            {
                await service.GetShiftOverData();
            });
            // Cleared once the load completes whether or not it produced a Shift; with no Shift
            // the main area holds only the notes input.
            isLoading = false;
            await base.OnInitializedAsync();
        }

        public async Task OverShift()
        {
            // The guards run in order and each returns early: an unfinished order, then held
            // orders, then refunded orders, which only need confirmation.
            var unFinishedOrder = OrderBusiness.Instance.LoadUnFinishedOrder();

            // Blocks only when the order exists, has at least one item and is not complete, so an
            // empty cart or a completed order passes.
            if (unFinishedOrder is { Items: not null } && !unFinishedOrder.Items.IsNullOrEmpty() && unFinishedOrder.OrderStatus != OrderStatus.已完成)
            {
                await AlertDialog.ShowErrorMessage("订单未完成,不允许交班！");
                return;
            }

            string tempOrderSetting = BusinessDataCache.Cache.GetLineSalesSetting("have_order_temp_cannot_shift");
            // The check applies only when the setting is exactly "1". For example, "1" with
            // UpdateGdNum returning 2 blocks the handover, while "0" or a missing setting skips
            // the count call entirely.
            bool haveTempOrder = !string.IsNullOrEmpty(tempOrderSetting) && tempOrderSetting.Equals("1");
            if (haveTempOrder)
            {
                haveTempOrder = await OrderBusiness.Instance.UpdateGdNum() > 0;
            }

            if (haveTempOrder)
            {
                await AlertDialog.ShowErrorMessage("当前存在挂单,不允许交班！");
                return;
            }

            // Loads every order and filters in memory: refunded orders whose ShiftId equals the
            // current shift's Id.
            var orders = await OrderBusiness.Instance.Query<OrderObject>();
            List<OrderObject>? orderObjects = orders
                .Where(x => x.OrderStatus == OrderStatus.已退单 && x.ShiftId == service.Shift?.Id)
                .ToList();

            if (orderObjects != null && orderObjects.Any())
            {
                string confirmMsg = "当前交班订单中存在需要核销退款的订单，可能导致后台收银数据统计误差（可前往交易查询-销售流水 查看待核销的退款单），是否继续交班？";
                // The user must choose Yes to go on; any other result leaves the shift open.
                var dialogResult = await AlertDialog.ShowConfirm(confirmMsg, "提示", true, true, Size.Small, "确认", "取消");
                if (dialogResult != DialogResult.Yes)
                {
                    return;
                }
            }

            // Set before the service call; the third argument of Invoke below is the callback that
            // clears it.
            isShifting = true;

            await Invoke(async () =>
            {
                // The steps run in this order: the ticket returned by closing the shift is
                // printed, the upload flag is set before both jobs execute, and navigation happens
                // last.
                var shiftOverTicket = await service.OverShift(memo, amount);
                await PrintHelper.PrintShiftTicket("交班单", shiftOverTicket);
                BusinessConsts.UploadData4ShiftOverTicket = true;
                await JobManager.GetJob(typeof(LowerLevelUploadJob))?.Execute();
                await JobManager.GetJob(typeof(OrderUploadJob))?.Execute();
                refGoBackNav.GoBack();
            }, null, () =>
             {
                isShifting = false;
                return Task.CompletedTask;
             }
            );
        }

        /// <summary>
        /// Builds a ticket from the current memo and amount without closing the shift, keeps only
        /// the first tuple item and prints it on a thread pool task.
        /// </summary>
        private async Task PrintTicket()
        {
            await Task.Run(async () =>
            {
                ShiftOverTicket uiTicket = (await service.BuildTicket(memo, amount)).Item1;
                await PrintHelper.PrintShiftTicket("交班单", uiTicket);
            });
        }

        /// <summary>
        /// The layout has a header with the back nav and title, a main area, and a footer with the
        /// confirm button. Sequence numbers here are literal constants, as Blazor diffing expects.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "shift-over-container");
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "shift-over-header");
            builder.AddAttribute(5, ScopeId);
            builder.OpenComponent<GoBackNavComp>(6);
            builder.AddAttribute(7, "Url", "setting");
            // The captured instance is what OverShift calls GoBack on after a successful handover.
            builder.AddComponentReferenceCapture(8, value => refGoBackNav = (GoBackNavComp)value);
            builder.CloseComponent();
            builder.AddMarkupContent(9, $"<div class=\"title\" {ScopeId}>交班</div>");
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "shift-over-main");
            builder.AddAttribute(12, ScopeId);
            // Shows the spinner while loading. Once loaded, the report appears only when a Shift
            // exists; otherwise nothing is drawn here.
            if (isLoading)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "loading");
                builder.AddAttribute(15, ScopeId);
                builder.OpenComponent<Spinner>(16);
                builder.AddAttribute(17, "Color", Color.Primary);
                builder.AddAttribute(18, "Size", Size.Large);
                builder.CloseComponent();
                builder.AddMarkupContent(19, $"<span {ScopeId}>数据加载中....</span>");
                builder.CloseElement();
            }
            else if (service != null && service.Shift != null)
            {
                // Wrapped in a region so BuildShiftContent can number its own frames from 0
                // without clashing with this method's sequence numbers.
                builder.OpenRegion(20);
                BuildShiftContent(builder);
                builder.CloseRegion();
            }

            // Rendered in every state, inside the main area after the report.
            builder.OpenComponent<BootstrapInput<string>>(21);
            builder.AddAttribute(22, "class", "notes-input");
            builder.AddAttribute(23, "PlaceHolder", "请输入备注");
            builder.AddAttribute(24, "Value", memo);
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => memo = value));
            builder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => memo));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "shift-over-footer");
            builder.AddAttribute(29, ScopeId);
            builder.OpenComponent<Button>(30);
            builder.AddAttribute(31, "Color", Color.Primary);
            builder.AddAttribute(32, "IsAsync", true);
            builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OverShift)));
            // Only the loading state disables the button; isShifting is not consulted here.
            builder.AddAttribute(34, "IsDisabled", isLoading);
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "确认交班")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Each optional section depends on its own ShiftOverValues flag. Dictionary-based lists
        /// are cast to List&lt;Dictionary&lt;string, object&gt;&gt;, and each table gets its own
        /// row-name selector and amount key.
        /// </summary>
        private void BuildShiftContent(RenderTreeBuilder builder)
        {
            var shift = service.Shift;
            var values = service.ShiftOverValues;

            builder.AddMarkupContent(0, $"<h1 {ScopeId}>交班单</h1>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "base-info");
            builder.AddAttribute(3, ScopeId);
            AddInfoItem(builder, 4, "门店：", shift.StoreNo);
            AddInfoItem(builder, 5, "pos机号：", shift.PosNo);
            AddInfoItem(builder, 6, "收银员：", shift.WorkerNo + "|" + shift.WorkerName);
            // Both handover date and time come from DateTimeUtil on every render, not from the
            // shift record; the clock-on time comes from shift.StartTime.
            AddInfoItem(builder, 7, "交班日期：", DateTimeUtil.GetNowFormat("yyyy-MM-dd"));
            AddInfoItem(builder, 8, "交班时间：", DateTimeUtil.GetNowFormat());
            AddInfoItem(builder, 9, "上机时间：", shift.StartTime);
            builder.CloseElement();

            AddHeading(builder, 10, "收款对账：");
            // Payment reconciliation always appears when a shift is shown, with quantity and
            // amount totals.
            AddPayTable(builder, 11, "收款方式", "笔数", "收款金额", service.ShiftPayList, true);

            if (values.SaleProductPayEnable)
            {
                AddHeading(builder, 12, "商品对账：");
                AddDictionaryTable(builder, 13, "品名", "数量", "金额",
                    (List<Dictionary<string, object>>)service.SaleProductList,
                    row => row["displayName"], "totalReceivableAmount", true);
            }

            if (values.ProductCategoryPayEnable)
            {
                AddHeading(builder, 14, "类别-大类对账：");
                AddDictionaryTable(builder, 15, "类别名称", "数量", "金额",
                    (List<Dictionary<string, object>>)service.ProductCategoryList,
                    row => row["name"], "amount", true);
            }

            if (values.SaleStylePayEnable)
            {
                AddHeading(builder, 16, "商品销售方式对账：");
                // Sale-style rows show no quantity total, so that footer cell stays blank.
                AddDictionaryTable(builder, 17, "销售方式", "单数", "金额",
                    (List<Dictionary<string, object>>)service.SaleStyleList,
                    row => row["saleType"], "amount", false);
            }

            if (values.LinePayEnable)
            {
                AddHeading(builder, 18, "线上-线下对账：");
                AddPayTable(builder, 19, "线上收入来源", "单数", "金额", service.TakeoutPayList, false);
                AddPayTable(builder, 20, "pos收入来源", "单数", "金额", service.OrderPayList, false);
            }

            if (values.SmallChangeAmountEnable)
            {
                AddHeading(builder, 21, "会员零钱对账：");
                AddPayTable(builder, 22, "会员零钱存入", "单数", "金额", service.SmallChangeAmountList, true);
            }

            if (values.CardPayEnable)
            {
                AddHeading(builder, 23, "充值收款对账：");
                AddPayTable(builder, 24, "会员余额充值", "单数", "金额", service.CardPayList, true);
                AddPayTable(builder, 25, "购买plus会员", "单数", "金额", service.PlusPayList, true);
                AddPayTable(builder, 26, "计次充值", "单数", "金额", service.TimeRechargeList, true);
                AddPayTable(builder, 27, "购买礼品卡", "单数", "金额", service.GiftCardSaleList, true);
            }

            if (values.OrderDiscountPayEnable)
            {
                AddHeading(builder, 28, "优惠汇总：");
                AddDictionaryTable(builder, 29, "优惠方式", "单数", "金额",
                    (List<Dictionary<string, object>>)service.OrderDiscountList,
                    row => ((PromotionType)Enum.Parse(typeof(PromotionType), row["type"].ToString())).ToString(),
                    "amount", true);
            }
        }

        private static void AddHeading(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.AddMarkupContent(sequence, $"<h2 {ScopeId}>{text}</h2>");
        }

        /// <summary>
        /// Each item sits in its own region, so every call reuses inner sequence numbers 0 to 6 and
        /// the caller's sequence stays unique.
        /// </summary>
        private static void AddInfoItem(RenderTreeBuilder builder, int sequence, string label, object? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "info-item");
            builder.AddAttribute(2, ScopeId);
            builder.AddMarkupContent(3, $"<label {ScopeId}>{label}</label> ");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, ScopeId);
            builder.AddContent(6, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adapts ShiftOverTicketPay lists to AddReportTable. The amount total is always summed;
        /// the quantity total is added only on request, otherwise the footer's quantity cell is
        /// empty.
        /// </summary>
        private static void AddPayTable(RenderTreeBuilder builder, int sequence, string nameTitle, string quantityTitle, string amountTitle,
            IEnumerable<ShiftOverTicketPay>? pays, bool withQuantityTotal)
        {
            Func<IEnumerable<ShiftOverTicketPay>, object?>? quantityTotal = null;
            if (withQuantityTotal)
            {
                quantityTotal = list => list.Sum(pay => pay.Quantity);
            }

            AddReportTable(builder, sequence, nameTitle, quantityTitle, amountTitle, pays,
                pay => pay.PayModeName,
                pay => pay.Quantity,
                pay => pay.Amount,
                quantityTotal,
                list => list.Sum(pay => pay.Amount));
        }

        /// <summary>
        /// Rows are read by key: "quantity" is fixed and the amount column uses amountKey. Totals
        /// convert values through ObjectExtend.ToDecimal, so rows with quantities 2 and 3 and
        /// amounts 10.5 and 4 give footer totals of 5 and 14.5.
        /// </summary>
        private static void AddDictionaryTable(RenderTreeBuilder builder, int sequence, string nameTitle, string quantityTitle, string amountTitle,
            List<Dictionary<string, object>>? rows, Func<Dictionary<string, object>, object?> name, string amountKey, bool withQuantityTotal)
        {
            Func<IEnumerable<Dictionary<string, object>>, object?>? quantityTotal = null;
            if (withQuantityTotal)
            {
                quantityTotal = list => list.Sum(row => ObjectExtend.ToDecimal(row["quantity"]));
            }

            AddReportTable(builder, sequence, nameTitle, quantityTitle, amountTitle, rows,
                name,
                row => row["quantity"],
                row => row[amountKey],
                quantityTotal,
                list => list.Sum(row => ObjectExtend.ToDecimal(row[amountKey])));
        }

        /// <summary>
        /// Builds a three-column table with a 50/25/25 width split. Selectors pull the name,
        /// quantity and amount from each item, and the footer shows the totals computed over the
        /// whole sequence.
        /// </summary>
        private static void AddReportTable<T>(RenderTreeBuilder builder, int sequence, string nameTitle, string quantityTitle, string amountTitle,
            IEnumerable<T>? items, Func<T, object?> name, Func<T, object?> quantity, Func<T, object?> amount,
            Func<IEnumerable<T>, object?>? quantityTotal, Func<IEnumerable<T>, object?> amountTotal)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, ScopeId);
            builder.AddMarkupContent(2,
                $"<colgroup {ScopeId}><col style=\"width: 50%\" {ScopeId}><col style=\"width: 25%\" {ScopeId}><col style=\"width: 25%\" {ScopeId}></colgroup>");
            builder.AddMarkupContent(3,
                $"<thead {ScopeId}><tr {ScopeId}><th {ScopeId}>{nameTitle}</th><th {ScopeId}>{quantityTitle}</th><th {ScopeId}>{amountTitle}</th></tr></thead>");

            // An empty or null list gets a single "no data" row and no footer, so the total
            // delegates never run on it.
            if (items.IsNullOrEmpty())
            {
                builder.AddMarkupContent(4,
                    $"<tbody {ScopeId}><tr {ScopeId}><td colspan=\"3\" style=\"text-align: center;\" {ScopeId}>无数据</td></tr></tbody>");
            }
            else
            {
                builder.OpenElement(5, "tbody");
                builder.AddAttribute(6, ScopeId);
                // Every row shares sequence 7 inside the loop; the diff tells rows apart by
                // position, which is the normal Blazor pattern for loops.
                foreach (var item in items)
                {
                    builder.OpenElement(7, "tr");
                    builder.AddAttribute(8, ScopeId);
                    AddCell(builder, 9, name(item));
                    AddCell(builder, 10, quantity(item));
                    AddCell(builder, 11, amount(item));
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(12, "tfoot");
                builder.AddAttribute(13, ScopeId);
                builder.OpenElement(14, "tr");
                builder.AddAttribute(15, ScopeId);
                builder.AddMarkupContent(16, $"<td {ScopeId}>合计：</td>");
                // A null quantityTotal leaves this cell blank rather than showing zero.
                AddCell(builder, 17, quantityTotal?.Invoke(items));
                AddCell(builder, 18, amountTotal(items));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The region lets each cell use inner sequences 0 to 2 while the caller passes a distinct
        /// outer sequence per column.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, ScopeId);
            builder.AddContent(2, value);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
