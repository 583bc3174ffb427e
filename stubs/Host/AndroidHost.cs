// Stand-in for the Android host (the device, its launcher and the WebView behind BlazorWebView). It does the host's
// part and no more: it creates the app's MainApplication and MainActivity and calls them as Android does, then serves
// the BlazorWebView of the page the activity shows (its host page and root components) to a browser over ASP.NET Core
// interactive server rendering on 127.0.0.1, with the services that MauiProgram registered (each singleton is the
// app's own instance). Key presses in the page reach MainActivity.DispatchKeyEvent as Android delivers them; a key that
// the app itself dispatches to its activity (its on-screen keypads) is typed into the page's focused element, as the
// device's web view types it. A Presentation that the app shows on the second display is served the same way at its own address.
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Runtime;
using DALLALIN.RENRIRA.Android.Business;
using Android.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.FileProviders;
using Microsoft.JSInterop;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using MauiPage = Microsoft.Maui.Controls.ContentPage;

namespace Host;

public sealed class AndroidHost
{
    /// <summary>The app's package folder and its MainApplication/MainActivity types, by the name given on the command line.</summary>
    static readonly Dictionary<string, (string Package, Type Application, Type Activity)> Apps = new()
    {
        ["pos"] = ("pos", typeof(DALLALIN.RENRIRA.Android.Client.POSForBlazor.MainApplication), typeof(DALLALIN.RENRIRA.Android.Client.POSForBlazor.MainActivity)),
        ["aspos"] = ("aspos", typeof(DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.MainApplication), typeof(DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.MainActivity)),
    };

    public MauiApplication Application { get; private set; }
    public MauiAppCompatActivity Activity { get; private set; }
    public string PackageDirectory { get; private set; }

    /// <summary>The browser key being handed to the activity: the page has it already.</summary>
    KeyEvent _pageKey;

    /// <summary>Points the app's server settings (backend, upload, payment gateway, MQTT broker) at a server on this machine.</summary>
    public static void PointAt(string server, int mqttPort)
    {
        server = server.TrimEnd('/');
        BusinessConsts.ApiUrl = server + "/api";
        BusinessConsts.ApiUrlExtend = server + "/extend";
        BusinessConsts.ApiUploadUrl = server + "/upload";
        VelviNix.ApiUrl.defaultGeteway = server + "/gateway";
        MqttJob.BrokerHost = new Uri(server).Host;
        MqttJob.BrokerPort = mqttPort;
    }

