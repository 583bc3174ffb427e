/*
 * Handles the settings page actions: plain navigation, opening the data-download dialog with
 * automatic and cached download both off, checking for an upgrade, and exiting the app. Upgrade
 * asks SettingBusiness for a version object and passes it to the upgrade dialog only if it reports
 * a newer version and the user confirms; otherwise it shows an info message. Exit is refused while
 * an unfinished order with items is loaded. Otherwise, after confirmation, it logs out, saves a
 * config entry carrying the exit time, writes a log entry, and shuts down jobs, printing and the
 * app in that order.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    public partial class SettingPage : BasePage
    {
        /// <summary>
        /// Shared by overlapping Upgrade calls: it is read and set at the start of the loading
        /// action and reset only by its finallyAction.
        /// </summary>
        private bool isUpgradeChecking = false;

        private Task GoTo(string url)
        {
            NavigationManager.NavigateTo(url);
            return Task.CompletedTask;
        }

        private async Task DownloadData()
        {
            await AlertDialog.ShowDialog<DownLoadDialog, DialogResult>
            (new DialogCompOption { Title = "数据下载", Size = Size.Medium, ComponentParamters = new Dictionary<string, object?>() { { nameof(DownLoadDialog.IsAutoDownload), false }, { nameof(DownLoadDialog.IsCachedData), false } } });
        }

        private async Task Upgrade()
        {
            await InvokeInLoading(async () =>
            {
                // Guards against a second tap starting another check while one is running; the
                // flag is cleared in finallyAction, so an error or early return never leaves it
                // stuck.
                if (isUpgradeChecking) return;
                isUpgradeChecking = true;
                var version = await SettingBusiness.Instance.GetVersionObject();
                if (version.hasNew)
                {
                    var result = await AlertDialog.ShowConfirm("检查到有最新版本v" + version.versionNum + ",是否需要升级？", "升级提醒", true, true, Size.Small);
                    if (result == DialogResult.Yes)
                    {
                        // A short pause between closing the confirm dialog and opening the upgrade
                        // dialog. The version object is passed through unchanged as the dialog's
                        // Version parameter.
                        await Task.Delay(500);
                        await AlertDialog.ShowDialog<UpgradeDialog, DialogResult>(new DialogCompOption()
                        {
                            Title = "自动升级",
                            Size = Size.Medium,
                            ComponentParamters = new Dictionary<string, object?>() { { nameof(UpgradeDialog.Version), version } }
                        });
                    }
                }
                else
                {
                    await AlertDialog.ShowInfoMessage("当前已是最新版本了");
                }
            }, null, finallyAction: () =>
            {
                isUpgradeChecking = false;
                return Task.CompletedTask;
            }, "正在检测中，请稍候...");
        }

        private async Task OnExitApp()
        {
            await Invoke(async () =>
            {
                var order = OrderBusiness.Instance.LoadUnFinishedOrder();
                // Exit is blocked only when all three conditions hold: an unfinished order was
                // loaded, it has items, and its status is not 已完成. A null order or one with no
                // items lets the user exit.
                ThrowMsgExIF(order != null && !order.Items.IsNullOrEmpty() && order.OrderStatus != OrderStatus.已完成, "订单未完成，不允许退出！");
                var result = await AlertDialog.ShowConfirm("您确定要退出吗？", "操作提示", true, true, Size.Small);
                if (result == DialogResult.Yes)
                {
                    UserBusiness.Instance.Logout();
                    // The saved system_param record keeps the worker number, clears LoginTime and
                    // sets OutTime to the current formatted time. It is serialized into the
                    // business config group.
                    var param = new SystemLoginParam();
                    param.WorkerNo = BusinessConsts.Worker.No;
                    param.LoginTime = null;
                    param.OutTime = DateTimeUtil.GetNowFormat();
                    var config = BusinessDataCache.Cache.BuildConfigValue("business", "system_param", param.Serialize());
                    await SettingBusiness.Instance.SaveConfig(config);
                    var log = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[退出登录]操作";
                    LogBusiness.Instance.Write(new LogVModel { Action = LogAction.EXITSYSTEM, Module = ModuleKeyCode.MODULE_USER_LOGIN, LogInfo = log });
                    // 关闭所有任务
                    JobManager.Stop();
                    // 清除订单队列
                    PrinterQueue.Instance.Clear();
                    // 清除打印机
                    PrinterFactory.UnRegister();
                    // Quit runs last, after the jobs, the printer queue and the printer
                    // registration have been torn down.
                    App.Current.Quit();
                }
            });
        }
    }
}
