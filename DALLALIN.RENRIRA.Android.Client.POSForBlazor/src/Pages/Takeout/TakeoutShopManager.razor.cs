/*
 * A Blazor page panel for a takeout shop that shows the store name, serving hours, whether the
 * shop is open, and buttons to switch business status and auto-accept. OnInitializedAsync calls
 * RefreshWeidianUi, which reads the auto-accept setting from the config cache and the shop info
 * from TakeoutApi into four fields. BuildRenderTree draws only from those fields. The status
 * button sends the flipped status to the server and then reloads through RefreshWeidianUi. The
 * auto-accept button flips its field locally and saves it as config.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout
{
    public class TakeoutShopManager:BaseComponent
    {
        /// <summary>
        /// Stays empty until a load finds mallStoreFlag 1; then it holds "start-end", e.g.
        /// MallStart "09:00" and MallEnd "21:00" give "09:00-21:00".
        /// </summary>
        private string servingTime=string.Empty;
        /// <summary>
        /// -1 means not loaded yet. Rendering treats every value but 1 as not open or not enabled,
        /// so before loading the panel shows the not-enabled label and no buttons.
        /// </summary>
        private int mallBusinessFlag=-1;
        private int mallStoreFlag=-1;
        /// <summary>
        /// Mirrors the weidian_confirm_auto config value: filled by RefreshWeidianUi and saved back
        /// by OnAutoReceiveClick.
        /// </summary>
        private bool autoConfirm=false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Isolation attribute added to each element so scoped styles apply; the literal markup
            // strings carry the same attribute inline.
            const string scope = "b-bsy9rb0rj1";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "takeout");
            builder.AddAttribute(2, scope);
            builder.AddMarkupContent(3, "<div class=\"f-c\" style=\"font-size: var(--rem20);font-weight: 700;padding-top:0.375rem;\" b-bsy9rb0rj1>\r\n        微商店\r\n    </div>\r\n    ");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "f-c");
            builder.AddAttribute(6, scope);
            builder.AddContent(7, BusinessConsts.StoreName);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n    ");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "f-c");
            builder.AddAttribute(11, scope);
            builder.AddContent(12, servingTime);
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "f-c");
            builder.AddAttribute(16, scope);
            // Store flag 1 with business flag 1 shows the open label, store flag 1 with any other
            // business flag shows the resting label, and any other store flag shows the
            // not-enabled label.
            if (mallStoreFlag == 1)
            {
                if (mallBusinessFlag == 1)
                {
                    builder.AddMarkupContent(17, "<span class=\"select\">正在营业</span>\r\n");
                }
                else
                {
                    builder.AddMarkupContent(18, "<span class=\"stop\">门店休息</span>\r\n");
                }
            }
            else
            {
                builder.AddMarkupContent(19, "<span class=\"stop\">未开通</span>\r\n");
            }
            builder.CloseElement();

            // The auto-accept label and the status button appear only for an enabled store.
            if (mallStoreFlag == 1)
            {
                if (autoConfirm)
                {
                    builder.AddMarkupContent(20, "<div class=\"f-c select\" b-bsy9rb0rj1>\r\n                已开启自动接单\r\n            </div>");
                }
                else
                {
                    builder.AddMarkupContent(21, "<div class=\"f-c stop\" b-bsy9rb0rj1>\r\n                未开启自动接单\r\n            </div>");
                }

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "f-c");
                builder.AddAttribute(24, scope);
                builder.OpenComponent<Button>(25);
                builder.AddAttribute(26, "style", "width:90%");
                builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSettingBranchStatusClick));
                builder.AddAttribute(28, "IsAsync", true);
                builder.AddAttribute(29, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(30, mallBusinessFlag == 1 ? "设置休息" : "设置营业")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // This wrapper div is always emitted, even empty when the store is not enabled.
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "f-c");
            builder.AddAttribute(33, scope);
            if (mallStoreFlag == 1)
            {
                builder.OpenComponent<Button>(34);
                builder.AddAttribute(35, "style", "width:90%");
                builder.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAutoReceiveClick));
                builder.AddAttribute(37, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(38, autoConfirm ? "关闭自动接单" : "开启自动接单")));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        
        protected override async Task OnInitializedAsync()
        {
            // The shop info is loaded before base initialization so the first real render has the
            // fetched values.
            await RefreshWeidianUi();
            await base.OnInitializedAsync();
        }

        private async Task RefreshWeidianUi(){
            await base.Invoke(async () => {
                // Read before the API call, so autoConfirm is set even when the shop list comes
                // back empty.
                autoConfirm = BusinessDataCache.Cache.GlobalConfigBoolValue("weidian_confirm_auto");

                var res = await new TakeoutApi().WeiDianPoiInfo();
                // A null or empty list leaves the flags and servingTime as they were.
                if(!res.ListData.IsNullOrEmpty()){
                    var store =res.ListData;
                    string? startTime="";
                    string? endTime="";
                    // Each item overwrites the same fields, so with several items the last one's
                    // flags and hours are shown.
                    foreach (var item in store)
                    {
                        mallBusinessFlag=item.MallBusinessFlag;
                        mallStoreFlag=item.MallStroeFlag;
                        startTime=item.MallStart;
                        endTime=item.MallEnd;
                    }

                    if( mallStoreFlag == 1){
                        servingTime=$"{startTime}-{endTime}";
                    }
                }
            });
        }

        /// <summary>
        /// Flips the local field first and then saves "1" or "0" under the "waimai" group; the
        /// value is not read back afterwards.
        /// </summary>
        private Task OnAutoReceiveClick()
        {
            autoConfirm= !autoConfirm;

            var config = BusinessDataCache.Cache.BuildConfigValue("waimai","weidian_confirm_auto",autoConfirm?"1":"0");
            SettingBusiness.Instance.SaveConfig(config);

            return Task.CompletedTask;
        }

        private async Task OnSettingBranchStatusClick()
        {
            await base.Invoke(async () => {
                // Business flag 1 sends 0, any other value (including -1) sends 1.
                var statusvalue=mallBusinessFlag == 1?0:1;
                await new TakeoutApi().WeiDianPoiUpdate(statusvalue);
                // The button that calls this is only rendered when mallStoreFlag is 1, after the
                // shop info has loaded.
            });
            // The shown status is read back from the server instead of being flipped locally.
            await RefreshWeidianUi();
        }

    }
}
