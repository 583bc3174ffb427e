/*
 * Renders a paged summary of operation logs: a search bar with a date range, an action filter, a
 * module filter and a cashier filter, then a table, a loading overlay and a pagination control.
 * OnInitializedAsync fills the three dropdown lists and then runs the first query. The search
 * button and the page links both end in QueryData, which fetches one page of rows plus a total
 * count from ReportBusiness. The filter fields are bound two-way to the inputs but are read only
 * when a query runs, so changing a filter does nothing until search or a page link is clicked.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    public class ReportOperationLogSummary : BaseComponent
    {
        /// <summary>
        /// Scoping attribute placed on every element so the component's scoped CSS selectors match;
        /// the same literal is also written inside the raw markup strings below, so both must
        /// change together.
        /// </summary>
        const string CssScope = "b-ze4unyv07o";

        [Inject] BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// The default range covers today, from midnight to 23:59:59, computed once when the
        /// component instance is created.
        /// </summary>
        DateTime beginTime = DateTime.Now.Date;
        DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        /// <summary>
        /// Dropdown option lists, null until OnInitializedAsync builds them; each gets a leading
        /// entry whose Value is an empty string and stands for "all".
        /// </summary>
        IList<SelectedItem> allFuncs;
        IList<SelectedItem> allModules;
        IList<SelectedItem> allWorkers;

        /// <summary>
        /// Current filter selections, holding the Value of the chosen option; they stay null until
        /// the user picks something and are sent as they are in the query parameter.
        /// </summary>
        string action;
        string worker;
        string module;

        List<ReportOperationLogSummaryData> listData = new List<ReportOperationLogSummaryData>();

        /// <summary>
        /// pageIndex is 1-based and feeds both the request and the row numbering; pageCount is
        /// recalculated from the total count after each query.
        /// </summary>
        int pageCount = 1;
        int pageIndex = 1;
        int pageSize = 30;
        /// <summary>
        /// While true, the table body renders no rows and the spinner overlay is shown instead.
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// Hand-written render tree; the sequence numbers are fixed per source position so the
        /// renderer can diff between renders, and they must not be renumbered per loop iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "search-wrap");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
            // Four items per row, with the date range taking two columns, so the three selects and
            // the button share the remaining space.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(searchRow =>
            {
                searchRow.OpenComponent<Row>(9);
                searchRow.AddAttribute(10, "ColSpan", (int?)2);
                searchRow.AddAttribute(11, "ChildContent", (RenderFragment)(dateRange =>
                {
                    dateRange.OpenElement(12, "div");
                    dateRange.AddAttribute(13, "class", "f-r-c-c");
                    dateRange.AddAttribute(14, CssScope);
                    dateRange.OpenComponent<DateTimePickerComp>(15);
                    dateRange.AddAttribute(16, "Value", beginTime);
                    // The picker callbacks only store the new value; no query is triggered until
                    // search is pressed.
                    dateRange.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    dateRange.CloseComponent();
                    dateRange.AddMarkupContent(18, "<div style=\"margin: 0 0.625rem;\" b-ze4unyv07o>至</div>");
                    dateRange.OpenComponent<DateTimePickerComp>(19);
                    dateRange.AddAttribute(20, "Value", endTime);
                    dateRange.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    dateRange.CloseComponent();
                    dateRange.CloseElement();
                }));
                searchRow.CloseComponent();

                searchRow.OpenComponent<Select<string>>(22);
                searchRow.AddAttribute(23, "Items", (IEnumerable<SelectedItem>)allFuncs);
                searchRow.AddAttribute(24, "Value", action);
                searchRow.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => action = value));
                // Supplies the field expression that the bound Select component expects alongside
                // Value and ValueChanged.
                searchRow.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => action));
                searchRow.CloseComponent();

                searchRow.OpenComponent<Select<string>>(27);
                searchRow.AddAttribute(28, "Items", (IEnumerable<SelectedItem>)allModules);
                searchRow.AddAttribute(29, "Value", module);
                searchRow.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => module = value));
                searchRow.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => module));
                searchRow.CloseComponent();

                searchRow.OpenComponent<Select<string>>(32);
                searchRow.AddAttribute(33, "Items", (IEnumerable<SelectedItem>)allWorkers);
                searchRow.AddAttribute(34, "Value", worker);
                searchRow.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => worker = value));
                searchRow.AddAttribute(36, "ValueExpression", (Expression<Func<string>>)(() => worker));
                searchRow.CloseComponent();

                searchRow.OpenComponent<Button>(37);
                searchRow.AddAttribute(38, "Color", Color.Primary);
                searchRow.AddAttribute(39, "IsAsync", true);
                // DoQuery always restarts at page 1, so a new search never keeps a page number
                // that the new filters might not reach.
                searchRow.AddAttribute(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                searchRow.AddAttribute(41, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(42, "搜索")));
                searchRow.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-table-wrapper");
            builder.AddAttribute(45, CssScope);
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "m-table-container");
            builder.AddAttribute(48, CssScope);
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-table-inner");
            builder.AddAttribute(51, CssScope);
            builder.OpenElement(52, "table");
            builder.AddAttribute(53, CssScope);
            builder.AddMarkupContent(54,
                "<thead b-ze4unyv07o><tr b-ze4unyv07o>" +
                "<th b-ze4unyv07o>行号</th>" +
                "<th b-ze4unyv07o>收银员工号</th>" +
                "<th b-ze4unyv07o>收银员姓名</th>" +
                "<th b-ze4unyv07o>授权人工号</th>" +
                "<th b-ze4unyv07o>操作功能</th>" +
                "<th b-ze4unyv07o>操作模块</th>" +
                "<th b-ze4unyv07o>操作次数</th>" +
                "<th b-ze4unyv07o>金额</th>" +
                "</tr></thead>");
            builder.OpenElement(55, "tbody");
            builder.AddAttribute(56, CssScope);
            // Rows are drawn only when no query is running and data exists; otherwise tbody stays
            // empty and only the header shows.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                int rowNo = 1;
                foreach (var item in listData)
                {
                    builder.OpenElement(57, "tr");
                    builder.AddAttribute(58, CssScope);

                    builder.OpenElement(59, "td");
                    builder.AddAttribute(60, CssScope);
                    // Row numbers run on across pages: on page 3 with pageSize 30 the first row
                    // shows (3-1)*30+1 = 61.
                    builder.AddContent(61, (pageIndex - 1) * pageSize + rowNo++);
                    builder.CloseElement();

                    builder.OpenElement(62, "td");
                    builder.AddAttribute(63, CssScope);
                    builder.AddContent(64, item.workerNo);
                    builder.CloseElement();

                    builder.OpenElement(65, "td");
                    builder.AddAttribute(66, CssScope);
                    builder.AddContent(67, item.workerName);
                    builder.CloseElement();

                    builder.OpenElement(68, "td");
                    builder.AddAttribute(69, CssScope);
                    builder.AddContent(70, item.authNo);
                    builder.CloseElement();

                    builder.OpenElement(71, "td");
                    builder.AddAttribute(72, CssScope);
                    builder.AddContent(73, item.action);
                    builder.CloseElement();

                    builder.OpenElement(74, "td");
                    builder.AddAttribute(75, CssScope);
                    builder.AddContent(76, item.module);
                    builder.CloseElement();

                    builder.OpenElement(77, "td");
                    builder.AddAttribute(78, CssScope);
                    builder.AddContent(79, item.times);
                    builder.CloseElement();

                    builder.OpenElement(80, "td");
                    builder.AddAttribute(81, CssScope);
                    builder.AddContent(82, item.amount);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The loader sits inside the table wrapper after the table, so it appears in the same
            // area as the rows it replaces.
            if (isLoading)
            {
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "m-table-loader");
                builder.AddAttribute(85, CssScope);
                builder.OpenComponent<Spinner>(86);
                builder.CloseComponent();
                builder.AddMarkupContent(87, "<span b-ze4unyv07o>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Pagination>(88);
            builder.AddAttribute(89, "PageCount", pageCount);
            builder.AddAttribute(90, "PageIndex", pageIndex);
            // A clicked page link passes its page number straight to QueryData, keeping the
            // current filters.
            builder.AddAttribute(91, "OnPageLinkClick", new Func<int, Task>(QueryData));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Action options come from the LogAction enum names, with the name used as both the
            // text and the value.
            allFuncs = Enum.GetNames(typeof(LogAction)).Select(t => new SelectedItem { Text = t.ToStr(), Value = t.ToStr() }).ToList();
            allFuncs.Insert(0, new SelectedItem { Text = "全部操作功能", Value = "" });

            // Module options come from the ModuleKeyCode names, minus the members removed below,
            // which are left out of the filter list.
            var allMods = Enum.GetNames(typeof(ModuleKeyCode)).ToList();
            allMods.Remove(ModuleKeyCode.Unknow.ToString());
            allMods.Remove(ModuleKeyCode.Login.ToString());
            allMods.Remove(ModuleKeyCode.Activite.ToString());
            allMods.Remove(ModuleKeyCode.Main.ToString());
            allMods.Remove(ModuleKeyCode.ShoppingList.ToString());
            allMods.Remove(ModuleKeyCode.Member.ToString());
            allMods.Remove(ModuleKeyCode.PointConvertCoupon.ToString());
            allMods.Remove(ModuleKeyCode.SelectPayMode.ToString());
            allMods.Remove(ModuleKeyCode.TradeDetail.ToString());
            allMods.Remove(ModuleKeyCode.WiaterFinish.ToString());
            allMods.Remove(ModuleKeyCode.PayQrCode.ToString());
            allMods.Remove(ModuleKeyCode.PayResult.ToString());

            allModules = allMods.Select(t => new SelectedItem { Text = t.ToStr(), Value = t.ToStr() }).ToList();
            allModules.Insert(0, new SelectedItem { Text = "全部操作模块", Value = "" });

            // If the cache returns null, the list ends up empty, so only the "all cashiers" entry
            // is offered.
            allWorkers = BusinessDataCache.Cache.GetAllCashier()?.Select(t => new SelectedItem { Text = t.Name, Value = t.No })?.ToList() ?? new List<SelectedItem>();
            allWorkers.Insert(0, new SelectedItem { Text = "全部收银员", Value = "" });

            await base.OnInitializedAsync();
            // The first query runs after the lists are built, using today's range, no selections
            // and page 1.
            await DoQuery();
        }

        private Task DoQuery()
        {
            return QueryData(1);
        }

        private Task QueryData(int page)
        {
            pageIndex = page;
            isLoading = true;
            // Re-rendering before the await lets the spinner appear while the request is in
            // flight.
            StateHasChanged();

            return Invoke(async () =>
            {
                // Passes the current page, page size and all filter fields; the result is this
                // page's rows plus the total match count.
                var (newValue, count) = await ReportBusiness.Instance.QueryReportOperationLogSummary(pageIndex, pageSize, new ReportOperationLogSummaryParam
                {
                    action = action,
                    begin = beginTime,
                    end = endTime,
                    module = module,
                    worker = worker
                });

                listData = newValue;
                // Dividing by 1M forces decimal division: for 61 matches, 61/30 = 2.03 rounds up
                // to 3 pages, whereas integer division would give 2. A count of 0 gives 0 pages.
                pageCount = (int)Math.Ceiling(count / 1M / pageSize);
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
