using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace ASPOS.Tests;

/// <summary>The kiosk's jobs through its own pages, started as the host starts it.</summary>
[Collection("aspos")]
public class KioskJobTests(KioskApp app)
{
    /// <summary>A sale with a plain product scanned in, on the shopping page.</summary>
    static void StartSale(Screen s)
    {
        s.Click("开始购物");
        s.Until(() => s.Nav.Uri.EndsWith("/shopping"));
        s.Scan("6901234567890");
        s.Until(() => s.Main.Markup.Contains("可乐330ml"));
    }

    /// <summary>The start page with no sale left over from another job.</summary>
    Screen Kiosk()
    {
        OrderBusiness.Instance.CancelUnFinishedOrder();
        return app.Ready("start");
    }

    static OrderObject Saved(string id) => new InitBusiness().GetDb().Table<OrderObject>().Where(o => o.Id == id).FirstOrDefaultAsync().Result;

    [Fact] // boot, the hidden corner to registration, staff login with the first download
    public void J01_first_run_registers_downloads_and_logs_in()
    {
        using var s = app.Ready("setting");
        Assert.Equal(("10010001", "0001", "001", "1001"), (BusinessConsts.TenantId, BusinessConsts.StoreNo, BusinessConsts.PosNo, BusinessConsts.Worker.No));
        Assert.Contains(BusinessDataCache.Cache.ProductExts, p => p.Name == "可乐330ml");
        Assert.Contains("切换到自助收银", s.Main.Markup);
    }

    [Fact] // start a sale, scan plain and scale-label codes, key in a code, add a bag, change and delete lines
    public void J02_shopping_by_scanning_keying_and_bags()
    {
        using var s = Kiosk();
        StartSale(s);
        s.Scan("2200005012502"); // scale label: apple, 1.250 kg
        s.Until(() => s.Main.Markup.Contains("红富士苹果") && s.Main.Markup.Contains("1.25"));
        s.Click("输入条码");
        s.Until(() => s.Main.FindAll(".num-key").Count == 12);
        foreach (var c in "6901234567891") // a finger on the keypad
        {
            s.Tap(() => s.Main.FindAll(".num-key").First(k => k.TextContent == c.ToString()));
            Thread.Sleep(100);
        }
        s.Until(() => s.Main.Markup.Contains("value=\"6901234567891\""));
        s.Click("确定");
        s.Until(() => s.Main.Markup.Contains("矿泉水550ml"));
        s.Click("购物袋");
        s.Until(() => s.Main.FindAll(".bag-item").Count == 1);
        s.Tap(() => s.Main.Find(".bag-item"));
        s.Until(() => s.Main.Markup.Contains("购物袋(大)"));
        s.Tap(() => s.Main.FindAll(".goods-item")[0].QuerySelectorAll("button").Last()); // + on the cola
        s.Until(() => s.Main.Find(".goods-item .number-input > span").TextContent.Trim().StartsWith("2"));
        s.Tap(() => s.Main.FindAll(".goods-item")[1].QuerySelector(".delete-btn")); // the apple goes
        s.Until(() => !s.Main.Markup.Contains("红富士苹果"));
        Assert.Equal(3, OrderBusiness.Instance.LoadUnFinishedOrder().Items.Count);
    }

    [Fact] // the store requires a clerk on each sale: the products scanned before one is chosen are added once each
    public void J02a_products_scanned_with_a_clerk_required_are_added_once()
    {
        using var s = Kiosk();
        var clerkRequired = new LineSalesSetting { SetKey = "order_worker_notNull", SetValue = "1" };
        BusinessDataCache.Cache.SalesSetting.Add(clerkRequired);
        try
        {
            StartSale(s);
            s.Scan("6901234567891");
            s.Until(() => OrderBusiness.Instance.LoadUnFinishedOrder()?.Items.Any(x => x.ProductName == "矿泉水550ml") == true);
            Assert.Equal([("可乐330ml", 1m), ("矿泉水550ml", 1m)], OrderBusiness.Instance.LoadUnFinishedOrder().Items.Select(x => (x.ProductName, x.Quantity)));
        }
        finally { BusinessDataCache.Cache.SalesSetting.Remove(clerkRequired); }
    }

