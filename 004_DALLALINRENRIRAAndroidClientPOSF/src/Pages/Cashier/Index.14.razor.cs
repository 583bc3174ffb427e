using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.Print;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business.DataAccess;
using System.Threading;
using Microsoft.Maui.Controls;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    [Route("/index")]
    public partial class Index : BasePage, IDisposable
    {
        protected async override Task OnInitializedAsync()
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            allProducts = ProductBusiness.Instance.GetPosCanSaleProduct();
            ProductStyleParam productStyleParam = ProductBusiness.Instance.GetProductSetting();
            if (productStyleParam != null)
            {
                if (productStyleParam.ShowWeight == 1)
                    allProducts = allProducts.FindAll(x => x.WeightFlag == 1);
                allProducts = ProductBusiness.Instance.ProductSortType(allProducts,productStyleParam.ProductSortType);

            }

            // Remove each listener before adding it so re-initialising the page does not register
            // the same handler twice and run it once per registration.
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

            // Restore the unfinished order only when it belongs to this store, POS and tenant and
            // is not a quick-stocktake order; otherwise it is ignored.
            if (tempOrder != null && tempOrder.MenuItemMode != "快速盘点" && tempOrder.StoreId == BusinessConsts.Store.Id && tempOrder.StoreNo == BusinessDataCache.Cache.Authc.StoreNo && tempOrder.PosNo == BusinessDataCache.Cache.Authc.PosNo && tempOrder.TenantId == BusinessDataCache.Cache.Authc.TenantId)
            {
                // Work on a deep copy so edits on this page do not change the object the order
                // business loaded.
                orderObject = ObjectCopyUtil.DeepCloneByEmit(tempOrder);
                member = orderObject.Member;
                await RefreshMemberInfo();

                await this.RefreshSummary();
                await this.RefreshSales();
                if (BusinessConsts.EnableVice)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, Object>(ViceNotifyType.首页显示, orderObject));
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, Object>(ViceNotifyType.首页聚焦扫码, null));
                }
            }

            // Runs whether or not an order was restored, so orderObject is expected to be non-null
            // after this call.
            await this.NewOrderObject();

            this.saleShow = this.orderObject.SalesName;
            // Selects the first cart line, or passes null when the order has no items.
            await this.SetCutItem(this.orderObject?.Items?.FirstOrDefault());

            await RefreshBySetting();

            gdNum = await this.orderBusiness.UpdateGdNum();
            await WeightUtils.Instance.StartEngine();
            // Started without awaiting so the scale start-up does not hold up page initialisation;
            // completion is signalled through the "AISteelyard_Inited" event.
            _ = Task.Run(() => AISteelyardUtil.Start());
            try
            {
                // Release any timer left from a previous initialisation before replacing it.
                timer?.DisposeAsync();
                // Due time and period of -1 create the timer stopped; it only fires after a later
                // Change call.
                timer = new Timer(onTimer, 1, -1, -1);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message);
            }

            BindKeyCode();

            stopwatch.Stop();
            var watchmilseconds = stopwatch.Elapsed.TotalMilliseconds;

            await CheckUserAuth();
        }

        private async Task ScrollToSelectedItem()
        {
            int scrollTop = 0;
            // FindIndex returns -1 when no cart line has that barcode, so the loop below adds
            // nothing and the list scrolls to the top.
            int selectedIndex = orderObject.Items.FindIndex(x => x.BarCode == selectedOrderItem.BarCode);
            List<int> itemHeights = await JSRuntime.InvokeAsync<List<int>>("getCartItemHeights", "cartList");
            if (itemHeights != null && itemHeights.Any() && itemHeights.Count >= selectedIndex)
            {
                // Sum the heights of the lines above the selected one; heights 40, 40, 60 with
                // index 2 give a scrollTop of 80.
                for (int i = 0; i < itemHeights.Count && i < selectedIndex; i++)
                {
                    scrollTop += itemHeights[i];
                }
            }

            await JSRuntime.InvokeVoidAsync("setterScrollTop", "cartList", scrollTop);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// async void: the caller does not wait for this work, and exceptions reach it only through
        /// the catch below.
        /// </summary>
        public async void Dispose()
        {
            try
            {
                // Only a completed order is destroyed on leaving; an unfinished one is left as it
                // is.
                if (orderObject != null && orderObject.OrderStatus == OrderStatus.完成)
                    await DestoryOrderObject(true, true);

                // Stops the timer with -1, -1 without disposing it.
                if (timer != null)
                    timer.Change(-1, -1);

                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message);
            }
        }
    }
}
