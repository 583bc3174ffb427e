/*
 * Shows a page of past shift handover slips, filtered by date range, cashier and slip number, and
 * the full reconciliation of the slip the user picks. OnInitializedAsync reads from the cached
 * global config which optional report sections are switched on, builds the cashier picker and runs
 * the first query. QueryData loads one page through ReportBusiness into listData and pageCount.
 * Clicking a row calls OnItemSelected, which fetches the slip's detail into ticketDetail and
 * copies its pay lists onto currentSelected; PrintTicket reprints that selected slip. The markup
 * is built by hand in BuildRenderTree and the Render* helpers, which wrap repeated parts in
 * regions so each helper can number its frames from zero.
 */
using BootstrapBlazor.Components;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

[Route("/report-shiftrecord")]
public class ReportShiftRecord : BasePage
{
    #region 界面查询条件

    /// <summary>
    /// The default range covers today only: from midnight to one second before the next midnight,
    /// e.g. 00:00:00 to 23:59:59 of the current day.
    /// </summary>
    private DateTime beginTime = DateTime.Now.Date;
    private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
    /// <summary>
    /// Options for the cashier Select, filled in OnInitializedAsync: a leading all-cashiers entry,
    /// then one entry per cached cashier with the name shown and the cashier number as the value.
    /// </summary>
    private IList<SelectedItem> cashiers;

    protected override async Task OnInitializedAsync()
    {
        #region 交班单项目是否启用
        // The config value is JSON for a ShiftOverTicket whose *Enable flags decide which optional
        // sections RenderDetail shows.
        var shiftOverValuesString = BusinessDataCache.Cache.GlobalConfigStringValue("shiftover_option_parameter");
        shiftOverValues = JsonUtils.Deserialize<ShiftOverTicket>(shiftOverValuesString);
        // When the setting is missing or deserializes to null, these defaults apply: the
        // online/offline, card recharge and member small-change sections are on, and the product,
        // category, sale-style and discount sections are off.
        if (shiftOverValues == null)
        {
            shiftOverValues = new ShiftOverTicket();
            shiftOverValues.SaleProductPayEnable = false;
            shiftOverValues.ProductCategoryPayEnable = false;
            shiftOverValues.SaleStylePayEnable = false;
            shiftOverValues.LinePayEnable = true;
            shiftOverValues.CardPayEnable = true;
            shiftOverValues.OrderDiscountPayEnable = false;
            shiftOverValues.SmallChangeAmountEnable = true;
        }
        #endregion

        cashiers = BusinessDataCache.Cache.GetAllCashier()
                   .Select(t => new SelectedItem()
                   {
                       Text = t.Name,
                       Value = t.No
                   })
                   .ToList();
        // The all-cashiers entry has an empty value, matching cashier's initial "", so the picker
        // starts on it.
        cashiers.Insert(0, new SelectedItem()
        {
            Text = "全部收银员",
            Value = ""
        });
        await base.OnInitializedAsync();

        // The first page is loaded after base initialization has been awaited, so the page opens
        // with today's shifts already queried.
        await DoQuery();
    }

    /// <summary>
    /// Filter values bound from the search bar. They are read only when a query runs, so editing
    /// them does not reload the list by itself.
    /// </summary>
    private string cashier = "";
    private string shiftNo;


    /// <summary>
    /// listData holds the current page of slips. currentSelected is the clicked row and
    /// ticketDetail is its fetched detail; QueryData resets both whenever a page is loaded.
    /// </summary>
    private List<ShiftOverTicket> listData = new List<ShiftOverTicket>();
    private ShiftOverTicket? currentSelected = null;
    private ShiftTicketReportDetail ticketDetail = null;

    /// <summary>
    /// Section switches set in OnInitializedAsync. RenderDetail reads them on every render that has
    /// a detail.
    /// </summary>
    private ShiftOverTicket shiftOverValues;
    #endregion

    #region 数据分页加载相关


