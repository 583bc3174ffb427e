/*
 * Shows a Blazor web view whose root component gets IsSecondary set to true, and once the native
 * Android web view exists, marks Back key presses as handled and attaches a long-click listener.
 */
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.JSInterop;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor;

public partial class SecondaryPage : ContentPage
{
    public SecondaryPage()
    {
        InitializeComponent();
        // Subscribed in the constructor so the handler can reach the native view once it is
        // created.
        blazorWebView.BlazorWebViewInitialized += BlazorWebView_BlazorWebViewInitialized;
        rootComponent.Parameters = new Dictionary<string, object?>{
             { "IsSecondary", true } };
    }

    private void BlazorWebView_BlazorWebViewInitialized(object? sender, BlazorWebViewInitializedEventArgs e)
    {
        e.WebView.KeyPress += WebView_KeyPress;
        e.WebView.SetOnLongClickListener(new OnLongClickListener());       
    }

    private void WebView_KeyPress(object? sender, global::Android.Views.View.KeyEventArgs e)
    {
        if (e.KeyCode == global::Android.Views.Keycode.Back)
        {
            // Marked handled so the web view does not act on Back; other keys pass through.
            e.Handled = true;
        }
        else
        {
            e.Handled = false;
        }
    }

}
