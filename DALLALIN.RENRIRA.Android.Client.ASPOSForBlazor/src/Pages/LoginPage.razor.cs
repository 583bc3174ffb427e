/*
 * Login page, with an optional user name taken from the route. On initialization, if the user is
 * not logged in, the cached Authc and StoreInfo data are refreshed and the visit is marked as a
 * first login. The store text and tenant code come either from BusinessConsts.Store or from the
 * separate StoreNo, StoreName and TenantId values. On a first login a download dialog opens, set
 * to download and cache data automatically. The login button stays disabled until that dialog
 * closes. Otherwise the button is enabled at once. DoLogin checks the inputs, logs in, loads local
 * orders on a first login and goes to "setting".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Size = BootstrapBlazor.Components.Size;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    [Route("/login/{userName?}")]
    public class LoginPage : BasePage
    {
        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// Filled from the route segment when one is given, then overwritten by the bound user name
        /// input.
        /// </summary>
        [Parameter]
        public string UserName { get; set; }
        private string StoreInfo { get; set; }
        private string TenantCode { get; set; }
        private string Password { get; set; }

        /// <summary>
        /// Set only when the service reports no current login. It decides whether the download
        /// dialog opens and whether DoLogin loads local orders.
        /// </summary>
        private bool IsFirstLogin { get; set; }
        /// <summary>
        /// Drives the login button through IsDisabled = !IsLoadData, so it is false while the
        /// first-login data download is pending.
        /// </summary>
        private bool IsLoadData { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Both caches are refreshed before the store fields below are read.
            if (!await BusinessDataService.IsLogin())
            {
                await BusinessDataCache.Cache.UpdateCache<Model.Authc>();
                await BusinessDataCache.Cache.UpdateCache<Model.StoreInfo>();

                IsFirstLogin = true;
            }
            // Without a Store object the text is built from two values: for example StoreNo "001"
            // and StoreName "Main" display as "001-Main".
            if (BusinessConsts.Store == null)
            {
                StoreInfo = $"{BusinessConsts.StoreNo}-{BusinessConsts.StoreName}";
                TenantCode = BusinessConsts.TenantId;
            }
            else
            {
                StoreInfo = BusinessConsts.Store.DisplayName;
                TenantCode = BusinessConsts.Store.TenantId;
            }

            if (IsFirstLogin)
            {
                // IsLoadData is set only in OnCloseAsync, so the button enables when the dialog
                // closes. StateHasChanged re-renders the button from inside that callback.
                await AlertDialog.ShowDialog<DownLoadDialog, BootstrapBlazor.Components.DialogResult>(
                new DialogCompOption()
                {
                    Title = "数据下载",
                    Size = Size.Large,
                    ShowHeaderCloseButton = false,
                    OnCloseAsync = () =>
                    {
                        IsLoadData = true;
                        StateHasChanged();
                        return Task.CompletedTask;
                    },
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        { nameof(DownLoadDialog.IsAutoDownload), true},
                        { nameof(DownLoadDialog.IsCachedData), true}
                    }
                });
            }
            else
            {
                // A returning user skips the download, so the button is usable on the first
                // render.
                IsLoadData = true;
            }
            await base.OnInitializedAsync();
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            return base.OnAfterRenderAsync(firstRender);
        }
        /// <summary>
        /// Connectivity, tenant code, user name and password are checked before the login call. The
        /// navigation at the end runs only if every awaited step completes without throwing.
        /// </summary>
        private async Task DoLogin()
        {
            await InvokeInLoading(async () =>
            {
                this.CheckOnline();
                ThrowMsgExIF(StringExtend.IsNullOrEmpty(TenantCode), "设备还未注册");
                ThrowMsgExIF(StringExtend.IsNullOrEmpty(UserName), "请填写用户名");
                ThrowMsgExIF(StringExtend.IsNullOrEmpty(Password), "请填写密码");
                await UserBusiness.Instance.Login(UserName, Password, false);

                // On a first login, local orders are loaded only after a successful login call.
                if (IsFirstLogin)
                {
                    await OrderBusiness.Instance.LoadLocalOrder();
                }
                // Reached only after the login and any order load finish without an exception.
                NavigationManager.NavigateTo("setting");
            });
        }

        private Task GoToStartPage()
        {
            NavigationManager.NavigateTo("start");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Renders the logo header, read-only store and tenant lines, bound user name and password
        /// inputs, the login button and a link back to the start page.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "login-container");
            builder.AddAttribute(2, "b-xsosf10tzh");
            builder.AddMarkupContent(3, "<div class=\"login-header\" b-xsosf10tzh><img class=\"login-logo\" src=\"images/logo.png\" b-xsosf10tzh></div>\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "login-form");
            builder.AddAttribute(6, "b-xsosf10tzh");

            //门店信息
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "form-item");
            builder.AddAttribute(9, "b-xsosf10tzh");
            builder.AddMarkupContent(10, "<img class=\"icon\" src=\"images/login_storename_icon.png\" b-xsosf10tzh>\n");
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "b-xsosf10tzh");
            builder.AddContent(13, StoreInfo);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n");

            //租户编码
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "form-item");
            builder.AddAttribute(17, "b-xsosf10tzh");
            builder.AddMarkupContent(18, "<img class=\"icon\" src=\"images/login_tenantcode_icon.png\" b-xsosf10tzh>\n");
            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "b-xsosf10tzh");
            builder.AddContent(21, TenantCode);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n");

            //用户名
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "form-item");
            builder.AddAttribute(25, "b-xsosf10tzh");
            builder.AddMarkupContent(26, "<img class=\"icon\" src=\"images/login_username_icon.png\" b-xsosf10tzh>\n");
            // The input is typed "number", so the user name field accepts numeric entry; Value,
            // ValueChanged and ValueExpression together give two-way binding to UserName.
            builder.OpenComponent<BootstrapBlazor.Components.BootstrapInput<string>>(27);
            builder.AddAttribute(28, "PlaceHolder", "请输入用户名");
            builder.AddAttribute(29, "ShowLabel", (object)(bool?)false);
            builder.AddAttribute(30, "type", "number");
            builder.AddAttribute(31, "IsTrim", true);
            builder.AddAttribute(32, "Value", UserName);
            builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UserName = value));
            builder.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => UserName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(35, "\n");

            //密码
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "form-item");
            builder.AddAttribute(38, "b-xsosf10tzh");
            builder.AddMarkupContent(39, "<img class=\"icon\" src=\"images/login_password.png\" b-xsosf10tzh>\n");
            // The password is bound to Password in the same three-attribute pattern and is trimmed
            // like the user name.
            builder.OpenComponent<BootstrapBlazor.Components.BootstrapPassword>(40);
            builder.AddAttribute(41, "PlaceHolder", "请输入密码");
            builder.AddAttribute(42, "ShowLabel", (object)(bool?)false);
            builder.AddAttribute(43, "IsTrim", true);
            builder.AddAttribute(44, "Value", Password);
            builder.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Password = value));
            builder.AddAttribute(46, "ValueExpression", (Expression<Func<string>>)(() => Password));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(47, "\n");

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "login-footer");
            builder.AddAttribute(50, "b-xsosf10tzh");
            builder.OpenComponent<BootstrapBlazor.Components.Button>(51);
            builder.AddAttribute(52, "class", "login-btn");
            builder.AddAttribute(53, "Text", "登录");
            builder.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoLogin));
            builder.AddAttribute(55, "IsAsync", true);
            // The button stays disabled until IsLoadData becomes true, either immediately or when
            // the download dialog closes.
            builder.AddAttribute(56, "IsDisabled", !IsLoadData);
            builder.CloseComponent();
            builder.AddMarkupContent(57, "\n");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "login-switch");
            // A div is used as a link, and tabindex lets it receive focus.
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToStartPage));
            builder.AddAttribute(61, "tabindex", "1");
            builder.AddAttribute(62, "b-xsosf10tzh");
            builder.AddMarkupContent(63, "切换到首页");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