    [Fact] // bundles made as they are sold, a toast for each 0.25 kg of bananas: 1.3 kg of bananas with a toast in the cart makes 5 whole toasts, 6 in all
    public void J02b_a_bundle_made_of_a_product_already_in_the_cart_keeps_its_quantity()
    {
        using var s = Kiosk();
        LineSalesSetting[] bundling = [new() { SetKey = "auto_add_quantity_when_sale", SetValue = "1" }, new() { SetKey = "auto_transfer_binding_product_when_sale", SetValue = "1" }];
        var rule = new ProductContact { MasterSpecId = "71004", SlaveSpecId = "71006", SlaveNum = 0.25m };
        BusinessDataCache.Cache.SalesSetting.AddRange(bundling);
        BusinessDataCache.Cache.ProductContacts.Add(rule);
        try
        {
            s.Click("开始购物");
            s.Until(() => s.Nav.Uri.EndsWith("/shopping"));
            s.Scan("6901234567893");
            s.Until(() => s.Main.Markup.Contains("吐司面包"));
            s.Scan("2200006013002"); // scale label: banana, 1.300 kg
            decimal Toasts() => OrderBusiness.Instance.LoadUnFinishedOrder().Items.Where(x => x.SpecId == "71004").Sum(x => x.Quantity);
            s.Until(() => Toasts() != 1);
            Assert.Equal(6m, Toasts());
        }
        finally
        {
            foreach (var x in bundling) BusinessDataCache.Cache.SalesSetting.Remove(x);
            BusinessDataCache.Cache.ProductContacts.Remove(rule);
        }
    }

    [Fact] // a member buys cola past its special-price limit of 5, then the member is taken off
    public void J03_J04_the_special_price_limit_holds_for_a_member_and_after_the_member_is_cancelled()
    {
        using var s = Kiosk();
        s.Click("我是会员");
        s.Until(() => s.Main.FindAll(".num-key").Count == 12);
        s.Scan("13800000001");
        s.Until(() => s.Nav.Uri.EndsWith("/shopping") && s.Main.Markup.Contains("张三"));
        for (var i = 1; i <= 6; i++)
        {
            s.Scan("6901234567890");
            s.Until(() => OrderBusiness.Instance.LoadUnFinishedOrder()?.Items.Sum(x => x.Quantity) == i);
        }
        OrderObject Order() => OrderBusiness.Instance.LoadUnFinishedOrder();
        s.Until(() => Order().Items.Select(x => (x.Quantity, x.Price)).SequenceEqual([(5m, 2.9m), (1m, 3.15m)]));
        s.Click("取消会员");
        // the page's cart (taking the member off saves no cart): 5 x 2.90 + 3.50
        string Line(int i) => string.Concat(s.Main.FindAll(".goods-item")[i].TextContent.Where(c => !char.IsWhiteSpace(c)));
        s.Until(() => s.Main.Markup.Contains("会员登录") && s.Main.FindAll(".goods-item").Count == 2 && Line(0).EndsWith("-5.0+￥14.50") && Line(1).EndsWith("-1.0+￥3.50"));
        Assert.Contains("￥18.00", s.Main.Markup);
    }

    [Fact] // a member at the start (phone number keyed in), then a sales guide set and cleared in the cart
    public void J03_member_and_sales_guide()
    {
        using var s = Kiosk();
        s.Click("我是会员");
        s.Until(() => s.Main.FindAll(".num-key").Count == 12);
        s.Scan("13800000001");
        s.Until(() => s.Nav.Uri.EndsWith("/shopping") && s.Main.Markup.Contains("张三"));
        s.Click("导购");
        s.Until(() => s.Main.FindAll(".num-key").Count == 12);
        s.Scan("1002");
        s.Until(() => s.Main.Markup.Contains("导购：1002"));
        s.Click("导购：1002");
        s.Until(() => s.Main.Markup.Contains("是否确定取消导购"));
        s.Click("确认");
        s.Until(() => !s.Main.Markup.Contains("导购：1002"));
        Assert.Equal("C0000001", OrderBusiness.Instance.LoadUnFinishedOrder().Member.DefaultCard.CardNo);
    }

