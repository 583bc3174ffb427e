using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace POS.Tests;

/// <summary>Printing and peripherals (printers added and designed in the settings are in SettingsTests).</summary>
[Collection("pos")]
public class PrintTests(PosApp app)
{
    static Encoding Gbk => Encoding.GetEncoding("GBK");

    /// <summary>A network printer or barcode scale on this machine: keeps the bytes of each connection and answers each
    /// record a scale is sent (ended by 0x03).</summary>
    internal sealed class Device : IDisposable
    {
        readonly TcpListener _listener;
        readonly List<byte[]> _received = new();
        public string Ip { get; } = $"127.61.{Random.Shared.Next(1, 250)}.{Random.Shared.Next(2, 250)}";

        public Device(int port)
        {
            _listener = new TcpListener(IPAddress.Parse(Ip), port);
            _listener.Start();
            _ = Task.Run(async () =>
            {
                while (true) _ = Serve(await _listener.AcceptTcpClientAsync());
            });
        }

        async Task Serve(TcpClient c)
        {
            using (c)
            {
                var s = c.GetStream();
                var all = new MemoryStream();
                var buf = new byte[4096];
                int n;
                try
                {
                    while ((n = await s.ReadAsync(buf)) > 0)
                    {
                        all.Write(buf, 0, n);
                        if (buf[n - 1] == 3) await s.WriteAsync(new byte[] { (byte)'0' });
                    }
                }
                catch (IOException) { }
                lock (_received) _received.Add(all.ToArray());
            }
        }

        public string Text { get { lock (_received) return string.Join("\n", _received.Select(b => Gbk.GetString(b))); } }
        public void Dispose() => _listener.Stop();
    }

    // a re-render can replace a handler between finding and clicking: try again
    static void Retry(Screen s, Action act) => s.Until(() =>
    {
        try { act(); return true; }
        catch (Exception e) when (e is Bunit.Rendering.UnknownEventHandlerIdException or InvalidOperationException or ElementNotFoundException) { return false; }
    });

    static void Press(Screen s, string text) => Retry(s, () => s.Click(text));

    // a new screen starts at "/", which moves on to the cashier page first
    static void Go(Screen s, string route)
    {
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo(route);
    }

    /// <summary>Clicks the element showing this text, or the nearest one around it that takes a click (a radio's input, a tile).</summary>
    internal static void Tap(Screen s, string text) => Retry(s, () =>
    {
        var e = s.Main.FindAll("*").Last(x => x.TextContent.Trim() == text);
        for (; ; e = e.ParentElement ?? throw new InvalidOperationException(text))
        {
            var target = e.HasAttribute("blazor:onclick") ? e : e.QuerySelector("[blazor\\:onclick]");
            if (target != null) { target.Click(); return; }
        }
    });

    static void TypeIp(Screen s, string ip) => Retry(s, () =>
    {
        foreach (var (i, part) in ip.Split('.').Index()) s.Type(() => s.Main.FindAll("input.ipv4-cell")[i], part);
    });

    /// <summary>Ticks the checkbox in the table row that has a cell with this text.</summary>
    static void TickRow(Screen s, string cell) => Retry(s, () =>
    {
        // a component's own markup is apart from the page's: its input is found again in the page by id
        var box = s.Main.FindComponents<Checkbox<bool>>().First(c => s.Main.Find("#" + c.Find("input").Id).Closest("tr")?.QuerySelectorAll("td").Any(td => td.TextContent.Trim() == cell) == true);
        s.Main.InvokeAsync(() => box.Instance.SetState(CheckboxState.Checked)).Wait();
    });

    /// <summary>A network label printer on the listener that prints pre-pack labels, added in settings, and the
    /// pre-pack label template opened with the name and price ticked.</summary>
    static void AddLabelPrinter(Screen s, Device printer, string name)
    {
        Go(s, "edit-printer");
        s.Until(() => s.Main.Markup.Contains("打印机名称"));
        Tap(s, "标签");
        Tap(s, "网口");
        s.Until(() => s.Main.FindAll("input.ipv4-cell").Count == 4);
        TypeIp(s, printer.Ip);
        Retry(s, () => s.Type(() => s.Main.FindAll("label").First(l => l.TextContent.Trim() == "打印机名称：").ParentElement!.QuerySelector("input")!, name));
        Retry(s, () =>
        {
            var box = s.Main.FindComponents<Checkbox<bool>>().First(c => c.Instance.DisplayText == "包装价签（点单即打印）");
            s.Main.InvokeAsync(() => box.Instance.SetState(CheckboxState.Checked)).Wait();
        });
        Press(s, "保存");
        s.Until(() => s.Nav.Uri.EndsWith("/printer-manager"));
        s.Nav.NavigateTo("setting-ticketforlabel");
        s.Until(() => s.Main.Markup.Contains("标签规格"));
        TickRow(s, "品名");
        TickRow(s, "价格");
    }

