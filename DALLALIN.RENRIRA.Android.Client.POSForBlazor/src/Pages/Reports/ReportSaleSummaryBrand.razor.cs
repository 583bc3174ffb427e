/*
 * Renders a sales summary report grouped by brand. The page has a search bar with a date range and
 * a brand picker, a paged table of per-brand quantities and amounts, a totals footer and a pager.
 * On initialization the brand list is filled from the cached brands and the first page is queried.
 * Changing the dates or the brand only updates fields. A query runs when the search button calls
 * DoQuery, which resets to page 1, or when the pager calls QueryData with a page number. QueryData
 * sets isLoading, asks ReportBusiness for the page rows, the total count and the totals, stores
 * them and recomputes pageCount.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// The markup is built by hand in BuildRenderTree rather than from a Razor template, so every
    /// value the page shows comes from the fields below.
    /// </summary>
    public class ReportSaleSummaryBrand: BaseComponent
    {
        [Inject] private BusinessDataService BusinessDataService { get; set; }


        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);


        /// <summary>
        /// 商品品牌
        /// </summary>
        private List<SelectedItem> productBrands = new List<SelectedItem>();
        /// <summary>
        /// 选中的品牌id
        /// </summary>
        private string brandId;

        /// <summary>
        /// 查询数据
        /// </summary>
        private List<ReportSaleSummaryBrandData> listData = new List<ReportSaleSummaryBrandData>();

        /// <summary>
        /// 总计
        /// </summary>
        private ReportSaleSummaryBrandData summaryData;

        /// <summary>
        /// 分页参数
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// This is the one-based page currently shown. QueryData overwrites it only with a positive
        /// page number, and the table's row numbers are offset from it.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// This is the number of rows requested per page. It is also the divisor for pageCount and
        /// the row-number offset, so changing it changes both.
        /// </summary>
        private int pageSize = 30;

        /// <summary>
        /// 是否加载中
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Sequence numbers given to the builder are fixed per code location, not per rendered
        /// item. The row loop below reuses 39 to 63 for every row, which is how Blazor's diff
        /// expects repeated content to be numbered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");

            // 查询条件
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-wrap");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(searchBuilder =>
            {
                searchBuilder.OpenComponent<Row>(7);
                searchBuilder.AddAttribute(8, "ColSpan", (int?)2);
                searchBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(dateBuilder =>
                {
                    dateBuilder.OpenElement(10, "div");
                    dateBuilder.AddAttribute(11, "class", "f-r-c-c");
                    dateBuilder.OpenComponent<DateTimePickerComp>(12);
                    dateBuilder.AddAttribute(13, "Value", beginTime);
                    // Each picker only writes the chosen value back to beginTime or endTime, and
                    // nothing is queried until the search button is pressed. endTime starts at
                    // today's date plus one day minus one second, i.e. 23:59:59 today.
                    dateBuilder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    dateBuilder.CloseComponent();
                    dateBuilder.AddMarkupContent(15, "<div style=\"margin: 0 0.625rem;\">至</div>");
                    dateBuilder.OpenComponent<DateTimePickerComp>(16);
                    dateBuilder.AddAttribute(17, "Value", endTime);
                    dateBuilder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    dateBuilder.CloseComponent();
                    dateBuilder.CloseElement();
                }));
                searchBuilder.CloseComponent();

                searchBuilder.OpenComponent<Select<string>>(19);
                searchBuilder.AddAttribute(20, "Items", productBrands);
                searchBuilder.AddAttribute(21, "Value", brandId);
                searchBuilder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => brandId = value));
                // ValueExpression hands the Select the bound field as an expression, alongside
                // Value and ValueChanged. These three together make up Blazor's two-way binding.
                searchBuilder.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => brandId));
                searchBuilder.CloseComponent();

                searchBuilder.OpenComponent<Button>(24);
                searchBuilder.AddAttribute(25, "Color", Color.Primary);
                searchBuilder.AddAttribute(26, "IsAsync", true);
                // The button runs DoQuery, which goes back to page 1 and uses the current date
                // range and brand.
                searchBuilder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                searchBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(29, "搜索");
                }));
                searchBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // 数据表格
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "m-table-wrapper");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "m-table-container");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-table-inner");
            builder.OpenElement(36, "table");
            builder.AddMarkupContent(37,
                "<thead><tr>" +
                "<th>行号</th>" +
                "<th>品牌名称</th>" +
                "<th>销售数量</th>" +
                "<th>退货数量</th>" +
                "<th>赠送数量</th>" +
                "<th>小计数量</th>" +
                "<th>原价金额</th>" +
                "<th>售价金额</th>" +
                "<th>优惠金额</th>" +
                "<th>退货金额</th>" +
                "<th>小计金额</th>" +
                "<th>赠送成本金额</th>" +
                "</tr></thead>");

            builder.OpenElement(38, "tbody");
            // While a query runs, the body is left empty and the loader below is shown instead.
            // With no data, only the header and the totals row appear.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                int rowNumber = 1;
                foreach (ReportSaleSummaryBrandData item in listData)
                {
                    builder.OpenElement(39, "tr");
                    builder.OpenElement(40, "td");
                    // Row numbers continue across pages: on page 2 with pageSize 30, the first row
                    // shows (2 - 1) * 30 + 1 = 31.
                    builder.AddContent(41, (pageIndex - 1) * pageSize + rowNumber++);
                    builder.CloseElement();
                    builder.OpenElement(42, "td");
                    builder.AddContent(43, item.brandName);
                    builder.CloseElement();
                    builder.OpenElement(44, "td");
                    builder.AddContent(45, item.quantity);
                    builder.CloseElement();
                    builder.OpenElement(46, "td");
                    builder.AddContent(47, item.returnQuantity);
                    builder.CloseElement();
                    builder.OpenElement(48, "td");
                    builder.AddContent(49, item.giftQuantity);
                    builder.CloseElement();
                    builder.OpenElement(50, "td");
                    builder.AddContent(51, item.subQuantity);
                    builder.CloseElement();
                    builder.OpenElement(52, "td");
                    builder.AddContent(53, item.baseTotalAmount);
                    builder.CloseElement();
                    builder.OpenElement(54, "td");
                    builder.AddContent(55, item.totalReceivableAmount);
                    builder.CloseElement();
                    builder.OpenElement(56, "td");
                    builder.AddContent(57, item.totalDiscountAmount);
                    builder.CloseElement();
                    builder.OpenElement(58, "td");
                    builder.AddContent(59, item.returnAmount);
                    builder.CloseElement();
                    builder.OpenElement(60, "td");
                    builder.AddContent(61, item.subAmount);
                    builder.CloseElement();
                    builder.OpenElement(62, "td");
                    builder.AddContent(63, item.costgiftAmount);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // 合计
            builder.OpenElement(64, "tfoot");
            builder.OpenElement(65, "tr");
            // The label cell and an empty cell sit under the row-number and brand-name headers, so
            // the ten totals line up with the ten numeric columns of the twelve-column header.
            builder.AddMarkupContent(66, "<td>合计</td><td></td>");
            builder.OpenElement(67, "td");
            // summaryData is null until the first query returns, so each total falls back to 0
            // before it is formatted with ToStr.
            builder.AddContent(68, (summaryData?.quantity ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(69, "td");
            builder.AddContent(70, (summaryData?.returnQuantity ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(71, "td");
            builder.AddContent(72, (summaryData?.giftQuantity ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(73, "td");
            builder.AddContent(74, (summaryData?.subQuantity ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(75, "td");
            builder.AddContent(76, (summaryData?.baseTotalAmount ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(77, "td");
            builder.AddContent(78, (summaryData?.totalReceivableAmount ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(79, "td");
            builder.AddContent(80, (summaryData?.totalDiscountAmount ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(81, "td");
            builder.AddContent(82, (summaryData?.returnAmount ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(83, "td");
            builder.AddContent(84, (summaryData?.subAmount ?? 0m).ToStr());
            builder.CloseElement();
            builder.OpenElement(85, "td");
            builder.AddContent(86, (summaryData?.costgiftAmount ?? 0m).ToStr());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The loader is appended after the table inside the wrapper and is present only while
            // isLoading is true.
            if (isLoading)
            {
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "m-table-loader");
                builder.OpenComponent<Spinner>(89);
                builder.CloseComponent();
                builder.AddMarkupContent(90, "<span>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            // 分页
            builder.OpenComponent<Pagination>(91);
            // pageCount and pageIndex are pushed into the pager on every render, so it always
            // reflects the values left by the last QueryData run.
            builder.AddAttribute(92, "PageCount", pageCount);
            builder.AddAttribute(93, "PageIndex", pageIndex);
            // The pager passes the clicked page number straight to QueryData, which keeps the
            // current date range and brand filters.
            builder.AddAttribute(94, "OnPageLinkClick", (Func<int, Task>)QueryData);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Each cached brand becomes a select item, with its Name as the display text and its
            // Id as the value sent in queries.
            productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t => new SelectedItem
            {
                Text = t.Name,
                Value = t.Id
            }).ToList();
            // An entry with an empty value is inserted at index 0 so it is listed first. Choosing
            // it sends an empty brandId in the query parameters.
            productBrands.Insert(0, new SelectedItem { Value=string.Empty,Text="全部品牌" });

            await base.OnInitializedAsync();
            // The first page is loaded during initialization, so the report shows today's range
            // without pressing search.
            await DoQuery();
        }

        /// <summary>
        /// 查询按钮
        /// </summary>
        /// <returns></returns>
        private Task DoQuery()
        {
            // Page 1 is passed explicitly, so a new search never keeps a page index left over from
            // earlier paging.
            return QueryData(1);
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="page"></param>
        private Task QueryData(int page)
        {
            // A page of zero or less keeps the current pageIndex and simply re-runs the query for
            // that page.
            if (page > 0)
            {
                pageIndex = page;
            }

            // isLoading is set and a render is requested before the query starts. This lets the
            // table hide its rows and show the spinner while the request is pending.
            isLoading = true;
            StateHasChanged();

            // Invoke receives two delegates: the first runs the query and stores the results, and
            // the third clears the loading state. The middle argument is passed as null.
            return Invoke(async () =>
            {
                // Item1 holds the rows for the requested page and Item2 the total row count used
                // for paging. Item3 holds the totals shown in the footer.
                Tuple<List<ReportSaleSummaryBrandData>, int, ReportSaleSummaryBrandData> result
                             = await ReportBusiness.Instance.QueryReportSaleSummaryBrand(pageIndex, pageSize, new ReportSaleSummaryBrandParam
                             {
                                 begin = beginTime,
                                 end = endTime,
                                 brandId = brandId
                             });

                // The totals and the rows are replaced together, so the footer and the body always
                // come from the same query.
                this.summaryData = result.Item3;
                this.listData = result.Item1;
                // The page count rounds the total count over pageSize upward. For example, 61 rows
                // at 30 per page gives 61 / 30 = 2.03, so 3 pages, and 0 rows gives 0 pages.
                pageCount = (int)Math.Ceiling((decimal)result.Item2 * 1 / pageSize);
            }, null, async () =>
            {
                // Clearing isLoading and requesting a render brings the rows back and removes the
                // loader. After that, the JavaScript function initTable is called through
                // JSRuntime.
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