    /// <summary>Android's part: the application is created and OnCreate'd, then the launcher activity.</summary>
    public void Start(string app)
    {
        var (package, applicationType, activityType) = Apps[app];
        PackageDirectory = Path.Combine(AppContext.BaseDirectory, package);
        MauiApplication.AppPackageDirectory = PackageDirectory;
        Application = (MauiApplication)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        Application.OnCreate();
        Activity = (MauiAppCompatActivity)Activator.CreateInstance(activityType);
        activityType.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(Android.OS.Bundle) })!
            .Invoke(Activity, new object[] { null });
    }

    /// <summary>The BlazorWebView of the page the activity's window shows.</summary>
    public BlazorWebView MainWebView => (BlazorWebView)((MauiPage)((Microsoft.Maui.Controls.Window)Activity.MauiWindow).Page).Content;

    /// <summary>Serves a BlazorWebView at the address; returns the running server.</summary>
    public async Task<WebApplication> Serve(BlazorWebView webView, string url, Action<IServiceCollection> services = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = PackageDirectory, WebRootPath = Path.Combine(PackageDirectory, "wwwroot") });
        builder.WebHost.UseUrls(url).UseStaticWebAssets();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        (services ?? AddAppServices)(builder.Services);
        var hosted = new HostedWebView(webView, PackageDirectory);
        builder.Services.AddSingleton(hosted);
        var pages = new List<IJSRuntime>();
        builder.Services.AddScoped<CircuitHandler>(s => new OpenPages(pages, s.GetRequiredService<IJSRuntime>()));
        // The activity's keys end at the main page's web view, as on the device: its listeners, then the page, where a key
        // the page did not send (the app's on-screen keys) is typed into the focused element.
        if (webView == MainWebView)
            Activity.KeyToPage = e => e != _pageKey && (hosted.WebView?.DispatchKeyEvent(e) == true || TypeIn(pages, e));
        builder.Services.AddRazorComponents().AddInteractiveServerComponents(o =>
        {
            // One web view, as on the device: a page the browser leaves is gone at once, with its dialog hosts.
            o.DetailedErrors = true;
            o.DisconnectedCircuitMaxRetained = 0;
            o.DisconnectedCircuitRetentionPeriod = TimeSpan.Zero;
        });

        var web = builder.Build();
        web.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(PackageDirectory, "wwwroot")) });
        web.UseAntiforgery();
        web.MapStaticAssets();
        web.MapPost("/__key", (HttpContext c) => Key(hosted, c.Request.Query) ? "1" : "0");
        var root = webView.RootComponents[0].ComponentType;
        web.MapRazorComponents<HostDocument>().AddInteractiveServerRenderMode().AddAdditionalAssemblies(root.Assembly);
        web.MapFallback(c => { c.Response.Redirect("/"); return Task.CompletedTask; });
        // The app's quit finishes its activity: the device closes its pages, then the app.
        Activity.Finished += async (_, _) =>
        {
            foreach (var page in pages.ToArray())
                try { await page.InvokeVoidAsync("location.replace", "about:blank").AsTask().WaitAsync(TimeSpan.FromSeconds(2)); } catch (Exception) { }
            web.Lifetime.StopApplication();
        };
        await web.StartAsync();
        return web;
    }

    /// <summary>The services MauiProgram registered, for a web host (or a test renderer) that serves the app's components.</summary>
    public void AddAppServices(IServiceCollection asp)
    {
        var maui = Application.Services;
        var counts = new Dictionary<Type, int>();
        foreach (var d in Microsoft.Extensions.DependencyInjection.BlazorWebViewServiceCollectionExtensions.Services)
        {
            var type = d.ServiceType;
            var index = counts[type] = counts.GetValueOrDefault(type) + 1;
            // A singleton is the app's own instance (MainActivity and the components share it); the rest are made per circuit.
            if (d.Lifetime == ServiceLifetime.Singleton && !type.IsGenericTypeDefinition && !d.IsKeyedService)
            {
                if (asp.Any(a => a.ServiceType == type) && index == 1 && !type.Assembly.FullName.StartsWith("DALLALIN")
                    && !type.Assembly.FullName.StartsWith("BootstrapBlazor")) continue;
                asp.AddSingleton(type, maui.GetServices(type).ElementAt(index - 1));
            }
            else if (!asp.Any(a => a.ServiceType == type) || index > 1)
                asp.Add(d);
        }
    }

    /// <summary>A key of the browser's keyboard, as Android delivers it: the activity first, then the page's web view.</summary>
    bool Key(HostedWebView hosted, IQueryCollection q)
    {
        var code = KeyCodes.From(q["c"], q["k"]);
        if (code == Keycode.Unknown) return false;
        var meta = (q["s"] == "1" ? MetaKeyStates.ShiftOn : 0) | (q["l"] == "1" ? MetaKeyStates.CapsLockOn : 0);
        var e = new KeyEvent(0, 0, q["a"] == "1" ? KeyEventActions.Up : KeyEventActions.Down, code, 0, meta);
        return MainThread.InvokeOnMainThreadAsync(() => Activity.DispatchKeyEvent(_pageKey = e) || hosted.WebView?.DispatchKeyEvent(e) == true).Result;
    }

    /// <summary>A key typed into the focused element of the open pages: true when a page is open.</summary>
    static bool TypeIn(List<IJSRuntime> pages, KeyEvent e)
    {
        var (code, key) = KeyCodes.To(e);
        foreach (var page in pages.ToArray()) _ = page.InvokeVoidAsync("__hostKey", e.Action == KeyEventActions.Up, code, key);
        return pages.Count > 0;
    }

    /// <summary>The services of the customer screen: the app's, with a key service of its own (its display has no
    /// keyboard). On the device its web view starts as the app shows it, before the cashier page registers its keys;
    /// here a browser may open it later, and the start of its pages (BasePage) would clear those registrations.</summary>
    public void AddCustomerScreenServices(IServiceCollection asp)
    {
        AddAppServices(asp);
        asp.AddSingleton(new DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common.KeyService(new DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android.ScanKeyManager()));
    }

    /// <summary>The customer screen: a Presentation the app shows is served at the given port while it shows.</summary>
    public async Task WatchPresentations(int port)
    {
        WebApplication served = null;
        while (true)
        {
            var shown = Android.App.Dialog.Showing.OfType<Android.App.Presentation>()
                .Select(p => (p.ContentView as Microsoft.Maui.Platform.ContentViewGroup)?.VirtualView as MauiPage)
                .FirstOrDefault(p => p?.Content is BlazorWebView);
            if (shown != null && served == null)
            {
                served = await Serve((BlazorWebView)shown.Content, $"http://127.0.0.1:{port}", AddCustomerScreenServices);
                Console.WriteLine($"Customer screen: http://127.0.0.1:{port}/");
            }
            else if (shown == null && served != null)
            {
                await served.StopAsync();
                served = null;
            }
            await Task.Delay(1000);
        }
    }
}

