/*
 * Shows a paged gift card sale report with a search bar, a results table, a totals footer and a
 * pager. OnInitializedAsync fills the cashier list from the business data cache and runs a first
 * query. After that, the search button and the pager both go through QueryData. QueryData sends
 * the current filter fields to ReportBusiness and stores the returned rows, summary and page count
 * in fields. BuildRenderTree reads those fields, and isLoading switches the table body between the
 * rows and a spinner.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    [Route("/report-giftcardsaleflow")]
    public class ReportGiftCardSaleFlow : BasePage
    {
        /// <summary>
        /// Start of the range defaults to midnight of the day the page object is created.
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;

        /// <summary>
        /// Defaults to the last second of the same day: midnight plus one day, minus one second,
        /// gives 23:59:59.
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

        /// <summary>
        /// Stays null until OnInitializedAsync builds it; after that, index 0 is the "all cashiers"
        /// entry with an empty value.
        /// </summary>
        private IList<SelectedItem>? allWorkers;

        #region 查询参数

        /// <summary>
        /// Selected cashier number, sent as workerNo. It is the empty string when the "all" entry
        /// is picked and null before any pick.
        /// </summary>
        private string? worker;

        /// <summary>
        /// This and the fields below hold the text box values as typed. They only reach the server
        /// when QueryData copies them into the parameter object.
        /// </summary>
        private string? tradeNo;

        private string? payNo;

        private string? voucheNo;

        private string? cardNo;

        #endregion 查询参数

        /// <summary>
        /// Replaced as a whole by each query result. Starting empty means the body renders no rows
        /// before the first reply.
        /// </summary>
        private List<ReportGiftCardSaleFlowData> listData = new List<ReportGiftCardSaleFlowData>();

        /// <summary>
        /// Null until the first query returns; the footer then shows zeros.
        /// </summary>
        private ReportGiftCardSaleFlowSummary? summaryData;

        /// <summary>
        /// 总页数
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// 当前页
        /// </summary>
        private int pageIndex = 1;

        /// <summary>
        /// 每页显示条数
        /// </summary>
        private int pageSize = 30;

        /// <summary>
        /// True from the start of QueryData until its finally callback runs. While true, rows are
        /// hidden and the loader overlay is shown.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// The render tree is built by hand. Each sequence number is fixed to its place in the
        /// code, so the row loop reuses 65–89 for every row.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "report-index");
                header.AddAttribute(4, "Title", "礼品卡销售列表");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenElement(6, "div");
                main.AddAttribute(7, "class", "m-main");

                main.OpenElement(8, "div");
                main.AddAttribute(9, "class", "search-wrap");
                main.OpenComponent<Row>(10);
                main.AddAttribute(11, "ItemsPerRow", ItemsPerRow.Four);
                main.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<Row>(13);
                    // The date pair takes two of the row's four columns.
                    row.AddAttribute(14, "ColSpan", (int?)2);
                    row.AddAttribute(15, "ChildContent", (RenderFragment)(span =>
                    {
                        span.OpenElement(16, "div");
                        span.AddAttribute(17, "class", "f-r-c-c");
                        span.OpenComponent<DateTimePickerComp>(18);
                        span.AddAttribute(19, "Value", beginTime);
                        // The picker callbacks only store the value; a new query runs only on
                        // search or a page click.
                        span.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                        span.CloseComponent();
                        span.AddMarkupContent(21, "<div style=\"margin: 0 0.625rem;\">至</div>");
                        span.OpenComponent<DateTimePickerComp>(22);
                        span.AddAttribute(23, "Value", endTime);
                        span.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                        span.CloseComponent();
                        span.CloseElement();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<Select<string>>(25);
                    // The cast matches the component's IEnumerable parameter type; the list is
                    // still null if rendering happens before initialization.
                    row.AddAttribute(26, "Items", (IEnumerable<SelectedItem>?)allWorkers);
                    row.AddAttribute(27, "Value", worker);
                    row.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => worker = value));
                    // ValueExpression tells the Select which field it is bound to.
                    row.AddAttribute(29, "ValueExpression", (Expression<Func<string?>>)(() => worker));
                    row.CloseComponent();

                    row.OpenComponent<BootstrapInput<string>>(30);
                    row.AddAttribute(31, "PlaceHolder", "销售单号");
                    row.AddAttribute(32, "Value", tradeNo);
                    row.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => tradeNo = value));
                    row.AddAttribute(34, "ValueExpression", (Expression<Func<string?>>)(() => tradeNo));
                    row.CloseComponent();

                    row.OpenComponent<BootstrapInput<string>>(35);
                    row.AddAttribute(36, "PlaceHolder", "礼品卡号");
                    row.AddAttribute(37, "Value", cardNo);
                    row.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cardNo = value));
                    row.AddAttribute(39, "ValueExpression", (Expression<Func<string?>>)(() => cardNo));
                    row.CloseComponent();

                    row.OpenComponent<BootstrapInput<string>>(40);
                    row.AddAttribute(41, "PlaceHolder", "凭证号");
                    row.AddAttribute(42, "Value", voucheNo);
                    row.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => voucheNo = value));
                    row.AddAttribute(44, "ValueExpression", (Expression<Func<string?>>)(() => voucheNo));
                    row.CloseComponent();

                    row.OpenComponent<BootstrapInput<string>>(45);
                    row.AddAttribute(46, "PlaceHolder", "支付单号");
                    row.AddAttribute(47, "Value", payNo);
                    row.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => payNo = value));
                    row.AddAttribute(49, "ValueExpression", (Expression<Func<string?>>)(() => payNo));
                    row.CloseComponent();

                    row.OpenComponent<Button>(50);
                    row.AddAttribute(51, "Color", Color.Primary);
                    row.AddAttribute(52, "IsAsync", true);
                    // DoQuery always starts from page 1, so changed filters never land on a page
                    // past the new end.
                    row.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                    row.AddAttribute(54, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(55, "搜索")));
                    row.CloseComponent();
                }));
                main.CloseComponent();
                main.CloseElement();

                main.OpenElement(56, "div");
                main.AddAttribute(57, "class", "m-table-wrapper");
                main.OpenElement(58, "div");
                main.AddAttribute(59, "class", "m-table-container");
                main.OpenElement(60, "div");
                main.AddAttribute(61, "class", "m-table-inner");
                main.OpenElement(62, "table");
                // Twelve header columns; each row writes twelve cells, and the footer adds up to 1
                // + 5 (colspan) + 1 + 5 = 12.
                main.AddMarkupContent(63, "<thead><tr>"
                    + "<th>行号</th>"
                    + "<th>销售单号</th>"
                    + "<th>卡号</th>"
                    + "<th>卡面号</th>"
                    + "<th>卡面额</th>"
                    + "<th>建议零售价</th>"
                    + "<th>售价</th>"
                    + "<th>支付方式</th>"
                    + "<th>凭证号</th>"
                    + "<th>支付单号</th>"
                    + "<th>操作员工</th>"
                    + "<th>完成时间</th>"
                    + "</tr></thead>");

                main.OpenElement(64, "tbody");
                // Old rows are hidden while a query is running, even though listData still holds
                // them.
                if (!isLoading && !listData.IsNullOrEmpty())
                {
                    int rowNo = 1;
                    foreach (var item in listData)
                    {
                        main.OpenElement(65, "tr");
                        main.OpenElement(66, "td");
                        // Row numbers continue across pages: on page 3 with size 30, the first row
                        // shows (3 − 1) × 30 + 1 = 61.
                        main.AddContent(67, (pageIndex - 1) * pageSize + rowNo++);
                        main.CloseElement();
                        main.OpenElement(68, "td");
                        main.AddContent(69, item.tradeNo);
                        main.CloseElement();
                        main.OpenElement(70, "td");
                        main.AddContent(71, item.cardNo);
                        main.CloseElement();
                        main.OpenElement(72, "td");
                        main.AddContent(73, item.cardFaceNo);
                        main.CloseElement();
                        main.OpenElement(74, "td");
                        main.AddContent(75, item.faceAmount);
                        main.CloseElement();
                        main.OpenElement(76, "td");
                        main.AddContent(77, item.advicePrice);
                        main.CloseElement();
                        main.OpenElement(78, "td");
                        main.AddContent(79, item.price);
                        main.CloseElement();
                        main.OpenElement(80, "td");
                        // The payment method column shows item.name.
                        main.AddContent(81, item.name);
                        main.CloseElement();
                        main.OpenElement(82, "td");
                        main.AddContent(83, item.voucherNo);
                        main.CloseElement();
                        main.OpenElement(84, "td");
                        main.AddContent(85, item.payNo);
                        main.CloseElement();
                        main.OpenElement(86, "td");
                        main.AddContent(87, item.workerNo);
                        main.CloseElement();
                        main.OpenElement(88, "td");
                        main.AddContent(89, item.finishDate);
                        main.CloseElement();
                        main.CloseElement();
                    }
                }
                main.CloseElement();

                main.OpenElement(90, "tfoot");
                main.OpenElement(91, "tr");
                main.AddMarkupContent(92, "<td>合计</td>");
                // The colspan of 5 covers columns 2–6, so the amount below lands under the price
                // column.
                main.OpenElement(93, "td");
                main.AddAttribute(94, "colspan", "5");
                // With no summary yet, the count shows as 0.
                main.AddContent(95, "数量:" + (summaryData?.totalCount ?? 0).ToStr());
                main.CloseElement();
                main.OpenElement(96, "td");
                main.AddContent(97, (summaryData?.totalAmount ?? 0m).ToStr());
                main.CloseElement();
                // Five empty cells fill columns 8–12.
                main.AddMarkupContent(98, "<td></td><td></td><td></td><td></td><td></td>");
                main.CloseElement();
                main.CloseElement();

                main.CloseElement();
                main.CloseElement();

                // The loader is placed after the table inside the wrapper, so it is drawn together
                // with the empty table body.
                if (isLoading)
                {
                    main.OpenElement(99, "div");
                    main.AddAttribute(100, "class", "m-table-loader");
                    main.OpenComponent<Spinner>(101);
                    main.CloseComponent();
                    main.AddMarkupContent(102, "<span>数据加载中...</span>");
                    main.CloseElement();
                }
                main.CloseElement();

                main.OpenComponent<Pagination>(103);
                main.AddAttribute(104, "PageCount", pageCount);
                main.AddAttribute(105, "PageIndex", pageIndex);
                // A page click passes the clicked page straight to QueryData, which reads the
                // filter fields as they are now, not as they were for the last search.
                main.AddAttribute(106, "OnPageLinkClick", new Func<int, Task>(QueryData));
                main.CloseComponent();

                main.CloseElement();
                main.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // A null cashier list falls back to an empty list, so the Insert below always has a
            // list to work on.
            this.allWorkers = BusinessDataCache.Cache.GetAllCashier()?.Select(t => new SelectedItem()
            {
                Text = t.Name,
                Value = t.No
            }).ToList() ?? new List<SelectedItem>();
            // The "all" entry has an empty value, so selecting it sets worker to "".
            allWorkers.Insert(0, new SelectedItem() { Text = "全部收银员", Value = "" });
            await base.OnInitializedAsync();
            // The first query uses the defaults: today's range, no cashier and empty text filters.
            await DoQuery();
        }

        private Task DoQuery()
        {
            return this.QueryData(1);
        }

        private Task QueryData(int page)
        {
            // pageIndex is set before the request, so both the pager and the row numbers use the
            // new page.
            this.pageIndex = page;
            isLoading = true;
            // The rerender here shows the spinner before the request is awaited.
            StateHasChanged();
            return this.Invoke(async () =>
            {
                // The result is a tuple: Item1 holds the page's rows, Item2 the total record count
                // and Item3 the footer summary.
                var d = await ReportBusiness.Instance.QueryReportSaleSummaryCategory(pageIndex, pageSize, new ReportGiftCardSaleFlowParam()
                {
                    begin = beginTime,
                    end = endTime,
                    cardNo = cardNo,
                    payNo = payNo,
                    tradeNo = tradeNo,
                    voucheNo = voucheNo,
                    workerNo = this.worker
                });
                this.summaryData = d.Item3;
                // Ceiling of total over page size: 61 records at 30 per page gives 3 pages, and 0
                // records gives 0.
                this.pageCount = (int)Math.Ceiling((decimal)d.Item2 * 1 / (decimal)pageSize);
                this.listData = d.Item1;
            }, finallyAction: async () =>
            {
                // This callback is passed as finallyAction. It clears the loading flag, rerenders,
                // then calls the JavaScript function initTable.
                this.isLoading = false;
                StateHasChanged();
                await this.JSRuntime.InvokeVoidAsync("initTable");

            });
        }
    }
}
