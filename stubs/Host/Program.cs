// Stand-in for the Android device: starts one app (pos or aspos) as Android does and serves it to a browser.
// Usage: dotnet run --project stubs/Host -- pos|aspos [--port 5080] [--server http://127.0.0.1:5090] [--mqtt-port 1883] [--data DIR]
using Host;

string Arg(string name, string fallback) { var i = Array.IndexOf(args, name); return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback; }

var app = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "pos";
var port = int.Parse(Arg("--port", app == "pos" ? "5080" : "5081"));
var server = Arg("--server", "http://127.0.0.1:5090");
var data = Arg("--data", null);
if (data != null)
{
    // On the device the app's logs, order files and print images lie in its own storage: here they go to the app-data folder too.
    var dir = Microsoft.Maui.MauiApplication.AppDataDirectory = Path.GetFullPath(data);
    DALLALIN.RENRIRA.Android.Common.LogUtil.BaseDirectory = dir;
    DALLALIN.RENRIRA.Android.Business.BusinessConsts.OrderFileDataPath = Path.Combine(dir, "data", "fileData", "order");
    DALLALIN.RENRIRA.Android.Business.BusinessConsts.PowerOffOrderFileDataPath = Path.Combine(dir, "data", "fileData", "powerofforder");
    DALLALIN.RENRIRA.Android.Business.BusinessConsts.PrintImgPath = Path.Combine(dir, "images", "printImg");
}

// The app's server settings point at the replacement server on this machine.
AndroidHost.PointAt(server, int.Parse(Arg("--mqtt-port", "1883")));

// The device has a second display (the customer screen), where the app shows its Presentation.
Android.Hardware.Display.DisplayManager.PresentationDisplays.Add(new Android.Views.Display(1, "customer"));
var host = new AndroidHost();
host.Start(app);
var web = await host.Serve(host.MainWebView, $"http://127.0.0.1:{port}");
Console.WriteLine($"{app}: http://127.0.0.1:{port}/");
// port + 2: with the defaults (POS 5080, kiosk 5081) that is 5082, clear of the replacement server's 5090.
_ = host.WatchPresentations(port + 2);
// Until the app quits (the host then closes its page), or SIGTERM or Ctrl+C stops it; the process ends with it, as on the device.
await web.WaitForShutdownAsync();
Environment.Exit(0);
