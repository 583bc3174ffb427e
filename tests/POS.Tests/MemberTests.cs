/*
 * UI tests of the member page and its dialogs, rendered with bUnit against the replacement
 * server's members and cards. Each test waits for the app's first run, opens a screen and drives
 * it as a cashier would, with keypad digits, clicks and typed inputs, then polls with Until for
 * markup or member panel values. The helpers share one convention: the last matching element
 * belongs to the open dialog and the first to the page. Several tests change server state
 * (balances, points, card status) and read it back by querying the card again.
 */
using DALLALIN.RENRIRA.Android.Business;
namespace POS.Tests;

/// <summary>The member page and its dialogs against the replacement server's members and cards.</summary>
[Collection("pos")]
public class MemberTests(PosApp app)
{
    /// <summary>Digits on the on-screen keypad of the page or the open dialog (the last one), at a cashier's pace.</summary>
    static void Key(Screen s, string digits)
    {
        foreach (var d in digits)
        {
            // The pause lets each press render before the next one; Last picks the dialog's keypad
            // when the page's is also shown.
            Thread.Sleep(120);
            s.Click(() => s.Main.FindAll(".num-key").Last(k => k.TextContent.Trim() == d.ToString()));
        }
    }

    /// <summary>The member panel's value for a label (the page's panel comes before any dialog).</summary>
    static string Row(Screen s, string label) =>
        s.Main.FindAll(".info-row").Select(r => r.TextContent.Replace('\u00a0', ' ')).FirstOrDefault(t => t.Contains(label))?.Split('：').Last().Trim();

    async Task<Screen> Open(string card)
    {
        // FirstRun is awaited so registration and download are done before any page opens; the
        // member page is then reached by navigation from the cashier's index.
        await app.FirstRun;
        var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("/member-index");
        s.Until(() => s.Main.Markup.Contains("新增会员"));
        // The card is looked up at once, so each test starts with the member panel filled.
        Query(s, card);
        return s;
    }

    void Query(Screen s, string card)
    {
        // Clearing first drops digits left over from an earlier search.
        s.Click("清空");
        Key(s, card);
        s.Click("搜索(Enter)");
        // a found member clears the search box
        s.Until(() => Row(s, "会员卡号") == card && s.Main.Find(".search-wrap input").GetAttribute("value") is null or "");
    }

    /// <summary>A CardManagerDialog action: the card password on the dialog's keypad, then the confirm.</summary>
    static void Manage(Screen s, string action, string pwd)
    {
        s.Click(action);
        s.Until(() => s.Main.Markup.Contains(action + "(Enter)"));
        // Submit is split out so that a dialog still open after a refusal can be resubmitted
        // without clicking the action again.
        Submit(s, action, pwd);
    }

    static void Submit(Screen s, string action, string pwd)
    {
        s.Click("清空");
        Key(s, pwd);
        s.Click(action + "(Enter)");
        // Every card action asks for a second confirmation before it is sent.
        s.Until(() => s.Main.Markup.Contains("确认要执行当前操作吗"));
        s.Click("确认");
    }

    /// <summary>The last element of a kind showing a text, e.g. a pay mode or a recharge amount tag.</summary>
    static void Pick(Screen s, string css, string text) => s.Click(() => s.Main.FindAll(css).Last(e => e.TextContent.Trim() == text));

    /// <summary>
    /// An empty or non-numeric panel value gives -1, so a comparison with an expected balance or
    /// point count stays false until the panel loads.
    /// </summary>
    static decimal Num(Screen s, string label) => decimal.TryParse(Row(s, label), out var d) ? d : -1;

    /// <summary>
    /// nth picks among inputs that share a placeholder, e.g. 1 for the password's confirmation
    /// field.
    /// </summary>
    static void Input(Screen s, string placeholder, string value, int nth = 0) => s.Type(() => s.Main.FindAll($"input[placeholder='{placeholder}']")[nth], value);

    [Fact]
    public async Task Query_shows_the_card_and_an_unknown_card_gives_the_server_message()
    {
        using var s = await Open("8800001");
        Assert.Equal("13800000001", Row(s, "电话"));
        Assert.Equal("金卡会员", Row(s, "会员等级"));
        s.Click("清空");
        Key(s, "8899999");
        s.Click("搜索(Enter)");
        // The unknown card shows the server's own message.
        s.Until(() => s.Main.Markup.Contains("不存在此会员"));
    }

