/*
 * Renders a stock summary report grouped by brand, with filters for brand, store, a stock quantity
 * range and a switch that leaves out zero and negative stock, above a paged table with a totals
 * footer. On initialization the component fills the brand and store dropdowns, checks whether the
 * worker may see cost prices, and runs the first query. Each query goes through QueryBrandStock,
 * which raises the loading flag, calls StockApi.StockSummaryBrand with the current filter fields
 * and page, and stores the page count, rows and totals that BuildRenderTree reads. A new search
 * resets to page one, while the pager keeps the chosen page. The optional cost column is driven by
 * one flag in the header, body and footer so all three stay aligned.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;


public class StockSummaryBrand : BaseComponent
{
    #region DI
    [Inject] BusinessDataService BusinessDataService { get; set; }
    #endregion

    //样式隔离标记
    private const string ScopeAttribute = "b-far09q2m7j";

    /// <summary>
    /// Options for the brand dropdown, with an empty-valued "all brands" entry at index 0 that is
    /// added in OnInitializedAsync.
    /// </summary>
    private List<SelectedItem> productBrands = new();
    /// <summary>
    /// Options for the store dropdown; the first entry is used as the default store.
    /// </summary>
    private List<SelectedItem> stores = new();
    /// <summary>
    /// Set once during initialization from the worker's cost price permission; when false the cost
    /// amount column is left out of the header, every row and the footer.
    /// </summary>
    private bool isPriceAuth = false;

    #region 查询条件
    //商品品牌
    private string brandBrand;

    //门店
    private string storeBrand;

    //库存区间下限
    private string minLimitBrand;

    //库存区间上限
    private string maxLimitBrand;

    /// <summary>
    /// 不包含负库存和零库存商品
    /// </summary>
    private bool isNonzeroBrand = false;
    #endregion

    #region 列表数据

    /// <summary>
    /// Total page count as returned by the last query and passed to the pager.
    /// </summary>
    private int brandPageCount = 1;
    /// <summary>
    /// One-based page sent to the API; also used to offset the row numbers in the table body.
    /// </summary>
    private int brandPageIndex = 1;
    private int pageSize = 30;
    /// <summary>
    /// Rows of the current page; each item is read as a JObject with brandName, quantity,
    /// costAmount and saleAmount keys.
    /// </summary>
    List<dynamic> listData = new();
    /// <summary>
    /// True while a query is in flight; it hides the table rows and shows the loading overlay.
    /// </summary>
    private bool isLoading = false;
    /// <summary>
    /// First element of the response's sum array; stays null when that array is missing or empty,
    /// and the footer then shows 0 in each total cell.
    /// </summary>
    private JToken? sumData = null;

    #endregion

    #region 页面布局
    /// <summary>
    /// Builds the markup by hand with fixed sequence numbers per source position, which Blazor's
    /// diffing relies on; the same numbers are reused on each pass of the row loop, so a new
    /// element needs its own number rather than a shifted range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-tabs-content");
        builder.AddAttribute(2, ScopeAttribute);

        //查询条件
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-wrap m-form");
        builder.AddAttribute(5, ScopeAttribute);
        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(searchBuilder =>
        {
            //品牌
            searchBuilder.OpenComponent<Select<string>>(9);
            searchBuilder.AddAttribute(10, "Items", (IEnumerable<SelectedItem>)productBrands);
            searchBuilder.AddAttribute(11, "Value", brandBrand);
            // Each filter uses two-way binding by hand: Value supplies the field, ValueChanged
            // writes it back, and ValueExpression names the field for validation. Changing a
            // filter does not query by itself; only the search button does.
            searchBuilder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => brandBrand = value)));
            searchBuilder.AddAttribute(13, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => brandBrand));
            searchBuilder.CloseComponent();
            searchBuilder.AddMarkupContent(14, "\r\n            ");

            //门店
            searchBuilder.OpenComponent<Select<string>>(15);
            searchBuilder.AddAttribute(16, "Items", (IEnumerable<SelectedItem>)stores);
            searchBuilder.AddAttribute(17, "Value", storeBrand);
            searchBuilder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => storeBrand = value)));
            searchBuilder.AddAttribute(19, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => storeBrand));
            searchBuilder.CloseComponent();
            searchBuilder.AddMarkupContent(20, "\r\n            ");

            //库存区间下限
            searchBuilder.OpenComponent<BootstrapInput<string>>(21);
            searchBuilder.AddAttribute(22, "PlaceHolder", "库存区间下限");
            // The range bounds are kept as raw strings and sent to the API unparsed, so empty or
            // non-numeric input reaches the server as typed.
            searchBuilder.AddAttribute(23, "Value", minLimitBrand);
            searchBuilder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => minLimitBrand = value)));
            searchBuilder.AddAttribute(25, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => minLimitBrand));
            searchBuilder.CloseComponent();
            searchBuilder.AddMarkupContent(26, "\r\n            ");

            //库存区间上限
            searchBuilder.OpenComponent<BootstrapInput<string>>(27);
            searchBuilder.AddAttribute(28, "PlaceHolder", "库存区间上限");
            searchBuilder.AddAttribute(29, "Value", maxLimitBrand);
            searchBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => maxLimitBrand = value)));
            searchBuilder.AddAttribute(31, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => maxLimitBrand));
            searchBuilder.CloseComponent();
            searchBuilder.AddMarkupContent(32, "\r\n            ");

            searchBuilder.OpenComponent<Row>(33);
            searchBuilder.AddAttribute(34, "ColSpan", (int?)2);
            searchBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenElement(36, "div");
                rowBuilder.AddAttribute(37, "class", "f-r-c-c");
                rowBuilder.AddAttribute(38, ScopeAttribute);

                //不包含负库存和零库存商品
                rowBuilder.OpenComponent<Checkbox<bool>>(39);
                rowBuilder.AddAttribute(40, "Class", "m-form-checkbox");
                rowBuilder.AddAttribute(41, "DisplayText", "不包含负库存和零库存商品");
                rowBuilder.AddAttribute(42, "ShowAfterLabel", true);
                rowBuilder.AddAttribute(43, "Value", isNonzeroBrand);
                rowBuilder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => isNonzeroBrand = value)));
                rowBuilder.AddAttribute(45, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => isNonzeroBrand));
                rowBuilder.CloseComponent();
                rowBuilder.AddMarkupContent(46, "\r\n                    ");

                //搜索
                rowBuilder.OpenComponent<Button>(47);
                rowBuilder.AddAttribute(48, "style", "width: 6.25rem; margin-left: 0.625rem;");
                // The search button goes through DoQueryBrandStock so that a new search always
                // restarts at page one.
                rowBuilder.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQueryBrandStock)));
                rowBuilder.AddAttribute(50, "IsAsync", true);
                rowBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(52, "搜索");
                }));
                rowBuilder.CloseComponent();

                rowBuilder.CloseElement();
            }));
            searchBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(53, "\r\n    ");

        //列表
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "m-table-wrapper");
        builder.AddAttribute(56, ScopeAttribute);
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "m-table-container");
        builder.AddAttribute(59, ScopeAttribute);
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "m-table-inner");
        builder.AddAttribute(62, ScopeAttribute);
        builder.OpenElement(63, "table");
        builder.AddAttribute(64, ScopeAttribute);

        //表头
        builder.OpenElement(65, "thead");
        builder.AddAttribute(66, ScopeAttribute);
        builder.OpenElement(67, "tr");
        builder.AddAttribute(68, ScopeAttribute);
        builder.AddMarkupContent(69, $"<th {ScopeAttribute}>\r\n                                行号\r\n                            </th>\r\n                            ");
        builder.AddMarkupContent(70, $"<th {ScopeAttribute}>\r\n                                品牌\r\n                            </th>\r\n                            ");
        builder.AddMarkupContent(71, $"<th {ScopeAttribute}>\r\n                                库存数量\r\n                            </th>");
        // This header cell must stay in step with the matching isPriceAuth checks in the body and
        // footer, or the columns shift out of line.
        if (isPriceAuth)
        {
            builder.AddMarkupContent(72, $"<th {ScopeAttribute}>\r\n                                    库存成本金额\r\n                                </th>");
        }
        builder.AddMarkupContent(73, $"<th {ScopeAttribute}>\r\n                                售价金额\r\n                            </th>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(74, "\r\n                    ");

        //表体
        builder.OpenElement(75, "tbody");
        builder.AddAttribute(76, ScopeAttribute);
        // Rows are drawn only when not loading and data exists; during a query the body is emptied
        // and the overlay below is shown instead.
        if (!isLoading && !listData.IsNullOrEmpty())
        {
            int rowNumber = 1;
            foreach (var item in listData)
            {
                JObject row = item as JObject;
                builder.OpenElement(77, "tr");
                builder.AddAttribute(78, ScopeAttribute);

                builder.OpenElement(79, "td");
                builder.AddAttribute(80, ScopeAttribute);
                // Row numbers continue across pages, for example page 3 with 30 rows per page
                // starts at (3 - 1) * 30 + 1 = 61.
                builder.AddContent(81, (brandPageIndex - 1) * pageSize + rowNumber++);
                builder.CloseElement();
                builder.AddMarkupContent(82, "\r\n                                        ");

                builder.OpenElement(83, "td");
                builder.AddAttribute(84, ScopeAttribute);
                builder.AddContent(85, (object)row["brandName"]);
                builder.CloseElement();
                builder.AddMarkupContent(86, "\r\n                                        ");

                builder.OpenElement(87, "td");
                builder.AddAttribute(88, ScopeAttribute);
                builder.AddContent(89, (object)row["quantity"]);
                builder.CloseElement();

                if (isPriceAuth)
                {
                    builder.OpenElement(90, "td");
                    builder.AddAttribute(91, ScopeAttribute);
                    builder.AddContent(92, (object)row["costAmount"]);
                    builder.CloseElement();
                }

                builder.OpenElement(93, "td");
                builder.AddAttribute(94, ScopeAttribute);
                builder.AddContent(95, (object)row["saleAmount"]);
                builder.CloseElement();

                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(96, "\r\n                    ");

        //合计
        builder.OpenElement(97, "tfoot");
        builder.AddAttribute(98, ScopeAttribute);
        builder.OpenElement(99, "tr");
        builder.AddAttribute(100, ScopeAttribute);
        // The first footer cell holds the totals label under the row-number column, and an empty
        // cell sits under the brand column so that the totals line up with quantity and the amount
        // columns.
        builder.AddMarkupContent(101, $"<td {ScopeAttribute}>\r\n                                合计\r\n                            </td>\r\n                            <td {ScopeAttribute}></td>\r\n                            ");

        builder.OpenElement(102, "td");
        builder.AddAttribute(103, ScopeAttribute);
        // Totals are converted to text with ToStr; before any data arrives the cell shows 0.
        builder.AddContent(104, sumData == null ? (object)0 : sumData["quantity"].ToStr());
        builder.CloseElement();

        if (isPriceAuth)
        {
            builder.OpenElement(105, "td");
            builder.AddAttribute(106, ScopeAttribute);
            builder.AddContent(107, sumData == null ? (object)0 : sumData["costAmount"].ToStr());
            builder.CloseElement();
        }

        builder.OpenElement(108, "td");
        builder.AddAttribute(109, ScopeAttribute);
        builder.AddContent(110, sumData == null ? (object)0 : sumData["saleAmount"].ToStr());
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        //加载中
        if (isLoading)
        {
            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "m-table-loader");
            builder.AddAttribute(113, ScopeAttribute);
            builder.OpenComponent<Spinner>(114);
            builder.CloseComponent();
            builder.AddMarkupContent(115, "\r\n                    ");
            builder.AddMarkupContent(116, $"<span {ScopeAttribute}>数据加载中...</span>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(117, "\r\n        ");

        //分页
        builder.OpenComponent<Pagination>(118);
        builder.AddAttribute(119, "PageCount", brandPageCount);
        builder.AddAttribute(120, "PageIndex", brandPageIndex);
        // The pager hands the clicked page to OnBrandStockPageLinkClick, which queries that page
        // without resetting the filters.
        builder.AddAttribute(121, "OnPageLinkClick", new Func<int, Task>(OnBrandStockPageLinkClick));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
    #endregion

    /// <summary>
    /// Loads the dropdown options first so the filters hold their defaults before the first query
    /// is sent with them.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        //下拉列表
        productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t => new SelectedItem()
        {
            Text = t.Name,
            Value = t.Id,
        }).ToList();
        // The empty Value stands for no brand filter.
        productBrands.Insert(0, new SelectedItem { Value = string.Empty, Text = "全部品牌" });

        var areaStoreList = await BusinessDataCache.Cache.LoadAreaStoreList();
        stores = areaStoreList.Select(s => new SelectedItem()
        {
            Text = s.Name,
            Value = s.Id,
        }).ToList();
        // Defaults to the first store from the area store list; if the list is empty storeBrand
        // stays null and the query is sent without a store.
        storeBrand = stores.FirstOrDefault()?.Value;

        // Grants the cost column only when the cache reports the costprice/select/price permission
        // for the worker.
        if (BusinessDataCache.Cache.WorkerPriceAuth("costprice", "select", "price"))
        {
            isPriceAuth = true;
        }

        // The first query runs before the base initialization, so the page opens with page one of
        // the default filters.
        await DoQueryBrandStock();

        await base.OnInitializedAsync();

    }

    #region 列表数据
    /// <summary>
    /// Entry point for a new search: resetting brandPageIndex to 1 keeps a search from landing on a
    /// page beyond the new result's page count.
    /// </summary>
    private Task DoQueryBrandStock()
    {
        brandPageIndex = 1;
        return QueryBrandStock();
    }
    /// <summary>
    /// Shared by new searches and page changes. It reads every filter field and brandPageIndex at
    /// call time, so those must be set before it is called.
    /// </summary>
    private Task QueryBrandStock()
    {
        isLoading = true;
        // Re-rendering here shows the loading overlay before the request is awaited.
        StateHasChanged();
        return Invoke(async () =>
        {
            var stockApi = new StockApi();
            var resultObj = await stockApi.StockSummaryBrand<dynamic>(
            brandId: brandBrand,   //品牌
            isNonzero: isNonzeroBrand ? 1 : 0,
            startInput: minLimitBrand,//库存区间下界
             endInput: maxLimitBrand, //库存区间上界
             pageNumber: brandPageIndex,
             pageSize: pageSize,
             storeId: storeBrand);
            // The response is dynamic, so these member names are matched at run time against what
            // StockApi returns.
            brandPageCount = resultObj.pageCount;
            listData = resultObj.ListData;
            sumData = (resultObj.sum as JArray)?.FirstOrDefault();

        }, catchFunc: null, finallyAction: async () =>
        {
            // Clearing the flag and re-rendering shows the new rows, or the old ones if the
            // request did not replace them, before the table script runs.
            isLoading = false;
            StateHasChanged();

            // initTable is called after the re-render so that the script sees the rows just drawn.
            await JSRuntime.InvokeVoidAsync("initTable");
        });
    }
    async Task OnBrandStockPageLinkClick(int pageIndex)
    {
        // Unlike DoQueryBrandStock, the chosen page is kept, so the current filters are queried at
        // that page.
        this.brandPageIndex = pageIndex;

        await this.QueryBrandStock();
    }
    #endregion
}
