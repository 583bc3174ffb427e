extern alias server;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using server::DALLALIN.RENRIRA.Server;
using Microsoft.AspNetCore.Builder;
using MQTTnet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server.Tests;

public class ServerTests : IAsyncLifetime
{
    readonly HttpClient http = new();
    WebApplication app;
    string baseUrl;
    int mqttPort;
    JObject keys;

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public async Task InitializeAsync()
    {
        int port = FreePort();
        mqttPort = FreePort();
        baseUrl = $"http://127.0.0.1:{port}";
        app = await ServerHost.Start(port, mqttPort, Path.Combine(AppContext.BaseDirectory, "seed.json"));
        keys = (JObject)(await Post("/extend", new JObject { ["api"] = "registextend", ["tenantId"] = "T1001", ["branchCode"] = "0001", ["terminalUuid"] = "dev-1" }))["data"];
    }

    public async Task DisposeAsync() => await app.StopAsync();

    async Task<JObject> Post(string path, JObject body) =>
        JObject.Parse(await (await http.PostAsync(baseUrl + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());

    /// <summary>The envelope as BaseApi.BuildRequest makes it.</summary>
    Task<JObject> Call(string name, object data, string secret = null)
    {
        secret ??= (string)keys["appSecret"];
        var env = new SortedDictionary<string, string>
        {
            ["app_key"] = (string)keys["appKey"], ["data"] = JsonConvert.SerializeObject(data), ["format"] = "json", ["name"] = name,
            ["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["version"] = "1.0"
        };
        var sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(secret + string.Concat(env.Select(p => p.Key + p.Value)) + secret)));
        var body = JObject.FromObject(env);
        body["sign"] = sign;
        return Post("/api", body);
    }

    [Fact]
    public async Task WrongSignIsRefused()
    {
        var bad = await Call("server.data.version", new { StoreId = keys["storeId"] }, "not-the-secret");
        Assert.Equal(401, (int)bad["code"]);
        Assert.False(string.IsNullOrEmpty((string)bad["msg"]));
        Assert.Equal(0, (int)(await Call("server.data.version", new { StoreId = keys["storeId"] }))["code"]);
    }

    [Fact]
    public async Task RegistrationRefusesUnknownStoreAndDownloadsArePaged()
    {
        var refused = await Post("/extend", new JObject { ["api"] = "registextend", ["tenantId"] = "T1001", ["branchCode"] = "9999" });
        Assert.NotEqual(0, (int)refused["code"]);
        Assert.Equal("001", (string)keys["posNo"]);

        var page2 = (await Call("product.lists", new { StoreId = keys["storeId"], pageNumber = 2, pageSize = 4 }))["data"];
        Assert.Equal(7, (int)page2["totalCount"]);
        Assert.Equal(3, page2["list"].Count());
    }

    [Fact]
    public async Task LoginChecksThePassword()
    {
        var bad = await Call("worker.login", new { storeId = keys["storeId"], posNo = keys["posNo"], userName = "1002", pwd = "000000" });
        Assert.NotEqual(0, (int)bad["code"]);
        var ok = await Call("worker.login", new { storeId = keys["storeId"], posNo = keys["posNo"], userName = "1002", pwd = "888888" });
        Assert.Equal("T1001", (string)ok["data"]["tenant"]["code"]);
        Assert.Contains("10001", ok["data"]["permission"].Select(p => (string)p));
    }

    [Fact]
    public async Task CardPaymentChangesTheBalanceAndCanBeRefunded()
    {
        // the password as the app sends it: DES-encrypted, then URL-encoded
        var pwd = Uri.EscapeDataString(DALLALIN.RENRIRA.Android.Common.DesUtils.EncryptString("123456"));
        var pay = await Call("member.trade.pay", new { tradeNo = "T-1", cardNo = "C0000001", isNoPwd = 0, passwd = pwd, totalAmount = 1050, pointValue = 0 });
        Assert.Equal(48950, (int)pay["data"]["aftAmount"]);
        Assert.Equal(489.5m, (decimal)(await Call("member.query", new { property = "mobile", keyword = "13800000001" }))["data"]["totalAmount"]);
        Assert.Equal(1, (int)(await Call("member.trade.pay", new { tradeNo = "T-2", cardNo = "C0000001", passwd = "bad", totalAmount = 100 }))["code"]);

        await Call("member.trade.refund", new { refundTradeNo = "R-1", tradeNo = "T-1", totalAmount = 1050 });
        Assert.Equal(500m, (decimal)(await Call("member.query", new { property = "cardNo", keyword = "C0000001" }))["data"]["totalAmount"]);
        Assert.NotEqual(0, (int)(await Call("member.trade.refund", new { refundTradeNo = "R-2", tradeNo = "T-1" }))["code"]);
    }

    /// <summary>Form body signed SHA256withRSA with the merchant key, as VelviNix.RequestSender sends it.</summary>
    async Task<JObject> Gateway(string op, Dictionary<string, string> p)
    {
        var body = JObject.Parse((string)(await Call("pay.setting.list", new { }))["data"][0]["pbody"]);
        p["merchant_code"] = (string)body["merchant_code"];
        p["nonce_str"] = "-42";
        using var rsa = RSA.Create();
        rsa.ImportPkcs8PrivateKey(Convert.FromBase64String((string)body["rsa_privatekey"]), out _);
        var content = string.Join("&", p.Where(x => x.Value != "").OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => $"{x.Key}={x.Value}"));
        p["sign"] = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        var form = string.Join("&", p.Select(x => $"{x.Key}={Uri.EscapeDataString(x.Value)}"));
        var reply = JObject.Parse(await (await http.PostAsync($"{baseUrl}/gateway/Trade/{op}", new StringContent(form))).Content.ReadAsStringAsync());
        Assert.Equal(server::DALLALIN.RENRIRA.Server.Gateway.Md5Sign(reply, (string)body["aes_secret"]), (string)reply["sign"]);
        return reply;
    }

