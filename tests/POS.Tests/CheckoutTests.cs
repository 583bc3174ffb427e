using IElement = AngleSharp.Dom.IElement;
using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace POS.Tests;

/// <summary>C: checkout from the cashier page: the sale is paid in the checkout dialog, finished through Index.Transparent and
/// OrderBusiness.OrderObjectFinished (saved locally), then uploaded by OrderUploadJob to the replacement server.</summary>
[Collection("pos")]
public class CheckoutTests(PosApp app)
{
    /// <summary>One cashier screen for these tests: the checkout dialog is shown by the screen that showed the first one.</summary>
    static Screen screen;

    static IElement Modal(Screen s, string title) => s.Main.FindAll(".modal-dialog").Last(m => m.QuerySelector(".modal-title")?.TextContent.Trim() == title);

    /// <summary>A key of a dialog's keypad, at a cashier's pace (keys closer than 50 ms count as the scanner's).</summary>
    static void Press(IElement scope, string text)
    {
        Thread.Sleep(120);
        scope.QuerySelectorAll("div, button").Last(x => x.TextContent.Trim() == text).Click();
    }

    /// <summary>The cashier page with one bottle of water (2.00) in the cart and the checkout dialog open.</summary>
    async Task<(Screen s, int orders)> Checkout()
    {
        await app.FirstRun;
        var s = screen;
        if (s == null)
        {
            s = screen = app.Open();
            // the page script's count of shortcut keys (PosApp should set this up for every screen)
            ((BunitContext)typeof(Screen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .First(f => f.FieldType == typeof(BunitContext)).GetValue(s)).JSInterop.Setup<int>("getShortcutMaxCount").SetResult(30);
        }
        // a fresh cashier page (after a sale the page's product list is emptied by the category reload: see the report)
        Thread.Sleep(1000);
        s.Nav.NavigateTo("/report-index");
        s.Nav.NavigateTo("/index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        var orders = (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order")).Count;
        s.Click("矿泉水550ml");
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count > 0);
        s.Main.Find(".checkout-key").MouseDown();
        s.Until(() => s.Main.Markup.Contains("应收："));
        return (s, orders);
    }

    /// <summary>The sale the checkout saved: finished, paid, and uploaded (the server's id is stored back on it).</summary>
    static OrderObject Saved(Screen s, int before, string payNo)
    {
        OrderObject order = null;
        s.Until(() => (order = OrderBusiness.Instance.Query<OrderObject>("select * from pos_order order by createDate desc").Result
            is { } l && l.Count > before ? l[0] : null) is { UploadStatus: 1 }, 60);
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0 && s.Main.FindAll(".modal-dialog").Count == 0);
        Assert.Equal(OrderStatus.FINISHED, order.OrderStatus);
        Assert.Equal(OrderPaymentStatus.PAID, order.PaymentStatus);
        Assert.False(string.IsNullOrEmpty(order.ServerId));
        var pays = OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=?", order.Id).Result;
        Assert.Equal(payNo, Assert.Single(pays).No);
        Assert.Equal(1, pays[0].Status);
        return order;
    }

    [Fact]
    public async Task C1_C2_cash_refuses_change_of_100_then_gives_change_saves_and_uploads()
    {
        var (s, before) = await Checkout();
        var dialog = Modal(s, "结账");
        Press(dialog, "清空");
        foreach (var k in new[] { "2", "0", "0" }) Press(dialog, k);
        Press(dialog, "完成");
        s.Until(() => s.Main.Markup.Contains("找零金额不能大于100"));
        Press(Modal(s, "结账"), "清空");
        foreach (var k in new[] { "2", "0" }) Press(Modal(s, "结账"), k);
        Press(Modal(s, "结账"), "完成");
        var order = Saved(s, before, "01");
        Assert.Equal(2.00m, order.ReceivableAmount);
        Assert.Equal(18.00m, order.ChangeAmount);
    }

    /// <summary>The customer's payment code keyed into the checkout's amount box, then 完成.</summary>
    static void PayCode(Screen s, string code)
    {
        Press(Modal(s, "结账"), "清空");
        foreach (var c in code) Press(Modal(s, "结账"), c.ToString());
        Press(Modal(s, "结账"), "完成");
    }

    [Fact]
    public async Task C5_scan_pay_refuses_an_unknown_code_with_the_gateway_message_then_a_payer_code_pays()
    {
        var (s, before) = await Checkout();
        PayCode(s, "134567890123450000");
        s.Until(() => s.Main.Markup.Contains("付款码无效"));
        Modal(s, "扫码支付").QuerySelector(".btn-close").Click();
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
        PayCode(s, "134567890123456789");
        Saved(s, before, "05");
    }

    [Fact]
    public async Task C3_C13_member_card_with_password_is_charged_when_the_order_closes()
    {
        await app.FirstRun;
        var balance = (await MemberBusiness.Instance.GetMember("8800001")).DefaultCard.TotalAmount;
        var (s, before) = await Checkout();
        Modal(s, "结账").QuerySelectorAll(".pay-method-item").First(x => x.TextContent.Trim() == "储值卡").Click();
        s.Until(() => s.Main.Markup.Contains("手机号、卡号、付款码"));
        s.Main.Find("input[placeholder='手机号、卡号、付款码']").Change("8800001");
        Press(Modal(s, "会员卡支付"), "查询");
        s.Until(() => Modal(s, "会员卡支付").TextContent.Contains("张三"));
        Modal(s, "会员卡支付").QuerySelector("input[type=password]").Change("123456");
        Press(Modal(s, "会员卡支付"), "确定(Enter)");
        var order = Saved(s, before, "02");
        Assert.Equal("C0000001", order.MemberNo);
        Assert.Equal(balance - 2.00m, (await MemberBusiness.Instance.GetMember("8800001")).DefaultCard.TotalAmount);
    }

    [Fact]
    public async Task C7_gift_card_with_password_is_charged_when_the_order_closes()
    {
        await app.FirstRun;
        var amount = (await MemberBusiness.Instance.QueryGiftCardInfo("0100010000000002")).Amount;
        var (s, before) = await Checkout();
        Modal(s, "结账").QuerySelectorAll(".pay-method-item").First(x => x.TextContent.Trim() == "礼品卡").Click();
        s.Until(() => s.Main.Markup.Contains("请刷礼品卡或输入礼品卡号"));
        Modal(s, "礼品卡支付").QuerySelectorAll("input")[2].Change("0100010000000002");
        Press(Modal(s, "礼品卡支付"), "确定");
        s.Until(() => Modal(s, "礼品卡支付").TextContent.Contains("卡内余额"));
        Modal(s, "礼品卡支付").QuerySelector("input[type=password]").Change("111111");
        Press(Modal(s, "礼品卡支付"), "确定");
        Saved(s, before, "10");
        Assert.Equal(amount - 2.00m, (await MemberBusiness.Instance.QueryGiftCardInfo("0100010000000002")).Amount);
    }
}
