/*
 * Builds the MAUI app. It registers App, the community toolkit, one font and the Blazor WebView,
 * raises the thread-pool minimum, and fixes the culture to zh-CN. It sets BootstrapBlazor toast
 * and message delays and registers platform, data and dialog services plus the error-boundary
 * logger as singletons. Before building, background tasks deep-clone empty model objects and
 * round-trip an empty order through JSON, warming these paths before their first real use.
 */
using BootstrapBlazor.Components;
using CommunityToolkit.Maui;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Common;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });
        builder.Services.AddMauiBlazorWebView();

        // Used both as the worker and the I/O completion-thread minimum.
        int executors = 40;
        // 设定线程池最小线程数
        if (ThreadPool.SetMinThreads(executors, executors))
        {
            // Runs only if the new minimum was accepted. Parallel.For blocks until all 40
            // one-second sleeps finish, so the pool creates its threads now and CreateMauiApp
            // waits at least one second.
            Parallel.For(0, executors, index =>
            {
                Thread.Sleep(1000);
            });
        }

        // zh-CN is also the only culture offered to BootstrapBlazor below.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");

        builder.Services.AddBootstrapBlazor();
        builder.Services.Configure<BootstrapBlazorOptions>(op =>
        {
            // The delays are in milliseconds, so toasts and messages stay for two seconds.
            op.ToastDelay = 2000;
            op.MessageDelay = 2000;
            op.SupportedCultures = new List<string>() { "zh-CN" };
        });

        // MainActivity resolves this same ScanKeyManager instance from the container.
        builder.Services.AddSingleton<Platforms.Android.ScanKeyManager>();
        builder.Services.AddSingleton<KeyService>();
        builder.Services.AddSingleton<Data.BusinessDataService>();
        builder.Services.AddSingleton<Common.AlertDialog>();
        builder.Services.AddSingleton<DialogService>();
        builder.Services.AddSingleton<MessageService>();

        builder.Services.AddSingleton<Platforms.Android.SecondaryDisplayManager>();

        // Registers the app's ErrorBoundaryLogger as the implementation of the error-boundary
        // logger interface.
        builder.Services.AddSingleton<Microsoft.AspNetCore.Components.Web.IErrorBoundaryLogger, ErrorBoundaryLogger>();

        // None of these tasks is awaited, so Build can return while they are still running.
        Task.Run(() =>
        {
            //预热反序列化
            var orderObject = new Model.DataModels.OrderObject();
            ObjectCopyUtil.DeepCloneByEmit(orderObject);
        });
        Task.Run(() =>
        {
            //预热反序列化
            var productMiddleData = new Model.ProductExt();
            ObjectCopyUtil.DeepCloneByEmit(productMiddleData);
        });
        Task.Run(() =>
        {
            //预热反序列化
            var orderPays = new List<Model.DataModels.OrderPay>();
            ObjectCopyUtil.DeepCloneByEmit(orderPays);
        });
        Task.Run(() =>
        {
            //预热反序列化
            var category = new Model.ProductCategory();
            ObjectCopyUtil.DeepCloneByEmit(category);
        });
        Task.Run(() =>
        {
            //预热反序列化
            var promotionItems = new List<Model.DataModels.PromotionItem>();
            ObjectCopyUtil.DeepCloneByEmit(promotionItems);
        });
        Task.Run(() =>
        {
            //预热反序列化
            var orderItem = new Model.DataModels.OrderItem();
            ObjectCopyUtil.DeepCloneByEmit(orderItem);
        });
        Task.Run(() =>
        {
            // Serializing and then deserializing an empty order exercises the JsonUtils round trip
            // for OrderObject.
            var order = new Model.DataModels.OrderObject();
            var orderJsonObjStr = JsonUtils.Serialize(order);
            JsonUtils.Deserialize<Model.DataModels.OrderObject>(orderJsonObjStr);
        });
        return builder.Build();
    }
}