    [Fact] // pay by payment code through the gateway (a refused code first), the result page, the upload job
    public void J09_scan_pay_result_and_upload()
    {
        using var s = Kiosk();
        StartSale(s);
        s.Click("结账");
        s.Click("扫码支付");
        s.Scan("134567890123456780");
        s.Until(() => s.Main.Markup.Contains("付款码无效或已过期"));
        s.Click("结账");
        s.Click("扫码支付");
        s.Scan("134567890123456789");
        s.Until(() => s.Nav.Uri.Contains("/pay-success/") && s.Main.Markup.Contains("支付成功"));
        var order = Saved(s.Nav.Uri.Split('/').Last());
        Assert.Equal((2.9m, "05"), (order.ReceivableAmount, new InitBusiness().GetDb().Table<OrderPay>().Where(p => p.OrderId == order.Id).FirstAsync().Result.No));
        Assert.False(string.IsNullOrEmpty(order.TradeNo));
        s.Until(() => s.Nav.Uri.EndsWith("/start"), 10);
        s.Until(() => Saved(order.Id).UploadStatus == 1, 20); // OrderUploadJob, every 5 s
    }

    [Fact] // staff cancels the shopper's sale with the staff code
    public void J11_staff_cancels_the_sale()
    {
        using var s = Kiosk();
        StartSale(s);
        s.Click("取消交易");
        s.Scan("renrira:10010001:worker:1001");
        s.Until(() => s.Main.Markup.Contains("取消交易将清空商品列表"));
        s.Click("确认");
        s.Until(() => s.Nav.Uri.EndsWith("/start"));
        Assert.Null(OrderBusiness.Instance.LoadUnFinishedOrder());
    }

    [Fact] // the gateway took the money but the kiosk never heard back; staff settles it with the check code
    public void J12_staff_settles_an_order_paid_at_the_gateway()
    {
        using var s = Kiosk();
        StartSale(s);
        var order = OrderBusiness.Instance.LoadUnFinishedOrder();
        var paid = OnLinePayBusiness.Instance.OnLinePay(OnLinePayBusTypeEnum.销售, order.TradeNo, SnowFlakeUtil.GetId().ToString(),
            "134567890123456789", order.ReceivableAmount, BusinessDataCache.Cache.GetPayMode("05")).Result;
        Assert.True(paid.BusinessSuccessful);
        s.Scan("renrira:10010001:auth:1001");
        s.Until(() => s.Main.Markup.Contains("核销订单完成交易"));
        s.Click("确认");
        s.Until(() => s.Nav.Uri.EndsWith("/pay-success/" + order.Id));
        Assert.Equal(order.TradeNo, Saved(order.Id).TradeNo);
    }

    [Fact] // a staff code that is not a check code, scanned in a sale: the kiosk says so and offers no check
    public void J12a_a_prefixed_code_that_is_not_a_check_code_is_refused_with_its_message()
    {
        using var s = Kiosk();
        StartSale(s);
        s.Scan("renrira:10010001:worker:1001");
        // the kiosk's own message (a message the page lets escape is shown by the framework's error boundary instead)
        s.Until(() => s.Main.FindAll(".message .alert").Any(m => m.TextContent.Contains("不是核销码")));
        Assert.DoesNotContain("核销订单完成交易", s.Main.Markup);
    }

