/*
 * Lets the user switch the cash drawer on or off and pick the receipt printer that opens it, kept
 * as two global config entries in the "cashbox" group. On load, printers are filtered to the
 * receipt ticket type, the enable flag is read, and the stored cashboxParameter JSON is parsed to
 * restore the chosen printer Id. Save writes the flag as "1" or "0" and, only when enabled, a
 * CashBoxParam holding the printer Id. Test finds the selected printer in the cache and sends the
 * open-drawer command through it, reporting the result in a dialog.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    /// <summary>
    /// 钱箱配置
    /// </summary>
    public partial class CashboxConfig : BaseComponent
    {
        /// <summary>
        /// 启用钱箱
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Choices come only from receipt printers (Ticket_Receipt), since the drawer is opened
        /// through that printer.
        /// </summary>
        private IEnumerable<SelectedItem>? printItems;

        /// <summary>
        /// Id of the selected printer; it stays empty until a stored choice is loaded or one is
        /// picked, and Test refuses to run while it is empty.
        /// </summary>
        private string printItemId = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            // The query is not materialized, so it is evaluated against the cache each time the
            // list is enumerated.
            printItems = BusinessDataCache.Cache.PrinterItems
                .Where(t => t.TicketType == PrintTicketType.Ticket_Receipt.ToString())
                .Select(t => new SelectedItem() { Text = t.Name, Value = t.Id });
            enabled = BusinessDataCache.Cache.GlobalConfigBoolValue("cashboxEnable", false);
            var paramStr = BusinessDataCache.Cache.GlobalConfigStringValue("cashboxParameter");
            if (!paramStr.IsNullOrWhiteSpace())
            {
                var model = JsonUtils.Deserialize<CashBoxParam>(paramStr);
                if (model != null)
                {
                    // Only Device is read back; ConnectType is rebuilt on every save.
                    printItemId = model.Device;
                }
            }

            await base.OnInitializedAsync();
        }

        private async Task Save()
        {
            await BusinessDataCache.Cache.SaveConfig("cashbox", "cashboxEnable", enabled ? "1" : "0");
            // When disabled, the stored parameter is left unchanged, so the previous printer shows
            // again if the drawer is re-enabled.
            if (enabled)
            {
                var paramObj = new CashBoxParam();
                paramObj.ConnectType = 1;
                paramObj.Device = printItemId;
                await BusinessDataCache.Cache.SaveConfig("cashbox", "cashboxParameter", JsonUtils.Serialize(paramObj));
            }
            await AlertDialog.ShowInfoMessage("保存成功！");
        }

        private async Task Test()
        {
            await Invoke(async () =>
            {
                if (printItemId.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("请选择打印机");
                    return;
                }
                // An Id that is no longer in the cache gets the same message as no selection at
                // all.
                var printX = BusinessDataCache.Cache.PrinterItems.Find(t => t.Id == printItemId);
                if (printX == null)
                {
                    await AlertDialog.ShowErrorMessage("请选择打印机");
                    return;
                }
                // Item1 is the success flag and Item2 the message shown on failure.
                var ret = await PrintHelper.OpenCashBoxByPrinter(printX, null);
                if (ret != null && ret.Item1)
                {
                    await AlertDialog.ShowInfoMessage("已发送开钱箱指令，请查看钱箱是否打开");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage(ret?.Item2);
                }
            });
        }
    }
}
