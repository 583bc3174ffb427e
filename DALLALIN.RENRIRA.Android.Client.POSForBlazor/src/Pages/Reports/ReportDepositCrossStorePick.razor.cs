/*
 * A cross-store pickup report page, with its render tree built by hand instead of from markup.
 * OnInitializedAsync fills the two store drop-downs and runs the first query. The search button
 * goes through DoQuery to QueryData(1), and the pager calls QueryData with the page that was
 * clicked. The filter fields are bound two-way to the inputs and read only when a query starts.
 * QueryData shows the loader, fetches one page through Invoke, stores pageCount and listData, then
 * hides the loader, re-renders and calls the JS function initTable.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

[Route("/report-deposit-crosspick")]
public class ReportDepositCrossStorePick : BasePage
{
    /// <summary>
    /// Every element carries this attribute so the scoped CSS selectors match. The literal markup
    /// strings below repeat the same attribute name, so changing this value means changing those
    /// strings too.
    /// </summary>
    const string CssScope = "b-zvz48cjcq2";

    /// <summary>
    /// The query date range, which the constructor sets to the whole of today.
    /// </summary>
    DateTime beginTime;
    DateTime endTime;

    [Inject] 
    private BusinessDataService BusinessDataService { get; set; }
    /// <summary>
    /// Options for the two store selects, built in OnInitializedAsync. Each list starts with an
    /// "all" entry whose value is "0".
    /// </summary>
    List<SelectedItem> depositStores;
    List<SelectedItem> takeStores;
    
    /// <summary>
    /// Filter values are written by the inputs' ValueChanged callbacks and copied into the request
    /// as they stand, null included, when a query runs.
    /// </summary>
    string depositStoreId;
    string takeStoreId;
    string mobile;
    string takeNo;

    /// <summary>
    /// pageIndex is 1-based and pageSize stays at 30. pageCount is recomputed from the total after
    /// each query.
    /// </summary>
    int pageCount;
    int pageIndex;
    int pageSize;
    /// <summary>
    /// While true, the table body renders no rows and the loader overlay is shown.
    /// </summary>
    bool isLoading;
    List<CrossPickList> listData;

    public ReportDepositCrossStorePick()
    {
        beginTime = DateTime.Now.Date;
        // Midnight plus one day minus one second gives 23:59:59 of today, the last second of the
        // day.
        endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        pageCount = 1;
        pageIndex = 1;
        pageSize = 30;
        listData = new List<CrossPickList>();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Layout>(0);
        // The header holds a back link to report-index with the page title.
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenComponent<GoBackNav>(2);
            header.AddAttribute(3, "Url", "report-index");
            header.AddAttribute(4, "Title", "跨店取货");
            header.CloseComponent();
        }));
        builder.AddAttribute(5, "Main", (RenderFragment)(main =>
        {
            main.OpenElement(6, "div");
            main.AddAttribute(7, "class", "main");
            main.AddAttribute(8, CssScope);
            // The search bar is rendered before the table, inside the same scoped main div.
            RenderSearch(main);
            RenderTable(main);
            main.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// 搜索条件区域
    /// </summary>
    void RenderSearch(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "search-wrap");
        builder.AddAttribute(12, CssScope);
        builder.OpenComponent<Row>(13);
        builder.AddAttribute(14, "ItemsPerRow", ItemsPerRow.Four);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<Row>(16);
            // The date pair spans two of the four column slots in the row.
            row.AddAttribute(17, "ColSpan", (int?)2);
            row.AddAttribute(18, "ChildContent", (RenderFragment)(dates =>
            {
                dates.OpenElement(19, "div");
                dates.AddAttribute(20, "class", "f-r-c-c");
                dates.AddAttribute(21, CssScope);
                dates.OpenComponent<DateTimePickerComp>(22);
                dates.AddAttribute(23, "Value", beginTime);
                // Picking a date only stores it. Nothing is queried until the search button is
                // pressed.
                dates.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => beginTime = value));
                dates.CloseComponent();
                dates.AddMarkupContent(25, "<div style=\"margin: 0 0.625rem;\" b-zvz48cjcq2>至</div>");
                dates.OpenComponent<DateTimePickerComp>(26);
                dates.AddAttribute(27, "Value", endTime);
                dates.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => endTime = value));
                dates.CloseComponent();
                dates.CloseElement();
            }));
            row.CloseComponent();

            row.OpenComponent<BootstrapInput<string>>(30);
            row.AddAttribute(31, "PlaceHolder", "取货单号");
            row.AddAttribute(32, "Value", takeNo);
            row.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => takeNo = value));
            // Supplies the field expression that Blazor input components expect next to Value and
            // ValueChanged.
            row.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => takeNo));
            row.CloseComponent();

            row.OpenComponent<BootstrapInput<string>>(35);
            row.AddAttribute(36, "PlaceHolder", "手机号");
            row.AddAttribute(37, "Value", mobile);
            row.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => mobile = value));
            row.AddAttribute(39, "ValueExpression", (Expression<Func<string>>)(() => mobile));
            row.CloseComponent();

            row.OpenComponent<Select<string>>(40);
            // The select is handed the list itself, so the leading "all" entry added in
            // OnInitializedAsync is its first option.
            row.AddAttribute(41, "Items", (IEnumerable<SelectedItem>)depositStores);
            row.AddAttribute(42, "Value", depositStoreId);
            row.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => depositStoreId = value));
            row.AddAttribute(44, "ValueExpression", (Expression<Func<string>>)(() => depositStoreId));
            row.CloseComponent();

            row.OpenComponent<Select<string>>(45);
            row.AddAttribute(46, "Items", (IEnumerable<SelectedItem>)takeStores);
            row.AddAttribute(47, "Value", takeStoreId);
            row.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => takeStoreId = value));
            row.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => takeStoreId));
            row.CloseComponent();

            row.OpenComponent<Button>(50);
            row.AddAttribute(51, "Color", Color.Primary);
            row.AddAttribute(52, "IsAsync", true);
            // The click handler always goes through DoQuery, so a new search restarts at page 1.
            row.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQuery)));
            row.AddAttribute(54, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(55, "搜索")));
            row.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 数据表格区域
    /// </summary>
    void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "m-table-wrapper");
        builder.AddAttribute(62, CssScope);
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "m-table-container");
        builder.AddAttribute(65, CssScope);
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "m-table-inner");
        builder.AddAttribute(68, CssScope);
        builder.OpenElement(69, "table");
        builder.AddAttribute(70, CssScope);
        // The header is static markup. Its column order must match the order of the AddCell calls
        // below.
        builder.AddMarkupContent(71,
            "<thead b-zvz48cjcq2><tr b-zvz48cjcq2>" +
            "<th b-zvz48cjcq2>行号</th>" +
            "<th b-zvz48cjcq2>寄存门店</th>" +
            "<th b-zvz48cjcq2>取货门店</th>" +
            "<th b-zvz48cjcq2>寄存单号</th>" +
            "<th b-zvz48cjcq2>取货单号</th>" +
            "<th b-zvz48cjcq2>取货时间</th>" +
            "<th b-zvz48cjcq2>顾客</th>" +
            "<th b-zvz48cjcq2>手机号</th>" +
            "<th b-zvz48cjcq2>商品条码</th>" +
            "<th b-zvz48cjcq2>商品名称</th>" +
            "<th b-zvz48cjcq2>单位</th>" +
            "<th b-zvz48cjcq2>取货数量</th>" +
            "</tr></thead>");
        builder.OpenElement(72, "tbody");
        builder.AddAttribute(73, CssScope);
        // Rows render only when no load is running and there is data, so an empty result leaves
        // the tbody empty.
        if (!isLoading && !listData.IsNullOrEmpty())
        {
            int rowNo = 1;
            foreach (var item in listData)
            {
                builder.OpenElement(74, "tr");
                builder.AddAttribute(75, CssScope);
                // Row numbers continue across pages. On page 3 with 30 rows per page, the first
                // row shows (3 - 1) * 30 + 1 = 61. Each AddCell uses three sequence numbers, so
                // the sequences below step by 3.
                AddCell(builder, 76, (pageIndex - 1) * pageSize + rowNo++);
                AddCell(builder, 79, item.DStoreName);
                AddCell(builder, 82, item.StoreName);
                AddCell(builder, 85, item.DepositNo);
                AddCell(builder, 88, item.PickNo);
                AddCell(builder, 91, item.HappendTime);
                AddCell(builder, 94, item.MemberName);
                AddCell(builder, 97, item.Mobile);
                AddCell(builder, 100, item.ProductNo);
                AddCell(builder, 103, item.ProductName);
                AddCell(builder, 106, item.UnitName);
                AddCell(builder, 109, item.Quantity);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // The loader sits inside the table wrapper but outside the table, and is rendered only
        // during a load.
        if (isLoading)
        {
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "m-table-loader");
            builder.AddAttribute(117, CssScope);
            builder.OpenComponent<Spinner>(118);
            builder.CloseComponent();
            builder.AddMarkupContent(119, "<span b-zvz48cjcq2>数据加载中...</span>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenComponent<Pagination>(120);
        builder.AddAttribute(121, "PageCount", pageCount);
        builder.AddAttribute(122, "PageIndex", pageIndex);
        // A click on a page link reloads that page through QueryData with the clicked index.
        builder.AddAttribute(123, "OnPageLinkClick", new Func<int, Task>(QueryData));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence, sequence + 1 and sequence + 2 for the td, its scope attribute and its
    /// content, so callers must leave gaps of three.
    /// </summary>
    static void AddCell(RenderTreeBuilder builder, int sequence, object content)
    {
        builder.OpenElement(sequence, "td");
        builder.AddAttribute(sequence + 1, CssScope);
        builder.AddContent(sequence + 2, content);
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // When StoreNo equals "0000", the list holds only the cached store whose Id equals
        // StoreId. Otherwise it holds every cached store. Each store maps to Name as text and Id
        // as value.
        depositStores = (BusinessConsts.StoreNo == "0000" 
                            ? BusinessDataCache.Cache.Stores.FindAll(t => t.Id == BusinessConsts.StoreId)
                            : BusinessDataCache.Cache.Stores)
                        .Select(t => new SelectedItem { Text = t.Name, Value = t.Id }).ToList();

        // The take-store list gets its own copy of the items, so each list can receive its own
        // leading entry.
        takeStores = ObjectCopyUtil.DeepCloneByEmit(depositStores);
        // Value "0" marks the "all stores" choice, and it is sent to the API like any other store
        // id.
        depositStores.Insert(0, new SelectedItem { Text = "全部寄存门店", Value = "0" });
        takeStores.Insert(0, new SelectedItem { Text = "全部取货门店", Value = "0" });

        await base.OnInitializedAsync();
        // The first page is loaded as soon as the page initialises.
        await DoQuery();
    }

    /// <summary>
    /// 搜索按钮点击
    /// </summary>
    /// <returns></returns>
    Task DoQuery()
    {
        // Searching always restarts at page 1, whatever page is showing.
        return QueryData(1);
    }
    
    /// <summary>
    /// 查询数据
    /// </summary>
    Task QueryData(int page)
    {
        // The loading state and page index are set and rendered before the request, so the old
        // rows are hidden and the loader appears while the request is pending.
        isLoading = true;
        pageIndex = page;
        StateHasChanged();

        return Invoke(async () =>
        {
            var api = new DepositOrderApi();

            var reqData = new CrossPickParam
            {
                PageSize = pageSize,
                PageNumber = pageIndex,
                StartTime = beginTime.ToDateString(),
                EndTime = endTime.ToDateTimeString(),
                TradeNo = takeNo,
                DStoreId = depositStoreId,
                PStoreId = takeStoreId,
                Mobile = mobile
            };

            var pagerResp = await api.CrossPickRptQuery(reqData);
            // Multiplying by 1M forces decimal division so a partial page rounds up. For example,
            // totalCount 61 gives 61 / 30 = 2.03, which rounds up to 3 pages. A total of 0 gives 0
            // pages.
            pageCount = (int)Math.Ceiling(pagerResp.totalCount * 1M / pageSize);
            listData = pagerResp.ListData;
        },
        null,
        async () =>
        {
            // The loader is cleared and the rows re-rendered before initTable is called, so the
            // script runs against the updated table.
            isLoading = false;
            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        });
    }
}
