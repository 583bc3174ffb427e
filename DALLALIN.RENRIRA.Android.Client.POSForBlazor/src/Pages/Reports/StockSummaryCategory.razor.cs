/*
 * Renders a category stock report: a filter row (a category tree, a store, lower and upper stock
 * bounds, a checkbox flag), a paged table of category rows with a totals footer, and a pager.
 * Initialization loads the store list and the root category nodes, checks the cost-price
 * permission, then queries page 1. The search button and the pager both go through
 * QueryCategoryStock, which reads the current filter fields, calls StockApi, and replaces
 * listData, sumData and categoryPageCount before the table re-renders. isPriceAuth decides whether
 * the cost column appears in the header, the rows and the footer alike.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business.Apis;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    public class StockSummaryCategory : BaseComponent
    {
        /// <summary>
        /// Added to every element this component emits, and also written out literally inside the
        /// header, footer and loader markup strings, so changing it means editing those strings
        /// too.
        /// </summary>
        private const string ScopeAttribute = "b-depvro86rz";

        [Inject]
        private BusinessDataService BusinessDataService { get; set; }
        /// <summary>
        /// Tree nodes for the category picker; only the root level is built at start, and deeper
        /// levels come from the service's expand handler as nodes open.
        /// </summary>
        private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();
        /// <summary>
        /// Selected category node; while it is null the query sends an empty key.
        /// </summary>
        private TreeData categoryCategory;
        private List<SelectedItem> stores = new List<SelectedItem>();
        /// <summary>
        /// Store filter value, preset to the first store on init; stays null if the store list is
        /// empty.
        /// </summary>
        private string? storeCategory = null;
        /// <summary>
        /// Range bounds are kept as the raw input text and passed to the API unparsed; null until
        /// the field is edited.
        /// </summary>
        private string? minLimitCategory = null;
        private string? maxLimitCategory = null;
        /// <summary>
        /// Sent to the API as 1 when checked and 0 otherwise.
        /// </summary>
        private bool isNonzeroCategory = false;
        /// <summary>
        /// Page count reported by the last query, and the 1-based page shown; the index also
        /// offsets the row numbers.
        /// </summary>
        private int categoryPageCount = 1;
        private int categoryPageIndex = 1;
        /// <summary>
        /// Set once during init from the worker's cost-price permission.
        /// </summary>
        private bool isPriceAuth = false;
        private bool isLoading;
        /// <summary>
        /// Fixed rows per page, sent to the API and used for the row-number offset.
        /// </summary>
        private int pageSize = 30;
        private List<object> listData = new List<object>();
        /// <summary>
        /// First element of the API's sum array, or null, in which case the footer shows 0.
        /// </summary>
        private JToken sumData;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "search-wrap m-form");
            builder.AddAttribute(5, ScopeAttribute);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(search =>
            {
                search.OpenComponent<SelectTree<TreeData>>(9);
                search.AddAttribute(10, "Items", productCategory);
                search.AddAttribute(11, "PlaceHolder", "请选择分类");
                // Child nodes are fetched by the shared service when a node is expanded, not built
                // here.
                search.AddAttribute(12, "OnExpandNodeAsync", (Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>)BusinessDataService.OnCategoryExpandNodeAsync);
                search.AddAttribute(13, "Value", categoryCategory);
                search.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => categoryCategory = value));
                search.AddAttribute(15, "ValueExpression", (Expression<Func<TreeData>>)(() => categoryCategory));
                search.CloseComponent();

                search.OpenComponent<Select<string>>(16);
                search.AddAttribute(17, "Items", stores);
                search.AddAttribute(18, "Value", storeCategory);
                search.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => storeCategory = value));
                search.AddAttribute(20, "ValueExpression", (Expression<Func<string>>)(() => storeCategory));
                search.CloseComponent();

                search.OpenComponent<BootstrapInput<string>>(21);
                search.AddAttribute(22, "PlaceHolder", "库存区间下限");
                search.AddAttribute(23, "Value", minLimitCategory);
                search.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => minLimitCategory = value));
                search.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => minLimitCategory));
                search.CloseComponent();

                search.OpenComponent<BootstrapInput<string>>(26);
                search.AddAttribute(27, "PlaceHolder", "库存区间上限");
                search.AddAttribute(28, "Value", maxLimitCategory);
                search.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => maxLimitCategory = value));
                search.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => maxLimitCategory));
                search.CloseComponent();

                search.OpenComponent<Row>(31);
                search.AddAttribute(32, "ColSpan", (int?)2);
                search.AddAttribute(33, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenElement(34, "div");
                    actions.AddAttribute(35, "class", "f-r-c-c");
                    actions.AddAttribute(36, ScopeAttribute);

                    actions.OpenComponent<Checkbox<bool>>(37);
                    actions.AddAttribute(38, "Class", "m-form-checkbox");
                    actions.AddAttribute(39, "DisplayText", "不包含负库存和零库存商品");
                    actions.AddAttribute(40, "ShowAfterLabel", true);
                    actions.AddAttribute(41, "Value", isNonzeroCategory);
                    actions.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => isNonzeroCategory = value));
                    actions.AddAttribute(43, "ValueExpression", (Expression<Func<bool>>)(() => isNonzeroCategory));
                    actions.CloseComponent();

                    actions.OpenComponent<BootstrapBlazor.Components.Button>(44);
                    actions.AddAttribute(45, "style", "width: 6.25rem; margin-left: 0.625rem;");
                    // The search goes through DoQueryCategoryStock, so a new search always
                    // restarts at page 1.
                    actions.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQueryCategoryStock)));
                    actions.AddAttribute(47, "IsAsync", true);
                    actions.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(49, "搜索")));
                    actions.CloseComponent();

                    actions.CloseElement();
                }));
                search.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-table-wrapper");
            builder.AddAttribute(52, ScopeAttribute);
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-table-container");
            builder.AddAttribute(55, ScopeAttribute);
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "m-table-inner");
            builder.AddAttribute(58, ScopeAttribute);
            builder.OpenElement(59, "table");
            builder.AddAttribute(60, ScopeAttribute);

            builder.OpenElement(61, "thead");
            builder.AddAttribute(62, ScopeAttribute);
            builder.OpenElement(63, "tr");
            builder.AddAttribute(64, ScopeAttribute);
            builder.AddMarkupContent(65, "<th b-depvro86rz>行号</th><th b-depvro86rz>品类编码</th><th b-depvro86rz>品类名称</th><th b-depvro86rz>库存数量</th>");
            // The cost header is added under the same condition as the cost cells in the rows and
            // the footer, so the column counts stay aligned.
            if (isPriceAuth)
            {
                builder.AddMarkupContent(66, "<th b-depvro86rz>库存成本金额</th>");
            }
            builder.AddMarkupContent(67, "<th b-depvro86rz>售价金额</th>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(68, "tbody");
            builder.AddAttribute(69, ScopeAttribute);
            // The body is left empty while loading or when there is no data; the loader overlay
            // below covers the loading case.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                int rowNumber = 1;
                foreach (var item in listData)
                {
                    // Each item is read as a JObject by field name.
                    var row = item as JObject;
                    builder.OpenElement(70, "tr");
                    builder.AddAttribute(71, ScopeAttribute);
                    // Continuous numbering across pages: on page 3 with 30 rows per page, the
                    // first row shows (3-1)*30+1 = 61.
                    AddCell(builder, 72, (categoryPageIndex - 1) * pageSize + rowNumber++);
                    // Each AddCell call uses three sequence numbers, so the cell sequences step by
                    // 3.
                    AddCell(builder, 75, row["categoryCode"]);
                    AddCell(builder, 78, row["categoryName"]);
                    AddCell(builder, 81, row["quantity"]);
                    if (isPriceAuth)
                    {
                        AddCell(builder, 84, row["costAmount"]);
                    }
                    AddCell(builder, 87, row["saleAmount"]);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(90, "tfoot");
            builder.AddAttribute(91, ScopeAttribute);
            builder.OpenElement(92, "tr");
            builder.AddAttribute(93, ScopeAttribute);
            builder.AddMarkupContent(94, "<td b-depvro86rz>合计</td><td b-depvro86rz></td><td b-depvro86rz></td>");
            // Falls back to 0 when there is no sum row; otherwise shows the sum field as text.
            AddCell(builder, 95, sumData == null ? (object)0 : sumData["quantity"].ToStr());
            if (isPriceAuth)
            {
                AddCell(builder, 98, sumData == null ? (object)0 : sumData["costAmount"].ToStr());
            }
            AddCell(builder, 101, sumData == null ? (object)0 : sumData["saleAmount"].ToStr());
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The spinner overlay sits inside the table container and renders only while a query
            // is running.
            if (isLoading)
            {
                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "class", "m-table-loader");
                builder.AddAttribute(106, ScopeAttribute);
                builder.OpenComponent<Spinner>(107);
                builder.CloseComponent();
                builder.AddMarkupContent(108, "<span b-depvro86rz>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            // A page click calls OnCategoryStockPageLinkClick, which keeps the filters and only
            // changes the page.
            builder.OpenComponent<Pagination>(109);
            builder.AddAttribute(110, "PageCount", categoryPageCount);
            builder.AddAttribute(111, "PageIndex", categoryPageIndex);
            builder.AddAttribute(112, "OnPageLinkClick", new Func<int, Task>(OnCategoryStockPageLinkClick));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one scoped td using sequence, sequence+1 and sequence+2, which is why callers
        /// space their sequence numbers by 3.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object content)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, ScopeAttribute);
            builder.AddContent(sequence + 2, content);
            builder.CloseElement();
        }

        /// <summary>
        /// Resetting to page 1 first means changed filters are never applied to a page index from
        /// an earlier, larger result.
        /// </summary>
        private Task DoQueryCategoryStock()
        {
            categoryPageIndex = 1;
            return QueryCategoryStock();
        }
        /// <summary>
        /// Keeps the current filter values and only moves to the requested page.
        /// </summary>
        async Task OnCategoryStockPageLinkClick(int pageIndex)
        {
            categoryPageIndex = pageIndex;
            await QueryCategoryStock();
        }
        /// <summary>
        /// Shared query path for both the search button and the pager; it reads every filter field
        /// and the current page at call time.
        /// </summary>
        private Task QueryCategoryStock()
        {
            // Loading is set and a render is requested before the call, so the body clears and the
            // spinner shows while the request runs.
            isLoading = true;
            StateHasChanged();
            return Invoke(async () =>
            {
                // The first delegate given to the base Invoke does the request: a missing category
                // becomes an empty key and the checkbox becomes 1 or 0.
                var result = await new StockApi().StockSummaryCategory<object>(categoryCategory?.Key ?? "", isNonzeroCategory ? 1 : 0, minLimitCategory, maxLimitCategory,
                    categoryPageIndex, pageSize, storeCategory);
                // All three result fields are replaced together, so the rows, the totals and the
                // page count come from the same response.
                categoryPageCount = result.pageCount;
                listData = result.ListData;
                // The sum is read only when it is a JArray; a non-array or an empty array leaves
                // sumData null.
                sumData = (result.sum as JArray)?.FirstOrDefault();
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
        protected override async Task OnInitializedAsync()
        {
            // Stores come from the shared business cache and are mapped to Id/Name select items.
            var listStores = await BusinessDataCache.Cache.LoadAreaStoreList();
            stores = listStores.Select(s => new SelectedItem(s.Id, s.Name)).ToList();
            if (stores != null && stores.Count > 0)
            {
                // Preselects the first store, so the initial query already has a store value.
                storeCategory = stores.First().Value;
            }
            // Builds only the top-level category nodes (empty parent key).
            productCategory = BusinessDataService.BuilderCategoryNodes("");
            // Checked before the first query, so the first filled table already includes or omits
            // the cost column.
            if (BusinessDataCache.Cache.WorkerPriceAuth("costprice", "select", "price"))
            {
                isPriceAuth = true;
            }


            // Loads page 1 with the default filters before base initialization runs.
            await DoQueryCategoryStock();
            await base.OnInitializedAsync();
        }
    }
}
