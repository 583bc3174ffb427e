/*
 * Handles events from the cashier screen's transparent panels: function keys that hang or void an
 * order, submission of a finished order for checkout, starting a return without a receipt, and
 * choosing a member. Transparent runs checkout. It deep-copies the submitted order into the shared
 * orderObject field and finishes it through orderBusiness. On success it logs the sale, may arm
 * the cash drawer timer, destroys the order and resets the menu mode. OffLineRefund and
 * TransparentMember work on that same orderObject field, and the handlers re-render the page after
 * changing it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Text.Json;
using System.Net.WebSockets;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 收银主界面
    /// </summary>
    public partial class Index : BasePage, IDisposable
    {
        private async Task Transparent(TransparentEventArgs args)
        {
            switch (args.Action)
            {
                case TransparentAction.Function:
                    string action = args.KeyCode;
                    // KeyCode holds the function key's Chinese label, and any label other than the
                    // three handled here is ignored.
                    switch (action)
                    {
                        case "挂单":
                            await Gd();
                            break;
                        case "消单":
                            await CheckAuthz(ModuleKeyCode.MK114, PermissionUtils.GetModulePermission(ModuleKeyCode.MK114), XdChangeAction);
                            break;
                        case "返回":
                            // Sends the current order on the "vice:order" message channel only
                            // when EnableVice is set. Nothing else changes for this key.
                            if (BusinessConsts.EnableVice) EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object?>(ViceNotifyType.ActionOrder, orderObject));
                            break;
                        default:
                            break;
                    }
                    break;
                case TransparentAction.Submit:
                    if (args.Data is OrderObject order)
                    {
                        // The submitted order is deep-cloned, so later edits to orderObject do not
                        // reach the object carried by the event args.
                        orderObject = ObjectCopyUtil.DeepCloneByEmit(order);
                        if (BusinessConsts.EnableVice) EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object?>(ViceNotifyType.ActionOrder, orderObject));

                        if (orderObject.CashierAction == CashierAction.退货)
                        {
                            //无单退货
                            orderObject.OrderStatus = OrderStatus.Bad;  //无上笔交易，该操作作为无单退货
                        }

                        await RefreshSummary();
                        // Item1 reports whether finishing the order succeeded. Item2 carries the
                        // text that is thrown as a MessageException when it did not.
                        var resultObject = await orderBusiness.OrderObjectFinished(orderObject, true);
                        if (resultObject.Item1)
                        {
                            await RefreshGrid(true);
                            //执行钱箱指令
                            if (BusinessDataCache.Cache.GlobalConfigBoolValue("checkout_mode_enable", false) && orderObject != null && orderObject.OrderStatus == OrderStatus.已完成)
                            {
                                // The configured delay is in seconds, so a value of 3 gives 3000
                                // ms, while 0 maps to 1 ms and the timer fires almost at once.
                                int time = BusinessDataCache.Cache.GlobalConfigIntValue("checkout_number_value", 0);
                                var pcPintTime = time == 0 ? 1 : 1000 * time;
                                try
                                {
                                    // A failure to reschedule the timer is only logged, so
                                    // checkout still continues.
                                    timer?.Change(pcPintTime, 0);
                                }
                                catch(Exception ex)
                                {
                                    LogUtil.Error(ex.Message);
                                }
                            }
                            // The order is destroyed after the drawer check and the checkout log,
                            // because both read orderObject (its status, amount and number).
                            string msg = $"门店:{(BusinessConsts.Store.Name)},[{(BusinessConsts.Worker.Name)}]执行了[结账]操作,结账总金额为[{orderObject.ReceivableAmount}]";
                            WriteBizLog(LogAction.Modify, ModuleKeyCode.MK101, msg, "", tradeNo: orderObject.TradeNo, amount: orderObject.ReceivableAmount);
                            await DestoryOrderObject(true);
                            // productChangeTask marks a pending product change, and the product
                            // list refresh runs here, after the order is destroyed.
                            if (productChangeTask)
                            {
                                LogUtil.Info("结账完成  有未处理商品变动  执行商品刷新>>>");
                                await RefereshProductList();
                            }

                            // The power-off order file is deleted only on this success path, so a
                            // failed checkout leaves it in place.
                            orderBusiness.DeletePowerOffOrderFile();
                        }
                        else
                        {
                            // Throwing here skips the stock clear, the menu mode reset and the
                            // re-render below.
                            throw new MessageException(resultObject.Item2);
                        }

                        StockBusiness.Instance.ClearProductStockData();
                        //用于智能点单这种时保存了购物车的数据不会框架刷新 导致左边菜单会保留选中状态
                        if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.CartsMode)
                        {
                            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.ProductMode;
                        }
                        TrainingModeChange();
                    }
                    break;
                default:
                    break;
            }
            // Runs for every action, including unhandled ones, so the page redraws after each
            // transparent event that does not throw.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Starts a return without a receipt. It ignores anything but a function event, does
        /// nothing when there is no current order, and takes KeyCode as the refund reason.
        /// </summary>
        public async Task OffLineRefund(TransparentEventArgs args)
        {
            if (args != null && args.Action == TransparentAction.Function && orderObject != null)
            {
                // An order that already finished, or was marked Bad as an earlier return, goes to
                // DestoryOrderObject first. An order still in progress keeps its items and becomes
                // the return.
                if (orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.Bad)
                {
                    await DestoryOrderObject(true);
                }
                orderObject.RefundCause = args.KeyCode;
                orderObject.CashierAction = CashierAction.退货;
                // Cart mode stays on while the cashier picks the returned items. The Submit path
                // in Transparent later marks such an order Bad and switches back to product mode.
                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.CartsMode;
                await AlertDialog.ShowInfoMessage($"请点单，当前操作为无单退货:{orderObject.RefundCause}");
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Passes a member chosen in the panel to ApplyMember. Events whose Data is not a Member
        /// are ignored and cause no re-render.
        /// </summary>
        public async Task TransparentMember(TransparentEventArgs args)
        {
            if (args.Data is Model.Member member)
            {
                await ApplyMember(member);
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
