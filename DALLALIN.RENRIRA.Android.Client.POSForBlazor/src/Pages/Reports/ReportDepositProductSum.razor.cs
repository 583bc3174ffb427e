/*
 * Renders a deposit product summary report page: a search bar, a table of results and a pager.
 * OnInitializedAsync fills the store, category and brand options from cached data and then runs
 * the first query. The search button and the pager both go through QueryData, which reads the
 * filter fields bound to the inputs. QueryData sets the page, shows a loading state, calls
 * DepositOrderApi.DepositProductSum, stores the rows and the page count, then clears the loading
 * state, re-renders and runs the JavaScript function initTable.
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
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

public class ReportDepositProductSum : BaseComponent
{
    /// <summary>
    /// Valueless attribute added to each element this component emits, including inside raw markup
    /// strings, so styles keyed to this marker match this page's elements.
    /// </summary>
    private const string CssScope = "b-qay7p35qcq";

    [Inject]
    private BusinessDataService BusinessDataService { get; set; } = default!;

    /// <summary>
    /// Midnight at the start of today, so the default range covers the whole current day.
    /// </summary>
    private DateTime beginTime = DateTime.Now.Date;

    /// <summary>
    /// The end of today: midnight tomorrow minus one second gives 23:59:59 of the current date.
    /// </summary>
    private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

    private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();

    List<SelectedItem> productBrands = new List<SelectedItem>();

    private TreeData? category;

    private List<SelectedItem>? stores;

    private string? storeId;

    private string? productName;

    private string? barCode;

    private string? subNo;

    private string? brandId;

    /// <summary>
    /// Holds only the current page of rows; each query replaces it with the response's ListData.
    /// </summary>
    private List<DepositProductInfo>? listData = new List<DepositProductInfo>();

    /// <summary>
    /// Starts at 1 so the pager has a page before the first response arrives; QueryData recomputes
    /// it from the total count.
    /// </summary>
    private int pageCount = 1;

    private int pageIndex = 1;

    /// <summary>
    /// Sent to the API as the page size and also used to compute page count and running row
    /// numbers.
    /// </summary>
    private int pageSize = 30;

    /// <summary>
    /// While true, the table body shows no rows and the spinner overlay is drawn instead.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// Builds the page by hand in three parts: search controls, table with loader and pager. Every
    /// value input writes straight back to a field through its ValueChanged callback, and these
    /// fields are what QueryData sends.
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
        // The outer row lays out four items per line.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(search =>
        {
            search.OpenComponent<Row>(9);
            // The date range takes two of the four slots, so the two pickers and the separator sit
            // side by side.
            search.AddAttribute(10, "ColSpan", (int?)2);
            search.AddAttribute(11, "ChildContent", (RenderFragment)(range =>
            {
                range.OpenElement(12, "div");
                range.AddAttribute(13, "class", "f-r-c-c");
                range.AddAttribute(14, CssScope);
                range.OpenComponent<DateTimePickerComp>(15);
                range.AddAttribute(16, "Value", beginTime);
                range.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { beginTime = value; }));
                range.CloseComponent();
                // Raw markup gets no attributes from AddAttribute, so the scope marker is written
                // into the string itself.
                range.AddMarkupContent(19, "<div style=\"margin: 0 0.625rem;\" " + CssScope + ">至</div>");
                range.OpenComponent<DateTimePickerComp>(20);
                range.AddAttribute(21, "Value", endTime);
                range.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { endTime = value; }));
                range.CloseComponent();
                range.CloseElement();
            }));
            search.CloseComponent();

            // Store choices come from OnInitializedAsync; the first entry, valued "0", is the
            // all-stores option.
            search.OpenComponent<Select<string>>(24);
            search.AddAttribute(25, "Items", (IEnumerable<SelectedItem>?)stores);
            search.AddAttribute(26, "Value", storeId);
            search.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { storeId = value; }));
            search.AddAttribute(28, "ValueExpression", (Expression<Func<string?>>)(() => storeId));
            search.CloseComponent();

            search.OpenComponent<SelectTree<TreeData>>(30);
            search.AddAttribute(31, "Items", productCategory);
            search.AddAttribute(32, "Value", category);
            search.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => { category = value; }));
            search.AddAttribute(34, "ValueExpression", (Expression<Func<TreeData?>>)(() => category));
            search.CloseComponent();

            search.OpenComponent<Select<string>>(36);
            search.AddAttribute(37, "Items", (IEnumerable<SelectedItem>)productBrands);
            search.AddAttribute(38, "Value", brandId);
            search.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { brandId = value; }));
            search.AddAttribute(40, "ValueExpression", (Expression<Func<string?>>)(() => brandId));
            search.CloseComponent();

            search.OpenComponent<BootstrapInput<string>>(42);
            search.AddAttribute(43, "PlaceHolder", "商品条码");
            search.AddAttribute(44, "Value", barCode);
            search.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { barCode = value; }));
            search.AddAttribute(46, "ValueExpression", (Expression<Func<string?>>)(() => barCode));
            search.CloseComponent();

            search.OpenComponent<BootstrapInput<string>>(48);
            search.AddAttribute(49, "PlaceHolder", "商品名称");
            search.AddAttribute(50, "Value", productName);
            search.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { productName = value; }));
            search.AddAttribute(52, "ValueExpression", (Expression<Func<string?>>)(() => productName));
            search.CloseComponent();

            search.OpenComponent<BootstrapInput<string>>(54);
            search.AddAttribute(55, "PlaceHolder", "商品自编码");
            search.AddAttribute(56, "Value", subNo);
            search.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { subNo = value; }));
            search.AddAttribute(58, "ValueExpression", (Expression<Func<string?>>)(() => subNo));
            search.CloseComponent();

            // A click runs DoQuery, which always restarts at page 1 with the current filters.
            search.OpenComponent<Button>(60);
            search.AddAttribute(61, "Color", Color.Primary);
            search.AddAttribute(62, "IsAsync", true);
            search.AddAttribute(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQuery)));
            search.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(65, "搜索")));
            search.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "m-table-wrapper");
        builder.AddAttribute(69, CssScope);
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "m-table-container");
        builder.AddAttribute(72, CssScope);
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "m-table-inner");
        builder.AddAttribute(75, CssScope);
        builder.OpenElement(76, "table");
        builder.AddAttribute(77, CssScope);
        // Column labels in the order AddCell writes each row's cells below.
        string[] headers = { "行号", "门店编号", "门店名称", "商品条码", "商品名称", "自编码", "规格", "寄存数量", "取货数量", "商品类别", "商品品牌" };
        // The header is one markup block, so each tag carries the scope marker in the text.
        builder.AddMarkupContent(78, "<thead " + CssScope + "><tr " + CssScope + ">"
            + string.Concat(headers.Select(h => "<th " + CssScope + ">" + h + "</th>"))
            + "</tr></thead>");
        builder.OpenElement(79, "tbody");
        builder.AddAttribute(80, CssScope);
        // Rows are drawn only when not loading and listData passes the IsNullOrEmpty check, so
        // stale rows vanish as soon as a new query starts.
        if (!isLoading && !listData.IsNullOrEmpty())
        {
            int rowNo = 1;
            foreach (DepositProductInfo item in listData!)
            {
                builder.OpenElement(81, "tr");
                builder.AddAttribute(82, CssScope);
                // Row numbers run across pages: on page 3 with pageSize 30 the first row shows (3
                // - 1) * 30 + 1 = 61.
                AddCell(builder, 83, (pageIndex - 1) * pageSize + rowNo++);
                // Each AddCell call uses three sequence numbers, so calls step by 4 and never
                // overlap.
                AddCell(builder, 87, item.StoreNo);
                AddCell(builder, 91, item.StoreName);
                AddCell(builder, 95, item.ProductNo);
                AddCell(builder, 99, item.ProductName);
                AddCell(builder, 103, item.SubNo);
                AddCell(builder, 107, item.SpecName);
                AddCell(builder, 111, item.DepositQuantity);
                AddCell(builder, 115, item.ReciveQuantity);
                AddCell(builder, 119, item.CategoryName);
                AddCell(builder, 123, item.BrandName);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // The loader sits inside the table wrapper, after the table, and starts at sequence 126,
        // past the last cell's range.
        if (isLoading)
        {
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "m-table-loader");
            builder.AddAttribute(128, CssScope);
            builder.OpenComponent<Spinner>(129);
            builder.CloseComponent();
            builder.AddMarkupContent(131, "<span " + CssScope + ">数据加载中...</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        // Clicking a page link calls QueryData with that page. The query uses whatever the filter
        // fields hold at that moment, even if they were changed without pressing search.
        builder.OpenComponent<Pagination>(133);
        builder.AddAttribute(134, "PageCount", pageCount);
        builder.AddAttribute(135, "PageIndex", pageIndex);
        builder.AddAttribute(136, "OnPageLinkClick", new Func<int, Task>(QueryData));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Emits one td with the scope marker and the content. The caller's sequence is used for the
    /// element and the next two numbers for the attribute and content, so callers must leave a gap
    /// of at least 3.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, object? content)
    {
        builder.OpenElement(sequence, "td");
        builder.AddAttribute(sequence + 1, CssScope);
        builder.AddContent(sequence + 2, content);
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        productCategory = BusinessDataService.BuilderCategoryNodes("");
        // Brand options get a leading entry with an empty Value as the all-brands choice.
        productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t => new SelectedItem { Text = t.Name, Value = t.Id }).ToList();
        productBrands.Insert(0, new SelectedItem() { Value = string.Empty, Text = "全部品牌" });
        // When StoreNo equals "0000", only the cached store whose Id matches StoreId is offered;
        // otherwise every cached store is listed.
        stores = (BusinessConsts.StoreNo == "0000" ? BusinessDataCache.Cache.Stores.FindAll(t => t.Id == BusinessConsts.StoreId) : BusinessDataCache.Cache.Stores).Select(t => new SelectedItem { Text = t.Name, Value = t.Id }).ToList();
        stores.Insert(0, new SelectedItem { Text = "全部门店", Value = "0" });
        await base.OnInitializedAsync();
        // Runs after the option lists are filled, so the first load uses the default date range
        // and empty filters.
        await DoQuery();
    }

    private Task DoQuery()
    {
        // New searches always go to page 1 so an old page index cannot point past the new results.
        return QueryData(1);
    }

    /// <summary>
    /// Shared by the search button and the pager. The page is stored before the call so the request
    /// and the row numbering both use it.
    /// </summary>
    private Task QueryData(int page)
    {
        pageIndex = page;
        isLoading = true;
        // Re-renders now so the spinner shows and old rows are hidden while the request is
        // pending.
        base.StateHasChanged();
        return base.Invoke(async delegate
        {
            // With no category chosen the Key falls back to an empty string. The begin time goes
            // out through ToDateString and the end time through ToDateTimeString.
            BasePagerResponseData<DepositProductInfo> response = await new DepositOrderApi().DepositProductSum(storeId, category?.Key ?? "", brandId, barCode, productName, subNo, beginTime.ToDateString(), endTime.ToDateTimeString(), pageIndex, pageSize);
            listData = response.ListData;
            // Rounds up so a partial last page counts: 61 rows at 30 per page gives ceil(2.033) =
            // 3 pages, and 0 rows gives 0.
            pageCount = (int)Math.Ceiling((decimal)response.totalCount * decimal.One / (decimal)pageSize);
        }, null, async delegate
        {
            // This delegate is the only place isLoading goes back to false, so the spinner stays
            // until it runs.
            isLoading = false;
            base.StateHasChanged();
            // Called after StateHasChanged so initTable runs against the table with the new rows.
            await base.JSRuntime.InvokeVoidAsync("initTable");
        });
    }
}
