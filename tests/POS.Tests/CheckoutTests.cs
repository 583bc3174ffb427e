/*
 * Drives the POS cashier page through bUnit Screens opened from the shared PosApp fixture, one
 * sale per test. Checkout opens a fresh screen, reloads the cashier page, puts one bottle of water
 * in the cart, optionally binds a member and opens the checkout dialog. It also counts the
 * existing pos_order rows. Tests then pay with keypad and tile helpers (Press, Amount, Tile,
 * PayCode, OrderDeal, TickGift). Saved waits for a newer order row marked uploaded and checks its
 * status and payment rows. Member, card, wallet and coupon balances are read through
 * MemberBusiness before and after to check what the server charged.
 */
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

    /// <summary>
    /// Dialogs stack, so of all open dialogs with this exact (trimmed) title the last in document
    /// order is taken. The null-conditional skips dialogs without a title element.
    /// </summary>
    static IElement Modal(Screen s, string title) => s.Main.FindAll(".modal-dialog").Last(m => m.QuerySelector(".modal-title")?.TextContent.Trim() == title);

    /// <summary>A key of a dialog's keypad, at a cashier's pace (keys closer than 50 ms count as the scanner's).</summary>
    static void Press(Screen s, string title, string text)
    {
        // The sleep comes before the click, so even the first key is spaced from whatever input
        // came just before it.
        Thread.Sleep(120);
        // The last div or button whose trimmed text equals the key label is clicked. The element
        // is looked up inside the lambda each time the click runs.
        s.Click(() => Modal(s, title).QuerySelectorAll("div, button").Last(x => x.TextContent.Trim() == text));
    }

    /// <summary>The cashier page with one bottle of water (2.00) in the cart, the member of the card face number bound
    /// (when given: 1.80 at the member price), and the checkout dialog open.</summary>
    async Task<(Screen s, int orders)> Checkout(string member = null)
    {
        // Every test waits for the app's first run before opening a screen or reading data.
        await app.FirstRun;
        // a fresh screen for each test: a dialog one test leaves open does not take a place in the next one's dialog pool
        screen?.Dispose();
        // The new screen is kept in the static field so the next test's Checkout can dispose it.
        var s = screen = app.Open();
        // the page script's count of shortcut keys: 30 keep the 结账 key on the panel (PosApp sets 18)
        ((BunitContext)typeof(Screen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .First(f => f.FieldType == typeof(BunitContext)).GetValue(s)).JSInterop.Setup<int>("getShortcutMaxCount").SetResult(30);
        // a fresh cashier page (after a sale the page's product list is emptied by the category reload: see the report)
        Thread.Sleep(1000);
        // Navigating away and back makes the cashier page render anew, and the next line waits
        // until its shortcut keys are drawn.
        s.Nav.NavigateTo("/report-index");
        s.Nav.NavigateTo("/index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        // The order count is taken before anything is sold; Saved later waits for more rows than
        // this.
        var orders = (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order")).Count;
        s.Click("矿泉水550ml");
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count > 0);
        if (member != null)
        {
            // The shortcut keys, like the checkout key below, are fired with a mouse-down event
            // rather than a click.
            s.Fire(() => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == "会员"), e => e.MouseDown());
            s.Until(() => s.Main.Markup.Contains("会员身份认证"));
            // The member number is entered one character per keypad press.
            foreach (var c in member) Press(s, "会员身份认证", c.ToString());
            Press(s, "会员身份认证", "确认(Enter)");
            // Binding is done once the member discount shows and every dialog has closed.
            s.Until(() => s.Main.Markup.Contains("会员优惠") && s.Main.FindAll(".modal-dialog").Count == 0);
        }
        s.Fire(() => s.Main.Find(".checkout-key"), e => e.MouseDown());
        // the pay modes are drawn once the member's coupons are loaded
        s.Until(() => s.Main.Markup.Contains("应收：") && s.Main.FindAll(".pay-method-item").Count > 0);
        // The screen and the earlier order count are returned together; each test passes the count
        // on to Saved.
        return (s, orders);
    }

    /// <summary>The sale the checkout saved: finished, paid, and uploaded (the server's id is stored back on it).</summary>
    static OrderObject Saved(Screen s, int before, params string[] payNos)
    {
        // The poll blocks on the async query with Result. It takes the newest row by createDate
        // only once the row count exceeds the earlier one. The property pattern holds only for a
        // non-null order whose UploadStatus is 1. The assignment inside the lambda leaves the
        // found order in the variable, and 60 is passed as Until's second argument.
        OrderObject order = null;
        s.Until(() => (order = OrderBusiness.Instance.Query<OrderObject>("select * from pos_order order by createDate desc").Result
            is { } l && l.Count > before ? l[0] : null) is { UploadStatus: 1 }, 60);
        // Waiting for an empty cart and no dialogs leaves the page idle before the next step.
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0 && s.Main.FindAll(".modal-dialog").Count == 0);
        Assert.Equal(OrderStatus.已完成, order.OrderStatus);
        Assert.Equal(OrderPaymentStatus.PAID, order.PaymentStatus);
        // A non-empty ServerId means the server's id was written back after upload.
        Assert.False(string.IsNullOrEmpty(order.ServerId));
        var pays = Pays(order);
        // Payment rows come back ordered by orderNo. So payNos must list the pay modes in the
        // order they were taken, such as "03" then "01".
        Assert.Equal(payNos, pays.Select(p => p.No));
        Assert.All(pays, p => Assert.Equal(1, p.Status));
        return order;
    }

    /// <summary>
    /// The ? placeholder is bound to the order's Id.
    /// </summary>
    static List<OrderPay> Pays(OrderObject order) => OrderBusiness.Instance.Query<OrderPay>("select * from pos_order_pay where orderId=? order by orderNo", order.Id).Result;

    /// <summary>清空, then the text keyed into the checkout dialog's amount box, each key once the box shows the keys before
    /// it (a key pressed while the dialog still works on the last one could overtake it).</summary>
    internal static void Amount(Screen s, string text)
    {
        // The loop runs text.Length + 1 times: i = 0 presses 清空, and each later i presses the i-th
        // character. After each press it waits until the box shows text[..i]. For "20": 清空 gives
        // "", then "2", then "20". An empty text only clears the box.
        for (var i = 0; i <= text.Length; i++)
        {
            Press(s, "结账", i == 0 ? "清空" : text[i - 1].ToString());
            // ?? "" makes a missing input or value attribute count as an empty box.
            s.Until(() => (Modal(s, "结账").QuerySelector("input.mid-amount-right")?.GetAttribute("value") ?? "") == text[..i]);
        }
    }

    /// <summary>A pay-mode tile of the checkout dialog.</summary>
    internal static void Tile(Screen s, string name) => s.Click(() => Modal(s, "结账").QuerySelectorAll(".pay-method-item").First(x => x.TextContent.Trim() == name));

    /// <summary>The names of the payments the checkout dialog lists as received.</summary>
    internal static List<string> Received(Screen s) => Modal(s, "结账").QuerySelectorAll(".received-item .name").Select(x => x.TextContent.Trim()).ToList();

    [Fact]
    public async Task Cash_refuses_change_of_100_then_gives_change_saves_and_uploads()
    {
        // Keying 200 against 2.00 due would give 198 in change, which is over the 100 limit, so
        // the sale is refused. Keying 20 then gives 18.00 change, and the sale is saved with one
        // payment of mode "01".
        var (s, before) = await Checkout();
        Amount(s, "200");
        Press(s, "结账", "完成");
        s.Until(() => s.Main.Markup.Contains("找零金额不能大于100"));
        Amount(s, "20");
        Press(s, "结账", "完成");
        var order = Saved(s, before, "01");
        Assert.Equal(2.00m, order.ReceivableAmount);
        Assert.Equal(18.00m, order.ChangeAmount);
    }

    /// <summary>The customer's payment code keyed into the checkout's amount box, then 完成.</summary>
    internal static void PayCode(Screen s, string code)
    {
        // The payment code is keyed into the same amount box that takes cash amounts.
        Amount(s, code);
        Press(s, "结账", "完成");
    }

    [Fact]
    public async Task Scan_pay_refuses_an_unknown_code_with_the_gateway_message_then_a_payer_code_pays()
    {
        var (s, before) = await Checkout();
        // The first code is refused with the gateway message. Its scan-pay dialog is then closed,
        // and the test waits until only the checkout dialog remains before the second code pays
        // with mode "05".
        PayCode(s, "134567890123450000");
        s.Until(() => s.Main.Markup.Contains("付款码无效"));
        s.Click(() => Modal(s, "扫码支付").QuerySelector(".btn-close"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
        PayCode(s, "134567890123456789");
        Saved(s, before, "05");
    }

    [Fact]
    public async Task Member_card_with_password_is_charged_when_the_order_closes()
    {
        await app.FirstRun;
        // The card balance is read before the sale. No member is bound to the order, so the card
        // is charged the full 2.00.
        var balance = (await MemberBusiness.Instance.GetMember("8800001")).DefaultCard.TotalAmount;
        var (s, before) = await Checkout();
        s.Click(() => Modal(s, "结账").QuerySelectorAll(".pay-method-item").First(x => x.TextContent.Trim() == "储值卡"));
        s.Until(() => s.Main.Markup.Contains("手机号、卡号、付款码"));
        // The lookup field takes the card face number; 查询 then loads the card into the dialog.
        s.Type(() => s.Main.Find("input[placeholder='手机号、卡号、付款码']"), "8800001");
        Press(s, "会员卡支付", "查询");
        s.Until(() => Modal(s, "会员卡支付").TextContent.Contains("张三"));
        s.Type(() => Modal(s, "会员卡支付").QuerySelector("input[type=password]"), "123456");
        Press(s, "会员卡支付", "确定(Enter)");
        var order = Saved(s, before, "02");
        // Paying by member card puts that card's member number on the saved order.
        Assert.Equal("C0000001", order.MemberNo);
        Assert.Equal(balance - 2.00m, (await MemberBusiness.Instance.GetMember("8800001")).DefaultCard.TotalAmount);
    }

    [Fact]
    public async Task Gift_card_with_password_is_charged_when_the_order_closes()
    {
        await app.FirstRun;
        // The gift card's balance is read before the sale and must drop by exactly 2.00
        // afterwards.
        var amount = (await MemberBusiness.Instance.QueryGiftCardInfo("0100010000000002")).Amount;
        var (s, before) = await Checkout();
        s.Click(() => Modal(s, "结账").QuerySelectorAll(".pay-method-item").First(x => x.TextContent.Trim() == "礼品卡"));
        s.Until(() => s.Main.Markup.Contains("请刷礼品卡或输入礼品卡号"));
        // The card number goes into the dialog's third input.
        s.Type(() => Modal(s, "礼品卡支付").QuerySelectorAll("input")[2], "0100010000000002");
        Press(s, "礼品卡支付", "确定");
        s.Until(() => Modal(s, "礼品卡支付").TextContent.Contains("卡内余额"));
        Thread.Sleep(500); // the form settles on the card it found before the cashier types the password
        s.Type(() => Modal(s, "礼品卡支付").QuerySelector("input[type=password]"), "111111");
        Press(s, "礼品卡支付", "确定");
        Saved(s, before, "10");
        Assert.Equal(amount - 2.00m, (await MemberBusiness.Instance.QueryGiftCardInfo("0100010000000002")).Amount);
    }

    [Fact]
    public async Task A_bank_card_records_part_of_the_amount_and_cash_pays_the_rest()
    {
        var (s, before) = await Checkout();
        // 1 is keyed before the bank-card tile, so the card records 1.00 of the 2.00 due. 完成 then
        // takes the remaining 1.00 in cash. The payments come out as "03" then "01", each of 1.00.
        Amount(s, "1");
        Tile(s, "银行卡");
        s.Until(() => Received(s).SequenceEqual(["银行卡"]));
        Press(s, "结账", "完成");
        var pays = Pays(Saved(s, before, "03", "01"));
        Assert.Equal([1.00m, 1.00m], pays.Select(p => p.PaidAmount));
    }

    [Fact]
    public async Task A_bank_card_payment_taken_off_by_its_delete_key_leaves_the_order_to_cash()
    {
        var (s, before) = await Checkout();
        Amount(s, "1");
        Tile(s, "银行卡");
        s.Until(() => Received(s).SequenceEqual(["银行卡"]));
        // The delete key removes the bank-card payment. The test waits until the received list is
        // empty and its header total reads 0.00.
        s.Click(() => Modal(s, "结账").QuerySelector(".received-item .delete-btn"));
        s.Until(() => Received(s).Count == 0 && Modal(s, "结账").QuerySelector(".received-header .amount").TextContent == "0.00");
        // Split() with no arguments splits on whitespace, and Concat joins the pieces, so the
        // check ignores spacing inside the header.
        Assert.Contains("未收：2.00", string.Concat(Modal(s, "结账").QuerySelector(".mid-header-card").TextContent.Split()));
        Amount(s, "2");
        Press(s, "结账", "完成");
        Saved(s, before, "01");
    }

    [Fact]
    public async Task Full_pay_check_refuses_an_unpaid_order_and_a_card_may_not_pay_more_than_is_due()
    {
        var (s, before) = await Checkout();
        // 5 against 2.00 due already covers the order. The bank-card tile is therefore refused and
        // records nothing.
        Amount(s, "5");
        Tile(s, "银行卡");
        s.Until(() => s.Main.Markup.Contains("已满足付款条件，无需再付款"));
        Assert.Empty(Received(s));
        // Amount with an empty text only clears the box. 完成 with nothing paid must then be refused
        // before cash 2 closes the sale.
        Amount(s, "");
        Press(s, "结账", "完成");
        s.Until(() => s.Main.Markup.Contains("未付款或未全额付款，请检查"));
        Amount(s, "2");
        Press(s, "结账", "完成");
        Saved(s, before, "01");
    }

    [Fact]
    public async Task Member_points_pay_the_order_and_are_taken_off_the_member()
    {
        await app.FirstRun;
        // The member's points are read before the sale. At the member price of 1.80 the whole
        // order is paid with 180 points.
        var points = (await MemberBusiness.Instance.GetMember("8800001")).TotalPoint;
        var (s, before) = await Checkout("8800001");
        Tile(s, "积分付款");
        // 100 points are worth 1 yuan: 1.80 takes 180 points
        s.Until(() => s.Main.Markup.Contains("1.00%"));
        s.Type(() => Modal(s, "积分支付").QuerySelector("input[type=password]"), "123456");
        Press(s, "积分支付", "确定(Enter)");
        s.Until(() => Received(s).SequenceEqual(["积分"]));
        Press(s, "结账", "完成");
        var pay = Pays(Saved(s, before, "08"))[0];
        // The payment row records the points used, the balance before, and the balance after: 180,
        // points, points − 180.
        Assert.Equal((180m, points, points - 180), (pay.CardChangePoint, pay.CardPrePoint, pay.CardAftPoint));
        Assert.Equal(points - 180, (await MemberBusiness.Instance.GetMember("8800001")).TotalPoint);
    }

    [Fact]
    public async Task A_member_sale_takes_the_points_it_pays_with_and_adds_the_points_its_cash_earns()
    {
        await app.FirstRun;
        // 10 points pay 0.10 of the 1.80 member price, leaving 1.70 in cash. That cash earns 1
        // point, so the member ends at points − 10 + 1 = points − 9.
        var points = (await MemberBusiness.Instance.GetMember("8800003")).TotalPoint;
        var (s, before) = await Checkout("8800003");
        Tile(s, "积分付款");
        // 10 points pay 0.10; the cash 1.70 earns one point (one per yuan, whole points)
        s.Until(() => s.Main.Markup.Contains("请输入支付积分"));
        s.Type(() => Modal(s, "积分支付").QuerySelector("input[placeholder='请输入支付积分']"), "10");
        s.Type(() => Modal(s, "积分支付").QuerySelector("input[type=password]"), "654321");
        Press(s, "积分支付", "确定(Enter)");
        s.Until(() => Received(s).SequenceEqual(["积分"]));
        Press(s, "结账", "完成");
        var order = Saved(s, before, "08", "01");
        var pay = Pays(order)[0];
        Assert.Equal((10m, points, points - 10), (pay.CardChangePoint, pay.CardPrePoint, pay.CardAftPoint));
        // The order's own points fields start from the balance left after the points payment:
        // PrePoint points − 10, AftPoint points − 9.
        Assert.Equal((1m, points - 10, points - 9), (order.AddPoint, order.PrePoint, order.AftPoint));
        Assert.Equal(points - 9, (await MemberBusiness.Instance.GetMember("8800003")).TotalPoint);
    }

    [Fact]
    public async Task The_small_change_wallet_pays_its_balance_and_cash_the_rest()
    {
        await app.FirstRun;
        // The wallet balance is read first. The expected payments are the whole wallet, mode "11",
        // then cash, mode "01", for 1.80 minus that balance. The wallet must end at 0.
        var wallet = (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount;
        var (s, before) = await Checkout("8800001");
        Tile(s, "会员零钱");
        s.Until(() => s.Main.Markup.Contains("零钱余额"));
        Press(s, "会员零钱", "确定(Enter)");
        s.Until(() => Received(s).SequenceEqual(["会员零钱"]));
        Press(s, "结账", "完成");
        var pays = Pays(Saved(s, before, "11", "01"));
        Assert.Equal([wallet, 1.80m - wallet], pays.Select(p => p.PaidAmount));
        Assert.Equal(0m, (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount);
    }

    [Fact]
    public async Task The_change_under_one_yuan_goes_into_the_members_wallet()
    {
        await app.FirstRun;
        // Keying 2 against the member price of 1.80 leaves 0.20 change. Choosing 存入零钱 moves it
        // into the wallet instead of handing it out. The order keeps 0.20 as SmallChangeAmount
        // with zero change on both the order and its payment.
        var wallet = (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount;
        var (s, before) = await Checkout("8800001");
        Amount(s, "2");
        Press(s, "结账", "完成");
        s.Until(() => s.Main.Markup.Contains("是否将尾数[0.20]存入零钱"));
        s.Click("存入零钱");
        var order = Saved(s, before, "01");
        Assert.Equal((0.20m, 0m, 0m), (order.SmallChangeAmount, order.ChangeAmount, Pays(order)[0].ChangeAmount));
        Assert.Equal(wallet + 0.20m, (await MemberBusiness.Instance.GetMember("8800001")).SmallChangeAmount);
    }

    [Fact]
    public async Task A_money_coupon_pays_its_value_and_is_charged_off_on_the_server()
    {
        // Clicking coupon EC0003 records an electronic-coupon payment of 1.00. Cash pays the other
        // 0.80 of the 1.80 member price.
        var (s, before) = await Checkout("8800002");
        s.Click(() => Modal(s, "结账").QuerySelectorAll(".coupon-item").First(x => x.TextContent.Contains("EC0003")));
        s.Until(() => Received(s).SequenceEqual(["电子券"]));
        Press(s, "结账", "完成");
        var pays = Pays(Saved(s, before, "07", "01"));
        Assert.Equal([1.00m, 0.80m], pays.Select(p => p.PaidAmount));
        // An empty coupon list for this member and code shows the server no longer offers the
        // coupon.
        Assert.Empty((await MemberBusiness.Instance.ElecCouponList("90002", "EC0003", 1, 1, 10)).list);
    }

    [Fact]
    public async Task A_discount_coupon_takes_ten_percent_off_the_member_price_and_is_charged_off()
    {
        // Coupon EC0002 takes 10% off the member price: 1.80 × 0.9 = 1.62. That amount is then
        // paid in a single cash payment.
        var (s, before) = await Checkout("8800002");
        s.Click(() => Modal(s, "结账").QuerySelectorAll(".coupon-item").First(x => x.TextContent.Contains("EC0002")));
        s.Until(() => Modal(s, "结账").TextContent.Contains("应收金额：1.62"));
        Press(s, "结账", "完成");
        Assert.Equal(1.62m, Saved(s, before, "01").ReceivableAmount);
        Assert.Empty((await MemberBusiness.Instance.ElecCouponList("90002", "EC0002", 1, 1, 10)).list);
    }

    [Fact]
    public async Task A_payer_typing_a_password_keeps_the_till_waiting_until_the_query_finds_it_paid()
    {
        var (s, before) = await Checkout();
        // This payment code makes the till wait on the payment result. The sale is saved once the
        // query finds it paid.
        PayCode(s, "135555555555555555");
        s.Until(() => s.Main.Markup.Contains("请等待支付结果"));
        var order = Saved(s, before, "05");
        // Single requires exactly one online-pay log for this sale's trade number.
        var log = (await OnLinePayLogBusiness.Instance.QueryPayLogRecord(OnLinePayBusTypeEnum.Sale, order.TradeNo)).Single();
        Assert.Equal(OnLinePayPayStatusEnum.成功, log.PayStatus);
    }

    /// <summary>A whole-order button of the checkout dialog (折扣 / 议价): its dialog's keypad takes the value, then 确认.</summary>
    static void OrderDeal(Screen s, string button, string title, string value)
    {
        // The button is matched by the start of its text, and the test waits until the dialog with
        // the given title is open.
        s.Click(() => Modal(s, "结账").QuerySelectorAll("button").First(x => x.TextContent.Trim().StartsWith(button)));
        s.Until(() => s.Main.FindAll(".modal-title").Any(t => t.TextContent.Trim() == title));
        foreach (var c in value) Press(s, title, c.ToString());
        Press(s, title, "确认(Enter)");
        // The deal is done once only the checkout dialog is left open.
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
    }

    [Fact]
    public async Task Whole_order_discount_then_bargain_set_the_amount_due_and_the_sale_keeps_them()
    {
        var (s, before) = await Checkout();
        // A 90 discount gives 2.00 × 0.9 = 1.80. The bargain then sets 1.70, so the order keeps
        // Amount 2.00, DiscountAmount 0.30 and Receivable 1.70.
        OrderDeal(s, "折扣", "整单折扣", "90");
        s.Until(() => Modal(s, "结账").TextContent.Contains("应收金额：1.80"));
        OrderDeal(s, "议价", "整单议价", "1.7");
        s.Until(() => Modal(s, "结账").TextContent.Contains("应收金额：1.70"));
        Press(s, "结账", "完成");
        var order = Saved(s, before, "01");
        Assert.Equal((2.00m, 0.30m, 1.70m), (order.Amount, order.DiscountAmount, order.ReceivableAmount));
        Assert.Equal([1.70m], Pays(order).Select(p => p.PaidAmount));
    }

    [Fact]
    public async Task A_bargain_on_a_cart_with_a_special_price_line_comes_out_at_the_typed_amount()
    {
        var (s, before) = await Checkout();
        // The checkout dialog is closed so more products can be added to the cart. Clicks are
        // spaced 200 ms apart.
        s.Click(() => Modal(s, "结账").QuerySelector(".btn-close"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        foreach (var name in new[] { "可乐330ml", "薯片70g", "吐司面包" }) { Thread.Sleep(200); s.Click(name); }
        s.Fire(() => s.Main.Find(".checkout-key"), e => e.MouseDown());
        // 2.00 + 2.90 (special price of 3.50) + 5.44 (6.80 at 80%) + 9.90
        s.Until(() => s.Main.FindAll(".pay-method-item").Count > 0 && Modal(s, "结账").TextContent.Contains("应收金额：20.24"));
        // The bargain replaces the 20.24 due with the typed 18.50, and the sale is paid with one
        // cash payment of that amount.
        OrderDeal(s, "议价", "整单议价", "18.5");
        s.Until(() => Modal(s, "结账").TextContent.Contains("应收金额：18.50"));
        Press(s, "结账", "完成");
        var order = Saved(s, before, "01");
        Assert.Equal(18.50m, order.ReceivableAmount);
        Assert.Equal([18.50m], Pays(order).Select(p => p.PaidAmount));
    }

    /// <summary>The water of Checkout and six loaves (61.40, seven items) taken to checkout, where the whole-order plans are offered.</summary>
    async Task<(Screen s, int orders)> FiftyYuanCheckout()
    {
        // 2.00 for the water plus six loaves at 9.90 makes 2.00 + 59.40 = 61.40. The method
        // returns without waiting; callers wait for the plan dialog themselves.
        var (s, before) = await Checkout();
        s.Click(() => Modal(s, "结账").QuerySelector(".btn-close"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        for (var i = 0; i < 6; i++) { Thread.Sleep(200); s.Click("吐司面包"); }
        s.Fire(() => s.Main.Find(".checkout-key"), e => e.MouseDown());
        return (s, before);
    }

    /// <summary>Ticks the checkbox of a row of the gift dialog as the page script does: it calls the component's
    /// [JSInvokable] handler that Checkbox's init handed it.</summary>
    static void TickGift(Screen s, Func<IElement> row)
    {
        // The row is looked up again on each check and used once its input exists. A lookup that
        // returns null, such as ElementAtOrDefault past the end, keeps the wait going.
        s.Until(() => row()?.QuerySelector("input") != null);
        var box = row().QuerySelector("input");
        var ctx = (BunitContext)typeof(Screen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .First(f => f.FieldType == typeof(BunitContext)).GetValue(s);
        // This finds the last recorded JS "init" call with three arguments whose first is this
        // checkbox's element id. Its second argument is wrapped; the Value property yields the
        // component. Its third argument is the name of the method to call.
        var a = ctx.JSInterop.Invocations["init"].Last(x => x.Arguments.Count == 3 && x.Arguments[0] as string == box.Id).Arguments;
        var checkbox = a[1].GetType().GetProperty("Value").GetValue(a[1]);
        var click = checkbox.GetType().GetMethod((string)a[2]);
        // The handler is called on the renderer's dispatcher with one null argument for each
        // parameter, awaited through dynamic. Wait blocks the test until it is done.
        s.Main.InvokeAsync(async () => await (dynamic)click.Invoke(checkbox, new object[click.GetParameters().Length])).Wait();
    }

    [Fact]
    public async Task A_cart_of_50_yuan_and_6_items_takes_both_whole_order_plans_five_off_and_a_chosen_free_gift()
    {
        var (s, before) = await FiftyYuanCheckout();
        // Both whole-order plans must be offered. The second item is clicked and confirmed, and
        // the gift dialog then offers the gifts to choose from.
        s.Until(() => s.Main.Markup.Contains("满送-全场-买满50元减5元") && s.Main.Markup.Contains("满送-全场-买满6个商品送赠品"));
        s.Click(() => Modal(s, "促销方案").QuerySelectorAll(".promotion-item")[1]);
        Press(s, "促销方案", "确定");
        s.Until(() => s.Main.Markup.Contains("选择赠品"));
        TickGift(s, () => Modal(s, "选择赠品").QuerySelectorAll("tr").FirstOrDefault(r => r.TextContent.Contains("矿泉水550ml")));
        Press(s, "选择赠品", "确定(Enter)");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1 && Modal(s, "结账").TextContent.Contains("矿泉水550ml"));
        Press(s, "结账", "完成");
        var order = Saved(s, before, "01");
        // 61.40 less the 5 off gives 56.40. The single order item with giftQuantity 1 must be spec
        // 71002, and PR0004 must appear among the order's promotion rows with a 5.00 discount.
        Assert.Equal(56.40m, order.ReceivableAmount);
        var gift = (await OrderBusiness.Instance.Query<OrderItem>("select * from pos_order_item where orderId=? and giftQuantity=1", order.Id)).Single();
        Assert.Equal(("71002", "满6件送赠品"), (gift.SpecId, gift.GiftReason));
        Assert.Contains(await OrderBusiness.Instance.Query<PromotionOrder>("select * from pos_order_promotion where orderId=?", order.Id), p => p.PromotionSn == "PR0004" && p.DiscountAmount == 5m);
    }

    [Fact]
    public async Task Of_two_gift_specs_of_one_product_the_second_row_ticked_is_the_gift_given()
    {
        var (s, before) = await FiftyYuanCheckout();
        s.Until(() => s.Main.Markup.Contains("满送-全场-买满6个商品送赠品"));
        s.Click(() => Modal(s, "促销方案").QuerySelectorAll(".promotion-item")[1]);
        Press(s, "促销方案", "确定");
        s.Until(() => s.Main.Markup.Contains("选择赠品"));
        // the gifts 香蕉 默认 (71006) and 香蕉 精品 (71008): the second row is ticked
        TickGift(s, () => Modal(s, "选择赠品").QuerySelectorAll("tr").Where(r => r.TextContent.Contains("香蕉")).ElementAtOrDefault(1));
        Press(s, "选择赠品", "确定(Enter)");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1 && Modal(s, "结账").TextContent.Contains("香蕉"));
        Press(s, "结账", "完成");
        var order = Saved(s, before, "01");
        var gift = (await OrderBusiness.Instance.Query<OrderItem>("select * from pos_order_item where orderId=? and giftQuantity=1", order.Id)).Single();
        Assert.Equal("71008", gift.SpecId);
    }

    [Fact]
    public async Task A_cart_of_50_yuan_whose_plan_is_confirmed_twice_takes_five_off_once()
    {
        var (s, before) = await FiftyYuanCheckout();
        // The wait requires exactly one preselected plan before confirming.
        s.Until(() => s.Main.Markup.Contains("满送-全场-买满50元减5元") && s.Main.FindAll(".promotion-item.selected").Count == 1);
        // the plan ticked at the start (five off), confirmed twice before the first confirm is through
        s.Main.InvokeAsync(() => { for (var i = 0; i < 2; i++) Modal(s, "促销方案").QuerySelectorAll("button").Last(x => x.TextContent.Trim() == "确定").Click(); }).Wait();
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1 && Modal(s, "结账").TextContent.Contains("应收金额：56.40"));
        Press(s, "结账", "完成");
        var order = Saved(s, before, "01");
        // Despite the double confirm, the order must hold exactly one PR0004 promotion row.
        Assert.Single(await OrderBusiness.Instance.Query<PromotionOrder>("select * from pos_order_promotion where orderId=? and promotionSn='PR0004'", order.Id));
    }

    [Fact]
    public async Task Hotkey_set_for_union_pay_in_the_settings_opens_it_in_the_checkout_dialog()
    {
        await app.FirstRun;
        // the last test's screen goes first: the settings page's dialogs (its save runs in a loading dialog) open on this one
        screen?.Dispose();
        screen = null;
        using (var set = app.Open())
        {
            set.Until(() => set.Nav.Uri.EndsWith("/index"));
            set.Nav.NavigateTo("setting-hotkey");
            set.Until(() => set.Main.FindAll("tr").Any(r => r.TextContent.StartsWith("云闪付")));
            set.Click(() => set.Main.FindAll("tr").First(r => r.TextContent.StartsWith("云闪付")));
            // Selecting the 云闪付 row and sending a key-up of F8 assigns that key. The save is done
            // once the cached hotkey list holds 云闪付 on F8.
            set.Fire(() => set.Main.FindAll("tr").First(r => r.TextContent.StartsWith("云闪付")), e => e.KeyUp(new Microsoft.AspNetCore.Components.Web.KeyboardEventArgs { Key = "F8" }));
            set.Click("保存");
            set.Until(() => BusinessDataCache.Cache.HookKeyItems.Any(h => h.Module == "云闪付" && h.KeyCode == "F8"));
        }
        var (s, before) = await Checkout();
        // F8 is sent as a Down then an Up key event through the host activity. The scan-pay dialog
        // must then open; it is closed before the sale is finished with 完成 in cash.
        foreach (var action in new[] { Android.Views.KeyEventActions.Down, Android.Views.KeyEventActions.Up })
            app.Host.Activity.DispatchKeyEvent(new Android.Views.KeyEvent(action, Android.Views.Keycode.F8));
        s.Until(() => s.Main.FindAll(".modal-title").Any(t => t.TextContent == "扫码支付"));
        s.Click(() => Modal(s, "扫码支付").QuerySelector(".btn-close"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 1);
        Press(s, "结账", "完成");
        Saved(s, before, "01");
    }

    [Fact]
    public async Task The_checkout_dialogs_cash_drawer_key_pulses_the_drawer_through_the_receipt_printer()
    {
        await app.FirstRun;
        // The listener on port 9100 accepts the printer connection. The continuation copies the
        // whole stream until the client closes it and returns the bytes received.
        var drawer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Parse("127.0.71.9"), 9100);
        drawer.Start();
        var pulse = drawer.AcceptTcpClientAsync().ContinueWith(c => { var m = new MemoryStream(); c.Result.GetStream().CopyTo(m); return m.ToArray(); });
        screen?.Dispose();
        screen = null;
        using (var set = app.Open())
        {
            // a network receipt printer, and the drawer set to open through it
            set.Until(() => set.Nav.Uri.EndsWith("/index"));
            set.Nav.NavigateTo("edit-printer");
            set.Until(() => set.Main.Markup.Contains("打印机名称"));
            PrintTests.Tap(set, "网口");
            set.Until(() => set.Main.FindAll("input.ipv4-cell").Count == 4);
            // Index() pairs each part of the dotted address with its position, so each part goes
            // into its own input cell.
            foreach (var (i, part) in "127.0.71.9".Split('.').Index()) set.Type(() => set.Main.FindAll("input.ipv4-cell")[i], part);
            // The name input is found through the parent element of its label.
            set.Type(() => set.Main.FindAll("label").First(l => l.TextContent.Trim() == "打印机名称：").ParentElement!.QuerySelector("input")!, "钱箱打印机");
            set.Click("保存");
            set.Until(() => set.Nav.Uri.EndsWith("/printer-manager"));
            set.Nav.NavigateTo("setting-peripheral-index");
            PrintTests.Tap(set, "钱箱");
            set.Until(() => set.Main.FindComponents<BootstrapBlazor.Components.Switch>().Count == 1);
            // The switch's ValueChanged callback is invoked with true on the dispatcher, the same
            // as turning the switch on.
            set.Main.InvokeAsync(() => set.Main.FindComponent<BootstrapBlazor.Components.Switch>().Instance.ValueChanged.InvokeAsync(true)).Wait();
            PrintTests.Tap(set, "钱箱打印机");
            set.Click("保存");
            // Saving is done once the cached config reports cashboxEnable as true.
            set.Until(() => BusinessDataCache.Cache.GlobalConfigBoolValue("cashboxEnable", false));
        }
        var (s, before) = await Checkout();
        s.Click(() => Modal(s, "结账").QuerySelectorAll("button").First(x => x.TextContent.Trim().StartsWith("开钱箱")));
        // ESC p: the printer pulses the drawer
        Assert.Contains("\u001bp", System.Text.Encoding.ASCII.GetString(await pulse.WaitAsync(TimeSpan.FromSeconds(30))));
        drawer.Stop();
        // The listener is stopped and cashboxEnable saved as "0", so later sales do not try to
        // pulse the drawer.
        await BusinessDataCache.Cache.SaveConfig("cashbox", "cashboxEnable", "0");
        Press(s, "结账", "完成");
        Saved(s, before, "01");
    }
}
