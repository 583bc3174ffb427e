/*
 * Hosts the Blazor WebView. Once the view is initialized, the page reads the Chrome major version
 * from its user agent. Engines below version 69 get an alert that cannot be dismissed, whose only
 * button quits the app, and setup stops there. Otherwise the page allows file access, including
 * from file URLs, swallows back key presses and consumes every long click.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Webkit;
using AndroidX.Core.Text;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Extensions;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using View = Android.Views.View;
using Microsoft.Maui.Controls;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
        blazorWebView.BlazorWebViewInitialized += BlazorWebView_BlazorWebViewInitialized;
    }

    private void BlazorWebView_BlazorWebViewInitialized(object sender, BlazorWebViewInitializedEventArgs e)
    {
        // The user agent is split on spaces and empty entries are dropped, so each token, such as
        // a Chrome/x.y.z one, is checked separately.
        string[] uagArr = e.WebView.Settings.UserAgentString.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        int chromeMajVer = 0;
        string chromeVer = string.Empty;
        foreach (string afterMarkString in uagArr)
        {
            string lowStr = afterMarkString?.Trim()?.ToLower();
            // Lower-casing makes the match case-insensitive, and the break keeps only the first
            // chrome/ token.
            if (lowStr.StartsWith("chrome/"))
            {
                chromeVer = lowStr.Substring(lowStr.IndexOf("chrome/") + "chrome/".Length);
                break;
            }
        }

        if (!string.IsNullOrWhiteSpace(chromeVer))
        {
            // Example: for the token Chrome/68.0.3440.91 the loop yields 68.0.3440.91, the first
            // dot-separated part gives 68, and the alert below is shown.
            chromeMajVer = chromeVer.Split(".".ToCharArray())[0].ToInt();
        }

        // A result of zero means no Chrome token was found, and such engines are let through.
        if (chromeMajVer > 0 && chromeMajVer < 69)
        {
            var dialog = new global::Android.App.AlertDialog.Builder(BusinessConsts.CurrentActivity).SetTitle("提醒")
                       .SetMessage($"当前系统版本[{chromeVer}]过低，无法使用！")
                       .SetPositiveButton("确定", new DialogInterfaceOnClickListener())
                       .Create();
            // Neither touching outside the dialog nor the back key can close it, so the quit
            // button is the only way out.
            dialog.SetCanceledOnTouchOutside(false);
            dialog.SetCancelable(false);
            dialog.Show();
            return;
        }

        ((View)e.WebView).KeyPress += new EventHandler<View.KeyEventArgs>(WebView_KeyPress);
        // These settings are applied only to accepted engines, because the rejection path returns
        // above.
        e.WebView.Settings.AllowFileAccess = true;
        e.WebView.Settings.AllowUniversalAccessFromFileURLs = true;
        e.WebView.Settings.AllowFileAccessFromFileURLs = true;
        ((View)e.WebView).SetOnLongClickListener((View.IOnLongClickListener)new OnLongClickListener());
    }

    private void WebView_KeyPress(object sender, View.KeyEventArgs e)
    {
        if (e.KeyCode == Keycode.Back)
        {
            // Back is marked handled so it goes no further; every other key is left unhandled.
            e.Handled = true;
            return;
        }

        e.Handled = false;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
public partial class MainPage
{
    private class DialogInterfaceOnClickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        public void OnClick(IDialogInterface dialog, int which)
        {
            // Quits the whole application rather than just closing the dialog.
            Application.Current.Quit();
        }
    }
}

public class OnLongClickListener : Java.Lang.Object, View.IOnLongClickListener
{
    public bool OnLongClick(View v)
    {
        return true;//防止webview弹出长按选择文本对话框
    }
}
