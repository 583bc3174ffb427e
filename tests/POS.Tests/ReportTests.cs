/*
 * Tests the POS app's reports, shift handover, deposit pickup, refund and payment flows by
 * comparing database rows, business-layer queries, server answers and rendered pages with one
 * another. Sales reach the database in two ways: CashSale builds and finishes an order directly
 * through OrderBusiness with one cash pay line "01", while Sale drives the cashier page and its
 * checkout dialog on a bUnit Screen. Every test first awaits the fixture's FirstRun, and all tests
 * share the "pos" collection's database, so whole-table queries also see other tests' sales. UI
 * steps poll with Until, and helpers such as Refund, Pick, More, Tick and Press chain steps that
 * several tests repeat.
 */
using System.Text.RegularExpressions;
using IElement = AngleSharp.Dom.IElement;
using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace POS.Tests;

/// <summary>Reports, shift over and deposits, over sales saved as the checkout saves them (OrderBusiness.OrderObjectFinished).</summary>
[Collection("pos")]
public class ReportTests(PosApp app)
{
    /// <summary>A cash sale of the given products, paid in full, finished through OrderBusiness.</summary>
    internal static Task<OrderObject> CashSale(params (string name, decimal qty)[] lines) => CashSale(0, lines);

    /// <summary>The same, with part of the first line deposited at checkout.</summary>
    static async Task<OrderObject> CashSale(decimal deposit, params (string name, decimal qty)[] lines)
    {
        var ob = OrderBusiness.Instance;
        // CreateOrderTradeNo returns a tuple whose third item is the trade number the sale is
        // saved under, which later tests search for on report pages.
        var order = ob.NewOrderObject();
        order.TradeNo = (await ob.CreateOrderTradeNo(4, true)).Item3;
        // Only a sale with a deposit binds member 8800001; plain cash sales are finished without a
        // member.
        if (deposit > 0) order.Member = await MemberBusiness.Instance.GetMember("8800001");
        foreach (var (name, qty) in lines)
        {
            // The product is matched by exact name among the products the POS may sell; First
            // throws if no product has that name.
            var item = ob.NewOrderItem(order, ProductBusiness.Instance.GetPosCanSaleProduct().First(p => p.Name == name), OrderItemJoinType.PLU);
            item.Quantity = qty;
            // Items.Count is still 0 while the first line is being built, so only that line
            // carries the deposit. For example, CashSale(1, ("可乐330ml", 3)) deposits 1 of the 3
            // bottles and leaves 2.
            item.DepositQuantity = order.Items.Count == 0 ? deposit : 0;
            order.Items.Add(item);
            OrderBusiness.Calculate(item);
        }
        // The order is calculated after every line has been added and calculated, so
        // ReceivableAmount covers all lines.
        OrderBusiness.Calculate(order);
        // Amount and PaidAmount both equal the receivable amount, so the order is paid exactly
        // with no change; Item3 of the returned tuple is the filled pay line.
        var pay = ob.OrderPaySetValue(new OrderPay { No = "01", Amount = order.ReceivableAmount, PaidAmount = order.ReceivableAmount }, order).Item3;
        order.Pays.Add(pay);
        order.PaidAmount = order.ReceivedAmount = pay.PaidAmount;
        // OrderObjectFinished returns a success flag and a message; the assertion reports that
        // message if saving fails.
        var r = await ob.OrderObjectFinished(order);
        Assert.True(r.Item1, r.Item2);
        return order;
    }

