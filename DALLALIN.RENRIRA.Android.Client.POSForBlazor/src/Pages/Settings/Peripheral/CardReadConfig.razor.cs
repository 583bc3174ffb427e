/*
 * Lets the user configure the card reader. On load it lists tty device paths as port choices and
 * fills the form from the cached global config: an enable flag and a JSON parameter object. Save
 * writes both back under the "cardread" group. Test saves first, then asks the factory for a
 * reader API, tries to connect on the chosen port and baud, and shows either success or the
 * returned error text.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.CardOperateApi;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    /// <summary>
    /// 会员卡读卡器配置（cardreadEnable / cardreadParameter，CardDeviceFactory 按它创建读卡器）
    /// </summary>
    public partial class CardReadConfig : BaseComponent
    {
        private bool enabled;
        private string brand = CardReadBrandEnum.None.ToString();
        private string port;
        private string baud = "9600";
        /// <summary>
        /// The options are the enum names, so whatever is picked parses back with Enum.Parse in
        /// Save.
        /// </summary>
        private IEnumerable<SelectedItem> brands = Enum.GetNames(typeof(CardReadBrandEnum)).Select(t => new SelectedItem(t, t));
        private IEnumerable<SelectedItem> ports = new List<SelectedItem>();
        private IEnumerable<SelectedItem> bauds = new[] { "9600", "19200", "38400", "57600", "115200" }.Select(t => new SelectedItem(t, t));

        protected override async Task OnInitializedAsync()
        {
            ports = (await DeviceManager.GetTtyDevicesPath()).Select(t => new SelectedItem(t, t));
            enabled = BusinessDataCache.Cache.GlobalConfigBoolValue("cardreadEnable", false);
            // With no stored parameters the defaults stay: brand None, baud 9600 and no port.
            var paramStr = BusinessDataCache.Cache.GlobalConfigStringValue("cardreadParameter");
            if (!paramStr.IsNullOrWhiteSpace())
            {
                var item = JsonUtils.Deserialize<CardReadItem>(paramStr);
                if (item != null)
                {
                    brand = item.Name.ToString();
                    port = item.Port;
                    baud = item.Baud.ToStr();
                }
            }
            await base.OnInitializedAsync();
        }

        private async Task Save()
        {
            // The flag is stored as "1" or "0", and on load it is read as a boolean with false as
            // the fallback.
            await BusinessDataCache.Cache.SaveConfig("cardread", "cardreadEnable", enabled ? "1" : "0");
            var item = new CardReadItem
            {
                Name = Enum.Parse<CardReadBrandEnum>(brand),
                Port = port,
                Baud = baud.ToInt(9600)
            };
            await BusinessDataCache.Cache.SaveConfig("cardread", "cardreadParameter", JsonUtils.Serialize(item));
            await AlertDialog.ShowInfoMessage("保存成功！");
        }

        private async Task Test()
        {
            await Invoke(async () =>
            {
                // Saving first keeps the stored settings equal to what is tested, and Save shows
                // its own message before the test result.
                await Save();
                var api = CardDeviceFactory.GetCardDeviceApi();
                var result = api.TestConnect(MHCardOperateApi.TransPort2MH(port), baud.ToInt(9600));
                // Item1 tells whether the connection succeeded; on failure Item2 is shown as the
                // error text.
                if (result.Item1)
                    await AlertDialog.ShowInfoMessage("读卡器连接成功");
                else
                    await AlertDialog.ShowErrorMessage(result.Item2);
            });
        }
    }
}
