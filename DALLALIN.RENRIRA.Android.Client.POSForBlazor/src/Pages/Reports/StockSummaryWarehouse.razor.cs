/*
 * Shows a per-warehouse stock report: a filter form, a results table with a totals footer, and
 * pagination. The filter inputs are bound to private fields. QueryWarehouseStock reads those
 * fields together with the current page index and page size, calls StockApi.StockSummaryWarehouse,
 * and stores the page count, the rows and the first totals entry back into fields that
 * BuildRenderTree draws on the next render. The search button and the pagination links both go
 * through QueryWarehouseStock; the search button resets the page to 1 first. OnInitializedAsync
 * fills the brand, store, warehouse and category choices from BusinessDataCache, presets the
 * store, checks the cost-price permission and then runs the first query, so the table is populated
 * on first display. isLoading is set around each query, which hides the rows and shows a loader
 * overlay until the results arrive.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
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
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// 仓库分布库存报表
    /// </summary>
    public partial class StockSummaryWarehouse : BaseComponent
    {
        /// <summary>
        /// 产品分类数据
        /// </summary>
        private List<TreeViewItem<TreeData>> productCategory = new();

        /// <summary>
        /// 品牌集合数据
        /// </summary>
        private List<SelectedItem> productBrands = new();

        /// <summary>
        /// 可用门店集合数据
        /// </summary>
        private List<SelectedItem> stores = new();

        /// <summary>
        /// 仓库集合数据
        /// </summary>
        private List<SelectedItem> warehouses = new();

        /// <summary>
        /// 商品条码
        /// </summary>
        private string? barCodeWarehouse;

        /// <summary>
        /// 商品自编码
        /// </summary>
        private string? subNoWarehouse;

        /// <summary>
        /// 商品名称
        /// </summary>
        private string? productNameWarehouse;

        /// <summary>
        /// 商品序列助记码
        /// </summary>
        private string? remWarehouse;

        /// <summary>
        /// 库存下限
        /// </summary>
        private string? minLimitWarehouse;

        /// <summary>
        /// 库存上限
        /// </summary>
        private string? maxLimitWarehouse;

        /// <summary>
        /// 商品分类 ID
        /// </summary>
        private TreeData? categoryWarehouse;

        /// <summary>
        /// 商品品牌 ID
        /// </summary>
        private string? brandWarehouse;

        /// <summary>
        /// 门店 ID
        /// </summary>
        private string? storeWarehouse;

        /// <summary>
        /// 仓库ID
        /// </summary>
        private string? warehouseId;

        /// <summary>
        /// 是否过滤库存为零库存数据
        /// </summary>
        private bool isNonzeroWarehouse = false;

        /// <summary>
        /// 是否允许查看成本价
        /// </summary>
        private bool isPriceAuth = false;

        /// <summary>
        /// 总页数
        /// </summary>
        private int warehousePageCount = 1;

        /// <summary>
        /// 当前页数
        /// </summary>
        private int warehousePageIndex = 1;

        /// <summary>
        /// 每页显示行数
        /// </summary>
        private int pageSize = 30;

        /// <summary>
        /// 查询数据合计值
        /// </summary>
        private JToken? sumData;

        /// <summary>
        /// 查询数据集
        /// </summary>
        private List<object> listData = new();

        /// <summary>
        /// 数据分类业务服务类对象
        /// </summary>
        [Inject]
        private BusinessDataService? BusinessDataService { get; set; }

        /// <summary>
        /// 界面加载中
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// 组装UI渲染树
        /// </summary>
        /// <param name="__builder"></param>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The outer div holds the search form first and then the table wrapper with
            // pagination. The first argument of each builder call is a sequence number used to
            // match frames between renders, so the numbers must stay fixed and unique within this
            // method when markup is edited.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "m-tabs-content");
            __builder.AddAttribute(2, "b-3t5evu1pqe");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "search-wrap m-form");
            __builder.AddAttribute(5, "b-3t5evu1pqe");
            __builder.OpenComponent<global::BootstrapBlazor.Components.Row>(6);
            // ItemsPerRow.Four lays the filter controls out four to a row; the nested Row with
            // ColSpan 2 near the end gives the checkbox and search button two cells.
            __builder.AddAttribute(7, "ItemsPerRow", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::BootstrapBlazor.Components.ItemsPerRow.Four));
            __builder.AddAttribute(8, "ChildContent", ((global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    // Each text input is two-way bound: Value shows the field, ValueChanged writes
                    // edits back into it and ValueExpression names it. Typing only updates the
                    // field; nothing is sent until the next QueryWarehouseStock call reads it.
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(9);
                    __builder2.AddAttribute(10, "PlaceHolder", "商品条码/规格码");
                    __builder2.AddAttribute(11, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(barCodeWarehouse));
                    __builder2.AddAttribute(12, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => barCodeWarehouse = __value, barCodeWarehouse))));
                    __builder2.AddAttribute(13, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => barCodeWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(14, "\r\n            ");
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(15);
                    __builder2.AddAttribute(16, "PlaceHolder", "自编码");
                    __builder2.AddAttribute(17, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(subNoWarehouse));
                    __builder2.AddAttribute(18, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => subNoWarehouse = __value, subNoWarehouse))));
                    __builder2.AddAttribute(19, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => subNoWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(20, "\r\n            ");
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(21);
                    __builder2.AddAttribute(22, "PlaceHolder", "商品名称");
                    __builder2.AddAttribute(23, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(productNameWarehouse));
                    __builder2.AddAttribute(24, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => productNameWarehouse = __value, productNameWarehouse))));
                    __builder2.AddAttribute(25, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => productNameWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(26, "\r\n            ");
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(27);
                    __builder2.AddAttribute(28, "PlaceHolder", "商品助记码");
                    __builder2.AddAttribute(29, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(remWarehouse));
                    __builder2.AddAttribute(30, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => remWarehouse = __value, remWarehouse))));
                    __builder2.AddAttribute(31, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => remWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(32, "\r\n            ");
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(33);
                    // The stock range bounds are kept as raw text and handed to the API exactly as
                    // typed. This component does not parse them or check that the lower bound is
                    // below the upper bound.
                    __builder2.AddAttribute(34, "PlaceHolder", "库存区间下限");
                    __builder2.AddAttribute(35, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(minLimitWarehouse));
                    __builder2.AddAttribute(36, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => minLimitWarehouse = __value, minLimitWarehouse))));
                    __builder2.AddAttribute(37, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => minLimitWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(38, "\r\n            ");
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(39);
                    __builder2.AddAttribute(40, "PlaceHolder", "库存区间上限");
                    __builder2.AddAttribute(41, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(maxLimitWarehouse));
                    __builder2.AddAttribute(42, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => maxLimitWarehouse = __value, maxLimitWarehouse))));
                    __builder2.AddAttribute(43, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => maxLimitWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(44, "\r\n            ");
                    // Category picker: Items holds the root nodes built in OnInitializedAsync, and
                    // child nodes are loaded when a node is expanded, through the static
                    // BusinessDataService.OnCategoryExpandNodeAsync. The Key of the selected
                    // TreeData becomes the category filter; with no selection an empty string is
                    // sent.
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.SelectTree<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.TreeData>>(45);
                    __builder2.AddAttribute(46, "Items", productCategory);
                    __builder2.AddAttribute(47, "PlaceHolder", "请选择分类");
                    __builder2.AddAttribute(48, "OnExpandNodeAsync", (global::System.Func<global::BootstrapBlazor.Components.TreeViewItem<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.TreeData>, global::System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::BootstrapBlazor.Components.TreeViewItem<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.TreeData>>>>)global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.BusinessDataService.OnCategoryExpandNodeAsync);
                    __builder2.AddAttribute(49, "Value", categoryWarehouse);
                    __builder2.AddAttribute(50, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.TreeData>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => categoryWarehouse = __value, categoryWarehouse)));
                    __builder2.AddAttribute(51, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.TreeData>>)(() => categoryWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(52, "\r\n            ");
                    // Brand choices come from productBrands, whose first entry has an empty Value,
                    // so choosing that entry sends an empty brand filter.
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.Select<string>>(53);
                    __builder2.AddAttribute(54, "Items", productBrands);
                    __builder2.AddAttribute(55, "Value", brandWarehouse);
                    __builder2.AddAttribute(56, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string?>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => brandWarehouse = __value, brandWarehouse)));
                    __builder2.AddAttribute(57, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => brandWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(58, "\r\n            ");
                    // Store choices have no "all" entry. storeWarehouse is preset to the first
                    // store in OnInitializedAsync, so the first query already filters by that
                    // store; it stays null only when the store list is empty.
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.Select<string>>(59);
                    __builder2.AddAttribute(60, "Items", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::BootstrapBlazor.Components.SelectedItem>>(stores));
                    __builder2.AddAttribute(61, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(storeWarehouse));
                    __builder2.AddAttribute(62, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => storeWarehouse = __value, storeWarehouse))));
                    __builder2.AddAttribute(63, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => storeWarehouse));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(64, "\r\n            ");
                    // Warehouse choices begin with an entry whose Value is empty, so choosing it
                    // sends an empty warehouse id to the query.
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.Select<string>>(65);
                    __builder2.AddAttribute(66, "Items", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::BootstrapBlazor.Components.SelectedItem>>(warehouses));
                    __builder2.AddAttribute(67, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(warehouseId));
                    __builder2.AddAttribute(68, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => warehouseId = __value, warehouseId))));
                    __builder2.AddAttribute(69, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string>>>(() => warehouseId));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(70, "\r\n            ");
                    __builder2.OpenComponent<global::BootstrapBlazor.Components.Row>(71);
                    __builder2.AddAttribute(72, "ColSpan", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(new int?(2)));
                    __builder2.AddAttribute(73, "ChildContent", ((global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenElement(74, "div");
                            __builder3.AddAttribute(75, "class", "f-r-c-c");
                            __builder3.AddAttribute(76, "b-3t5evu1pqe");
                            // The checkbox value is sent as the integer flag 1 when checked and 0
                            // when unchecked. The flag excludes products with zero or negative
                            // stock.
                            __builder3.OpenComponent<global::BootstrapBlazor.Components.Checkbox<bool>>(77);
                            __builder3.AddAttribute(78, "Class", "m-form-checkbox");
                            __builder3.AddAttribute(79, "DisplayText", "不包含负库存和零库存商品");
                            __builder3.AddAttribute(80, "ShowAfterLabel", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                            __builder3.AddAttribute(81, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(isNonzeroWarehouse));
                            __builder3.AddAttribute(82, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<bool>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => isNonzeroWarehouse = __value, isNonzeroWarehouse))));
                            __builder3.AddAttribute(83, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<bool>>>(() => isNonzeroWarehouse));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(84, "\r\n                    ");
                            // Clicking calls DoQueryWarehouseStock, which restarts at page 1 with
                            // the current filter fields. IsAsync makes the button await the
                            // returned task.
                            __builder3.OpenComponent<global::BootstrapBlazor.Components.Button>(85);
                            __builder3.AddAttribute(86, "style", "width: 6.25rem; margin-left: 0.625rem;");
                            __builder3.AddAttribute(87, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DoQueryWarehouseStock)));
                            __builder3.AddAttribute(88, "IsAsync", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                            __builder3.AddAttribute(89, "ChildContent", ((global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                                {
                                    __builder4.AddMarkupContent(90, "搜索");
                                }
                            )));
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                        }
                    )));
                    __builder2.CloseComponent();
                }
            )));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(91, "\r\n    ");
            __builder.OpenElement(92, "div");
            __builder.AddAttribute(93, "class", "m-table-wrapper");
            __builder.AddAttribute(94, "b-3t5evu1pqe");
            __builder.OpenElement(95, "div");
            __builder.AddAttribute(96, "class", "m-table-container");
            __builder.AddAttribute(97, "b-3t5evu1pqe");
            __builder.OpenElement(98, "div");
            __builder.AddAttribute(99, "class", "m-table-inner");
            __builder.AddAttribute(100, "b-3t5evu1pqe");
            __builder.OpenElement(101, "table");
            __builder.AddAttribute(102, "b-3t5evu1pqe");
            __builder.OpenElement(103, "thead");
            __builder.AddAttribute(104, "b-3t5evu1pqe");
            __builder.OpenElement(105, "tr");
            __builder.AddAttribute(106, "b-3t5evu1pqe");
            __builder.AddMarkupContent(107, "<th b-3t5evu1pqe>\r\n                                行号\r\n                            </th>\r\n                            ");
            __builder.AddMarkupContent(108, "<th b-3t5evu1pqe>\r\n                                条码\r\n                            </th>\r\n                            ");
            __builder.AddMarkupContent(109, "<th b-3t5evu1pqe>\r\n                                自编码\r\n                            </th>\r\n                            ");
            __builder.AddMarkupContent(110, "<th b-3t5evu1pqe>\r\n                                商品\r\n                            </th>\r\n                            ");
            __builder.AddMarkupContent(111, "<th b-3t5evu1pqe>\r\n                                规格\r\n                            </th>\r\n                            ");
            __builder.AddMarkupContent(112, "<th b-3t5evu1pqe>\r\n                                单位\r\n                            </th>\r\n                            ");
            __builder.AddMarkupContent(113, "<th b-3t5evu1pqe>\r\n                                库存数量\r\n                            </th>");
            // The cost-amount header is emitted only when isPriceAuth is true. The same condition
            // guards the body cell and the footer cell, so the three must change together or the
            // columns will no longer line up.
            if (isPriceAuth)
            {
                __builder.AddMarkupContent(114, "<th b-3t5evu1pqe>\r\n                                    库存成本金额\r\n                                </th>");
            }
            __builder.AddMarkupContent(115, "<th b-3t5evu1pqe>\r\n                                售价金额\r\n                            </th>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(116, "\r\n                    ");
            __builder.OpenElement(117, "tbody");
            __builder.AddAttribute(118, "b-3t5evu1pqe");
            // Rows are drawn only when no query is running and listData has items. During a query
            // the previous rows disappear and the loader overlay below is shown instead.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                // i counts rows within the current page, and the displayed row number adds the
                // rows of the earlier pages. For example, on page 3 with pageSize 30 the first row
                // shows (3 - 1) * 30 + 1 = 61.
                var i = 1;
                // Each element of listData is cast to JObject by the foreach, so the API result
                // rows must be JSON objects. Any other element type makes the cast throw
                // InvalidCastException during rendering.
                foreach (JObject? data in listData)
                {
                    __builder.OpenElement(119, "tr");
                    __builder.AddAttribute(120, "b-3t5evu1pqe");
                    __builder.OpenElement(121, "td");
                    __builder.AddAttribute(122, "b-3t5evu1pqe");
                    __builder.AddContent(123, ((warehousePageIndex - 1) * pageSize) + (i++));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(124, "\r\n                                        ");
                    __builder.OpenElement(125, "td");
                    __builder.AddAttribute(126, "b-3t5evu1pqe");
                    // Cells read the row's JSON by key. The JObject indexer gives null for a
                    // missing key, and AddContent renders nothing for null, so a missing field
                    // leaves that cell empty.
                    __builder.AddContent(127, data["productNo"]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(128, "\r\n                                        ");
                    __builder.OpenElement(129, "td");
                    __builder.AddAttribute(130, "b-3t5evu1pqe");
                    __builder.AddContent(131, data["subNo"]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(132, "\r\n                                        ");
                    __builder.OpenElement(133, "td");
                    __builder.AddAttribute(134, "b-3t5evu1pqe");
                    __builder.AddContent(135, data["productName"]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(136, "\r\n                                        ");
                    __builder.OpenElement(137, "td");
                    __builder.AddAttribute(138, "b-3t5evu1pqe");
                    __builder.AddContent(139, data["specName"]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(140, "\r\n                                        ");
                    __builder.OpenElement(141, "td");
                    __builder.AddAttribute(142, "b-3t5evu1pqe");
                    __builder.AddContent(143, data["unitName"]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(144, "\r\n                                        ");
                    __builder.OpenElement(145, "td");
                    __builder.AddAttribute(146, "b-3t5evu1pqe");
                    __builder.AddContent(147, data["quantity"]);
                    __builder.CloseElement();
                    // The cost cell appears under the same isPriceAuth condition as its header, so
                    // each row has as many cells as the header row.
                    if (isPriceAuth)
                    {
                        __builder.OpenElement(148, "td");
                        __builder.AddAttribute(149, "b-3t5evu1pqe");
                        __builder.AddContent(150, data["costAmount"]);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(151, "td");
                    __builder.AddAttribute(152, "b-3t5evu1pqe");
                    __builder.AddContent(153, data["saleAmount"]);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(154, "\r\n                    ");
            __builder.OpenElement(155, "tfoot");
            __builder.AddAttribute(156, "b-3t5evu1pqe");
            __builder.OpenElement(157, "tr");
            __builder.AddAttribute(158, "b-3t5evu1pqe");
            // The "合计" label cell plus five empty cells fill the row-number, barcode, own-code,
            // product, spec and unit columns. This aligns the totals that follow under the
            // quantity column.
            __builder.AddMarkupContent(159, "<td b-3t5evu1pqe>合计</td>\r\n                            <td b-3t5evu1pqe></td>\r\n                            <td b-3t5evu1pqe></td>\r\n                            <td b-3t5evu1pqe></td>\r\n                            <td b-3t5evu1pqe></td>\r\n                            <td b-3t5evu1pqe></td>\r\n                            ");
            __builder.OpenElement(160, "td");
            __builder.AddAttribute(161, "b-3t5evu1pqe");
            // Until a query has returned a totals array, sumData is null and 0 is shown. Otherwise
            // the named field of the first totals entry is displayed.
            __builder.AddContent(162, sumData == null ? 0 : sumData["quantity"].ToStr());
            __builder.CloseElement();
            if (isPriceAuth)
            {
                __builder.OpenElement(163, "td");
                __builder.AddAttribute(164, "b-3t5evu1pqe");
                // This cost total is shown only with the cost-price permission, matching the
                // conditional header and row cells.
                __builder.AddContent(165, sumData == null ? 0 : sumData["costAmount"].ToStr());
                __builder.CloseElement();
            }
            __builder.OpenElement(166, "td");
            __builder.AddAttribute(167, "b-3t5evu1pqe");
            __builder.AddContent(168, sumData == null ? 0 : sumData["saleAmount"].ToStr());
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The loader overlay with spinner and text is added only while isLoading is true,
            // which covers the period from QueryWarehouseStock starting until its final callback.
            if (isLoading)
            {
                __builder.OpenElement(169, "div");
                __builder.AddAttribute(170, "class", "m-table-loader");
                __builder.AddAttribute(171, "b-3t5evu1pqe");
                __builder.OpenComponent<global::BootstrapBlazor.Components.Spinner>(172);
                __builder.CloseComponent();
                __builder.AddMarkupContent(173, "\r\n                    ");
                __builder.AddMarkupContent(174, "<span b-3t5evu1pqe>数据加载中...</span>");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(175, "\r\n        ");
            // Pagination shows the page count and index stored by the last query. Clicking a page
            // link calls OnWarehouseStockPageLinkClick with the chosen page index.
            __builder.OpenComponent<global::BootstrapBlazor.Components.Pagination>(176);
            __builder.AddAttribute(177, "PageCount", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(warehousePageCount));
            __builder.AddAttribute(178, "PageIndex", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(warehousePageIndex));
            __builder.AddAttribute(179, "OnPageLinkClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Func<int, global::System.Threading.Tasks.Task>>(OnWarehouseStockPageLinkClick));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// 点击查询按钮
        /// </summary>
        /// <returns></returns>
        private Task DoQueryWarehouseStock()
        {
            // A new search starts from the first page rather than the page last viewed.
            // QueryWarehouseStock reads warehousePageIndex both for the request and for row
            // numbering.
            warehousePageIndex = 1;
            return QueryWarehouseStock();
        }
        /// <summary>
        /// Handles a pagination click by storing the chosen page before querying with the unchanged
        /// filter fields. Storing it first matters, because QueryWarehouseStock takes the page to
        /// request from warehousePageIndex.
        /// </summary>
        private async Task OnWarehouseStockPageLinkClick(int pageIndex)
        {
            warehousePageIndex = pageIndex;
            await QueryWarehouseStock();
        }
        /// <summary>
        /// 查询仓库库存报表
        /// </summary>
        /// <returns></returns>
        private Task QueryWarehouseStock()
        {
            // Setting isLoading and rerendering before the API call hides the current rows and
            // shows the loader while the request is pending.
            isLoading = true;
            this.StateHasChanged();

            // Invoke from the base component receives the query work, a null second argument and a
            // closing delegate. The work delegate fills warehousePageCount, listData and sumData.
            // The closing delegate clears isLoading, rerenders and calls the page script
            // initTable.
            return Invoke(async () =>
            {
                // The arguments are positional, so their order must match the parameters of
                // StockSummaryWarehouse exactly. The category is sent as its Key or an empty
                // string, the zero-stock option as 1 or 0, and the page index and pageSize select
                // which slice of results comes back.
                var response = await new StockApi().StockSummaryWarehouse<object>(//仓库Id
                    warehouseId,
                    //商品助记码
                    remWarehouse,
                    //商品名称
                    productNameWarehouse,
                    //商品分类Id
                    categoryWarehouse?.Key ?? "",
                    //商品品牌
                    brandWarehouse,
                    //商品条码
                    barCodeWarehouse,
                    //商品自编码
                    subNoWarehouse,
                    //零库存或负库存不显示
                    isNonzeroWarehouse ? 1 : 0,
                    //库存下限
                    minLimitWarehouse,
                    //库存上限
                    maxLimitWarehouse,
                     //当前页码
                    warehousePageIndex,
                    //每页行数
                    pageSize,
                    //门店
                    storeWarehouse
                    );

                // The page count is taken from each response, so the pagination reflects the
                // filters used in this query.
                warehousePageCount = response.pageCount;
                // The rows are replaced wholesale with the returned page; nothing from earlier
                // pages is kept.
                listData = response.ListData;
                // Totals arrive as a JSON array and only its first element is used. If sum is not
                // a JArray or is empty, sumData becomes null and the footer shows 0.
                sumData = (response.sum as JArray)?.FirstOrDefault();
            }, null, async () =>
            {
                // Clearing isLoading and rerendering lets the tbody render the new rows and
                // removes the loader overlay.
                isLoading = false;
                this.StateHasChanged();

                // The page's initTable JavaScript function is called after the rerender request.
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Brands are copied from BusinessDataCache with DeepCloneByEmit and projected into
            // SelectedItem entries, with Name as the display text and Id as the value sent to the
            // query.
            productBrands = (from t in ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Brands)
                             select new SelectedItem()
                             {
                                 Text = t.Name,
                                 Value = t.Id
                             }).ToList();

            // The "全部品牌" entry is inserted at index 0 with an empty Value, so it appears first and
            // stands for no brand filter.
            productBrands.Insert(0, new SelectedItem
            {
                Value = string.Empty,
                Text = "全部品牌"
            });

            //加载可用门店集合数据
            var areaList = await BusinessDataCache.Cache.LoadAreaStoreList();
            // Stores are awaited from LoadAreaStoreList and projected by Name and Id. No empty
            // "all" entry is added, unlike brands and warehouses.
            stores = (from s in areaList
                      select new SelectedItem()
                      {
                          Text = s.Name,
                          Value = s.Id
                      }).ToList();

            // The first store becomes the default store filter, or null when LoadAreaStoreList
            // returns no stores. This runs before the initial query, so that query already uses
            // the default.
            storeWarehouse = stores.FirstOrDefault()?.Value;

            //数据分类信息转化
            warehouses = (from t in ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Warehouses)
                          select new SelectedItem()
                          {
                              // Warehouses are copied from the cache with DeepCloneByEmit and
                              // mapped in the same way as brands: Name becomes the display text
                              // and Id becomes the value passed as the warehouse filter.
                              Text = t.Name,
                              Value = t.Id
                          }).ToList();

            // The "全部仓库" entry with an empty Value goes first, so selecting it sends an empty
            // warehouse id.
            warehouses.Insert(0, new SelectedItem
            {
                Value = string.Empty,
                Text = "全部仓库"
            });

            //加载商品分类数据
            productCategory = BusinessDataService!.BuilderCategoryNodes("");

            //是否显示成本价
            if (BusinessDataCache.Cache.WorkerPriceAuth("costprice", "select", "price"))
            {
                // isPriceAuth is set only when WorkerPriceAuth returns true for the given
                // arguments. Otherwise it keeps its default of false, and the cost column and cost
                // total stay hidden in header, rows and footer.
                isPriceAuth = true;
            }

            // The first query runs only after all choice lists, the default store and the
            // permission flag are set, so it requests page 1 for the default store.
            await DoQueryWarehouseStock();

            // The base initialization runs last, after the initial query has completed.
            await base.OnInitializedAsync();
        }
    }
}
