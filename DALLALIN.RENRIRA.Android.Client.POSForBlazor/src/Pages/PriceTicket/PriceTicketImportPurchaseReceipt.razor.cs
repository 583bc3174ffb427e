/*
 * Builds a Blazor dialog in which the user picks lines from a purchase receipt ticket, and returns
 * those lines as a list of ProductExt. On creation it caches the sellable products by SpecId, and
 * during initialization it runs a ticket query. The query fills the right-hand ticket list and
 * then loads the first ticket's lines. Selecting a ticket fetches its detail lines, drops any
 * whose SpecId is not in the cache and preselects the rest; checkboxes then add or remove lines by
 * SpecId. Import clones the cached product for each selected line, writes the quantity into Ext1
 * and closes the dialog with the list.
 */
using System.Linq;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.JSInterop;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.PriceTicket
{
    /// <summary>
    /// 采购收货单
    /// </summary>
    public class PriceTicketImportPurchaseReceipt: BaseDialog<List<ProductExt>>, IDisposable
    {
        /// <summary>
        /// 样式隔离作用域
        /// </summary>
        private const string CssScope = "b-gpzmagkz9d";

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime beginTime;

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime;


        /// <summary>
        /// 审核状态
        /// </summary>
        private string auditStatus;

        /// <summary>
        /// 操作员
        /// </summary>
        private string man;

        /// <summary>
        /// 单号 
        /// </summary>
        private string sn;

        /// <summary>
        /// 当前选中单据明细
        /// </summary>
        private List<PurchaseReceiptTicketDetailResponse> ticketItems;

        /// <summary>
        /// 选中的单据明细
        /// </summary>
        private List<PurchaseReceiptTicketDetailResponse> selectedTicketItems;

        /// <summary>
        /// 采购收货单列表
        /// </summary>
        private List<PurchaseReceiptTicketResponse> tickets;

        /// <summary>
        /// 当前选中单据
        /// </summary>
        private PurchaseReceiptTicketResponse currentSelectedTicket;

        /// <summary>
        /// 所有商品
        /// </summary>
        private Dictionary<string, ProductExt> allProducts;

        /// <summary>
        /// Sets up the default search and the product cache, so the first Query in
        /// OnInitializedAsync already has criteria and a filter to work with.
        /// </summary>
        public PriceTicketImportPurchaseReceipt()
        {

            // The default range covers today only: for a day D, beginTime is D 00:00:00.
            beginTime = DateTime.Now.Date;
            // Midnight of the next day minus one second gives D 23:59:59, the last second of
            // today.
            endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            // Matches one of the three Select items, so the audit dropdown starts on that option
            // and Query sends status 1.
            auditStatus = "已审核";
            // The lists start empty rather than null, so the header checkbox count comparison and
            // the IsNullOrEmpty checks work before any data arrives.
            ticketItems = new List<PurchaseReceiptTicketDetailResponse>();
            selectedTicketItems = new List<PurchaseReceiptTicketDetailResponse>();
            tickets = new List<PurchaseReceiptTicketResponse>();


            // Cache of sellable products keyed by SpecId. OnSelectRow uses it to filter detail
            // lines, and OnImport uses it as the source of products. ToDictionary throws if two
            // products share a SpecId, so each SpecId must be distinct.
            allProducts = ProductBusiness.Instance.GetPosCanSaleProduct().ToDictionary(k => k.SpecId, v => v);
        }

        /// <summary>
        /// Lays out the search bar above a container that holds the detail panel and the ticket
        /// panel. Each helper is wrapped in its own region, so it can number its frames from 0
        /// without clashing with the sequence numbers here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);

            builder.OpenRegion(6);
            BuildSearchBar(builder);
            builder.CloseRegion();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "main-container");
            builder.AddAttribute(9, CssScope);

            builder.OpenRegion(10);
            BuildDetailPanel(builder);
            builder.CloseRegion();

            builder.OpenRegion(11);
            BuildTicketPanel(builder);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        private void BuildSearchBar(RenderTreeBuilder builder)
        {
            // Every element gets the CssScope attribute so the component's scoped styles apply;
            // literal markup strings below must carry the same attribute text.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "search-wrap");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<Row>(3);
            // The row has four columns; the date range takes two of them through ColSpan 2, and
            // the other inputs take one each.
            builder.AddAttribute(4, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<Row>(6);
                row.AddAttribute(7, "ColSpan", (int?)2);
                row.AddAttribute(8, "ChildContent", (RenderFragment)(dateRange =>
                {
                    dateRange.OpenElement(9, "div");
                    dateRange.AddAttribute(10, "class", "f-r-c-c");
                    dateRange.AddAttribute(11, CssScope);
                    dateRange.OpenComponent<DateTimePickerComp>(12);
                    dateRange.AddAttribute(13, "Value", beginTime);
                    // The EventCallback stores the picked date in the field and re-renders this
                    // component; the new value only takes effect on the next Query.
                    dateRange.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    dateRange.CloseComponent();
                    dateRange.AddMarkupContent(15, "<div style=\"margin: 0 0.625rem;\" b-gpzmagkz9d>至</div>");
                    dateRange.OpenComponent<DateTimePickerComp>(16);
                    dateRange.AddAttribute(17, "Value", endTime);
                    dateRange.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    dateRange.CloseComponent();
                    dateRange.CloseElement();
                }));
                row.CloseComponent();

                row.OpenComponent<Select<string>>(19);
                // The option "全部" has no entry in Query's switch, so it falls through to status
                // -1.
                row.AddAttribute(20, "Items", new List<string> { "全部", "已审核", "未审核" }.Select(t => new SelectedItem { Text = t, Value = t }));
                row.AddAttribute(21, "Value", auditStatus);
                row.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => auditStatus = value));
                row.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => auditStatus));
                row.CloseComponent();

                row.OpenComponent<BootstrapInput<string>>(24);
                row.AddAttribute(25, "PlaceHolder", "操作员");
                row.AddAttribute(26, "Value", man);
                row.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => man = value));
                row.AddAttribute(28, "ValueExpression", (Expression<Func<string>>)(() => man));
                row.CloseComponent();

                row.OpenComponent<BootstrapInput<string>>(29);
                row.AddAttribute(30, "PlaceHolder", "单号");
                row.AddAttribute(31, "Value", sn);
                row.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => sn = value));
                row.AddAttribute(33, "ValueExpression", (Expression<Func<string>>)(() => sn));
                row.CloseComponent();

                row.OpenComponent<Button>(34);
                row.AddAttribute(35, "IsAsync", true);
                // Query runs as an EventCallback, so the dialog re-renders once the new tickets
                // and the first ticket's lines have loaded.
                row.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Query));
                row.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(38, "查询")));
                row.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 单据明细
        /// </summary>
        private void BuildDetailPanel(RenderTreeBuilder builder)
        {
            // Left panel: a fixed header table, a scrolling body table with one row per detail
            // line, and the import button below.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-left");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-fixed-header-table");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-table-head");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, CssScope);
            builder.OpenElement(11, "thead");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "tr");
            builder.AddAttribute(14, CssScope);
            builder.OpenElement(15, "th");
            builder.AddAttribute(16, "style", "width: 1.625rem");
            builder.AddAttribute(17, CssScope);
            builder.OpenComponent<Checkbox<bool>>(18);
            // The header box is checked when both lists have the same count. With no lines loaded,
            // 0 == 0, so it shows as checked.
            builder.AddAttribute(19, "Value", selectedTicketItems?.Count == ticketItems?.Count);
            // A plain Func is passed rather than an EventCallback, which is why SelectAll calls
            // StateHasChanged itself.
            builder.AddAttribute(20, "OnValueChanged", new Func<bool, Task>(cv => SelectAll(cv)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(21, "<th b-gpzmagkz9d>品名</th>"
                + "<th style=\"width: 5rem;\" b-gpzmagkz9d>条码</th>"
                + "<th style=\"width: 3.125rem;\" b-gpzmagkz9d>规格</th>"
                + "<th style=\"width: 3.125rem;\" b-gpzmagkz9d>数量</th>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-table-body");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "table");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "tbody");
            builder.AddAttribute(28, CssScope);
            // Virtualize is added only when there are lines, so an empty ticket renders an empty
            // tbody.
            if (!ticketItems.IsNullOrEmpty())
            {
                // Virtualize renders only the rows in view, which keeps long detail lists cheap to
                // draw.
                builder.OpenComponent<Virtualize<PurchaseReceiptTicketDetailResponse>>(29);
                builder.AddAttribute(30, "Items", ticketItems);
                builder.AddAttribute(31, "ChildContent", (RenderFragment<PurchaseReceiptTicketDetailResponse>)(item => row =>
                {
                    row.OpenElement(32, "tr");
                    row.AddAttribute(33, CssScope);
                    // Rows are keyed by SpecId. Blazor requires sibling keys to be distinct, so a
                    // ticket's lines are expected to have unique SpecIds.
                    row.SetKey(item.SpecId);
                    row.OpenElement(34, "td");
                    row.AddAttribute(35, "style", "width: 1.625rem");
                    row.AddAttribute(36, CssScope);
                    row.OpenComponent<Checkbox<bool>>(37);
                    // Selection is matched by SpecId rather than by reference, because OnSelectRow
                    // fills selectedTicketItems with deep clones that are never the same objects
                    // as the rows.
                    row.AddAttribute(38, "Value", selectedTicketItems.Exists(t => t.SpecId == item.SpecId));
                    // Toggling a box adds or removes that SpecId from the selection; see
                    // OnItemsSelected.
                    row.AddAttribute(39, "OnValueChanged", new Func<bool, Task>(cv => OnItemsSelected(item, cv)));
                    row.CloseComponent();
                    row.CloseElement();

                    row.OpenElement(40, "td");
                    row.AddAttribute(41, CssScope);
                    row.AddContent(42, item.ProductName);
                    row.CloseElement();

                    row.OpenElement(43, "td");
                    row.AddAttribute(44, "style", "width: 5rem;");
                    row.AddAttribute(45, CssScope);
                    row.AddContent(46, item.ProductNo);
                    row.CloseElement();

                    row.OpenElement(47, "td");
                    row.AddAttribute(48, "style", "width: 3.125rem;");
                    row.AddAttribute(49, CssScope);
                    row.AddContent(50, item.SpecName);
                    row.CloseElement();

                    row.OpenElement(51, "td");
                    row.AddAttribute(52, "style", "width: 3.125rem;");
                    row.AddAttribute(53, CssScope);
                    // Shows ReceiveQuantity; the value OnImport writes into Ext1 comes from Qty, a
                    // separate property.
                    row.AddContent(54, item.ReceiveQuantity);
                    row.CloseElement();
                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<Button>(55);
            builder.AddAttribute(56, "style", "width: 100%; margin-top: 1rem");
            // Disabled while nothing is selected; OnImport repeats the check and shows an error if
            // it is reached with an empty selection.
            builder.AddAttribute(57, "IsDisabled", selectedTicketItems.IsNullOrEmpty());
            builder.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnImport));
            builder.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(60, "确定引入")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 单据列表
        /// </summary>
        private void BuildTicketPanel(RenderTreeBuilder builder)
        {
            // Right panel: a read-only table of tickets in which a click selects a row and loads
            // its lines.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-right");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-table-container");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-table-inner");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, CssScope);
            // The six column widths add up to 100% (21.7 + 20.9 + 7.8 + 20.9 + 7.8 + 20.9).
            builder.AddMarkupContent(11, "<colgroup b-gpzmagkz9d>"
                + "<col style=\"width: 21.7%\" b-gpzmagkz9d>"
                + "<col style=\"width: 20.9%\" b-gpzmagkz9d>"
                + "<col style=\"width: 7.8%\" b-gpzmagkz9d>"
                + "<col style=\"width: 20.9% \" b-gpzmagkz9d>"
                + "<col style=\"width: 7.8%\" b-gpzmagkz9d>"
                + "<col style=\"width: 20.9%\" b-gpzmagkz9d></colgroup>");
            builder.AddMarkupContent(12, "<thead b-gpzmagkz9d><tr b-gpzmagkz9d>"
                + "<th b-gpzmagkz9d>单号</th>"
                + "<th b-gpzmagkz9d>生效时间</th>"
                + "<th b-gpzmagkz9d>制单人</th>"
                + "<th b-gpzmagkz9d>制单时间</th>"
                + "<th b-gpzmagkz9d>审核人</th>"
                + "<th b-gpzmagkz9d>审核日期</th></tr></thead>");
            builder.OpenElement(13, "tbody");
            builder.AddAttribute(14, CssScope);
            // With no tickets, only the header row is rendered.
            if (!tickets.IsNullOrEmpty())
            {
                builder.OpenComponent<Virtualize<PurchaseReceiptTicketResponse>>(15);
                builder.AddAttribute(16, "Items", tickets);
                builder.AddAttribute(17, "ChildContent", (RenderFragment<PurchaseReceiptTicketResponse>)(item => row =>
                {
                    row.OpenElement(18, "tr");
                    // Compares Ids, so the highlight survives a re-query as long as the same
                    // ticket stays selected. When currentSelectedTicket is null, no row is
                    // highlighted.
                    row.AddAttribute(19, "class", currentSelectedTicket?.Id == item.Id ? "selected" : "");
                    // Clicking a row runs OnSelectRow for that ticket, which replaces the detail
                    // lines and resets the selection to all of them.
                    row.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(_ => OnSelectRow(item))));
                    row.AddAttribute(21, CssScope);
                    // Keyed by ticket Id, so each ticket's row and click handler stay tied to that
                    // ticket when the list changes.
                    row.SetKey(item.Id);

                    row.OpenElement(22, "td");
                    row.AddAttribute(23, CssScope);
                    row.AddContent(24, item.Sn);
                    row.CloseElement();

                    row.OpenElement(25, "td");
                    row.AddAttribute(26, CssScope);
                    row.AddContent(27, item.ValidDate);
                    row.CloseElement();

                    row.OpenElement(28, "td");
                    row.AddAttribute(29, CssScope);
                    row.AddContent(30, item.SetMan);
                    row.CloseElement();

                    row.OpenElement(31, "td");
                    row.AddAttribute(32, CssScope);
                    row.AddContent(33, item.SetDate);
                    row.CloseElement();

                    row.OpenElement(34, "td");
                    row.AddAttribute(35, CssScope);
                    row.AddContent(36, item.CheckUser);
                    row.CloseElement();

                    row.OpenElement(37, "td");
                    row.AddAttribute(38, CssScope);
                    row.AddContent(39, item.CheckDate);
                    row.CloseElement();
                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The JavaScript function initTable is called only after the first render, because the
        /// table elements exist in the DOM only then.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        /// <summary>
        /// The query runs before base initialization, so the first render already has the default
        /// day's tickets and the first ticket's lines.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Query();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Empties and drops the collections, including the product cache. No render may run after
        /// this, since the render code reads these fields directly.
        /// </summary>
        public void Dispose()
        {
            allProducts.Clear();
            allProducts = default;

            ticketItems.Clear();
            ticketItems = default;

            selectedTicketItems.Clear();
            selectedTicketItems = default;

            tickets.Clear();
            tickets = default;
        }

        /// <summary>
        /// Fetches tickets for the current filters, then opens the first one. Example: with status
        /// "未审核", the switch sends 0, and page 1 with up to 200 tickets is requested for the chosen
        /// range.
        /// </summary>
        private async Task Query()
        {
            await InvokeInLoading(async () =>
            {
                PurchaseReceiptApi purchaseReceiptApi = new PurchaseReceiptApi();
                var request = await purchaseReceiptApi.TicketList(sn, man,
                    auditStatus switch
                    {
                        "已审核" => 1,
                        "未审核" => 0,
                        _ => -1
                    },
                    1, 200, beginTime.ToDateString(), endTime.ToDateTimeString());

                // The lines, the selection and the highlight are cleared before the new tickets
                // are assigned, so nothing from the previous ticket survives a new query.
                ticketItems = new List<PurchaseReceiptTicketDetailResponse>();
                selectedTicketItems = new List<PurchaseReceiptTicketDetailResponse>();
                currentSelectedTicket = default;

                // Only the first page is shown; tickets beyond the page size of 200 are not
                // loaded.
                tickets = request.ListData;
            }, loadingMsg: "正在查询中，请稍候...");

            // Runs after the loading wrapper has finished. If no tickets came back, FirstOrDefault
            // yields null, and OnSelectRow clears the highlight and returns without loading lines.
            await OnSelectRow(tickets.FirstOrDefault());
        }

        /// <summary>
        /// Selecting all replaces the selection with the shown lines themselves rather than clones;
        /// clearing empties it. Matching stays by SpecId, so either form works with the checkboxes
        /// and with OnImport.
        /// </summary>
        private Task SelectAll(bool selected)
        {
            if (selected)
            {
                selectedTicketItems!.Clear();
                foreach (var item in ticketItems!)
                {
                    selectedTicketItems.Add(item);
                }
            }
            else
            {
                selectedTicketItems!.Clear();
            }
            // Needed because the checkbox handler is a plain delegate, so this component is not
            // re-rendered on its own.
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 行选中事件
        /// </summary>
        private async Task OnSelectRow(PurchaseReceiptTicketResponse ticket)
        {
            // The field is set before the null check, so passing null also clears the row
            // highlight.
            currentSelectedTicket = ticket;
            if (ticket is null)
                return;

            await InvokeInLoading(async () =>
            {
                PurchaseReceiptApi purchaseReceiptApi = new PurchaseReceiptApi();
                // Requests the first page of up to 200 detail lines for the ticket.
                var request = await purchaseReceiptApi.TicketDetailList(ticket.Id, 1, 200);

                // Keeps only the lines whose SpecId is in the product cache. Example: 5 lines of
                // which 2 are not sellable leaves 3 rows, so every shown line can be imported.
                ticketItems = request.ListData.Where(t => allProducts.ContainsKey(t.SpecId)).ToList();
                // Every shown line starts selected. The selection holds deep clones, so later
                // edits to one list do not touch the other, and matching is by SpecId.
                selectedTicketItems = ticketItems.DeepCloneByEmit();
            }, loadingMsg: "正在查询中，请稍候...");
        }

        /// <summary>
        /// Checking a line adds it only if its SpecId is not already selected, so the selection
        /// never gains a duplicate from here. Unchecking removes every entry with that SpecId.
        /// </summary>
        private Task OnItemsSelected(PurchaseReceiptTicketDetailResponse item, bool state)
        {
            if (state)
            {
                if (!selectedTicketItems!.Exists(t => t.SpecId == item.SpecId))
                {
                    selectedTicketItems!.Add(item);
                }
            }
            else
            {
                selectedTicketItems!.RemoveAll(t => t.SpecId == item.SpecId);
            }
            StateHasChanged();
            return Task.CompletedTask;
        }

        private async Task OnImport()
        {
            // Guards the case where the selection is empty even though the button is disabled, and
            // reports it instead of closing with an empty list.
            if (selectedTicketItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择引入商品");
                return;
            }

            var products = new List<ProductExt>();
            foreach (var item in selectedTicketItems)
            {
                // Lines whose product is no longer in the cache are skipped, so the result can be
                // shorter than the selection.
                if (allProducts.ContainsKey(item.SpecId))
                {
                    // The cached product is cloned so that setting Ext1, or any later change by
                    // the caller, does not alter the shared cache.
                    var cloneProduct = allProducts[item.SpecId].DeepCloneByEmit();
                    // Ext1 carries the line quantity as text: Qty goes through ToInt, and the
                    // result goes through ToStr.
                    cloneProduct.Ext1 = item.Qty.ToInt().ToStr();
                    products.Add(cloneProduct);
                }
            }
            
            // Closes the dialog and hands the product list to the caller as the dialog result.
            await Close(products);
        }
    }
}
