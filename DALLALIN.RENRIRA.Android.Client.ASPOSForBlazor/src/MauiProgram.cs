/*
 * Builds the MAUI app that hosts a Blazor WebView. It registers the toolkit, one font,
 * BootstrapBlazor with zh-CN and two-second toasts and messages, and the app's singletons,
 * including the ScanKeyManager that MainActivity resolves. Before building, it raises the
 * thread-pool minimum, sets zh-CN culture and starts background warm-up work.
 */
using BootstrapBlazor.Components;
using CommunityToolkit.Maui;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Controls.Hosting;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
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

            #region 设置线程数
            //因为多线程,会导致大量线程同时执行IO操作
            //导致新线程得到资源(CPU时间片)慢,正常的IO操作立马就能完成,所以设置线程数
            int threads = 40;
            // Only when the minimum is accepted, 40 one-second sleeps run in parallel so that pool
            // threads are occupied and created now. Parallel.For blocks, so start-up waits at
            // least one second.
            if (ThreadPool.SetMinThreads(threads, threads))
                System.Threading.Tasks.Parallel.For(0, threads, _ => Thread.Sleep(1000));
            #endregion

            #region 设置culture，时间及数字有区域差异
            // Sets the culture of the thread running this method, so date and number formatting
            // follow zh-CN there.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
            #endregion

            #region 添加BootstrapBlazor服务
            builder.Services.AddBootstrapBlazor();
            builder.Services.Configure<BootstrapBlazor.Components.BootstrapBlazorOptions>(op =>
            {
                //操作提示弹窗在页面中心的显示时间
                op.ToastDelay = 2000;
                //消息提示弹窗在页面中心的显示时间
                op.MessageDelay = 2000;
                // zh-CN is the only supported culture, matching the thread culture set above.
                op.SupportedCultures = new List<string>() { "zh-CN" };
            });
            #endregion

            #region 加载服务
            // Singletons share one instance for the app's lifetime, so MainActivity and Blazor
            // components see the same scanner state.
            builder.Services.AddSingleton<ScanKeyManager>();
            builder.Services.AddSingleton<KeyService>();
            builder.Services.AddSingleton<BusinessDataService>();
            builder.Services.AddSingleton<QrCodeService>();
            builder.Services.AddSingleton<AlertDialog>();
            #endregion

            #region Blazor自定义的错误处理
            builder.Services.AddSingleton<DialogService>();
            builder.Services.AddSingleton<MessageService>();
            // Replaces the error-boundary logger, so errors caught by Blazor ErrorBoundary
            // components are routed to ErrorBoundaryLogger.
            builder.Services.AddSingleton<Microsoft.AspNetCore.Components.Web.IErrorBoundaryLogger, ErrorBoundaryLogger>();
            #endregion

            #region 初始化一下耗时的代码
            // These tasks are neither awaited nor observed. Build continues at once, their results
            // are discarded and any exception they throw goes unreported.
            Task.Run(() =>
            {
                ObjectCopyUtil.DeepCloneByEmit(new OrderObject());
            });
            Task.Run(() =>
            {
                ObjectCopyUtil.DeepCloneByEmit(new ProductExt());
            });
            Task.Run(() =>
            {
                ObjectCopyUtil.DeepCloneByEmit(new List<OrderPay>());
            });
            Task.Run(() =>
            {
                ObjectCopyUtil.DeepCloneByEmit(new ProductCategory());
            });
            Task.Run(() =>
            {
                ObjectCopyUtil.DeepCloneByEmit(new List<PromotionItem>());
            });
            Task.Run(() =>
            {
                ObjectCopyUtil.DeepCloneByEmit(new OrderItem());
            });
            Task.Run(() =>
            {
                // A round trip of an empty OrderObject through JsonUtils runs serialization for
                // that type once before real orders use it.
                JsonUtils.Deserialize<OrderObject>(JsonUtils.Serialize(new OrderObject()));
            });
            #endregion

            // The container becomes read-only after Build, so every service must be registered
            // above.
            return builder.Build();
        }
    }
}
