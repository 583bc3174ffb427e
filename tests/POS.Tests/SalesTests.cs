/*
 * Drives the cashier page end to end through the shared PosApp, feeding it input the way the till
 * receives it: scanner codes become Android key events dispatched to the activity, and shortcut
 * keys get mouse-down events. Progress is checked by polling the rendered markup, mostly the cart
 * rows that Cart flattens to space-separated text, and at the end against saved order rows read
 * through OrderBusiness. Every test begins with Cashier, or with Weighing, which calls it, and
 * then uses Scan, Key, More or PayInCash on the Screen it returns. Tests that change store
 * settings, the scale or cached sales rules put them back in finally blocks, because the other
 * tests in the "pos" collection run against the same app and cache.
 */
using Android.Views;
using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace POS.Tests;

/// <summary>B: the cashier page /index as a cashier drives it: codes sent by the keyboard-wedge scanner, the function keys
/// of the shortcut panel, the dialogs they open. Each test starts from an empty cart and leaves one behind.</summary>
[Collection("pos")]
public class SalesTests(PosApp app)
{
    /// <summary>
    /// Awaiting FirstRun before opening the screen makes sure the shared app's start-up task has
    /// completed. Any line left in the cart by a test that stopped midway is cancelled here, so
    /// tests can count cart rows from zero.
    /// </summary>
    async Task<Screen> Cashier()
    {
        await app.FirstRun;
        var s = app.Open();
        // The route alone is not enough: Key looks up shortcut items, so the wait also needs at
        // least one of them rendered.
        s.Until(() => s.Nav.Uri.EndsWith("/index") && s.Main.FindAll(".shortcut-item").Count > 0);
        if (Cart(s).Count > 0) CancelOrder(s);
        return s;
    }

    /// <summary>The code and Enter as the scanner sends them: key events through MainActivity.DispatchKeyEvent.</summary>
    void Scan(string code)
    {
        // GetEvents turns each character into the down and up key events of the virtual keyboard
        // map, and the appended "\n" becomes Enter, which submits the code. Scan("") therefore
        // sends Enter alone, and the tests use it to confirm whichever dialog is open.
        foreach (var e in KeyCharacterMap.Load(KeyCharacterMap.VirtualKeyboard).GetEvents((code + "\n").ToCharArray()))
            app.Host.Activity.DispatchKeyEvent(e);
    }

