using Android.Views;
using Bunit;

namespace POS.Tests;

/// <summary>B: the cashier page /index as a cashier drives it: codes sent by the keyboard-wedge scanner, the function keys
/// of the shortcut panel, the dialogs they open. Each test starts from an empty cart and leaves one behind.</summary>
[Collection("pos")]
public class SalesTests(PosApp app)
{
    async Task<Screen> Cashier()
    {
        await app.FirstRun;
        var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index") && s.Main.FindAll(".shortcut-item").Count > 0);
        if (Cart(s).Count > 0) CancelOrder(s);
        return s;
    }

    /// <summary>The code and Enter as the scanner sends them: key events through MainActivity.DispatchKeyEvent.</summary>
    void Scan(string code)
    {
        foreach (var e in KeyCharacterMap.Load(KeyCharacterMap.VirtualKeyboard).GetEvents((code + "\n").ToCharArray()))
            app.Host.Activity.DispatchKeyEvent(e);
    }

    static List<string> Cart(Screen s) => s.Main.FindAll(".cart-item-wrap").Select(x => string.Join(" ", x.TextContent.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))).ToList();

    static void Key(Screen s, string name) => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == name).MouseDown();

    static void CancelOrder(Screen s)
    {
        Key(s, "消单");
        s.Until(() => s.Main.Markup.Contains("确定消单"));
        s.Click("确认");
        s.Until(() => Cart(s).Count == 0);
    }

    [Fact]
    public async Task B1_scanning_a_barcode_a_PLU_and_a_scale_barcode_adds_the_lines()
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
        s.Until(() => Cart(s).Count == 4 && Cart(s)[3].Contains("1.25 12.80 16.00"));
        Scan("999999");
        s.Until(() => s.Main.Markup.Contains("商品[999999]不存在"));
        s.Click("关闭");
        CancelOrder(s);
    }

    [Fact]
    public async Task B7_B8_plus_minus_and_delete_change_the_selected_line()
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

    [Fact]
    public async Task B10_B11_B12_price_discount_and_gift_reprice_the_line()
    {
        using var s = await Cashier();
        Scan("6901234567893");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("9.9"));
        Key(s, "改价");
        s.Until(() => s.Main.Markup.Contains("单品议价"));
        Scan("8");
        s.Until(() => Cart(s)[0].Contains("8.00 8.00"));
        Key(s, "折扣");
        s.Until(() => s.Main.Markup.Contains("折扣原因"));
        Scan("90");
        s.Until(() => Cart(s)[0].Contains("7.20 7.20"));
        Key(s, "赠送");
        s.Until(() => s.Main.Markup.Contains("取消赠送"));
        Scan("");
        s.Until(() => Cart(s)[0].Contains("(赠)"));
        CancelOrder(s);
    }

    [Fact]
    public async Task B17_B18_a_held_order_is_retrieved()
    {
        using var s = await Cashier();
        Scan("6901234567891");
        s.Until(() => Cart(s).Count == 1);
        s.Click("挂单");
        s.Until(() => Cart(s).Count == 0);
        s.Main.FindAll("button").First(b => b.TextContent.Contains("取单")).Click();
        s.Until(() => s.Main.Markup.Contains("提取(Enter)"));
        Scan("");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("矿泉水550ml"));
        CancelOrder(s);
    }
    [Fact]
    public async Task B15_the_member_found_by_mobile_gets_the_member_price()
    {
        using var s = await Cashier();
        Scan("6901234567893");
        s.Until(() => Cart(s).Count == 1 && Cart(s)[0].Contains("1 9.9 9.90"));
        Key(s, "会员");
        s.Until(() => s.Main.Markup.Contains("会员身份认证"));
        Scan("13800000001");
        s.Until(() => Cart(s)[0].Contains("8.91 8.91") && Cart(s)[0].Contains("会员优惠"));
        CancelOrder(s);
    }

    [Fact]
    public async Task B20_a_return_without_receipt_turns_the_lines_negative()
    {
        using var s = await Cashier();
        Scan("6901234567891");
        s.Until(() => Cart(s).Count == 1);
        Key(s, "退货");
        s.Until(() => s.Main.Markup.Contains("选择退款原因"));
        Scan("");
        s.Until(() => Cart(s)[0].Contains("-1") && Cart(s)[0].Contains("-2.00"));
        CancelOrder(s);
    }
}
