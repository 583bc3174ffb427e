/*
 * Adds products to the cashier's current order grid. The first AddGridRow overload replaces a
 * missing, confirmed or cancelled order, stops the weighing timer, checks data authorization and
 * deep-clones the product. Unless salesman selection handles it, the clone then goes down the
 * weighing path. The second overload turns a product and master row into order items and runs
 * promotions, VIP and plus discounts on each. In a finally block it then recalculates totals, may
 * open weight rounding, re-adds any promotion split remainder through itself, and refreshes the
 * page.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        private async Task AddGridRow(ProductExt product, decimal quantity, OrderItemJoinType joinType, decimal labelAmount = 0)
        {
            // New items must not land on a finished order, so a null, confirmed or cancelled order
            // is destroyed and rebuilt first.
            if (orderObject == null || orderObject.OrderStatus is OrderStatus.Confirmed or OrderStatus.已取消) await DestoryOrderObject(true, true);

            // 清除称重计时器
            try
            {
                // A failure to stop the timer is only logged, so adding the product still goes
                // ahead.
                timer?.Change(-1, -1);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message);
            }

            // Item1 is the pass flag and Item2 the message shown when it fails; a rejected product
            // is never added.
            var checkRes = OrderBusiness.Instance.CheckDataAuth(product);
            if (!checkRes.Item1)
            {
                await (AlertDialog.ShowErrorMessage(checkRes.Item2));
                return;
            }

            // The row works on an independent copy, so later changes to it leave the caller's
            // product untouched.
            var productNew = ObjectCopyUtil.DeepCloneByEmit(product);
            // The method goes on to weighing only when this returns false.
            if (!await SelectSaleManEnable(productNew, quantity, joinType, labelAmount))
            {
                LogUtil.Info($"选择商品<{productNew.Name}>");
                await AddGridRowGetWeight(productNew, quantity, joinType, labelAmount);

                // While the scale is running, the weight component is bound to the selected row so
                // live readings go to it.
                if (WeightUtils.Instance.StartingFlag && weightComp != null && selectedOrderItem != null)
                {
                    weightComp.BindUi(selectedOrderItem);
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// The result is true when adding threw and was logged, and false on success or when
        /// BeforeAddGridRow refuses the row.
        /// </summary>
        private async Task<bool> AddGridRow(ProductExt product, OrderItem master)
        {
            if (!await BeforeAddGridRow(master)) return false;

            var stopwatch = Stopwatch.StartNew();
            var hasException = false;
            var needUpdateAllRow = false;
            // Item2 asks for a full grid refresh, and Item3 is the quantity a promotion covered;
            // both are read after the loop.
            Tuple<bool, bool, decimal> calcResult = null;
            decimal itemQuantity = default;
            OrderItem splitItem = null;
            try
            {
                try
                {
                    orderBusiness.AddMalingPromotion(master);
                    var generateRes = orderBusiness.GenerateOrderItem(orderObject, product, master, false);
                    LogUtil.Info($"addgridrow 耗时1：{stopwatch.ElapsedMilliseconds}");
                    // The generated items in Item3 are only used when Item1 reports success.
                    if (generateRes.Item1)
                    {
                        foreach (var item in generateRes.Item3)
                        {
                            orderObject.Items.Add(item);
                            itemQuantity = item.Quantity;
                            // The item is added to the order before promotion calculation so the
                            // engine sees it among the order's items.
                            calcResult = await PromotionEngine.Calculate(orderObject, item);
                            LogUtil.Info($"addgridrow 耗时3：{stopwatch.ElapsedMilliseconds}");
                            if (calcResult.Item2 && !needUpdateAllRow)
                            {
                                needUpdateAllRow = true;
                            }

                            // Example: a row of quantity 5 where a promotion covers 3 is marked
                            // for splitting, and the finally block later adds a row of 2.
                            if (calcResult.Item3 != itemQuantity && calcResult.Item3 != 0)
                            {
                                splitItem = item;
                            }

                            ApplyVipDiscount(item, false);
                            LogUtil.Info($"addgridrow 耗时5：{stopwatch.ElapsedMilliseconds}");
                            OrderBusiness.Calculate(item, false);
                            var plusApplied = ApplyPlusDiscount(item, false);
                            LogUtil.Info($"addgridrow 耗时7：{stopwatch.ElapsedMilliseconds}");
                            if (plusApplied)
                            {
                                // The plus discount changes the item's price, so its amounts are
                                // calculated again.
                                OrderBusiness.Calculate(item, false);
                            }

                            await SetCutItem(item);
                            if (item.WeightContinue)
                            {
                                orderObject.WeightContinueItems.Add(item);
                            }

                            if (BusinessConsts.EnableVice)
                            {
                                MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.AddItem, item), null);
                            }

                            orderBusiness.PrintItemLabel(orderObject, item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown; the caller only sees the returned flag.
                    hasException = true;
                    LogUtil.Error(ex, "单品加入购物车异常");
                }
            }
            finally
            {
                // The finally block runs even after an exception, so totals, split rows and the
                // display still get updated.
                if (needUpdateAllRow)
                {
                    await UpdateGridAllRow();
                    LogUtil.Info($"addgridrow 耗时104：{stopwatch.ElapsedMilliseconds}");
                }
                else
                {
                    OrderBusiness.Calculate(orderObject);
                }

                LogUtil.Info($"addgridrow 总耗时：{stopwatch.ElapsedMilliseconds}");

                // Weight rounding opens automatically only for a steelyard-weighed, non-ordinary,
                // non-gift, non-split selected row, with weight-continue off and the line setting
                // "weight_round_open_auto" equal to "1".
                if (selectedOrderItem != null && selectedOrderItem.WeightFlag == 1 && selectedOrderItem.WeightWay == ProductWeightWay.Steelyard &&
                    selectedOrderItem.RowType != OrderRowType.普通 && selectedOrderItem.GiftQuantity == 0 &&
                    !selectedOrderItem.SplitFlag && !orderBusiness.WeightContinueSwitch() &&
                    BusinessDataCache.Cache.GetLineSalesSetting("weight_round_open_auto") == "1")
                {
                    await MenuAction(ModuleKeyCode.WeightRound, PermissionUtils.GetModulePermission(ModuleKeyCode.WeightRound));
                }

                if (splitItem != null)
                {
                    var splitProduct = splitItem.ProductExt;
                    var splitOrderItem = orderBusiness.NewOrderItem(orderObject, splitProduct, OrderItemJoinType.Split);
                    // Continuing the example, the new row gets 5 - 3 = 2 and is flagged as a
                    // split.
                    splitOrderItem.Quantity = itemQuantity - calcResult.Item3;
                    splitOrderItem.SplitFlag = true;
                    // The remainder goes through this same pipeline, so it gets its own promotion,
                    // discount and refresh pass, and its result is ignored.
                    await AddGridRow(splitProduct, splitOrderItem);
                }

                await ContactProduct(selectedOrderItem);
                await RefreshSales();
                await RefreshSummary();
                await ScrollToSelectedItem();
                await InvokeAsync(StateHasChanged);
            }

            return hasException;
        }

    }
}
