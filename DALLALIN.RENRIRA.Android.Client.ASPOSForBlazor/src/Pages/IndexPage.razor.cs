/*
 * Runs when the app opens at the root route. It first creates the local tables through
 * InitBusiness and shows any exception text in an error dialog. It then starts two background
 * jobs, one to clear historical stored data and one to delete log files. It moves to "start"
 * without waiting for those jobs. Until navigation happens, the page shows a loading background, a
 * large spinner and an initializing message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    [Route("/")]
    public class IndexPage : BasePage
    {
        protected override async Task OnInitializedAsync()
        {
            // Table setup is awaited, so the cleanup jobs and the navigation only start after it
            // finishes; the second lambda receives the exception and shows its full text.
            await Invoke(async () =>
            {
                await new InitBusiness().InitTables();
            }, async ex =>
            {
                await AlertDialog.ShowErrorMessage(ex.ToString());
            });

            //清除历史存储数据
            _ = Task.Run(async () =>
            {
                // The discarded Task.Run is not awaited, so the page does not wait for history
                // cleanup.
                await new InitBusiness().CleanHistoryData();
            });
            //清除日志文件
            _ = Task.Run(() =>
            {
                new InitBusiness().DelLogFiles();
            });
            // Navigation is requested right after both cleanup jobs are queued, while they may
            // still be running.
            NavigationManager.NavigateTo("start");
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// The b-4tz8durnta attribute is the Blazor CSS isolation marker that applies this page's
        /// scoped styles; sequence numbers must stay unique and in order within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "loading-page");
            builder.AddAttribute(2, "b-4tz8durnta");
            builder.AddMarkupContent(3, "<object class=\"bg-svg\" type=\"image/svg+xml\" data=\"images/loading_bg.svg\" b-4tz8durnta></object>\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "loading");
            builder.AddAttribute(6, "b-4tz8durnta");
            builder.OpenComponent<BootstrapBlazor.Components.Spinner>(7);
            builder.AddAttribute(8, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(9, "Size", BootstrapBlazor.Components.Size.Large);
            builder.CloseComponent();
            builder.AddMarkupContent(10, "\n");
            builder.AddMarkupContent(11, "<span b-4tz8durnta>系统初始化中...</span>");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
