/*
 * Configures the customer-facing serial display: device path, baud rate, and whether it shows the
 * unit price or the total. On load, tty device paths come from DeviceManager, and the stored
 * guestshowParameter JSON restores baud, port and display mode. Save and Test both build a
 * GuestShowItem whose Parameter starts from the first cached device's Param JSON, with baud and
 * port overridden by the page's values. Save persists under the "guestshow" group and then
 * refreshes the shared display instance. Test drives a temporary instance built from the unsaved
 * values and refreshes afterward.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    /// <summary>
    /// 屏显配置
    /// </summary>
    public partial class GuestShowConfig : BaseComponent
    {
        /// <summary>
        /// 启用LCD/LED客显
        /// </summary>
        private bool enabled;

        /// <summary>
        /// 设备列表
        /// </summary>
        private IEnumerable<SelectedItem>? serialDeviceList;

        /// <summary>
        /// 波特率
        /// </summary>
        private string baudRate = "2400";

        /// <summary>
        /// 设备路径
        /// </summary>
        private string? devicePath;

        /// <summary>
        /// Mode is kept as display text and compared by text: "商品单价" maps to 1 and
        /// CustomerDisplayType.Price, and any other value maps to 2 and TotalAmount.
        /// </summary>
        private string displayType = "商品单价";

        protected override async Task OnInitializedAsync()
        {
            var deviceList = await DeviceManager.GetTtyDevicesPath();
            serialDeviceList = deviceList.Select(t => new SelectedItem() { Text = t, Value = t });
            enabled = BusinessDataCache.Cache.GlobalConfigBoolValue("guestshowEnable", false);
            var paramStr = BusinessDataCache.Cache.GlobalConfigStringValue("guestshowParameter");
            if (!paramStr.IsNullOrWhiteSpace())
            {
                var model = JsonUtils.Deserialize<GuestShowItem>(paramStr);
                if (model != null)
                {
                    baudRate = model.Parameter.Baud.ToStr();
                    devicePath = model.Port;
                    // Any stored value other than 1, including 0, selects the total-amount label.
                    if (model.DisplayType == 1)
                    {
                        displayType = "商品单价";
                    }
                    else
                    {
                        displayType = "合计金额";
                    }
                }
            }
            await base.OnInitializedAsync();
        }

        private async Task Save()
        {
            await BusinessDataCache.Cache.SaveConfig("guestshow", "guestshowEnable", enabled ? "1" : "0");
            if (enabled)
            {
                GuestShowItem realModel = new GuestShowItem();
                // Settings other than baud, such as stop and data bits, come from the first cached
                // device rather than from this page.
                realModel.Parameter = JsonUtils.Deserialize<GuestShowParameter>(BusinessDataCache.Cache.GuestShowDevices.FirstOrDefault().Param);
                // The baud text is converted back to an int, with 2400 passed as the fallback
                // value.
                realModel.Parameter.Baud = baudRate.ToInt(2400);
                realModel.Port = devicePath;
                realModel.DisplayType= displayType== "商品单价"?1:2;
                await BusinessDataCache.Cache.SaveConfig("guestshow", "guestshowParameter", JsonUtils.Serialize(realModel));
            }
            await AlertDialog.ShowInfoMessage("保存成功！");
            // Refreshing after the save lets the shared display instance pick up the new port and
            // baud.
            GuestShowUtils.RefreshInstance();
        }

        private async Task Test()
        {
            await InvokeInLoading(async () =>
            {
                var parm = JsonUtils.Deserialize<GuestShowParameter>(BusinessDataCache.Cache.GuestShowDevices.FirstOrDefault().Param);
                GuestShowItem realModel = new GuestShowItem();
                realModel.Parameter = parm;
                realModel.Parameter.Baud = baudRate.ToInt(2400);
                realModel.Port = devicePath;
                realModel.DisplayType = displayType == "商品单价" ? 1 : 2;
                // Sends the sample amount "100.00" in the chosen mode, so the settings can be
                // checked before they are saved.
                await GuestShowUtils.GetTempInstance(devicePath, baudRate.ToInt(2400), parm.StopNum.ToString(), parm.DataNum, realModel)
                .DisplayData(displayType == "商品单价" ? CustomerDisplayType.Price : CustomerDisplayType.TotalAmount, "100.00");
                // 重新加载显示器配置
                GuestShowUtils.RefreshInstance();
            }, loadingMsg: "执行中，请稍后...");
        }
    }
}
