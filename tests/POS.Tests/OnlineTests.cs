/*
 * End-to-end xUnit tests that drive the store app's Blazor pages with bUnit while a replacement
 * server and its MQTT broker stand in for the online shop. Publish adds a row through the server's
 * admin route, and the app then reacts to the pushed message. Each test either clicks a row button
 * through ClickInRow and checks the result through ServerStatus or the local order store, or reads
 * notices through NoticeApi. All tests share one PosApp fixture, so server data, read notices and
 * saved config carry over from test to test. That is why notice tests clear unread ones first and
 * customer-screen tests switch the screen back off.
 */
using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using Newtonsoft.Json.Linq;

namespace POS.Tests;

/// <summary>The online shop page, store notices and the background jobs against the replacement server and its broker.</summary>
[Collection("pos")]
public class OnlineTests(PosApp app)
{
    /// <summary>Adds a row the way the online shop does (the server tells the store over MQTT) once the app listens.</summary>
    async Task<JObject> Publish(string col, JObject row)
    {
        // The subscription has to exist before the server publishes; a message sent while nothing
        // is subscribed would not reach this app.
        await Listening();
        using var http = new HttpClient();
        // The admin route comes from the API base URL. For example, with a base ending in "/api"
        // and col "mallOrders", the post goes to ".../admin/mallOrders". The JSON goes as a raw
        // string body.
        var reply = await http.PostAsync(BusinessConsts.ApiUrl.Replace("/api", "/admin/" + col), new StringContent(row.ToString()));
        // The status code is not checked. A body that is not a JSON object makes Parse throw,
        // which fails the test. Callers read the server-assigned "id" from this reply.
        return JObject.Parse(await reply.Content.ReadAsStringAsync());
    }

    /// <summary>NetworkJob (ruok) has set the app online and MqttJob has subscribed on the broker.</summary>
    async Task Listening()
    {
        // Polls every 200 ms for up to 60 seconds. On timeout it carries on without throwing, so a
        // later wait is where such a test fails.
        await app.FirstRun;
        var until = DateTime.Now.AddSeconds(60);
        while (!BusinessConsts.Online && DateTime.Now < until) await Task.Delay(200);
        // Runs the subscribe job directly instead of waiting for its schedule.
        await new MqttJob().Execute();
    }

