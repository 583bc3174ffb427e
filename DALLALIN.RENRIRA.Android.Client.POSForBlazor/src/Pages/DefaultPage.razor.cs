/*
 * Shows a loading spinner while it works out where the app should start. On the secondary screen
 * it goes straight to the secondary index. Otherwise it prepares the local tables and starts
 * history cleanup in the background. An unregistered device is then sent to registration. A
 * registered one first has its business data cache filled and local orders loaded, then goes to
 * the login or index page depending on login state.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;
using Color = BootstrapBlazor.Components.Color;
using Config = DALLALIN.RENRIRA.Android.Model.Config;
using Task = System.Threading.Tasks.Task;
using JSRuntime = Microsoft.JSInterop.JSRuntime;
using Microsoft.JSInterop;


namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages
{
    [Layout(typeof(NormalLayout))]
    [Route("/")]
    public class DefaultPage:BasePage
    {
        [Inject]
        BusinessDataService businessDataService { get; set; }
        
        [Inject]
        NavigationManager navigationManager { get; set; }

        /// <summary>
        /// Cascaded from an ancestor. When it is true, all initialization is skipped and the page
        /// only redirects to the secondary screen's page.
        /// </summary>
        [CascadingParameter] protected bool IsSecondary { get; set; }

        /// <summary>
        /// Renders a fixed loading view: a large primary-colored spinner above a status message,
        /// inside nested loading containers. The sequence numbers must stay unique and in
        /// increasing order for render diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "loading-page");
            __builder.AddAttribute(2, "b-zqxiemb2c7");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "loading");
            __builder.AddAttribute(5, "b-zqxiemb2c7");
            __builder.OpenComponent<global::BootstrapBlazor.Components.Spinner>(6);
            __builder.AddAttribute(7, "Color", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
            __builder.AddAttribute(8, "Size", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::BootstrapBlazor.Components.Size>(global::BootstrapBlazor.Components.Size.Large));
            __builder.CloseComponent();
            __builder.AddMarkupContent(9, "\r\n        ");
            __builder.AddMarkupContent(10, "<span b-zqxiemb2c7>系统初始化中...</span>");
            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                if (IsSecondary)
                {
                    // 第二屏
                    navigationManager.NavigateTo("secondary-index", false,false);
                }
                else
                {
                    // A failed table setup is reported in an error dialog but does not stop
                    // startup, so the steps below still run.
                    try
                    {
                        await new InitBusiness().InitTables();
                    }
                    catch (Exception exception)
                    {
                        await AlertDialog.ShowErrorMessage(exception.ToString());
                    }
                    // The discarded task runs cleanup on the thread pool without being awaited, so
                    // it does not delay the navigation that follows.
                    _ = Task.Run(async () => await new InitBusiness().CleanHistoryData());

                    if (!await businessDataService.IsRegister())
                    {
                        navigationManager.NavigateTo("register", false,false);
                        // Returning here skips cache loading and the login check, which only apply
                        // to a registered device.
                        return;
                    }

                    // The four caches and the local orders are loaded before either navigation
                    // below, so the login and index pages are both reached after this work is
                    // done.
                    await BusinessDataCache.Cache.UpdateCache<Authc>();
                    await BusinessDataCache.Cache.UpdateCache<StoreInfo>();
                    await BusinessDataCache.Cache.UpdateCache<LineSystemSet>();
                    await BusinessDataCache.Cache.UpdateCache<Config>();
                    // 加载本地订单
                    await OrderBusiness.Instance.LoadLocalOrder();
                    
                    if (!await businessDataService.IsLogin())
                    {
                        // Passing false, false navigates within the app without a full reload and
                        // adds a history entry instead of replacing the current one.
                        navigationManager.NavigateTo("login",false,false);
                    }
                    else
                    {
                        navigationManager.NavigateTo("index",false,false);
                    }
                }


            });
            await base.OnInitializedAsync();
        }
    }
}
