/*
 * Hosts the Blazor web view and adjusts its Android WebView once it has been created. The
 * initialized handler pulls the Chrome major version out of the user agent. If that version is
 * known and below 69, it shows a dialog that cannot be dismissed and whose only button quits the
 * app, and the rest of the setup is skipped. Otherwise the handler marks Back key presses as
 * handled, sets the file access flags and attaches a listener that consumes every long press.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Java.Lang;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Internals;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
    public partial class MainPage : ContentPage
    {

        /// <summary>
        /// Its only job is to end the app, and it is the only way out of the blocking dialog.
        /// </summary>
        private class DialogInterfaceOnClickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
        {
            public void OnClick(IDialogInterface dialog, int which)
            {
                App.Current.Quit();
            }
        }

        public MainPage()
        {
            InitializeComponent();
            blazorWebView.BlazorWebViewInitialized += BlazorWebView_BlazorWebViewInitialized;
        }
         
        //BlazorWebView WebView 初始化完毕后触发
        private void BlazorWebView_BlazorWebViewInitialized(object? sender, BlazorWebViewInitializedEventArgs e)
        {
            {
                // Example: the token Chrome/68.0.3440.91 is lowercased to chrome/68.0.3440.91,
                // strVersion becomes 68.0.3440.91 and version becomes 68, so the dialog is shown.
                var strings = e.WebView.Settings.UserAgentString.Split(" ", StringSplitOptions.RemoveEmptyEntries);
                // Stays 0 when no chrome/ token is found, which lets the page load without the
                // version check.
                int version = 0;
                string strVersion = string.Empty;
                foreach (string s in strings.ToList())
                {
                    var tmp = s.Trim().ToLower();
                    if (tmp.StartsWith("chrome/"))
                    {
                        strVersion = tmp.Substring(tmp.IndexOf("chrome/") + "chrome/".Length);
                        break;
                    }
                }
                if (!string.IsNullOrWhiteSpace(strVersion)) {
                    version = strVersion.Split(".")[0].ToInt();
                }
                if (version > 0 && version < 69) {
                    var dialog = new global::Android.App.AlertDialog.Builder(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? global::Android.App.Application.Context);
                    dialog.SetTitle("提醒");
                    dialog.SetMessage("当前系统版本[" + strVersion + "]过低，无法使用！");
                    dialog.SetPositiveButton("确定", new DialogInterfaceOnClickListener());
                    var alert = dialog.Create();
                    alert.SetCanceledOnTouchOutside(false);
                    alert.SetCancelable(false);
                    alert.Show();
                    // Skips the key, file-access and long-press setup below.
                    return;
                }
            }

            e.WebView.KeyPress += WebView_KeyPress;

            e.WebView.Settings.AllowFileAccess = true;
            // Pages loaded from file URLs may not read other files or cross-origin content.
            e.WebView.Settings.AllowUniversalAccessFromFileURLs = false;
            e.WebView.Settings.AllowFileAccessFromFileURLs = false;

            e.WebView.SetOnLongClickListener(new OnLongClickListener());
        }

        private void WebView_KeyPress(object sender, global::Android.Views.View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
         

    }

    public class OnLongClickListener : Java.Lang.Object, global::Android.Views.View.IOnLongClickListener
    {
        /// <summary>
        /// Returning true marks the long press as consumed, so the WebView takes no default
        /// long-press action.
        /// </summary>
        public bool OnLongClick(global::Android.Views.View v)
        {
            return true;
        }
    }
}