    [Fact]
    public async Task PaymentIsRecordedAndQueried()
    {
        var unknown = await Gateway("BarcodePay", new() { ["out_trade_no"] = "P-0", ["amount"] = "350", ["auth_code"] = "134567890123450000", ["body"] = "x" });
        Assert.Equal("-1", (string)unknown["result_code"]);

        var pay = await Gateway("BarcodePay", new() { ["out_trade_no"] = "P-1", ["amount"] = "350", ["auth_code"] = "134567890123456789", ["body"] = "x" });
        Assert.Equal("PYSUCCESS", (string)pay["status"]);
        var query = await Gateway("QueryOrder", new() { ["out_trade_no"] = (string)pay["order_no"] });
        Assert.Equal(("P-1", 350, "PYSUCCESS"), ((string)query["out_trade_no"], (int)query["amount"], (string)query["status"]));

        await Gateway("Refund", new() { ["out_trade_no"] = "P-1", ["out_refund_no"] = "RF-1", ["refund_amount"] = "350" });
        Assert.Equal("RefundSuccess", (string)(await Gateway("QueryRefundOrder", new() { ["out_refund_no"] = "RF-1" }))["status"]);
        Assert.Equal("-1", (string)(await Gateway("Refund", new() { ["out_trade_no"] = "P-1", ["out_refund_no"] = "RF-2", ["refund_amount"] = "1" }))["result_code"]);
    }

    [Fact]
    public async Task APayerTypingAPasswordIsPayingUntilQueriedAfterConfirming()
    {
        var pay = await Gateway("BarcodePay", new() { ["out_trade_no"] = "P-W", ["amount"] = "200", ["auth_code"] = "135555555555555555", ["body"] = "x" });
        Assert.Equal(("0", "USERPAYING"), ((string)pay["result_code"], (string)pay["status"]));
        Assert.Equal("USERPAYING", (string)(await Gateway("QueryOrder", new() { ["out_trade_no"] = "P-W" }))["status"]);
        Assert.Equal("-1", (string)(await Gateway("Refund", new() { ["out_trade_no"] = "P-W", ["out_refund_no"] = "RF-W", ["refund_amount"] = "200" }))["result_code"]);
        await Task.Delay(3100);
        Assert.Equal("PYSUCCESS", (string)(await Gateway("QueryOrder", new() { ["out_trade_no"] = "P-W" }))["status"]);
    }

    [Fact]
    public async Task NewOnlineOrderIsPublishedAndReceivedOnce()
    {
        using var client = new MqttClientFactory().CreateMqttClient();
        var got = new TaskCompletionSource<JObject>();
        client.ApplicationMessageReceivedAsync += e => { got.TrySetResult(JObject.Parse(e.ApplicationMessage.ConvertPayloadToString())); return Task.CompletedTask; };
        await client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", mqttPort).Build());
        await client.SubscribeAsync("notify/ls/10010001/0001");

        var order = await Post("/admin/mallOrders", new JObject { ["tradeNo"] = "W-NEW", ["orderStatus"] = 2, ["postWay"] = 1, ["items"] = new JArray() });
        var msg = await got.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("WeidianOrderNotify", (string)msg["type"]);
        Assert.Equal((string)order["id"], (string)JArray.Parse((string)msg["data"])[0]["id"]);

        Assert.Equal("1", (string)(await Call("mall.order.receive", new { orderId = order["id"] }))["data"]["status"]);
        Assert.Equal("-1", (string)(await Call("mall.order.receive", new { orderId = order["id"] }))["data"]["status"]);
        Assert.Equal(3, (int)(await Call("mall.order.list", new { orderId = order["id"], pageNumber = 1, pageSize = 1 }))["data"]["list"][0]["orderStatus"]);
    }
}