    [Fact]
    public async Task Freeze_unfreeze_loss_and_its_cancel_show_in_the_next_query_and_a_wrong_password_is_refused()
    {
        using var s = await Open("8800001");
        Manage(s, "冻结", "111111");
        // The wrong password leaves the freeze dialog open with its error.
        s.Until(() => s.Main.Markup.Contains("会员卡密码错误"));
        foreach (var (action, status) in new[] { ("冻结", "冻结"), ("解冻", "正常"), ("挂失", "挂失"), ("解挂", "正常") })
        {
            // The first freeze reuses that open dialog, so it only resubmits; the other actions
            // open their dialog first. Each status is read from a fresh query, not from the
            // dialog's reply.
            if (action == "冻结") Submit(s, action, "123456"); else Manage(s, action, "123456");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
            Query(s, "8800001");
            s.Until(() => Row(s, "态：") == status);
        }
    }

    [Fact]
    public async Task A_frozen_card_is_refused_at_the_till_with_its_status_and_the_sale_goes_on_without_the_member()
    {
        await app.FirstRun;
        // The card is changed through the API, not the page, before the till opens.
        await new DALLALIN.RENRIRA.Android.Business.Apis.MemberApi().MemberCardManager("C0000002", "", "5"); // 冻结
        try
        {
            using var s = app.Open();
            s.Until(() => s.Nav.Uri.EndsWith("/index") && s.Main.FindAll(".shortcut-item").Count > 0);
            s.Click("矿泉水550ml");
            s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 1);
            // The shortcut reacts to a mouse-down event, so a plain click would not open the
            // member dialog.
            s.Fire(() => s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == "会员"), e => e.MouseDown());
            s.Until(() => s.Main.Markup.Contains("会员身份认证"));
            Key(s, "8800002");
            s.Click("确认(Enter)");
            // The till shows the card's status and offers to end the order or to go on without the
            // member.
            s.Until(() => s.Main.Markup.Contains("会员卡状态：冻结") && s.Main.Markup.Contains("结束开单"));
            s.Click("继续开单");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
            Assert.DoesNotContain("会员优惠", s.Main.Markup);
            // With no member on the order, the line keeps its 2.00 price and no member discount
            // shows.
            Assert.Contains("2.00", s.Main.Find(".cart-item-wrap").TextContent);
        }
        finally
        {
            // The second card call is in finally, so it runs even when a till step fails.
            await new DALLALIN.RENRIRA.Android.Business.Apis.MemberApi().MemberCardManager("C0000002", "", "6");
        }
    }

    [Fact]
    public async Task Adding_points_shows_in_the_next_query()
    {
        using var s = await Open("8800002");
        decimal Points() => decimal.TryParse(Row(s, "卡内积分"), out var p) ? p : -1;
        // Points are read first, because earlier tests may already have changed this card's total.
        var before = Points();
        s.Click("积分调整");
        s.Until(() => s.Main.Markup.Contains("请输入调整积分"));
        s.Type(() => s.Main.Find("input[placeholder='请输入调整积分']"), "50");
        s.Type(() => s.Main.Find("input[placeholder='请输入调整原因']"), "活动");
        s.Click("调整(Enter)");
        // A positive number is confirmed as an increase of 50 points.
        s.Until(() => s.Main.Markup.Contains("确认[增加]50积分"));
        s.Click("确认");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        Query(s, "8800002");
        s.Until(() => Points() == before + 50);
    }

    [Fact]
    public async Task Password_change_refuses_a_wrong_old_password_and_the_new_one_then_opens_the_card()
    {
        using var s = await Open("8800003");
        s.Click("修改密码");
        s.Until(() => s.Main.Markup.Contains("原密码"));
        void Fill(string old)
        {
            s.Type(() => s.Main.Find("input[placeholder='原密码']"), old);
            s.Type(() => s.Main.Find("input[placeholder='新密码']"), "112233");
            s.Type(() => s.Main.Find("input[placeholder='确认密码']"), "112233");
            s.Click("保存 (Enter)");
        }
        // A wrong old password is refused and the dialog stays open, so the same form is filled
        // again.
        Fill("000000");
        s.Until(() => s.Main.Markup.Contains("原密码错误"));
        Fill("654321");
        s.Until(() => s.Main.Markup.Contains("密码修改成功"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        // Freezing and unfreezing with the new password proves that it is now the card's password.
        Manage(s, "冻结", "112233");
        s.Until(() => Row(s, "态：") == "冻结");
        Manage(s, "解冻", "112233");
        s.Until(() => Row(s, "态：") == "正常");
    }

    [Fact]
    public async Task A_cash_recharge_gets_the_scheme_gift_and_its_correction_replaces_it()
    {
        using var s = await Open("8800001");
        var before = Num(s, "卡内余额");
        s.Click("充值");
        // The recharge dialog offers three amount tags.
        s.Until(() => s.Main.FindAll(".tag-list .tag").Count == 3);
        Pick(s, ".tag-list .tag", "100");
        Pick(s, ".pay-item", "现金");
        s.Click("充值(Enter)");
        // 100 paid in cash raises the balance by 110, the extra 10 coming from the recharge
        // scheme.
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0 && Num(s, "卡内余额") == before + 110);

        s.Click("储值错冲");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("C0000001")));
        // The last row for this card is the recharge just made.
        s.Click(() => s.Main.FindAll("tr").Last(r => r.TextContent.Contains("C0000001")));
        s.Type(() => s.Main.FindAll("input")[0], "50");
        Pick(s, ".pay-item", "现金");
        s.Click("确认修改");
        s.Until(() => s.Main.Markup.Contains("修改后"));
        s.Click("确认");
        // Corrected to 50, the balance ends 50 above the start: the 100 and its 10 gift are both
        // replaced.
        s.Until(() => Num(s, "卡内余额") == before + 50);
    }

    [Fact]
    public async Task Points_exchanged_for_stored_value_show_in_the_next_query()
    {
        using var s = await Open("8800001");
        var (points, balance) = (Num(s, "卡内积分"), Num(s, "卡内余额"));
        s.Click("兑换储值");
        s.Until(() => s.Main.Markup.Contains("兑换比率"));
        Input(s, "请输入兑换积分", "100");
        Input(s, "请输入密码", "123456");
        s.Click("兑换(Enter)");
        s.Until(() => s.Main.Markup.Contains("确认使用100积分兑换储值"));
        s.Click("确认");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        Query(s, "8800001");
        // At this server's ratio, 100 points come to 1 of stored value.
        s.Until(() => Num(s, "卡内积分") == points - 100 && Num(s, "卡内余额") == balance + 1);
    }

    [Fact]
    public async Task Gifts_take_their_points_and_lower_what_is_left_to_exchange()
    {
        using var s = await Open("8800001");
        var points = Num(s, "卡内积分");
        s.Click("兑换礼品");
        s.Until(() => s.Main.Markup.Contains("薯片70g"));
        var row = s.Main.FindAll("tr").Last(r => r.TextContent.Contains("薯片70g"));
        // a click on the checkbox reaches it through its script, which calls TriggerClick
        var id = row.QuerySelector("input[type=checkbox]").Id;
        var check = s.Main.FindComponents<BootstrapBlazor.Components.Checkbox<bool>>().First(c => c.Instance.Id == id);
        // The call goes through the rendered component's dispatcher, where component state may be
        // changed.
        check.InvokeAsync(check.Instance.TriggerClick).Wait();
        s.Type(() => s.Main.FindAll("tr").Last(r => r.TextContent.Contains("薯片70g")).QuerySelector("input[type=number]"), "2");
        s.Type(() => s.Main.Find("input[type=password]"), "123456");
        s.Click("确认兑换");
        // Two gifts at 200 points each make the 400 that the confirmation asks for.
        s.Until(() => s.Main.Markup.Contains("确认使用400积分兑换礼品"));
        s.Click("确认");
        s.Until(() => Num(s, "卡内积分") == points - 400);
        // The gift's row now shows 48 left to exchange.
        Assert.Contains("48", s.Main.FindAll("tr").Last(r => r.TextContent.Contains("薯片70g")).TextContent);
    }

    [Fact]
    public async Task Times_recharged_from_the_layout_route_are_then_used()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        // the layout's More sends 计次充值 / 计次消费 (139 / 140) with the order's member card
        s.Nav.NavigateTo("/member-index-module/139/C0000002");
        // The list of times products loads from the server before one can be picked.
        s.Until(() => s.Main.FindAll(".dropdown-item").Any(e => e.TextContent.Trim() == "洗车"));
        Pick(s, ".dropdown-item", "洗车");
        s.Until(() => s.Main.Markup.Contains("250元/10次"));
        Pick(s, ".scheme-item", "250元/10次");
        Pick(s, ".pay-item", "现金");
        s.Click("充值(Enter)");
        // The 250-for-10 scheme credits 10 uses.
        s.Until(() => s.Main.Markup.Contains("充值次数：10"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);

        s.Nav.NavigateTo("/index"); // a new member page, as from the cashier page
        s.Nav.NavigateTo("/member-index-module/140/C0000002");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("洗车")));
        // Using 2 of the 10 uses leaves 8.
        s.Type(() => s.Main.FindAll("tr").Last(r => r.TextContent.Contains("洗车")).QuerySelector("input"), "2");
        s.Click("确认(Enter)");
        s.Until(() => s.Main.Markup.Contains("剩余次数:8"));
    }

    [Fact]
    public async Task A_new_member_is_opened_edited_given_a_new_card_and_refunded()
    {
        using var s = await Open("8800002");
        s.Click("新增会员");
        s.Until(() => s.Main.Markup.Contains("确定(Enter)"));
        // A number too short for a mobile is refused before any member is looked up.
        Key(s, "12345");
        s.Click("确定(Enter)");
        s.Until(() => s.Main.Markup.Contains("手机号码不正确"));
        s.Click("清空");
        Key(s, "13900000009");
        s.Click("确定(Enter)");
        // filled again until the form (shown once the member is loaded) keeps the values
        void Form(string name) => s.Until(() =>
        {
            // Both password fields have to exist before anything is typed; the loop then types
            // again until the rendered values hold.
            if (s.Main.FindAll("input[placeholder='密码']").Count != 2) return false;
            Input(s, "会员姓名", name);
            Input(s, "密码", "135790");
            Input(s, "密码", "135790", 1);
            Thread.Sleep(300);
            // Each input is accepted if it holds the password or the name, so one pass over all
            // three tells whether the form kept them.
            return s.Main.FindAll("input[placeholder='密码'], input[placeholder='会员姓名']").All(i => i.GetAttribute("value") is "135790" || i.GetAttribute("value") == name);
        });
        Form("赵六");
        s.Click("开户");
        // The panel shows the new member once the account is opened.
        s.Until(() => s.Main.Markup.Contains("开户成功") && Row(s, "姓名") == "赵六");

        s.Click("修改");
        Form("赵六六");
        s.Click("保存");
        s.Until(() => Row(s, "姓名") == "赵六六");

        s.Click("换卡");
        s.Until(() => s.Main.Markup.Contains("卡补换(Enter)"));
        Input(s, "请输入密码", "135790");
        Input(s, "请输入新卡号", "8800099");
        s.Click("卡补换(Enter)");
        s.Until(() => s.Main.Markup.Contains("确认要执行换卡操作吗"));
        s.Click("确认");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        // The member is found under the new card number.
        Query(s, "8800099");

        s.Click("退卡");
        s.Until(() => s.Main.Markup.Contains("退卡余额(Enter)"));
        Input(s, "请输入密码", "135790");
        s.Click("退卡余额(Enter)");
        s.Until(() => s.Main.Markup.Contains("确认要执行退卡操作吗"));
        s.Click("确认");
        // Refunding the card closes it, and the panel shows 销户.
        s.Until(() => Row(s, "态：") == "销户");

        // the same mobile again opens a second card; a member with two cards asks which one
        s.Click("新增会员");
        s.Until(() => s.Main.Markup.Contains("确定(Enter)"));
        Key(s, "13900000009");
        s.Click("确定(Enter)");
        Form("赵六六");
        s.Click("保存");
        // The same mobile now has the closed card and a new one, so the page asks which card to
        // use.
        s.Until(() => s.Main.FindAll(".member-card-item").Count == 2);
        // The card that is not the closed one is chosen, and its status then reads normal.
        s.Click(() => s.Main.FindAll(".member-card-item").Single(c => !c.TextContent.Contains("8800099")));
        s.Click("确认(Enter)");
        s.Until(() => Row(s, "态：") == "正常" && Row(s, "姓名") == "赵六六");
    }

    [Fact]
    public async Task The_member_list_is_searched_by_name()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("/member-query");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("张三")));
        Input(s, "会员手机号、卡号、姓名、会员编号", "李四");
        s.Click("搜索");
        // The name search keeps the matching member and drops the others from the list.
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("8800002")) && !s.Main.FindAll("tr").Any(r => r.TextContent.Contains("张三")));
    }

    [Fact]
    public async Task A_PLUS_month_bought_with_cash_marks_the_member_as_PLUS()
    {
        using var s = await Open("8800003");
        // There is no PLUS icon before the purchase.
        Assert.Empty(s.Main.FindAll(".info-container img.plus-icon"));
        s.Click("购买PLUS");
        s.Until(() => s.Main.Markup.Contains("PLUS月卡"));
        s.Click("PLUS月卡");
        Pick(s, ".pay-item", "现金");
        s.Until(() => s.Main.Markup.Contains("确认购买plus会员吗"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("购买成功"));
        s.Until(() => s.Main.FindAll(".info-container img.plus-icon").Count == 1);
    }

    [Fact]
    public async Task The_second_PLUS_plan_paid_with_the_stored_value_card_is_charged_to_the_card()
    {
        // The balance is read through the business layer, not the page, so the charge can be
        // checked exactly.
        var balance = (await MemberBusiness.Instance.GetMember("8800001")).DefaultCard.TotalAmount;
        using var s = await Open("8800001");
        s.Click("购买PLUS");
        s.Until(() => s.Main.Markup.Contains("PLUS年卡"));
        s.Click("PLUS年卡");
        // Waits until the plan is no longer refused for its purchase limit.
        s.Until(() => !s.Main.Markup.Contains("该方案已达限购次数"));
        Pick(s, ".pay-item", "储值卡");
        s.Until(() => s.Main.FindAll(".modal-title").Any(t => t.TextContent.Trim() == "会员卡支付") && s.Main.FindAll("input[type=password]").Count > 0);
        s.Type(() => s.Main.FindAll("input[type=password]").Last(), "123456");
        s.Click("确定(Enter)");
        s.Until(() => s.Main.Markup.Contains("购买成功"));
        // The year plan's 199 is taken off the card's stored value.
        Assert.Equal(balance - 199m, (await MemberBusiness.Instance.GetMember("8800001")).DefaultCard.TotalAmount);
    }

    [Fact]
    public async Task A_gift_card_sold_from_the_layout_More_for_cash_cannot_be_sold_again()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        // The same steps run twice to reach the cash payment for the same gift card.
        void Open()
        {
            Pick(s, ".side-item", "更多");
            s.Until(() => s.Main.FindAll(".item").Any(x => x.TextContent.Trim() == "购买礼品卡"));
            Pick(s, ".item", "购买礼品卡");
            s.Until(() => s.Main.Markup.Contains("请输入礼品卡号"));
            Input(s, "请输入礼品卡号", "0100010000000003");
            s.Click("查询(Enter)");
            s.Until(() => s.Main.Markup.Contains("G0003"));
            Pick(s, ".pay-item", "现金");
        }
        Open();
        s.Until(() => s.Main.Markup.Contains("现金收款"));
        // The last OK key belongs to the cash dialog and confirms the collection.
        s.Click(() => s.Main.FindAll(".num-key-ok").Last());
        s.Until(() => s.Main.Markup.Contains("单号:"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        Open();
        // Selling the same card a second time is refused with the already-sold message.
        s.Until(() => s.Main.Markup.Contains("礼品卡已销售"));
    }
}