    /// <summary>
    /// pageCount comes from the last query's total. pageIndex is 1-based and drives both the query
    /// and the row numbers in RenderTable.
    /// </summary>
    private int pageCount = 1;
    private int pageIndex = 1;
    private int pageSize = 30;
    /// <summary>
    /// While this is true, RenderTable leaves the table body empty and shows the spinner instead.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// Loads one page of slips. A page number of zero or less keeps the current pageIndex, so the
    /// same page is queried again.
    /// </summary>
    private Task QueryData(int page)
    {
        if (page > 0)
            pageIndex = page;
        isLoading = true;
        // Rendering once before the awaited query shows the spinner and empties the table while
        // the data loads.
        StateHasChanged();
        return Invoke(async () =>
        {
            // A selection from the previous page is dropped so that the detail panel does not show
            // a slip that may no longer be in the list.
            currentSelected = null;
            ticketDetail = null;
            // 获取数据
            var res = await ReportBusiness.Instance.QueryShiftTickets(
                pageIndex, pageSize,
                beginTime, endTime, cashier, shiftNo);
            // Item1 is the page of slips and Item2 is the total count across all pages. The page
            // count is rounded up: e.g. 61 matching slips with pageSize 30 gives ceiling(2.033) =
            // 3 pages, and no matches gives 0.
            listData = res.Item1;
            // 获取分页页数
            pageCount = (int)Math.Ceiling((decimal)res.Item2 * 1 / pageSize);
        }, null, async () =>
        {
            // The callback passed last to Invoke ends the loading state, re-renders and then calls
            // the JavaScript initTable function for the rebuilt table.
            isLoading = false;
            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        });
    }


    /// <summary>
    /// Both the search button and the initial load restart at page 1, because changed filters may
    /// leave fewer pages than the current index.
    /// </summary>
    private Task DoQuery()
    {
        return QueryData(1);
    }

    #endregion

    /// <summary>
    /// Ignores a null item. Otherwise it marks the item selected at once and fetches its detail by
    /// slip Id and ShiftId. The row highlight in RenderTable follows currentSelected.Id.
    /// </summary>
    private Task OnItemSelected(ShiftOverTicket item)
    {
        if (item != null)
        {
            return Invoke(async () =>
            {
                currentSelected = item;
                // 查询详情
                var detail = await ReportBusiness.Instance.QueryShiftTicketDetail(item.Id, item.ShiftId);
                ticketDetail = detail;
                // The shift's pay-mode list (收款对账), the sale and refund pay lists and the cash
                // detail are copied onto the selected list item. PrintTicket prints
                // currentSelected, so the reprinted slip includes them only after the item has
                // been selected here.
                currentSelected.Pays = ticketDetail.shiftPayList;
                currentSelected.SalePays = ticketDetail.PayList;
                currentSelected.RefundPays = ticketDetail.ReturnPayList;
                currentSelected.TicketCash = ticketDetail.cashDetail;
                StateHasChanged();
            });
        }
        return Task.CompletedTask;
    }


    /// <summary>
    /// Reprints the currently selected slip under the reprint title. It does nothing when no slip
    /// is selected, and only a successful print is confirmed with a message.
    /// </summary>
    private async Task PrintTicket()
    {
        if (currentSelected != null)
        {
            // 获取打印标题
            var title = "交班单-补打";
            // 打印交班单打印转发
            var success = await PrintHelper.PrintShiftTicket(title, currentSelected);
            if (success)
            {
                await AlertDialog.ShowInfoMessage("打印成功！");
            }
        }
    }

    #region 页面布局

    /// <summary>
    /// A valueless attribute added to every element and markup fragment, so the component's
    /// isolated CSS rules, which target this scope attribute, still match the hand-built markup.
    /// </summary>
    private const string CssScope = "b-02mafndml0";

    /// <summary>
    /// Column titles for the list, in the same order as the eleven RenderCell calls per row in
    /// RenderTable; adding a column means changing both.
    /// </summary>
    private static readonly string[] TableHeaders =
    {
        "行号", "单号", "员工编号", "员工名称", "开始时间", "首单时间",
        "尾单时间", "交班时间", "总金额", "盲交金额", "备用金"
    };

