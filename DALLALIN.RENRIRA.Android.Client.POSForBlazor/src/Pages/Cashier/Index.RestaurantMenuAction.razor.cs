/*
 * Routes one cashier menu key to its handling and reports any refusal as a message. Most cases
 * first run a chain of guards on the current order (orderObject) and the selected line
 * (selectedOrderItem). A failing guard clears continueAction and stores text in result. Cases that
 * pass hand their work to CheckAuthz with a permission code and a callback that calls
 * orderBusiness, opens dialogs and re-renders with StateHasChanged. Some cases also read or change
 * shared page state such as BusinessConsts.CashierMenuItemMode, the scale weight and the service
 * order list, and after the switch a non-blank result is shown once as an error and returned.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.Consts;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        /// <summary>
        /// 菜单点击功能
        /// </summary>
        /// <param name="_keyCode"></param>
        /// <param name="_permissionCode"></param>
        public async Task<string> MenuAction(ModuleKeyCode _keyCode,string _permissionCode="")
        {
            // Collects the refusal or error text from whichever case runs. It stays empty when a
            // case succeeds or stops without a message, and the caller then receives an empty
            // string. Several cases can write it more than once, so the last assignment before the
            // final check is the one shown.
            string result = string.Empty;
            switch (_keyCode)
            {
                // Checkout runs straight through CheckOut4Table with BusinessConsts.CHECKOUT_NO;
                // this method adds no guard or CheckAuthz call for it.
                case ModuleKeyCode.pay://结账
                    await CheckOut4Table(BusinessConsts.CHECKOUT_NO);
                    break;
                case ModuleKeyCode.plus://加量
                    {
                        #region 加量前的判断条件
                        // Each guard after the first tests continueAction before anything else, so
                        // once a check fails the later ones are skipped. That short-circuit keeps
                        // the null-forgiving selectedOrderItem! reads from running after the null
                        // check has already failed.
                        var continueAction = true;

                        // A completed order (OrderStatus.已完成) can no longer change, so the
                        // increase stops here with the already-settled message.
                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        //赠送的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.GiftQuantity > 0)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        //套餐的明细项不允许修改数量
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "套餐明细不能单独修改数量";
                        }

                        //扫描金额码 的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.JoinType == OrderItemJoinType.扫描金额码)
                        {
                            continueAction = false;
                            result = "扫描金额码的商品不允许修改数量";
                        }

                        //判断购销存校验是否通过
                        if (continueAction && selectedOrderItem!.CashierAction == CashierAction.SALE)
                        {
                            // For lines sold as CashierAction.SALE, the stock check is asked about
                            // the quantity the line would have after the step, e.g. 4 when the
                            // line holds 3. Its boolean becomes continueAction directly. A false
                            // return stops the increase without setting result, so the final check
                            // shows nothing for it.
                            continueAction = await AllowSaleStock(selectedOrderItem!.SpecId, selectedOrderItem.DisplayName, selectedOrderItem.Quantity + 1);
                        }

                        #endregion

                        if (continueAction)
                        {
                            // The change itself happens inside the callback handed to CheckAuthz,
                            // along with the permission code that PermissionUtils maps from this
                            // key. In Weight menu mode the callback does nothing, so the increase
                            // only changes lines in other modes.
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), async a =>
                            {
                                if (BusinessConsts.CashierMenuItemMode != CashierMenuItemModeEnum.Weight)
                                {
                                    // Weighed lines (WeightFlag 1) and ordinary lines take
                                    // different calls. UpdateWeightMeal receives the target
                                    // quantity computed here, e.g. 2.5 becomes 3.5, while
                                    // UpdateOrderItemQuantity receives only the step 1.
                                    if(selectedOrderItem.WeightFlag == 1)
                                    {
                                        await orderBusiness.UpdateWeightMeal(orderObject, selectedOrderItem, selectedOrderItem.Quantity + 1);
                                        // Re-renders after each awaited update so the cart shows
                                        // the new quantity and amounts.
                                        StateHasChanged();
                                    }
                                    else
                                    {
                                        await orderBusiness.UpdateOrderItemQuantity(orderObject, selectedOrderItem , 1);
                                        StateHasChanged();
                                    }                                    
                                }
                            });
                        }
                        break;
                    }

                case ModuleKeyCode.minus://减量
                    {
                        #region 减量前的判断条件
                        // The decrease uses the same kind of guard chain as the increase. It runs
                        // no stock check, and its callback below does not look at the menu mode.
                        var continueAction = true;

                        if (selectedOrderItem == null)
                        {
                            result = "订单项selectedOrderItem不能为空";
                        }

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        //赠送的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.GiftQuantity > 0)
                        {
                            continueAction = false;
                            result = "已赠送的商品记录不可更改数量";
                        }

                        //套餐的明细项不允许修改数量
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "套餐明细不能单独修改数量";
                        }

                        //扫描金额码 的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.JoinType == OrderItemJoinType.扫描金额码)
                        {
                            continueAction = false;
                            result = "扫描金额码的商品不允许修改数量";
                        }

                        #endregion

                        if (continueAction)
                        {
                            // Weighed lines get the target quantity Quantity - 1 through
                            // UpdateWeightMeal, e.g. a weighed line at 2.5 is sent 1.5. Other
                            // lines get the step -1 through UpdateOrderItemQuantity.
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), async a =>
                            {
                                if (selectedOrderItem.WeightFlag == 1)
                                {
                                    await orderBusiness.UpdateWeightMeal(orderObject, selectedOrderItem, selectedOrderItem.Quantity - 1);
                                    StateHasChanged();
                                }
                                else
                                {
                                    await orderBusiness.UpdateOrderItemQuantity(orderObject, selectedOrderItem, -1);
                                    StateHasChanged();
                                }
                            });
                        }
                        break;
                    }
                case ModuleKeyCode.quantity://修改数量
                    {
                        // Editing a quantity is refused for completed orders, missing selections,
                        // set-meal detail rows, gifted lines and lines added by scanning an amount
                        // code. Here the set-meal test runs before the gift test, so a line
                        // failing both keeps the set-meal message.
                        var continueAction = true;

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        //套餐的明细项不允许修改数量
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许单独更改套餐明细数量";
                        }

                        //赠送的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.GiftQuantity > 0)
                        {
                            continueAction = false;
                            result = "已赠送的商品记录不可更改数量";
                        }

                        //扫描金额码 的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.JoinType == OrderItemJoinType.扫描金额码)
                        {
                            continueAction = false;
                            result = "扫描金额码的商品不允许修改数量";
                        }

                        if (continueAction)
                        {
                            // The callback completes at once, so after the permission step this
                            // case makes no order change of its own.
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                        }
                        break;
                    }
                case ModuleKeyCode.packageChange://普通模式下的“套改单”
                    {
                        #region 套改单前的判断条件
                        // Rounding a line into a package needs an open order and a selected line
                        // that is weighed (WeightFlag 1) with ProductWeightWay.Steelyard. Weighed
                        // lines priced another way are refused with their own message. Set-meal
                        // details and gifted lines are refused as well.
                        var continueAction = true;

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        //非称重的商品项，不允许使用套改单
                        if (continueAction && selectedOrderItem!.WeightFlag != 1)
                        {
                            continueAction = false;
                            result = "非称重商品不能使用凑整";
                        }

                        //称品名改价的商品项，不允许使用套改单
                        if (continueAction && (selectedOrderItem!.WeightFlag == 1 && selectedOrderItem.WeightWay != ProductWeightWay.Steelyard))
                        {
                            continueAction = false;
                            result = "非记重称重商品不能使用凑整";
                        }

                        //套餐的明细项不允许修改数量
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许单独更改套餐明细数量";
                        }

                        //赠送的商品不允许修改数量
                        if (continueAction && selectedOrderItem!.GiftQuantity > 0)
                        {
                            continueAction = false;
                            result = "已赠送的商品记录不可更改数量";
                        }
                        #endregion

                        if (continueAction)
                        {
                            // Unlike the other cases, the permission code passed to CheckAuthz is
                            // the caller's _permissionCode, which is the empty string when the
                            // caller omits it. It is not the code PermissionUtils maps from the
                            // key.
                            await CheckAuthz(_keyCode, _permissionCode, async a =>
                            {
                                // Any Package line whose MainIndex equals the selected line's
                                // InnerSn makes the callback stop after setting result. Because
                                // result is written inside the callback, the final error display
                                // shows it only if the callback has finished by the time
                                // CheckAuthz returns.
                                foreach (var selectItem in OrderObject.OrderItems)
                                {
                                    if (selectItem.JoinType == OrderItemJoinType.Package)
                                            {
                                        if (selectItem.MainIndex == selectedOrderItem.InnerSn)
                                        {
                                            result = "操作失败 当前选中套餐明细";
                                            return;
                                        }
                                    }
                                }
                                // A selected line that is itself a Package line is refused; only
                                // otherwise does the rounding dialog open.
                                if (selectedOrderItem.JoinType != OrderItemJoinType.Package)
                                {
                                    var hashMap = new Dictionary<string, object>();
                                    // OnAcceptClick reads the entry packageChange_int from the
                                    // dialog's Items. A non-null value goes through clc to
                                    // TransferOrderItemToPackage, together with the selected
                                    // line's InnerSn, or -1 when selectedOrderItem is null by
                                    // then. A null value shows the share error instead.
                                    hashMap.Add("OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (_) =>
                                    {
                                        var newQty = _.Items["packageChange_int"];
                                        if (newQty != null)
                                        {
                                            await orderBusiness.TransferOrderItemToPackage(orderObject, selectedOrderItem?.InnerSn??-1, clc(newQty));
                                            StateHasChanged();
                                        }
                                        else
                                        {
                                            await AlertDialog.ShowErrorMessage("凑整份额错误");
                                        }
                                    }));

                                    // The PackageChange dialog gets the callback map as its
                                    // component parameters, so the transfer can only run from its
                                    // accept event.
                                    await AlertDialog.ShowDialog<PackageChange, DialogResult>(new DialogCompOption
                                    {
                                        Title = "套改单",
                                        Size = BootstrapBlazor.Components.Size.Medium,
                                        ComponentParamters = hashMap
                                    });
                                }
                                else
                                {
                                    result = "操作失败 当前选中是套餐";
                                }
                             });
                        }
                        break;
                    }
                case ModuleKeyCode.weightContinue://称重连续称重
                    #region 连续称重
                    {
                        var continueAction = true;

                        // Continuous weighing requires an open order and
                        // orderBusiness.WeightContinueSwitch() returning true. Either failure sets
                        // result and skips the permission step.
                        if (continueAction && (orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成))
                        {
                            continueAction = false;
                            result = "订单已结账，可以继续收银";
                        }

                        if (continueAction && !orderBusiness.WeightContinueSwitch())
                        {
                            continueAction = false;
                            result = "操作失败！未启用连续称重！";
                        }

                        if (continueAction)
                        {
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), async a =>
                            {
                                // Each run replaces ContinueWeightItemPluObject with a fresh
                                // object. Its limit is read from the continueWeightLimitQuantity
                                // line sales setting and converted to decimal.
                                ContinueWeightItemPluObject = new ContinueWeightItemPlu
                                {
                                    ContinueWeightLimitQuantity = BusinessDataCache.Cache.GetLineSalesSetting("continueWeightLimitQuantity").ConvertTo<decimal>(),
                                };
                                var hashMap = new Dictionary<string, object>();
                                // On accept, the input named weightContinueQuantity is focused and
                                // the page's current weight is copied into WeightContinueQuantity.
                                // The stored value is therefore the reading at the moment of
                                // acceptance, not when the dialog opened.
                                hashMap.Add("OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, (_) =>
                                {
                                    InputFocus("weightContinueQuantity");
                                    var weightContinueQuantity = weight;
                                    ContinueWeightItemPluObject.WeightContinueQuantity = weightContinueQuantity;
                                }));

                                await AlertDialog.ShowDialog<ContinueWeightItemPlu, DialogResult>(new DialogCompOption
                                {
                                    Title = "弹框",
                                    Size = BootstrapBlazor.Components.Size.Medium,
                                    ComponentParamters = hashMap
                                });
                            });
                        }
                    }
                    break;
                    #endregion
                case ModuleKeyCode.deletProduct://删菜
                    {
                        #region 删菜前的判断条件
                        // The delete guards refuse completed orders, missing selections and
                        // set-meal detail rows. Gifted lines pass here; in normal mode they meet a
                        // confirmation before removal further down.
                        var continueAction = true;

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }
                        //不允许单独删除套餐明细
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许单独删除套餐明细";
                        }

                        #endregion
                        if (continueAction)
                        {
                            //连续称重 并且选中项重量与手动删除的重量不一致时 给出提醒
                            if (selectedOrderItem.WeightFlag == 1 && selectedOrderItem.WeightWay == ProductWeightWay.Steelyard && WeightUtils.Instance.Weight != 0 && orderBusiness.WeightContinueSwitch())
                            {
                                // The cashier must confirm the goods were taken off the scale. Any
                                // answer but Yes stops the delete with no message, because result
                                // stays empty.
                                var r = await AlertDialog.ShowConfirm("是否已拿下对应的商品", "操作提示", true);
                                if (r == DialogResult.Yes)
                                {
                                    //如果电子秤可以称重
                                    if (WeightUtils.Instance.Status == WeightStatusEnum.待称重)
                                    {
                                        // With the scale ready (WeightStatusEnum.待称重), its reading
                                        // must equal the total quantity orderBusiness reports for
                                        // the selected weighed product. E.g. a total of 0.500
                                        // passes with a reading of 0.500 and fails with 0.480. A
                                        // scale in any other state also blocks the delete.
                                        decimal totalQuantity = orderBusiness.GetWeightProductTotalQuantity(orderObject, selectedOrderItem);
                                        if (WeightUtils.Instance.Weight != totalQuantity)
                                        {
                                            continueAction = false;
                                            result = "连续称重:拿下商品的重量和手动删除商品的重量不一致！请重试";
                                        }
                                    }
                                    else
                                    {
                                        continueAction = false;
                                        result = "连续称重:秤状态未稳定，请稳定后重试！";
                                    }
                                }
                                else
                                {
                                    continueAction = false;
                                }
                            }

                            if (continueAction)
                            {                                
                                await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), async a =>
                                {
                                    #region 普通/称重状态下判断弹出框
                                    // Weight menu mode and normal mode follow separate delete
                                    // paths with the same outline. Negotiated-price lines are
                                    // handled first. Lines above quantity 1 go to the quantity
                                    // delete dialog, and single lines are removed directly after a
                                    // permission check.
                                    if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.Weight)
                                    {
                                        // An order with no lines ends the callback after a toast.
                                        if (OrderObject!.OrderItems == null ||
                                            OrderObject.OrderItems.Count == 0)
                                        {
                                            OpenToast("操作失败", "订单中没有商品项");
                                            return;
                                        }
                                        if (weight == 0.000m)
                                            OpenToast("操作失败", "重量为零");
                                        if (CurrentOrderItemIndex < 0)
                                            OpenToast("操作失败", "请选择订单的商品项");
                                        OrderItem orderItem = selectedOrderItem;
                                        // Adds up the quantities on the order lines that share the
                                        // selected spec. A single line with quantity 3 gives 3
                                        // against 3, so it passes.
                                        var itemCount = orderObject.OrderItems.Where(x => x.SpecId == selectedOrderItem.SpecId).Sum(x => x.Quantity);
                                        if (itemCount < orderItem.Quantity)
                                        {
                                            OpenToast("操作失败", "购物车中没有这么多数量的商品");
                                        }
                                        else if (itemCount >= orderItem.Quantity)
                                        {
                                            /*面议商品删除*/
                                            if (String.IsNullOrWhiteSpace(orderItem.SpecId) && orderItem.RowType != OrderRowType.捆绑明)
                                            {
                                                // For a negotiated-price line (blank SpecId, not a
                                                // set-meal detail), the number of normal rows with
                                                // the same ProductId decides the path. With two such
                                                // rows prolen is 2 and the selected row is removed
                                                // at once; with one row the quantity delete dialog
                                                // opens instead. Either way the callback returns
                                                // afterwards.
                                                var prolen = orderObject.OrderItems.Where(it => it.ProductId == orderItem.ProductId && it.RowType == OrderRowType.普通).ToList().Count;
                                                if (prolen > 1)
                                                {
                                                    orderObject.OrderItems.Remove(orderItem);
                                                    OpenToast("操作成功", "");
                                                    StateHasChanged();
                                                }
                                                else
                                                {
                                                    // OP_KEY is opened before the DIA_COMMON_DELETE_KEY
                                                    // dialog that hosts CommonDelete. The page's
                                                    // OnAcceptClick handler is passed in to receive that
                                                    // dialog's accept event.
                                                    OpenDialog(OP_KEY);
                                                    OpenDialog(DIA_COMMON_DELETE_KEY, "数量删除", 500, 250, CommonDelete, new Dictionary<string, object>()
                                                    {
                                                { "OnAcceptClick", OnAcceptClick }
                                                    });
                                                }
                                                return;
                                            }
                                            // Lines above quantity 1 go to the quantity delete
                                            // dialog rather than being removed. A line at exactly
                                            // 1, or a weighed fraction such as 0.5, falls through
                                            // to whole-line removal.
                                            if (orderItem.Quantity > 1)
                                            {
                                                OpenDialog(OP_KEY);
                                                OpenDialog(DIA_COMMON_DELETE_KEY, "数量删除", 500, 250, CommonDelete, new Dictionary<string, object>()
                                                {
                                                    { "OnAcceptClick", OnAcceptClick }
                                                });
                                            }
                                            else
                                            {
                                                #region 判断权限
                                                // Without delete permission for the current menu
                                                // mode, OnYesOrNoFunction offers the authorization
                                                // prompt under the OrderItemDelete key, and the line
                                                // stays in the order.
                                                bool isGo = await orderBusiness.CheckUserPermissionByKeyCodeAsync(CashierMenuItemMode, KeyCode.delete, selectedOrderItem);
                                                if (!isGo)
                                                {
                                                    OnYesOrNoFunction("当前登录用户没有权限，是否进入授权？", "", "OrderItemDelete", KeyCode.delete);
                                                    return;
                                                }
                                                // The index must be read before Remove, because
                                                // after removal IndexOf no longer finds the line.
                                                // The dining branch uses it to put the line back at
                                                // its old position.
                                                var removedIndex = orderObject.OrderItems.IndexOf(orderItem);

                                                #endregion
                                                orderObject.OrderItems.Remove(orderItem);                                                
                                                // For a dining order, the deleted line is appended
                                                // to the first service order with state -1 and a
                                                // deleted status. The service order is then put back
                                                // at the end of the list and synced to the order.
                                                // Without a service order the line is put back and
                                                // the delete is reported as failed.
                                                if (OrderObject.OrderSource == OrderSource.dining)
                                                {
                                                    QueryServOrderModel(OrderObject.SourceNotes);
                                                    if (ServerOrderList.Count() <= 0)
                                                    {
                                                        orderObject.OrderItems.Insert(removedIndex, orderItem);
                                                        OpenToast("操作失败", "当前订单项对应的服务单不存在！");
                                                        return;
                                                    }
                                                    var element = ServerOrderList.First();
                                                    ServerOrderList.Remove(element);
                                                    var serverOrderModel = ConvertToServerOrderModelFromOrderItem(orderItem);
                                                    serverOrderModel.State = -1;
                                                    serverOrderModel.StateStr = ServerOrderConsts.DELETED_STATEMENT();
                                                    element.OrderDetailList.Add(serverOrderModel.Value);
                                                    ServerOrderList.Add(element);
                                                    SyncServerOrderModelToOrderObject(element);
                                                }
                                               
                                                // Amounts are recalculated after the removal on both
                                                // dining and other orders, before the success toast
                                                // and re-render.
                                                await orderBusiness.CalcOrderAmount(OrderObject);
                                                OpenToast("操作成功", "");
                                                StateHasChanged();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In normal mode the negotiated-item branch returns after
                                        // opening its dialog. The weight mode branch does the same.
                                        if (selectedOrderItem == null)
                                        {
                                            // In normal mode, a missing selection closes the
                                            // OP_KEY dialog as well as showing the toast, then
                                            // ends the callback.
                                            OpenToast("操作失败", "订单项selectedOrderItem不能为空");
                                            CloseDialog(OP_KEY);
                                            return;
                                        }
                                        // Totals the same way as in Weight mode: the quantities of
                                        // every line sharing the selected SpecId, including the
                                        // selected line when it is in the list.
                                        var itemCount = orderObject.OrderItems.Where(x => x.SpecId == selectedOrderItem.SpecId).Sum(x => x.Quantity);
                                        if (itemCount < selectedOrderItem.Quantity)
                                        {
                                            OpenToast("操作失败", "购物车中没有这么多数量的商品");
                                        }
                                        else if (itemCount >= selectedOrderItem.Quantity)
                                        {
                                            /*面议商品删除*/
                                            if (String.IsNullOrWhiteSpace(selectedOrderItem.SpecId) && selectedOrderItem.RowType != OrderRowType.捆绑明)
                                            {
                                                var prolen = orderObject.OrderItems.Where(it => it.ProductId == selectedOrderItem.ProductId && it.RowType == OrderRowType.普通).ToList().Count;
                                                if (prolen > 1)
                                                {
                                                    // In normal mode, the direct removal of a
                                                    // negotiated-price row is gated by the delete
                                                    // permission and followed by CalcOrderAmount, so
                                                    // totals reflect the removed row.
                                                    bool canDelete = await orderBusiness.CheckUserPermissionByKeyCodeAsync(CashierMenuItemMode, KeyCode.delete, selectedOrderItem);
                                                    if (!canDelete)
                                                    {
                                                        OnYesOrNoFunction("当前登录用户没有权限，是否进入授权？", "", "OrderItemDelete", KeyCode.delete);
                                                        return;
                                                    }
                                                    orderObject.OrderItems.Remove(selectedOrderItem);
                                                    await orderBusiness.CalcOrderAmount(OrderObject);
                                                    OpenToast("操作成功", "");
                                                    StateHasChanged();
                                                    return;
                                                }
                                                else
                                                {
                                                    OpenDialog(OP_KEY);
                                                    OpenDialog(DIA_COMMON_DELETE_KEY, "数量删除", 500, 250, CommonDelete, new Dictionary<string, object>()
                                                    {
                                                        { "OnAcceptClick", OnAcceptClick }
                                                    });

                                                    return;
                                                }
                                            }
                                            // Here too a quantity above 1 opens the quantity
                                            // delete dialog and returns. E.g. quantity 3 opens it,
                                            // while quantity 1 goes on to the removal below.
                                            if (selectedOrderItem.Quantity > 1)
                                            {
                                                OpenDialog(OP_KEY);
                                                OpenDialog(DIA_COMMON_DELETE_KEY, "数量删除", 500, 250, CommonDelete, new Dictionary<string, object>()
                                                {
                                                    { "OnAcceptClick", OnAcceptClick }
                                                });
                                                return;
                                            }
                                            else
                                            {

                                                #region 判断权限
                                                bool isDelete = await orderBusiness.CheckUserPermissionByKeyCodeAsync(CashierMenuItemMode, KeyCode.delete, selectedOrderItem);
                                                if (!isDelete)
                                                {
                                                    OnYesOrNoFunction("当前登录用户没有权限，是否进入授权？", "", "OrderItemDelete", KeyCode.delete);
                                                    return;
                                                }

                                                #endregion

                                                // This finds the position of the selected line itself.
                                                var Tindex = orderObject.OrderItems.IndexOf(selectedOrderItem);
                                                #region confirm框
                                                // A line with GiftQuantity above zero needs
                                                // confirmation that deleting it cancels the gift.
                                                // Any answer but Yes leaves the order unchanged
                                                // without a message, while lines without gifts are
                                                // removed straight away.
                                                if (orderObject.OrderItems[Tindex].GiftQuantity > 0)
                                                {
                                                    var confirmResult = await AlertDialog.ShowConfirm(
                                                        "此商品已存在赠菜记录，如果继续删除/降低数量将会取消赠菜状态",
                                                        "操作提示", true);
                                                    if (confirmResult == DialogResult.Yes)
                                                    {
                                                        orderObject.OrderItems.Remove(orderObject.OrderItems[Tindex]);
                                                        await orderBusiness.CalcOrderAmount(OrderObject);
                                                        OpenToast("操作成功", "");
                                                        StateHasChanged();
                                                    }
                                                }
                                                else
                                                {
                                                    orderObject.OrderItems.Remove(orderObject.OrderItems[Tindex]);
                                                    await orderBusiness.CalcOrderAmount(OrderObject);
                                                    OpenToast("操作成功", "");
                                                    StateHasChanged();
                                                }
                                                #endregion
                                            }
                                        }
                                    }
                                    #endregion
                                });
                            }
                        }
                        break;
                    }
                case ModuleKeyCode.order://新开单
                    // Starting a new order goes straight to DoDestoryOrder, with no guard or
                    // permission check in this method.
                    await DoDestoryOrder();
                    break;
                case ModuleKeyCode.discount://单品折扣
                    {
                        var continueAction = true;

                        // Single-item discount is refused for completed orders, missing
                        // selections, lines whose ForeDiscount is 0, set-meal details and gifted
                        // lines.
                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        if (continueAction && selectedOrderItem!.ForeDiscount == 0)
                        {
                            continueAction = false;
                            result = "商品禁止折扣";
                        }

                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许对套餐明细折扣";
                        }

                        if (continueAction && selectedOrderItem!.GiftQuantity > 0)
                        {
                            continueAction = false;
                            result = "已赠送的商品记录不可折扣";
                        }

                        // When the line carries a member-level promotion, the
                        // allow_discount_for_vipdiscount_product line sales setting decides. Only
                        // the exact text "0" blocks the discount; a null or empty setting, or any
                        // other text, lets it through.
                        if (continueAction && selectedOrderItem!.Promotions != null)
                        {
                            if (selectedOrderItem.Promotions.Exists(x => x.PromotionType == PromotionType.会员等级优惠))
                            {
                                string allowVipDiscount = BusinessDataCache.Cache.GetLineSalesSetting("allow_discount_for_vipdiscount_product");
                                if (!string.IsNullOrEmpty(allowVipDiscount) && allowVipDiscount.Equals("0"))
                                {
                                    continueAction = false;
                                    result = "会员优惠的基础上不允许手工打折";
                                }
                            }
                        }

                        // Online promotions are checked the same way against
                        // allow_discount_for_promotioned_product. The two settings are read
                        // independently, so either one can block on its own.
                        if (continueAction && selectedOrderItem!.Promotions != null)
                        {
                            if (selectedOrderItem.Promotions.Exists(x => x.PromotionType == PromotionType.线上促销))
                            {
                                string allowPromotioned = BusinessDataCache.Cache.GetLineSalesSetting("allow_discount_for_promotioned_product");
                                if (!string.IsNullOrEmpty(allowPromotioned) && allowPromotioned.Equals("0"))
                                {
                                    continueAction = false;
                                    result = "参与促销优惠后的商品不允许再做单品打折";
                                }
                            }
                        }

                        if (continueAction)
                        {
                            // Once the guards pass, only the permission step runs; its callback
                            // has nothing to do.
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                        }
                        break;
                    }
                case ModuleKeyCode.bargain://改价
                    {
                        var continueAction = true;

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        // Price changes are refused when ForeBargain is 0. The online-promotion
                        // test that follows reads the same allow_discount_for_promotioned_product
                        // setting as the discount case, so one setting governs both actions.
                        if (continueAction && selectedOrderItem!.ForeBargain == 0)
                        {
                            continueAction = false;
                            result = "商品禁止改价";
                        }

                        if (continueAction && selectedOrderItem!.Promotions != null)
                        {
                            if (selectedOrderItem.Promotions.Exists(x => x.PromotionType == PromotionType.线上促销))
                            {
                                string allowPromotioned = BusinessDataCache.Cache.GetLineSalesSetting("allow_discount_for_promotioned_product");
                                if (!string.IsNullOrEmpty(allowPromotioned) && allowPromotioned.Equals("0"))
                                {
                                    continueAction = false;
                                    result = "参与促销优惠后的商品不允许再做单品议价";
                                }
                            }
                        }

                        // The set-meal detail and gift tests come after the promotion test, so a
                        // line failing several checks keeps the promotion message.
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许对套餐明细改价";
                        }

                        if (continueAction && selectedOrderItem!.GiftQuantity > 0)
                        {
                            continueAction = false;
                            result = "已赠送的商品记录不可改价";
                        }

                        if (continueAction)
                        {
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                        }
                        break;
                    }
                case ModuleKeyCode.gift://赠送
                    {
                        var continueAction = true;

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        // Gifting is refused when the line's ForeGift is 0 or when it is a
                        // set-meal detail row. Lines that already carry gifts are not excluded
                        // here.
                        if (continueAction && selectedOrderItem!.ForeGift == 0)
                        {
                            continueAction = false;
                            result = "该商品禁止赠送";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许赠送套餐明细";
                        }

                        if (continueAction)
                        {
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                        }
                        break;
                    }
                case ModuleKeyCode.vip://会员
                    // When an open order already has a Member, its information is shown through
                    // ShowVipInfo. Otherwise, including when orderObject is null, the flow goes to
                    // CheckAuthz for the vip key.
                    if (orderObject != null && orderObject.OrderStatus != OrderStatus.已完成 && orderObject.OrderStatus != OrderStatus.已完成 && orderObject.Member != null)
                    {
                        await ShowVipInfo();
                    }
                    else
                    {
                        await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                    }
                    break;
                case ModuleKeyCode.trainingMode://教学模式
                    // TrainingModeChange runs before the permission step and regardless of its
                    // outcome.
                    TrainingModeChange();
                    await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                    break;
                case ModuleKeyCode.unPublished://挂单
                    // Gd and Qd are awaited with no guard or permission check in this method.
                    await Gd();
                    break;
                case ModuleKeyCode.takeOrder://取单
                    await Qd();
                    break;
                case ModuleKeyCode.getOneself://自助取货
                    if (string.IsNullOrEmpty(keyData))
                    {
                        await CheckOut(keyData);
                    }
                    break;
                case ModuleKeyCode.description://订单备注
                    {
                        #region 订单备注前的判断条件
                        var continueAction = true;
                        // An order note needs only an open order; OpenDescription is awaited
                        // without a permission check.
                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }
                        #endregion

                        if (continueAction)
                        {
                            await OpenDescription();
                        }
                        break;
                    }
                case ModuleKeyCode.productMode://商品模式
                    // Switching to product mode sets the Normal menu mode first. It then discards
                    // the current order through DestoryOrderObject and calls TrainingModeChange,
                    // with no guard or permission step.
                    BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Normal;
                    await DestoryOrderObject(true, true);
                    TrainingModeChange();
                    break;
                case ModuleKeyCode.checkOut:
                    {
                        // The checkOut key only runs the permission step, with a callback that
                        // completes at once.
                        await CheckAuthz(ModuleKeyCode.checkOut, PermissionUtils.GetModulePermission(ModuleKeyCode.checkOut), a => Task.CompletedTask);
                        break;
                    }


                case ModuleKeyCode.electronicScale://手工输入称重重量
                    {
                        var continueAction = true;
                        // Manual weight entry needs the SteelyardEnable global config flag to be
                        // true. Otherwise result is set and the form never opens.
                        var isOk = BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable", false);
                        if (continueAction && !isOk)
                        {
                            continueAction = false;
                            result = "未启用电子秤";
                        }

                        if (continueAction)
                        {
                            await CheckAuthz(ModuleKeyCode.electronicScale, PermissionUtils.GetModulePermission(ModuleKeyCode.electronicScale), async a =>
                            {
                                // The form opens through OpenDialogAndCloseShopPanel under the
                                // electronicScale key, with fixed placement and size arguments.
                                await OpenDialogAndCloseShopPanel<ElectronicScaleForm>("electronicScale", "手工输入称重重量", 720, 100, 500, 470);
                            });
                        }
                        break;
                    }
                case ModuleKeyCode.electronicScaleLogin:// 电子秤登录
                    {
                        var continueAction = true;
                        // Scale login uses the same SteelyardEnable gate and opens
                        // ElectronicScaleLoginForm the same way.
                        var isOk = BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable", false);
                        if (continueAction && !isOk)
                        {
                            continueAction = false;
                            result = "未启用电子秤";
                        }


                        if (continueAction)
                        {
                            await CheckAuthz(ModuleKeyCode.electronicScaleLogin, PermissionUtils.GetModulePermission(ModuleKeyCode.electronicScaleLogin), async a =>
                            {
                                await OpenDialogAndCloseShopPanel<ElectronicScaleLoginForm>("ElectronicScaleLoginForm", "电子秤登录", 720, 100, 500, 460);
                            });
                        }
                        break;
                    }
                case ModuleKeyCode.weightContinueIncrease://连续称重加量
                    {
                        var continueAction = true;
                        var isOk = BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable", false);
                        // Unlike most cases, these refusals are shown directly with
                        // ShowErrorMessage and result stays empty. The final check therefore does
                        // not show them a second time.
                        if (continueAction && !isOk)
                        {
                            continueAction = false;
                            await AlertDialog.ShowErrorMessage("未启用电子秤");
                        }

                        if (continueAction && (orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成))
                        {
                            continueAction = false;
                            await AlertDialog.ShowErrorMessage("订单已结账，可以继续收银");
                        }

                        if (continueAction)
                        {
                            // Permission is checked under the weightContinue key and its mapped
                            // permission, not under weightContinueIncrease. The callback is
                            // WeightContinueIncrease itself.
                            await CheckAuthz(ModuleKeyCode.weightContinue, PermissionUtils.GetModulePermission(ModuleKeyCode.weightContinue), a => WeightContinueIncrease());
                        }
                        break;
                    }
                case ModuleKeyCode.practice://做法
                    {
                        var continueAction = true;

                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }

                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }

                        // Only bundle main rows (OrderRowType.捆绑主) are refused here, so set-meal
                        // details and ordinary rows both pass to the permission step.
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑主)
                        {
                            continueAction = false;
                            result = "只能对套餐明细设置做法";
                        }

                        if (continueAction)
                        {
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                        }
                        break;
                    }
                case ModuleKeyCode.otherFunction:
                    // otherFunction runs only the permission step, with a callback that completes
                    // at once.
                    await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => Task.CompletedTask);
                    break;
                case ModuleKeyCode.more://更多
                    // The More menu opens MoreMenuForm in a large dialog whose accept callback
                    // completes at once.
                    await AlertDialog.ShowDialog<MoreMenuForm, DialogResult>(new DialogCompOption
                    {
                        Title = "更多",
                        Size = BootstrapBlazor.Components.Size.Large,
                        ComponentParamters = new Dictionary<string, object>
                        {
                            ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, (_) => Task.CompletedTask)
                        }
                    });
                    break;
                case ModuleKeyCode.setMeal://更换规格
                    {
                        #region 更换规格判断条件
                        var continueAction = true;
                        if (continueAction && orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
                        {
                            continueAction = false;
                            result = "订单已结账";
                        }
                        if (continueAction && selectedOrderItem == null)
                        {
                            continueAction = false;
                            result = "您没有选择要操作的商品";
                        }
                        if (continueAction && selectedOrderItem!.RowType == OrderRowType.捆绑明)
                        {
                            continueAction = false;
                            result = "不允许对套餐明细更换规格";
                        }
                        if (continueAction)
                        {
                            // A product needs at least two specs to switch between. A null
                            // SpecList, or one with a single entry, stops the case.
                            if (selectedOrderItem!.ProductExt.SpecList == null || selectedOrderItem!.ProductExt.SpecList.Count < 2)
                            {
                                continueAction = false;
                                result = "当前商品没有多种规格";
                            }
                        }
                        #endregion
                        if (continueAction)
                        {
                            await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), async a =>
                            {
                                string key = "changespecform";
                                // Spec changes need SockerGlobeState to report online. When
                                // offline, the page pushes an OfflinePage through Navigation
                                // instead of opening the form.
                                if (SockerGlobeState.NetworkStatus == NetworkStatus.Online)
                                {
                                    // The changespecform key is opened first and also passed to
                                    // the form as currentDiaKey1. The accept callback closes that
                                    // same key after the update.
                                    OpenDialog(key);
                                    OpenDialog("ChangeSpecForm", "请选择商品规格", 600, 200, ChangeSpecForm, new Dictionary<string, object>
                                    {
                                        {"currentDiaKey1", key},
                                        {
                                            "OnAcceptClick",
                                            EventCallback.Factory.Create<TransparentEventArgs>(this,
                                                async (args) =>
                                                {
                                                    // Every entry with a non-blank Key overwrites SpecId
                                                    // and DisplayName, so with several entries the last
                                                    // one wins. Amounts are then recalculated before the
                                                    // toast and the close.
                                                    foreach (var eachItem in args.Items)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(eachItem.Key))
                                                        {
                                                            selectedOrderItem!.SpecId = eachItem.Key;
                                                            selectedOrderItem!.DisplayName = eachItem.Value.ToString();
                                                        }
                                                    }

                                                    await orderBusiness.CalcOrderAmount(orderObject);

                                                    OpenToast("操作成功", "");
                                                    CloseDialog(key);
                                                    StateHasChanged();
                                                })
                                        },
                                        {"keyCode",(int)KeyCode.changeSpec},
                                        {"productId",selectedOrderItem.ProductId},
                                        {"vipLevelPrice",selectedOrderItem.VipLevelPrice},
                                        {"SpecId",selectedOrderItem.SpecId}
                                    });
                                    StateHasChanged();
                                }
                                else
                                {
                                    OfflinePage offline = new OfflinePage();
                                    await Navigation.PushAsync(offline);
                                }
                            });
                        }
                        break;
                    }
                case ModuleKeyCode.salesInfo:
                    // Existing salesperson information is shown when an open order has a SalesCode
                    // or the selected line has one. Otherwise the permission step runs with
                    // ShowSalesGuideBlazor as its callback.
                    if ((orderObject != null && orderObject.OrderStatus != OrderStatus.已完成 && orderObject.OrderStatus != OrderStatus.已完成 && !string.IsNullOrWhiteSpace(orderObject.SalesCode)) || (selectedOrderItem != null && !string.IsNullOrWhiteSpace(selectedOrderItem.SalesCode)))
                    {
                        //展示导购员回调
                        await ShowSalesInfo();
                    }
                    else
                    {
                        //导购员设置
                        await CheckAuthz(_keyCode, PermissionUtils.GetModulePermission(_keyCode), a => ShowSalesGuideBlazor());
                    }
                    break;

                default:
                    // Any key not listed above falls here and gets the not-yet-available message.
                    result = "暂未开放，敬请期待";
                    break;
            }

            // Blank or whitespace-only text counts as success. Anything else is shown once as an
            // error before being returned to the caller.
            if (!string.IsNullOrWhiteSpace(result))
            {
                await AlertDialog.ShowErrorMessage(result);
            }
            return result;
        }
    }
}