/// <summary>The pages open in browsers (one per circuit), which the host closes when the app quits.</summary>
sealed class OpenPages(List<IJSRuntime> pages, IJSRuntime page) : CircuitHandler
{
    public override Task OnCircuitOpenedAsync(Circuit circuit, CancellationToken cancellationToken) { lock (pages) pages.Add(page); return Task.CompletedTask; }
    public override Task OnCircuitClosedAsync(Circuit circuit, CancellationToken cancellationToken) { lock (pages) pages.Remove(page); return Task.CompletedTask; }
}

/// <summary>The web view being served: its host page split around the root component's element.</summary>
public sealed class HostedWebView
{
    public HostedWebView(BlazorWebView view, string package)
    {
        View = view;
        var html = File.ReadAllText(Path.Combine(package, view.HostPage));
        var id = view.RootComponents[0].Selector.TrimStart('#');
        var m = Regex.Match(html, $"<(\\w+)[^>]*id=\"{id}\"[^>]*>");
        Before = html[..(m.Index + m.Length)];
        var close = html.IndexOf($"</{m.Groups[1].Value}>", m.Index + m.Length);
        After = html[close..].Replace("</body>", KeyScript + "</body>");
    }

    public BlazorWebView View { get; }
    public string Before { get; }
    public string After { get; }
    public Android.Webkit.WebView WebView { get; private set; }

    /// <summary>As Android raises it once the page's WebView exists (with the browser's user agent).</summary>
    public void Initialized(string userAgent)
    {
        if (WebView != null) return;
        WebView = new Android.Webkit.WebView(Android.App.Application.Context);
        WebView.Settings.UserAgentString = userAgent;
        View.NotifyInitialized(WebView);
    }