    /// <summary>
    /// Wraps the page in Layout. The header is a back navigation that returns to report-index, and
    /// RenderMain supplies the main content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Layout>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenComponent<GoBackNav>(2);
            header.AddAttribute(3, "Url", "report-index");
            header.AddAttribute(4, "Title", "交班记录");
            header.CloseComponent();
        }));
        builder.AddAttribute(5, "Main", (RenderFragment)RenderMain);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out two blocks: the search bar in a four-per-row Row, then the detail panel and slip
    /// table in a three-per-row Row.
    /// </summary>
    private void RenderMain(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-main");
        builder.AddAttribute(2, CssScope);

        // 查询条件
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-wrap");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderSearchBar);
        builder.CloseComponent();
        builder.CloseElement();

        // 详情与列表
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "main-container");
        builder.AddAttribute(11, CssScope);
        builder.OpenComponent<Row>(12);
        builder.AddAttribute(13, "ItemsPerRow", ItemsPerRow.Three);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The date range pickers span two of the four columns; the cashier Select, slip number input
    /// and search button take one column each.
    /// </summary>
    private void RenderSearchBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Row>(0);
        builder.AddAttribute(1, "ColSpan", 2);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(range =>
        {
            range.OpenElement(3, "div");
            range.AddAttribute(4, "class", "f-r-c-c");
            range.AddAttribute(5, CssScope);
            range.OpenComponent<DateTimePickerComp>(6);
            range.AddAttribute(7, "Value", beginTime);
            // ValueChanged only stores the picked date. The query uses it when the search button
            // is pressed.
            range.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
            range.CloseComponent();
            range.AddMarkupContent(9, $"<div style=\"margin: 0 0.625rem;\" {CssScope}>至</div>");
            range.OpenComponent<DateTimePickerComp>(10);
            range.AddAttribute(11, "Value", endTime);
            range.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
            range.CloseComponent();
            range.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Select<string>>(13);
        builder.AddAttribute(14, "Items", (IEnumerable<SelectedItem>)cashiers);
        builder.AddAttribute(15, "Value", cashier);
        builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cashier = value));
        // ValueExpression names the bound field for the component. It completes the
        // Value/ValueChanged pair that @bind-Value would otherwise generate.
        builder.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => cashier));
        builder.CloseComponent();

        builder.OpenComponent<BootstrapInput<string>>(18);
        builder.AddAttribute(19, "PlaceHolder", "交班单号");
        builder.AddAttribute(20, "Value", shiftNo);
        builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => shiftNo = value));
        builder.AddAttribute(22, "ValueExpression", (Expression<Func<string>>)(() => shiftNo));
        builder.CloseComponent();

        builder.OpenComponent<Button>(23);
        builder.AddAttribute(24, "style", "width:6.25rem");
        builder.AddAttribute(25, "IsAsync", true);
        // The click runs DoQuery, which restarts at page 1 with the current filter values.
        builder.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQuery)));
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(28, "搜索")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The detail container is always emitted so the layout keeps its column. Its content appears
    /// only after a row has been selected and its detail fetched, and the region lets RenderDetail
    /// number its frames from zero.
    /// </summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "table-details");
        builder.AddAttribute(2, CssScope);
        if (ticketDetail != null)
        {
            builder.OpenRegion(3);
            RenderDetail(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();

        // The table takes all three columns of the Row.
        builder.OpenComponent<Row>(4);
        builder.AddAttribute(5, "ColSpan", 3);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the selected slip's reconciliation from ticketDetail. The shift header, pay-mode
    /// totals and cash breakdown are always shown; each optional section appears only when its flag
    /// in shiftOverValues is on. The memo and the reprint button come last.
    /// </summary>
    private void RenderDetail(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "overflow-y:scroll;height:100%;");
        builder.AddAttribute(2, CssScope);

        var shift = ticketDetail.shift;
        RenderLine(builder, 3, "上机时间:", shift.DatetimeBegin);
        RenderLine(builder, 4, "交班时间:", shift.DatetimeShift);
        RenderLine(builder, 5, "pos机号:", shift.PosNo);
        RenderLine(builder, 6, "门店:", shift.StoreNo);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, CssScope);
        builder.AddMarkupContent(9, "收银员:");
        builder.AddContent(10, shift.WorkNo);
        builder.AddContent(11, "|");
        builder.AddContent(12, shift.WorkName);
        builder.CloseElement();

        // 收款对账
        RenderSectionTitle(builder, 13, "收款对账");
        RenderHeaderRow(builder, 14, "收款方式", "笔数", "收款金额");
        var shiftPays = ticketDetail.shiftPayList;
        // An empty or null list shows a no-data row instead of rows and a total.
        if (IEnumerableExtend.IsNullOrEmpty(shiftPays))
        {
            RenderNoData(builder, 15);
        }
        else
        {
            foreach (var pay in shiftPays)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "row g-3 form-inline");
                builder.AddAttribute(18, CssScope);
                RenderCells(builder, 19, pay.PayModeName, pay.Quantity, pay.Amount);
                builder.CloseElement();
            }
            // Totals are summed here from the rows rather than read from the slip, e.g. pay modes
            // with 3 and 2 transactions give a quantity total of 5.
            RenderTotalRow(builder, 20, shiftPays.Sum(t => t.Quantity), shiftPays.Sum(t => t.Amount));
        }

        // 现金收支明细
        RenderSectionTitle(builder, 21, "现金收支明细");
        var cash = ticketDetail.cashDetail;
        RenderLine(builder, 22, "消费现金收入:", cash.ConsumeCash);
        RenderLine(builder, 23, "会员零钱存入:", cash.SmallChangeAmount);
        RenderLine(builder, 24, "储值卡现金充值:", cash.CardRechargeCash);
        RenderLine(builder, 25, "购买plus会员现金:", cash.PlusCashRecharge);
        RenderLine(builder, 26, "计次项目现金充值:", cash.TimesCashRecharge);
        RenderLine(builder, 27, "购买礼品卡现金:", cash.GiftCardSaleCash);
        RenderLine(builder, 28, "杂项现金收入:", cash.NoTransCashIn);
        RenderLine(builder, 29, "消费现金退款:", cash.ConsumeCashRefund);
        RenderLine(builder, 30, "储值现金退款:", cash.CardCashRefund);
        RenderLine(builder, 31, "杂项现金支出:", cash.NoTransCashOut);
        RenderLine(builder, 32, "备用金:", cash.Imprest);
        RenderLine(builder, 33, "应上交现金:", cash.TotalCash);

        // 商品对账
        if (shiftOverValues.SaleProductPayEnable)
        {
            RenderSectionTitle(builder, 34, "商品对账");
            RenderHeaderRow(builder, 35, "品名", "数量", "金额");
            // These sections arrive as untyped dictionaries. The cast requires a
            // List<Dictionary<string, object>>, and each row must carry the keys read below.
            // ObjectExtend.ToDecimal turns the boxed values into numbers for the totals.
            var saleProducts = (List<Dictionary<string, object>>)ticketDetail.saleProductList;
            if (IEnumerableExtend.IsNullOrEmpty(saleProducts))
            {
                RenderNoData(builder, 36);
            }
            else
            {
                decimal totalQuantity = 0;
                decimal totalAmount = 0;
                foreach (var product in saleProducts)
                {
                    RenderCells(builder, 37, product["displayName"], product["quantity"], product["totalReceivableAmount"]);
                    totalQuantity += ObjectExtend.ToDecimal(product["quantity"]);
                    totalAmount += ObjectExtend.ToDecimal(product["totalReceivableAmount"]);
                }
                RenderTotalRow(builder, 38, totalQuantity, totalAmount);
            }
        }

        // 类别-大类对账
        if (shiftOverValues.ProductCategoryPayEnable)
        {
            RenderSectionTitle(builder, 39, "类别-大类对账");
            RenderHeaderRow(builder, 40, "类别名称", "数量", "金额");
            var categories = (List<Dictionary<string, object>>)ticketDetail.productCategoryList;
            if (IEnumerableExtend.IsNullOrEmpty(categories))
            {
                RenderNoData(builder, 41);
            }
            else
            {
                decimal totalQuantity = 0;
                decimal totalAmount = 0;
                foreach (var category in categories)
                {
                    RenderCells(builder, 42, category["name"], category["quantity"], category["amount"]);
                    totalQuantity += ObjectExtend.ToDecimal(category["quantity"]);
                    totalAmount += ObjectExtend.ToDecimal(category["amount"]);
                }
                RenderTotalRow(builder, 43, totalQuantity, totalAmount);
            }
        }

        // 商品销售方式对账
        if (shiftOverValues.SaleStylePayEnable)
        {
            RenderSectionTitle(builder, 44, "商品销售方式对账");
            RenderHeaderRow(builder, 45, "销售方式", "单数", "金额");
            var saleStyles = (List<Dictionary<string, object>>)ticketDetail.saleStyleList;
            if (IEnumerableExtend.IsNullOrEmpty(saleStyles))
            {
                RenderNoData(builder, 46);
            }
            else
            {
                // Only an amount total is shown here; the quantity cell of the total row is left
                // empty.
                decimal totalAmount = 0;
                foreach (var style in saleStyles)
                {
                    RenderCells(builder, 47, style["saleType"], style["quantity"], style["amount"]);
                    totalAmount += ObjectExtend.ToDecimal(style["amount"]);
                }
                RenderTotalRow(builder, 48, null, totalAmount);
            }
        }

        // 线上-线下对账
        if (shiftOverValues.LinePayEnable)
        {
            RenderSectionTitle(builder, 49, "线上-线下对账");
            RenderHeaderRow(builder, 50, "线上收入来源", "单数", "金额");
            // Online sources come from takeoutPayList and get their own amount-only total before
            // the POS sources below.
            var takeoutPays = ticketDetail.takeoutPayList;
            if (IEnumerableExtend.IsNullOrEmpty(takeoutPays))
            {
                RenderNoData(builder, 51);
            }
            else
            {
                decimal totalAmount = 0;
                foreach (var pay in takeoutPays)
                {
                    RenderCells(builder, 52, pay.PayModeName, pay.Quantity, pay.Amount);
                    totalAmount += pay.Amount;
                }
                RenderTotalRow(builder, 53, null, totalAmount);
            }

            RenderHeaderRow(builder, 54, "pos收入来源", "单数", "金额");
            if (IEnumerableExtend.IsNullOrEmpty(ticketDetail.orderPayList))
            {
                RenderNoData(builder, 55);
            }
            else
            {
                decimal totalAmount = 0;
                // Under each POS pay mode, the first sale entry and the first refund entry with
                // the same PayModeNo are shown as indented sub-rows. The refund row's dashed
                // bottom border separates it from the next pay mode.
                foreach (var pay in ticketDetail.OrderPayList_item)
                {
                    RenderCells(builder, 56, pay.PayModeName, pay.Quantity, pay.Amount);

                    var salePay = ticketDetail.PayList?.FirstOrDefault(c => c.PayModeNo == pay.PayModeNo);
                    if (salePay != null)
                    {
                        RenderPayDetailRow(builder, 57, "销售", salePay, null);
                    }

                    var returnPay = ticketDetail.ReturnPayList?.FirstOrDefault(c => c.PayModeNo == pay.PayModeNo);
                    if (returnPay != null)
                    {
                        RenderPayDetailRow(builder, 58, "退货", returnPay, "border-bottom:dashed 0.0625rem var(--bs-border-color);");
                    }

                    // The total adds the pay-mode amounts only, not the sale and refund sub-rows.
                    totalAmount += pay.Amount;
                }
                RenderTotalRow(builder, 59, null, totalAmount);
            }
        }

        // 会员零钱对账
        if (shiftOverValues.SmallChangeAmountEnable)
        {
            RenderSectionTitle(builder, 60, "会员零钱对账");
            RenderHeaderRow(builder, 61, "会员零钱存入", "单数", "金额");
            // Member small change and the two recharge lists share RenderPayList, which shows
            // either a no-data row or the rows plus a summed total.
            RenderPayList(builder, 62, ticketDetail.smallChangeAmountList);
        }

        // 充值收款对账
        if (shiftOverValues.CardPayEnable)
        {
            RenderSectionTitle(builder, 63, "充值收款对账");
            RenderHeaderRow(builder, 64, "会员余额充值", "单数", "金额");
            RenderPayList(builder, 65, ticketDetail.cardPayList);
            RenderHeaderRow(builder, 66, "购买plus会员", "单数", "金额");
            RenderPayList(builder, 67, ticketDetail.plusPayList);
        }

        // 优惠汇总
        if (shiftOverValues.OrderDiscountPayEnable)
        {
            RenderSectionTitle(builder, 68, "优惠汇总");
            RenderHeaderRow(builder, 69, "优惠方式", "单数", "金额");
            var discounts = (List<Dictionary<string, object>>)ticketDetail.orderDiscountList;
            if (IEnumerableExtend.IsNullOrEmpty(discounts))
            {
                RenderNoData(builder, 70);
            }
            else
            {
                decimal totalQuantity = 0;
                decimal totalAmount = 0;
                foreach (var discount in discounts)
                {
                    // The discount "type" is parsed into PromotionType and shown by its first-defined enum name.
                    // A value not defined in the enum throws during rendering.
                    var promotionType = (PromotionType)Enum.Parse(typeof(PromotionType), discount["type"].ToString());
                    RenderCells(builder, 71, promotionType.ToString(), discount["quantity"], discount["amount"]);
                    totalQuantity += ObjectExtend.ToDecimal(discount["quantity"]);
                    totalAmount += ObjectExtend.ToDecimal(discount["amount"]);
                }
                RenderTotalRow(builder, 72, totalQuantity, totalAmount);
            }
        }

        // The memo closes the scrolling detail area; the reprint button below sits outside it.
        RenderLine(builder, 73, "交班备注:", shift.Memo);
        builder.CloseElement();

        // 补打
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, CssScope);
        builder.OpenComponent<Button>(76);
        // Reprinting uses currentSelected, whose pay lists OnItemSelected filled from this same
        // detail.
        builder.AddAttribute(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(PrintTicket)));
        builder.AddAttribute(78, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(79, "补打")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the slip table, a spinner overlay while loading, and the pager, which calls QueryData
    /// with the clicked page.
    /// </summary>
    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-table-wrapper");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-table-container");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-table-inner");
        builder.AddAttribute(8, CssScope);
        builder.OpenElement(9, "table");
        builder.AddAttribute(10, CssScope);
        // The header row is static, so it is emitted as one markup fragment built from
        // TableHeaders.
        builder.AddMarkupContent(11,
            $"<thead {CssScope}><tr {CssScope}>"
            + string.Concat(TableHeaders.Select(h => $"<th {CssScope}>{h}</th>"))
            + "</tr></thead>");
        builder.OpenElement(12, "tbody");
        builder.AddAttribute(13, CssScope);
        if (!isLoading)
        {
            int rowNo = 1;
            foreach (var order in listData)
            {
                builder.OpenElement(14, "tr");
                builder.AddAttribute(15, "class", currentSelected?.Id == order.Id ? "selected" : "");
                // Each row's click selects its own slip, because the lambda captures that row's
                // order.
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemSelected(order)));
                builder.AddAttribute(17, CssScope);
                // Keying rows by Id lets the diff match rows by Id across re-renders instead of by
                // position. Blazor rejects duplicate keys, so Ids within a page must be distinct.
                builder.SetKey(order.Id);
                // Row numbers continue across pages, e.g. the first row of page 3 with pageSize 30
                // is (3 - 1) * 30 + 1 = 61.
                RenderCell(builder, 18, (pageIndex - 1) * pageSize + rowNo++);
                RenderCell(builder, 19, order.No);
                RenderCell(builder, 20, order.WorkNo);
                RenderCell(builder, 21, order.WorkName);
                RenderCell(builder, 22, order.DatetimeBegin);
                RenderCell(builder, 23, order.FirstDealTime);
                RenderCell(builder, 24, order.EndDealTime);
                RenderCell(builder, 25, order.DatetimeShift);
                RenderCell(builder, 26, order.ShiftAmount);
                RenderCell(builder, 27, order.HandsMoney);
                RenderCell(builder, 28, order.Imprest);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (isLoading)
        {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-table-loader");
            builder.AddAttribute(31, CssScope);
            builder.OpenComponent<Spinner>(32);
            builder.CloseComponent();
            builder.AddMarkupContent(33, $"<span {CssScope}>数据加载中...</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenComponent<Pagination>(34);
        builder.AddAttribute(35, "PageCount", pageCount);
        builder.AddAttribute(36, "PageIndex", pageIndex);
        // QueryData receives the clicked page number, and when that number is above zero it
        // becomes the new pageIndex.
        builder.AddAttribute(37, "OnPageLinkClick", new Func<int, Task>(QueryData));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Each helper opens a region under the caller's sequence number. The frames inside can then
    /// use fixed numbers from 0 while many calls sit side by side in one parent.
    /// </summary>
    private static void RenderCell(RenderTreeBuilder builder, int sequence, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, CssScope);
        builder.AddContent(2, value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The label is inserted as raw markup and the value as encoded text; every label passed here
    /// is a fixed literal.
    /// </summary>
    private static void RenderLine(RenderTreeBuilder builder, int sequence, string label, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, CssScope);
        builder.AddMarkupContent(2, label);
        builder.AddContent(3, value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits a divider followed by the title text; the title goes in as raw markup.
    /// </summary>
    private static void RenderSectionTitle(RenderTreeBuilder builder, int sequence, string title)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Divider>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, $"<div {CssScope}>{title}</div>");
        builder.CloseRegion();
    }

    /// <summary>
    /// A single markup frame, so no region is needed. Its Bootstrap grid classes match the columns
    /// that RenderCells and RenderTotalRow produce, which keeps the headings aligned with the
    /// values.
    /// </summary>
    private static void RenderHeaderRow(RenderTreeBuilder builder, int sequence, string name, string count, string amount)
    {
        builder.AddMarkupContent(sequence,
            $"<div class=\"row g-3 form-inline\" {CssScope}>"
            + $"<div class=\"col-4\" {CssScope}>{name}</div>"
            + $"<div class=\"col-4 col-sm-2\" {CssScope}>{count}</div>"
            + $"<div class=\"col-4 col-sm-2\" {CssScope}>{amount}</div></div>");
    }

    private static void RenderNoData(RenderTreeBuilder builder, int sequence)
    {
        builder.AddMarkupContent(sequence, $"<div {CssScope}>无数据</div>");
    }

    /// <summary>
    /// Emits the three cells without a row wrapper, so the caller decides whether to wrap them in a
    /// row div.
    /// </summary>
    private static void RenderCells(RenderTreeBuilder builder, int sequence, object name, object quantity, object amount)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-4");
        builder.AddAttribute(2, CssScope);
        builder.AddContent(3, name);
        builder.CloseElement();
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-4 col-sm-2");
        builder.AddAttribute(6, CssScope);
        builder.AddContent(7, quantity);
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-4 col-sm-2");
        builder.AddAttribute(10, CssScope);
        builder.AddContent(11, amount);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Passing null for quantity leaves that cell empty, as in the amount-only totals.
    /// </summary>
    private static void RenderTotalRow(RenderTreeBuilder builder, int sequence, object quantity, object amount)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row g-3 form-inline");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<div class=\"col-4\" {CssScope}>合计：</div>");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-4 col-sm-2");
        builder.AddAttribute(6, CssScope);
        builder.AddContent(7, quantity);
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-4 col-sm-2");
        builder.AddAttribute(10, CssScope);
        builder.AddContent(11, amount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Unlike RenderCells, this passes the quantity and amount through OrderBusiness.ToRound with 0
    /// digits and shows them as strings, and it indents the label with left padding. The style
    /// attribute is added only when one is given.
    /// </summary>
    private static void RenderPayDetailRow(RenderTreeBuilder builder, int sequence, string label, ShiftOverTicketPay pay, string style)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row g-3 form-inline");
        if (style != null)
        {
            builder.AddAttribute(2, "style", style);
        }
        builder.AddAttribute(3, CssScope);
        builder.AddMarkupContent(4, $"<div style=\"padding-left:20%;\" class=\"col-4\" {CssScope}>{label}</div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "col-4 col-sm-2");
        builder.AddAttribute(7, CssScope);
        builder.AddContent(8, OrderBusiness.ToRound((decimal)pay.Quantity, 0).ToString());
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-4 col-sm-2");
        builder.AddAttribute(11, CssScope);
        builder.AddContent(12, OrderBusiness.ToRound(pay.Amount, 0).ToString());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wrapping the whole list in one region lets callers pass a single sequence number for any
    /// number of rows. Totals are summed from the list, e.g. amounts 50 and 30 give 80.
    /// </summary>
    private static void RenderPayList(RenderTreeBuilder builder, int sequence, IEnumerable<ShiftOverTicketPay> pays)
    {
        builder.OpenRegion(sequence);
        if (IEnumerableExtend.IsNullOrEmpty(pays))
        {
            RenderNoData(builder, 0);
        }
        else
        {
            foreach (var pay in pays)
            {
                RenderCells(builder, 1, pay.PayModeName, pay.Quantity, pay.Amount);
            }
            RenderTotalRow(builder, 2, pays.Sum(t => t.Quantity), pays.Sum(t => t.Amount));
        }
        builder.CloseRegion();
    }

    #endregion
}