    [Fact] // the payment is taken but the sale cannot be saved: the cart, saved too, is back as it was
    public void J12b_a_checkout_failing_after_the_payment_leaves_the_saved_cart_unsettled()
    {
        using (var first = Kiosk()) StartSale(first);
        var file = Path.Combine(BusinessConsts.PowerOffOrderFileDataPath, "protectPoweroffOrder");
        SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("可乐330ml"), 5000);
        Thread.Sleep(500);
        // the shopper comes back to the sale: the page takes up the saved cart
        using var s = app.Open("shopping");
        s.Until(() => s.Main.Markup.Contains("可乐330ml"));
        var order = OrderBusiness.Instance.LoadUnFinishedOrder();
        // a sale already saved under this order's id: saving the paid order fails
        new InitBusiness().GetDb().InsertAsync(new OrderObject { Id = order.Id, TradeNo = "X" + order.TradeNo }).Wait();
        s.Click("结账");
        s.Click("扫码支付");
        s.Scan("134567890123456789");
        s.Until(() => s.Main.Markup.Contains("订单保存异常"));
        Assert.Equal((OrderStatus.等待付款, 0), (OrderBusiness.Instance.LoadUnFinishedOrder().OrderStatus, OrderBusiness.Instance.LoadUnFinishedOrder().Pays.Count));
        using var again = app.Open("shopping");
        again.Until(() => again.Main.Markup.Contains("可乐330ml"));
        again.Click("结账");
        again.Until(() => again.Main.Markup.Contains("扫码支付"));
        Assert.DoesNotContain("订单已结账，不能再次结账哦", again.Main.Markup);
        new InitBusiness().GetDb().DeleteAsync<OrderObject>(order.Id).Wait();
    }

    [Fact] // after a power loss the sale comes back from its file at the next login
    public void J13_interrupted_sale_resumes()
    {
        using (var s = Kiosk()) StartSale(s);
        var file = Path.Combine(BusinessConsts.PowerOffOrderFileDataPath, "protectPoweroffOrder");
        SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("可乐330ml"), 5000);
        var saved = File.ReadAllText(file);
        OrderBusiness.Instance.CancelUnFinishedOrder(); // the process is gone; only the file is left
        Thread.Sleep(500);
        File.WriteAllText(file, saved);
        OrderBusiness.Instance.LoadLocalOrder().Wait(); // as LoginPage does at the first login
        using var again = app.Open("start");
        again.Until(() => again.Nav.Uri.EndsWith("/shopping") && again.Main.Markup.Contains("可乐330ml"));
    }

    [Fact] // staff downloads the data again from the menu
    public void J17_full_download()
    {
        using var s = app.Ready("setting");
        s.Click("下载数据");
        s.Click("全量下载");
        s.Until(() => s.Main.Markup.Contains("下载数据完成..."), 60);
    }

    [Fact] // shift handover: closed, uploaded, back to the menu
    public void J18_shift_handover()
    {
        OrderBusiness.Instance.CancelUnFinishedOrder(); // a sale in progress stops the handover
        using var s = app.Ready("shift-over");
        // the key is enabled once the shift's figures are loaded (a press before that would load them twice at once)
        s.Until(() => s.Main.FindAll("button").Any(b => b.TextContent.Trim() == "确认交班" && !b.HasAttribute("disabled")));
        s.Click("确认交班");
        s.Until(() => s.Nav.Uri.EndsWith("/setting"));
    }

    [Fact] // look up the sales (the paid one shows uploaded) and reprint one
    public void J19_order_query_and_reprint()
    {
        using var s = app.Ready("order-query");
        s.Click("搜索");
        s.Until(() => s.Main.Markup.Contains("已上传"));
        s.Tap(() => s.Main.FindAll("tr").First(r => r.TextContent.Contains("已上传")));
        s.Until(() => s.Main.Markup.Contains("可乐330ml"));
        s.Click("补打");
    }

    [Fact] // a network receipt printer on this machine: test print, then saved for the checkout tickets
    public void J20_printer_setting_and_test_print()
    {
        using var s = app.Ready("printer-setting");
        s.Click("Net");
        s.Until(() => s.Main.FindAll(".ipv4-cell").Count == 4);
        var ip = app.PrinterIp.Split('.');
        for (var i = 0; i < 4; i++) s.Type(() => s.Main.FindAll(".ipv4-cell")[i], ip[i]);
        s.Click("测试");
        s.Until(() => { lock (app.Printed) return app.Printed.Any(b => System.Text.Encoding.GetEncoding("GBK").GetString(b).Contains("测试打印")); });
        s.Click("保存");
        s.Until(() => s.Nav.Uri.EndsWith("/setting"));
        Assert.Equal(app.PrinterIp, PrintHelper.GetPrinterTicket(PrintTicketEnum.结账单).Single().PrinterItem.IpAddress);
    }

    [Fact] // the saved printer tried at 58 mm and left unsaved: the cache and the database keep 80 mm
    public void J20a_a_test_print_left_unsaved_keeps_the_saved_printer()
    {
        int tests() { lock (app.Printed) return app.Printed.Count(b => System.Text.Encoding.GetEncoding("GBK").GetString(b).Contains("测试打印")); }
        var before = tests();
        using (var s = app.Ready("printer-setting"))
        {
            s.Until(() => s.Main.FindAll(".dropdown-item").Any(e => e.TextContent.Trim() == "58"));
            s.Tap(() => s.Main.FindAll(".dropdown-item").First(e => e.TextContent.Trim() == "58"));
            s.Click("测试");
            s.Until(() => tests() > before);
        }
        Assert.Equal(80, BusinessDataCache.Cache.PrinterItems.Single().PageWidth);
        Assert.Equal(80, new InitBusiness().GetDb().Table<PrinterItem>().ToListAsync().Result.Single().PageWidth);
    }

    [Fact] // on the saved printer: the sale's receipt, its reprint and the shift slip come out of it
    public void J20b_receipt_and_shift_slip_printed()
    {
        List<string> texts() { lock (app.Printed) return app.Printed.Select(b => System.Text.Encoding.GetEncoding("GBK").GetString(b)).ToList(); }
        bool printed(string text) => texts().Any(t => t.Contains(text));
        using (var s = app.Ready("login")) // the shift closed by J18_shift_handover: a login opens the next one, which takes the sale
        {
            s.Until(() => s.Main.FindAll("button.login-btn").Any(b => !b.HasAttribute("disabled")));
            s.Type(() => s.Main.FindAll("input")[0], "1001");
            s.Type(() => s.Main.FindAll("input")[1], "123456");
            s.Click("登录");
            s.Until(() => s.Nav.Uri.EndsWith("/setting"));
        }
        using (var s = Kiosk())
        {
            StartSale(s);
            s.Click("结账");
            s.Click("扫码支付");
            s.Scan("134567890123456789");
            s.Until(() => printed("可乐330ml") && printed("微信 2.90"));
        }
        J19_order_query_and_reprint();
        using (var s = app.Ready("order-query")) s.Until(() => printed("(补打)"));
        // the receipts' lines fit the 80 mm paper's 42 characters (GBK bytes; the font commands ESC/FS ! n left out)
        foreach (var line in texts().Where(t => t.Contains("可乐330ml")).SelectMany(t => t.Split('\n')))
            Assert.True(System.Text.Encoding.GetEncoding("GBK").GetByteCount(System.Text.RegularExpressions.Regex.Replace(line, "\u001b@|[\u001b\u001c]!.", "")) <= 42, line);
        J18_shift_handover();
        // the slip's 收款对账: one line for the pay mode with its count and amount, then the total
        using (var s = app.Ready("setting")) s.Until(() => printed("交班单") && printed("收银员:1001") && printed("微信 1 2.90") && printed("合计：  2.90"));
    }

    [Fact] // the update check (the server has no newer version)
    public void J21_upgrade_check()
    {
        using var s = app.Ready("setting");
        s.Click("检查更新");
        s.Until(() => s.Main.Markup.Contains("当前已是最新版本了"));
    }

    [Fact] // the log files, opened and read
    public void J22_read_the_log()
    {
        using var s = app.Ready("log");
        s.Until(() => s.Main.Markup.Contains(DateTime.Now.ToString("yyyy-MM-dd") + ".csv"));
        s.Click(DateTime.Now.ToString("yyyy-MM-dd") + ".csv");
        s.Until(() => s.Main.Markup.Contains("收银员&lt;1001&gt;") || s.Main.Markup.Contains("收银员<1001>"));
    }

    [Fact] // log out and quit
    public void J23_exit()
    {
        OrderBusiness.Instance.CancelUnFinishedOrder(); // a sale in progress stops the exit
        using var s = app.Ready("setting");
        s.Click("退出程序");
        s.Until(() => s.Main.Markup.Contains("您确定要退出吗"));
        s.Click("确认");
        // the logout time is kept in the system_param setting
        s.Until(() => new InitBusiness().GetDb().Table<Config>().Where(c => c.Keys == "system_param").FirstOrDefaultAsync().Result?.Values.Contains("outTime") == true);
        // the app quits: its activity finishes, as the device then closes it
        s.Until(() => app.Host.Activity.IsFinishing);
    }
}