    [Fact]
    public async Task I7_I6_I5_I1_price_tags_are_printed_on_the_network_label_printer()
    {
        await app.FirstRun;
        using var printer = new Device(9100);
        using var s = app.Open();
        Go(s, "priceticket-setting");
        s.Until(() => s.Main.Markup.Contains("标签打印机设置"));
        Tap(s, "网口");
        s.Until(() => s.Main.FindAll("input.ipv4-cell").Count == 4);
        TypeIp(s, printer.Ip);
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));
        Assert.Equal(printer.Ip, PrintHelper.GetPriceTicketPrinterObject().Data["ip"]);

        s.Nav.NavigateTo("priceticket-design");
        s.Until(() => s.Main.Markup.Contains("标签规格"));
        TickRow(s, "品名");
        TickRow(s, "零售价");
        Press(s, "测试打印");
        s.Until(() => printer.Text.Contains("品名:测试商品"));
        Assert.Contains("零售价:188.00", printer.Text);
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));

        s.Nav.NavigateTo("priceticket-index");
        s.Until(() => s.Main.Markup.Contains("可乐330ml"));
        Tap(s, "可乐330ml");
        s.Until(() => s.Main.Markup.Contains("已选商品数量：1"));
        Press(s, "批量设置打印数");
        s.Until(() => s.Main.Markup.Contains("确认批量修改"));
        Retry(s, () => s.Type(() => s.Main.Find(".modal input"), "2"));
        Press(s, "确认批量修改");
        Press(s, "打印");
        s.Until(() => s.Main.Markup.Contains("本次打印2张"));
        Press(s, "确认");
        s.Until(() => Regex.Matches(printer.Text, "品名:可乐330ml").Count == 2);
    }

    [Fact]
    public async Task Two_specs_of_one_product_are_two_rows_of_the_price_tag_selection()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "priceticket-index");
        try
        {
            s.Click("生鲜");
            foreach (var spec in new[] { "默认", "精品" })
            {
                s.Click(() => s.Main.FindAll(".product-item").FirstOrDefault(x => x.TextContent.Contains("香蕉")));
                s.Until(() => s.Main.Markup.Contains("选择规格：香蕉") && s.Main.FindAll(".specs-items").Count == 2);
                s.Click(() => s.Main.FindAll(".specs-items").First(x => x.TextContent.Contains(spec)));
                s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
            }
            s.Until(() => s.Main.FindAll("tr.cart-item").Count(r => r.TextContent.Contains("香蕉")) == 2);
        }
        finally
        {
            s.Nav.NavigateTo("index");
            s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
            TicketForPricePrintItem.SelectedProductCache.RemoveAll(p => p.Name == "香蕉");
        }
    }

    [Fact]
    public async Task I2_I3_I4_tag_products_are_imported_from_adjustment_receipt_and_price_label_tickets()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "priceticket-index");
        s.Until(() => s.Main.Markup.Contains("已选商品数量：0"));
        foreach (var (kind, ticket, count) in new[] { ("调价单", "AP0001", 1), ("采购入库单", "PR0001", 2), ("价签申请单", "PL0001", 3) })
        {
            Tap(s, kind);
            s.Until(() => s.Main.FindAll(".modal input.datetime-picker-input").Count > 0);
            // the dialog lists today's tickets; the server's are older
            Retry(s, () => s.Type(() => s.Main.Find(".modal input.datetime-picker-input"), "2000-01-01 00:00:00"));
            // the status choice can be lost to a re-render on a cold start: chosen again with each query
            s.Until(() =>
            {
                if (kind == "价签申请单") Tap(s, "未打印");
                Press(s, "查询");
                Thread.Sleep(300);
                return s.Main.Markup.Contains(ticket);
            });
            // the ticket's lines are picked once its details have loaded (the button is enabled then); pressed again
            // while the lines' selection is still loading (请选择引入商品)
            s.Until(() =>
            {
                if (!s.Main.Markup.Contains($"已选商品数量：{count}") && s.Main.FindAll("button").Any(b => b.TextContent.Trim() == "确定引入" && !b.HasAttribute("disabled"))) Press(s, "确定引入");
                Thread.Sleep(300);
                return s.Main.Markup.Contains($"已选商品数量：{count}");
            });
        }
        foreach (var name in new[] { "薯片70g(默认)", "可乐330ml(默认)", "矿泉水550ml(默认)" }) Assert.Contains(name, s.Main.Markup);
    }

    [Fact]
    public async Task I8_I9_J13_pre_pack_label_test_print_and_the_header_print_switches()
    {
        await app.FirstRun;
        using var printer = new Device(9100);
        using var s = app.Open();
        AddLabelPrinter(s, printer, "标签机");
        Press(s, "测试打印");
        s.Until(() => printer.Text.Contains("价格:3"));
        Assert.Contains("\"测试打印\"", printer.Text);

        // the header's pre-pack icon switches package labels off and on (on needs the label printer just added)
        bool Config(string key) => BusinessDataCache.Cache.GlobalConfigBoolValue(key, true);
        foreach (var on in new[] { false, true })
        {
            Retry(s, () => s.Main.Find("img[src*='prepackaging']").Click());
            s.Until(() => Config("packageLabelPrintEnable") == on);
            Assert.Equal(on, BusinessConsts.EnablePrintPackageLabel);
        }
        // the receipt printer icon asks first
        foreach (var on in new[] { false, true })
        {
            Retry(s, () => s.Main.Find("img[src$='/open.png'], img[src$='/close.png']").Click());
            s.Until(() => s.Main.Markup.Contains($"确认要{(on ? "开启" : "关闭")}打印吗？"));
            Press(s, "确认");
            s.Until(() => Config("ticketPrintEnable") == on);
        }
    }

    [Fact]
    public async Task K9_a_barcode_scale_gets_the_PLU_items_imported_from_a_price_adjustment_ticket()
    {
        await app.FirstRun;
        using var scale = new Device(4001);
        using var s = app.Open();
        Go(s, "setting-barcodescale-detail");
        s.Until(() => s.Main.Markup.Contains("条码秤名称"));
        Tap(s, "大华TM系列");
        Retry(s, () => s.Type(() => s.Main.Find("input[placeholder='条码秤名称']"), "1号秤"));
        TypeIp(s, scale.Ip);
        Press(s, "测试地址");
        s.Until(() => s.Main.Markup.Contains($"[{scale.Ip}]连接正常"));
        Press(s, "调价商品");
        s.Until(() => s.Main.Markup.Contains("选择调价单"));
        Retry(s, () => s.Type(() => s.Main.Find(".modal input.datetime-picker-input"), "2000-01-01 00:00:00"));
        Press(s, "查询");
        s.Until(() => s.Main.Markup.Contains("AP0002"));
        TickRow(s, "AP0002");
        Press(s, "确定");
        s.Until(() => s.Main.Markup.Contains("红富士苹果"));
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));
        var saved = (await BarcodeScaleBusiness.Instance.List()).Single(x => x.Name == "1号秤");
        Assert.Equal(scale.Ip, saved.IpAddress);
        Press(s, "全部下传");
        Press(s, "确认");
        s.Until(() => s.Main.Markup.Contains("完成，共1条"));
        // PLU (秤内码 0005), item code 0000005, the promotion price 11.52 in cents, weighed, no shelf life,
        // barcode flag 22 (the server's STEELYARD settings)
        Assert.Contains("!0V0005A0000005001152" + "0" + "000000" + "000" + "22", scale.Text);
    }

    [Fact] // the scale's products hidden by a search on its page stay with the scale when it is saved
    public async Task K9_a_barcode_scale_saved_during_a_search_keeps_the_products_the_search_hid()
    {
        await app.FirstRun;
        var scale = new BarcodeScaleItem { Name = "搜索秤", IpAddress = "127.0.0.1", Port = "4001", BrandName = BarCodeScaleBrandEnum.MT.ToString() };
        await BarcodeScaleBusiness.Instance.Save(scale, ProductBusiness.Instance.GetPosCanSaleProduct().Where(p => p.WeightFlag == 1).Select(p => new BarcodeScaleItemProduct
        {
            Id = SnowFlakeUtil.GetIdStr(), ProductId = p.Id, SpecId = p.SpecId, Name = p.Name, BarCode = p.BarCode, SteelyardCode = p.SteelyardCode
        }).ToList());
        using var s = app.Open();
        Go(s, "setting-barcodescale-detail/" + scale.Id);
        s.Until(() => s.Main.Markup.Contains("香蕉") && s.Main.Markup.Contains("红富士苹果"));
        Retry(s, () => s.Type(() => s.Main.Find("input[placeholder='条码、自编码、名称、助记码']"), "香蕉"));
        Press(s, "搜索");
        s.Until(() => !s.Main.Markup.Contains("红富士苹果"));
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));
        Assert.Equal(["红富士苹果", "香蕉"], (await BarcodeScaleBusiness.Instance.ListItems(scale)).Select(i => i.Name).Order());
    }

    [Fact]
    public async Task K1_to_K8_peripheral_tabs_show_their_settings_the_card_reader_is_saved_and_the_cash_box_opens_through_the_printer()
    {
        await app.FirstRun;
        using var printer = new Device(9100);
        using var s = app.Open();
        // a receipt printer on the network, as the printer settings add it
        Go(s, "edit-printer");
        s.Until(() => s.Main.Markup.Contains("打印机名称"));
        Tap(s, "网口");
        s.Until(() => s.Main.FindAll("input.ipv4-cell").Count == 4);
        TypeIp(s, printer.Ip);
        Retry(s, () => s.Type(() => s.Main.FindAll("label").First(l => l.TextContent.Trim() == "打印机名称：").ParentElement!.QuerySelector("input")!, "收银台"));
        Press(s, "保存");
        s.Until(() => s.Nav.Uri.EndsWith("/printer-manager"));

        s.Nav.NavigateTo("setting-peripheral-index");
        s.Until(() => s.Main.Markup.Contains("外设配置"));
        foreach (var (tab, shows) in new[] { ("副屏", "启用独立顾客显示器"), ("AI识别", "AI识别："), ("客显", "启用LCD/LED顾客显示器") })
        {
            Tap(s, tab);
            s.Until(() => s.Main.Markup.Contains(shows));
        }
        // the pole display takes the serial settings and commands of the first display model
        Switch(s, true);
        Press(s, "保存");
        s.Until(() => BusinessDataCache.Cache.GlobalConfigStringValue("guestshowParameter")?.Contains("27,81,65,d13") == true);
        Tap(s, "读卡器");
        s.Until(() => s.Main.Markup.Contains("启用读卡器"));
        Switch(s, true);
        Press(s, "保存");
        s.Until(() => BusinessDataCache.Cache.GlobalConfigBoolValue("cardreadEnable", false));

        Tap(s, "钱箱");
        s.Until(() => s.Main.Markup.Contains("通过收银打印机连接") || s.Main.FindComponents<BootstrapBlazor.Components.Switch>().Count == 1);
        Switch(s, true);
        s.Until(() => s.Main.Markup.Contains("选择打印机"));
        Tap(s, "收银台");
        Press(s, "测试");
        s.Until(() => s.Main.Markup.Contains("已发送开钱箱指令"));
        // ESC p: the printer pulses the drawer
        s.Until(() => printer.Text.Contains("\u001bp"));
    }

    static void Switch(Screen s, bool on) => Retry(s, () =>
    {
        var sw = s.Main.FindComponents<BootstrapBlazor.Components.Switch>().Single();
        s.Main.InvokeAsync(() => sw.Instance.ValueChanged.InvokeAsync(on)).Wait();
    });

    static List<string> Cell(PrintItemType type, int width, PrintItemAlign align, PrintItemCutType cut, object value, PrintItemFontSize size = PrintItemFontSize.Normal, string title = null)
        => new PGridUtil().GetPrtItemValue(type, title, null, null, null, width, size, align, cut, value);

    [Fact]
    public void Receipt_columns_are_measured_in_GBK_bytes_when_they_wrap_cut_and_pad()
    {
        // a Chinese character takes two bytes of the column; a character that would cross the edge starts the next line
        Assert.Equal(new[] { "红富士苹", "果大果  " }, Cell(PrintItemType.Text, 8, PrintItemAlign.Left, PrintItemCutType.ChangeLine, "红富士苹果大果"));
        Assert.Equal(new[] { "3瓶", "可乐" }, Cell(PrintItemType.Text, 4, PrintItemAlign.Left, PrintItemCutType.ChangeLine, "3瓶可乐"));
        // cut to the column, from the right end or the left end, or shortened with "..."
        Assert.Equal(new[] { "红富 " }, Cell(PrintItemType.Text, 5, PrintItemAlign.Left, PrintItemCutType.CutRight, "红富士苹果"));
        Assert.Equal(new[] { " 苹果" }, Cell(PrintItemType.Text, 5, PrintItemAlign.Right, PrintItemCutType.CutLeft, "红富士苹果"));
        Assert.Equal(new[] { "红富... " }, Cell(PrintItemType.Text, 8, PrintItemAlign.Left, PrintItemCutType.ShowOmit, "红富士苹果"));
        // numbers are formatted with two decimals; a double-width font has half the characters (an odd gap: the extra space on the right)
        Assert.Equal(new[] { "    3.50" }, Cell(PrintItemType.Number, 8, PrintItemAlign.Right, PrintItemCutType.CutRight, 3.5m));
        Assert.Equal(new[] { "12.80 " }, Cell(PrintItemType.Number, 12, PrintItemAlign.Center, PrintItemCutType.CutRight, 12.8m, PrintItemFontSize.DoubleWidth));
        Assert.Equal(new[] { "数量:   2.00" }, Cell(PrintItemType.Number, 12, PrintItemAlign.Spacing, PrintItemCutType.CutRight, 2m, title: "数量"));
        // each padded line fills its column exactly in the bytes the printer is sent
        Assert.Equal(8, Gbk.GetByteCount(Cell(PrintItemType.Text, 8, PrintItemAlign.Center, PrintItemCutType.CutRight, "香蕉").Single()));
    }

    [Fact]
    public void Custom_receipt_items_are_laid_out_two_a_line()
    {
        var items = Enumerable.Range(0, 3).Select(_ => new PrintItemTemplate { Width = 10 }).ToList();
        PrintHelper.AdaptiveLayout(items, 48);
        Assert.Equal(new[] { (24, PrintItemAlign.Left, false), (24, PrintItemAlign.Right, true), (24, PrintItemAlign.Left, true) },
            items.Select(i => (i.Width, i.Align, i.NewLine)));
        var one = new List<PrintItemTemplate> { new() { Width = 10 } };
        PrintHelper.AdaptiveLayout(one, 48);
        Assert.Equal((10, PrintItemAlign.Left, true), (one[0].Width, one[0].Align, one[0].NewLine));
    }

    [Fact]
    public async Task K7_the_AI_module_stays_unactivated_and_offers_no_learned_data_to_clear()
    {
        await app.FirstRun;
        await BusinessDataCache.Cache.SaveConfig("aiIndentifyGroup", "aiIndentifyenabled", "1");
        using var s = app.Open();
        Go(s, "setting-peripheral-index");
        s.Until(() => s.Main.Markup.Contains("外设配置"));
        Tap(s, "AI识别");
        s.Until(() => s.Main.Markup.Contains("未激活"));
        Assert.DoesNotContain("清除学习数据", s.Main.Markup);
        await BusinessDataCache.Cache.SaveConfig("aiIndentifyGroup", "aiIndentifyenabled", "0");
    }

    [Fact]
    public async Task B25_a_pre_pack_label_prints_on_the_label_printer_when_a_weighed_line_is_added()
    {
        await app.FirstRun;
        using var printer = new Device(9100);
        using var s = app.Open();
        AddLabelPrinter(s, printer, "包装签");
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));

        // the scale barcode of 1.25 kg of apples (a product marked for labels) is scanned on the cashier page
        s.Nav.NavigateTo("index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        foreach (var e in Android.Views.KeyCharacterMap.Load(Android.Views.KeyCharacterMap.VirtualKeyboard).GetEvents("2200005012505\n".ToCharArray()))
            app.Host.Activity.DispatchKeyEvent(e);
        s.Until(() => printer.Text.Contains("\"红富士苹果\""));
        // the line's price: the seed's promotion price of the apple
        Assert.Contains("价格:11.52", printer.Text);
        // the cashier's 标签 key (under 更多 here) takes the selected line to the label print page at the line's price
        Retry(s, () => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == "更多").MouseDown());
        Retry(s, () => s.Main.FindAll(".item").First(x => x.TextContent == "标签").Click());
        s.Until(() => s.Nav.Uri.EndsWith("/priceticket-index") && s.Main.Markup.Contains("红富士苹果(默认)"));
        Assert.Matches("红富士苹果[\\s\\S]*11.52", s.Main.Markup);
        s.Nav.NavigateTo("index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        TicketForPricePrintItem.SelectedProductCache.RemoveAll(p => p.Name == "红富士苹果");
        Retry(s, () => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == "消单").MouseDown());
        Press(s, "确认");
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0);
    }
}
