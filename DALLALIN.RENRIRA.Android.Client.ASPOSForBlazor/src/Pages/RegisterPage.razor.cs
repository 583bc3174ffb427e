/*
 * Registers a store for this device from a tenant code and a store number. Inside InvokeInLoading
 * it checks the device is online, guards that both fields are filled, calls the register API with
 * the app's version string, hands the response to UserBusiness, and then navigates to the login
 * page.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.ApplicationModel;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    public partial class RegisterPage : BasePage
    {
        [Parameter]
        public string TenantCode { get; set; }
        private string StoreNo { get; set; }

        private async Task DoRegister()
        {
            await InvokeInLoading(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(TenantCode.IsNullOrEmpty(), "请填写商家编码");
                ThrowMsgExIF(StoreNo.IsNullOrEmpty(), "请填写店铺编码");
                var api = new CommonApi();
                var registerResponse = await api.Register(TenantCode, StoreNo, "android_aspos", AppInfo.VersionString);
                // Awaited before navigating, so the login page is reached only after the register
                // response has been handed over; if Register or RegisterStore throws, the
                // navigation never runs.
                await UserBusiness.Instance.RegisterStore(registerResponse);
                NavigationManager.NavigateTo("login");
            }, null, null, "执行中，请稍后...");
        }

        private Task GoToStartPage()
        {
            NavigationManager.NavigateTo("start");
            return Task.CompletedTask;
        }
    }
}
