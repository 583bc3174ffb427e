/*
 * Renders a business-day report page with filter inputs, two summary figures and three detail
 * tables for categories, payment methods and promotions, and fills them from report queries. The
 * render tree is built by hand with numbered sequences, and helper methods take a base sequence
 * and use fixed offsets from it. Filter values live in private fields that the inputs update
 * through ValueChanged callbacks. CreateQueryParam copies those fields for each query, so every
 * query uses the filters as they stand when it runs. Initialization fills the option lists and
 * then runs DoQuery, and the Search button runs DoQuery again.
 */
using System.Linq.Expressions;

using Android.Util;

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

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

/// <summary>
/// 营业日报
/// </summary>
[Route("/report-businessday")]
public class ReportBusinessDay : BasePage
{
    /// <summary>
    /// Added with an empty value to every element this page renders, and written inline in every
    /// raw markup string as well, so styles scoped to this attribute reach both; any change must be
    /// made in all those places.
    /// </summary>
    private const string ScopeId = "b-u5c2bhytx3";
    private const string Separator = "\r\n";
    /// <summary>
    /// Five column widths that add up to 100% (12+28+20+22+18), one for each of the five cells that
    /// BuildTable writes in the header, in each body row and in the footer.
    /// </summary>
    private const string ColGroupMarkup =
        "<colgroup b-u5c2bhytx3><col style=\"width: 12%\" b-u5c2bhytx3>\r\n" +
        "<col style=\"width: 28%\" b-u5c2bhytx3>\r\n" +
        "<col style=\"width: 20%\" b-u5c2bhytx3>\r\n" +
        "<col style=\"width: 22%\" b-u5c2bhytx3>\r\n" +
        "<col style=\"width: 18%\" b-u5c2bhytx3></colgroup>\r\n";

    [Inject] BusinessDataService BusinessDataService { get; set; }//业务数据服务

    /// <summary>
    /// Query window, which the two date pickers bind to.
    /// </summary>
    private DateTime beginTime;
    private DateTime endTime;
    private IList<SelectedItem> cashiers;
    private IList<SelectedItem> postWays;
    private IList<SelectedItem> orderSources;
    private IList<SelectedItem> orderStatuses;

    /// <summary>
    /// Selected filter values as strings. "-1" for the enum filters and "" for the cashier match
    /// the "all" options that OnInitializedAsync puts first in each list; tradeNo stays null until
    /// something is typed.
    /// </summary>
    private string postWay;
    private string orderSource;
    private string orderStatus;
    private string cashier;
    private string tradeNo;

    /// <summary>
    /// Footer totals for the three detail tables, taken from the Item2 part of each detail query
    /// result, or 0 when that part is null.
    /// </summary>
    private decimal categoryQuantitySum;
    private decimal categoryAmountSum;
    private decimal payQuantitySum;
    private decimal payAmountSum;
    private decimal discountQuantitySum;
    private decimal discountAmountSum;

    /// <summary>
    /// Header figures taken from Item1 and Item2 of the summary query.
    /// </summary>
    private int totalOrderCount;
    private decimal totalOrderAmount;

    private List<BusinessDayReportCategoryItem> categoryItems;
    private List<BusinessDayReportPayItem> payItems;
    private List<BusinessDayReportDiscountItem> discountItems;

    /// <summary>
    /// True while DoQuery runs; BuildTable then hides the body rows and shows the spinner overlay.
    /// </summary>
    private bool isLoading;