    [Fact]
    public async Task Sale_reports_and_the_store_summary_agree_with_the_sales()
    {
        await app.FirstRun;
        var sale = await CashSale(("可乐330ml", 2), ("薯片70g", 1));
        // The range runs from midnight to 23:59:59 of the same day.
        var today = new ReportSaleSummaryStoreParam { begin = DateTime.Today, end = DateTime.Today.AddDays(1).AddSeconds(-1) };
        // Single requires the store summary to have exactly one row for today.
        var store = (await ReportBusiness.Instance.QueryReportSaleSummaryStore(1, 30, today)).Single();
        // All saved order lines are read, including those from other tests, because the store
        // summary also totals them.
        var items = await OrderBusiness.Instance.Query<OrderItem>("select * from pos_order_item");
        // sales and refunds are summed apart, then together
        Assert.Equal((items.Where(i => i.Quantity >= 0).Sum(i => i.TotalReceivableAmonut), items.Sum(i => i.TotalReceivableAmonut)), (store.totalReceivableAmount, store.subAmount));
        // The store row's total quantity must equal its plain, gift and return quantities added
        // together.
        Assert.Equal(store.quantity + store.giftQuantity + store.returnQuantity, store.subQuantity);
        var brands = await ReportBusiness.Instance.QueryReportSaleSummaryBrand(1, 30, new ReportSaleSummaryBrandParam { begin = today.begin, end = today.end });
        // Item3 of the brand query is its totals row, which must match the store's sales total.
        Assert.Equal(store.totalReceivableAmount, brands.Item3.totalReceivableAmount);

        using var s = app.Open();
        // Waits until the app has reached its start page before navigating anywhere else.
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("report-salelist");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo));
        s.Nav.NavigateTo("report-salesum-index/5");
        // The subAmount is rendered through decimal.ToString inside a td, so the cell matches only
        // if the page shows the same digits.
        s.Until(() => s.Main.Markup.Contains("示例一店") && s.Main.Markup.Contains($"<td>{store.subAmount}</td>"));
        s.Nav.NavigateTo("report-productsale");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo) && s.Main.Markup.Contains("可乐330ml"));
        // 搜索 with the 优惠方式 select left at 请选择优惠方式 lists the sales, one made after the page opened too
        var later = await CashSale(("薯片70g", 1));
        // Pressing 搜索 runs the query again, and the sale saved after the page opened must then
        // appear.
        s.Click("搜索");
        s.Until(() => s.Main.Markup.Contains(later.TradeNo));
        s.Nav.NavigateTo("report-payflow-index/1");
        // Tab 1 of the pay flow report must list the first sale with the 销售 type.
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo) && s.Main.Markup.Contains("销售"));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H3_the_product_sale_report_filtered_on_sales_lists_a_sale_without_promotion()
    {
        await app.FirstRun;
        var sale = await CashSale(("薯片70g", 2));
        // The filter covers today, sales only, and no promotion, and the trade number narrows it
        // to this one sale.
        var param = new QueryProductSaleParam { startTime = DateTime.Today, endTime = DateTime.Today.AddDays(1), saleType = "销售", promotionType = PromotionType.None, tradeNo = sale.TradeNo };
        // The sale has one line, so exactly one row is expected in the Rows of Item1.
        Assert.Equal(1, (await ReportBusiness.Instance.QueryProductSale(param, 1, 30)).Item1.Rows.Count);
    }

    /// <summary>Logs in again after a shift over sent the app to the login page.</summary>
    static void LogIn(Screen s) => s.LogIn("1001", "123456");

    [Fact]
    public async Task L1_L2_H5_H10_shift_over_is_blocked_by_an_unfinished_order_then_saves_uploads_returns_to_login_asks_the_reserve_cash_and_is_listed_and_logged()
    {
        await app.FirstRun;
        // A cash sale in the open shift gives the shift cash to reconcile.
        var sale = await CashSale(("可乐330ml", 1));
        using var s = app.Open();
        // a cash return in the shift
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        // A second sale, refunded on the sales list, gives the shift a cash return; this return
        // later triggers the 是否继续交班？ warning.
        Refund(s, await CashSale(("薯片70g", 1)), 1);
        s.Nav.NavigateTo("index");
        // a network printer for the shift slip (交班单)
        using var printer = new PrintTests.Device(9100);
        // Registers the device as the printer named 交班 for the 交班单 slip.
        SettingsTests.AddNetworkPrinter(s, printer.Ip, "交班", "交班单");
        s.Nav.NavigateTo("index");
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        // an unfinished order with an item, kept as the cashier page keeps its cart (after the page has restored and saved its own empty one)
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        // The one-second pause lets the page's own save of its empty cart happen first, so that
        // save does not replace the file written below.
        Thread.Sleep(1000);
        var held = OrderBusiness.Instance.NewOrderObject();
        held.Items.Add(OrderBusiness.Instance.NewOrderItem(held, ProductBusiness.Instance.GetPosCanSaleProduct()[0], OrderItemJoinType.PLU));
        // The held order is written as the power-off order file under its id, and the next line
        // waits until LoadUnFinishedOrder returns that same id.
        OrderBusiness.Instance.WritePowerOffOrderFile(held.Id, held);
        s.Until(() => OrderBusiness.Instance.LoadUnFinishedOrder()?.Id == held.Id);
        s.Click("交班");
        s.Until(() => s.Main.Markup.Contains("订单未完成,不允许交班！"));
        // Clearing the unfinished order lets the next 交班 press get past the refusal.
        OrderBusiness.Instance.CancelUnFinishedOrder();
        // The open shift is the only shift log with status 0; after the handover its status must
        // be 1.
        var shift = (await OrderBusiness.Instance.Query<ShiftLog>("select * from pos_shift_log where status=0")).Single();
        // These are the cash ("01") pay lines of the shift's orders, including the refund's
        // negative lines, so their sum nets sales against cash paid back.
        var pays = await OrderBusiness.Instance.Query<OrderPay>("select p.* from pos_order_pay p join pos_order o on p.orderId=o.id where o.shiftId=? and p.no='01'", shift.Id);
        // pressed again while the refusal above is still closing (the press then does not open the dialog)
        s.Until(() =>
        {
            // Whenever the reconciliation dialog is not shown, 交班 is pressed again and the loop
            // waits a second before checking once more.
            if (!s.Main.Markup.Contains("收款对账")) { s.Click("交班"); Thread.Sleep(1000); }
            return s.Main.Markup.Contains("收款对账") && s.Main.Markup.Contains($"<td>{pays.Sum(p => p.PaidAmount)}</td>");
        });
        // the cash to hand in is the shift's cash (the 现金 row: sales net of the cash paid back, and 充值) and the float
        decimal Cell(string label) => decimal.Parse(s.Main.FindAll("tr").First(r => r.QuerySelector("td")?.TextContent.Trim() == label).QuerySelectorAll("td").Last().TextContent);
        // For example, 现金 of 12.00 and 备用金 of 50.00 must give 应上交现金 of 62.00.
        Assert.Equal(Cell("现金") + Cell("备用金："), Cell("应上交现金："));
        s.Click("确认交班");
        // a refund made in this shift is warned about before the shift is handed over
        s.Until(() => s.Nav.Uri.EndsWith("/login") || s.Main.Markup.Contains("是否继续交班？"));
        // If the app went straight to the login page no warning was shown; otherwise the warning
        // is confirmed.
        if (!s.Nav.Uri.EndsWith("/login")) s.Click("确认");
        // the app prints the slip and uploads before it returns to the login page itself
        s.Until(() => s.Nav.Uri.EndsWith("/login"));
        // the store asks for the reserve cash when a new shift starts
        var reserve = new LineSalesSetting { SetKey = "allow_reservefund", SetValue = "1" };
        // Adding allow_reservefund with value "1" to the cached sales settings makes the next
        // login ask for reserve cash; the finally block removes it again even if a step fails.
        BusinessDataCache.Cache.SalesSetting.Add(reserve);
        try
        {
            LogIn(s);
            s.Until(() => s.Main.Markup.Contains("备用金") && s.Main.FindAll(".num-key").Count > 0);
            // Keys 5 then 0 enter 50, which is checked against the new shift's Imprest below; the
            // 120 ms gap keeps the presses from being read as scanner input.
            foreach (var k in new[] { "5", "0" }) { Thread.Sleep(120); s.Click(() => s.Main.FindAll(".num-key").Last(x => x.TextContent.Trim() == k)); }
            s.Click("确认(Enter)");
            // Waits until the new shift has been opened.
            s.Until(() => !BusinessConsts.IsNewShift);
        }
        finally { BusinessDataCache.Cache.SalesSetting.Remove(reserve); }
        // Exactly one handover ticket must belong to the closed shift.
        var ticket = (await OrderBusiness.Instance.Query<ShiftOverTicket>("select * from pos_shiftover_ticket where shiftId=?", shift.Id)).Single();
        // Polls until the ticket's upload status becomes 1.
        s.Until(() => OrderBusiness.Instance.Query<ShiftOverTicket>("select * from pos_shiftover_ticket where id=?", ticket.Id).Result[0].UploadStatus == 1);
        Assert.Equal(1, (await OrderBusiness.Instance.Query<ShiftLog>("select * from pos_shift_log where id=?", shift.Id))[0].Status);
        // A different open shift must now exist, holding the 50 entered at login.
        var next = (await OrderBusiness.Instance.Query<ShiftLog>("select * from pos_shift_log where status=0")).Single();
        Assert.NotEqual(shift.Id, next.Id);
        Assert.Equal(50, next.Imprest);
        // the ticket is listed in the shift records, with its detail on selection
        s.Nav.NavigateTo("report-shiftrecord");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(ticket.No)));
        // Selecting the ticket's row opens its detail, which shows 收银员:.
        s.Click(() => s.Main.FindAll("tr").First(r => r.TextContent.Contains(ticket.No)));
        s.Until(() => s.Main.Markup.Contains("收银员:"));
        // its reprint lists the pay-mode rows and 合计 (收款对账) as the slip printed at 交班
        s.Click("补打");
        s.Until(() => printer.Text.Contains("交班单-补打"));
        // Text before the first 交班单-补打 holds the slip printed at 交班, and slips[1] holds the
        // reprint.
        var slips = printer.Text.Split("交班单-补打");
        // Pays takes everything from the line after 交班时间: up to 应上交现金; since . does not match a
        // newline, .*\n consumes the rest of the time line.
        string Pays(string slip) => Regex.Match(slip, "交班时间:.*\n([\\s\\S]*)应上交现金").Groups[1].Value;
        var rows = await OrderBusiness.Instance.Query<ShiftOverTicketPay>("select * from pos_shiftover_ticket_pay where ticketId=?", ticket.Id);
        // The 合计 line shows the sum of the ticket's saved pay rows with two decimals, followed by
        // a space.
        Assert.Contains($"合计：  {rows.Sum(r => r.Amount):0.00} ", Pays(slips[1]));
        Assert.Contains("现金 ", Pays(slips[1]));
        Assert.Equal(Pays(slips[0]), Pays(slips[1]));
        // each line as sent fills no more than the 48 characters of the paper
        Assert.All(slips[1].Split('\n'), l => Assert.InRange(System.Text.Encoding.GetEncoding("GBK").GetByteCount(Regex.Replace(l, "\u001b@|[\u001b\u001c]!.", "")), 0, 48));
        // Single requires exactly one printer named 交班, and it is deleted from the settings.
        await SettingBusiness.Instance.DeletePrinterItem(BusinessDataCache.Cache.PrinterItems.Single(p => p.Name == "交班"));
        // the operation log holds the shift over with its amount
        s.Nav.NavigateTo("report-log-index/2");
        // The operation log tab 2 must hold an entry giving the ticket's ShiftAmount.
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains($"执行了[交班]操作,交班金额为[{ticket.ShiftAmount}]")));
        s.Nav.NavigateTo("index");
    }

    /// <summary>Ticks the dialog's one checkbox (its script calls TriggerClick).</summary>
    static void Tick(Screen s)
    {
        // The dialog must contain one checkbox, since Find returns the first match only.
        var id = s.Main.Find(".modal-dialog input[type=checkbox]").Id;
        var box = s.Main.FindComponents<BootstrapBlazor.Components.Checkbox<bool>>().First(c => c.Instance.Id == id);
        // TriggerClick runs on the renderer's dispatcher through InvokeAsync, and Wait blocks
        // until the component has handled it.
        box.InvokeAsync(box.Instance.TriggerClick).Wait();
    }

    /// <summary>The side menu's More dialog, then one of its entries.</summary>
    static void More(Screen s, string entry)
    {
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Click(() => s.Main.FindAll(".side-item").Single(x => x.TextContent.Trim() == "更多"));
        // Entries are compared by their untrimmed text, so the entry must match exactly.
        s.Until(() => s.Main.FindAll(".list .item").Any(x => x.TextContent == entry));
        s.Click(() => s.Main.FindAll(".list .item").Single(x => x.TextContent == entry));
    }

    [Fact]
    public async Task F3_F1_part_deposited_at_checkout_then_the_rest_deposited_later_under_the_same_number_and_uploaded()
    {
        await app.FirstRun;
        // Deposits 1 of the 3 bottles at checkout, leaving 2 for the later deposit.
        var sale = await CashSale(1, ("可乐330ml", 3));
        var first = (await OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=?", sale.TradeNo)).Single();
        Assert.Equal(1, first.TotalQuantity);

        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        More(s, "新建寄存");
        s.Until(() => s.Main.FindAll("input[placeholder='小票号/手机号']").Count == 1);
        // The deposit search is run by the sale's trade number.
        s.Type(() => s.Main.Find("input[placeholder='小票号/手机号']"), sale.TradeNo);
        s.Click("查找");
        // The sale has one line, so exactly one checkbox appears in the dialog.
        s.Until(() => s.Main.Markup.Contains("订单编号：" + sale.TradeNo) && s.Main.FindAll(".modal-dialog input[type=checkbox]").Count == 1);
        Tick(s);
        // The 寄存 button stays disabled until an item is ticked.
        s.Until(() => !s.Main.FindAll("button").Single(b => b.TextContent.Trim() == "寄存").HasAttribute("disabled"));
        s.Click("寄存");
        s.Until(() => s.Main.Markup.Contains("确认寄存？"));
        s.Click("确认");
        // The second deposit reports the same deposit number as the one made at checkout.
        s.Until(() => s.Main.Markup.Contains("寄存成功，寄存单号:" + first.OrderNo));
        var deposits = await OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=?", sale.TradeNo);
        // The rows under this trade number must add up to 1 + 2 = 3.
        Assert.Equal(3, deposits.Sum(d => d.TotalQuantity));
        // Polls until both deposit rows are marked uploaded.
        s.Until(() => OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=? and uploadStatus=1", sale.TradeNo).Result.Count == 2, 60);
        var held = await new DALLALIN.RENRIRA.Android.Business.Apis.DepositOrderApi().DepositOrderInfo(first.OrderNo, "", "", "", "", 1, 50);
        // The server's record for the deposit number must hold all 3 bottles.
        Assert.Equal(3, held.Sum(i => i.DepositQuantity));
        s.Click("退出");
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task F2_H8_goods_handed_back_after_the_member_password_and_the_pickup_report_shows_them()
    {
        await app.FirstRun;
        using var s = app.Open();
        // Deposit D0001 is picked up in full.
        Pick(s, "D0001");
        s.Nav.NavigateTo("report-deposit-index");
        s.Until(() => s.Main.Markup.Contains("取货记录"));
        // The 取货记录 tab must show a row with the deposit number and the product.
        s.Click("取货记录");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("D0001") && r.TextContent.Contains("可乐330ml")));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H9_goods_deposited_in_the_second_store_and_taken_here_are_listed_as_a_cross_store_pickup()
    {
        await app.FirstRun;
        using var s = app.Open();
        Pick(s, "D0002");
        s.Nav.NavigateTo("report-deposit-crosspick");
        // Cells two to four of the row must be the deposit store, the pickup store and the deposit
        // number, in that order, and the row must also contain the product text.
        s.Until(() => s.Main.FindAll("tr").Any(r => r.QuerySelectorAll("td").Select(td => td.TextContent).Skip(1).Take(3).SequenceEqual(["示例二店", "示例一店", "D0002"]) && r.TextContent.Contains("薯片70g袋6")));
        s.Nav.NavigateTo("index");
    }

    [Fact] // the category filter of both deposit product reports (tabs 3 and 4) lists the store's categories under 全部类别
    public async Task H8_the_deposit_product_reports_offer_the_categories_in_their_category_filter()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        void Lists<TReport>(string tab) where TReport : class, Microsoft.AspNetCore.Components.IComponent
        {
            s.Nav.NavigateTo("report-deposit-index/" + tab);
            // The list patterns require exactly one report component and exactly one category tree
            // within it, and that tree's markup must contain all three labels.
            s.Until(() => s.Main.FindComponents<TReport>() is [var report]
                && report.FindComponents<BootstrapBlazor.Components.SelectTree<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data.TreeData>>() is [var tree]
                && new[] { "全部类别", "食品", "生鲜" }.All(tree.Markup.Contains));
        }
        Lists<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports.ReportDepositProductSum>("3");
        Lists<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports.ReportDepositProductQty>("4");
        s.Nav.NavigateTo("index");
    }

    /// <summary>The member's deposit of the given number found by the member's mobile, all of it taken back after the member's password.</summary>
    static void Pick(Screen s, string depositNo)
    {
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        More(s, "寄存取货");
        s.Until(() => s.Main.FindAll("input[placeholder='订单号、寄存单号、手机号']").Count == 1);
        s.Type(() => s.Main.Find("input[placeholder='订单号、寄存单号、手机号']"), "13800000001");
        s.Click("搜索");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(depositNo)));
        s.Click(() => s.Main.FindAll("tr").First(r => r.TextContent.Contains(depositNo)));
        s.Until(() => s.Main.FindAll(".modal-dialog input[type=checkbox]").Count == 1);
        Tick(s);
        s.Until(() => !s.Main.FindAll("button").Single(b => b.TextContent.Trim() == "取货").HasAttribute("disabled"));
        s.Click("取货");
        s.Until(() => s.Main.Markup.Contains("确认取货？"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("请输入会员密码"));
        s.Type(() => s.Main.Find("input[placeholder='请输入会员密码']"), "123456");
        s.Click("确认(Enter)");
        s.Until(() => s.Main.Markup.Contains("取货成功"));
        // the search run again lists what is left, with no order chosen and so no items to tick
        s.Until(() => !s.Main.FindAll("tr").Any(r => r.TextContent.Contains(depositNo)));
        Assert.Empty(s.Main.FindAll(".modal-dialog input[type=checkbox]"));
        s.Click("退出");
    }

    [Fact]
    public async Task H4_the_daily_report_grows_by_a_sale_and_its_payments_and_categories_add_up_to_its_income()
    {
        await app.FirstRun;
        var today = new QueryBusinessDayParam { beginTime = DateTime.Today, endTime = DateTime.Today.AddDays(1).AddSeconds(-1) };
        // Item1 is the day's income and Item2 grows by one for each sale.
        var before = await ReportBusiness.Instance.QueryBusinessDaySummary(today);
        var sale = await CashSale(("薯片70g", 2));
        var after = await ReportBusiness.Instance.QueryBusinessDaySummary(today);
        Assert.Equal((before.Item1 + sale.ReceivedAmount, before.Item2 + 1), (after.Item1, after.Item2));
        // The pay-mode and category summaries, read with a page size of 1000, must each total the
        // same income.
        Assert.Equal(after.Item1, (await ReportBusiness.Instance.QueryBusinessDayPaySummary(1, 1000, today)).Item2.Total);
        Assert.Equal(after.Item1, (await ReportBusiness.Instance.QueryBusinessDayCateogrySummary(1, 1000, today)).Item2.Total);

        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Nav.NavigateTo("report-businessday");
        // The .amount elements must show the income and then the count, as their ToString text.
        s.Until(() => s.Main.FindAll(".amount").Select(a => a.TextContent.Trim()).SequenceEqual([after.Item1.ToString(), after.Item2.ToString()]));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H13_the_server_stock_summary_drops_by_an_uploaded_sale_and_the_stock_page_shows_it()
    {
        await app.FirstRun;
        // Stock reads the server's stock summary for the named product in this store; Single
        // requires exactly one row.
        async Task<Newtonsoft.Json.Linq.JObject> Stock() => (Newtonsoft.Json.Linq.JObject)(await new DALLALIN.RENRIRA.Android.Business.Apis.StockApi()
            .StockSummaryProduct<object>("", "可乐330ml", "", "", "", "", 0, "", "", 1, 30, BusinessConsts.StoreId)).ListData.Single();
        using var s = app.Open();
        // the sales of the other tests are on the server first
        s.Until(() => OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where uploadStatus != 1").Result.Count == 0, 60);
        var before = (decimal)(await Stock())["quantity"];
        var sale = await CashSale(("可乐330ml", 2));
        // Polls until this sale is uploaded before the server is queried again.
        s.Until(() => OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where id=?", sale.Id).Result[0].UploadStatus == 1, 60);
        var after = await Stock();
        // The server quantity must have dropped by the 2 bottles sold.
        Assert.Equal(before - 2, (decimal)after["quantity"]);
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Click(() => s.Main.FindAll(".side-item").Single(x => x.TextContent.Trim() == "库存"));
        // The stock page row must show the same quantity text that the server returned.
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("可乐330ml") && r.QuerySelectorAll("td").Any(td => td.TextContent == after["quantity"].ToString())));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H11_a_scan_payment_left_unsettled_is_listed_and_its_query_finds_it_paid()
    {
        await app.FirstRun;
        // The trade number comes from the same generator as CashSale, but no order is saved under
        // it.
        var tradeNo = (await OrderBusiness.Instance.CreateOrderTradeNo(4, true)).Item3;
        // Starts an online payment of 1.50 with pay mode 05 and leaves it unsettled;
        // BusinessSuccessful must be true.
        var pay = await OnLinePayBusiness.Instance.OnLinePay(OnLinePayBusTypeEnum.销售, tradeNo, "P" + tradeNo, "134567890123456789", 1.50m, BusinessDataCache.Cache.GetPayMode("05"));
        Assert.True(pay.BusinessSuccessful, pay.PayMsg);
        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Nav.NavigateTo("report-errorpay");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(tradeNo) && r.TextContent.Contains("查询")));
        // Clicks the first button in the payment's row, which runs the query.
        s.Click(() => s.Main.FindAll("tr").First(r => r.TextContent.Contains(tradeNo)).QuerySelector("button"));
        s.Until(() => s.Main.Markup.Contains("查询成功，该订单用户已支付成功！"));
        // After the query, the payment's log must be marked successful.
        Assert.Equal(OnLinePayPayStatusEnum.成功, (await OnLinePayLogBusiness.Instance.Get(pay.OnlinePayLogId, true)).PayStatus);
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H2_a_cash_sale_refunded_from_the_sales_list_is_saved_against_it_and_uploaded()
    {
        await app.FirstRun;
        var sale = await CashSale(("薯片70g", 2), ("可乐330ml", 1));
        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        // Both lines of the sale are ticked and refunded.
        var refund = Refund(s, sale, 2);
        var pays = await OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=?", refund.Id);
        // The refund's pay lines must add up to the negative of the sale's receivable amount.
        Assert.Equal(-sale.ReceivableAmount, pays.Sum(p => p.PaidAmount));
        s.Nav.NavigateTo("index");
    }

    /// <summary>The whole sale refunded from the sales list (RefundOrderDialog); the refund as saved and uploaded.</summary>
    static OrderObject Refund(Screen s, OrderObject sale, int lines)
    {
        s.Nav.NavigateTo("report-salelist");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(sale.TradeNo)));
        s.Click(() => s.Main.FindAll("tr").First(r => r.TextContent.Contains(sale.TradeNo)));
        // Waits until the row is selected, because the 退单 button acts on the selected sale.
        s.Until(() => s.Main.FindAll("tr.selected").Any(r => r.TextContent.Contains(sale.TradeNo)));
        s.Click(() => s.Main.FindAll("button").First(b => b.TextContent.StartsWith("退单(")));
        // The number of checkboxes must equal the number of lines expected in the sale.
        s.Until(() => s.Main.FindAll(".modal-dialog input[type=checkbox]").Count == lines);
        // The ids are collected first, and then each checkbox component is found by id and toggled
        // through TriggerClick.
        foreach (var id in s.Main.FindAll(".modal-dialog input[type=checkbox]").Select(x => x.Id).ToList())
        {
            var box = s.Main.FindComponents<BootstrapBlazor.Components.Checkbox<bool>>().First(c => c.Instance.Id == id);
            box.InvokeAsync(box.Instance.TriggerClick).Wait();
        }
        s.Click(() => s.Main.FindAll(".modal-dialog button").First(b => b.TextContent.StartsWith("确定")));
        s.Until(() => s.Main.Markup.Contains("确认退单"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("退货成功"));
        OrderObject refund = null;
        // SingleOrDefault stays null until the refund is saved, and the poll ends only when that
        // single refund has UploadStatus 1.
        s.Until(() => (refund = OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where orgTradeNo=?", sale.TradeNo).Result.SingleOrDefault()) is { UploadStatus: 1 }, 60);
        Assert.Equal(OrderStatus.已退单, refund.OrderStatus);
        return refund;
    }

    /// <summary>
    /// Among dialogs with that exact title, the last one in the markup is taken.
    /// </summary>
    static IElement Modal(Screen s, string title) => s.Main.FindAll(".modal-dialog").Last(m => m.QuerySelector(".modal-title")?.TextContent.Trim() == title);

    /// <summary>A key of the dialog of the given title, at a cashier's pace (keys closer than 50 ms count as the scanner's).</summary>
    static void Press(Screen s, string title, string key)
    {
        // A 120 ms gap keeps each press above the 50 ms scanner threshold.
        Thread.Sleep(120);
        // The last div or button whose trimmed text equals the key is clicked.
        s.Click(() => Modal(s, title).QuerySelectorAll("div, button").Last(x => x.TextContent.Trim() == key));
    }

    /// <summary>The amount keyed into the checkout dialog (as CheckoutTests.Amount keys it), then a pay-mode tile.</summary>
    static void Keys(Screen s, string amount, string tile)
    {
        CheckoutTests.Amount(s, amount);
        CheckoutTests.Tile(s, tile);
    }

    /// <summary>A sale of bottles of water on the cashier page (the member bound when given), paid in the checkout dialog by pay; the sale as saved and uploaded.</summary>
    async Task<OrderObject> Sale(Screen s, int bottles, string member, Action pay)
    {
        await app.FirstRun;
        // the page script's count of shortcut keys: 30 keep the 结账 key on the panel (as in CheckoutTests)
        ((BunitContext)typeof(Screen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .First(f => f.FieldType == typeof(BunitContext)).GetValue(s)).JSInterop.Setup<int>("getShortcutMaxCount").SetResult(30);
        // Leaving the page and returning renders the cashier page again after the interop setup.
        s.Nav.NavigateTo("/report-index");
        s.Nav.NavigateTo("/index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        // Ids of every existing order are recorded, so the new sale can be found as the one id not
        // in this set.
        var before = (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order")).Select(o => o.Id).ToHashSet();
        // each bottle once the page counts the one before it (总数量)
        for (var i = 1; i <= bottles; i++)
        {
            s.Click("矿泉水550ml");
            // Each click must raise the count to i before the next click.
            s.Until(() => s.Main.FindAll(".cash-total-num").Any(n => n.TextContent.Trim() == i.ToString()));
        }
        if (member != null)
        {
            // The 会员 shortcut reacts to mouse down, so a mouse-down event is fired instead of a
            // click.
            s.Fire(() => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == "会员"), e => e.MouseDown());
            s.Until(() => s.Main.Markup.Contains("会员身份认证"));
            // The member number is keyed one digit at a time.
            foreach (var c in member) Press(s, "会员身份认证", c.ToString());
            Press(s, "会员身份认证", "确认(Enter)");
            // Waits until the member discount is shown and every dialog has closed.
            s.Until(() => s.Main.Markup.Contains("会员优惠") && s.Main.FindAll(".modal-dialog").Count == 0);
        }
        s.Fire(() => s.Main.Find(".checkout-key"), e => e.MouseDown());
        s.Until(() => s.Main.Markup.Contains("应收：") && s.Main.FindAll(".pay-method-item").Count > 0);
        pay();
        OrderObject order = null;
        // The sale is done when the new order is uploaded and no dialog remains open.
        s.Until(() => (order = OrderBusiness.Instance.Query<OrderObject>("select * from pos_order").Result.FirstOrDefault(o => !before.Contains(o.Id)))
            is { UploadStatus: 1 } && s.Main.FindAll(".modal-dialog").Count == 0, 60);
        return order;
    }

    [Fact]
    public async Task H2_a_sale_paid_by_the_members_wallet_card_and_points_refunded_gives_each_back_on_the_server()
    {
        await app.FirstRun;
        // The member's balances are read before the sale so they can be compared afterwards.
        var m = await MemberBusiness.Instance.GetMember("8800001");
        using var s = app.Open();
        // three bottles at the member price (5.40): the wallet's balance, 2.00 from the card, the rest in points
        var sale = await Sale(s, 3, "8800001", () =>
        {
            Keys(s, "1", "会员零钱");
            s.Until(() => s.Main.Markup.Contains("零钱余额"));
            // Confirms paying from the member's wallet.
            Press(s, "会员零钱", "确定(Enter)");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
            Keys(s, "2", "储值卡");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 2 && Modal(s, "会员卡支付").TextContent.Contains("张三"));
            s.Type(() => Modal(s, "会员卡支付").QuerySelector("input[type=password]"), "123456");
            Press(s, "会员卡支付", "确定(Enter)");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
            Keys(s, "", "积分付款");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 2);
            s.Type(() => Modal(s, "积分支付").QuerySelector("input[type=password]"), "123456");
            Press(s, "积分支付", "确定(Enter)");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
            // 完成 closes the checkout once all three payments cover the amount.
            Press(s, "结账", "完成");
        });
        var paid = await OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=? order by orderNo", sale.Id);
        // Ordered by orderNo, the pay lines must be wallet (11), card (02) and points (08).
        Assert.Equal(["11", "02", "08"], paid.Select(p => p.No));
        var charged = await MemberBusiness.Instance.GetMember("8800001");
        // the points paid with are taken, the points the sale earns are credited with the card payment
        Assert.Equal((m.SmallChangeAmount - paid[0].PaidAmount, m.DefaultCard.TotalAmount - paid[1].PaidAmount, m.TotalPoint - paid[2].CardChangePoint + sale.AddPoint),
            (charged.SmallChangeAmount, charged.DefaultCard.TotalAmount, charged.TotalPoint));
        var refund = Refund(s, sale, 1);
        var back = await MemberBusiness.Instance.GetMember("8800001");
        // After the refund, the wallet, card and points must all be back at their values before
        // the sale.
        Assert.Equal((m.SmallChangeAmount, m.DefaultCard.TotalAmount, m.TotalPoint), (back.SmallChangeAmount, back.DefaultCard.TotalAmount, back.TotalPoint));
        var pays = await OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=?", refund.Id);
        Assert.Equal(-sale.ReceivableAmount, pays.Sum(p => p.PaidAmount));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H2_sales_paid_by_bank_card_and_gift_card_and_by_scan_pay_refunded_give_the_gift_card_and_the_payer_their_money_back()
    {
        await app.FirstRun;
        // The gift card's balance is read before the sale.
        var card = await MemberBusiness.Instance.QueryGiftCardInfo("0100010000000002");
        using var s = app.Open();
        // two bottles (4.00): 1.00 by bank card, 3.00 by gift card
        var sale = await Sale(s, 2, null, () =>
        {
            Keys(s, "1", "银行卡");
            // Waits until the bank card is the only payment received.
            s.Until(() => CheckoutTests.Received(s).SequenceEqual(["银行卡"]));
            Keys(s, "", "礼品卡");
            s.Until(() => s.Main.Markup.Contains("请刷礼品卡或输入礼品卡号"));
            // The third input of the gift card dialog takes the card number.
            s.Type(() => Modal(s, "礼品卡支付").QuerySelectorAll("input")[2], card.CardNo);
            Press(s, "礼品卡支付", "确定");
            s.Until(() => Modal(s, "礼品卡支付").TextContent.Contains("卡内余额"));
            Thread.Sleep(500);
            s.Type(() => Modal(s, "礼品卡支付").QuerySelector("input[type=password]"), "111111");
            Press(s, "礼品卡支付", "确定");
        });
        // The gift card must be charged the 3.00 it paid.
        Assert.Equal(card.Amount - 3.00m, (await MemberBusiness.Instance.QueryGiftCardInfo(card.CardNo)).Amount);
        Refund(s, sale, 1);
        // Refunding the sale must return the full balance to the card.
        Assert.Equal(card.Amount, (await MemberBusiness.Instance.QueryGiftCardInfo(card.CardNo)).Amount);

        var scan = await Sale(s, 1, null, () => CheckoutTests.PayCode(s, "134567890123456789"));
        var pay = (await OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=?", scan.Id)).Single();
        // The refund of the scan sale must have exactly one pay line.
        var back = (await OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=?", Refund(s, scan, 1).Id)).Single();
        // The payment service is queried for the refund by the refund's PayNo.
        var trade = await VelviNix.LORRATECApi.QueryRefundOrder(back.PayNo);
        Assert.True(trade.Item1, trade.Item2);
        // The refund amount must match the expected string, and the refund must point back to the
        // sale's payment number.
        Assert.Equal(("200", pay.PayNo), (trade.Item3.refund_amount, trade.Item3.out_trade_no));
        // the refund's pay log is taken up by the refund order, so it is no abnormal payment
        var log = (await OrderBusiness.Instance.Query<OnLinePayLog>("select * from pos_online_pay_log where voucheNo=?", back.PayNo)).Single();
        Assert.Equal((OnLinePayPayStatusEnum.成功, OnlinePayQuoteStatusEnum.已报价), (log.PayStatus, log.QuoteStatus));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H12_a_gift_card_sold_for_cash_is_listed_in_the_gift_card_sales_flow()
    {
        await app.FirstRun;
        // the steps GiftCardSaleDialog takes for a cash sale
        var card = await MemberBusiness.Instance.QueryGiftCardInfo("G0003");
        // A cash sale order for the card is saved at the card's price.
        var order = await MemberBusiness.Instance.SaveGiftCardSaleOrder(card, BusinessDataCache.Cache.GetPayMode("01"), card.Price);
        var data = await MemberBusiness.Instance.GiftCardSale(order, card.CardNo);
        // The server answer must have status "0", and its serverId is stored on the order in the
        // next step.
        Assert.Equal("0", data["status"].ToString());
        await MemberBusiness.Instance.UpdateOrderSaleStatusForGiftCard(order.TradeNo, data["serverId"].ToString(), 0);
        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Nav.NavigateTo("report-giftcardsaleflow");
        // The flow must list a row that contains both the order's trade number and the card
        // number.
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(order.TradeNo) && r.TextContent.Contains(card.CardNo)));
        s.Nav.NavigateTo("index");
    }
}
