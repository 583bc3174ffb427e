/*
 * Shows a dialog where the user searches price-adjustment tickets by date range, audit state,
 * operator and ticket number, picks one ticket, and chooses which of its detail lines to bring in.
 * On confirm, the dialog closes with copies of the matching sellable products. The constructor
 * sets default filters and loads the sellable products into a dictionary keyed by SpecId.
 * OnInitializedAsync runs Query, which fetches up to 200 tickets and then passes the first one to
 * OnSelectRow. OnSelectRow loads that ticket's detail lines, keeps those whose SpecId is in the
 * dictionary, and preselects all of them. The checkbox handlers edit that selection by SpecId, and
 * OnImport turns it into cloned ProductExt objects handed to Close.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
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

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.PriceTicket
{
    /// <summary>
    /// The generic argument given to BaseDialog is the type passed to Close in OnImport, a list of
    /// ProductExt clones.
    /// </summary>
    public class PriceTicketImportAdjustPrice : BaseDialog<List<ProductExt>>
    {
        /// <summary>
        /// Added as a valueless attribute on every rendered element so the component's scoped CSS
        /// selectors match. The literal markup strings below repeat the same attribute inline and
        /// must change with it.
        /// </summary>
        private const string CssScope = "b-rq5n0i99eg";

        /// <summary>
        /// These filter fields are bound two-way to the search inputs but are read only inside
        /// Query, so editing them changes nothing until the query button is pressed.
        /// </summary>
        private DateTime beginTime;
        private DateTime endTime;
        private string auditStatus;
        private string man;
        private string sn;

        /// <summary>
        /// Detail lines of currentSelectedTicket, already filtered to products present in
        /// allProducts; they fill the left table.
        /// </summary>
        private List<AdjustPriceTicketDetailResponse> ticketItems;
        /// <summary>
        /// Lines chosen for import. OnSelectRow fills this with deep copies, so membership is
        /// always tested by SpecId rather than by reference.
        /// </summary>
        private List<AdjustPriceTicketDetailResponse> selectedTicketItems;
        /// <summary>
        /// Ticket list from the most recent Query; it fills the right table.
        /// </summary>
        private List<AdjustPriceTicketResponse> tickets;
        /// <summary>
        /// The ticket whose row is highlighted, matched against rows by Id; null when no ticket is
        /// loaded.
        /// </summary>
        private AdjustPriceTicketResponse currentSelectedTicket;

        /// <summary>
        /// Built once in the constructor. It filters detail lines and supplies the objects returned
        /// by OnImport.
        /// </summary>
        private Dictionary<string, ProductExt> allProducts;

        /// <summary>
        /// Hand-built render tree. Each sequence number must stay fixed for its call site so
        /// Blazor's diff can match frames, and every Open must be paired with the matching Close in
        /// order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-conetent");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "search-wrap");
            builder.AddAttribute(8, CssScope);
            builder.OpenComponent<Row>(9);
            builder.AddAttribute(10, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(searchRow =>
            {
                // A nested Row spanning two of the four columns holds the begin and end date
                // pickers.
                searchRow.OpenComponent<Row>(12);
                searchRow.AddAttribute(13, "ColSpan", (int?)2);
                searchRow.AddAttribute(14, "ChildContent", (RenderFragment)(dateRange =>
                {
                    dateRange.OpenElement(15, "div");
                    dateRange.AddAttribute(16, "class", "f-r-c-c");
                    dateRange.AddAttribute(17, CssScope);
                    dateRange.OpenComponent<DateTimePickerComp>(18);
                    dateRange.AddAttribute(19, "Value", beginTime);
                    // The callback only stores the picked value; no query is triggered.
                    dateRange.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { beginTime = value; }));
                    dateRange.CloseComponent();
                    dateRange.AddMarkupContent(22, "<div style=\"margin: 0 0.625rem;\" b-rq5n0i99eg>至</div>");
                    dateRange.OpenComponent<DateTimePickerComp>(23);
                    dateRange.AddAttribute(24, "Value", endTime);
                    dateRange.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { endTime = value; }));
                    dateRange.CloseComponent();
                    dateRange.CloseElement();
                }));
                searchRow.CloseComponent();

                searchRow.OpenComponent<Select<string>>(27);
                // The three texts are also the values, and Query maps them to the numeric audit
                // state it sends.
                searchRow.AddAttribute(28, "Items", new List<string> { "全部", "已审核", "未审核" }.Select(t => new SelectedItem { Text = t, Value = t }));
                searchRow.AddAttribute(29, "Value", auditStatus);
                searchRow.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { auditStatus = value; }));
                // The bound field expression is supplied together with Value and ValueChanged,
                // matching the component's two-way binding parameters.
                searchRow.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => auditStatus));
                searchRow.CloseComponent();

                searchRow.OpenComponent<BootstrapInput<string>>(33);
                searchRow.AddAttribute(34, "PlaceHolder", "操作员");
                searchRow.AddAttribute(35, "Value", man);
                searchRow.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { man = value; }));
                searchRow.AddAttribute(37, "ValueExpression", (Expression<Func<string>>)(() => man));
                searchRow.CloseComponent();

                searchRow.OpenComponent<BootstrapInput<string>>(39);
                searchRow.AddAttribute(40, "PlaceHolder", "单号");
                searchRow.AddAttribute(41, "Value", sn);
                searchRow.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { sn = value; }));
                searchRow.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => sn));
                searchRow.CloseComponent();

                searchRow.OpenComponent<Button>(45);
                // With IsAsync the button awaits Query, which itself shows a loading message
                // through InvokeInLoading.
                searchRow.AddAttribute(46, "IsAsync", true);
                searchRow.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Query)));
                searchRow.AddAttribute(48, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(49, "查询")));
                searchRow.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The left side lists detail lines with checkboxes and the import button; the right
            // side lists tickets.
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "main-container");
            builder.AddAttribute(53, CssScope);

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "main-left");
            builder.AddAttribute(56, CssScope);
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "m-fixed-header-table");
            builder.AddAttribute(59, CssScope);

            // Header and body are separate tables, giving a fixed header; the widths of the first,
            // third and fourth columns are repeated on the body cells and must stay in step.
            // initTable is called once after the first render.
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "m-table-head");
            builder.AddAttribute(62, CssScope);
            builder.OpenElement(63, "table");
            builder.AddAttribute(64, CssScope);
            builder.OpenElement(65, "thead");
            builder.AddAttribute(66, CssScope);
            builder.OpenElement(67, "tr");
            builder.AddAttribute(68, CssScope);
            builder.OpenElement(69, "th");
            builder.AddAttribute(70, "style", "width: 1.625rem");
            builder.AddAttribute(71, CssScope);
            builder.OpenComponent<Checkbox<bool>>(72);
            // Checked when the two counts are equal. With 3 detail lines and 3 selected, 3 == 3
            // shows checked; unticking one gives 2 != 3 and shows unchecked. With both lists
            // empty, 0 == 0 also shows checked.
            builder.AddAttribute(73, "Value", selectedTicketItems?.Count == ticketItems?.Count);
            builder.AddAttribute(74, "OnValueChanged", (Func<bool, Task>)(cv => SelectAll(cv)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(76, "<th b-rq5n0i99eg>品名</th>");
            builder.AddMarkupContent(77, "<th style=\"width: 5rem;\" b-rq5n0i99eg>条码</th>");
            builder.AddMarkupContent(78, "<th style=\"width: 5rem;\" b-rq5n0i99eg>规格</th>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "m-table-body");
            builder.AddAttribute(82, CssScope);
            builder.OpenElement(83, "table");
            builder.AddAttribute(84, CssScope);
            builder.OpenElement(85, "tbody");
            builder.AddAttribute(86, CssScope);
            // Virtualize is only rendered when there are detail lines, so an empty tbody is left
            // otherwise.
            if (!ticketItems.IsNullOrEmpty())
            {
                builder.OpenComponent<Virtualize<AdjustPriceTicketDetailResponse>>(87);
                // Virtualize renders only the rows in view, which keeps a 200-line list cheap to
                // draw.
                builder.AddAttribute(88, "Items", (ICollection<AdjustPriceTicketDetailResponse>)ticketItems);
                builder.AddAttribute(89, "ChildContent", (RenderFragment<AdjustPriceTicketDetailResponse>)(item => row =>
                {
                    row.OpenElement(90, "tr");
                    row.AddAttribute(91, CssScope);
                    // Keying by SpecId lets Blazor keep row identity when ticketItems is replaced
                    // by a new list.
                    row.SetKey(item.SpecId);
                    row.OpenElement(92, "td");
                    row.AddAttribute(93, "style", "width: 1.625rem");
                    row.AddAttribute(94, CssScope);
                    row.OpenComponent<Checkbox<bool>>(95);
                    // Compared by SpecId because selectedTicketItems may hold clones rather than
                    // the same objects as ticketItems.
                    row.AddAttribute(96, "Value", selectedTicketItems.Exists(t => t.SpecId == item.SpecId));
                    row.AddAttribute(97, "OnValueChanged", (Func<bool, Task>)(cv => OnItemsSelected(item, cv)));
                    row.CloseComponent();
                    row.CloseElement();
                    row.OpenElement(99, "td");
                    row.AddAttribute(100, CssScope);
                    row.AddContent(101, item.ProductName);
                    row.CloseElement();
                    row.OpenElement(103, "td");
                    row.AddAttribute(104, "style", "width: 5rem;");
                    row.AddAttribute(105, CssScope);
                    row.AddContent(106, item.ProductNo);
                    row.CloseElement();
                    row.OpenElement(108, "td");
                    row.AddAttribute(109, "style", "width: 5rem;");
                    row.AddAttribute(110, CssScope);
                    row.AddContent(111, item.SpecName);
                    row.CloseElement();
                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<Button>(113);
            builder.AddAttribute(114, "style", "width: 100%; margin-top: 1rem");
            // Disabled while nothing is selected; OnImport also checks this case and shows an
            // error.
            builder.AddAttribute(115, "IsDisabled", selectedTicketItems.IsNullOrEmpty());
            builder.AddAttribute(116, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnImport)));
            builder.AddAttribute(117, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(118, "确定引入")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "main-right");
            builder.AddAttribute(122, CssScope);
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "m-table-container");
            builder.AddAttribute(125, CssScope);
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "m-table-inner");
            builder.AddAttribute(128, CssScope);
            builder.OpenElement(129, "table");
            builder.AddAttribute(130, CssScope);
            // The six column percentages add up to 100: 21.7 + 20.9 + 7.8 + 20.9 + 7.8 + 20.9 =
            // 100.0.
            builder.AddMarkupContent(131,
                "<colgroup b-rq5n0i99eg>" +
                "<col style=\"width: 21.7%\" b-rq5n0i99eg>" +
                "<col style=\"width: 20.9%\" b-rq5n0i99eg>" +
                "<col style=\"width: 7.8%\" b-rq5n0i99eg>" +
                "<col style=\"width: 20.9% \" b-rq5n0i99eg>" +
                "<col style=\"width: 7.8%\" b-rq5n0i99eg>" +
                "<col style=\"width: 20.9%\" b-rq5n0i99eg>" +
                "</colgroup>");
            builder.AddMarkupContent(132,
                "<thead b-rq5n0i99eg><tr b-rq5n0i99eg>" +
                "<th b-rq5n0i99eg>单号</th>" +
                "<th b-rq5n0i99eg>生效时间</th>" +
                "<th b-rq5n0i99eg>制单人</th>" +
                "<th b-rq5n0i99eg>制单时间</th>" +
                "<th b-rq5n0i99eg>审核人</th>" +
                "<th b-rq5n0i99eg>审核日期</th>" +
                "</tr></thead>");
            builder.OpenElement(133, "tbody");
            builder.AddAttribute(134, CssScope);
            if (!tickets.IsNullOrEmpty())
            {
                builder.OpenComponent<Virtualize<AdjustPriceTicketResponse>>(135);
                builder.AddAttribute(136, "Items", (ICollection<AdjustPriceTicketResponse>)tickets);
                builder.AddAttribute(137, "ChildContent", (RenderFragment<AdjustPriceTicketResponse>)(item => row =>
                {
                    row.OpenElement(138, "tr");
                    // The highlight follows currentSelectedTicket by Id, so it stays correct after
                    // tickets is replaced.
                    row.AddAttribute(139, "class", currentSelectedTicket?.Id == item.Id ? "selected" : "");
                    // Clicking a ticket row reloads the left table with that ticket's lines
                    // through OnSelectRow.
                    row.AddAttribute<MouseEventArgs>(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(_ => OnSelectRow(item))));
                    row.AddAttribute(141, CssScope);
                    row.SetKey(item.Id);
                    row.OpenElement(142, "td");
                    row.AddAttribute(143, CssScope);
                    row.AddContent(144, item.Sn);
                    row.CloseElement();
                    row.OpenElement(146, "td");
                    row.AddAttribute(147, CssScope);
                    // Each date value is converted to a DateTime and then formatted with the
                    // project's date-time string extension.
                    row.AddContent(148, item.ValidDate.ToDateTime().ToDateTimeString());
                    row.CloseElement();
                    row.OpenElement(150, "td");
                    row.AddAttribute(151, CssScope);
                    row.AddContent(152, item.SetMan);
                    row.CloseElement();
                    row.OpenElement(154, "td");
                    row.AddAttribute(155, CssScope);
                    row.AddContent(156, item.SetDate.ToDateTime().ToDateTimeString());
                    row.CloseElement();
                    row.OpenElement(158, "td");
                    row.AddAttribute(159, CssScope);
                    row.AddContent(160, item.CheckUser);
                    row.CloseElement();
                    row.OpenElement(162, "td");
                    row.AddAttribute(163, CssScope);
                    row.AddContent(164, item.CheckDate.ToDateTime().ToDateTimeString());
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

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// initTable runs only after the first render, when the table elements already exist in the
        /// DOM.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Tickets and the first ticket's details are loaded before the dialog's base
            // initialization finishes.
            await Query();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Filter defaults cover the whole current day and only audited tickets; the product
        /// dictionary is loaded synchronously here.
        /// </summary>
        public PriceTicketImportAdjustPrice()
        {
            beginTime = DateTime.Now.Date;
            // At 14:30 on any day, beginTime is that day at 00:00:00 and endTime is the same day
            // at 23:59:59.
            endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            auditStatus = "已审核";


            ticketItems = new List<AdjustPriceTicketDetailResponse>();
            selectedTicketItems = new List<AdjustPriceTicketDetailResponse>();
            tickets = new List<AdjustPriceTicketResponse>();

            // ToDictionary throws if two sellable products share a SpecId.
            allProducts = ProductBusiness.Instance.GetPosCanSaleProduct().ToDictionary(k => k.SpecId, v => v);
        }

        /// <summary>
        /// Empties each collection and drops the reference to it, so nothing may render or handle
        /// events after this runs.
        /// </summary>
        public void Dispose()
        {
            allProducts.Clear();
            allProducts = null;
            ticketItems.Clear();
            ticketItems = null;
            selectedTicketItems.Clear();
            selectedTicketItems = null;
            tickets.Clear();
            tickets = null;
        }

        /// <summary>
        /// Every search goes through here. It replaces the ticket list and clears all detail and
        /// selection state, then loads the first ticket's lines.
        /// </summary>
        private async Task Query()
        {
            await InvokeInLoading(async () =>
            {
                var result = await new AdjustPriceApi().TicketList(
                    sn,
                    man,
                    auditStatus == "已审核" ? 1 :
                    auditStatus == "未审核" ? 0 :
                    -1,
                    pageNumber: 1,
                    pageSize:200,
                    startTime: beginTime.ToDateString(),
                    endTime: endTime.ToDateTimeString());

                // Cleared before tickets is replaced, so lines from the previous ticket never
                // remain beside a new list.
                ticketItems = new List<AdjustPriceTicketDetailResponse>();
                selectedTicketItems = new List<AdjustPriceTicketDetailResponse>();
                currentSelectedTicket = null;

                tickets = result.ListData;
            }, loadingMsg: "正在查询中，请稍候...");

            // Runs after the loading wrapper has finished. With an empty result, FirstOrDefault
            // gives null, and OnSelectRow only clears the highlight; the detail table stays empty
            // from the reset above.
            await OnSelectRow(tickets.FirstOrDefault());
        }

        /// <summary>
        /// Selecting adds the same objects held in ticketItems, not copies; deselecting empties the
        /// selection. StateHasChanged redraws the header and row checkboxes.
        /// </summary>
        private Task SelectAll(bool selected)
        {
            if (selected)
            {
                selectedTicketItems.Clear();
                foreach (AdjustPriceTicketDetailResponse item in ticketItems)
                {
                    selectedTicketItems.Add(item);
                }
            }
            else
            {
                selectedTicketItems.Clear();
            }

            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The highlight is set before the null check, so a null ticket also clears it.
        /// </summary>
        private async Task OnSelectRow(AdjustPriceTicketResponse ticket)
        {
            currentSelectedTicket = ticket;

            if (ticket == null)
                return;

            await InvokeInLoading(async () =>
            {
                // Only the first 200 detail lines of the ticket are requested.
                var result = await new AdjustPriceApi().TicketDetailList(ticket.Id, 1, 200);

                // Lines whose SpecId is not a sellable product are dropped. For example, 5
                // returned lines with 2 unknown SpecIds leave 3 rows.
                ticketItems = result.ListData.Where(t => allProducts.ContainsKey(t.SpecId)).ToList();

                // Every remaining line starts selected, stored as deep copies. This is why
                // selection is tested by SpecId throughout.
                selectedTicketItems = ObjectCopyUtil.DeepCloneByEmit(ticketItems);
            }, loadingMsg: "正在查询中，请稍候...");


        }

        /// <summary>
        /// Checking adds the line only if no entry with its SpecId exists, which keeps duplicates
        /// out. Unchecking removes every entry with that SpecId.
        /// </summary>
        private Task OnItemsSelected(AdjustPriceTicketDetailResponse item, bool state)
        {
            if (state)
            {
                if (!selectedTicketItems.Exists(t => t.SpecId == item.SpecId))
                {
                    selectedTicketItems.Add(item);
                }
            }
            else
            {
                selectedTicketItems.RemoveAll(t => t.SpecId == item.SpecId);
            }

            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns the selection into the dialog's result and closes the dialog.
        /// </summary>
        private async Task OnImport()
        {
            if (selectedTicketItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择引入商品");
                return;
            }

            // This local list holds products and hides the tickets field inside this method.
            var tickets = new List<ProductExt>();

            foreach (var item in selectedTicketItems)
            {
                // Skips any selected SpecId missing from allProducts, so the result can have fewer
                // entries than the selection.
                if (allProducts.ContainsKey(item.SpecId))
                {
                    // Each product is deep-cloned, so changes the caller makes to the returned
                    // objects do not reach the shared dictionary entries.
                    var product = ObjectCopyUtil.DeepCloneByEmit(allProducts[item.SpecId]);
                    tickets.Add(product);
                }
            }

            // Close passes the list back as the dialog result defined by BaseDialog's generic
            // argument.
            await Close(tickets);
        }
    }
}
