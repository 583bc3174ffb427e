/*
 * Activates the device. DoRegister runs inside a loading overlay, checks connectivity and both
 * codes, and registers them with the server through CommonApi. It then stores the returned store
 * data locally through UserBusiness, and only after that goes to the login page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.ApplicationModel;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages
{
    /// <summary>
    /// 设备激活：未注册商户时 DefaultPage 跳转到这里
    /// </summary>
    public partial class RegisterPage : BasePage
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Parameter]
        public string TenantCode { get; set; }

        private string StoreNo { get; set; }

        private async Task DoRegister()
        {
            await InvokeInLoading(async () =>
            {
                CheckOnline();
                // When a code is null or empty, these checks throw with their prompt text before
                // any request is sent.
                ThrowMsgExIF(TenantCode.IsNullOrEmpty(), "请填写商家编码");
                ThrowMsgExIF(StoreNo.IsNullOrEmpty(), "请填写店铺编码");
                var registerResponse = await new CommonApi().Register(TenantCode, StoreNo, BusinessConsts.CurrentTerminalType, AppInfo.VersionString);
                // 本地登记门店成功后才进入登录页
                await UserBusiness.Instance.RegisterStore(registerResponse);
                NavigationManager.NavigateTo("login");
            }, null, null, "执行中，请稍后...");
        }
    }
}
