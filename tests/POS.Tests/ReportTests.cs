using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace POS.Tests;

/// <summary>H reports, L1/L2 shift over and F deposits, over sales saved as the checkout saves them (OrderBusiness.OrderObjectFinished).</summary>
[Collection("pos")]
public class ReportTests(PosApp app)
{
    /// <summary>A cash sale of the given products, paid in full, finished through OrderBusiness.</summary>
    static Task<OrderObject> CashSale(params (string name, decimal qty)[] lines) => CashSale(0, lines);

    /// <summary>The same, with part of the first line deposited at checkout (F3).</summary>
    static async Task<OrderObject> CashSale(decimal deposit, params (string name, decimal qty)[] lines)
    {
        var ob = OrderBusiness.Instance;
        var order = ob.NewOrderObject();
        order.TradeNo = (await ob.CreateOrderTradeNo(4, true)).Item3;
        if (deposit > 0) order.Member = await MemberBusiness.Instance.GetMember("8800001");
        foreach (var (name, qty) in lines)
        {
            var item = ob.NewOrderItem(order, ProductBusiness.Instance.GetPosCanSaleProduct().First(p => p.Name == name), OrderItemJoinType.PLU);
            item.Quantity = qty;
            item.DepositQuantity = order.Items.Count == 0 ? deposit : 0;
            order.Items.Add(item);
            OrderBusiness.Calculate(item);
        }
        OrderBusiness.Calculate(order);
        var pay = ob.OrderPaySetValue(new OrderPay { No = "01", Amount = order.ReceivableAmount, PaidAmount = order.ReceivableAmount }, order).Item3;
        order.Pays.Add(pay);
        order.PaidAmount = order.ReceivedAmount = pay.PaidAmount;
        var r = await ob.OrderObjectFinished(order);
        Assert.True(r.Item1, r.Item2);
        return order;
    }

