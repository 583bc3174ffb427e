/*
 * Checks settings pages and session functions on screens of the shared PosApp, then reads back the
 * effect from the local database, BusinessDataCache, the cashier page, the server's admin
 * endpoints, or the bytes that a loopback listener posing as a network printer receives. Most UI
 * steps go through helpers that retry until the current render accepts them: Press and Key retry
 * on stale handlers, Tick either sets a Checkbox state or clicks a labelled element, and
 * AddNetworkPrinter retypes its form until the values hold. Tests that change shared state such as
 * the password, the logged-in worker, rounding, product style, printers or make categories put it
 * back afterwards.
 */
using System.Net;
using System.Net.Sockets;
using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace POS.Tests;

/// <summary>Settings and session jobs.</summary>
[Collection("pos")]
public class SettingsTests(PosApp app)
{
    // a new screen starts at "/", which moves on to the cashier page first
    static void Go(Screen s, string route)
    {
        // The wait places the navigation after the move to /index.
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo(route);
    }

    /// <summary>
    /// Retries the click inside Until until it goes through. A stale event handler id or an
    /// InvalidOperationException counts as not yet ready; any other exception escapes.
    /// </summary>
    static void Press(Screen s, string text) => s.Until(() =>
    {
        try { s.Click(text); return true; }
        catch (Exception e) when (e is Bunit.Rendering.UnknownEventHandlerIdException or InvalidOperationException) { return false; }
    });

    // typed again when a re-render dropped it
    static void Input(Screen s, string placeholder, string value) => s.Type(() => s.Main.Find($"input[placeholder='{placeholder}']"), value);