    /// <summary>
    /// Builds a one-line shop order whose sums agree: 2 × 3.5 = 7.0 for the line, the order and the
    /// single 微信 payment. storeId matches the notices' store, and deliveryCode 8888 is the code the
    /// pickup test accepts.
    /// </summary>
    static JObject Order(string tradeNo, int status, int returnStatus = 0, int postWay = 1) => JObject.FromObject(new
    {
        tradeNo, orderType = "1", storeId = "20001", saleDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), name = "测试", phone = "13700000009",
        orderStatus = status, paymentStatus = 1, returnStatus, agreeStatus = 0, postWay, deliveryCode = "8888", amount = 7.0, receivableAmount = 7.0, paidAmount = 7.0,
        items = new[] { new { productId = "70001", specId = "71001", productNo = "000001", productName = "可乐330ml", salePrice = 3.5, price = 3.5, quantity = 2, amount = 7.0, receivableAmount = 7.0, totalReceivableAmount = 7.0 } },
        pays = new[] { new { no = "05", name = "微信", amount = 7.0, inputAmount = 7.0, paidAmount = 7.0 } }
    });

    /// <summary>
    /// Waits for the start page before navigating, so the startup redirect cannot replace the
    /// takeout route. 订单号 in the markup means the order table has rendered.
    /// </summary>
    static Screen OpenShop(PosApp app)
    {
        var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("/takeout-index");
        s.Until(() => s.Main.Markup.Contains("订单号"));
        return s;
    }

    static void ClickInRow(Screen s, string tradeNo, string button)
    {
        // Waits for the button as well as the trade number, because a row can show before its
        // action buttons do.
        s.Until(() => s.Main.FindAll("tr").Any(tr => tr.TextContent.Contains(tradeNo) && tr.TextContent.Contains(button)));
        // The lookup sits in a lambda so it is evaluated at click time. The button must match the
        // trimmed text exactly, not just contain it.
        s.Click(() => s.Main.FindAll("tr").First(tr => tr.TextContent.Contains(tradeNo)).QuerySelectorAll("button").First(b => b.TextContent.Trim() == button));
    }

    /// <summary>
    /// Reads the first entry of the server's answer, so an empty list throws instead of returning a
    /// status.
    /// </summary>
    static async Task<TakeoutOrderStatus> ServerStatus(string id) => (await new TakeoutApi().TakeoutOrder(id)).ListData[0].OrderStatus;

    [Fact]
    public async Task New_order_pushed_over_mqtt_shows_up_and_accepting_books_and_uploads_a_local_sale()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        // Status 2 is the state in which the row offers 接单.
        var order = await Publish("mallOrders", Order("WT-ACCEPT", 2));
        ClickInRow(s, "WT-ACCEPT", "接单");
        // Accepting books a local sale under the same trade number. The count of 1 also shows it
        // was booked once, not twice.
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-ACCEPT").Result.Count == 1);
        Assert.Equal(TakeoutOrderStatus.待发货, await ServerStatus((string)order["id"]));
        // The local sale keeps the pushed paid amount of 7.0.
        Assert.Equal(7.0m, OrderBusiness.Instance.GetOrderByTradeNo("WT-ACCEPT").Result[0].PaidAmount);
        // OrderUploadJob sends the sale to the server
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-ACCEPT").Result[0].UploadStatus == 1, 60);
    }

    [Fact]
    public async Task Approving_a_pushed_return_application_refunds_it_and_books_a_local_return()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        // the return-application message switches the page to 退单申请
        await Publish("mallOrders", Order("WT-RETURN", 12, returnStatus: 1));
        ClickInRow(s, "WT-RETURN", "同意");
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-RETURN").Result.Count == 1);
        // A return is booked with the sign flipped: the pushed 7.0 becomes -7.0.
        Assert.Equal(-7.0m, OrderBusiness.Instance.GetOrderByTradeNo("WT-RETURN").Result[0].PaidAmount);
        // The page also has to close its dialog after the success message.
        s.Until(() => s.Main.Markup.Contains("退货成功") && s.Main.FindAll(".modal-dialog").Count == 0);
    }

    [Fact]
    public async Task Approving_the_return_of_a_line_with_a_flavor_and_a_promotion_books_both_negative()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        // the line comes with its pay share, so the return is booked from the line as it is (not recalculated)
        var order = Order("WT-FLAVOR", 12, returnStatus: 1);
        // Edits the line object inside the order payload in place before it is published.
        var item = (JObject)order["items"]![0]!;
        item["flavors"] = JArray.FromObject(new[] { new { id = "WT-FLAVOR-F", tradeNo = "WT-FLAVOR", name = "加冰", count = 2, baseQuantity = 1 } });
        item["promotions"] = JArray.FromObject(new[] { new { id = "WT-FLAVOR-P", tradeNo = "WT-FLAVOR", promotionType = (int)PromotionType.线上促销, reason = "线上促销", amount = 7.0, discountAmount = 0.5 } });
        item["itemPayList"] = JArray.FromObject(new[] { new { id = "WT-FLAVOR-S", tradeNo = "WT-FLAVOR", no = "05", name = "微信", shareAmount = 7.0 } });
        await Publish("mallOrders", order);
        ClickInRow(s, "WT-FLAVOR", "同意");
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-FLAVOR").Result.Count == 1);
        // Single fails if the return wrote no make row or more than one, so a doubled booking is
        // caught here.
        var flavor = (await OrderBusiness.Instance.Query<FlavorItem>("select * from pos_order_item_make where tradeNo=?", "WT-FLAVOR")).Single();
        var promotion = (await OrderBusiness.Instance.Query<PromotionItem>("select * from pos_order_item_promotion where tradeNo=?", "WT-FLAVOR")).Single();
        // Each value is the pushed one negated: count 2 → -2, amount 7.0 → -7.0, discount 0.5 →
        // -0.5.
        Assert.Equal((-2m, -7.0m, -0.5m), (flavor.Quantity, promotion.Amount, promotion.DiscountAmount));
    }

    [Fact]
    public async Task A_published_store_notice_is_announced_and_counted_and_reading_it_clears_it()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        await Publish("notices", JObject.FromObject(new { storeId = "20001", theme = "测试通知", type = 1, content = "今晚盘点", publisher = "总部" }));
        s.Until(() => s.Main.Markup.Contains("收到新的门店通知"));
        // Status 0 lists unread notices. The count taken here is the baseline for the drop checked
        // below.
        var unread = (await new NoticeApi().StoreNoticeList(0)).ListData.Count;
        Assert.True(unread > 0);
        // Clicks the element around the notice icon, since the image itself is not the clickable
        // control.
        s.Click(() => s.Main.Find("img[src*='notice.png']").ParentElement!);
        s.Until(() => s.Main.Markup.Contains("已阅(r)"));
        s.Click("已阅(r)");
        // Passes once the server's unread count falls below the baseline and no dialog remains
        // open.
        s.Until(() => new NoticeApi().StoreNoticeList(0).Result.ListData.Count < unread && s.Main.FindAll(".modal-dialog").Count == 0);
    }

    /// <summary>
    /// Blocks on the API call so the result can be used inside Until predicates. The tests pass 0
    /// for unread notices.
    /// </summary>
    static List<NoticeDetailInfo> Notices(int status) => new NoticeApi().StoreNoticeList(status).Result!.ListData;

    /// <summary>Reads every unread notice on the server: the notice key then opens the list (门店公告), and a test's own notices are the only unread ones.</summary>
    static async Task ReadAllNotices()
    {
        var unread = Notices(0);
        // Marks the notices read by their recipient ids and skips the call when nothing is unread.
        if (unread.Count > 0) await new NoticeApi().StoreNoticeRead(unread.Select(n => n.RecipientID).ToList());
    }

    static void OpenNotices(Screen s) => s.Click(() => s.Main.Find("img[src*='notice.png']").ParentElement!);

    [Fact]
    public async Task Next_in_the_notice_dialog_reads_the_notice_it_shows_so_closing_after_it_leaves_none_unread()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        // Clears older unread notices so that the two published next are the only ones counted.
        await ReadAllNotices();
        foreach (var theme in new[] { "通知甲", "通知乙" })
            await Publish("notices", JObject.FromObject(new { storeId = "20001", theme, type = 1, content = "请查看", publisher = "总部" }));
        OpenNotices(s);
        // Opening the dialog reads the notice it shows first, which leaves one of the two unread.
        s.Until(() => Notices(0).Count == 1);
        s.Click("下一条(t)");
        // Key Q closes the dialog after 下一条 has read the second notice.
        app.Press(Android.Views.Keycode.Q);
        s.Until(() => Notices(0).Count == 0 && s.Main.FindAll(".modal-dialog").Count == 0);
    }

    [Fact]
    public async Task A_notice_read_by_opening_it_in_the_notice_list_can_then_be_deleted()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        await ReadAllNotices();
        OpenNotices(s);
        // The list must be open before the notice is published, so that 刷新 is what brings the new
        // notice in.
        s.Until(() => s.Main.Markup.Contains("删除(d)"));
        // a second after any notice before it, so it is the newest: the refresh lists it first and opens it
        await Task.Delay(1000);
        await Publish("notices", JObject.FromObject(new { storeId = "20001", theme = "待删通知", type = 1, content = "请删除", publisher = "总部" }));
        s.Click("刷新(r)");
        s.Until(() => s.Main.FindAll(".notice-item.selected").Any(n => n.TextContent.Contains("待删通知")));
        // opening it reads it; delete, which acts on a read notice only, then asks to confirm
        s.Until(() =>
        {
            // Clicks again until the confirm prompt appears. A click that lands before opening has
            // marked the notice read gets no prompt.
            if (!s.Main.Markup.Contains("确认要删除公告吗")) s.Click("删除(d)");
            return s.Main.Markup.Contains("确认要删除公告吗");
        });
        s.Click("确认");
        // The deleted theme must be absent from the server's list for status 2.
        s.Until(() => Notices(2).All(n => n.Theme != "待删通知"));
        app.Press(Android.Views.Keycode.Q);
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
    }

    /// <summary>Types into the input of a dialog field by its label.</summary>
    static void Fill(Screen s, string label, string value) =>
        s.Type(() => s.Main.Find("#" + s.Main.FindAll(".modal-dialog label").Last(l => l.TextContent.Contains(label)).GetAttribute("for")), value);

    [Fact]
    public async Task Rejecting_a_new_order_with_a_reason_cancels_it_on_the_server()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        var order = await Publish("mallOrders", Order("WT-REJECT", 2));
        ClickInRow(s, "WT-REJECT", "拒单");
        s.Until(() => s.Main.Markup.Contains("拒单原因"));
        // Confirms the dialog as it opens, without typing anything.
        s.Click("确定");
        s.Until(() => ServerStatus((string)order["id"]).Result == TakeoutOrderStatus.取消订单);
        // Once cancelled, the order leaves the page's current list.
        s.Until(() => !s.Main.Markup.Contains("WT-REJECT"));
    }

    [Fact]
    public async Task Shipping_needs_a_waybill_number_then_the_server_has_it_shipped()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        var order = await Publish("mallOrders", Order("WT-SHIP", 3));
        ClickInRow(s, "WT-SHIP", "发货");
        s.Until(() => s.Main.Markup.Contains("快递单号"));
        // Confirming with the field empty has to be refused with 请输入快递单号 before a number is typed.
        s.Click("确定");
        s.Until(() => s.Main.Markup.Contains("请输入快递单号"));
        Fill(s, "快递单号", "SF1001");
        s.Click("确定");
        s.Until(() => ServerStatus((string)order["id"]).Result == TakeoutOrderStatus.已发货);
        // The typed waybill number is stored on the server order.
        Assert.Equal("SF1001", (await new TakeoutApi().TakeoutOrder((string)order["id"])).ListData[0].ExpressNo);
    }

    [Fact]
    public async Task Self_pickup_refuses_a_wrong_code_and_completes_with_the_right_one()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        // postWay 0 makes this a self-pickup order.
        var order = await Publish("mallOrders", Order("WT-PICKUP", 11, postWay: 0));
        // the order message switches the list to 待处理 when it comes: then pick 待自提 until the order shows
        s.Until(() => s.Main.Markup.Contains("有新的微店订单"));
        s.Until(() =>
        {
            // The predicate ends only when the order's row shows with its 提货 button. Until then
            // each pass picks the 待自提 filter again.
            if (s.Main.FindAll("tr").Any(tr => tr.TextContent.Contains("WT-PICKUP") && tr.TextContent.Contains("提货"))) return true;
            try { s.Main.FindAll(".dropdown-item").First(i => i.TextContent.Trim() == "待自提").Click(); }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) { } // the list was being re-rendered
            return false;
        });
        ClickInRow(s, "WT-PICKUP", "提货");
        s.Until(() => s.Main.Markup.Contains("提货码"));
        // 1234 differs from the order's deliveryCode 8888, so it must be refused.
        Fill(s, "提货码", "1234");
        s.Click("确定");
        s.Until(() => s.Main.Markup.Contains("核销码错误"));
        // The right code completes the order on the server.
        Fill(s, "提货码", "8888");
        s.Click("确定");
        s.Until(() => ServerStatus((string)order["id"]).Result == TakeoutOrderStatus.已完成);
    }

    [Fact]
    public async Task A_shop_order_message_while_group_orders_show_leaves_their_status_filter()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        s.Click("拼团");
        s.Click(() => s.Main.FindAll(".dropdown-item").FirstOrDefault(i => i.TextContent.Trim() == "已收货"));
        // a received group order of today, added by the shop: its message (a new 微店 order, 待处理) comes while 拼团 shows
        var order = Order("WT-GROUP", 3);
        // These fields make the pushed order a group order whose status is 已收货 (3), matching the
        // filter chosen above.
        order["x_group"] = 1; order["groupOrderStatus"] = 3;
        await Publish("mallOrders", order);
        s.Until(() => s.Main.Markup.Contains("有新的微店订单"));
        // the search still asks for 已收货 group orders, not for the pushed 待处理
        s.Click("搜索");
        // Passes only if the 已收货 filter survived the message, because that search is what finds
        // the group order.
        s.Until(() => s.Main.FindAll("tr").Any(tr => tr.TextContent.Contains("WT-GROUP")));
    }

    [Fact]
    public async Task The_shop_is_set_to_rest_and_open_again_on_the_server_and_auto_accept_is_kept_locally()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        s.Click("网店管理");
        s.Until(() => s.Main.Markup.Contains("正在营业"));
        // Reads the server's business flag: 0 after 设置休息 and 1 after 设置营业.
        static int Flag() => new TakeoutApi().WeiDianPoiInfo().Result.ListData[0].MallBusinessFlag;
        s.Click("设置休息");
        // Both the page text and the server flag must change before the step counts as done.
        s.Until(() => s.Main.Markup.Contains("门店休息") && Flag() == 0);
        s.Click("设置营业");
        s.Until(() => s.Main.Markup.Contains("正在营业") && Flag() == 1);
        s.Click("开启自动接单");
        // Auto-accept is checked in the local config cache, not on the server.
        s.Until(() => BusinessDataCache.Cache.GlobalConfigBoolValue("weidian_confirm_auto"));
        s.Click("关闭自动接单");
        s.Until(() => !BusinessDataCache.Cache.GlobalConfigBoolValue("weidian_confirm_auto"));
    }

    [Fact]
    public async Task The_customer_screen_follows_the_cart_also_when_a_parked_sale_is_recalled()
    {
        await app.FirstRun;
        // The customer screen is switched on in saved config before anything renders.
        await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("vicescreen", "vicescreenEnable", "1"));
        // the caption in the font chosen at 设置 → 外设 → 副屏
        await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("vicescreen", "vicescreenParameter",
            JsonUtils.Serialize(new ViceSettingParam { ShowCaption = true, Font = SystemFont.小字 })));
        // A second bUnit context renders the customer screen as a separate page next to the
        // cashier page.
        using var vice = new BunitContext();
        vice.JSInterop.Mode = JSRuntimeMode.Loose;
        // Registers the app's services in the second context so the customer screen can be
        // rendered there.
        app.Host.AddAppServices(vice.Services);
        var screen = vice.Render<Secondary>(p => p.Add(x => x.IsSecondary, true));
        using var s = app.Open();
        // font-small on the marquee shows the 小字 font choice reached the customer screen.
        s.Until(() => s.Nav.Uri.EndsWith("/index") && screen.Markup.Contains("总件数") && screen.Markup.Contains("marquee-word font-small"));
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        s.Click("矿泉水550ml");
        s.Until(() => screen.Markup.Contains("矿泉水550ml"));
        s.Click("挂单");
        // Parking the sale empties the cart, so the item leaves the customer screen.
        s.Until(() => !screen.Markup.Contains("矿泉水550ml"));
        // the recall button carries the count of parked sales
        s.Click(() => s.Main.FindAll(".cash-total-btn button").First(b => b.TextContent.Contains("取单")));
        s.Until(() => s.Main.FindAll(".modal-dialog").Any(m => m.TextContent.Contains("提取(Enter)") && m.TextContent.Contains("矿泉水550ml")));
        s.Click("提取(Enter)");
        // The recalled sale shows on the customer screen again.
        s.Until(() => screen.Markup.Contains("矿泉水550ml"));
        // leave an empty cart
        s.Click("挂单");
        s.Until(() => !screen.Markup.Contains("矿泉水550ml"));
        // Switches the customer screen off again because the saved config is shared with later
        // tests.
        await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("vicescreen", "vicescreenEnable", "0"));
    }

    [Fact]
    public async Task The_customer_screen_opened_on_a_cart_shows_it_and_the_scanner_keeps_working()
    {
        await app.FirstRun;
        await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("vicescreen", "vicescreenEnable", "1"));
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index") && s.Main.FindAll(".shortcut-item").Count > 0);
        s.Click("矿泉水550ml");
        // Exactly one cart line before the customer screen opens.
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 1);
        // the host's customer screen, opened later than the cashier page (as a browser may open it)
        using var vice = new BunitContext();
        vice.JSInterop.Mode = JSRuntimeMode.Loose;
        // Uses the host's customer-screen services instead of the app services used in the test
        // above.
        app.Host.AddCustomerScreenServices(vice.Services);
        var screen = vice.Render<Secondary>(p => p.Add(x => x.IsSecondary, true));
        // A customer screen opened later still picks up the cart that already exists.
        s.Until(() => screen.Markup.Contains("矿泉水550ml"));
        // Turns the barcode plus a newline into virtual-keyboard key events and feeds them to the
        // activity, the same path a keyboard-style scanner takes.
        foreach (var e in Android.Views.KeyCharacterMap.Load(Android.Views.KeyCharacterMap.VirtualKeyboard).GetEvents("6901234567892\n".ToCharArray()))
            app.Host.Activity.DispatchKeyEvent(e);
        // The scan adds a second cart line, and the customer screen shows its 薯片70g name.
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 2 && screen.Markup.Contains("薯片70g"));
        s.Click("挂单");
        s.Until(() => !screen.Markup.Contains("矿泉水550ml"));
        // Switches the customer screen off again for later tests.
        await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("vicescreen", "vicescreenEnable", "0"));
    }

    [Fact]
    public async Task A_product_added_on_another_till_reaches_this_one_by_the_brokers_data_update_message()
    {
        // Listens first, since the product only arrives through a broker message.
        await Listening();
        // Creates the product on the server the way another till would, without touching this app.
        await new CommonApi().CreateNewProduct(new() { ["barcode"] = "6909999000001", ["name"] = "推送测试品", ["salePrice"] = "1.5", ["purPrice"] = "1" });
        using var s = app.Open();
        // The null-conditional and == true keep the predicate false while the product list is
        // still null.
        s.Until(() => ProductBusiness.Instance.GetCanSaleProduct()?.Any(p => p.BarCode == "6909999000001" && p.Name == "推送测试品") == true);
    }
}
