/*
 * Swaps the WebView that the Blazor handler builds for a DallalinWebView, which handles the back
 * key itself. The new view gets script and DOM-storage settings and the base view's two clients.
 * It is then published through DeviceManager.CurrentWebView so other code can reach the view the
 * page actually shows.
 */
using Android.Webkit;
using Android.Widget;
using Android.Window;
using Microsoft.AspNetCore.Components.WebView.Maui;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using Android.App;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    public class DallalinBlazorWebViewHandler : BlazorWebViewHandler
    {
        /// <summary>
        /// The base view is created only to lend its WebViewClient and WebChromeClient, which carry
        /// the Blazor hosting, to the custom DallalinWebView returned in its place.
        /// </summary>
        protected override global::Android.Webkit.WebView CreatePlatformView()
        {
            var webView = base.CreatePlatformView();
            DallalinWebView androidWebView = new DallalinWebView(Context)
            {
                LayoutParameters = new global::Android.Widget.AbsoluteLayout.LayoutParams(
                    global::Android.Widget.AbsoluteLayout.LayoutParams.MatchParent,
                    global::Android.Widget.AbsoluteLayout.LayoutParams.MatchParent,
                    0,
                    0)
            };

            // This is a static, process-wide switch, so remote debugging is off for every WebView
            // in the app, not only this one.
            global::Android.Webkit.WebView.SetWebContentsDebuggingEnabled(false);
            if (androidWebView.Settings != null)
            {
                androidWebView.Settings.SetSupportMultipleWindows(true);
                androidWebView.Settings.JavaScriptEnabled = true;
                androidWebView.Settings.DomStorageEnabled = true;
            }

            // Only these two clients are taken from the base view; none of its settings carry
            // over, so any setting the new view needs must be set above.
            androidWebView.SetWebViewClient(webView.WebViewClient);
            androidWebView.SetWebChromeClient(webView.WebChromeClient);

            // A later CreatePlatformView call overwrites this, so DeviceManager always refers to
            // the most recently created view.
            DeviceManager.CurrentWebView = androidWebView;

            return androidWebView;
        }
    }
}
