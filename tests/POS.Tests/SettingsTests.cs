using System.Net;
using System.Net.Sockets;
using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace POS.Tests;

/// <summary>Settings and session jobs (issue 14: J1 to J12, A5, A6, A9; issue 13: J9, J10, J13).</summary>
[Collection("pos")]
public class SettingsTests(PosApp app)
{
    // a new screen starts at "/", which moves on to the cashier page first
    static void Go(Screen s, string route)
    {
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo(route);
    }

    static void Press(Screen s, string text) => s.Until(() =>
    {
        try { s.Click(text); return true; }
        catch (Exception e) when (e is Bunit.Rendering.UnknownEventHandlerIdException or InvalidOperationException) { return false; }
    });

    // the input is found again when a re-render replaced its handler in between
    static void Input(Screen s, string placeholder, string value) => s.Until(() =>
    {
        try { s.Main.Find($"input[placeholder='{placeholder}']").Change(value); return true; }
        catch (Bunit.Rendering.UnknownEventHandlerIdException) { return false; }
    });

    [Fact]
    public async Task J7_change_password_refuses_a_wrong_old_password_and_changes_it_on_server_and_locally()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        void Change(string old, string pw, string expect)
        {
            s.Nav.NavigateTo("setting-index");
            s.Until(() => s.Main.Markup.Contains("修改密码"));
            Press(s, "修改密码");
            s.Until(() => s.Main.FindAll("input[placeholder='原密码']").Count == 1);
            Input(s, "原密码", old); Input(s, "新密码", pw); Input(s, "密码确认", pw);
            Press(s, "保存");
            s.Until(() => s.Main.Markup.Contains(expect));
            if (expect != "密码修改成功") Press(s, "取消");
        }
        Change("000000", "654321", "原密码错误");
        Change("123456", "654321", "密码修改成功");
        var local = (await WorkerBusiness.Instance.Query<Worker>("select * from pos_worker where no = ?", "1001")).Single();
        Assert.True(SecurityUtil.VerifyBCryptEncrypt("654321", local.Passwd));
        // the server now takes the new password as the old one
        Change("654321", "123456", "密码修改成功");
    }

    [Fact]
    public async Task A5_lock_screen_refuses_a_wrong_password_and_unlocks_with_the_right_one()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "setting-index");
        s.Until(() => s.Main.Markup.Contains("日志文件"));
        Press(s, "更多");
        s.Until(() => s.Main.Markup.Contains("锁屏"));
        Press(s, "锁屏");
        s.Until(() => s.Nav.Uri.EndsWith("/lock"));
        s.Main.Find("input[type=password]").Change("111111");
        Press(s, "解锁");
        s.Until(() => s.Main.Markup.Contains("密码错误"));
        s.Main.Find("input[type=password]").Change("123456");
        Press(s, "解锁");
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
    }

    [Fact]
    public async Task J5_cashier_parameters_are_saved_to_the_local_database()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "setting-caishierparameter");
        s.Until(() => s.Main.Markup.Contains("点单列表显示商品条码"));
        var before = BusinessDataCache.Cache.GlobalConfigBoolValue("show_barcode_enable", false);
        Tick(s, "点单列表显示商品条码");
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));
        var saved = (await WorkerBusiness.Instance.Query<Config>("select * from pos_config where keys = ?", "show_barcode_enable")).Single();
        Assert.Equal(before ? "0" : "1", saved.Values);
    }


    // a Bootstrap checkbox is clicked by its script, which sets the state; other items take a plain click
    static void Tick(Screen s, string label)
    {
        var box = s.Main.FindComponents<Checkbox<bool>>().FirstOrDefault(c => c.Instance.DisplayText == label);
        if (box != null) { s.Main.InvokeAsync(() => box.Instance.SetState(box.Instance.Value ? CheckboxState.UnChecked : CheckboxState.Checked)).Wait(); return; }
        var item = s.Main.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!;
        (item.HasAttribute("blazor:onclick") ? item : item.QuerySelectorAll("*").First(e => e.HasAttribute("blazor:onclick"))).Click();
    }

    [Fact]
    public async Task J9_J10_a_network_printer_added_in_settings_receives_the_designed_receipt_test_print()
    {
        await app.FirstRun;
        var ip = $"127.0.{Random.Shared.Next(1, 250)}.{Random.Shared.Next(2, 250)}";
        var listener = new TcpListener(IPAddress.Parse(ip), 9100);
        listener.Start();
        var received = Task.Run(async () =>
        {
            using var c = await listener.AcceptTcpClientAsync();
            var ms = new MemoryStream();
            await c.GetStream().CopyToAsync(ms);
            return ms.ToArray();
        });
        try
        {
            using var s = app.Open();
            Go(s, "edit-printer");
            s.Until(() => s.Main.Markup.Contains("打印机名称"));
            Tick(s, "网口");
            s.Until(() => s.Main.FindAll("input.ipv4-cell").Count == 4);
            var cells = s.Main.FindAll("input.ipv4-cell");
            foreach (var (cell, part) in cells.Zip(ip.Split('.'))) cell.Change(part);
            s.Main.FindAll("label").First(l => l.TextContent.Trim() == "打印机名称：").ParentElement!.QuerySelector("input")!.Change("前台");
            Tick(s, "结账单");
            Press(s, "保存");
            s.Until(() => s.Nav.Uri.EndsWith("/printer-manager"));
            var printer = (await WorkerBusiness.Instance.Query<PrinterItem>("select * from pos_printer_item where name = ?", "前台")).Single();
            Assert.Equal(ip, printer.IpAddress);
            Assert.Contains(await WorkerBusiness.Instance.Query<PrinterTicket>("select * from pos_printer_ticket"), t => t.PrintTicket == "结账单");
            s.Nav.NavigateTo("setting-ticketforsale");
            s.Until(() => s.Main.Markup.Contains("打印测试"));
            Press(s, "打印测试");
            s.Until(() => received.IsCompleted);
            var receipt = System.Text.Encoding.GetEncoding("GBK").GetString(received.Result);
            Assert.Contains("流水号:0001", receipt);
            Assert.Contains("测试商品3", receipt);
        }
        finally { listener.Stop(); }
    }
}