    /// <summary>
    /// Each cart row's text with every whitespace run collapsed to one space, because a null
    /// separator array splits on whitespace. Assertions can then match fragments such as "1 9.9
    /// 9.90": quantity, price and amount in the order the page shows them.
    /// </summary>
    static List<string> Cart(Screen s) => s.Main.FindAll(".cart-item-wrap").Select(x => string.Join(" ", x.TextContent.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))).ToList();

    /// <summary>
    /// Shortcut keys react to mouse-down, so that is the event fired. The element is passed as a
    /// function rather than an element, and the match is on the whole trimmed label, so a partial
    /// name finds nothing and First throws.
    /// </summary>
    static void Key(Screen s, string name) => s.Fire(() => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == name), e => e.MouseDown());

    /// <summary>
    /// Used by Cashier and as the last step of most tests. The 确认 click waits until the "确定消单"
    /// prompt is shown, and the final wait for an empty cart keeps the next step from seeing the
    /// old lines.
    /// </summary>
    static void CancelOrder(Screen s)
    {
        Key(s, "消单");
        s.Until(() => s.Main.Markup.Contains("确定消单"));
        s.Click("确认");
        s.Until(() => Cart(s).Count == 0);
    }

    /// <summary>
    /// Four lookup paths are tried in a fixed order: a 13-digit barcode, a 6-digit PLU, then two
    /// scale barcodes. Each wait expects the new line at the next index, so cart order equals scan
    /// order.
    /// </summary>
    [Fact]
    public async Task Scanning_a_barcode_a_PLU_and_a_scale_barcode_adds_the_lines()
    {
        using var s = await Cashier();
        Scan("6901234567890");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("可乐330ml"));
        Scan("000003");
        s.Until(() => Cart(s).Count == 2 && Cart(s)[1].Contains("薯片70g"));
        // 13 digits: prefix 22, product code 00005, weight 01.250 kg (07 = weight code), check digit
        Scan("2200005012505");
        s.Until(() => Cart(s).Count == 3 && Cart(s)[2].StartsWith("红富士苹果") && Cart(s)[2].Contains("1.25"));
        // 18 digits: prefix, code, weight 1.250, amount 16.00: the scale's unit price 12.80 holds
        Scan("220000501250016000");
        // The line reads 1.25 12.80 16.00 because 12.80 × 1.25 = 16.00: the amount carried in the
        // code and the weight decide the line.
        s.Until(() => Cart(s).Count == 4 && Cart(s)[3].Contains("1.25 12.80 16.00"));
        Scan("999999");
        // A code that matches no product adds nothing and opens an error dialog naming the code;
        // it is closed with 关闭 before CancelOrder uses the shortcut panel.
        s.Until(() => s.Main.Markup.Contains("商品[999999]不存在"));
        s.Click("关闭");
        CancelOrder(s);
    }

    /// <summary>
    /// The water line starts at quantity 1 and price 2. 数量加 gives "2 2 4.00" and 数量减 brings it back
    /// to "1 2 2.00". 删除 then removes the only line, which is the selected one, so no cleanup is
    /// needed.
    /// </summary>
    [Fact]
    public async Task Plus_minus_and_delete_change_the_selected_line()
    {
        using var s = await Cashier();
        Scan("6901234567891");
        s.Until(() => Cart(s).Count == 1);
        Key(s, "数量加");
        s.Until(() => Cart(s)[0].Contains("2 2 4.00"));
        Key(s, "数量减");
        s.Until(() => Cart(s)[0].Contains("1 2 2.00"));
        Key(s, "删除");
        s.Until(() => Cart(s).Count == 0);
    }

    /// <summary>
    /// The loop waits after every scan for quantity i at 2.9, so scans never queue ahead of the
    /// cart. For example, i = 3 expects "3 2.9 8.70".
    /// </summary>
    [Fact]
    public async Task Cola_scanned_past_its_special_price_limit_of_5_sells_the_rest_at_the_normal_price()
    {
        using var s = await Cashier();
        for (var i = 1; i <= 5; i++)
        {
            Scan("6901234567890");
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains($"{i} 2.9 {i * 2.9m:0.00}"));
        }
        // The sixth scan goes past the limit. The first line stays at 5 × 2.9 = 14.50, and a
        // second line at the normal price 3.5 appears.
        Scan("6901234567890");
        s.Until(() => Cart(s).Count == 2 && Cart(s)[0].Contains("5 2.9 14.50") && Cart(s)[1].Contains("1 3.5 3.50"));
        // A seventh scan adds a third line at 3.5 instead of raising the second, as the check on
        // index 2 shows.
        Scan("6901234567890");
        s.Until(() => Cart(s).Count == 3 && Cart(s)[0].Contains("5 2.9 14.50") && Cart(s)[2].Contains("1 3.5 3.50"));
        // Read from the business layer, not from the page: 14.50 + 3.50 + 3.50 = 21.50.
        Assert.Equal(21.50m, OrderBusiness.Instance.LoadUnFinishedOrder().ReceivableAmount);
        CancelOrder(s);
    }

    [Fact]
    public async Task The_deposit_key_keeps_part_of_the_selected_line_for_the_member_and_the_checkout_saves_the_deposit()
    {
        using var s = await Cashier();
        Scan("6901234567892");
        s.Until(() => Cart(s).Count == 1);
        Key(s, "数量加");
        // 2 × 5.44 = 10.88. The line needs quantity 2 so that a deposit of 3 can be refused and a
        // deposit of 1 accepted.
        s.Until(() => Cart(s)[0].Contains("2 5.44 10.88"));
        Key(s, "会员");
        s.Until(() => s.Main.Markup.Contains("会员身份认证"));
        // The member is found by scanning the mobile number into the 会员 dialog. The wait also
        // requires the dialog to be closed, so the member is attached before 寄存 is opened.
        Scan("13800000001");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0 && s.Main.Markup.Contains("张三"));
        More(s, "寄存");
        s.Until(() => s.Main.FindAll(".modal-title").Any(t => t.TextContent.Trim() == "寄存") && s.Main.FindAll(".num-key").Count > 0);
        // A deposit of 3 is more than the line's quantity of 2, which brings the refusal. 清空
        // empties the keypad before 1 is entered.
        s.Click(() => s.Main.FindAll(".num-key").First(k => k.TextContent == "3"));
        s.Click("确定");
        s.Until(() => s.Main.Markup.Contains("寄存数量不能大于销售数量..."));
        s.Click(() => s.Main.FindAll(".num-key").First(k => k.TextContent == "清空"));
        s.Click(() => s.Main.FindAll(".num-key").First(k => k.TextContent == "1"));
        s.Click("确定");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        // The deposit is stored by the checkout, so the sale must be paid before the deposit table
        // is queried.
        var sale = await PayInCash(s);
        // The deposit row is found by the sale's trade number. Single fails if the checkout saved
        // no deposit row or more than one.
        var deposit = (await OrderBusiness.Instance.Query<DepositOrder>("select * from pos_deposit_order where tradeNo=?", sale.TradeNo)).Single();
        Assert.Equal((1m, "13800000001"), (deposit.TotalQuantity, deposit.Mobile));
    }

    [Fact]
    public async Task Price_discount_and_gift_reprice_the_line()
    {
        using var s = await Cashier();
        Scan("6901234567893");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("9.9"));
        Key(s, "改价");
        s.Until(() => s.Main.Markup.Contains("单品议价"));
        // The price dialog reads the scanner's input: "8" and Enter set the price, so the one-unit
        // line becomes 8.00 8.00.
        Scan("8");
        s.Until(() => Cart(s)[0].Contains("8.00 8.00"));
        Key(s, "折扣");
        s.Until(() => s.Main.Markup.Contains("折扣原因"));
        // 90 entered in the discount dialog gives 8.00 × 90% = 7.20, which is both price and
        // amount of the single unit.
        Scan("90");
        s.Until(() => Cart(s)[0].Contains("7.20 7.20"));
        Key(s, "赠送");
        s.Until(() => s.Main.Markup.Contains("取消赠送"));
        // Enter alone confirms the gift dialog, and the line is then marked (赠).
        Scan("");
        s.Until(() => Cart(s)[0].Contains("(赠)"));
        CancelOrder(s);
    }

    [Fact]
    public async Task A_held_order_is_retrieved()
    {
        using var s = await Cashier();
        Hold(s, "6901234567891");
        TakeOrders(s);
        // The order just held is the only one listed, and Enter alone takes it back into the cart.
        Scan("");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("矿泉水550ml"));
        CancelOrder(s);
    }

    [Fact]
    public async Task The_take_key_of_the_second_held_order_retrieves_that_order()
    {
        using var s = await Cashier();
        Hold(s, "6901234567891");
        // the held orders are listed newest first by their time in whole seconds
        Thread.Sleep(1100);
        Hold(s, "6901234567890");
        TakeOrders(s);
        // The second 提取 key is taken. The list shows the newest order first, so that key belongs
        // to the water, which was held first, and not to the cola.
        s.Click(() => s.Main.FindAll("td > div").Where(d => d.TextContent.Trim() == "提取").ElementAtOrDefault(1));
        s.Until(() => Cart(s).Count == 1);
        Assert.Contains("矿泉水550ml", Cart(s)[0]);
        CancelOrder(s);
        // Only the cola's order is still held, so Enter retrieves it.
        TakeOrders(s);
        Scan("");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("可乐330ml"));
        CancelOrder(s);
    }

    /// <summary>A one-line order held (挂单), leaving the till empty.</summary>
    void Hold(Screen s, string barcode)
    {
        // Each hold waits for its line and then for an empty cart, so the next hold or scan starts
        // from a clear till.
        Scan(barcode);
        s.Until(() => Cart(s).Count == 1);
        s.Click("挂单");
        s.Until(() => Cart(s).Count == 0);
    }

    /// <summary>The held orders listed (取单).</summary>
    static void TakeOrders(Screen s)
    {
        // 取单 is matched by Contains among buttons, not by equal text.
        s.Click(() => s.Main.FindAll("button").First(b => b.TextContent.Contains("取单")));
        // The dialog is ready once its "提取(Enter)" action is shown.
        s.Until(() => s.Main.Markup.Contains("提取(Enter)"));
    }
    [Fact]
    public async Task The_member_found_by_mobile_gets_the_member_price()
    {
        using var s = await Cashier();
        Scan("6901234567893");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("1 9.9 9.90"));
        Key(s, "会员");
        s.Until(() => s.Main.Markup.Contains("会员身份认证"));
        Scan("13800000001");
        // With the member found, 9.9 × 0.9 = 8.91 becomes both price and amount of the one-unit
        // line, and the line is marked 会员优惠.
        s.Until(() => Cart(s)[0].Contains("8.91 8.91") && Cart(s)[0].Contains("会员优惠"));
        CancelOrder(s);
    }

    [Fact]
    public async Task Tiles_tapped_are_sold_and_stay_listed_after_the_checkout_and_food_shows_its_drinks_row()
    {
        using var s = await Cashier();
        // Tile names as currently rendered. Called inside each wait, it always reads the latest
        // markup.
        List<string> Tiles() => s.Main.FindAll(".product-item .name").Select(x => x.TextContent.Trim()).ToList();
        // 食品 (selected first) has the row of its sub-categories: 饮料
        s.Until(() => s.Main.FindAll(".big-category-list").Skip(1).Any(r => r.TextContent.Trim() == "饮料"));
        s.Click("可乐330ml");
        s.Until(() => Cart(s).Count == 1);
        s.Click("吐司面包");
        s.Until(() => Cart(s).Count == 2);
        // Paying clears the cart and reloads the product list; the waits below check that reload.
        await PayInCash(s);
        // the list reloaded after the checkout still shows 食品's goods, and a tile tapped adds its line
        s.Until(() => Tiles().Contains("矿泉水550ml") && Tiles().Contains("吐司面包"));
        s.Click("矿泉水550ml");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].StartsWith("矿泉水550ml"));
        s.Click("饮料");
        // 饮料 narrows the tiles to exactly these two, in this order.
        s.Until(() => Tiles().SequenceEqual(new[] { "可乐330ml", "矿泉水550ml" }));
        CancelOrder(s);
    }

    [Fact]
    public async Task A_return_without_receipt_from_an_empty_till_is_paid_out_and_one_with_lines_turns_them_negative()
    {
        using var s = await Cashier();
        // from the empty till: 退货, its 无单退货 key (the first reason chosen)
        void NoOrderReturn()
        {
            // Reached from an empty till, 退货 asks for a sale number. Its 无单退货 key switches the
            // till into return mode, which is shown by the complete-tip and the exit key.
            Key(s, "退货");
            s.Until(() => s.Main.Markup.Contains("请输入销售单号"));
            s.Click(() => s.Main.FindAll("button").FirstOrDefault(b => b.TextContent.StartsWith("无单退货")));
            s.Until(() => s.Main.FindAll(".complete-tip").Any(x => x.TextContent == "无单退货") && s.Main.Markup.Contains("退出无单退货"));
        }
        NoOrderReturn();
        Scan("6901234567892");
        // In 无单退货 mode a scanned product is entered with quantity -1.
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].StartsWith("薯片70g(默认) -1 "));
        // The amount is the row's last token. It must be negative, and the saved refund's
        // receivable must equal it.
        var amount = decimal.Parse(Cart(s)[0].Split(' ').Last());
        var refund = await PayInCash(s);
        Assert.True(amount < 0);
        Assert.Equal(amount, refund.ReceivableAmount);
        // 退出无单退货 goes back to a sale: the next line rung is sold
        NoOrderReturn();
        // The next line is a sale only because 无单退货 is left before the scan.
        s.Click("退出无单退货");
        s.Until(() => !s.Main.Markup.Contains("退出无单退货"));
        Scan("6901234567891");
        s.Until(() => Cart(s).Count == 1 && !Cart(s)[0].Contains("-"));
        // 退货 on a till that has lines opens the reason choice instead. Enter takes the first
        // reason, and the water line turns to -1 and -2.00.
        Key(s, "退货");
        s.Until(() => s.Main.Markup.Contains("选择退款原因"));
        Scan("");
        s.Until(() => Cart(s)[0].Contains("-1") && Cart(s)[0].Contains("-2.00"));
        CancelOrder(s);
    }

    /// <summary>The serial scale (the stand-in PS1X on its serial port) switched on in the settings for one test.</summary>
    static async Task Scale(bool on)
    {
        // Writes the same config keys the settings would use. Only SteelyardEnable differs between
        // on and off, and enableWeightContinue is written as 0 on every call.
        await BusinessDataCache.Cache.SaveConfig("steelyard", "SteelyardDeviceParameter", JsonUtils.Serialize(new SteelyardParam { Name = SteelyardBrandEnum.顶尖PS1X, Port = SerialScale.Port }));
        await BusinessDataCache.Cache.SaveConfig("steelyard", "SteelyardEnable", on ? "1" : "0");
        await BusinessDataCache.Cache.SaveConfig("steelyard", "enableWeightContinue", "0");
        // Offset goes back to 0 on both calls.
        SerialScale.Offset = 0;
    }

    /// <summary>The cashier page with the serial scale switched on and this weight shown from it; the scale is off again after.</summary>
    async Task Weighing(decimal weight, Action<Screen> steps)
    {
        // FirstRun is awaited before the config is written. The finally switches the scale off
        // even when the steps fail, so later tests see it off.
        await app.FirstRun;
        await Scale(true);
        try
        {
            // The weight is set before the page opens, so the first value the page shows is this
            // weight.
            SerialScale.Weight = weight;
            using var s = await Cashier();
            // the page draws the weight box once the scale has started, after the page itself
            s.Until(() => s.Main.FindAll(".weight-box").Any(b => b.TextContent.Contains(weight.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture))));
            steps(s);
        }
        finally { await Scale(false); }
    }

    [Fact]
    public async Task A_weighed_product_takes_the_weight_on_the_scale_and_tare_zeroes_it()
    {
        await Weighing(1.25m, s =>
        {
            Scan("000005");
            // The PLU of a weighed product takes its quantity from the scale. The spaces around "
            // 1.250 " tie the match to the quantity field.
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].StartsWith("红富士苹果") && Cart(s)[0].Contains(" 1.250 "));
            Key(s, "去皮");
            // After 去皮 the first warning field of the display reads 0.000.
            s.Until(() => s.Main.FindAll(".weight-display .warning")[0].TextContent == "0.000");
            Scan("000006");
            // With the display at 0.000 after the tare, scanning the next weighed PLU brings the
            // failure message about the scale state.
            s.Until(() => s.Main.Markup.Contains("失败！当前秤状态"));
            CancelOrder(s);
        });
    }

    [Fact]
    public async Task Rounding_a_weighed_line_makes_its_amount_whole()
    {
        await Weighing(1.25m, s =>
        {
            Scan("000005");
            // 1.250 × 11.52 = 14.40.
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains(" 1.250 11.52 14.40"));
            Key(s, "凑整");
            s.Until(() => s.Main.Markup.Contains("商品凑整金额"));
            // 四舍五入取整 rounds 14.40 to 14.00, and Enter confirms it. The weight stays, so the price
            // becomes 14.00 / 1.250 = 11.20.
            s.Click("四舍五入取整");
            Scan("");
            s.Until(() => Cart(s)[0].Contains(" 1.250 11.20 14.00"));
            CancelOrder(s);
        });
    }

    [Fact]
    public async Task Continuous_weighing_sells_what_was_added_to_the_pan()
    {
        await Weighing(1.25m, s =>
        {
            // the layout's "More" (the first entry of that name: the cashier keys have one too)
            s.Click(() => s.Main.FindAll("[blazor\\:onclick]").First(x => x.TextContent.Trim() == "更多"));
            s.Until(() => s.Main.FindAll(".item").Any(x => x.TextContent.StartsWith("连续称重")));
            s.Click(() => s.Main.FindAll(".item").First(x => x.TextContent.StartsWith("连续称重")));
            // The panel entry toggles continuous weighing on, and "连续称重已开" confirms it.
            s.Until(() => s.Main.Markup.Contains("连续称重已开"));
            Scan("000005");
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains(" 1.250 "));
            // The pan now holds 2 kg. Waiting for the weight box to show it keeps the next scan
            // from reading the old 1.25.
            SerialScale.Weight = 2m;
            s.Until(() => s.Main.Find(".weight-box").TextContent.Contains("2.000"));
            Scan("000005");
            // The second line gets only what was added: 2.000 − 1.250 = 0.750.
            s.Until(() => Cart(s).Count == 2 && Cart(s)[1].Contains(" 0.750 "));
            CancelOrder(s);
        });
    }

    [Fact]
    public async Task The_order_remark_from_the_more_panel_is_kept_with_the_held_order()
    {
        using var s = await Cashier();
        Scan("6901234567891");
        s.Until(() => Cart(s).Count == 1);
        Key(s, "更多");
        s.Until(() => s.Main.FindAll(".item").Any(x => x.TextContent == "备注"));
        s.Click(() => s.Main.FindAll(".item").First(x => x.TextContent == "备注"));
        s.Until(() => s.Main.FindAll("textarea").Count > 0);
        // The remark is typed into the textarea; 确定 closes the dialog and 挂单 holds the order
        // together with it.
        s.Type(() => s.Main.Find("textarea"), "送货上门");
        s.Click("确定");
        s.Click("挂单");
        s.Until(() => Cart(s).Count == 0);
        TakeOrders(s);
        // The held-order list shows the remark, so it was stored with the held order and not only
        // on the page.
        s.Until(() => s.Main.Markup.Contains("送货上门"));
        Scan("");
        s.Until(() => Cart(s).Count == 1);
        CancelOrder(s);
    }

    [Fact]
    public async Task A_panel_of_18_keys_ends_with_more_and_the_checkout_key_and_more_lists_none_of_its_keys()
    {
        using var s = await Cashier();
        var keys = s.Main.FindAll(".shortcut-item").Select(x => x.TextContent.Trim()).ToList();
        // The last two keys must be exactly 更多 and then 结账, and the last item carries the
        // checkout-key class.
        Assert.Equal(["更多", "结账"], keys.TakeLast(2));
        Assert.Contains("checkout-key", s.Main.FindAll(".shortcut-item").Last().ClassList);
        Key(s, "更多");
        s.Until(() => s.Main.FindAll(".list .item").Count > 0);
        // No label in the More list equals a shortcut panel label, so the intersection is empty.
        Assert.Empty(s.Main.FindAll(".list .item").Select(x => x.TextContent).Intersect(keys));
    }

    [Fact]
    public async Task Training_mode_switched_on_in_settings_shows_on_the_cashier_page()
    {
        using var s = await Cashier();
        // Switches the mode on the cashier-parameter settings page. The checkbox state is set
        // through the renderer only when it differs from the wanted value, then the page is saved
        // and the cashier page is opened again.
        void Training(bool on)
        {
            s.Nav.NavigateTo("setting-caishierparameter");
            s.Until(() => s.Main.Markup.Contains("启用练习模式"));
            var box = s.Main.FindComponents<Checkbox<bool>>().First(c => c.Instance.DisplayText == "启用练习模式");
            if (box.Instance.Value != on) s.Main.InvokeAsync(() => box.Instance.SetState(on ? CheckboxState.Checked : CheckboxState.UnChecked)).Wait();
            s.Click("保存");
            s.Until(() => s.Main.Markup.Contains("保存成功"));
            s.Nav.NavigateTo("index");
            s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        }
        Training(true);
        try
        {
            s.Until(() => s.Main.Markup.Contains("练习模式"));
            Scan("6901234567891");
            s.Until(() => Cart(s).Count == 1);
            s.Click("挂单");
            // Holding is refused in training mode, and the line stays in the cart for CancelOrder.
            s.Until(() => s.Main.Markup.Contains("练习模式下不允许挂单操作"));
            CancelOrder(s);
        }
        finally { Training(false); }
        // Once the mode is off again, the page must no longer carry the mode's banner markup.
        Assert.DoesNotContain("练习模式 </div>", s.Main.Markup);
    }

    [Fact]
    public async Task The_salesperson_chosen_is_shown_for_the_order()
    {
        using var s = await Cashier();
        Scan("6901234567891");
        s.Until(() => Cart(s).Count == 1);
        Key(s, "导购");
        s.Until(() => s.Main.Markup.Contains("选择营业员"));
        // Enter takes the first salesperson listed, and the 导购 info column then shows 管理员.
        Scan("");
        s.Until(() => s.Main.FindAll(".cash-info-col").First(x => x.TextContent.Contains("导购")).TextContent.Contains("管理员"));
        CancelOrder(s);
    }

    /// <summary>A function of the cashier's "More" panel (the keys beyond the shortcut panel).</summary>
    static void More(Screen s, string name)
    {
        // The list renders after the key press, so the wait for the entry comes before the click.
        // The match is on the entry's exact, untrimmed text.
        Key(s, "更多");
        s.Until(() => s.Main.FindAll(".item").Any(x => x.TextContent == name));
        s.Click(() => s.Main.FindAll(".item").First(x => x.TextContent == name));
    }

    /// <summary>结账 with the cash that the checkout offers (完成), then the order it saved.</summary>
    static async Task<OrderObject> PayInCash(Screen s)
    {
        Key(s, "结账");
        s.Until(() => s.Main.Markup.Contains("应收："));
        Thread.Sleep(200);
        // Last takes the final 完成 element out of every div and button inside the dialogs.
        s.Click(() => s.Main.FindAll(".modal-dialog div, .modal-dialog button").Last(x => x.TextContent.Trim() == "完成"));
        // Both must hold: the cart is emptied and the payment dialog is gone.
        s.Until(() => Cart(s).Count == 0 && s.Main.FindAll(".modal-dialog").Count == 0);
        // The newest order by finishDate is returned, so no other order may be finished between
        // the click and this query.
        return (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order order by finishDate desc")).First();
    }

    [Fact]
    public async Task The_last_sale_is_reprinted_and_returned_in_full_against_its_receipt()
    {
        using var s = await Cashier();
        using var printer = new PrintTests.Device(9100);
        // The printer 小票 is added for 结账单, so both the sale's receipt and its reprint reach this
        // device. Adding it leaves the cashier page, hence the navigation back.
        SettingsTests.AddNetworkPrinter(s, printer.Ip, "小票", "结账单");
        s.Nav.NavigateTo("index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        Scan("6901234567890");
        s.Until(() => Cart(s).Count == 1);
        var sale = await PayInCash(s);
        s.Until(() => printer.Text.Contains("实付:"));
        More(s, "补打");
        s.Until(() => s.Main.Markup.Contains("补打成功！") && printer.Text.Contains("(补打)"));
        // the reprint (the sale read back from the database) prints the amounts as the first print: 成交价, 成交金额, 实付 and the pay row with two decimals
        var prints = printer.Text.Split("\u001b@")[1..].Select(p => p[p.IndexOf("单号:")..].TrimEnd()).ToList();
        Assert.Equal(prints[0], prints[1]);
        // The pattern checks quantity 1, a price with two decimals and the amount, then 实付 and the
        // 现金 pay row, each equal to the receivable formatted with two decimals.
        Assert.Matches($"1 +\\d+\\.\\d\\d +{sale.ReceivableAmount:0.00}\n[\\s\\S]*实付:{sale.ReceivableAmount:0.00}\n[\\s\\S]*现金 {sale.ReceivableAmount:0.00}\n", prints[1]);
        // The printer is deleted so later sales do not print to it.
        await SettingBusiness.Instance.DeletePrinterItem(BusinessDataCache.Cache.PrinterItems.Single(p => p.Name == "小票"));

        Key(s, "退货");
        s.Until(() => s.Main.Markup.Contains("请输入销售单号"));
        // 000 is a trade number that doesn't exist; it must report not found before the real trade
        // number is searched.
        s.Type(() => s.Main.Find("input[placeholder=请输入销售单号]"), "000");
        s.Click("查找");
        s.Until(() => s.Main.Markup.Contains("未找到销售单[000]"));
        s.Type(() => s.Main.Find("input[placeholder=请输入销售单号]"), sale.TradeNo);
        s.Click("查找");
        s.Until(() => s.Main.Markup.Contains("6901234567890"));
        // the return reasons (refundReason): the one tapped is saved with the return
        s.Until(() => s.Main.FindAll(".reason-item").Select(r => r.TextContent).SequenceEqual(new[] { "商品破损", "顾客不满意" }));
        s.Click("顾客不满意");
        s.Until(() => s.Main.Find(".reason-item.selected").TextContent == "顾客不满意");
        // The A and E key presses bring up the 确认退单 prompt.
        app.Press(Keycode.A);
        app.Press(Keycode.E);
        s.Until(() => s.Main.Markup.Contains("确认退单"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("退货成功"));
        // The refund is the single order whose orgTradeNo is the sale's trade number. Its
        // receivable is the sale's, negated, and its cause is the reason that was tapped.
        var refund = (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where orgTradeNo = ?", sale.TradeNo)).Single();
        Assert.Equal((-sale.ReceivableAmount, "顾客不满意"), (refund.ReceivableAmount, refund.RefundCause));
    }

    [Fact]
    public async Task A_product_out_of_stock_is_refused_when_the_stock_check_is_on()
    {
        await app.FirstRun;
        // The stock check is switched on in the saved config and switched off again in finally,
        // whatever the outcome.
        await BusinessDataCache.Cache.SaveConfig("store", "add_product_check_stock", "1");
        try
        {
            using var s = await Cashier();
            // 20 loaves in stock (the server's stock.summary.warehouse.extend.signSpec), less any an earlier test sold
            // by tapping tiles once its upload is in, so the count shown is not fixed
            Scan("6901234567893");
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("1 9.9 9.90"));
            Key(s, "数量");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count > 0);
            // 25 is more than the stock of 19 or 20, so the quantity dialog refuses it and shows
            // the remaining stock.
            Scan("25");
            s.Until(() => s.Main.Markup.Contains("库存剩余数量为") && s.Main.Markup.Contains("库存不足，不允许销售"));
            // The remaining stock shown is parsed from the message and must be 19 or 20.
            Assert.InRange(int.Parse(System.Text.RegularExpressions.Regex.Match(s.Main.Markup, @"库存剩余数量为(\d+)").Groups[1].Value), 19, 20);
            s.Click("确认");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
            // After the refusal is dismissed, the line still has quantity 1.
            Assert.Contains("1 9.9 9.90", Cart(s)[0]);
            CancelOrder(s);
        }
        finally { await BusinessDataCache.Cache.SaveConfig("store", "add_product_check_stock", "0"); }
    }

    [Fact]
    public async Task A_bundle_made_of_a_product_already_in_the_cart_keeps_its_quantity()
    {
        await app.FirstRun;
        // the store's settings: bundles made as they are sold; a bundle rule: a loaf for each 2 bottles of water
        LineSalesSetting[] bundling = [new() { SetKey = "auto_add_quantity_when_sale", SetValue = "1" }, new() { SetKey = "auto_transfer_binding_product_when_sale", SetValue = "1" }];
        var rule = new ProductContact { MasterSpecId = "71004", SlaveSpecId = "71002", SlaveNum = 2 };
        // The two settings and the bundle rule are put straight into the cache's in-memory lists,
        // not the database. The same objects are removed in finally.
        BusinessDataCache.Cache.SalesSetting.AddRange(bundling);
        BusinessDataCache.Cache.ProductContacts.Add(rule);
        try
        {
            using var s = await Cashier();
            Scan("6901234567893");
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("1 9.9 9.90"));
            Scan("6901234567891");
            s.Until(() => Cart(s).Count == 2 && Cart(s)[1].Contains("矿泉水550ml"));
            // 6 bottles make 3 loaves, with the loaf already in the cart 4
            Key(s, "数量");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count > 0);
            // Del removes the quantity shown in the dialog, so the 6 scanned next replaces it
            // instead of being appended.
            app.Press(Android.Views.Keycode.Del); // the 1 shown goes
            Scan("6");
            // Sums the quantity of spec 71004 over every line of the unfinished order, because the
            // bundle may add a new loaf line or raise the existing one.
            decimal Loaves() => OrderBusiness.Instance.LoadUnFinishedOrder().Items.Where(x => x.SpecId == "71004").Sum(x => x.Quantity);
            // The wait ends once no water line is left and the loaf total has moved off 1; the
            // exact total is checked afterwards.
            s.Until(() => !Cart(s).Any(x => x.Contains("矿泉水550ml")) && Loaves() != 1);
            Assert.Equal(4m, Loaves());
            CancelOrder(s);
        }
        finally
        {
            foreach (var x in bundling) BusinessDataCache.Cache.SalesSetting.Remove(x);
            BusinessDataCache.Cache.ProductContacts.Remove(rule);
        }
    }

    /// <summary>Taps 香蕉 (two specs) in the 生鲜 category.</summary>
    static void TapBanana(Screen s)
    {
        // 生鲜 switches the category, then the first tile containing 香蕉 is tapped once it has
        // rendered.
        s.Click("生鲜");
        s.Until(() => s.Main.FindAll(".product-item").Any(x => x.TextContent.Contains("香蕉")));
        s.Click(() => s.Main.FindAll(".product-item").First(x => x.TextContent.Contains("香蕉")));
    }

    [Fact]
    public async Task A_product_with_two_specs_asks_for_one_and_the_spec_key_changes_it()
    {
        await Weighing(1m, s =>
        {
            TapBanana(s);
            // The spec dialog names the product and offers two specs; 精品 is picked.
            s.Until(() => s.Main.Markup.Contains("选择规格：香蕉") && s.Main.FindAll(".specs-items").Count == 2);
            s.Click(() => s.Main.FindAll(".specs-items").First(x => x.TextContent.Contains("精品")));
            s.Until(() => Cart(s).Count > 0 && Cart(s)[0].StartsWith("香蕉(精品)"));
            // 规格 reopens the dialog for the selected line. Choosing 默认 changes that line instead
            // of adding one.
            Key(s, "规格");
            s.Until(() => s.Main.FindAll(".specs-items").Count == 2);
            s.Click(() => s.Main.FindAll(".specs-items").First(x => x.TextContent.Contains("默认")));
            s.Until(() => Cart(s)[0].StartsWith("香蕉(默认)"));
            CancelOrder(s);
        });
    }

    [Fact]
    public async Task A_product_with_two_specs_takes_one_line_when_Enter_is_pressed_twice_on_its_spec_dialog()
    {
        await Weighing(1m, s =>
        {
            TapBanana(s);
            s.Until(() => s.Main.FindAll(".specs-items").Count == 2);
            // a fast cashier's two Enters, both in before the renderer gets to the first
            s.Main.InvokeAsync(() => { app.Press(Keycode.Enter); app.Press(Keycode.Enter); Thread.Sleep(150); }).Wait();
            s.Until(() => Cart(s).Count > 0 && s.Main.FindAll(".modal-dialog").Count == 0);
            // The one-second pause gives a second add, if one happened, time to reach the order
            // before it is checked.
            Thread.Sleep(1000);
            Assert.Single(OrderBusiness.Instance.LoadUnFinishedOrder().Items);
            // One line with quantity 1 means the second Enter neither added a line nor raised the
            // quantity.
            Assert.Equal(1m, OrderBusiness.Instance.LoadUnFinishedOrder().Items[0].Quantity);
            CancelOrder(s);
        });
    }

    [Fact]
    public async Task An_unknown_barcode_is_created_on_the_server_and_sold()
    {
        await app.FirstRun;
        // the store's sales setting "quick create on an unknown code" (off in the seed)
        var quickCreate = new LineSalesSetting { SetKey = "pos_product_quick_create", SetValue = "1" };
        BusinessDataCache.Cache.SalesSetting.Add(quickCreate);
        try
        {
            using var s = await Cashier();
            Scan("6912345678901");
            // With quick create on, a barcode that isn't known locally asks whether to add the
            // product.
            s.Until(() => s.Main.Markup.Contains("是否新增商品"));
            s.Click("确认");
            s.Until(() => s.Main.Markup.Contains("新建商品档案") && s.Main.Markup.Contains("服务端未存在该商品"));
            // Finds a form field by its label, which BootstrapInput exposes as DisplayText.
            IRenderedComponent<BootstrapInput<string>> Field(string label) => s.Main.FindComponents<BootstrapInput<string>>().First(c => c.Instance.DisplayText == label);
            s.Type(() => Field("商品名称：").Find("input"), "牙刷");
            s.Type(() => Field("零售价：").Find("input"), "5.5");
            // Enter submits the form. The product is created and sold as a line at 5.50.
            Scan("");
            s.Until(() => Cart(s).Count == 1 && Cart(s)[0].StartsWith("牙刷") && Cart(s)[0].Contains("5.50"));
            CancelOrder(s);
        }
        finally { BusinessDataCache.Cache.SalesSetting.Remove(quickCreate); }
    }
}
