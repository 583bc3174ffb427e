using System.Text;
using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Common;
using Microsoft.Extensions.DependencyInjection;

namespace POS.Tests;

/// <summary>
/// The cashier app as the host starts it: the root component Main with the services MauiProgram
/// registers, on a fresh local database.
/// </summary>
public class StartTests
{
    [Fact]
    public void An_unregistered_device_starts_on_the_register_page()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var dir = Path.Combine(Path.GetTempPath(), "pos-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        LogUtil.BaseDirectory = dir;
        BaseBusiness.DbPath = Path.Combine(dir, "pos.db3");
        BusinessConsts.ApiUrl = BusinessConsts.ApiUrlExtend = BusinessConsts.ApiUploadUrl = "http://127.0.0.1:9/";

        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddBootstrapBlazor();
        ctx.Services.AddSingleton<ScanKeyManager>();
        ctx.Services.AddSingleton<KeyService>();
        ctx.Services.AddSingleton<BusinessDataService>();
        ctx.Services.AddSingleton<AlertDialog>();
        ctx.Services.AddSingleton<DialogService>();
        ctx.Services.AddSingleton<MessageService>();

        var cut = ctx.Render<Main>();

        cut.WaitForAssertion(() => Assert.Contains("激活设备", cut.Markup), TimeSpan.FromSeconds(10));
    }
}