    [Fact]
    public async Task Sale_reports_and_the_store_summary_agree_with_the_sales()
    {
        await app.FirstRun;
        var sale = await CashSale(("可乐330ml", 2), ("薯片70g", 1));
        var today = new ReportSaleSummaryStoreParam { begin = DateTime.Today, end = DateTime.Today.AddDays(1).AddSeconds(-1) };
        var store = (await ReportBusiness.Instance.QueryReportSaleSummaryStore(1, 30, today)).Single();
        var items = await OrderBusiness.Instance.Query<OrderItem>("select * from pos_order_item");
        Assert.Equal(items.Sum(i => i.TotalReceivableAmonut), store.totalReceivableAmount);
        Assert.Equal(store.quantity + store.giftQuantity + store.returnQuantity, store.subQuantity);
        var brands = await ReportBusiness.Instance.QueryReportSaleSummaryBrand(1, 30, new ReportSaleSummaryBrandParam { begin = today.begin, end = today.end });
        Assert.Equal(store.totalReceivableAmount, brands.Item3.totalReceivableAmount);

        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("report-salelist");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo));
        s.Nav.NavigateTo("report-salesum-index/5");
        s.Until(() => s.Main.Markup.Contains("示例一店") && s.Main.Markup.Contains($"<td>{store.subAmount}</td>"));
        s.Nav.NavigateTo("report-productsale");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo) && s.Main.Markup.Contains("可乐330ml"));
        s.Nav.NavigateTo("report-payflow-index/1");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo) && s.Main.Markup.Contains("销售"));
        s.Nav.NavigateTo("index");
    }

    /// <summary>Logs in again after a shift over sent the app to the login page.</summary>
    static void LogIn(Screen s)
    {
        s.Until(() => s.Nav.Uri.EndsWith("/login") && s.Main.Markup.Contains("请输入登录密码") && !s.Main.Markup.Contains("正在同步数据") && !s.Main.Find("input").HasAttribute("disabled"));
        s.Main.InvokeAsync(() =>
        {
            s.Main.FindAll("input")[0].Change("1001");
            s.Main.FindAll("input")[1].Change("123456");
        }).Wait();
        s.Main.InvokeAsync(() => s.Click("登录")).Wait();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
    }

    [Fact]
    public async Task L1_L2_H5_H10_shift_over_is_blocked_by_an_unfinished_order_then_saves_uploads_returns_to_login_asks_the_reserve_cash_and_is_listed_and_logged()
    {
        await app.FirstRun;
        var sale = await CashSale(("可乐330ml", 1));
        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        // an unfinished order with an item, kept as the cashier page keeps its cart (after the page has restored and saved its own empty one)
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        Thread.Sleep(1000);
        var held = OrderBusiness.Instance.NewOrderObject();
        held.Items.Add(OrderBusiness.Instance.NewOrderItem(held, ProductBusiness.Instance.GetPosCanSaleProduct()[0], OrderItemJoinType.PLU));
        OrderBusiness.Instance.WritePowerOffOrderFile(held.Id, held);
        s.Until(() => OrderBusiness.Instance.LoadUnFinishedOrder()?.Id == held.Id);
        s.Click("交班");
        s.Until(() => s.Main.Markup.Contains("订单未完成,不允许交班！"));
        OrderBusiness.Instance.CancelUnFinishedOrder();
        var shift = (await OrderBusiness.Instance.Query<ShiftLog>("select * from pos_shift_log where status=0")).Single();
        var pays = await OrderBusiness.Instance.Query<OrderPay>("select p.* from pos_order_pay p join pos_order o on p.orderId=o.id where o.shiftId=? and p.no='01'", shift.Id);
        // pressed again while the refusal above is still closing (the press then does not open the dialog)
        s.Until(() =>
        {
            if (!s.Main.Markup.Contains("收款对账")) { s.Click("交班"); Thread.Sleep(1000); }
            return s.Main.Markup.Contains("收款对账") && s.Main.Markup.Contains($"<td>{pays.Sum(p => p.PaidAmount)}</td>");
        });
        s.Click("确认交班");
        // a refund made in this shift (H2) is warned about before the shift is handed over
        s.Until(() => s.Nav.Uri.EndsWith("/login") || s.Main.Markup.Contains("是否继续交班？"));
        if (!s.Nav.Uri.EndsWith("/login")) s.Click("确认");
        // L2: the store asks for the reserve cash when a new shift starts
        var reserve = new LineSalesSetting { SetKey = "allow_reservefund", SetValue = "1" };
        BusinessDataCache.Cache.SalesSetting.Add(reserve);
        try
        {
            LogIn(s);
            s.Until(() => s.Main.Markup.Contains("备用金") && s.Main.FindAll(".num-key").Count > 0);
            foreach (var k in new[] { "5", "0" }) { Thread.Sleep(120); s.Main.FindAll(".num-key").Last(x => x.TextContent.Trim() == k).Click(); }
            s.Click("确认(Enter)");
            s.Until(() => !BusinessConsts.IsNewShift);
        }
        finally { BusinessDataCache.Cache.SalesSetting.Remove(reserve); }
        var ticket = (await OrderBusiness.Instance.Query<ShiftOverTicket>("select * from pos_shiftover_ticket where shiftId=?", shift.Id)).Single();
        s.Until(() => OrderBusiness.Instance.Query<ShiftOverTicket>("select * from pos_shiftover_ticket where id=?", ticket.Id).Result[0].UploadStatus == 1);
        Assert.Equal(1, (await OrderBusiness.Instance.Query<ShiftLog>("select * from pos_shift_log where id=?", shift.Id))[0].Status);
        var next = (await OrderBusiness.Instance.Query<ShiftLog>("select * from pos_shift_log where status=0")).Single();
        Assert.NotEqual(shift.Id, next.Id);
        Assert.Equal(50, next.Imprest);
        // H5: the ticket is listed in the shift records, with its detail on selection
        s.Nav.NavigateTo("report-shiftrecord");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(ticket.No)));
        s.Main.FindAll("tr").First(r => r.TextContent.Contains(ticket.No)).Click();
        s.Until(() => s.Main.Markup.Contains("收银员:"));
        // H10: the operation log holds the shift over with its amount
        s.Nav.NavigateTo("report-log-index/2");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains($"执行了[交班]操作,交班金额为[{ticket.ShiftAmount}]")));
        s.Nav.NavigateTo("index");
    }

    /// <summary>Ticks the dialog's one checkbox (its script calls TriggerClick).</summary>
    static void Tick(Screen s)
    {
        var id = s.Main.Find(".modal-dialog input[type=checkbox]").Id;
        var box = s.Main.FindComponents<BootstrapBlazor.Components.Checkbox<bool>>().First(c => c.Instance.Id == id);
        box.InvokeAsync(box.Instance.TriggerClick).Wait();
    }

    /// <summary>The side menu's More dialog, then one of its entries.</summary>
    static void More(Screen s, string entry)
    {
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Main.FindAll(".side-item").Single(x => x.TextContent.Trim() == "更多").Click();
        s.Until(() => s.Main.FindAll(".list .item").Any(x => x.TextContent == entry));
        s.Main.FindAll(".list .item").Single(x => x.TextContent == entry).Click();
    }

    [Fact]
    public async Task F3_F1_part_deposited_at_checkout_then_the_rest_deposited_later_under_the_same_number_and_uploaded()
    {
        await app.FirstRun;
        var sale = await CashSale(1, ("可乐330ml", 3));
        var first = (await OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=?", sale.TradeNo)).Single();
        Assert.Equal(1, first.TotalQuantity);

        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        More(s, "新建寄存");
        s.Until(() => s.Main.FindAll("input[placeholder='小票号/手机号']").Count == 1);
        s.Main.Find("input[placeholder='小票号/手机号']").Change(sale.TradeNo);
        s.Click("查找");
        s.Until(() => s.Main.Markup.Contains("订单编号：" + sale.TradeNo) && s.Main.FindAll(".modal-dialog input[type=checkbox]").Count == 1);
        Tick(s);
        s.Until(() => !s.Main.FindAll("button").Single(b => b.TextContent.Trim() == "寄存").HasAttribute("disabled"));
        s.Click("寄存");
        s.Until(() => s.Main.Markup.Contains("确认寄存？"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("寄存成功，寄存单号:" + first.OrderNo));
        var deposits = await OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=?", sale.TradeNo);
        Assert.Equal(3, deposits.Sum(d => d.TotalQuantity));
        s.Until(() => OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=? and uploadStatus=1", sale.TradeNo).Result.Count == 2, 60);
        var held = await new DALLALIN.RENRIRA.Android.Business.Apis.DepositOrderApi().DepositOrderInfo(first.OrderNo, "", "", "", "", 1, 50);
        Assert.Equal(3, held.Sum(i => i.DepositQuantity));
        s.Click("退出");
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task F2_H8_goods_handed_back_after_the_member_password_and_the_pickup_report_shows_them()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        More(s, "寄存取货");
        s.Until(() => s.Main.FindAll("input[placeholder='订单号、寄存单号、手机号']").Count == 1);
        s.Main.Find("input[placeholder='订单号、寄存单号、手机号']").Change("13800000001");
        s.Click("搜索");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("D0001")));
        s.Main.FindAll("tr").First(r => r.TextContent.Contains("D0001")).Click();
        s.Until(() => s.Main.FindAll(".modal-dialog input[type=checkbox]").Count == 1);
        Tick(s);
        s.Until(() => !s.Main.FindAll("button").Single(b => b.TextContent.Trim() == "取货").HasAttribute("disabled"));
        s.Click("取货");
        s.Until(() => s.Main.Markup.Contains("确认取货？"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("请输入会员密码"));
        s.Main.Find("input[placeholder='请输入会员密码']").Change("123456");
        s.Click("确认(Enter)");
        s.Until(() => s.Main.Markup.Contains("取货成功"));
        s.Click("退出");
        s.Nav.NavigateTo("report-deposit-index");
        s.Until(() => s.Main.Markup.Contains("取货记录"));
        s.Click("取货记录");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("D0001") && r.TextContent.Contains("可乐330ml")));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H4_the_daily_report_grows_by_a_sale_and_its_payments_and_categories_add_up_to_its_income()
    {
        await app.FirstRun;
        var today = new QueryBusinessDayParam { beginTime = DateTime.Today, endTime = DateTime.Today.AddDays(1).AddSeconds(-1) };
        var before = await ReportBusiness.Instance.QueryBusinessDaySummary(today);
        var sale = await CashSale(("薯片70g", 2));
        var after = await ReportBusiness.Instance.QueryBusinessDaySummary(today);
        Assert.Equal((before.Item1 + sale.ReceivedAmount, before.Item2 + 1), (after.Item1, after.Item2));
        Assert.Equal(after.Item1, (await ReportBusiness.Instance.QueryBusinessDayPaySummary(1, 1000, today)).Item2.Total);
        Assert.Equal(after.Item1, (await ReportBusiness.Instance.QueryBusinessDayCateogrySummary(1, 1000, today)).Item2.Total);

        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Nav.NavigateTo("report-businessday");
        s.Until(() => s.Main.FindAll(".amount").Select(a => a.TextContent.Trim()).SequenceEqual([after.Item1.ToString(), after.Item2.ToString()]));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H13_the_server_stock_summary_drops_by_an_uploaded_sale_and_the_stock_page_shows_it()
    {
        await app.FirstRun;
        async Task<Newtonsoft.Json.Linq.JObject> Stock() => (Newtonsoft.Json.Linq.JObject)(await new DALLALIN.RENRIRA.Android.Business.Apis.StockApi()
            .StockSummaryProduct<object>("", "可乐330ml", "", "", "", "", 0, "", "", 1, 30, BusinessConsts.StoreId)).ListData.Single();
        using var s = app.Open();
        // the sales of the other tests are on the server first
        s.Until(() => OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where uploadStatus != 1").Result.Count == 0, 60);
        var before = (decimal)(await Stock())["quantity"];
        var sale = await CashSale(("可乐330ml", 2));
        s.Until(() => OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where id=?", sale.Id).Result[0].UploadStatus == 1, 60);
        var after = await Stock();
        Assert.Equal(before - 2, (decimal)after["quantity"]);
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Main.FindAll(".side-item").Single(x => x.TextContent.Trim() == "库存").Click();
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("可乐330ml") && r.QuerySelectorAll("td").Any(td => td.TextContent == after["quantity"].ToString())));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H11_a_scan_payment_left_unsettled_is_listed_and_its_query_finds_it_paid()
    {
        await app.FirstRun;
        var tradeNo = (await OrderBusiness.Instance.CreateOrderTradeNo(4, true)).Item3;
        var pay = await OnLinePayBusiness.Instance.OnLinePay(OnLinePayBusTypeEnum.销售, tradeNo, "P" + tradeNo, "134567890123456789", 1.50m, BusinessDataCache.Cache.GetPayMode("05"));
        Assert.True(pay.BusinessSuccessful, pay.PayMsg);
        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Nav.NavigateTo("report-errorpay");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(tradeNo) && r.TextContent.Contains("查询")));
        s.Main.FindAll("tr").First(r => r.TextContent.Contains(tradeNo)).QuerySelector("button").Click();
        s.Until(() => s.Main.Markup.Contains("查询成功，该订单用户已支付成功！"));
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
        s.Nav.NavigateTo("report-salelist");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(sale.TradeNo)));
        s.Main.FindAll("tr").First(r => r.TextContent.Contains(sale.TradeNo)).Click();
        s.Until(() => s.Main.FindAll("tr.selected").Any(r => r.TextContent.Contains(sale.TradeNo)));
        s.Main.FindAll("button").First(b => b.TextContent.StartsWith("退单(")).Click();
        s.Until(() => s.Main.FindAll(".modal-dialog input[type=checkbox]").Count == 2);
        foreach (var id in s.Main.FindAll(".modal-dialog input[type=checkbox]").Select(x => x.Id).ToList())
        {
            var box = s.Main.FindComponents<BootstrapBlazor.Components.Checkbox<bool>>().First(c => c.Instance.Id == id);
            box.InvokeAsync(box.Instance.TriggerClick).Wait();
        }
        s.Main.FindAll(".modal-dialog button").First(b => b.TextContent.StartsWith("确定")).Click();
        s.Until(() => s.Main.Markup.Contains("确认退单"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("退货成功"));
        OrderObject refund = null;
        s.Until(() => (refund = OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where orgTradeNo=?", sale.TradeNo).Result.SingleOrDefault()) is { UploadStatus: 1 }, 60);
        Assert.Equal(OrderStatus.Refund, refund.OrderStatus);
        var pays = await OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=?", refund.Id);
        Assert.Equal(-sale.ReceivableAmount, pays.Sum(p => p.PaidAmount));
        s.Nav.NavigateTo("index");
    }

    [Fact]
    public async Task H12_a_gift_card_sold_for_cash_is_listed_in_the_gift_card_sales_flow()
    {
        await app.FirstRun;
        // the steps GiftCardSaleDialog takes for a cash sale
        var card = await MemberBusiness.Instance.QueryGiftCardInfo("G0003");
        var order = await MemberBusiness.Instance.SaveGiftCardSaleOrder(card, BusinessDataCache.Cache.GetPayMode("01"), card.Price);
        var data = await MemberBusiness.Instance.GiftCardSale(order, card.CardNo);
        Assert.Equal("0", data["status"].ToString());
        await MemberBusiness.Instance.UpdateOrderSaleStatusForGiftCard(order.TradeNo, data["serverId"].ToString(), 0);
        using var s = app.Open();
        s.Until(() => s.Main.FindAll(".side-item").Count > 0);
        s.Nav.NavigateTo("report-giftcardsaleflow");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains(order.TradeNo) && r.TextContent.Contains(card.CardNo)));
        s.Nav.NavigateTo("index");
    }
}