    [Fact]
    public async Task J7_change_password_refuses_a_wrong_old_password_and_changes_it_on_server_and_locally()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        // Change starts from setting-index each time and fills all three fields. Only a refused
        // change cancels the dialog.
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
        // The old password 000000 is wrong, so nothing changes and the message 原密码错误 is shown.
        Change("000000", "654321", "原密码错误");
        Change("123456", "654321", "密码修改成功");
        // Worker 1001's local row must hold a BCrypt hash that matches the new password.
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
        // 锁屏 from the settings page's 更多 moves the screen to /lock. 111111 is refused there, and
        // 123456 returns to /index.
        Press(s, "锁屏");
        s.Until(() => s.Nav.Uri.EndsWith("/lock"));
        s.Type(() => s.Main.FindAll("input[type=password]").FirstOrDefault(), "111111");
        Press(s, "解锁");
        s.Until(() => s.Main.Markup.Contains("密码错误"));
        s.Type(() => s.Main.FindAll("input[type=password]").FirstOrDefault(), "123456");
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
        // The value before the tick decides the expectation. The tick flips it, so the saved row
        // must hold the opposite: "0" if it was on, "1" if it was off.
        var before = BusinessDataCache.Cache.GlobalConfigBoolValue("show_barcode_enable", false);
        Tick(s, "点单列表显示商品条码");
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));
        var saved = (await WorkerBusiness.Instance.Query<Config>("select * from pos_config where keys = ?", "show_barcode_enable")).Single();
        Assert.Equal(before ? "0" : "1", saved.Values);
    }


    /// <summary>
    /// Sends mouse-down to the shortcut item with exactly this trimmed label. It retries on the
    /// same two exceptions as Press, including First finding no item yet.
    /// </summary>
    static void Key(Screen s, string name) => s.Until(() =>
    {
        try { s.Main.FindAll(".shortcut-item").First(x => x.TextContent.Trim() == name).MouseDown(); return true; }
        catch (Exception e) when (e is Bunit.Rendering.UnknownEventHandlerIdException or InvalidOperationException) { return false; }
    });

    static List<string> Keys(Screen s) => s.Main.FindAll(".shortcut-item").Select(x => x.TextContent.Trim()).ToList();

    [Fact]
    public async Task J1_a_cashier_key_moved_left_in_menu_settings_moves_on_the_cashier_page()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index") && Keys(s).Count > 0);
        // The position of 锁屏 on the cashier panel is noted first; after 左移 it must be one place
        // further left.
        var before = Keys(s).IndexOf("锁屏");
        s.Nav.NavigateTo("menusetting");
        s.Until(() => s.Main.FindAll("button").Any(b => b.TextContent.Trim() == "锁屏"));
        Press(s, "锁屏");
        Press(s, "左移");
        List<string> Menu() => s.Main.FindAll("button").Select(b => b.TextContent.Trim()).ToList();
        // In the menu list, 锁屏 coming before 开钱箱 shows that the move took effect there.
        s.Until(() => Menu().IndexOf("锁屏") < Menu().IndexOf("开钱箱"));
        s.Nav.NavigateTo("index");
        s.Until(() => Keys(s).Count > 0 && Keys(s).IndexOf("锁屏") == before - 1);
        // Read in orderNo order, the saved modules must list 锁屏 before 开钱箱, so the move was stored
        // and not only shown.
        var saved = await WorkerBusiness.Instance.Query<Module>("select * from pos_module where name in ('锁屏', '开钱箱') order by orderNo");
        Assert.Equal(new[] { "锁屏", "开钱箱" }, saved.Select(m => m.Name));
    }

    [Fact]
    public async Task J4_order_rounding_set_in_settings_is_applied_at_checkout()
    {
        await app.FirstRun;
        // Below, this screen's first private BunitContext field is found by reflection, and its
        // JSInterop answers getShortcutMaxCount with 30.
        using var s = app.Open();
        // room for every cashier key, 结账 included (as CheckoutTests)
        ((BunitContext)typeof(Screen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .First(f => f.FieldType == typeof(BunitContext)).GetValue(s)!).JSInterop.Setup<int>("getShortcutMaxCount").SetResult(30);
        Go(s, "setting-maling");
        s.Until(() => s.Main.Markup.Contains("整单抹零设置"));
        Tick(s, "抹零");
        s.Until(() => s.Main.Markup.Contains("向下抹零到元"));
        // Ticking 抹零 reveals the rounding modes; 向下抹零到元 is then ticked.
        Tick(s, "向下抹零到元");
        Press(s, "保存");
        s.Until(() => s.Main.Markup.Contains("保存成功"));
        // Whatever happens, the finally saves rounding as off through SaveMLConfig.
        try
        {
            s.Nav.NavigateTo("index");
            s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
            s.Click("可乐330ml");
            s.Until(() => s.Main.FindAll(".cart-item-wrap").Count > 0);
            Key(s, "结账");
            s.Until(() => s.Main.Markup.Contains("应收："));
            var receivable = decimal.Parse(System.Text.RegularExpressions.Regex.Match(s.Main.Markup, @"应收金额：\s*([\d.]+)").Groups[1].Value);
            // The rounding shown is the fraction of the receivable. A receivable of 3.50 gives
            // 抹零金额 0.50, formatted with two decimals.
            s.Until(() => s.Main.Markup.Contains($"抹零金额：{receivable - Math.Floor(receivable):0.00}"));
            // 返回 leaves the checkout unpaid, so the order can then be cancelled.
            Press(s, "返回");
            s.Until(() => !s.Main.Markup.Contains("应收："));
            Key(s, "消单");
            s.Until(() => s.Main.Markup.Contains("确定消单"));
            s.Click("确认");
            s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0);
        }
        finally { await SettingBusiness.Instance.SaveMLConfig(false, false, "", "", false, false); }
    }

    [Fact]
    public async Task J11_settings_backed_up_to_the_server_are_restored_from_it()
    {
        await app.FirstRun;
        // A hot key F7 for lockscreen is saved before the backup, so the backup holds a known key
        // value.
        var key = new HookKeyItem { Id = SnowFlakeUtil.GetIdStr(), Group = "收银", Module = "lockscreen", KeyCode = "F7", MenuType = HookKeyTypeEnum.菜单 };
        await SettingBusiness.Instance.UpdateHookKeys([key]);
        using var s = app.Open();
        Go(s, "setting-bakandrestore");
        s.Until(() => s.Main.Markup.Contains("请输入新备份的名称"));
        Input(s, "请输入新备份的名称，不输入则默认生成", "测试备份");
        Press(s, "备份");
        s.Until(() => s.Main.Markup.Contains("您确定备份吗"));
        s.Click("确认");
        s.Until(() => s.Main.FindAll("tr").Count(r => r.TextContent.Contains("ANDROID|测试备份")) == 2);
        // After the backup, malingEnable is flipped and the key moved to F8, so the restore has
        // two changes to undo.
        var saved = BusinessDataCache.Cache.GlobalConfigStringValue("malingEnable");
        await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("maling", "malingEnable", saved == "1" ? "0" : "1"));
        await SettingBusiness.Instance.UpdateHookKeys([new HookKeyItem { Id = key.Id, Group = key.Group, Module = key.Module, KeyCode = "F8", MenuType = key.MenuType }]);
        // Last takes the last row bearing the backup's name.
        s.Click(() => s.Main.FindAll("tr").Last(r => r.TextContent.Contains("ANDROID|测试备份")));
        Press(s, "还原");
        s.Until(() => s.Main.Markup.Contains("确定要原还"));
        s.Click("确认");
        s.Until(() => s.Main.Markup.Contains("还原成功"));
        // The restore must bring back both F7 and the malingEnable value read before it was
        // flipped.
        Assert.Equal("F7", BusinessDataCache.Cache.HookKeyItems.Single(k => k.Id == key.Id).KeyCode);
        Assert.Equal(saved, BusinessDataCache.Cache.GlobalConfigStringValue("malingEnable"));
    }

    [Fact]
    public async Task J12_the_app_log_is_listed_and_read_in_the_log_files_page()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "setting-systemlog");
        // Today's date in yyyy-MM-dd locates the log file, and it must also begin the text shown.
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        s.Until(() => s.Main.Markup.Contains(today + ".csv"));
        Press(s, "查看");
        // the first 100 KB of today's log, as the app wrote it
        s.Until(() => s.Main.FindAll("textarea").Any(t => t.TextContent.StartsWith(today) && t.TextContent.Contains("[INFO]")));
    }

    [Fact]
    public async Task A6_exit_is_refused_while_an_order_is_open_and_logs_out_once_it_is_gone()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index") && s.Main.FindAll(".shortcut-item").Count > 0);
        s.Click("可乐330ml");
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count > 0);
        // The exit image is clicked while the cart holds a line, so exit is refused.
        s.Click(() => s.Main.Find("img[src*='exit.png']"));
        s.Until(() => s.Main.Markup.Contains("订单未完成，不允许退出"));
        Key(s, "消单");
        s.Until(() => s.Main.Markup.Contains("确定消单"));
        s.Click("确认");
        s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0);
        s.Click(() => s.Main.Find("img[src*='exit.png']"));
        s.Until(() => s.Main.Markup.Contains("您确定要退出吗"));
        s.Click("确认");
        // The exit records today's date in the system_param config; that is awaited before the
        // activity is expected to finish.
        s.Until(() => BusinessDataCache.Cache.GlobalConfigStringValue("system_param")?.Contains(DateTime.Now.ToString("yyyy-MM-dd")) == true);
        // the app quits: its activity finishes, as the device then closes it
        s.Until(() => app.Host.Activity.IsFinishing);
    }

    [Fact]
    public async Task A7_a_newer_version_on_the_server_is_downloaded_and_handed_to_the_package_installer()
    {
        await app.FirstRun;
        // The package is random bytes, so the downloaded file can be compared byte for byte. It is
        // posted as base64 with a version of 9.9 and a random last part.
        var package = System.Text.Encoding.UTF8.GetBytes("apk " + Guid.NewGuid());
        using (var http = new HttpClient())
            (await http.PostAsync(BusinessConsts.ApiUrl.Replace("/api", "/admin/appVersions"), new StringContent(
                $"{{\"versionNum\":\"9.9.{Random.Shared.Next(1000)}\",\"package\":\"{Convert.ToBase64String(package)}\"}}"))).EnsureSuccessStatusCode();
        using var s = app.Open();
        Go(s, "setting-index");
        s.Until(() => s.Main.Markup.Contains("升级"));
        Press(s, "升级");
        s.Until(() => s.Main.Markup.Contains("检查到有最新版本v9.9."));
        s.Click("确认");
        // Success is an activity started with the APK MIME type. The second argument gives the
        // download a longer wait of 60.
        s.Until(() => Android.Content.Context.StartedActivities.Any(i => i.Type == "application/vnd.android.package-archive"), 60);
        Assert.Equal(package, File.ReadAllBytes(Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "com.cyterel.lspos.apk")));
    }

    [Fact]
    public async Task A9_a_supervisor_authorises_what_the_cashier_lacks_the_right_for()
    {
        await app.FirstRun;
        using var s = app.Open();
        // Worker 1002 is logged in, so cancelling the order asks for authorisation. The finally
        // logs 1001 back in for later tests.
        s.LogIn("1002", "888888");
        try
        {
            s.Click("可乐330ml");
            s.Until(() => s.Main.FindAll(".cart-item-wrap").Count > 0);
            void Authorise(string no, string pw)
            {
                Key(s, "消单");
                s.Until(() => s.Main.Markup.Contains("授权[取消全单]"));
                Input(s, "请输入工号/授权码", no); Input(s, "请输入密码", pw);
                Press(s, "授权(Enter)");
            }
            // 1002 authorising its own cancel is refused for lacking the right. After 取消, 1001
            // authorises and the cancel goes on to its confirmation.
            Authorise("1002", "888888");
            s.Until(() => s.Main.Markup.Contains("授权人[1002]没有该权限"));
            Press(s, "取消");
            s.Until(() => !s.Main.Markup.Contains("授权[取消全单]"));
            Authorise("1001", "123456");
            s.Until(() => s.Main.Markup.Contains("确定消单"));
            s.Click("确认");
            s.Until(() => s.Main.FindAll(".cart-item-wrap").Count == 0);
        }
        finally { s.LogIn("1001", "123456"); }
    }


    [Fact]
    public async Task J3_product_style_hiding_prices_is_applied_on_the_cashier_page()
    {
        await app.FirstRun;
        using var s = app.Open();
        // Style ticks each label in turn, saves, and waits until the cached ProductStyleEnable
        // matches enable, then returns to the cashier page and waits for the cola tile.
        void Style(bool enable, params string[] ticks)
        {
            s.Nav.NavigateTo("setting-uistyle");
            foreach (var t in ticks) { s.Until(() => s.Main.Markup.Contains(t)); Tick(s, t); }
            Press(s, "保存");
            s.Until(() => BusinessDataCache.Cache.GlobalConfigBoolValue("ProductStyleEnable", false) == enable);
            s.Nav.NavigateTo("index");
            s.Until(() => s.Main.Markup.Contains("可乐330ml"));
        }
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        Style(true, "启用商品设置", "不显示商品价格");
        // With the price hidden, the cola's ￥3.5 must be gone from the page.
        s.Until(() => !s.Main.Markup.Contains("￥3.5"));
        // Ticking 启用商品设置 again switches product style off, and the price shows again.
        Style(false, "启用商品设置");
        s.Until(() => s.Main.Markup.Contains("￥3.5"));
    }

    [Fact] // the product font chosen sets the size and weight of the tiles' names
    public async Task J3_the_product_font_chosen_in_settings_sizes_the_product_names()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "setting-uistyle");
        s.Until(() => s.Main.Markup.Contains("启用商品设置"));
        Tick(s, "启用商品设置");
        try
        {
            // The last dropdown entry named 巨无霸加粗 is chosen.
            s.Click(() => s.Main.FindAll(".dropdown-item").LastOrDefault(e => e.TextContent.Trim() == "巨无霸加粗"));
            Press(s, "保存");
            // Saving must turn ProductStyleEnable on in the cache before the cashier page is
            // checked.
            s.Until(() => BusinessDataCache.Cache.GlobalConfigBoolValue("ProductStyleEnable", false));
            s.Nav.NavigateTo("index");
            // 35px against the 16px base, bold
            s.Until(() => s.Main.FindAll(".product-item .name").FirstOrDefault()?.GetAttribute("style") == "font-size:2.1875rem; font-weight:bold");
        }
        finally { await SettingBusiness.Instance.SaveConfig(BusinessDataCache.Cache.BuildConfigValue("productStyle", "ProductStyleEnable", "0")); }
    }

    [Fact]
    public async Task J6_the_store_product_archive_lists_the_downloaded_products()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "storeProducts");
        // One row must show the name, the barcode and the supplier together.
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("可乐330ml") && r.TextContent.Contains("6901234567890") && r.TextContent.Contains("清泉饮品公司")));
    }

    [Fact] // the seed worker has no right to see member prices, so the archive leaves the cola's 3.15 out
    public async Task J6_the_store_product_archive_hides_the_member_price_from_a_worker_without_the_right()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "storeProducts");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("可乐330ml")));
        var cells = s.Main.FindAll("tr").First(r => r.TextContent.Contains("可乐330ml")).QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToList();
        Assert.Contains(cells, c => c.StartsWith("3.5"));
        Assert.DoesNotContain(cells, c => c.StartsWith("3.15"));
    }

    [Fact]
    public async Task A3_a_full_download_brings_back_a_product_lost_locally_and_an_incremental_one_runs()
    {
        await app.FirstRun;
        // 吐司面包 is deleted from the local product table by id, so the full download has to bring it
        // back.
        var product = (await WorkerBusiness.Instance.Query<Product>("select * from pos_product where name = ?", "吐司面包")).Single();
        await WorkerBusiness.Instance.Execute("delete from pos_product where id = ?", product.Id);
        using var s = app.Open();
        Go(s, "setting-index");
        foreach (var kind in new[] { "全量下载", "增量下载" })
        {
            Press(s, "数据下载");
            s.Until(() => s.Main.Markup.Contains(kind));
            // Each kind is started from the 数据下载 menu. Its label vanishing marks the end of the
            // job, with a wait of 120.
            Press(s, kind);
            s.Until(() => !s.Main.Markup.Contains(kind), 120);
        }
        // The product is back under the same id.
        Assert.Single(await WorkerBusiness.Instance.Query<Product>("select * from pos_product where id = ?", product.Id));
    }


    [Fact] // make categories come in pages of 2000: the full download fetches them to the last page of the server's total
    public async Task A3_a_full_download_fetches_more_than_one_page_of_make_categories()
    {
        await app.FirstRun;
        using var http = new HttpClient();
        var admin = BusinessConsts.ApiUrl.Replace("/api", "/admin/makeCategories");
        // 2001 ids: one more than a page of 2000, so the full download has to fetch a second page.
        var ids = Enumerable.Range(1, 2001).Select(i => $"mk{i}").ToList();
        try
        {
            foreach (var id in ids)
                (await http.PostAsync(admin, new StringContent($"{{\"id\":\"{id}\",\"no\":\"{id}\",\"name\":\"做法{id}\",\"type\":1,\"isRadio\":1,\"orderNo\":9}}"))).EnsureSuccessStatusCode();
            using var s = app.Open();
            Go(s, "setting-index");
            Press(s, "数据下载");
            s.Until(() => s.Main.Markup.Contains("全量下载"));
            Press(s, "全量下载");
            s.Until(() => !s.Main.Markup.Contains("全量下载"), 120);
            // The cache must hold all 2001 of them.
            Assert.Equal(ids.Count, BusinessDataCache.Cache.MakeCategories.Count(c => c.Id.StartsWith("mk")));
        }
        finally
        {
            // Cleanup removes them from the server and the local table, then reloads the cache so
            // later tests don't see them.
            foreach (var id in ids) await http.DeleteAsync(admin + "/" + id);
            await WorkerBusiness.Instance.Execute("delete from pos_make_category where id like 'mk%'");
            await BusinessDataCache.Cache.UpdateCache<MakeCategory>();
        }
    }

    [Fact]
    public async Task J2_a_hotkey_set_for_a_cashier_key_runs_that_key_on_the_cashier_page()
    {
        await app.FirstRun;
        using var s = app.Open();
        Go(s, "setting-hotkey");
        s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.StartsWith("会员")));
        // The 会员 row is selected first; the key-up of F6 on that row then records F6 for it.
        s.Click(() => s.Main.FindAll("tr").First(r => r.TextContent.StartsWith("会员")));
        s.Fire(() => s.Main.FindAll("tr").First(r => r.TextContent.StartsWith("会员")), e => e.KeyUp(new Microsoft.AspNetCore.Components.Web.KeyboardEventArgs { Key = "F6" }));
        Press(s, "保存");
        // Saving must put a hot key with Module 会员 and KeyCode F6 into the cache.
        s.Until(() => BusinessDataCache.Cache.HookKeyItems.Any(h => h.Module == "会员" && h.KeyCode == "F6"));
        s.Nav.NavigateTo("index");
        s.Until(() => s.Main.FindAll(".shortcut-item").Count > 0);
        // F6 is sent to the activity as Android key down and key up events, and the member dialog
        // must open.
        foreach (var action in new[] { Android.Views.KeyEventActions.Down, Android.Views.KeyEventActions.Up })
            app.Host.Activity.DispatchKeyEvent(new Android.Views.KeyEvent(action, Android.Views.Keycode.F6));
        s.Until(() => s.Main.Markup.Contains("会员身份认证"));
    }


    [Fact]
    public async Task J8_hot_selling_products_chosen_by_hand_show_first_on_the_cashier_page()
    {
        await app.FirstRun;
        using var s = app.Open();
        // Hot ticks a mode, runs the choice step, saves, waits for hotSellingProductEnable to
        // match, then returns to the cashier page.
        void Hot(string kind, int enable, Action choose)
        {
            s.Nav.NavigateTo("setting-hotsellingproduct");
            s.Until(() => s.Main.Markup.Contains(kind));
            Tick(s, kind);
            choose();
            Press(s, "保存设置");
            s.Until(() => BusinessDataCache.Cache.GlobalConfigIntValue("hotSellingProductEnable", 0) == enable);
            s.Nav.NavigateTo("index");
        }
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        Hot("自定义热卖商品", 1, () =>
        {
            s.Until(() => s.Main.Markup.Contains("清空商品"));
            Press(s, "选择商品");
            s.Until(() => s.Main.FindAll(".modal-dialog tr").Any(r => r.TextContent.Contains("吐司面包")));
            // the row's checkbox (one a row, in the rows' order) is ticked as its script does
            var dialog = s.Main.FindComponent<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs.SelectProductDialog>();
            // The row's index is used to pick the Checkbox component at the same index.
            var row = dialog.FindAll("tbody tr").ToList().FindIndex(r => r.TextContent.Contains("吐司面包"));
            var box = dialog.FindComponents<Checkbox<bool>>()[row];
            s.Main.InvokeAsync(() => box.Instance.SetState(CheckboxState.Checked)).Wait();
            Press(s, "确定");
            // The chosen product is listed on the settings page with its price 9.9.
            s.Until(() => s.Main.FindAll("tr").Any(r => r.TextContent.Contains("吐司面包") && r.TextContent.Contains("9.9")));
        });
        // With one product chosen by hand, the cashier shows exactly that one tile.
        s.Until(() => s.Main.FindAll(".product-item") is var items && items.Count == 1 && items[0].TextContent.Contains("吐司面包"));
        // 不启用 switches hot products off, and more than one tile shows again.
        Hot("不启用", 0, () => { });
        s.Until(() => s.Main.FindAll(".product-item").Count > 1);
    }


    // a Bootstrap checkbox is clicked by its script, which sets the state; other items take a plain click
    static void Tick(Screen s, string label)
    {
        // Toggles from the current Value, so a second call on the same label puts the box back.
        var box = s.Main.FindComponents<Checkbox<bool>>().FirstOrDefault(c => c.Instance.DisplayText == label);
        if (box != null) { s.Main.InvokeAsync(() => box.Instance.SetState(box.Instance.Value ? CheckboxState.UnChecked : CheckboxState.Checked)).Wait(); return; }
        // found again in the latest render if a re-render replaced the handler before the click
        s.Fire(() =>
        {
            var item = s.Main.FindAll("label").FirstOrDefault(l => l.TextContent.Trim() == label)?.ParentElement;
            // The label's parent is clicked when it carries the handler; otherwise its first
            // descendant that does.
            if (item != null) return item.HasAttribute("blazor:onclick") ? item : item.QuerySelectorAll("*").First(e => e.HasAttribute("blazor:onclick"));
            // a radio list item: the span or the item template's text, clicked where its handler sits
            for (var e = s.Main.FindAll("span, p").First(l => l.TextContent.Trim() == label); e != null; e = e.ParentElement)
                if ((e.HasAttribute("blazor:onclick") ? e : e.QuerySelector("input[blazor\\:onclick]")) is { } target) return target;
            // Null when no ancestor up to the root has a handler.
            return null;
        }, e => e.Click());
    }

    /// <summary>A network printer on this machine: its address, its listener and the bytes of the first print it receives.</summary>
    static (string Ip, TcpListener Listener, Task<byte[]> Received) NetworkPrinter()
    {
        // Each call listens on its own random loopback address at port 9100, so the tests'
        // printers don't share an endpoint. The octets range over 1 to 249 and 2 to 249.
        var ip = $"127.0.{Random.Shared.Next(1, 250)}.{Random.Shared.Next(2, 250)}";
        var listener = new TcpListener(IPAddress.Parse(ip), 9100);
        listener.Start();
        return (ip, listener, Task.Run(async () =>
        {
            // Accepts one connection and reads until the sender closes it, so the task completes
            // with the first print only.
            using var c = await listener.AcceptTcpClientAsync();
            var ms = new MemoryStream();
            await c.GetStream().CopyToAsync(ms);
            return ms.ToArray();
        }));
    }

    /// <summary>Adds a network printer in settings (edit-printer) for one ticket; the page returns to the printer list.</summary>
    internal static void AddNetworkPrinter(Screen s, string ip, string name, string ticket)
    {
        Go(s, "edit-printer");
        s.Until(() => s.Main.Markup.Contains("打印机名称"));
        Tick(s, "网口");
        // Choosing 网口 shows the four IPv4 cells.
        s.Until(() => s.Main.FindAll("input.ipv4-cell").Count == 4);
        // typed again while the page's data load re-renders it (its boxes then lose the values)
        AngleSharp.Dom.IElement Name() => s.Main.FindAll("label").First(l => l.TextContent.Trim() == "打印机名称：").ParentElement!.QuerySelector("input")!;
        s.Until(() =>
        {
            try
            {
                // Zip pairs the four cells with the four parts of the address.
                foreach (var (cell, part) in s.Main.FindAll("input.ipv4-cell").Zip(ip.Split('.'))) cell.Change(part);
                Name().Change(name);
            }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) { }
            // Done once the name box and all four cells report the typed values. A stale handler
            // only causes another round.
            return Name().GetAttribute("value") == name && string.Join(".", s.Main.FindAll("input.ipv4-cell").Select(c => c.GetAttribute("value"))) == ip;
        });
        Tick(s, ticket);
        Press(s, "保存");
        // Saving returns to /printer-manager.
        s.Until(() => s.Nav.Uri.EndsWith("/printer-manager"));
    }

    [Fact]
    public async Task J9_J10_a_network_printer_added_in_settings_receives_the_designed_receipt_test_print()
    {
        await app.FirstRun;
        var (ip, listener, received) = NetworkPrinter();
        try
        {
            using var s = app.Open();
            AddNetworkPrinter(s, ip, "前台", "结账单");
            var printer = (await WorkerBusiness.Instance.Query<PrinterItem>("select * from pos_printer_item where name = ?", "前台")).Single();
            // The saved printer row holds the address, and a ticket row for 结账单 exists.
            Assert.Equal(ip, printer.IpAddress);
            Assert.Contains(await WorkerBusiness.Instance.Query<PrinterTicket>("select * from pos_printer_ticket"), t => t.PrintTicket == "结账单");
            s.Nav.NavigateTo("setting-ticketforsale");
            s.Until(() => s.Main.Markup.Contains("打印测试"));
            Press(s, "打印测试");
            s.Until(() => received.IsCompleted);
            // The received bytes are decoded as GBK before the test receipt's serial number and
            // product are searched for.
            var receipt = System.Text.Encoding.GetEncoding("GBK").GetString(received.Result);
            Assert.Contains("流水号:0001", receipt);
            Assert.Contains("测试商品3", receipt);
        }
        finally { listener.Stop(); }
    }

    [Fact] // the test print of a saved printer being edited uses the form's values; leaving unsaved keeps the saved printer
    public async Task J9_a_test_print_while_editing_a_printer_leaves_the_saved_printer_unchanged()
    {
        await app.FirstRun;
        var (ip, listener, received) = NetworkPrinter();
        // id stays null if adding fails, and the finally deletes the printer only when id was set.
        string id = null;
        try
        {
            using var s = app.Open();
            AddNetworkPrinter(s, ip, "编辑前", "挂单");
            id = BusinessDataCache.Cache.PrinterItems.Single(p => p.Name == "编辑前").Id;
            s.Nav.NavigateTo("edit-printer/" + id);
            AngleSharp.Dom.IElement Name() => s.Main.FindAll("label").FirstOrDefault(l => l.TextContent.Trim() == "打印机名称：")?.ParentElement!.QuerySelector("input");
            s.Until(() => Name()?.GetAttribute("value") == "编辑前");
            // The name is changed in the form but never saved; the test print still reaches the
            // listener.
            s.Type(Name, "编辑后");
            Press(s, "测试");
            s.Until(() => received.IsCompleted);
            s.Nav.NavigateTo("printer-manager");
            s.Until(() => s.Main.FindAll(".used-printer-item").Count > 0);
            // The cached printer keeps the name it was saved with.
            Assert.Equal("编辑前", BusinessDataCache.Cache.PrinterItems.Single(p => p.Id == id).Name);
        }
        finally
        {
            listener.Stop();
            if (id != null) await SettingBusiness.Instance.DeletePrinterItem(BusinessDataCache.Cache.PrinterItems.Single(p => p.Id == id));
        }
    }

    /// <summary>The member page with member 8800001 found by the keypad.</summary>
    static void FindMember(Screen s)
    {
        s.Nav.NavigateTo("/member-index");
        s.Until(() => s.Main.Markup.Contains("新增会员"));
        foreach (var d in "8800001")
        {
            // Digits are pressed 120 ms apart, each key looked up afresh as the last num-key with
            // that digit.
            Thread.Sleep(120);
            s.Click(() => s.Main.FindAll(".num-key").Last(k => k.TextContent.Trim() == d.ToString()));
        }
        s.Click("搜索(Enter)");
        s.Until(() => s.Main.Markup.Contains("13800000001"));
    }

    [Fact] // a network printer set for 会员卡充值 prints the member's recharge receipt
    public async Task J9_D5_a_printer_set_for_card_recharges_prints_the_recharge_receipt()
    {
        await app.FirstRun;
        var (ip, listener, received) = NetworkPrinter();
        try
        {
            using var s = app.Open();
            AddNetworkPrinter(s, ip, "充值", "会员卡充值");
            FindMember(s);
            s.Click("充值");
            // The recharge dialog offers three amount tags; 100 and 现金 are picked.
            s.Until(() => s.Main.FindAll(".tag-list .tag").Count == 3);
            s.Click(() => s.Main.FindAll(".tag-list .tag").Last(e => e.TextContent.Trim() == "100"));
            s.Click(() => s.Main.FindAll(".pay-item").Last(e => e.TextContent.Trim() == "现金"));
            s.Click("充值(Enter)");
            s.Until(() => received.IsCompleted);
            var receipt = System.Text.Encoding.GetEncoding("GBK").GetString(received.Result);
            Assert.Contains("会员卡号:", receipt);
            // The recharge receipt must carry the member card line and the amount 100.
            Assert.Contains("充值金额:100", receipt);
        }
        finally { listener.Stop(); }
    }

    [Fact] // the generic 会员兑换储值 template prints the exchange with its figures on an 80 mm printer
    public async Task J9_D9_a_printer_set_for_stored_value_exchanges_prints_the_exchange_slip()
    {
        await app.FirstRun;
        var (ip, listener, received) = NetworkPrinter();
        try
        {
            using var s = app.Open();
            AddNetworkPrinter(s, ip, "兑换", "会员兑换储值");
            FindMember(s);
            s.Click("兑换储值");
            s.Until(() => s.Main.Markup.Contains("兑换比率"));
            s.Type(() => s.Main.Find("input[placeholder='请输入兑换积分']"), "100");
            s.Type(() => s.Main.Find("input[placeholder='请输入密码']"), "123456");
            s.Click("兑换(Enter)");
            s.Until(() => s.Main.Markup.Contains("确认使用100积分兑换储值"));
            s.Click("确认");
            s.Until(() => received.IsCompleted && s.Main.FindAll(".modal-dialog").Count == 0);
            var slip = System.Text.Encoding.GetEncoding("GBK").GetString(received.Result);
            Assert.Contains("会员兑换储值", slip);
            Assert.Contains("兑换积分:100", slip);
            Assert.Contains("兑换金额:1", slip);
            // No run of CJK characters between two @ signs may remain in the slip.
            Assert.DoesNotMatch("@\\p{IsCJKUnifiedIdeographs}+@", slip);
        }
        finally { listener.Stop(); }
    }

    [Fact] // an 80 mm (42 characters) design with its footer prints a sale on an 80 mm printer, each item row within 42 characters
    public async Task J10_an_80_mm_design_prints_the_sale_on_an_80_mm_printer_within_its_width()
    {
        await app.FirstRun;
        var (ip, listener, received) = NetworkPrinter();
        try
        {
            using var s = app.Open();
            AddNetworkPrinter(s, ip, "80毫米", "结账单");
            s.Nav.NavigateTo("setting-ticketforsale");
            s.Until(() => s.Main.Markup.Contains("打印测试"));
            // 80mm(42字符) picks the design width, and the textarea takes the footer text.
            Tick(s, "80mm(42字符)");
            s.Type(() => s.Main.Find("textarea"), "欢迎再次光临本店");
            Press(s, "保存设置");
            s.Until(() => s.Main.Markup.Contains("保存成功") && s.Main.FindAll(".modal-dialog").Count == 0);
            // The sale is two colas from ReportTests.CashSale, printed straight through
            // PrintHelper rather than by a checkout on the screen.
            var sale = await ReportTests.CashSale(("可乐330ml", 2));
            await PrintHelper.PrintCheckoutTicket(PrintTicketEnum.结账单, sale);
            s.Until(() => received.IsCompleted);
            var gbk = System.Text.Encoding.GetEncoding("GBK");
            // Lines are split on \n and their widths counted in GBK bytes, where each Chinese
            // character takes two. For the full-line check, ESC @ and ESC ! or FS ! with their one
            // argument character are removed first.
            var lines = gbk.GetString(received.Result).Split('\n');
            // the design's own rows (the factory receipt has none of them) and its footer
            Assert.Contains(lines, l => l.Contains("流水号:"));
            Assert.Contains(lines, l => l.Contains("欢迎再次光临本店"));
            Assert.Contains(lines, l => l.Contains("品名/条码") && l.Contains("小计"));
            Assert.Contains(lines, l => l.Contains("可乐330ml"));
            // the item rows (after the printer's mode codes) fill no more than the 42 characters
            Assert.All(lines.Where(l => l.Contains("6901234567890") || l.Contains("可乐330ml")), l => Assert.InRange(gbk.GetByteCount(l[6..].TrimEnd()), 1, 42));
            // and so does every line as sent, padding included: a longer row goes on in a new line
            Assert.All(lines, l => Assert.InRange(gbk.GetByteCount(System.Text.RegularExpressions.Regex.Replace(l, "\u001b@|[\u001b\u001c]!.", "")), 0, 42));
        }
        finally
        {
            listener.Stop();
            // The 80毫米 printer is deleted so later prints do not reach a closed listener.
            await SettingBusiness.Instance.DeletePrinterItem(BusinessDataCache.Cache.PrinterItems.Single(p => p.Name == "80毫米"));
        }
    }
}
