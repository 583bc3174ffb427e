// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): the BlazorWebView control with its
// host page and root components as the apps' XAML sets them, the event the pages handle, its Android handler, and
// AddMauiBlazorWebView. Nothing renders here: a host program serves HostPage and RootComponents to a browser with the
// services kept in Microsoft.Extensions.DependencyInjection.BlazorWebViewServiceCollectionExtensions.Services, and calls NotifyInitialized with the web view
// that stands for the page.
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView
{
    public class BlazorWebViewInitializedEventArgs : EventArgs
    {
        public Android.Webkit.WebView WebView { get; init; }
    }
}

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class RootComponent
    {
        /// <summary>CSS selector of the element the component renders into, e.g. "#app".</summary>
        public string Selector { get; set; }
        public Type ComponentType { get; set; }
        public IDictionary<string, object> Parameters { get; set; }
    }

    public class RootComponentsCollection : ObservableCollection<RootComponent> { }

    public class BlazorWebView : View
    {
        /// <summary>Path of the HTML page that hosts the components, relative to the app (e.g. "wwwroot/index.html").</summary>
        public string HostPage { get; set; }
        public RootComponentsCollection RootComponents { get; } = new();

        public event EventHandler<BlazorWebViewInitializedEventArgs> BlazorWebViewInitialized;

        /// <summary>Raised by the host once the page's web view exists, as Android raises it once its WebView is created.</summary>
        public void NotifyInitialized(Android.Webkit.WebView webView)
            => BlazorWebViewInitialized?.Invoke(this, new BlazorWebViewInitializedEventArgs { WebView = webView });
    }

    public class BlazorWebViewHandler : ViewHandler<BlazorWebView, Android.Webkit.WebView>
    {
        public BlazorWebViewHandler() : base(ViewMapper) { }

        protected Android.Content.Context Context => Android.App.Application.Context;

        protected override Android.Webkit.WebView CreatePlatformView() => new(Context);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>The app's service collection, as AddMauiBlazorWebView saw it, for the host that serves the components.</summary>
        public static IServiceCollection Services { get; private set; }

        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => Services = services;
    }
}
