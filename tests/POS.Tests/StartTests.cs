using DALLALIN.RENRIRA.Android.Business;

namespace POS.Tests;

/// <summary>The first start registers the device, downloads the data, logs in and opens the cashier page.</summary>
[Collection("pos")]
public class StartTests(PosApp app)
{
    [Fact]
    public async Task First_run_registers_downloads_logs_in_and_shows_the_products()
    {
        await app.FirstRun;
        Assert.Equal("0001", BusinessConsts.StoreNo);
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index") && s.Main.Markup.Contains("可乐330ml"));
    }

    [Fact]
    public async Task Unknown_codes_and_a_wrong_password_are_refused_with_the_servers_message()
    {
        await app.FirstRun;
        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index")); // the start page has sent a logged-in till to the cashier page
        s.Go("register");
        foreach (var (tenant, store, refused) in new[] { ("T9999", "9998", "商户[T9999]不存在"), ("T1001", "9999", "门店[9999]不存在") })
        {
            s.Until(() => s.Main.Markup.Contains("激活设备"));
            // typed again if a re-render on a cold start lost a box's value (the page then asks for it)
            s.Until(() =>
            {
                try
                {
                    s.Main.FindAll("input")[0].Change(tenant);
                    s.Main.FindAll("input")[1].Change(store);
                    s.Click("激活设备");
                }
                catch (Exception e) when (e is Bunit.Rendering.UnknownEventHandlerIdException or InvalidOperationException) { } // the button reads otherwise while a request runs
                Thread.Sleep(1000);
                return s.Main.Markup.Contains(refused);
            }, 60);
        }
        Assert.EndsWith("/register", s.Nav.Uri);
        s.Go("login");
        s.Until(() => s.Main.Markup.Contains("请输入登录密码") && !s.Main.Find("input").HasAttribute("disabled"));
        s.Until(() =>
        {
            try
            {
                s.Main.FindAll("input")[0].Change("1001");
                s.Main.FindAll("input")[1].Change("654321");
                s.Click("登录");
            }
            catch (Exception e) when (e is Bunit.Rendering.UnknownEventHandlerIdException or InvalidOperationException) { } // the button reads otherwise while a request runs
            Thread.Sleep(1000);
            return s.Main.Markup.Contains("工号或者密码错误");
        }, 60);
        Assert.EndsWith("/login", s.Nav.Uri);
    }
}
