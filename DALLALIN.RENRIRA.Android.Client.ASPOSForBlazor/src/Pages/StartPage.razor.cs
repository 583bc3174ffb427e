/*
 * Drives the self-service start screen: starting a sale, member login, scanning a worker QR code,
 * and a hidden corner that script code uses to reach registration or staff login. On
 * initialization, the page stores itself in a static field so that the static JS-invokable method
 * can reach the live page. It goes straight to shopping when a logged-in worker has an unfinished
 * order for the same tenant, store, store number and POS. Each action first passes IsCanOpr, and
 * the sale actions pass IsCanSale, before an order is created or the page navigates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    [Route("/start")]
    public class StartPage: BaseOrderPage
    {
        private const string CssScope = "b-py3z0t54as";
        MemberBusiness? MemberBusiness { get; set; } = MemberBusiness.Instance;
        [Inject] BusinessDataService? BusinessDataService { get; set; }
        [Inject] QrCodeService? QrCodeService { get; set; }
        /// <summary>
        /// Holds the most recently initialized StartPage, which is what GoToSettingPageStatic calls
        /// into. It stays null until a page has initialized.
        /// </summary>
        private static StartPage self;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Called only on the first render, when the login-entrance element written by
                // BuildRenderTree already exists in the page.
                await JSRuntime.InvokeVoidAsync("initLoginEntrance");
            }
        }
        protected override async Task OnInitializedAsync()
        {
            self = this;
            if (BusinessConsts.Worker != null)
            {
                var unfinished = orderBusiness.LoadUnFinishedOrder();
                // The unfinished order counts only if it has items and all four identifiers match
                // the current session. An order saved under another POS, store or tenant is left
                // alone, and the start page shows normally.
                if (unfinished != null && !unfinished.Items.IsNullOrEmpty() && unfinished.StoreId == BusinessConsts.StoreId
                    && unfinished.StoreNo == BusinessConsts.StoreNo && unfinished.PosNo == BusinessConsts.PosNo 
                    && unfinished.TenantId == BusinessConsts.TenantId)
                {
                    NavigationManager.NavigateTo("shopping");
                }
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Static because the script calls it without an object reference. If no page has
        /// initialized, the call does nothing.
        /// </summary>
        [JSInvokable]
        public static async Task GoToSettingPageStatic()
        {
            if (self != null)
            {
                await self.GoToSettingPage();
            }
        }
        public async Task GoToSettingPage()
        {
            if(await IsCanOpr())
            {
                if (!await BusinessDataService.IsRegister())
                {
                    NavigationManager.NavigateTo("register");
                }
                else
                {
                    NavigationManager.NavigateTo("login");
                }
            }
        }
        private async Task OnScanCallback(string inputVal)
        {
            await InvokeInLoading(async () =>
            {
                // Empty or blank scans are dropped silently. Only input with the "renrira:"
                // prefix that resolves to a worker code is acted on, and any other scan is
                // ignored.
                if (inputVal.IsNullOrWhiteSpace())
                {
                    return;
                }
                // Trimming before the prefix check lets a code with leading or trailing spaces
                // still match.
                inputVal = inputVal.Trim();
                if (inputVal.StartsWith("renrira:"))
                {
                    QrCodeVModel resolved = QrCodeService.Resolve(inputVal);
                    // A null resolution and a code that isn't a worker code both fall through with
                    // no action.
                    if (resolved?.IsWorkerCode == true)
                    {
                        await ActiveOrLogin(resolved.TenantCode, resolved.WorkerNo);
                    }
                }
            });
        }
        /// <summary>
        /// Routes to registration or login, carrying the scanned value in the path when there is
        /// one. For example, an unregistered device with tenantId A01 goes to register/A01, a
        /// registered one with workerNo 007 goes to login/007, and an empty value gives the bare
        /// route.
        /// </summary>
        private async Task ActiveOrLogin(string tenantId = "", string workerNo = "")
        {
            if (await IsCanOpr())
            {
                if (!await BusinessDataService.IsRegister())
                {
                    if (tenantId.IsNullOrEmpty())
                    {
                        NavigationManager.NavigateTo("register");
                    }
                    else
                    {
                        NavigationManager.NavigateTo("register/" + tenantId);
                    }
                }
                else
                {
                    if (workerNo.IsNullOrEmpty())
                    {
                        NavigationManager.NavigateTo("login");
                    }
                    else
                    {
                        NavigationManager.NavigateTo("login/" + workerNo);
                    }
                }
            }
        }
        private async Task GoShopping()
        {
            if (await IsCanSale())
            {
                await InvokeInLoading(async () =>
                {
                    // The order is built inside the loading wrapper, with its trade number if one
                    // was issued. Navigation to shopping follows once the wrapper completes.
                    return await WithTradeNo(orderBusiness.NewOrderObject());
                });

                NavigationManager.NavigateTo("shopping");
            }
        }
        /// <summary>
        /// 新订单取本机交易流水号（收银台同样在新建订单后取号）
        /// </summary>
        private async Task<OrderObject> WithTradeNo(OrderObject order)
        {
            var tradeNo = await orderBusiness.CreateOrderTradeNo(4, true);
            // Item3 is taken as the trade number only when Item1 is true. Otherwise the order is
            // returned without a trade number.
            if (tradeNo.Item1) order.TradeNo = tradeNo.Item3;
            return order;
        }
        private async Task MemberLogin()
        {
            if (await IsCanSale())
            {
                // The keypad dialog gets a placeholder and an OnSubmit delegate. Each submitted
                // value is handled by DoMemberLogin, and its bool goes back to the dialog.
                await AlertDialog.ShowDialog<IntNoKeyboardDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
                {
                    Title = "会员登录",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        {"PlaceHolder","支持手输、扫电子会员码"},
                        { nameof(IntNoKeyboardDialog.OnSubmit), new Func<string,Task<bool>>(async val =>
                            {
                                return await DoMemberLogin(val);
                            }) }
                    }
                });
            }
        }
        private async Task<bool> DoMemberLogin(string val)
        {
            // The steps run in order: reject empty input, look up the member, require a default
            // card, then create the member's order with a trade number. Navigation and true follow
            // only when the wrapper returns an order, and a null result returns false and stays on
            // this page.
            if (await InvokeInLoading(async () =>
            {
                ThrowMsgExIF(val.IsNullOrEmpty(), "请输入电子会员码");
                Member member = await MemberBusiness.GetMember(val, true);
                ThrowMsgExIF(member.DefaultCard == null, "当前会员没有卡");
                return await WithTradeNo(orderBusiness.NewOrderObject(member));
            }) != null)
            {
                NavigationManager.NavigateTo("shopping");
                return true;
            }
            else
            {
                return false;
            }
        }
        private async Task<bool> IsCanSale()
        {
            // The && short-circuits, so the worker and POS status checks run only after the online
            // check passes. The lambda only runs checks, so the bool comes from how Invoke judges
            // that run.
            return
                await IsCanOpr()
                && await Invoke(() =>
                    {
                        ThrowMsgExIF(BusinessConsts.Worker == null, "系统未登录，不能自助购物");
                        ThrowMsgExIF(!BusinessConsts.PosStatus, "终端已经停用或未启用");
                        return Task.CompletedTask;
                    });
        }
        private async Task<bool> IsCanOpr()
        {
            return await Invoke(() =>
            {
                CheckOnline();
                return Task.CompletedTask;
            });
        }
        private Task Test()
        {
            return Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "start-container");
            builder.AddAttribute(2, CssScope);
            // The transparent square in the top-left corner sits above the background image
            // through its z-index. It has no visible content and carries the login-entrance id,
            // which matches the name of the script function called on first render.
            builder.AddMarkupContent(3, "<div id=\"login-entrance\" style=\"width: 7.5rem; height: 7.5rem; background-color: transparent; position: absolute; top: 0; left: 0; z-index: 10;\" b-py3z0t54as></div>\r\n    <img class=\"start-image\" src=\"images/home_bg.png\" style=\"width:100vw\" b-py3z0t54as>\r\n    ");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "start-btns");
            builder.AddAttribute(6, CssScope);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(7);
            builder.AddAttribute(8, "Text", "开始购物");
            builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoShopping));
            builder.AddAttribute(10, "IsAsync", true);
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(11);
            builder.AddAttribute(12, "Text", "我是会员");
            builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MemberLogin));
            builder.AddAttribute(14, "IsAsync", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(15, "<div class=\"start-footer\" b-py3z0t54as><img class=\"logo\" src=\"images/logo.png\" b-py3z0t54as></div>");
            builder.CloseElement();
            // The scan input sits outside the start-container div, and each scanned string goes to
            // OnScanCallback.
            builder.OpenComponent<ScanInputComp>(16);
            builder.AddAttribute(17, "OnScanCallback", EventCallback.Factory.Create<string>(this, OnScanCallback));
            builder.CloseComponent();
        }
    }
}
