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
    /// <summary>The cashier screen of the running test.</summary>
    static Screen screen;

    static IElement Modal(Screen s, string title) => s.Main.FindAll(".modal-dialog").Last(m => m.QuerySelector(".modal-title")?.TextContent.Trim() == title);

    /// <summary>A key of a dialog's keypad, at a cashier's pace (keys closer than 50 ms count as the scanner's).</summary>
    static void Press(IElement scope, string text)
    {
        Thread.Sleep(120);
        scope.QuerySelectorAll("div, button").Last(x => x.TextContent.Trim() == text).Click();
    }

    /// <summary>The cashier page with one bottle of water (2.00) in the cart, the member of the card face number bound
    /// (when given: 1.80 at the member price), and the checkout dialog open.</summary>
    async Task<(Screen s, int orders)> Checkout(string member = null)
    {
        await app.FirstRun;
        // a fresh screen for each test: a dialog one test leaves open does not take a place in the next one's dialog pool
        screen?.Dispose();
        var s = screen = app.Open();
        // the page script's count of shortcut keys: 30 keep the 结账 key on the panel (PosApp sets 18)
        ((BunitContext)typeof(Screen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .First(f => f.FieldType == typeof(BunitContext)).GetValue(s)).JSInterop.Setup<int>("getShortcutMaxCount").SetResult(30);
        // a fresh cashier page (after a sale the page's product list is emptied by the category reload: see the report)
        Thread.Sleep(1000);
        s.Nav.NavigateTo("/report-index");
        s.Nav.NavigateTo("/index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        var orders = (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order")).Count;
        s.Click("矿泉水550ml");
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count > 0);
        if (member != null)
        {
            s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == "会员").MouseDown();
            s.Until(() => s.Main.Markup.Contains("会员身份认证"));
            foreach (var c in member) Press(Modal(s, "会员身份认证"), c.ToString());
            Press(Modal(s, "会员身份认证"), "确认(Enter)");
            s.Until(() => s.Main.Markup.Contains("会员优惠") && s.Main.FindAll(".modal-dialog").Count == 0);
        }
        s.Main.Find(".checkout-key").MouseDown();
        // the pay modes are drawn once the member's coupons are loaded
        s.Until(() => s.Main.Markup.Contains("应收：") && s.Main.FindAll(".pay-method-item").Count > 0);
        return (s, orders);
    }

    /// <summary>The sale the checkout saved: finished, paid, and uploaded (the server's id is stored back on it).</summary>
    static OrderObject Saved(Screen s, int before, params string[] payNos)
    {
        OrderObject order = null;
        s.Until(() => (order = OrderBusiness.Instance.Query<OrderObject>("select * from pos_order order by createDate desc").Result
            is { } l && l.Count > before ? l[0] : null) is { UploadStatus: 1 }, 60);
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0 && s.Main.FindAll(".modal-dialog").Count == 0);
        Assert.Equal(OrderStatus.FINISHED, order.OrderStatus);
        Assert.Equal(OrderPaymentStatus.PAID, order.PaymentStatus);
        Assert.False(string.IsNullOrEmpty(order.ServerId));
        var pays = Pays(order);
        Assert.Equal(payNos, pays.Select(p => p.No));
        Assert.All(pays, p => Assert.Equal(1, p.Status));
        return order;
    }

    static List<OrderPay> Pays(OrderObject order) => OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=? order by orderNo", order.Id).Result;

    /// <summary>A pay-mode tile of the checkout dialog.</summary>
    static void Tile(Screen s, string name) => Modal(s, "结账").QuerySelectorAll(".pay-method-item").First(x => x.TextContent.Trim() == name).Click();

    /// <summary>The names of the payments the checkout dialog lists as received.</summary>
    static List<string> Received(Screen s) => Modal(s, "结账").QuerySelectorAll(".received-item .name").Select(x => x.TextContent.Trim()).ToList();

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
        Thread.Sleep(500); // the form settles on the card it found before the cashier types the password
        Modal(s, "礼品卡支付").QuerySelector("input[type=password]").Change("111111");
        Press(Modal(s, "礼品卡支付"), "确定");
        Saved(s, before, "10");
        Assert.Equal(amount - 2.00m, (await MemberBusiness.Instance.QueryGiftCardInfo("0100010000000002")).Amount);
    }

    [Fact]
    public async Task C4_a_bank_card_records_part_of_the_amount_and_cash_pays_the_rest()
    {
        var (s, before) = await Checkout();
        Press(Modal(s, "结账"), "清空");
        Press(Modal(s, "结账"), "1");
        Tile(s, "银行卡");
        s.Until(() => Received(s).SequenceEqual(["银行卡"]));
        Press(Modal(s, "结账"), "完成");
        var pays = Pays(Saved(s, before, "03", "01"));
        Assert.Equal([1.00m, 1.00m], pays.Select(p => p.PaidAmount));
    }

    [Fact]
    public async Task Full_pay_check_refuses_an_unpaid_order_and_a_card_may_not_pay_more_than_is_due()
    {
        var (s, before) = await Checkout();
        Press(Modal(s, "结账"), "清空");
        Press(Modal(s, "结账"), "5");
        Tile(s, "银行卡");
        s.Until(() => s.Main.Markup.Contains("已满足付款条件，无需再付款"));
        Assert.Empty(Received(s));
        Press(Modal(s, "结账"), "清空");
        Press(Modal(s, "结账"), "完成");
        s.Until(() => s.Main.Markup.Contains("未付款或未全额付款，请检查"));
        Press(Modal(s, "结账"), "2");
        Press(Modal(s, "结账"), "完成");
        Saved(s, before, "01");
    }

    [Fact]
    public async Task C6_member_points_pay_the_order_and_are_taken_off_the_member()
    {
        await app.FirstRun;
        var points = (await MemberBusiness.Instance.GetMember("8800001")).TotalPoint;
        var (s, before) = await Checkout("8800001");
        Tile(s, "积分付款");
        // 100 points are worth 1 yuan: 1.80 takes 180 points
        s.Until(() => s.Main.Markup.Contains("1.00%"));
        Modal(s, "积分支付").QuerySelector("input[type=password]").Change("123456");
        Press(Modal(s, "积分支付"), "确定(Enter)");
        s.Until(() => Received(s).SequenceEqual(["积分"]));
        Press(Modal(s, "结账"), "完成");
        var pay = Pays(Saved(s, before, "08"))[0];
        Assert.Equal((180m, points, points - 180), (pay.CardChangePoint, pay.CardPrePoint, pay.CardAftPoint));
        Assert.Equal(points - 180, (await MemberBusiness.Instance.GetMember("8800001")).TotalPoint);
    }

    [Fact]
    public async Task C9_the_small_change_wallet_pays_its_balance_and_cash_the_rest()
    {
        await app.FirstRun;
        var wallet = (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount;
        var (s, before) = await Checkout("8800001");
        Tile(s, "会员零钱");
        s.Until(() => s.Main.Markup.Contains("零钱余额"));
        Press(Modal(s, "会员零钱"), "确定(Enter)");
        s.Until(() => Received(s).SequenceEqual(["会员零钱"]));
        Press(Modal(s, "结账"), "完成");
        var pays = Pays(Saved(s, before, "11", "01"));
        Assert.Equal([wallet, 1.80m - wallet], pays.Select(p => p.PaidAmount));
        Assert.Equal(0m, (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount);
    }

    [Fact]
    public async Task C10_the_change_under_one_yuan_goes_into_the_members_wallet()
    {
        await app.FirstRun;
        var wallet = (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount;
        var (s, before) = await Checkout("8800001");
        Press(Modal(s, "结账"), "清空");
        Press(Modal(s, "结账"), "2");
        Press(Modal(s, "结账"), "完成");
        s.Until(() => s.Main.Markup.Contains("是否将尾数[0.20]存入零钱"));
        s.Click("存入零钱");
        var order = Saved(s, before, "01");
        Assert.Equal((0.20m, 0m), (order.SmallChangeAmount, order.ChangeAmount));
        Assert.Equal(wallet + 0.20m, (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount);
    }

    [Fact]
    public async Task C8_a_money_coupon_pays_its_value_and_is_charged_off_on_the_server()
    {
        var (s, before) = await Checkout("8800002");
        Modal(s, "结账").QuerySelectorAll(".coupon-item").First(x => x.TextContent.Contains("EC0003")).Click();
        s.Until(() => Received(s).SequenceEqual(["电子券"]));
        Press(Modal(s, "结账"), "完成");
        var pays = Pays(Saved(s, before, "07", "01"));
        Assert.Equal([1.00m, 0.80m], pays.Select(p => p.PaidAmount));
        Assert.Empty((await MemberBusiness.Instance.ElecCouponList("90002", "EC0003", 1, 1, 10)).list);
    }

    [Fact]
    public async Task C8_a_discount_coupon_takes_ten_percent_off_the_member_price_and_is_charged_off()
    {
        var (s, before) = await Checkout("8800002");
        Modal(s, "结账").QuerySelectorAll(".coupon-item").First(x => x.TextContent.Contains("EC0002")).Click();
        s.Until(() => Modal(s, "结账").TextContent.Contains("应收金额：1.62"));
        Press(Modal(s, "结账"), "完成");
        Assert.Equal(1.62m, Saved(s, before, "01").ReceivableAmount);
        Assert.Empty((await MemberBusiness.Instance.ElecCouponList("90002", "EC0002", 1, 1, 10)).list);
    }
}
