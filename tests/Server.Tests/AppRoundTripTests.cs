extern alias server;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using server::DALLALIN.RENRIRA.Server;
using Microsoft.Maui.ApplicationModel;

namespace Server.Tests;

/// <summary>
/// The app's own business classes, pointed at the in-process server as the host points them. The business layer
/// keeps static state (addresses, database, session), so the server and the first run are set up once for the class.
/// </summary>
public class AppRoundTripTests
{
    static readonly Task Ready = Setup();
    static readonly Lazy<Task> FirstRun = new(RunFirstRun);

    static async Task Setup()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var dir = Directory.CreateTempSubdirectory("server-app-tests-").FullName;
        Microsoft.Maui.MauiApplication.AppDataDirectory = LogUtil.BaseDirectory = dir;
        _ = new Device();
        BaseBusiness.DbPath = Path.Combine(dir, "pos.db3");
        int port = FreePort(), mqttPort = FreePort();
        await ServerHost.Start(port, mqttPort, Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var server = $"http://127.0.0.1:{port}";
        BusinessConsts.ApiUrl = server + "/api";
        BusinessConsts.ApiUrlExtend = server + "/extend";
        BusinessConsts.ApiUploadUrl = server + "/upload";
        VelviNix.ApiUrl.defaultGeteway = server + "/gateway";
        MqttJob.BrokerHost = "127.0.0.1";
        MqttJob.BrokerPort = mqttPort;
        await new InitBusiness().InitTables();
    }

    /// <summary>The app object Android creates first; with it MAUI's FileSystem and AppInfo answer.</summary>
    sealed class Device() : Microsoft.Maui.MauiApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
    {
        protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => throw new NotSupportedException();
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>ruok (NetworkJob) → RegisterPage → LoginPage's first-time download → DoLogin, in the app's order.</summary>
    static async Task RunFirstRun()
    {
        await Ready;
        BusinessConsts.Online = await new CommonApi().IsAvailable();
        Assert.True(BusinessConsts.Online && BusinessConsts.IsSysTimeRight);

        var registered = await new CommonApi().Register("T1001", "0001", "android_aspos", AppInfo.VersionString);
        await UserBusiness.Instance.RegisterStore(registered);

        await BusinessDataCache.Cache.UpdateCache<Authc>();
        await BusinessDataCache.Cache.UpdateCache<StoreInfo>();
        string failure = null;
        await new DownloadDataBusiness(false) { OnDownloadComplateEvent = (_, msg) => failure = msg }.StartDownload();
        Assert.Equal("", failure);
        await BusinessDataCache.LoadCache(_ => { });

        Assert.True(await UserBusiness.Instance.Login("1001", "123456", false));
        await OrderBusiness.Instance.LoadLocalOrder();
    }

    [Fact]
    public async Task FirstRunRegistersDownloadsAndLogsIn()
    {
        await FirstRun.Value;
        Assert.Equal(("10010001", "0001", "001"), (BusinessConsts.TenantId, BusinessConsts.StoreNo, BusinessConsts.PosNo));
        Assert.Equal("1001", BusinessConsts.Worker.No);
        var db = new InitBusiness().GetDb();
        var products = await db.Table<Product>().ToListAsync();
        Assert.Contains(products, p => p.Name == "可乐330ml");
        Assert.Equal(7, products.Count);
        // a version row is kept only for a type whose download went through (failures are only logged)
        Assert.Equal((await new DownloadApi().GetServerDataVersions()).Count, await db.Table<DataVersion>().CountAsync());

        var refused = await Assert.ThrowsAsync<MessageException>(() => UserBusiness.Instance.Login("1001", "000000", false));
        Assert.Equal("工号或者密码错误！", refused.Message);
    }

    [Fact]
    public async Task UnknownStoreCodeIsRefused()
    {
        await Ready;
        var refused = await Assert.ThrowsAsync<MessageException>(() => new CommonApi().Register("T1001", "9999", "android_aspos", "1.0"));
        Assert.Equal("门店[9999]不存在", refused.Message);
    }

    [Fact]
    public async Task CardRechargeRaisesTheQueriedBalance()
    {
        await FirstRun.Value;
        var api = new MemberApi();
        var member = await api.QueryMemberInfo("mobile", "13800000002");
        var card = member.DefaultCard.CardNo;
        var rsp = await api.MemberCardRecharge(new MemberCardRechargeRequest
        {
            TradeNo = "RC-1", CardNo = card, RechargeAmount = 10000, ActualAmount = 10000, GiftAmount = 500, PayTypeNo = "01", PayTypeName = "现金"
        });
        Assert.Equal(1, rsp.Status);
        Assert.Equal(member.TotalAmount + 105m, (await api.QueryMemberInfo("cardNo", card)).TotalAmount);
    }
}