    const string KeyScript = """
        <script>
        (function () {
            function send(e, a) {
                if (!e.isTrusted) return;
                var x = new XMLHttpRequest();
                x.open('POST', '/__key?a=' + a + '&c=' + encodeURIComponent(e.code) + '&k=' + encodeURIComponent(e.key)
                    + '&s=' + (e.shiftKey ? 1 : 0) + '&l=' + (e.getModifierState && e.getModifierState('CapsLock') ? 1 : 0), false);
                x.send();
                if (x.responseText === '1') { e.preventDefault(); e.stopPropagation(); }
            }
            document.addEventListener('keydown', function (e) { send(e, 0); }, true);
            document.addEventListener('keyup', function (e) { send(e, 1); }, true);
            // A key the app typed (its on-screen keys), as the device's web view types it into the focused element: keydown,
            // then what the key does there (a character is inserted, Backspace deletes before the caret, Tab moves focus on), keyup.
            window.__hostKey = function (up, code, key) {
                var el = document.activeElement || document.body;
                if (!el.dispatchEvent(new KeyboardEvent(up ? 'keyup' : 'keydown', { code: code, key: key, bubbles: true, cancelable: true })) || up) return;
                if (key.length === 1) document.execCommand('insertText', false, key);
                else if (key === 'Backspace') document.execCommand('delete');
                else if (key === 'Tab') {
                    var all = Array.prototype.filter.call(document.querySelectorAll('input, select, textarea, button, a[href], [tabindex]'),
                        function (f) { return f.tabIndex >= 0 && !f.disabled && f.getClientRects().length > 0; });
                    (all[all.indexOf(el) + 1] || all[0] || el).focus();
                }
            };
        })();
        </script>
        """;
}

/// <summary>The document a browser gets: the host page, with the root component rendered interactively in its element.</summary>
public sealed class HostDocument : IComponent
{
    RenderHandle _handle;
    [Inject] HostedWebView Hosted { get; set; }
    [CascadingParameter] HttpContext Context { get; set; }

    public void Attach(RenderHandle renderHandle) => _handle = renderHandle;

    public Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);
        Hosted.Initialized(Context?.Request.Headers.UserAgent.ToString() ?? "");
        _handle.Render(b =>
        {
            b.AddMarkupContent(0, Hosted.Before);
            var root = Hosted.View.RootComponents[0];
            b.OpenComponent(1, root.ComponentType);
            if (root.Parameters != null) foreach (var p in root.Parameters) b.AddComponentParameter(2, p.Key, p.Value);
            b.AddComponentRenderMode(new Microsoft.AspNetCore.Components.Web.InteractiveServerRenderMode(prerender: false));
            b.CloseComponent();
            b.AddMarkupContent(3, Hosted.After);
        });
        return Task.CompletedTask;
    }
}

/// <summary>The Android key code of a browser key (KeyboardEvent.code, with .key for the rest), and the browser key of an Android key.</summary>
static class KeyCodes
{
    static readonly Dictionary<string, Keycode> Named = new()
    {
        ["Enter"] = Keycode.Enter, ["NumpadEnter"] = Keycode.Enter, ["Backspace"] = Keycode.Del, ["Escape"] = Keycode.Escape,
        ["Equal"] = Keycode.Equals, ["BracketLeft"] = Keycode.LeftBracket, ["BracketRight"] = Keycode.RightBracket,
        ["Quote"] = Keycode.Apostrophe, ["Backquote"] = Keycode.Grave, ["NumpadDecimal"] = Keycode.NumpadDot,
    };

    /// <summary>The browser key (KeyboardEvent.code and .key) of an Android key: digits, letters and keys that type no character.</summary>
    public static (string Code, string Key) To(KeyEvent e)
    {
        var k = e.KeyCode;
        if (k >= Keycode.Num0 && k <= Keycode.Num9) return ("Digit" + (k - Keycode.Num0), (k - Keycode.Num0).ToString());
        if (k >= Keycode.A && k <= Keycode.Z) return ("Key" + k, e.IsShiftPressed != e.IsCapsLockOn ? k.ToString() : k.ToString().ToLowerInvariant());
        var code = Named.FirstOrDefault(n => n.Value == k).Key ?? k.ToString();
        return (code, code);
    }

    public static Keycode From(string code, string key)
    {
        code ??= "";
        if (Named.TryGetValue(code, out var named)) return named;
        var name = code.StartsWith("Key") ? code[3..] : code.StartsWith("Digit") ? "Num" + code[5..] : code;
        return Enum.TryParse(name, out Keycode k) && !int.TryParse(name, out _) ? k
            : Enum.TryParse(key, true, out k) && !int.TryParse(key, out _) ? k : Keycode.Unknown;
    }
}
