/*
 * Renders a paged payment-flow report page with a filter bar, a results table with a totals
 * footer, and a pager. The constructor and OnInitializedAsync fill the filter defaults and the
 * dropdown item lists, then run a first query. The search button, the first load and the pager all
 * go through QueryData, which stores the page, shows the loader, and fetches the list, total count
 * and summary from ReportBusiness. Those results are kept in fields, and BuildRenderTree reads
 * them on the next render. Filter controls only write their fields, so nothing is fetched until a
 * query runs.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

public class ReportPayFlowTrade : BaseComponent
{
    /// <summary>
    /// Start and end of the queried time range, passed unchanged as begin and end of the query
    /// parameters.
    /// </summary>
    private DateTime beginTime;

    private DateTime endTime;

    /// <summary>
    /// Dropdown sources for the cashier, salesperson and payment filters, built in
    /// OnInitializedAsync, so they are null during any render that happens before it fills them.
    /// </summary>
    private IList<SelectedItem> cashiers;

    private IList<SelectedItem> saleMans;

    private IList<SelectedItem> payTypes;

    private IList<SelectedItem> tradeWays;

    private string cashier;

    private string saleMan;

    private string tradeNo;

    private string memberInfo;

    /// <summary>
    /// Starts null. Picking an item in the trade-way dropdown sets it to that item's Value.
    /// </summary>
    private string tradeWay;

    private string payType;

    private List<ReportPayFlowTradeData> listData;

    /// <summary>
    /// Null until the first query returns. The footer falls back to 0 for both count and amount.
    /// </summary>
    private ReportPayFlowTradeSummaryData summaryData;

    [Inject]
    private BusinessDataService BusinessDataService { get; set; }

    /// <summary>
    /// Total pages reported to the pager, recomputed from the total record count after each query.
    /// </summary>
    private int pageCount;

    private int pageIndex;

    private int pageSize;

    private bool isLoading;

    public ReportPayFlowTrade()
    {
        beginTime = DateTime.Now.Date;
        // Covers the whole of today, e.g. from 00:00:00 to 23:59:59 on the same date.
        endTime = DateTime.Now.Date.AddDays(1.0).AddSeconds(-1.0);
        // Three fixed trade-way options whose Value equals their Text, so the chosen text itself
        // is sent as the trade-way filter.
        tradeWays = (from t in new List<string> { "销售|退货", "销售", "退货" }
            select new SelectedItem
            {
                Text = t,
                Value = t
            }).ToList();
        listData = new List<ReportPayFlowTradeData>();
        pageCount = 1;
        pageIndex = 1;
        pageSize = 30;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each element gets this empty attribute so that scoped CSS rules, which select on it,
        // apply to this page's markup.
        const string scope = "b-biqfmzct85";

        // Emits a dropdown and uses sequence numbers sequence through sequence+4, so callers space
        // their sequence arguments six apart to keep numbers unique.
        void AddSelect(RenderTreeBuilder b, int sequence, IList<SelectedItem> items, string value,
            Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            b.OpenComponent<Select<string>>(sequence);
            b.AddAttribute(sequence + 1, "Items", items);
            b.AddAttribute(sequence + 2, "Value", value);
            b.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            b.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
            b.CloseComponent();
        }

        void AddInput(RenderTreeBuilder b, int sequence, string placeHolder, string value,
            Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            b.OpenComponent<BootstrapInput<string>>(sequence);
            b.AddAttribute(sequence + 1, "PlaceHolder", placeHolder);
            b.AddAttribute(sequence + 2, "Value", value);
            b.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            b.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
            b.CloseComponent();
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-tabs-content");
        builder.AddAttribute(2, scope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-wrap");
        builder.AddAttribute(5, scope);
        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Three);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(searchBuilder =>
        {
            searchBuilder.OpenComponent<Row>(9);
            searchBuilder.AddAttribute(10, "ColSpan", (int?)2);
            searchBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(dateBuilder =>
            {
                dateBuilder.OpenElement(12, "div");
                dateBuilder.AddAttribute(13, "class", "f-r-c-c");
                dateBuilder.AddAttribute(14, scope);
                dateBuilder.OpenComponent<DatePickerComp>(15);
                dateBuilder.AddAttribute(16, "Value", beginTime);
                // Only updates the field. The new date takes effect when the search button or the
                // pager triggers a query.
                dateBuilder.AddAttribute(17, "ValueChanged",
                    EventCallback.Factory.Create<DateTime>(this, value => { beginTime = value; }));
                dateBuilder.CloseComponent();
                dateBuilder.AddMarkupContent(18, "<div style=\"margin: 0 0.625rem;\" " + scope + ">至</div>");
                dateBuilder.OpenComponent<DatePickerComp>(20);
                dateBuilder.AddAttribute(21, "Value", endTime);
                dateBuilder.AddAttribute(22, "ValueChanged",
                    EventCallback.Factory.Create<DateTime>(this, value => { endTime = value; }));
                dateBuilder.CloseComponent();
                dateBuilder.CloseElement();
            }));
            searchBuilder.CloseComponent();

            // Each two-way binding pairs a setter lambda with an expression naming the same field,
            // which the Select component uses to identify the bound value.
            AddSelect(searchBuilder, 24, cashiers, cashier, value => { cashier = value; }, () => cashier);
            AddSelect(searchBuilder, 30, saleMans, saleMan, value => { saleMan = value; }, () => saleMan);
            AddSelect(searchBuilder, 36, tradeWays, tradeWay, value => { tradeWay = value; }, () => tradeWay);
            AddSelect(searchBuilder, 42, payTypes, payType, value => { payType = value; }, () => payType);
            AddInput(searchBuilder, 48, "单号", tradeNo, value => { tradeNo = value; }, () => tradeNo);
            AddInput(searchBuilder, 54, "会员、手机", memberInfo, value => { memberInfo = value; }, () => memberInfo);

            searchBuilder.OpenComponent<Button>(60);
            searchBuilder.AddAttribute(61, "Color", Color.Primary);
            searchBuilder.AddAttribute(62, "IsAsync", true);
            // Searching always restarts at page 1 through DoQuery, whatever page the pager is on.
            searchBuilder.AddAttribute(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
            searchBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddMarkupContent(65, "搜索");
            }));
            searchBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "m-table-wrapper");
        builder.AddAttribute(69, scope);
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "m-table-container");
        builder.AddAttribute(72, scope);
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "m-table-inner");
        builder.AddAttribute(75, scope);
        builder.OpenElement(76, "table");
        builder.AddAttribute(77, scope);

        // Fourteen headers, matching the fourteen cells per row and the fourteen footer cells, so
        // the columns stay aligned.
        string[] headers =
        {
            "行号", "单号", "收款时间", "销售方式", "收款方式", "收款金额", "整单销售金额",
            "会员卡号", "会员姓名", "手机号", "收银员", "导购", "被退货源单号", "备注"
        };
        builder.AddMarkupContent(78, "<thead " + scope + "><tr " + scope + ">"
            + string.Concat(headers.Select(h => "<th " + scope + ">" + h + "</th>"))
            + "</tr></thead>");

        builder.OpenElement(79, "tbody");
        builder.AddAttribute(80, scope);
        // Rows render only after loading finishes and when the list has items. While a query runs,
        // the body is empty and the loader overlay shows.
        if (!isLoading && !IEnumerableExtend.IsNullOrEmpty(listData))
        {
            int rowNo = 1;
            foreach (ReportPayFlowTradeData row in listData)
            {
                builder.OpenElement(81, "tr");
                builder.AddAttribute(82, scope);
                object[] cells =
                {
                    (pageIndex - 1) * pageSize + rowNo++,
                    row.tradeNo,
                    row.finishDate,
                    row.tradeType,
                    row.name,
                    row.paidAmount,
                    row.orderPaidAmount,
                    row.cardNo,
                    row.memberName,
                    row.memberMobileNo,
                    row.workerName,
                    row.salesName,
                    row.orgTradeNo,
                    row.remark
                };
                // The same sequence numbers repeat for every cell and row, so the renderer matches
                // rows by their position in the list.
                foreach (object cell in cells)
                {
                    builder.OpenElement(83, "td");
                    builder.AddAttribute(84, scope);
                    builder.AddContent(85, cell);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        string emptyCell = "<td " + scope + "></td>";
        builder.OpenElement(139, "tfoot");
        builder.AddAttribute(140, scope);
        builder.OpenElement(141, "tr");
        builder.AddAttribute(142, scope);
        builder.AddMarkupContent(143, "<td " + scope + ">合计</td>");
        builder.OpenElement(144, "td");
        builder.AddAttribute(145, scope);
        // The count goes in the second column, under the trade-number header.
        builder.AddContent(146, $"{summaryData?.TotalCount ?? 0}笔");
        builder.CloseElement();
        // Three blank cells, after the label and count cells, place the amount sum in the sixth
        // column, under the payment-amount header. Eight more blank cells fill out the fourteen.
        builder.AddMarkupContent(147, string.Concat(Enumerable.Repeat(emptyCell, 3)));
        builder.OpenElement(148, "td");
        builder.AddAttribute(149, scope);
        builder.AddContent(150, ObjectExtend.ToStr(summaryData?.AmountSum ?? decimal.Zero));
        builder.CloseElement();
        builder.AddMarkupContent(151, string.Concat(Enumerable.Repeat(emptyCell, 8)));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Overlay shown while QueryData has set isLoading and before its completion callback
        // clears it.
        if (isLoading)
        {
            builder.OpenElement(152, "div");
            builder.AddAttribute(153, "class", "m-table-loader");
            builder.AddAttribute(154, scope);
            builder.OpenComponent<Spinner>(155);
            builder.CloseComponent();
            builder.AddMarkupContent(157, "<span " + scope + ">数据加载中...</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenComponent<Pagination>(159);
        builder.AddAttribute(160, "PageCount", pageCount);
        builder.AddAttribute(161, "PageIndex", pageIndex);
        // The pager passes the clicked page number straight to QueryData, which keeps the current
        // filters.
        builder.AddAttribute(162, "OnPageLinkClick", (Func<int, Task>)QueryData);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        cashiers = (from t in BusinessDataCache.Cache.GetAllCashier()
            select new SelectedItem
            {
                Text = t.Name,
                Value = t.No
            }).ToList();
        // Each list gets a leading "all" entry whose Value is an empty string. Choosing it sends
        // "" rather than the initial null for that filter.
        cashiers.Insert(0, new SelectedItem
        {
            Text = "全员收银员",
            Value = ""
        });
        saleMans = (from t in BusinessDataCache.Cache.GetAllSales()
            select new SelectedItem
            {
                Text = t.Name,
                Value = t.No
            }).ToList();
        saleMans.Insert(0, new SelectedItem
        {
            Text = "全部导购",
            Value = ""
        });
        // Payment options come from the enabled fore-pay modes, with Name as the label and No as
        // the value sent in the query.
        payTypes = (from t in OrderBusiness.GetEnableForePayMode()
            select new SelectedItem
            {
                Text = t.Name,
                Value = t.No
            }).ToList();
        payTypes.Insert(0, new SelectedItem
        {
            Text = "全部收款方式",
            Value = ""
        });
        // The first query runs only after the dropdown lists are built, so the initial render of
        // the results has filter sources to show.
        await base.OnInitializedAsync();
        await DoQuery();
    }

    private Task DoQuery()
    {
        return QueryData(1);
    }

    private Task QueryData(int page)
    {
        // A page of zero or less keeps the current pageIndex, so the query reloads the same page.
        if (page > 0)
        {
            pageIndex = page;
        }
        // The loader is shown and a render is forced before the fetch starts, so the spinner
        // appears while the report call is awaited.
        isLoading = true;
        StateHasChanged();
        return Invoke(async () =>
        {
            var value =
                await ReportBusiness.Instance.QueryReportPayFlowTrade(pageIndex, pageSize,
                    new ReportPayFlowTradeParam
                    {
                        begin = beginTime,
                        end = endTime,
                        cashier = cashier,
                        payType = payType,
                        saleWorker = saleMan,
                        tradeNo = tradeNo,
                        tradeWay = tradeWay,
                        vipInfo = memberInfo
                    });
            // The result tuple holds the row list in Item1, the total record count in Item2 and
            // the summary in Item3.
            summaryData = value.Item3;
            listData = value.Item1;
            // Rounds up to whole pages. For example, 61 records at 30 per page give 61/30 ≈ 2.03,
            // so 3 pages. Zero records give 0 pages.
            pageCount = (int)Math.Ceiling((decimal)value.Item2 * decimal.One / (decimal)pageSize);
        }, null, async () =>
        {
            // This third delegate given to Invoke clears the loading flag and re-renders with the
            // new data. It then calls the page-level JavaScript function initTable once the table
            // markup has been updated.
            isLoading = false;
            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        });
    }
}
