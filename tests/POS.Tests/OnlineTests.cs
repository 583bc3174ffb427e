using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Model;
using Newtonsoft.Json.Linq;

namespace POS.Tests;

/// <summary>G1-G6, A8 and M1: the online shop page, store notices and the background jobs against the replacement server and its broker.</summary>
[Collection("pos")]
public class OnlineTests(PosApp app)
{
    /// <summary>Adds a row the way the online shop does (the server tells the store over MQTT) once the app listens.</summary>
    async Task<JObject> Publish(string col, JObject row)
    {
        await app.FirstRun;
        var until = DateTime.Now.AddSeconds(60);
        while (!BusinessConsts.Online && DateTime.Now < until) await Task.Delay(200);
        await new MqttJob().Execute();
        using var http = new HttpClient();
        var reply = await http.PostAsync(BusinessConsts.ApiUrl.Replace("/api", "/admin/" + col), new StringContent(row.ToString()));
        return JObject.Parse(await reply.Content.ReadAsStringAsync());
    }

    static JObject Order(string tradeNo, int status, int returnStatus = 0) => JObject.FromObject(new
    {
        tradeNo, orderType = "1", storeId = "20001", saleDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), name = "测试", phone = "13700000009",
        orderStatus = status, paymentStatus = 1, returnStatus, agreeStatus = 0, postWay = 1, amount = 7.0, receivableAmount = 7.0, paidAmount = 7.0,
        items = new[] { new { productId = "70001", specId = "71001", productNo = "000001", productName = "可乐330ml", salePrice = 3.5, price = 3.5, quantity = 2, amount = 7.0, receivableAmount = 7.0, totalReceivableAmount = 7.0 } },
        pays = new[] { new { no = "05", name = "微信", amount = 7.0, inputAmount = 7.0, paidAmount = 7.0 } }
    });

    static Screen OpenShop(PosApp app)
    {
        var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("/takeout-index");
        s.Until(() => s.Main.Markup.Contains("订单号"));
        return s;
    }

    static void ClickInRow(Screen s, string tradeNo, string button)
    {
        s.Until(() => s.Main.FindAll("tr").Any(tr => tr.TextContent.Contains(tradeNo) && tr.TextContent.Contains(button)));
        s.Main.FindAll("tr").First(tr => tr.TextContent.Contains(tradeNo)).QuerySelectorAll("button").First(b => b.TextContent.Trim() == button).Click();
    }

    static async Task<TakeoutOrderStatus> ServerStatus(string id) => (await new TakeoutApi().TakeoutOrder(id)).ListData[0].OrderStatus;

    [Fact]
    public async Task New_order_pushed_over_mqtt_shows_up_and_accepting_books_and_uploads_a_local_sale()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        var order = await Publish("mallOrders", Order("WT-ACCEPT", 2));
        ClickInRow(s, "WT-ACCEPT", "接单");
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-ACCEPT").Result.Count == 1);
        Assert.Equal(TakeoutOrderStatus.待发货, await ServerStatus((string)order["id"]));
        Assert.Equal(7.0m, OrderBusiness.Instance.GetOrderByTradeNo("WT-ACCEPT").Result[0].PaidAmount);
        // OrderUploadJob sends the sale to the server
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-ACCEPT").Result[0].UploadStatus == 1, 60);
    }

    [Fact]
    public async Task Approving_a_pushed_return_application_refunds_it_and_books_a_local_return()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        // the return-application message switches the page to 退单申请
        await Publish("mallOrders", Order("WT-RETURN", 12, returnStatus: 1));
        ClickInRow(s, "WT-RETURN", "同意");
        s.Until(() => OrderBusiness.Instance.GetOrderByTradeNo("WT-RETURN").Result.Count == 1);
        Assert.Equal(-7.0m, OrderBusiness.Instance.GetOrderByTradeNo("WT-RETURN").Result[0].PaidAmount);
    }

    [Fact]
    public async Task A_published_store_notice_is_announced_and_counted_and_reading_it_clears_it()
    {
        await app.FirstRun;
        using var s = OpenShop(app);
        await Publish("notices", JObject.FromObject(new { storeId = "20001", theme = "测试通知", type = 1, content = "今晚盘点", publisher = "总部" }));
        s.Until(() => s.Main.Markup.Contains("收到新的门店通知"));
        var unread = (await new NoticeApi().StoreNoticeList(0)).ListData.Count;
        Assert.True(unread > 0);
        s.Main.Find("img[src*='notice.png']").ParentElement!.Click();
        s.Until(() => s.Main.Markup.Contains("已阅(r)"));
        s.Click("已阅(r)");
        s.Until(() => new NoticeApi().StoreNoticeList(0).Result.ListData.Count < unread);
    }
}