    public ReportBusinessDay()
    {
        //初始化起始时间范围
        beginTime = DateTime.Now.Date;
        // Defaults to the whole current day: for example, 00:00:00 to 23:59:59 of today, since
        // midnight of the next day minus one second is the end.
        endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

        // Each name from ShowNames becomes an option; a name that parses back to the enum gets its
        // numeric value as text, and one that does not gets "-1", the same value as the "all"
        // option.
        postWays = typeof(PostWay).ShowNames().Select(t => new SelectedItem
        {
            Text = t.ToStr(),
            Value = (Enum.TryParse(t, out PostWay postWayEnum) ? ((int)postWayEnum).ToString() : "-1")
        }).ToList();
        orderSources = typeof(OrderSource).ShowNames().Select(t => new SelectedItem
        {
            Text = t.ToStr(),
            Value = (Enum.TryParse(t, out OrderSource orderSourceEnum) ? ((int)orderSourceEnum).ToString() : "-1")
        }).ToList();
        orderStatuses = typeof(OrderStatus).ShowNames().Select(t => new SelectedItem
        {
            Text = t.ToStr(),
            Value = (Enum.TryParse(t, out OrderStatus orderStatusEnum) ? ((int)orderStatusEnum).ToString() : "-1")
        }).ToList();

        // Start on the "all" options, which OnInitializedAsync inserts later.
        postWay = "-1";
        orderSource = "-1";
        orderStatus = "-1";
        cashier = "";
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The Layout component receives two fragments: a Header with a back link to report-index,
        // and Main built by BuildMain.
        builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenComponent<GoBackNav>(2);
            header.AddAttribute(3, "Url", "report-index");
            header.AddAttribute(4, "Title", "营业日报");
            header.CloseComponent();
        }));
        builder.AddAttribute(5, "Main", (RenderFragment)BuildMain);
        builder.CloseComponent();
    }

    /// <summary>
    /// 页面主体
    /// </summary>
    private void BuildMain(RenderTreeBuilder builder)
    {
        // Sequence numbers run upward through the whole page, and each helper call is given a base
        // value that leaves room for its fixed offsets, so no two frames under one parent share a
        // number.
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-main");
        builder.AddAttribute(8, ScopeId);

        //查询条件
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "search-wrap");
        builder.AddAttribute(11, ScopeId);
        builder.OpenComponent<Row>(12);
        builder.AddAttribute(13, "ItemsPerRow", ItemsPerRow.Four);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)BuildSearchFields);
        builder.CloseComponent();
        builder.CloseElement();
        // Sequences 15 to 66 belong to BuildSearchFields and the helpers it calls, so this block
        // continues at 67.
        builder.AddMarkupContent(67, Separator);

        //汇总
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "order-row");
        builder.AddAttribute(70, ScopeId);
        builder.OpenComponent<Row>(71);
        builder.AddAttribute(72, "ItemsPerRow", ItemsPerRow.One);
        builder.AddAttribute(73, "ChildContent", (RenderFragment)(row =>
        {
            // BuildSummaryColumn uses offsets 0 to 7, so the first column takes 74 to 81, the
            // separator takes 82, and the second column starts at 83 and ends at 90.
            BuildSummaryColumn(row, 74, "营业收入", totalOrderAmount);
            row.AddMarkupContent(82, Separator);
            BuildSummaryColumn(row, 83, "总订单数", totalOrderCount);
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(91, Separator);

        //明细
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "table-row");
        builder.AddAttribute(94, ScopeId);
        builder.OpenComponent<Row>(95);
        builder.AddAttribute(96, "ItemsPerRow", ItemsPerRow.Two);
        builder.AddAttribute(97, "ChildContent", (RenderFragment)(row =>
        {
            // BuildTable uses offsets 0 to 55, so the category table takes 98 to 153, the payment
            // table 155 to 210 and the promotion table 212 to 267, with separators at 154 and 211.
            BuildTable(row, 98, "品类", "数量", "实收金额", categoryItems,
                c => c.CategoryName, c => c.Quantity, c => c.TotalReceivableAmonut, c => c.Rate,
                categoryQuantitySum, categoryAmountSum, "数据加载中....");
            row.AddMarkupContent(154, Separator);
            BuildTable(row, 155, "支付方式", "笔数", "金额", payItems,
                p => p.Name, p => p.TotalCount, p => p.PaidAmount, p => p.Rate,
                payQuantitySum, payAmountSum, "数据加载中...");
            row.AddMarkupContent(211, Separator);
            BuildTable(row, 212, "促销方式", "数量", "优惠金额", discountItems,
                d => ((PromotionType)d.PromotionType.ToInt()).ToString(), d => d.TotalCount, d => d.DiscountAmount, d => d.Rate,
                discountQuantitySum, discountAmountSum, "数据加载中...");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 查询条件输入项
    /// </summary>
    private void BuildSearchFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Row>(15);
        // The time range spans two of the four slots per row.
        builder.AddAttribute(16, "ColSpan", (int?)2);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildTimeRange);
        builder.CloseComponent();
        builder.AddMarkupContent(29, Separator);
        // BuildSelect takes five sequences, so the selects start at 30, 36, 42 and 48, with
        // separators at 35, 41, 47 and 53. Each select gets a setter lambda for ValueChanged and a
        // getter expression for ValueExpression on the same field, which gives two-way binding.
        BuildSelect(builder, 30, cashiers, cashier, value => cashier = value, () => cashier);
        builder.AddMarkupContent(35, Separator);
        BuildSelect(builder, 36, postWays, postWay, value => postWay = value, () => postWay);
        builder.AddMarkupContent(41, Separator);
        BuildSelect(builder, 42, orderStatuses, orderStatus, value => orderStatus = value, () => orderStatus);
        builder.AddMarkupContent(47, Separator);
        BuildSelect(builder, 48, orderSources, orderSource, value => orderSource = value, () => orderSource);
        builder.AddMarkupContent(53, Separator);

        // Free-text order-number filter, bound to tradeNo in the same way as the selects.
        builder.OpenComponent<BootstrapInput<string>>(54);
        builder.AddAttribute(55, "PlaceHolder", "单号");
        builder.AddAttribute(56, "Value", tradeNo);
        builder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => tradeNo = value));
        builder.AddAttribute(58, "ValueExpression", (Expression<Func<string>>)(() => tradeNo));
        builder.CloseComponent();
        builder.AddMarkupContent(59, Separator);

        builder.OpenComponent<BootstrapBlazor.Components.Button>(60);
        builder.AddAttribute(61, "style", "width:6.25rem");
        builder.AddAttribute(62, "Color", BootstrapBlazor.Components.Color.Primary);
        builder.AddAttribute(63, "IsAsync", true);
        // Runs the same DoQuery as initial load, with whatever filters are current; IsAsync lets
        // the button show that the task is in progress.
        builder.AddAttribute(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(66, "搜索")));
        builder.CloseComponent();
    }

    /// <summary>
    /// 起止时间
    /// </summary>
    private void BuildTimeRange(RenderTreeBuilder builder)
    {
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "f-r-c-c");
        builder.AddAttribute(20, ScopeId);
        // BuildDateTimePicker uses offsets 0 to 2, so the pickers take 21 to 23 and 26 to 28,
        // around the markup at 24 and 25.
        BuildDateTimePicker(builder, 21, beginTime, value => beginTime = value);
        builder.AddMarkupContent(24, Separator);
        builder.AddMarkupContent(25, "<div style=\"margin: 0 0.625rem;\" b-u5c2bhytx3>至</div>\r\n");
        BuildDateTimePicker(builder, 26, endTime, value => endTime = value);
        builder.CloseElement();
    }

    /// <summary>
    /// One-way value plus a ValueChanged callback that writes back through setValue; no
    /// ValueExpression is passed, unlike BuildSelect.
    /// </summary>
    private void BuildDateTimePicker(RenderTreeBuilder builder, int sequence, DateTime value, Action<DateTime> setValue)
    {
        builder.OpenComponent<DateTimePickerComp>(sequence);
        builder.AddAttribute(sequence + 1, "Value", value);
        builder.AddAttribute(sequence + 2, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, setValue));
        builder.CloseComponent();
    }

    private void BuildSelect(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem> items, string value,
        Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenComponent<Select<string>>(sequence);
        builder.AddAttribute(sequence + 1, "Items", items);
        builder.AddAttribute(sequence + 2, "Value", value);
        builder.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// One labeled figure; the value is written with AddContent, so it appears in its default
    /// string form rather than the two-decimal form used in table footers.
    /// </summary>
    private static void BuildSummaryColumn(RenderTreeBuilder builder, int sequence, string title, object value)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "order-col");
        builder.AddAttribute(sequence + 2, ScopeId);
        builder.AddMarkupContent(sequence + 3, $"<span class=\"title\" b-u5c2bhytx3>{title}</span>\r\n");
        builder.OpenElement(sequence + 4, "span");
        builder.AddAttribute(sequence + 5, "class", "amount");
        builder.AddAttribute(sequence + 6, ScopeId);
        builder.AddContent(sequence + 7, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 明细表格
    /// </summary>
    private void BuildTable<T>(RenderTreeBuilder builder, int sequence,
        string nameTitle, string countTitle, string amountTitle, List<T> items,
        Func<T, string> name, Func<T, object> count, Func<T, object> amount, Func<T, string> rate,
        decimal quantitySum, decimal amountSum, string loadingText)
    {
        // Generic detail table: the caller supplies column titles, the item list, selectors for
        // the name, count, amount and rate cells, the two footer totals and the loading message.
        // The table sits inside two wrapper divs, and the loader overlay is a sibling of the table
        // inside the inner wrapper.
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "table-col");
        builder.AddAttribute(sequence + 2, ScopeId);
        builder.OpenElement(sequence + 3, "div");
        builder.AddAttribute(sequence + 4, "class", "m-table-container");
        builder.AddAttribute(sequence + 5, ScopeId);
        builder.OpenElement(sequence + 6, "div");
        builder.AddAttribute(sequence + 7, "class", "m-table-inner");
        builder.AddAttribute(sequence + 8, ScopeId);
        builder.OpenElement(sequence + 9, "table");
        builder.AddAttribute(sequence + 10, ScopeId);
        builder.AddMarkupContent(sequence + 11, ColGroupMarkup);
        builder.AddMarkupContent(sequence + 12,
            "<thead b-u5c2bhytx3><tr b-u5c2bhytx3><th b-u5c2bhytx3>行号</th>\r\n" +
            $"<th b-u5c2bhytx3>{nameTitle}</th>\r\n" +
            $"<th b-u5c2bhytx3>{countTitle}</th>\r\n" +
            $"<th b-u5c2bhytx3>{amountTitle}</th>\r\n" +
            "<th b-u5c2bhytx3>占比</th></tr></thead>\r\n");

        builder.OpenElement(sequence + 13, "tbody");
        builder.AddAttribute(sequence + 14, ScopeId);
        // Body rows appear only when loading has finished and the list has items; when the list is
        // empty or null, the body is empty but the footer still renders.
        if (!isLoading && !items.IsNullOrEmpty())
        {
            // Row numbers start at 1 for each table and go up by one per item; every row reuses
            // the same sequence numbers, as repeated content in a loop does.
            var rowNumber = 1;
            foreach (var item in items)
            {
                builder.OpenElement(sequence + 15, "tr");
                builder.AddAttribute(sequence + 16, ScopeId);
                BuildCell(builder, sequence + 17, rowNumber++);
                builder.AddMarkupContent(sequence + 20, Separator);
                BuildCell(builder, sequence + 21, name(item));
                builder.AddMarkupContent(sequence + 24, Separator);
                BuildCell(builder, sequence + 25, count(item));
                builder.AddMarkupContent(sequence + 28, Separator);
                BuildCell(builder, sequence + 29, amount(item));
                builder.AddMarkupContent(sequence + 32, Separator);
                BuildCell(builder, sequence + 33, rate(item));
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(sequence + 36, Separator);

        //合计
        builder.OpenElement(sequence + 37, "tfoot");
        builder.AddAttribute(sequence + 38, ScopeId);
        builder.OpenElement(sequence + 39, "tr");
        builder.AddAttribute(sequence + 40, ScopeId);
        builder.AddMarkupContent(sequence + 41, "<td b-u5c2bhytx3>合计</td>\r\n<td b-u5c2bhytx3></td>\r\n");
        // Totals are formatted with two decimals, even when the count column holds whole numbers.
        BuildCell(builder, sequence + 42, quantitySum.ToFixedStr(2));
        builder.AddMarkupContent(sequence + 45, Separator);
        BuildCell(builder, sequence + 46, amountSum.ToFixedStr(2));
        builder.AddMarkupContent(sequence + 49, "\r\n<td b-u5c2bhytx3></td>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // The loader is drawn after the table inside the same wrapper, at sequences 50 to 55, and
        // it shows only the caller's loading text.
        if (isLoading)
        {
            builder.OpenElement(sequence + 50, "div");
            builder.AddAttribute(sequence + 51, "class", "m-table-loader");
            builder.AddAttribute(sequence + 52, ScopeId);
            builder.OpenComponent<Spinner>(sequence + 53);
            builder.CloseComponent();
            builder.AddMarkupContent(sequence + 54, Separator);
            builder.AddMarkupContent(sequence + 55, $"<span b-u5c2bhytx3>{loadingText}</span>");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Each cell uses three sequences, which is why BuildTable advances by 4 between cells, leaving
    /// one for the separator.
    /// </summary>
    private static void BuildCell(RenderTreeBuilder builder, int sequence, object content)
    {
        builder.OpenElement(sequence, "td");
        builder.AddAttribute(sequence + 1, ScopeId);
        builder.AddContent(sequence + 2, content);
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Cashier options use the cashier's Name as text and No as value, and are read from the
        // cache at initialization only.
        cashiers = BusinessDataCache.Cache.GetAllCashier().Select(t => new SelectedItem
        {
            Text = t.Name,
            Value = t.No
        }).ToList();
        // Each "all" option goes in at index 0 of the lists built in the constructor, so each is
        // the first choice; the values it matches ("" for cashier and "-1" for the rest) are the
        // field defaults.
        cashiers.Insert(0, new SelectedItem { Text = "全部收银员", Value = "" });

        //插入默认全部下拉列表项
        postWays.Insert(0, new SelectedItem { Text = "全部配送方式", Value = "-1" });
        orderSources.Insert(0, new SelectedItem { Text = "全部订单来源", Value = "-1" });
        orderStatuses.Insert(0, new SelectedItem { Text = "全部状态", Value = "-1" });

        await base.OnInitializedAsync();

        // The first load runs only after the option lists are complete and the base initialization
        // has finished.
        await DoQuery();
    }

    /// <summary>
    /// A new parameter object is built for each call, so the summary query and all three detail
    /// queries inside one DoQuery each read the fields at the moment they start.
    /// </summary>
    private QueryBusinessDayParam CreateQueryParam()
    {
        return new()
        {
            beginTime = beginTime,
            endTime = endTime,
            postWay = postWay,
            orderStatus = orderStatus,
            orderSource = orderSource,
            cashier = cashier,
            tradeNo = tradeNo
        };
    }

    /// <summary>
    /// 查询汇总
    /// </summary>
    private Task DoQuery()
    {
        // Sets the flag and re-renders first, so the tables show the spinner while the queries are
        // running.
        isLoading = true;
        StateHasChanged();

        // BasePage's Invoke receives the query body and a finallyAction; the finallyAction clears
        // the loading flag, requests a re-render, and then calls the JavaScript function
        // initTable.
        return Invoke(
            func: async () =>
            {
                // Item1 of the summary result is the order amount and Item2 is the order count.
                var result = await ReportBusiness.Instance.QueryBusinessDaySummary(CreateQueryParam());
                totalOrderAmount = result.Item1;
                totalOrderCount = result.Item2;

                //商品
                await OnItemQuery();
                //支付
                await OnPayQuery();
                //优惠
                await OnDiscountQuery();
            },
            finallyAction: async () =>
            {
                isLoading = false;
                StateHasChanged();

                await JSRuntime.InvokeVoidAsync("initTable");
            });
    }

    /// <summary>
    /// 查询商品品类明细
    /// </summary>
    private async Task OnItemQuery()
    {
        // Every detail query receives the arguments 1 and 1000 along with the current filters.
        var result = await ReportBusiness.Instance.QueryBusinessDayCateogrySummary(1, 1000, CreateQueryParam());
        categoryItems = result.Item1;
        // A null Item2 leaves both footer totals at 0 instead of keeping the previous values.
        categoryQuantitySum = result.Item2?.Count ?? 0;
        categoryAmountSum = result.Item2?.Total ?? 0;
    }

    /// <summary>
    /// 查询支付方式明细
    /// </summary>
    private async Task OnPayQuery()
    {
        // Same pattern as OnItemQuery: list from Item1, count and total from Item2 with 0 as the
        // fallback.
        var result = await ReportBusiness.Instance.QueryBusinessDayPaySummary(1, 1000, CreateQueryParam());
        payItems = result.Item1;
        payQuantitySum = result.Item2?.Count ?? 0;
        payAmountSum = result.Item2?.Total ?? 0;
    }

    /// <summary>
    /// 查询优惠方式明细
    /// </summary>
    private async Task OnDiscountQuery()
    {
        // Same pattern again; the promotion type in each item is turned into a name only when the
        // table renders.
        var result = await ReportBusiness.Instance.QueryBusinessDayPromotionSummary(1, 1000, CreateQueryParam());
        discountItems = result.Item1;
        discountQuantitySum = result.Item2?.Count ?? 0;
        discountAmountSum = result.Item2?.Total ?? 0;
    }
}
