/*
 * Renders a product stock summary report: a search form with text filters, a category tree, brand
 * and store selects and a nonzero-stock checkbox, above a table of stock rows, a totals footer and
 * a pager. On initialization it fills the brand, store and category options from the shared cache
 * and service, checks the cost-price permission, then runs the first query. The search button
 * resets to page one and the pager sets the chosen page. Both then call QueryProductStock, which
 * sets the loading flag, sends every filter field to the stock API, stores the page count, rows
 * and totals, then clears the flag and runs the "initTable" script. The isPriceAuth flag decides
 * whether the cost column appears in the header, in each row and in the footer.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// The markup is built by hand in BuildRenderTree rather than from a template, so every element
    /// carries the CssScope attribute explicitly.
    /// </summary>
    public class StockSummaryProduct : BaseComponent
    {
        #region 注入服务
        /// <summary>
        /// Supplies the root category nodes and the lazy child loading used by the category tree.
        /// </summary>
        [Inject]
        private BusinessDataService BusinessDataService { get; set; } = default!;



        #endregion
        #region 变量
        //搜索条件
        private string barCodeProduct = string.Empty;
        /// <summary>
        /// The filter strings are passed to the API as typed; the stock limits stay text and are
        /// not parsed or range-checked here.
        /// </summary>
        private string subNoProduct = string.Empty;
        private string productNameProduct = string.Empty;
        private string remProduct = string.Empty;
        private string minLimitProduct = string.Empty;
        private string maxLimitProduct = string.Empty;
        private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();
        /// <summary>
        /// Stays null until a category is picked; the query sends an empty key in that case.
        /// </summary>
        private TreeData categoryProduct = default!;
        private List<SelectedItem> productBrands = new List<SelectedItem>();
        private List<SelectedItem> stores = new List<SelectedItem>();
        private string brandProduct = string.Empty;
        /// <summary>
        /// Preset to the first loaded store on init, or null when the store list is empty.
        /// </summary>
        private string storeId = string.Empty;
        private int productPageCount = 0;
        /// <summary>
        /// One-based page number; it is sent to the API and used to number rows across pages.
        /// </summary>
        private int productPageIndex = 1;
        /// <summary>
        /// The same size is sent to the API and used in the row-number formula, so the two must
        /// stay in step.
        /// </summary>
        private int pageSize = 30;
        private List<object> listData = new List<object>();
        private bool isNonzeroProduct = false;
        private bool isPriceAuth = false;
        private bool isLoading = false;
        /// <summary>
        /// First element of the API's sum array; while it is null the footer shows 0 in each total
        /// column.
        /// </summary>
        private JToken? sumData;

        /// <summary>
        /// Added as a bare attribute to each rendered element so scoped CSS rules keyed on this
        /// attribute apply.
        /// </summary>
        private const string CssScope = "b-n8vlc6g2wl";

        #endregion
        #region 页面布局
        /// <summary>
        /// The sequence numbers are fixed literals, so conditional columns keep stable numbers for
        /// the renderer's diffing; a new element needs its own unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, CssScope);

            // 搜索区域
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "search-wrap m-form");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildSearchForm);
            builder.CloseComponent();
            builder.CloseElement();

            // 表格区域
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-table-wrapper");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-table-container");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-table-inner");
            builder.AddAttribute(18, CssScope);
            builder.OpenElement(19, "table");
            builder.AddAttribute(20, CssScope);

            builder.OpenElement(21, "thead");
            builder.AddAttribute(22, CssScope);
            builder.OpenElement(23, "tr");
            builder.AddAttribute(24, CssScope);
            AddHeader(builder, 25, "行号");
            AddHeader(builder, 26, "条码");
            AddHeader(builder, 27, "自编码");
            AddHeader(builder, 28, "商品");
            AddHeader(builder, 29, "规格");
            AddHeader(builder, 30, "单位");
            AddHeader(builder, 31, "库存数量");
            // The cost column is gated by the same flag in the header, the rows and the footer, so
            // the columns stay aligned.
            if (isPriceAuth)
            {
                AddHeader(builder, 32, "库存成本金额");
            }
            AddHeader(builder, 33, "售价金额");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "tbody");
            builder.AddAttribute(35, CssScope);
            // While loading, the body renders empty and the spinner below takes its place.
            if (!isLoading)
            {
                int rowNo = 1;
                if (!listData.IsNullOrEmpty())
                {
                    foreach (var item in listData)
                    {
                        // Each list item is treated as a JSON object and read by field name.
                        var row = item as JObject;
                        builder.OpenElement(36, "tr");
                        builder.AddAttribute(37, CssScope);
                        // Row numbers continue across pages: on page 3 with 30 per page, the first
                        // row shows (3-1)*30+1 = 61.
                        AddCell(builder, 38, (productPageIndex - 1) * pageSize + rowNo++);
                        AddCell(builder, 39, row["productNo"]);
                        AddCell(builder, 40, row["subNo"]);
                        AddCell(builder, 41, row["productName"]);
                        AddCell(builder, 42, row["specName"]);
                        AddCell(builder, 43, row["unitName"]);
                        AddCell(builder, 44, row["quantity"]);
                        if (isPriceAuth)
                        {
                            AddCell(builder, 45, row["costAmount"]);
                        }
                        AddCell(builder, 46, row["saleAmount"]);
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();

            builder.OpenElement(47, "tfoot");
            builder.AddAttribute(48, CssScope);
            builder.OpenElement(49, "tr");
            builder.AddAttribute(50, CssScope);
            // One label cell plus five empty cells cover the six columns from row number through
            // unit, so the totals land under quantity.
            builder.AddMarkupContent(51, $"<td {CssScope}>合计</td><td {CssScope}></td><td {CssScope}></td><td {CssScope}></td><td {CssScope}></td><td {CssScope}></td>");
            // Shows 0 before any result arrives; otherwise the total is rendered as a string.
            AddCell(builder, 52, sumData == null ? (object)0 : sumData["quantity"].ToStr());
            if (isPriceAuth)
            {
                AddCell(builder, 53, sumData == null ? (object)0 : sumData["costAmount"].ToStr());
            }
            AddCell(builder, 54, sumData == null ? (object)0 : sumData["saleAmount"].ToStr());
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The loader sits inside the table wrapper after the table, so it overlays the table
            // area while the query runs.
            if (isLoading)
            {
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "m-table-loader");
                builder.AddAttribute(57, CssScope);
                builder.OpenComponent<Spinner>(58);
                builder.CloseComponent();
                builder.AddMarkupContent(59, $"<span {CssScope}>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Pagination>(60);
            builder.AddAttribute(61, "PageCount", productPageCount);
            builder.AddAttribute(62, "PageIndex", productPageIndex);
            // A page click passes the chosen index to the handler, which re-queries with the
            // unchanged filters.
            builder.AddAttribute(63, "OnPageLinkClick", new Func<int, Task>(OnProductStockPageLinkClick));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 搜索条件
        /// </summary>
        private void BuildSearchForm(RenderTreeBuilder builder)
        {
            // Each input is wrapped in its own region, so the helper can reuse inner sequence
            // numbers 0 to 4 for every field.
            AddTextInput(builder, 0, "商品条码/规格码", barCodeProduct, v => barCodeProduct = v, () => barCodeProduct);
            AddTextInput(builder, 1, "自编码", subNoProduct, v => subNoProduct = v, () => subNoProduct);
            AddTextInput(builder, 2, "商品名称", productNameProduct, v => productNameProduct = v, () => productNameProduct);
            AddTextInput(builder, 3, "商品助记码", remProduct, v => remProduct = v, () => remProduct);
            AddTextInput(builder, 4, "库存区间下限", minLimitProduct, v => minLimitProduct = v, () => minLimitProduct);
            AddTextInput(builder, 5, "库存区间上限", maxLimitProduct, v => maxLimitProduct = v, () => maxLimitProduct);

            builder.OpenComponent<SelectTree<TreeData>>(6);
            builder.AddAttribute(7, "Items", productCategory);
            builder.AddAttribute(8, "PlaceHolder", "请选择分类");
            // Child categories are fetched on demand through the service when a node is expanded.
            builder.AddAttribute(9, "OnExpandNodeAsync", (Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>)BusinessDataService.OnCategoryExpandNodeAsync);
            builder.AddAttribute(10, "Value", categoryProduct);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, v => categoryProduct = v));
            builder.AddAttribute(12, "ValueExpression", (Expression<Func<TreeData>>)(() => categoryProduct));
            builder.CloseComponent();

            AddSelect(builder, 13, productBrands, brandProduct, v => brandProduct = v, () => brandProduct);
            AddSelect(builder, 14, stores, storeId, v => storeId = v, () => storeId);

            builder.OpenComponent<Row>(15);
            builder.AddAttribute(16, "ColSpan", (int?)2);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", "f-r-c-c");
                b.AddAttribute(2, CssScope);

                b.OpenComponent<Checkbox<bool>>(3);
                b.AddAttribute(4, "Class", "m-form-checkbox");
                b.AddAttribute(5, "DisplayText", "不包含负库存和零库存商品");
                b.AddAttribute(6, "ShowAfterLabel", true);
                b.AddAttribute(7, "Value", isNonzeroProduct);
                b.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => isNonzeroProduct = v));
                b.AddAttribute(9, "ValueExpression", (Expression<Func<bool>>)(() => isNonzeroProduct));
                b.CloseComponent();

                b.OpenComponent<Button>(10);
                b.AddAttribute(11, "style", "width: 6.25rem; margin-left: 0.625rem;");
                // The click always restarts from page one, because DoQueryProductStock resets the
                // page index before querying.
                b.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQueryProductStock));
                b.AddAttribute(13, "IsAsync", true);
                b.AddAttribute(14, "ChildContent", (RenderFragment)(c => c.AddMarkupContent(0, "搜索")));
                b.CloseComponent();

                b.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void AddTextInput(RenderTreeBuilder builder, int sequence, string placeHolder, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // The region gives this input a scope of its own, so the inner sequence numbers do not
            // clash with sibling inputs.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInput<string>>(0);
            builder.AddAttribute(1, "PlaceHolder", placeHolder);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddSelect(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem> items, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Select<string>>(0);
            builder.AddAttribute(1, "Items", items);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddHeader(RenderTreeBuilder builder, int sequence, string text)
        {
            // The header is emitted as one markup chunk that includes the scope attribute.
            builder.AddMarkupContent(sequence, $"<th {CssScope}>{text}</th>");
        }

        private static void AddCell(RenderTreeBuilder builder, int sequence, object? content)
        {
            // Each cell is wrapped in a region so several cells can share the inner numbers 0 to
            // 2.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, CssScope);
            builder.AddContent(2, content);
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion
        #region 查询方法
        /// <summary>
        /// 查询商品
        /// </summary>
        /// <returns></returns>
        private Task DoQueryProductStock()
        {
            // A new search must start from the first page, otherwise a stale page index could
            // point past the new result's page count.
            productPageIndex = 1;
            return QueryProductStock();
        }
        /// <summary>
        /// 商品列表 分页事件
        /// </summary>
        private async Task OnProductStockPageLinkClick(int pageIndex)
        {
            productPageIndex = pageIndex;
            await QueryProductStock();
        }
        /// <summary>
        /// 查询商品
        /// </summary>
        private Task QueryProductStock()
        {
            // The flag is set and a render is forced before the API call, so the spinner appears
            // while waiting.
            isLoading = true;
            StateHasChanged();
            // The first delegate does the work and the last one clears the loading state,
            // re-renders and initializes the table script.
            return Invoke(async () =>
            {
                // The checkbox is sent as 1 or 0, and a missing category is sent as an empty key.
                var data = await new StockApi().StockSummaryProduct<object>(remProduct, productNameProduct, categoryProduct?.Key ?? "",
                    brandProduct, barCodeProduct, subNoProduct, isNonzeroProduct ? 1 : 0, minLimitProduct, maxLimitProduct,
                productPageIndex, pageSize, storeId);
                productPageCount = data.pageCount;
                listData = data.ListData;
                // If sum is not a JSON array or is empty, sumData becomes null and the footer
                // falls back to 0.
                sumData = (data.sum as JArray)?.FirstOrDefault();
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                // The script runs after the re-render so it works on the freshly rendered rows.
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
        #endregion
        protected override async Task OnInitializedAsync()
        {
            // The cached brands are deep-cloned and then mapped to select items.
            productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t =>
            {
                return new SelectedItem
                {
                    Text = t.Name,
                    Value = t.Id
                };
            }).ToList();
            // The first entry is "全部品牌" with an empty value, which matches brandProduct's default,
            // so no brand filter applies at start.
            productBrands.Insert(0, new SelectedItem { Value = string.Empty, Text = "全部品牌" });

            var storeList = await BusinessDataCache.Cache.LoadAreaStoreList();
            // The store list gets no "all" entry; the first store is preselected instead.
            stores = storeList.Select(s => new SelectedItem { Text = s.Name, Value = s.Id }).ToList();
            storeId = stores.FirstOrDefault()?.Value;
            productCategory = BusinessDataService.BuilderCategoryNodes("");
            // Cost columns are shown only when this permission check on the worker passes;
            // otherwise isPriceAuth stays false.
            if (BusinessDataCache.Cache.WorkerPriceAuth("costprice", "select", "price")) {
                isPriceAuth = true;
            }
            // The first query runs only after the brands, stores, categories and permission are
            // set, so it uses those defaults.
            await DoQueryProductStock();
            await base.OnInitializedAsync();
        }
    }
}
