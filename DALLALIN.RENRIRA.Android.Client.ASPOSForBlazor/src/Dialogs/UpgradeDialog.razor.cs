/*
 * Downloads the new version's file while showing progress, then asks to install it. Progress
 * arrives through a callback as a count and a total, and is turned into a percentage. The dialog
 * re-renders at most about every 1.5 seconds. isDownloading is cleared by the last delegate given
 * to Invoke.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

#pragma warning disable 1591

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs
{
    public partial class UpgradeDialog : BaseDialog<DialogResult>
    {
        private int progressPrec = 0;

        [Parameter]
        public VersionObject Version { get; set; } = default!;

        [Inject]
        private BusinessDataService businessDataService { get; set; } = default!;

        private bool isDownloading = true;

        private string errMsg = string.Empty;

        private DateTime lastChangeStateTime = DateTime.Now;

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            this.isDownloading = true;

            await this.Invoke(async () =>
            {
                await UpgradeService.DownloadFileAsync(this.Version.uploadFile, (c, a) =>
                {
                    // A total of zero or less leaves the progress unchanged and avoids dividing by
                    // zero. With 512 of 2048 received, the percentage is 25.
                    if (a > 0)
                    {
                        progressPrec = (int)((decimal)c / 1M / (decimal)a * 100);

                        //!进度值变化！要刷新整个弹出对话框！否则进度不靠谱！！！
                        if ((DateTime.Now - this.lastChangeStateTime).TotalSeconds > 1.5)
                        {
                            this.StateHasChanged();
                            this.lastChangeStateTime = DateTime.Now;
                        }
                    }
                });

                //提示安装
                UpgradeService.InstallNewVersion();
            },
            null,
            () =>
            {
                this.isDownloading = false;
                return Task.CompletedTask;
            });

            await base.OnInitializedAsync();
        }
    }
}
