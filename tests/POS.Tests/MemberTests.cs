namespace POS.Tests;

/// <summary>D1 to D16: the member page and its dialogs against the replacement server's members and cards.</summary>
[Collection("pos")]
public class MemberTests(PosApp app)
{
    /// <summary>Digits on the on-screen keypad of the page or the open dialog (the last one), at a cashier's pace.</summary>
    static void Key(Screen s, string digits)
    {
        foreach (var d in digits)
        {
            Thread.Sleep(120);
            s.Main.FindAll(".num-key").Last(k => k.TextContent.Trim() == d.ToString()).Click();
        }
    }

    /// <summary>The member panel's value for a label (the page's panel comes before any dialog).</summary>
    static string Row(Screen s, string label) =>
        s.Main.FindAll(".info-row").Select(r => r.TextContent.Replace('\u00a0', ' ')).FirstOrDefault(t => t.Contains(label))?.Split('：').Last().Trim();

    async Task<Screen> Open(string card)
    {
        await app.FirstRun;
        var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("/member-index");
        s.Until(() => s.Main.Markup.Contains("新增会员"));
        Query(s, card);
        return s;
    }

    void Query(Screen s, string card)
    {
        s.Click("清空");
        Key(s, card);
        s.Click("搜索(Enter)");
        s.Until(() => Row(s, "会员卡号") == card);
    }

    /// <summary>A CardManagerDialog action: the card password on the dialog's keypad, then the confirm.</summary>
    static void Manage(Screen s, string action, string pwd)
    {
        s.Click(action);
        s.Until(() => s.Main.Markup.Contains(action + "(Enter)"));
        Submit(s, action, pwd);
    }

    static void Submit(Screen s, string action, string pwd)
    {
        s.Click("清空");
        Key(s, pwd);
        s.Click(action + "(Enter)");
        s.Until(() => s.Main.Markup.Contains("确认要执行当前操作吗"));
        s.Click("确认");
    }

    [Fact]
    public async Task D1_query_shows_the_card_and_an_unknown_card_gives_the_server_message()
    {
        using var s = await Open("8800001");
        Assert.Equal("13800000001", Row(s, "电话"));
        Assert.Equal("金卡会员", Row(s, "会员等级"));
        s.Click("清空");
        Key(s, "8899999");
        s.Click("搜索(Enter)");
        s.Until(() => s.Main.Markup.Contains("会员不存在"));
    }

    [Fact]
    public async Task D11_freeze_and_unfreeze_show_in_the_next_query_and_a_wrong_password_is_refused()
    {
        using var s = await Open("8800001");
        Manage(s, "冻结", "111111");
        s.Until(() => s.Main.Markup.Contains("会员卡密码错误"));
        foreach (var (action, status) in new[] { ("冻结", "冻结"), ("解冻", "正常") })
        {
            if (action == "冻结") Submit(s, action, "123456"); else Manage(s, action, "123456");
            s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
            Query(s, "8800001");
            s.Until(() => Row(s, "态：") == status);
        }
    }

    [Fact]
    public async Task D8_adding_points_shows_in_the_next_query()
    {
        using var s = await Open("8800002");
        decimal Points() => decimal.TryParse(Row(s, "卡内积分"), out var p) ? p : -1;
        var before = Points();
        s.Click("积分调整");
        s.Until(() => s.Main.Markup.Contains("请输入调整积分"));
        s.Main.Find("input[placeholder='请输入调整积分']").Change("50");
        s.Main.Find("input[placeholder='请输入调整原因']").Change("活动");
        s.Click("调整(Enter)");
        s.Until(() => s.Main.Markup.Contains("确认[增加]50积分"));
        s.Click("确认");
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        Query(s, "8800002");
        s.Until(() => Points() == before + 50);
    }

    [Fact]
    public async Task D16_password_change_refuses_a_wrong_old_password_and_the_new_one_then_opens_the_card()
    {
        using var s = await Open("8800003");
        s.Click("修改密码");
        s.Until(() => s.Main.Markup.Contains("原密码"));
        void Fill(string old)
        {
            s.Main.Find("input[placeholder='原密码']").Change(old);
            s.Main.Find("input[placeholder='新密码']").Change("112233");
            s.Main.Find("input[placeholder='确认密码']").Change("112233");
            s.Click("保存 (Enter)");
        }
        Fill("000000");
        s.Until(() => s.Main.Markup.Contains("原密码错误"));
        Fill("654321");
        s.Until(() => s.Main.Markup.Contains("密码修改成功"));
        s.Until(() => s.Main.FindAll(".modal-dialog").Count == 0);
        Manage(s, "冻结", "112233");
        s.Until(() => Row(s, "态：") == "冻结");
        Manage(s, "解冻", "112233");
        s.Until(() => Row(s, "态：") == "正常");
    }
}
