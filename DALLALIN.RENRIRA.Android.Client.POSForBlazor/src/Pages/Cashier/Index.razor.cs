/*
 * A cashier checkout page component at the /index route that runs the sales screen for one order.
 * On initialization it loads the sellable product list, filtered and sorted by the product display
 * settings. It subscribes its message handlers and restores an unfinished order if that order
 * belongs to the current store, POS and tenant. It then prepares the current order, starts the
 * weighing engine and the AI scale, and binds scan keys. Message handlers marshal their work onto
 * the component's render context through InvokeAsync, and Dispose removes the same listeners and
 * shuts down the engine, scan binding and timer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using System.Collections.Generic;
using System.Runtime.Intrinsics.Arm;
using System.Net.Http.Json;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    [Route("/index")]
    public partial class Index : BasePage, IDisposable
    {
        private bool _scaningFlag = false;
        private List<ProductExt> products;
        private List<ProductExt> allProducts;
        private OrderObject orderObject;
        private OrderItem selectedOrderItem;
        private ProductCategory subSelectedCategory;
        private ProductCategory mainCategorySelected;
        private List<ProductCategory> subCategorys;
        private Model.Member member;
        /// <summary>
        /// Set from the global config flag "steelyard_unit_use_jin" (default false) each time
        /// RefreshBySetting runs.
        /// </summary>
        private bool _weightResult2UnitJin;
        private bool _contactToMainProduct;
        private ScanKeyManager scanKeyManager;
        private decimal changeAmount;
        private decimal realPayAmount;
        private decimal needPayAmount;
        private int gdNum;
        /// <summary>
        /// Created in OnInitializedAsync with due time and period of -1 (Timeout.Infinite), so it
        /// does not fire unless Change is called on it; disposed in Dispose.
        /// </summary>
        private Timer timer;
        private WeightControl weightComp;
        private KeyboardComp keyboard;
        private decimal weightRoundPrice;
        private bool steelyardEnable;
        private Worker salesTemp;
        public TransparentEventArgs _transparentEventArgs;
        private bool productChangeTask;
        /// <summary>
        /// Set to true by AISteelyardInitedNotify when the "AISteelyard_Inited" message arrives.
        /// </summary>
        private bool AIHashInited;
        /// <summary>
        /// Assigned by OnMenuMouseDown only for the None_561 key code with non-empty KeyData.
        /// </summary>
        private string keyData;
        private bool isOnlyClearSearchText;

        /// <summary>
        /// The order is torn down only when its status is the completed one; an order in any other
        /// status is left untouched. Exceptions from that step are logged and swallowed so the
        /// listener removal and engine shutdown below still run.
        /// </summary>
        public async void Dispose()
        {
            try
            {
                if (orderObject != null && orderObject.OrderStatus == OrderStatus.已完成)
                    await DestoryOrderObject(true, true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message);
            }
            EventsManager.MsgEvent.RemoveListener("AISteelyard_Inited", AISteelyardInitedNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_CHANGE, MemberInfoChangeNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_CHANGE2, MemberInfoChangeNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_USED, UsedMemberInfoNotify);
            EventsManager.MsgEvent.RemoveListener("product:change", ProductDataSourceChange);
            EventsManager.MsgEvent.RemoveListener("cashier:menuaction", OnMenuActionExecute);
            EventsManager.MsgEvent.RemoveListener("setting:change", SettingChanged);
            // Pairs with StartEngine in OnInitializedAsync.
            WeightUtils.Instance.CloseEngine();
            if (scanKeyManager != null)
            {
                scanKeyManager.UnBindCallback();
            }

            if (timer != null)
            {
                timer.DisposeAsync();
            }
        }
        #region button event

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Runs once, on the first render only, after the page DOM exists, then selects the
                // order's first item (null when there are no items or Items is null).
                await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
                await SetCutItem(this.orderObject.Items?.FirstOrDefault());
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        #endregion

        #region methods
        /// <summary>
        /// Order of steps: products and settings, then message subscriptions, then order restore
        /// and a new order object, then settings refresh, weighing engine, scale, timer, key
        /// binding and finally the permission check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            LogUtil.Info("商品收银-桌面商品收银页开始进入");
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            allProducts = ProductBusiness.Instance.GetPosCanSaleProduct();
            ProductStyleParam productStyleParam = ProductBusiness.Instance.GetProductSetting();
            if (productStyleParam != null)
            {
                // With ShowWeight set to 1 only products whose WeightFlag is 1 are kept, e.g. 10
                // products of which 3 are weighed leaves 3; sorting then applies to that filtered
                // list.
                if (productStyleParam.ShowWeight == 1)
                    allProducts = allProducts.FindAll(x => x.WeightFlag == 1);
                allProducts = ProductBusiness.Instance.ProductSortType(allProducts,productStyleParam.ProductSortType);

            }

            // Each listener is removed before it is added so that entering the page again does not
            // register the same handler twice.
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_CHANGE, MemberInfoChangeNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_CHANGE2, MemberInfoChangeNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_USED, UsedMemberInfoNotify);

            EventsManager.MsgEvent.Receive(BusinessConsts.MEMBER_INFO_CHANGE, MemberInfoChangeNotify);
            EventsManager.MsgEvent.Receive(BusinessConsts.MEMBER_INFO_CHANGE2, MemberInfoChangeNotify);
            EventsManager.MsgEvent.Receive(BusinessConsts.MEMBER_INFO_USED, UsedMemberInfoNotify);

            EventsManager.MsgEvent.RemoveListener("product:change", ProductDataSourceChange);
            EventsManager.MsgEvent.Receive("product:change", ProductDataSourceChange);

            EventsManager.MsgEvent.RemoveListener("cashier:menuaction", OnMenuActionExecute);
            EventsManager.MsgEvent.Receive("cashier:menuaction", OnMenuActionExecute);

            EventsManager.MsgEvent.RemoveListener("AISteelyard_Inited", AISteelyardInitedNotify);
            EventsManager.MsgEvent.Receive("AISteelyard_Inited", AISteelyardInitedNotify);

            EventsManager.MsgEvent.RemoveListener("setting:change", SettingChanged);
            EventsManager.MsgEvent.Receive("setting:change", SettingChanged);

            cashierNameShow = BusinessConsts.Worker.Name;
            OrderObject tempOrder = this.orderBusiness.LoadUnFinishedOrder();

            // An unfinished order is restored only when it is not in the quick-stocktaking menu
            // mode and its store id, store number, POS number and tenant id all match the current
            // session; otherwise it is ignored.
            if (tempOrder != null && tempOrder.MenuItemMode != "快速盘点" && tempOrder.StoreId == BusinessConsts.Store.Id && tempOrder.StoreNo == BusinessDataCache.Cache.Authc.StoreNo && tempOrder.PosNo == BusinessDataCache.Cache.Authc.PosNo && tempOrder.TenantId == BusinessDataCache.Cache.Authc.TenantId)
            {
                // Works on a copy made by DeepCloneByEmit rather than on the loaded instance.
                orderObject = ObjectCopyUtil.DeepCloneByEmit(tempOrder);
                member = orderObject.Member;
                await RefreshMemberInfo();

                await this.RefreshSummary();
                await this.RefreshSales();
                // The secondary display is told to show the order and focus scanning only when
                // EnableVice is on.
                if (BusinessConsts.EnableVice)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, Object>(ViceNotifyType.首页显示, orderObject));
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, Object>(ViceNotifyType.首页聚焦扫码, null));
                }
            }

            // Called whether or not an order was restored above.
            await this.NewOrderObject();

            this.saleShow = this.orderObject.SalesName;
            await this.SetCutItem(this.orderObject?.Items?.FirstOrDefault());

            await RefreshBySetting();

            gdNum = await this.orderBusiness.UpdateGdNum();
            await WeightUtils.Instance.StartEngine();
            // Not awaited, so page setup continues while the scale starts; AIHashInited is set
            // later by AISteelyardInitedNotify.
            _ = Task.Run(() => AISteelyardUtil.Start());
            try
            {
                // Any previous timer is disposed before a new one replaces it.
                timer?.DisposeAsync();
                timer = new Timer(state => _ = Timer_CallBack(state), 1, -1, -1);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message);
            }

            BindKeyCode();

            stopwatch.Stop();
            var watchmilseconds = stopwatch.Elapsed.TotalMilliseconds;

            // The permission check runs last, after the page is fully set up.
            await CheckUserAuth();

            LogUtil.Info("商品收银-桌面商品收银页已经进入");
        }

        /// <summary>
        /// 进入收银页时校验当前员工的收银权限（无权限时弹出授权）
        /// </summary>
        private Task CheckUserAuth() => CheckAuthzUseRightMapping(ModuleKeyCode.ModulePos);

        public async Task<bool> LoadNetwork()
        {
            // When offline, shows a message and returns false; callers proceed only on true.
            if (!BusinessConsts.Online)
            {
                await AlertDialog.ShowInfoMessage("网络异常，请检查网络连接");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only posts an empty action onto the component's render context.
        /// </summary>
        private async Task Timer_CallBack(object state)
        {
            await InvokeAsync(() =>
            {
            });
        }
        protected async Task SettingChanged(object sender, MsgEventArgs args)
        {
            await this.RefreshBySetting();
        }

        /// <summary>
        /// 刷新界面根据当前设置
        /// </summary>
        /// <returns></returns>
        public async Task RefreshBySetting()
        {

            // Errors are logged and not rethrown, so the SettingChanged handler never fails
            // because of a bad setting.
            try
            {
                _weightResult2UnitJin = BusinessDataCache.Cache.GlobalConfigBoolValue("steelyard_unit_use_jin", false);

                this.TrainingModeChange();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "刷新设置发生异常");
            }
            await Task.CompletedTask;
        }
        protected Task MemberInfoChangeNotify(object sender, MsgEventArgs args)
        {
            return base.InvokeAsync(async () =>
            {
                var m = args.Data as Model.Member;
                // Payloads that are not a Member are ignored.
                if (m != null)
                {
                    await this.ApplyMember(m);
                }
            });
        }

        Task AISteelyardInitedNotify(object sender, MsgEventArgs args)
        {
            this.AIHashInited = true;
            // Not awaited; the handler returns a completed task immediately and the re-render
            // happens on the render context.
            base.InvokeAsync(this.StateHasChanged);
            return Task.CompletedTask;
        }

        protected Task UsedMemberInfoNotify(object sender, MsgEventArgs args)
        {
            return base.InvokeAsync(async () =>
            {

                // A member already on the current order wins; the notification is ignored.
                if (orderObject.Member != null)
                {
                    return;
                }


                // The payload is expected as a tuple of member and order; any other type is
                // ignored.
                var data = args.Data as Tuple<Model.Member, OrderObject>;
                if (data != null)
                {
                    // The member is applied to the current order first, before it is swapped out
                    // below.
                    await this.ApplyMember(data.Item1);
                    // The current order is saved, the payload order is swapped in as a copy, and
                    // its receivable amount before applying the member is recorded.
                    var tempObj = ObjectCopyUtil.DeepCloneByEmit<OrderObject>(this.orderObject);
                    this.orderObject = ObjectCopyUtil.DeepCloneByEmit<OrderObject>(data.Item2);
                    decimal receiveAmount = this.orderObject.ReceivableAmount;
                    await this.ApplyMember(data.Item1);

                    // If applying the member raised the receivable, e.g. from 100 to 105, the item
                    // list is reset to the payload's items and the grid is reloaded.
                    if (this.orderObject.ReceivableAmount > receiveAmount)
                    {
                        orderObject.Items.Clear();
                        orderObject.Items.AddRange(data.Item2.Items);
                        //重新加载桌面菜
                        await this.UpdateGridAllRow();
                    }
                    // Other pages receive the payload order with the member applied, not the
                    // on-screen order.
                    MsgEvent.Send(BusinessConsts.SETTLE_ORDER_CHANGE, orderObject);

                    // The saved order is put back so the cashier screen keeps showing its own
                    // order.
                    this.orderObject = tempObj;
                    await this.UpdateGridAllRow();
                }
            });
        }
        /// <summary>
        /// 产品数据有变化，更新列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected Task ProductDataSourceChange(object sender, MsgEventArgs args)
        {
            LogUtil.Info(">>>>>>>>>>> 收到商品变动消息通知");
            return base.InvokeAsync(RefereshProductList);
        }
        /// <summary>
        /// 快捷菜单操作 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected Task OnMenuActionExecute(object sender, MsgEventArgs args)
        {
            var kCode = ModuleKeyCode.None;
            // The menu action runs only when the parsed key code is not None, using the permission
            // from PermissionUtils.GetModulePermission; it is not awaited, so the handler returns
            // a completed task at once.
            Enum.TryParse(args.Data.ToStr(), out kCode);

            if (kCode != ModuleKeyCode.None)
            {
                base.InvokeAsync(async () =>
                {
                    await this.MenuAction(kCode, DALLALIN.RENRIRA.Android.Business.Utils.PermissionUtils.GetModulePermission(kCode));
                });
            }
            return Task.CompletedTask;
        }




        private async Task OnMenuMouseDown(Module e)
        {
            try
            {
                // A null permission code is passed to MenuAction as an empty string.
                var permission = string.IsNullOrEmpty(e.PermissionCode) ? "" : e.PermissionCode;
                ModuleKeyCode kCode = ModuleKeyCode.None;
                Enum.TryParse(e.KeyCode, out kCode);
                if (kCode == ModuleKeyCode.None_561 && !string.IsNullOrEmpty(e.KeyData.ToString()))
                {
                    keyData = e.KeyData.ToString();
                }
                await this.MenuAction(kCode, permission);
            }
            catch (MessageException mex)
            {
                await AlertDialog.ShowErrorMessage(mex.Message);
            }
        }


        private async Task ShowKeyboard()
        {
            await Task.CompletedTask;
            // Toggles the keyboard's open state; does nothing when the keyboard component
            // reference is not set.
            if (this.keyboard != null)
            {
                this.keyboard.IsOpened = !this.keyboard.IsOpened;
            }
        }
        protected override bool ShouldRender()
        {
            return base.ShouldRender();
        }
        #endregion
    }

}
