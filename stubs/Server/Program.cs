// Stand-in for the store backend, the scan-to-pay gateway and the MQTT broker that the POS apps talk to.
// Start: dotnet run --project stubs/Server -- --port 5090 --mqtt-port 1883 [--seed path]
using System.Net;
using System.Text;
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RENRIRA.Server;

public static class ServerHost
{
    public static async Task Main(string[] args)
    {
        string Arg(string name, string def) { var i = Array.IndexOf(args, name); return i >= 0 && i + 1 < args.Length ? args[i + 1] : def; }
        var app = await Start(int.Parse(Arg("--port", "5090")), int.Parse(Arg("--mqtt-port", "1883")),
            Arg("--seed", Path.Combine(AppContext.BaseDirectory, "seed.json")));
        Console.WriteLine($"api http://127.0.0.1:{Arg("--port", "5090")}/api  extend /extend  upload /upload  gateway /gateway  mqtt 127.0.0.1:{Arg("--mqtt-port", "1883")}");
        await app.WaitForShutdownAsync();
    }

    /// <summary>Starts the HTTP endpoints and the broker on 127.0.0.1; mqttPort 0 runs without a broker.</summary>
    public static async Task<WebApplication> Start(int port, int mqttPort, string seedPath)
    {
        var backend = new Backend(JObject.Parse(File.ReadAllText(seedPath))) { BaseUrl = $"http://127.0.0.1:{port}" };
        var gateway = new Gateway(backend);
        MqttServer broker = null;
        if (mqttPort > 0)
        {
            var factory = new MqttServerFactory();
            var options = factory.CreateServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(mqttPort)
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointBoundIPV6Address(IPAddress.IPv6Loopback).Build();
            broker = factory.CreateMqttServer(options);
            await broker.StartAsync();
            backend.Publish = (topic, payload) => broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(
                new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload)
                    .WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.ExactlyOnce).Build()) { SenderClientId = "server" });
        }
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        app.MapPost("/api", async ctx => await Reply(ctx, backend.HandleSigned(await Body(ctx))));
        app.MapPost("/extend", async ctx => await Reply(ctx, backend.HandleExtend(await Body(ctx))));
        app.MapPost("/upload", async ctx =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var env = new JObject();
            foreach (var f in form) env[f.Key] = f.Value.ToString();
            var file = form.Files["file1"];
            byte[] bytes = null;
            if (file != null) { using var ms = new MemoryStream(); await file.CopyToAsync(ms); bytes = ms.ToArray(); }
            await Reply(ctx, backend.HandleUpload(env, file?.FileName, bytes));
        });
        app.MapPost("/admin/{col}", async (HttpContext ctx, string col) => await Reply(ctx, backend.Admin(col, JObject.Parse(await Body(ctx)))));
        app.MapDelete("/admin/{col}/{id}", async (HttpContext ctx, string col, string id) => await Reply(ctx, backend.AdminRemove(col, id)));
        app.MapGet("/files/{name}", (string name) => backend.Files.TryGetValue(name, out var b) ? Results.Bytes(b, "application/octet-stream") : Results.NotFound());
        app.MapPost("/gateway/Trade/{op}", async (HttpContext ctx, string op) => await Reply(ctx, gateway.Handle(op, await Body(ctx))));
        app.Lifetime.ApplicationStopping.Register(() => broker?.StopAsync().Wait());
        await app.StartAsync();
        return app;
    }

    static async Task<string> Body(HttpContext ctx)
    {
        using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    static Task Reply(HttpContext ctx, JToken json)
    {
        ctx.Response.ContentType = "application/json; charset=utf-8";
        return ctx.Response.WriteAsync(json.ToString(Formatting.None));
    }
}
