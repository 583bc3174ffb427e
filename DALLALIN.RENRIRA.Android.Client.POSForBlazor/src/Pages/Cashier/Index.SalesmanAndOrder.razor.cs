/*
 * Manages the cashier page's current order: assigning or clearing salespeople, creating, voiding,
 * holding and retrieving orders, opening checkout, and refreshing the totals. The methods share
 * the page's orderObject, selectedOrderItem, saleShow, gdNum and the total strings.
 * BusinessConsts.SalesType tells SettingSaleMan whether a salesperson change targets the selected
 * line (0) or the whole order (1). Sensitive actions run through CheckAuthz with a module key, and
 * the real work happens in its callback. After changes, the order is written with
 * WritePowerOffOrderFile and, when EnableVice is true, sent on "vice:order". Order matters for
 * replacement: DestoryOrderObject must null orderObject before NewOrderObject, which only builds
 * an order when none exists.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        #region 销售信息

        /// <summary>
        /// 导购员详情
        /// </summary>
        private async Task<bool> ShowSalesInfo()
        {
            // Becomes true only when an exception is caught; false does not mean a salesperson was
            // chosen, only that the dialog ran without throwing.
            var isException = false;
            try
            {
                // Defaults to the whole-order salesperson and SalesType 1; orderObject is
                // dereferenced unchecked, so a null order ends up in the catch block.
                var saleCode = orderObject!.SalesCode;
                BusinessConsts.SalesType = 1;
                // A selected line that has its own salesperson is shown instead, and SalesType
                // switches to 0 so a later Clear or Change edits that line. A selected line
                // without one still shows the order's salesperson.
                if (selectedOrderItem != null && !string.IsNullOrWhiteSpace(selectedOrderItem.SalesCode))
                {
                    saleCode = selectedOrderItem.SalesCode;
                    BusinessConsts.SalesType = 0;
                }

                // Sales is null when the worker cache is null or no worker number matches, and the
                // dialog receives that null.
                var sales = BusinessDataCache.Cache.Workers?.FirstOrDefault(x =>
                    x.No == saleCode);
                await AlertDialog.ShowDialog<SalesDetailInfoDialog, DialogResult>(new DialogCompOption
                {
                    Title = "导购信息",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async args =>
                        {
                            // Both actions rely on the SalesType set above: Clear passes null to
                            // SettingSaleMan, and Change needs UPDATE_SALES permission before the
                            // selection form opens.
                            switch (args.Action)
                            {
                                case TransparentAction.Clear:
                                    await SettingSaleMan(null);
                                    break;
                                case TransparentAction.Change:
                                    await CheckAuthz(ModuleKeyCode.UPDATE_SALES, PermissionUtils.GetModulePermission(ModuleKeyCode.UPDATE_SALES), x => SelectSalesForm());
                                    break;
                            }
                        })
                        },
                        {
                            "Sales", sales
                        }
                    }
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, $"选导购发生异常");
            }
            return isException;
        }

        /// <summary>
        /// 设置导购员
        /// </summary>
        /// <param name="sales"></param>
        /// <param name="isMember"></param>
        /// <returns></returns>
        private async Task SettingSaleMan(Worker? sales = null,bool isMember = false)
        {
            // A non-null worker assigns, while null clears. isMember marks calls from
            // MemberDefaultSales, which always target the whole order.
            if (sales!=null)
            {
                //选择品项设置订单,每次设置销售员 修改品项与会员
                if (selectedOrderItem!=null)
                {
                    foreach (var item in orderObject.Items)
                    {
                        // The line matching the selected item is only edited outside member calls.
                        // In SalesType 0 it gets the new worker. In SalesType 1 its own
                        // salesperson is cleared so that the order-level one set below applies.
                        if (item.Id==selectedOrderItem.Id && !isMember)
                        {
                            //订单项
                            if (BusinessConsts.SalesType==0)
                            {
                                // The chained assignment updates both the list entry and
                                // selectedOrderItem, so the two agree even if they are separate
                                // instances.
                                item.SalesCode = selectedOrderItem.SalesCode = sales.No;
                                item.SalesName = selectedOrderItem.SalesName = sales.Name;
                                break;
                            }
                            else
                            {
                                item.SalesCode = selectedOrderItem.SalesCode = string.Empty;
                                item.SalesName = selectedOrderItem.SalesName = string.Empty;
                                break;
                            }
                        }
                    }
                }
                //整单
                if (BusinessConsts.SalesType==1 || isMember)
                {
                    // The whole-order salesperson is set in SalesType 1 or for member calls, and
                    // saleShow mirrors the name on screen.
                    saleShow = sales.Name;
                    orderObject.SalesName = sales.Name;
                    orderObject.SalesCode = sales.No;
                }
                // If every line has its own salesperson, the order-level one is removed. For
                // example, with 3 lines all carrying a SalesCode, the order's code is emptied;
                // with 2 of 3, it stays. The Count>0 test keeps an empty order from being cleared
                // this way.
                var orderItems = orderObject.Items.FindAll(x => !string.IsNullOrWhiteSpace(x.SalesCode)).ToList();
                if (orderItems!=null & orderItems.Count==orderObject.Items.Count && orderObject.Items.Count>0)
                {
                    saleShow = string.Empty;
                    orderObject.SalesName = string.Empty;
                    orderObject.SalesCode = string.Empty;
                }
            }
            else
            {
                // When clearing, the selected line loses its salesperson only outside member
                // calls.
                if (selectedOrderItem!=null && !isMember)
                {
                    foreach(var item in orderObject.Items)
                    {
                        if(item.Id == selectedOrderItem.Id)
                        {
                            item.SalesCode = selectedOrderItem.SalesCode = string.Empty;
                            item.SalesName = selectedOrderItem.SalesName = string.Empty;
                            break;
                        }
                    }
                }
                // The order-level salesperson is cleared only in SalesType 1 or for member calls;
                // in SalesType 0 only the line is cleared.
                if(BusinessConsts.SalesType == 1 || isMember)
                {
                    saleShow = string.Empty;

                    orderObject.SalesName = string.Empty;
                    orderObject.SalesCode = string.Empty;
                }
            }

            // Saves the modified order through WritePowerOffOrderFile before the grid is redrawn.
            if(orderObject != null)
            {
                orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
            }

            await RefreshGrid(true);
        }

        /// <summary>
        /// 会员默认导购
        /// </summary>
        /// <returns></returns>
        private async Task MemberDefaultSales(Model.Member member)
        {
            // Only an order without a salesperson takes the member's default, and only when the
            // line setting "order_worker_default_vipRelation_worker" is "1".
            if (string.IsNullOrEmpty(orderObject!.SalesCode))
            {
                var default_worker = BusinessDataCache.Cache.GetLineSalesSetting("order_worker_default_vipRelation_worker");
                if (!string.IsNullOrEmpty(default_worker) && default_worker.Equals("1"))
                {
                    Worker? sales = null;
                    if (member != null && member.SalesClerk != null)
                    {
                        // Looks up the member's SalesClerk in the database; no member, no clerk or
                        // no match leaves sales null, so SettingSaleMan clears the order-level
                        // salesperson.
                        sales = (await orderBusiness.Query<Worker>(x => x.No == member.SalesClerk))?.FirstOrDefault();
                    }
                    await SettingSaleMan(sales, true);
                }
            }
            else
            {
                // When the order already has a salesperson, only removing the member (null) clears
                // it; switching to another member keeps the existing one.
                if (member == null)
                {
                    await SettingSaleMan(null, true);
                }
            }
        }

        /// <summary>
        /// 计算是否需要必须选择导购员
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SelectSaleManEnable(ProductExt product, decimal quantity, OrderItemJoinType joinType,
            decimal labelAmount = 0)
        {
            // Returns true only when the setting "order_worker_notNull" is "1" and the order has
            // no SalesName. The selection form then starts with product, quantity, joinType and
            // labelAmount passed along. Returns false otherwise, including after an exception.
            var success = false;
            try
            {
                var noNull = BusinessDataCache.Cache.GetLineSalesSetting("order_worker_notNull");
                if (!string.IsNullOrEmpty(noNull) && noNull.Equals("1"))
                {
                    if (string.IsNullOrEmpty(orderObject.SalesName))
                    {
                        await CheckAuthz(ModuleKeyCode.UPDATE_SALES, PermissionUtils.GetModulePermission(ModuleKeyCode.UPDATE_SALES), x => SelectSalesForm(product, quantity, joinType, labelAmount));
                        success = true;
                    }
                }
            }
            catch(Exception e)
            {
                LogUtil.Error(e,$"判断前台每笔交易是否必须录入导购发生异常");
            }

            return success;
        }

        /// <summary>
        /// 刷新导购信息
        /// </summary>
        /// <returns></returns>
        private async Task RefreshSales()
        {
            // Reapplies salesTemp using the current SalesType; SettingSaleMan already calls
            // RefreshGrid(true), so the grid is redrawn twice here.
            if (salesTemp != null)
            {
                await SettingSaleMan(salesTemp);
                await RefreshGrid(true);
            }
        }

        /// <summary>
        /// 生成一个新的订单对象
        /// </summary>
        /// <returns></returns>
        private async Task<OrderObject?> NewOrderObject()
        {
            // A new order is built only when none exists; otherwise the existing one is just saved
            // and returned unchanged.
            if (orderObject == null)
            {
                try
                {
                    orderObject = orderBusiness.NewOrderObject();
                    // Item1 reports success and Item3 holds the trade number; on failure TradeNo
                    // keeps whatever NewOrderObject gave it.
                    var ticketResult = await orderBusiness.CreateOrderTradeNo(4, true);
                    if (ticketResult.Item1)
                    {
                        orderObject.TradeNo = ticketResult.Item3!;
                    }
                    saleShow = string.Empty;

                    // Member info is refreshed with false and the totals are recomputed for the
                    // empty order before it is announced to the secondary display.
                    await RefreshMemberInfo(false);

                    await RefreshSummary();

                    if (BusinessConsts.EnableVice == true)
                    {
                        EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object?>(ViceNotifyType.ORDER, orderObject), null);
                    }
                }
                catch (Exception e)
                {
                    // Errors are shown rather than logged. If the failure came after orderObject
                    // was assigned, that partly set up order is still returned.
                    await AlertDialog.ShowErrorMessage(e.Message);
                }
            }
            else
            {
                orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
            }

            return orderObject;
        }

        /// <summary>
        /// 执行消单
        /// </summary>
        /// <returns></returns>
        private async Task<bool> DoDestoryOrder()
        {
            var isException = false;

            try
            {
                // Refuses to void when there is no order or it has no items, returning false like
                // the other early exits; only a caught exception returns true.
                if (orderObject == null || orderObject?.Items?.Count==0)
                {
                    await AlertDialog.ShowInfoMessage("尚未点单，不需要消单");
                    return false;
                }

                // A paid order cannot be voided.
                if (orderObject.OrderStatus == OrderStatus.已支付
                    || orderObject.OrderStatus == OrderStatus.已支付)
                {
                    await AlertDialog.ShowInfoMessage($"订单已结账");
                    return false;
                }

                // The user must confirm, and then DESTORY_ORDER permission is checked before
                // XdChangeAction runs.
                var confirm = await AlertDialog.ShowConfirm("确定消单？");
                if (confirm == DialogResult.Yes)
                {
                    await CheckAuthz(ModuleKeyCode.DESTORY_ORDER, PermissionUtils.GetModulePermission(ModuleKeyCode.DESTORY_ORDER), XdChangeAction);
                }
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "消单异常");
            }

            return isException;
        }

        /// <summary>
        /// 消单（授权通过后）：收银页的消单与结账界面的消单共用
        /// </summary>
        private async Task XdChangeAction(AuthVModel x)
        {
            // Returns the menu to the cashier view. The log entry is written before
            // DestoryOrderObject because it reads the trade number and amount from the order that
            // is about to be replaced.
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.CashierView;
            var content = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[消单]操作,消单总金额为[{ orderObject.ReceivableAmount}]";
            WriteBizLog(default(LogAction), ModuleKeyCode.DESTORY_ORDER, content, "", orderObject.TradeNo, orderObject.ReceivableAmount);
            await DestoryOrderObject(true);
            // Totals are refreshed again so they reflect the fresh order created inside
            // DestoryOrderObject.
            await RefreshSummary();
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        /// <param name="forced"></param>
        private async Task DestoryOrderObject(bool forced, bool newOrder = true)
        {
            // Forced mode discards the order: member info is cleared, orderObject is nulled and
            // the cut item reset, and the secondary display gets CLEAN. Non-forced mode keeps the
            // order and only clears the member.
            if (forced)
            {
                await RefreshMemberInfo(true);
                // Nulling first makes the following RefreshSummary show zeros, and lets
                // NewOrderObject below actually create an order.
                orderObject = null;
                await SetCutItem(null);

                saleShow = default;

                await RefreshSummary();

                if (BusinessConsts.EnableVice == true)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object?>(ViceNotifyType.CLEAN, default), null);
                }
                // newOrder false leaves orderObject null, which the retrieve-held-order path uses
                // because it installs its own order next.
                if (newOrder)
                {
                    orderObject = await NewOrderObject();
                }
            }
            else
            {
                await RefreshMemberInfo(true);
                if (BusinessConsts.EnableVice == true)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object?>(ViceNotifyType.MEMBER, default), null);
                }
            }
        }

        /// <summary>
        /// 4餐厅/桌位专用模式结账
        /// </summary>
        /// <param name="payModeNo"></param>
        /// <param name="inputVal"></param>
        /// <returns></returns>
        private async Task CheckOut4Table(string payModeNo, string? inputVal = null)
        {
            // Checkout proceeds only when BeforeCheckOut returns true.
            if (!await BeforeCheckOut()) return;
            await CheckOut(payModeNo, inputVal);
        }

        #endregion

        #region 结账
        /// <summary>
        /// 结账
        /// </summary>
        /// <param name="payModeNo"></param>
        /// <param name="inputVal">输入值</param>
        /// <returns></returns>
        public async Task CheckOut(string payModeNo, string? inputVal = null)
        {
            // The dialog works on a deep copy of the order, so changes made inside it do not touch
            // the page's orderObject; results come back only through Transparent.
            await AlertDialog.ShowDialog<CheckoutDialog, DialogResult>(new DialogCompOption
            {
                Title = "结账",
                Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                Class = "m-dialog-body-padding-none",
                ComponentParamters = new Dictionary<string, object?>
                {
                    // The dialog hands back "accept" once the order is paid (the sale is completed through
                    // Transparent's Submit) and 挂单/消单/返回 for the page's own functions.
                    { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, args =>
                        Transparent(new TransparentEventArgs(args.Action == TransparentAction.Accept ? TransparentAction.Submit : TransparentAction.Function, args.KeyCode, args.Data)))
                    },
                    { "PayModeNo", payModeNo },
                    { "InputValue", inputVal },
                    { "orderObject", ObjectCopyUtil.DeepCloneByEmit<OrderObject>(orderObject!) }
                }
            });
        }
        #endregion

        #region 内部方法

        /// <summary>
        /// 刷新合计汇总
        /// </summary>
        /// <returns></returns>
        private async Task RefreshSummary()
        {
            try
            {
                // With no order, all totals show zero and the customer display shows a 0.00 total.
                if (orderObject == null)
                {
                    totalQuantity = "0";
                    receivableAmount = "0.00";
                    numberCount = "0.00";
                    await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.Total, "0.00");
                }
                else
                {
                    totalQuantity = OrderBusiness.ToRound(orderObject.TotalQuantity).ToString();
                    // Per-line rounding is shown only when both config flags are true.
                    var showSingleMaling = BusinessDataCache.Cache.GlobalConfigBoolValue("cart_show_single_maling", false);
                    var singleMalingEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("malingSignleEnable", false);
                    var displayAmount = orderObject.ReceivableAmount;
                    // When per-line rounding is on, the shown amount is rebuilt line by line. Each
                    // amount is reduced by its own rounding-off and then rounded. For example, if
                    // CalculateMaling returns 0.07 for a 10.37 line, itemMaling is -0.07 and the
                    // line adds 10.30.
                    if (showSingleMaling & singleMalingEnable)
                    {
                        displayAmount = 0;
                        orderObject?.Items.ForEach(item =>
                        {
                            // Rows of type 捆绑明 are skipped here and in the quantity count below,
                            // so they add neither amount nor count.
                            if (item.RowType != OrderRowType.捆绑明)
                            {
                                var itemAmount = item.TotalReceivableAmonut;
                                var itemMaling = orderBusiness.CalculateMaling(itemAmount, "malingSingleRule", "malingSignleEnable") * -1;
                                if (itemMaling != 0)
                                {
                                    itemAmount += itemMaling;
                                }
                                displayAmount += OrderBusiness.ToRound(itemAmount);
                            }
                        });
                    }
                    receivableAmount = OrderBusiness.ToRound(displayAmount, 2).ToString();

                    // numberCount sums line quantities without 捆绑明 rows, while totalQuantity comes
                    // from orderObject.TotalQuantity, so the two can differ.
                    decimal quantity = 0;
                    foreach (var item in orderObject.Items)
                    {
                        if (item.RowType != OrderRowType.捆绑明)
                        {
                            quantity += item.Quantity;
                        }
                    }
                    numberCount = OrderBusiness.ToRound(quantity).ToString();

                    var payableAmount = displayAmount;
                    // Paid orders show settlement figures; for exchange orders, ReceivedAmount
                    // replaces both the paid and the payable amount.
                    if (orderObject.OrderStatus == OrderStatus.已支付
                        || orderObject.OrderStatus == OrderStatus.已支付)
                    {
                        if (orderObject.ExchangeGoods)
                        {
                            orderObject.PaidAmount = orderObject.ReceivedAmount;
                            receivableAmount = OrderBusiness.ToRound(orderObject.ReceivedAmount, 2).ToString();
                            payableAmount = orderObject.ReceivedAmount;
                        }
                        // The rounding-off shown is the payable minus the paid amount. For
                        // example, payable 10.37 and paid 10.30 give "(抹零:0.07)"; zero leaves the
                        // text empty.
                        var maling = payableAmount - orderObject.PaidAmount;
                        changeAmount = OrderUtils.ToRound(orderObject.ChangeAmount, 2);
                        // Real payment is received plus change minus the order's rounding-off
                        // amount, rounded to 2 places.
                        realPayAmount = OrderUtils.ToRound(orderObject.ReceivedAmount + orderObject.ChangeAmount - orderObject.MalingAmount, 2);
                        needPayAmount = OrderUtils.ToRound(orderObject.PaidAmount, 2);
                        malingAmount = string.Empty;
                        if (maling != 0)
                        {
                            malingAmount = $"(抹零:{OrderUtils.ToRound(maling, 2)})";
                        }

                        // The customer display shows the change when it is non-zero and is cleared
                        // otherwise.
                        if (OrderUtils.ToRound(orderObject.ChangeAmount, 2) != 0)
                        {
                            await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.Change, orderObject.ChangeAmount.ToString("f2"));
                        }
                        else
                        {
                            await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.Clear, "");
                        }
                    }
                    else if (GuestShowUtils.Instance.AmountDisplayType == 2)
                    {
                        await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.Total, orderObject.PaidAmount.ToString("f2"));
                    }
                }

                if (orderObject != null)
                {
                    // The order is saved after every summary refresh; exceptions are only logged,
                    // so some total fields may already be updated when one occurs.
                    orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
                }

                if (BusinessConsts.EnableVice == true)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object?>(ViceNotifyType.SUMMARY, orderObject), null);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "刷新合计汇总异常");
            }
        }

        /// <summary>
        /// 挂单
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Gd()
        {
            var isException = false;
            try
            {
                // Holding is refused for paid orders, empty orders and training mode. These
                // refusals return false like success; only a caught exception returns true.
                if (orderObject!.OrderStatus == OrderStatus.已支付
                    || orderObject.OrderStatus == OrderStatus.已支付)
                {
                    await AlertDialog.ShowErrorMessage($"订单已结账");
                    return false;
                }

                if (orderObject.Items.Count==0)
                {
                    await AlertDialog.ShowErrorMessage($"请点单");
                    return false;
                }

                if (await TrainingModeEnable())
                {
                    await AlertDialog.ShowErrorMessage($"练习模式下不允许挂单操作");
                    return false;
                }

                await DoGd();
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "挂单异常");
            }

            return isException;
        }

        /// <summary>
        /// 执行挂单
        /// </summary>
        /// <returns></returns>
        private async Task<bool> DoGd()
        {
            var isException = false;
            try
            {
                // After HANG_SINGLE permission, the order is stamped with the current time in
                // "yyyy-MM-dd HH:mm:ss" and saved as a held order.
                await CheckAuthz(ModuleKeyCode.HANG_SINGLE, PermissionUtils.GetModulePermission(ModuleKeyCode.HANG_SINGLE), async x =>
                {
                    orderObject!.SaleDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    if ((await orderBusiness.OrderTempFinished(orderObject)).Item1)
                    {
                        await AlertDialog.ShowInfoMessage($"挂单成功");

                        // Logged before DestoryOrderObject because the log reads the held order's
                        // trade number and amount.
                        var content = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[挂单]操作,挂单总金额为[{orderObject.ReceivableAmount}]";
                        WriteBizLog(default(LogAction), ModuleKeyCode.HANG_SINGLE, content, "", orderObject.TradeNo, orderObject.ReceivableAmount);

                        //清空当前单据数据
                        await DestoryOrderObject(true);

                        await RefreshSummary();

                        // Refreshes the held-order count after the page has switched to a new
                        // empty order.
                        gdNum = await orderBusiness.UpdateGdNum();
                    }
                    else
                    {
                        await AlertDialog.ShowInfoMessage($"挂单异常");
                    }
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "执行挂单异常");
            }
            return isException;
        }

        /// <summary>
        /// 取单
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Qd()
        {
            var isException = false;
            try
            {

                // Training mode stops retrieval silently, without the message Gd shows.
                if (await TrainingModeEnable())
                {
                    return false;
                }
                await CheckAuthz(ModuleKeyCode.GET_SINGLE, PermissionUtils.GetModulePermission(ModuleKeyCode.GET_SINGLE), async x =>
                {
                    await OpenSelectTempOrder();
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "取单异常");
            }

            return isException;
        }

        /// <summary>
        /// 打开选择挂单单据
        /// </summary>
        /// <returns></returns>
        private async Task<bool> OpenSelectTempOrder()
        {
            var isException = false;
            try
            {
                await AlertDialog.ShowDialog<SelectTempOrderForm, DialogResult>(new DialogCompOption
                {
                    Title = "取单",
                    Size = BootstrapBlazor.Components.Size.Large,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async args =>
                        {
                            // Select carries the chosen held order as JSON in args.Data.
                            if (args.Action == TransparentAction.Select)
                            {
                                if(args.Data!=null && !string.IsNullOrEmpty(args.Data.ToString()))
                                {
                                    var orderJson = args.Data.ToString();
                                    // A paid current order is discarded without creating a new
                                    // one, because the retrieved order replaces it below.
                                    if (orderObject!.OrderStatus == OrderStatus.已支付
                                        || orderObject.OrderStatus == OrderStatus.已支付)
                                    {
                                        await DestoryOrderObject(true,false);
                                    }
                                    else
                                    {
                                        // An unpaid current order with items is held first. If it
                                        // still has items afterwards, holding was refused, denied
                                        // or failed, so retrieval stops rather than overwrite it.
                                        // A successful Gd swaps in an empty order and passes this
                                        // check.
                                        if (orderObject != null
                                            && orderObject.Items.Count>0)
                                        {
                                            await Gd();
                                            if (orderObject != null && orderObject.Items.Count > 0)
                                            {
                                                return;
                                            }
                                        }
                                    }

                                    var order = JsonUtils.Deserialize<OrderObject>(orderJson!);
                                    if (order!=null)
                                    {
                                        // The matching OrderTemp row is deleted, so the order no
                                        // longer appears among held orders once it is open.
                                        var temps = await orderBusiness.Query<OrderTemp>(x => x.OrderId == order.Id);
                                        var temp = temps?.FirstOrDefault();
                                        if(temp!=null)
                                        {
                                            await orderBusiness.GetDb().DeleteAsync(temp);
                                        }

                                        // The retrieved order is reassigned to the cashier now
                                        // logged in.
                                        order.WorkerName = BusinessConsts.Worker.Name;
                                        order.WorkerNo = BusinessConsts.Worker.No;

                                        // The first line becomes the cut item before the order is
                                        // installed; an order without items passes null.
                                        await SetCutItem(order.Items?.FirstOrDefault());

                                        orderObject = order;
                                        // Stock calculation is switched off and the
                                        // continued-weighing list is reset to empty for the
                                        // retrieved order.
                                        orderObject.CalculateStockFlag = false;
                                        orderObject.WeightContinueItems = new List<OrderItem>();

                                        await RefreshSummary();

                                        await RefreshMemberInfo(false);

                                        gdNum = await orderBusiness.UpdateGdNum();

                                        var content = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[取单]操作,取单总金额为[{orderObject.ReceivableAmount}]";
                                        WriteBizLog(default(LogAction), ModuleKeyCode.GET_SINGLE, content, "", orderObject.TradeNo, orderObject.ReceivableAmount);
                                    }
                                    
                                }
                            }
                            else if(args.Action == TransparentAction.Delete)
                            {
                                // Only the "删除" key refreshes the count; the local gdNum shadows
                                // the field, so this.gdNum is needed to store it.
                                if(args.KeyCode== "删除")
                                {
                                    var gdNum = await orderBusiness.UpdateGdNum();//更新挂单数量
                                    this.gdNum = gdNum;
                                }
                            }
                        }) },
                    }
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "取单异常");
            }
            return isException;
        }

        /// <summary>
        /// Polls the scale status up to 200 times with a 5 ms delay between tries, about a second
        /// at least. It returns silently either way, so callers cannot tell whether the scale
        /// became stable.
        /// </summary>
        private async Task WaitSteelyardStable()
        {
            for (int i = 0; i < 200; i++)
            {
                if (WeightUtils.Instance.Status == WeightStatusEnum.IsStable)
                {
                    break;
                }

                await Task.Delay(5);
            }
        }

        #endregion
    }
}
