/*
 * Settings page for the secondary display. On init it reads an enable flag and a JSON parameter
 * object from the cached global config, then loads advert pictures. Submit writes Config rows
 * under the vicescreen group, shows a message, and only then shows or hides the display through
 * the SecondaryDisplayManager resolved from the MAUI service container.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    public partial class ViceScreenConfig : BaseComponent
    {
        private bool Enabled { get; set; } = false;

        /// <summary>
        /// Defaults kept when no stored parameter string exists: a carousel interval of 3, the
        /// SystemFont.大字 font, and no product image or caption.
        /// </summary>
        ViceSettingParam Setting { get; set; } = new ViceSettingParam
        {
            PicLunboInterval = 3,
            Font = SystemFont.大字,
            ShowProductImage = false,
            ShowCaption = false,
        };

        List<AdvertPicture> Pictures { get; set; } = new List<AdvertPicture>();


        /// <summary>
        /// Settings load before pictures; LoadSetting finishes synchronously.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadSetting();
            await LoadAdImg();
        }

        async Task LoadAdImg()
        {
            // Keeps only rows with IsEnable 1 and IsDelete 0, sorted ascending by OrderNo.
            var query = (await SettingBusiness.Instance.Query<AdvertPicture>(o => o.IsEnable == 1 && o.IsDelete == 0)).OrderBy(o => o.OrderNo).ToList();

            Pictures = query;
        }

        /// <summary>
        /// A stored parameter string replaces the defaults wholesale rather than merging; any
        /// enable value other than exactly "1", including a missing one, leaves Enabled false.
        /// </summary>
        Task LoadSetting()
        {
            var setting = BusinessDataCache.Cache.GlobalConfigStringValue("vicescreenParameter");

            if (!string.IsNullOrEmpty(setting))
            {
                Setting = JsonUtils.Deserialize<ViceSettingParam>(setting);
            }

            var ena = BusinessDataCache.Cache.GlobalConfigStringValue("vicescreenEnable");

            Enabled = ena == "1";

            return Task.CompletedTask;
        }

        async Task Submit()
        {
            await Invoke(async () =>
            {
                var configs = new List<Config>();
                // Enabled saves both the serialized Setting and flag "1"; disabled writes only
                // flag "0", so edits to Setting are not part of that save.
                if (Enabled)
                {
                    // Every row takes a new id from SnowFlakeUtil.GetIdStr and the current
                    // BusinessConsts.TenantId.
                    var config1 = new Config()
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        Group = "vicescreen",
                        TenantId = BusinessConsts.TenantId,
                        Keys = "vicescreenParameter",
                        Values = JsonUtils.Serialize(Setting),
                    };

                    configs.Add(config1);

                    var config = new Config()
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        Group = "vicescreen",
                        TenantId = BusinessConsts.TenantId,
                        Keys = "vicescreenEnable",
                        Values = "1",
                    };

                    configs.Add(config);
                }
                else
                {
                    var config = new Config()
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        Group = "vicescreen",
                        TenantId = BusinessConsts.TenantId,
                        Keys = "vicescreenEnable",
                        Values = "0",
                    };

                    configs.Add(config);
                }


                // Saving is awaited before the success message and before the display is touched,
                // so the display changes only after SaveConfig completes.
                await SettingBusiness.Instance.SaveConfig(configs, "vicescreen");

                await AlertDialog.ShowInfoMessage("保存成功");

                if (Enabled)
                {
                    // If Show returns false, a "secondary:setting" message with a null payload is
                    // sent on EventsManager.MsgEvent instead.
                    if (!MauiApplication.Current.Services.GetRequiredService<SecondaryDisplayManager>().Show())
                    {
                        EventsManager.MsgEvent.Send("secondary:setting", null);
                    }
                }
                else
                {
                    MauiApplication.Current.Services.GetRequiredService<SecondaryDisplayManager>().Hide();
                }

            });
        }
    }
}
