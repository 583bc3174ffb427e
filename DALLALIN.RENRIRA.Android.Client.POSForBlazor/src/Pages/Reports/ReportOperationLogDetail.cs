/*
 * Renders a filterable, paged table of operation log detail rows. A date range, three drop-downs
 * (action, module and cashier) and a search button write fields that QueryData reads when it calls
 * ReportBusiness. The filter controls only set those fields, and nothing is fetched until
 * initialisation, the search button or a page link calls QueryData. QueryData sets isLoading and
 * re-renders first, so the spinner shows and the table body empties; it then stores the returned
 * rows and page count and re-renders again. The render tree is built by hand, and every element
 * carries the Scope attribute so that styles keyed to it match.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    public class ReportOperationLogDetail : BaseComponent
    {
        /// <summary>
        /// Added to every element as an attribute with no value. The markup strings below repeat
        /// the same text literally, so a change here must be made there too.
        /// </summary>
        const string Scope = "b-aiaot6arfa";

        /// <summary>
        /// Column headers in the order the row loop in BuildRenderTree emits its cells. Adding or
        /// moving a column means changing both, or the headers and values stop lining up.
        /// </summary>
        const string TableHead =
            "<thead b-aiaot6arfa><tr b-aiaot6arfa>" +
            "<th b-aiaot6arfa>行号</th>" +
            "<th b-aiaot6arfa>收银员工号</th>" +
            "<th b-aiaot6arfa>收银员姓名</th>" +
            "<th b-aiaot6arfa>授权人工号</th>" +
            "<th b-aiaot6arfa>操作功能</th>" +
            "<th b-aiaot6arfa>操作模块</th>" +
            "<th b-aiaot6arfa>操作时间</th>" +
            "<th b-aiaot6arfa>操作说明</th>" +
            "<th b-aiaot6arfa>单号</th>" +
            "<th b-aiaot6arfa>商品编</th>" +
            "<th b-aiaot6arfa>商品名称</th>" +
            "<th b-aiaot6arfa>规格</th>" +
            "<th b-aiaot6arfa>金额</th>" +
            "</tr></thead>";

        /// <summary>
        /// Query date range. It defaults to all of today and is overwritten by the two date
        /// pickers.
        /// </summary>
        DateTime beginTime;
        DateTime endTime;


        /// <summary>
        /// Drop-down options, built once in OnInitializedAsync. Each list starts with an entry
        /// whose Value is empty.
        /// </summary>
        IList<SelectedItem> allFuncs, allModules,allWorkers;
        /// <summary>
        /// Current drop-down selections. They are null until the user picks one and are passed
        /// unchanged into the query parameter.
        /// </summary>
        string action, worker, module;

        [Inject]
        BusinessDataService BusinessDataService { get; set; }
        /// <summary>
        /// Rows of the page currently shown, replaced wholesale by each query.
        /// </summary>
        List<ReportOperationLogSummaryDetail> listData;

        /// <summary>
        /// pageIndex is one-based and also drives the row numbers. pageSize is both the query page
        /// size and the divisor for pageCount.
        /// </summary>
        int pageCount, pageIndex, pageSize;
        bool isLoading;

        public ReportOperationLogDetail()
        {
            beginTime = DateTime.Now.Date;
            // Next midnight minus one second, i.e. 23:59:59 today, so the default range covers the
            // whole current day inclusively.
            endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            listData = new List<ReportOperationLogSummaryDetail>();
            pageCount = 1;
            pageIndex = 1;
            pageSize = 30;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, Scope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "search-wrap");
            builder.AddAttribute(5, Scope);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
            // The search bar spends sequence numbers 9 to 42, and each AddSelect call takes five
            // consecutive numbers.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<Row>(9);
                rowBuilder.AddAttribute(10, "ColSpan", (int?)2);
                rowBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(dateBuilder =>
                {
                    dateBuilder.OpenElement(12, "div");
                    dateBuilder.AddAttribute(13, "class", "f-r-c-c");
                    dateBuilder.AddAttribute(14, Scope);
                    dateBuilder.OpenComponent<DateTimePickerComp>(15);
                    dateBuilder.AddAttribute(16, "Value", beginTime);
                    // Only updates the field. The new date takes effect on the next search or page
                    // change.
                    dateBuilder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    dateBuilder.CloseComponent();
                    dateBuilder.AddMarkupContent(18, "<div style=\"margin: 0 0.625rem;\" b-aiaot6arfa>至</div>");
                    dateBuilder.OpenComponent<DateTimePickerComp>(19);
                    dateBuilder.AddAttribute(20, "Value", endTime);
                    dateBuilder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    dateBuilder.CloseComponent();
                    dateBuilder.CloseElement();
                }));
                rowBuilder.CloseComponent();

                // Each call uses sequence to sequence+4, so the starts 22, 27 and 32 must stay
                // five apart, and the button begins at 37.
                AddSelect(rowBuilder, 22, allFuncs, action, EventCallback.Factory.Create<string>(this, value => action = value), () => action);
                AddSelect(rowBuilder, 27, allModules, module, EventCallback.Factory.Create<string>(this, value => module = value), () => module);
                AddSelect(rowBuilder, 32, allWorkers, worker, EventCallback.Factory.Create<string>(this, value => worker = value), () => worker);

                rowBuilder.OpenComponent<Button>(37);
                rowBuilder.AddAttribute(38, "Color", Color.Primary);
                rowBuilder.AddAttribute(39, "IsAsync", true);
                // Searching always restarts at page 1 through DoQuery, because new filters can
                // change how many pages exist.
                rowBuilder.AddAttribute(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                rowBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(42, "搜索")));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-table-wrapper");
            builder.AddAttribute(45, Scope);
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "m-table-container");
            builder.AddAttribute(48, Scope);
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-table-inner");
            builder.AddAttribute(51, Scope);
            builder.OpenElement(52, "table");
            builder.AddAttribute(53, Scope);
            builder.AddMarkupContent(54, TableHead);
            builder.OpenElement(55, "tbody");
            builder.AddAttribute(56, Scope);
            // Rows are hidden while a query runs, so the table shows only headers until the new
            // page arrives.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                int rowNo = 1;
                foreach (var item in listData)
                {
                    builder.OpenElement(57, "tr");
                    builder.AddAttribute(58, Scope);
                    // Numbering continues across pages: on page 3 with pageSize 30 the first row
                    // is (3-1)*30+1 = 61. Each AddCell takes three sequence numbers, hence the
                    // steps of three, and every row reuses 57 to 97.
                    AddCell(builder, 59, (pageIndex - 1) * pageSize + rowNo++);
                    AddCell(builder, 62, item.workerNo);
                    AddCell(builder, 65, item.workerName);
                    AddCell(builder, 68, item.authNo);
                    AddCell(builder, 71, item.action);
                    AddCell(builder, 74, item.module);
                    AddCell(builder, 77, item.createDate);
                    AddCell(builder, 80, item.memo);
                    AddCell(builder, 83, item.tradeNo);
                    AddCell(builder, 86, item.productNo);
                    AddCell(builder, 89, item.productName);
                    AddCell(builder, 92, item.specName);
                    AddCell(builder, 95, item.amount);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The loader is placed inside the table wrapper, after the table, only while isLoading
            // is set.
            if (isLoading)
            {
                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "m-table-loader");
                builder.AddAttribute(100, Scope);
                builder.OpenComponent<Spinner>(101);
                builder.CloseComponent();
                builder.AddMarkupContent(102, "<span b-aiaot6arfa>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Pagination>(103);
            builder.AddAttribute(104, "PageCount", pageCount);
            builder.AddAttribute(105, "PageIndex", pageIndex);
            // A clicked page link calls QueryData with that page number and keeps the current
            // filter fields.
            builder.AddAttribute(106, "OnPageLinkClick", new Func<int, Task>(QueryData));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders a string Select bound through Value, ValueChanged and ValueExpression, using
        /// sequence numbers sequence to sequence+4.
        /// </summary>
        static void AddSelect(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem> items, string value,
            EventCallback<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<Select<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Items", items);
            builder.AddAttribute(sequence + 2, "Value", value);
            builder.AddAttribute(sequence + 3, "ValueChanged", valueChanged);
            builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one scoped table cell for any value, using sequence to sequence+2. AddContent
        /// renders the value as text.
        /// </summary>
        static void AddCell(RenderTreeBuilder builder, int sequence, object value)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, Scope);
            builder.AddContent(sequence + 2, value);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Action options are the LogAction enum names, used as both the text and the value.
            allFuncs = Enum.GetNames(typeof(LogAction)).Select(t => new SelectedItem() { Text = t.ToStr(), Value = t.ToStr() }).ToList(); ;
            allFuncs.Insert(0, new SelectedItem() { Text = "全部操作功能", Value = "" });

            // Module options are the ModuleKeyCode names minus those removed below. Removing a
            // name that is absent leaves the list unchanged.
            var _modules = Enum.GetNames(typeof(ModuleKeyCode)).ToList();
            _modules.Remove(ModuleKeyCode.未知.ToString());
            _modules.Remove(ModuleKeyCode.开票.ToString());
            _modules.Remove(ModuleKeyCode.收银.ToString());
            _modules.Remove(ModuleKeyCode.盘点.ToString());
            _modules.Remove(ModuleKeyCode.挂单.ToString());
            _modules.Remove(ModuleKeyCode.转仓库 .ToString());
            _modules.Remove(ModuleKeyCode.转门店 .ToString());
            _modules.Remove(ModuleKeyCode.仓库收货.ToString());
            _modules.Remove(ModuleKeyCode.门店收货.ToString());
            _modules.Remove(ModuleKeyCode.采购入库.ToString());
            _modules.Remove(ModuleKeyCode.零售出库.ToString());
            _modules.Remove(ModuleKeyCode.零售退货.ToString());
            allModules = _modules.Select(t => new SelectedItem() { Text = t.ToStr(), Value = t.ToStr() }).ToList(); ;
            allModules.Insert(0, new SelectedItem() { Text = "全部操作模块", Value = "" });

                // Cashier options show the name and carry the number as the value. A null result
                // from the cache becomes an empty list so that the Insert below still works.
                allWorkers = BusinessDataCache.Cache.GetAllCashier()?.Select(t => new SelectedItem()
                {
                    Text = t.Name,
                    Value = t.No,
                }).ToList() ?? new List<SelectedItem>();
            allWorkers.Insert(0, new SelectedItem() { Text = "全部收银员", Value = "" });
            await base.OnInitializedAsync();
            // Runs the first query only after the options exist, so the page opens on page 1 of
            // today's logs with no filter selected.
            await DoQuery();

        }


        Task DoQuery()
        {
            // Shared entry point for the initial load and the search button. Both always start
            // from the first page.
            return QueryData(1);
        }

        Task QueryData(int page)
        {
            // Set before the request so that both the query and the row numbering use the
            // requested page.
            pageIndex = page;
            isLoading = true;
            // Re-renders now so the spinner appears and the old rows disappear before the awaited
            // call.
            StateHasChanged();

            // Passes the query to Invoke as the first delegate and, as the third, a delegate that
            // clears isLoading, re-renders and calls the page script initTable. The second
            // argument is null.
            return Invoke(async () =>
            {
                var (list, total ) = await  ReportBusiness.Instance.QueryReportOperationLogDetail(pageIndex, pageSize,
                    new ReportOperationLogSummaryParam() { action = action, begin = beginTime, end = endTime, module = module,  worker=worker });

                listData = list;
                // Decimal division, then rounding up: 61 rows at 30 per page gives 2.03, so 3
                // pages; 60 rows gives exactly 2; 0 rows gives 0.
                pageCount = (int)Math.Ceiling(total * 1M / pageSize);
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
