/*
 * Renders the category sales summary tab: a date-range and category filter bar, a paged table of
 * per-category rows with a totals footer, and a pager. The constructor defaults the range to
 * today, and OnInitializedAsync loads the category tree and runs a first query. The search button
 * and the pager both go through QueryData, which sets the page, shows the spinner, and fetches
 * rows, totals and a record count from ReportBusiness. After the fetch it recomputes pageCount,
 * re-renders and calls the JS function initTable.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Business;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// 类别汇总
    /// </summary>
    public class ReportSaleSummaryCategory : BaseComponent
    {
        /// <summary>
        /// Provides the category tree nodes and the expand-node handler used by the category
        /// selector.
        /// </summary>
        [Inject]
        BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        DateTime beginTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        DateTime endTime;

        /// <summary>
        /// 商品类别
        /// </summary>
        List<TreeViewItem<TreeData>> productCategory;
        /// <summary>
        /// 商品类别
        /// </summary>
        TreeData category;

        /// <summary>
        /// 数据列表
        /// </summary>
        List<ReportSaleSummaryCategoryData> listData;
        /// <summary>
        /// 数据总结
        /// </summary>
        ReportSaleSummaryCategoryData summaryData = null;
        /// <summary>
        /// 分页页码
        /// </summary>
        int pageCount = 1;
        /// <summary>
        /// 分页索引
        /// </summary>
        int pageIndex = 1;
        /// <summary>
        /// 分页页容量
        /// </summary>
        int pageSize = 30;

        /// <summary>
        /// 是否正在加载数据
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// The range covers all of today: for today at 00:00 the end becomes today at 23:59:59, one
        /// day ahead minus one second.
        /// </summary>
        public ReportSaleSummaryCategory()
        {
            //初始化开始时间为当天
            beginTime = DateTime.Now.Date;
            //初始化结束时间为当天
            endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            // Starts both lists empty so the first render, which runs before any data arrives, can
            // read them.
            productCategory = new List<TreeViewItem<TreeData>>();
            listData = new List<ReportSaleSummaryCategoryData>();
        }

        /// <summary>
        /// Sequence numbers are fixed per source position rather than per row, so Blazor can match
        /// elements between renders; each AddCell call takes two numbers, which is why the cell
        /// sequences step by 2.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");

            //查询条件
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-wrap");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<Row>(7);
                row.AddAttribute(8, "ColSpan", (int?)2);
                row.AddAttribute(9, "ChildContent", (RenderFragment)(dateRow =>
                {
                    // The two pickers write straight back into beginTime and endTime; nothing is
                    // queried until the search button is pressed.
                    dateRow.OpenElement(10, "div");
                    dateRow.AddAttribute(11, "class", "f-r-c-c");
                    dateRow.OpenComponent<DateTimePickerComp>(12);
                    dateRow.AddAttribute(13, "Value", beginTime);
                    dateRow.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    dateRow.CloseComponent();
                    dateRow.AddMarkupContent(15, "<div style=\"margin: 0 0.625rem;\">至</div>");
                    dateRow.OpenComponent<DateTimePickerComp>(16);
                    dateRow.AddAttribute(17, "Value", endTime);
                    dateRow.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    dateRow.CloseComponent();
                    dateRow.CloseElement();
                }));
                row.CloseComponent();

                //类别选择
                row.OpenComponent<SelectTree<TreeData>>(19);
                row.AddAttribute(20, "Items", productCategory);
                // Node expansion in the dropdown is handed to BusinessDataService rather than
                // handled here.
                row.AddAttribute(21, "OnExpandNodeAsync", new Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>(BusinessDataService.OnCategoryExpandNodeAsync));
                row.AddAttribute(22, "Value", category);
                row.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => category = value));
                // Blazor's component binding passes this expression alongside Value and
                // ValueChanged so SelectTree can identify the bound field.
                row.AddAttribute(24, "ValueExpression", (Expression<Func<TreeData>>)(() => category));
                row.CloseComponent();

                //查询按钮
                row.OpenComponent<Button>(25);
                row.AddAttribute(26, "Color", Color.Primary);
                row.AddAttribute(27, "IsAsync", true);
                // The button runs DoQuery, which always restarts at page 1 with the current
                // filters.
                row.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                row.AddAttribute(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, "搜索")));
                row.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            //数据表格
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-table-wrapper");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "m-table-container");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "m-table-inner");
            builder.OpenElement(37, "table");
            builder.AddMarkupContent(38, "<thead><tr>"
                + "<th>行号</th>"
                + "<th>类别编码</th>"
                + "<th>类别名称</th>"
                + "<th>销售数量</th>"
                + "<th>退货数量</th>"
                + "<th>赠送数量</th>"
                + "<th>小计数量</th>"
                + "<th>原价金额</th>"
                + "<th>售价金额</th>"
                + "<th>优惠金额</th>"
                + "<th>退货金额</th>"
                + "<th>小计金额</th>"
                + "<th>赠送成本金额</th>"
                + "</tr></thead>");

            builder.OpenElement(39, "tbody");
            // Rows are hidden while a query is running, even if the previous page's data is still
            // in listData; the spinner below takes their place.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                int rowNumber = 1;
                foreach (var item in listData)
                {
                    builder.OpenElement(40, "tr");
                    // The row number continues across pages: on page 2 with a page size of 30, the
                    // first row shows 31.
                    AddCell(builder, 41, (pageIndex - 1) * pageSize + rowNumber++);
                    AddCell(builder, 43, item.categoryCode);
                    AddCell(builder, 45, item.categoryName);
                    AddCell(builder, 47, item.quantity);
                    AddCell(builder, 49, item.returnQuantity);
                    AddCell(builder, 51, item.giftQuantity);
                    AddCell(builder, 53, item.subQuantity);
                    AddCell(builder, 55, item.baseTotalAmount);
                    AddCell(builder, 57, item.totalReceivableAmount);
                    AddCell(builder, 59, item.totalDiscountAmount);
                    AddCell(builder, 61, item.returnAmount);
                    AddCell(builder, 63, item.subAmount);
                    AddCell(builder, 65, item.costgiftAmount);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            //合计行
            builder.OpenElement(67, "tfoot");
            builder.OpenElement(68, "tr");
            // Three cells span the row-number, code and name columns, so the ten totals line up
            // under the numeric headers.
            builder.AddMarkupContent(69, "<td>合计</td><td></td><td></td>");
            // Before any query returns, or if the query returned no summary, each total shows 0.
            AddCell(builder, 70, ObjectExtend.ToStr(summaryData?.quantity ?? 0M));
            AddCell(builder, 72, ObjectExtend.ToStr(summaryData?.returnQuantity ?? 0M));
            AddCell(builder, 74, ObjectExtend.ToStr(summaryData?.giftQuantity ?? 0M));
            AddCell(builder, 76, ObjectExtend.ToStr(summaryData?.subQuantity ?? 0M));
            AddCell(builder, 78, ObjectExtend.ToStr(summaryData?.baseTotalAmount ?? 0M));
            AddCell(builder, 80, ObjectExtend.ToStr(summaryData?.totalReceivableAmount ?? 0M));
            AddCell(builder, 82, ObjectExtend.ToStr(summaryData?.totalDiscountAmount ?? 0M));
            AddCell(builder, 84, ObjectExtend.ToStr(summaryData?.returnAmount ?? 0M));
            AddCell(builder, 86, ObjectExtend.ToStr(summaryData?.subAmount ?? 0M));
            AddCell(builder, 88, ObjectExtend.ToStr(summaryData?.costgiftAmount ?? 0M));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            //加载提示
            if (isLoading)
            {
                // The loader is drawn inside the table wrapper, after the table, only while
                // isLoading is set.
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "m-table-loader");
                builder.OpenComponent<Spinner>(92);
                builder.CloseComponent();
                builder.AddMarkupContent(93, "<span>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            //分页
            builder.OpenComponent<Pagination>(94);
            builder.AddAttribute(95, "PageCount", pageCount);
            builder.AddAttribute(96, "PageIndex", pageIndex);
            // Clicking a page link calls QueryData with that page number, keeping the current
            // filters.
            builder.AddAttribute(97, "OnPageLinkClick", new Func<int, Task>(QueryData));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 添加表格单元格
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object value)
        {
            // Uses sequence for the td element and sequence + 1 for its content, so callers must
            // leave a gap of two between calls.
            builder.OpenElement(sequence, "td");
            builder.AddContent(sequence + 1, value);
            builder.CloseElement();
        }

        /// <summary>
        /// Takes the first tree node's Value as the default category, then runs the initial query
        /// so the tab opens with today's data for that category.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //初始化类别节点
            productCategory = BusinessDataService.BuilderCategoryNodes("");
            //获取类别根节点
            category = productCategory.FirstOrDefault().Value;

            //继续页面加载
            await base.OnInitializedAsync();

            //查询数据
            await DoQuery();
        }

        /// <summary>
        /// 单击查询按钮
        /// </summary>
        /// <returns></returns>
        private Task DoQuery()
        {
            //查询数据
            return QueryData(1);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        private Task QueryData(int page)
        {
            // pageIndex is set before the query so both the request and the row numbering use the
            // new page.
            pageIndex=page;
            // Setting the flag and re-rendering now makes the spinner show while the report call
            // is pending.
            isLoading = true;
            StateHasChanged();
            return Invoke(async () =>
            {
                // A null category is sent as an empty category id.
                var qr = await ReportBusiness.Instance.QueryReportSaleSummaryCategory(pageIndex, pageSize, new ReportSaleSummaryCategoryParam() { 
                    begin=beginTime,
                    end=endTime,
                    categoryId=category?.Key??""
                });

                //保存总结数据
                summaryData = qr.Item3;
                //保存列表数据
                listData = qr.Item1;
                //计算页数
                pageCount = (int)Math.Ceiling(qr.Item2 * 1M / pageSize);
            }, null, async () =>
            {
                //关闭加载
                isLoading = false;
                // Re-renders with the new rows before initTable runs, so the JS sees the updated
                // table.
                StateHasChanged();
                //初始化JS表格
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
