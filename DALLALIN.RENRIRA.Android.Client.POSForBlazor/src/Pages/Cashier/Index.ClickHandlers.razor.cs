/*
 * Handles the cashier page's button clicks: scale zero and tare, the cooking-method dialog, menu
 * dispatch, gift card sale, quantity plus and minus, and line removal. Quantity changes ask
 * orderBusiness for the affected order items. Each item is then repriced by a promotion
 * calculation, and its Tuple result decides whether the whole grid is refreshed or only that
 * item's row. Every affected item is written to the business log. All handlers work on the shared
 * orderObject and selectedOrderItem, so an item must be selected before the item handlers run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {

        /// <summary>
        /// Zeroes the scale, then runs AfterWeightZero on a thread-pool thread and waits for it to
        /// finish.
        /// </summary>
        private async Task WeightZero_Click(object sender, RoutedEventArgs e)
        {
            WeightUtils.Instance.ClearZero();
            await Task.Run(AfterWeightZero);
        }

        /// <summary>
        /// Tares the scale and reads PeelSkinResult only after a 500 ms delay, then logs success or
        /// failure with the store and worker names.
        /// </summary>
        private async Task WeightPeelSkin_Click(object sender, RoutedEventArgs e)
        {
            WeightUtils.Instance.PeelSkin();
            await Task.Delay(500);
            string result = WeightUtils.Instance.PeelSkinResult ? "去皮成功" : "去皮失败";
            string msg = string.Format("门店:{0},[{1}]执行了[去皮]操作,结果为:{2}", BusinessConsts.Store.Name, BusinessConsts.Worker.Name, result);
            this.WriteBizLog(LogAction.执行, ModuleKeyCode.WeightPeelSkin, msg);
        }

        /// <summary>
        /// The dialog gets selectedOrderItem itself plus OnAcceptClick_CB as its accept callback,
        /// so an edit lands on the order item and its row is redrawn there.
        /// </summary>
        private async Task ShowSeletedMakeDialog(RoutedEventArgs args)
        {
            var Option = new DialogCompOption
            {
                Title = "做法(" + selectedOrderItem.ProductName + ")",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>()
                {
                    { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, OnAcceptClick_CB) },
                    { "OrderItem", selectedOrderItem }
                }
            };
            await AlertDialog.ShowDialog<SelectMakeDialog, DialogResult>(Option);
        }

        /// <summary>
        /// Only an edit action redraws the row; any other action leaves the grid as it is.
        /// </summary>
        private async Task OnAcceptClick_CB(TransparentEventArgs args)
        {
            if (args.Action == TransparentAction.编辑)
            {
                await UpdateGridRow(selectedOrderItem);
            }
        }

        private async Task MenuButton_Click(TransparentEventArgs args)
        {
            if (args.Data is Module module)
            {
                _keyCode = new ModuleKeyCode();
                // If KeyCode does not parse, TryParse sets _keyCode to the enum's default value,
                // and that value is still passed to MenuAction.
                Enum.TryParse(module.KeyCode, out _keyCode);
                await MenuAction(_keyCode, module.PermissionCode);
            }
        }

        private async Task BuyGiftCard_Click(RoutedEventArgs args)
        {
            await AlertDialog.ShowDialog<GiftCardSaleDialog, DialogResult>(
                new DialogCompOption
                {
                    Title = "购买礼品卡",
                    Size = Size.Medium,
                }
            );
        }

        private async Task QuantityPlus_Click(RoutedEventArgs args)
        {
            // Can return several items, such as bundled goods or mobile-order lines with
            // promotions; each one is repriced and logged below.
            List<OrderItem> items = orderBusiness.QuantityPlus(orderObject, selectedOrderItem);

            // 如果更改了捆绑商品的数量，商品显示需要刷新
            bool refreshGrid = false;

            foreach (OrderItem item in items)
            {
                // 如果移动端订单的商品中存在优惠，可能返回有多个结果，因此，加一下下面的逻辑
                if (item.Promotions != null)
                {
                    // 加一者，将单价清空后，培训金额就无法显示（加一者特别处理）
                    // 当订单重新计算时，培训金额的单价会根据明细单价自动计算
                    var _p3 = item.Promotions?.Find(x => x.PromotionType == PromotionType.培训金额);

                    if (_p3 != null)
                    {
                        // Recomputes the training-amount promotion from its bargain price; for
                        // example, a price of 5 and a quantity of 3 give 15.
                        _p3.ReceivableAmount = _p3.BargainPrice * item.Quantity;
                    }
                }

                ApplyPlusDiscount(item);

                // The quantity is captured after ApplyPlusDiscount and before the promotion
                // calculation, which may keep fewer units.
                decimal _Q = item.Quantity;
                // Item2 reports a bundled-item change, and Item3 is the quantity the promotion
                // kept.
                Tuple<bool, bool, decimal> _Result = await PromotionBusiness.Calculate(orderObject, item);

                // 是否执行过捆绑商品的加一操作
                if (_Result.Item2)
                {
                    if (!refreshGrid)
                    {
                        refreshGrid = true;
                    }
                }
                else
                {
                    // Without a bundle change only this row is redrawn; bundle changes wait for a
                    // single full refresh after the loop.
                    await UpdateGridRow(item);
                }

                // When the promotion keeps fewer units than captured, the excess moves to a new
                // split line: with _Q = 3 and Item3 = 2, a line of quantity 1 is added. An Item3
                // of 0 adds nothing.
                if (_Result.Item3 != _Q && _Result.Item3 != 0)
                {
                    ProductExt _p = item.ProductExt;

                    // 促销计算的时候数量会超额
                    OrderItem newItem = orderBusiness.NewOrderItem(orderObject, _p, OrderItemJoinType.加一1进2剩余);
                    newItem.Quantity = _Q - _Result.Item3;

                    //框架分单标志
                    newItem.SplitFlag = true;

                    await AddGridRow(_p, newItem);
                }

                // 指定联系人商品(移动端订单存在商品发生变化的情况，即原先的商品变为自助点单的商品)
                // 在一定程度上造成了移动端订单的部分功能不可用,特此记录
                await ContactProduct(selectedOrderItem);

                string msg = string.Format("门店:{0},[{1}]执行了[数量加]操作,更改商品为[{2}]",
                    BusinessConsts.Store.Name,
                    BusinessConsts.Worker.Name,
                    item.ProductName
                );
                // One log entry per affected item, carrying its trade number, receivable amount,
                // barcode, spec and names.
                this.WriteBizLog(LogAction.执行,
                    ModuleKeyCode.QuantityPlus,
                    msg,
                    "",
                    item.TradeNo, item.ReceivableAmount, item.BarCode, item.SpecId, item.ProductName, item.SpecName
                );
            }

            // A single grid refresh covers every bundle change made in the loop.
            if (refreshGrid)
            {
                await RefreshGrid();
            }
        }

        private async Task QuantityMinus_Click(RoutedEventArgs args)
        {
            // 减1的时候套餐会退货
            List<OrderItem> items = orderBusiness.QuantityMinus(orderObject, selectedOrderItem);

            // 如果更改了捆绑商品的数量，商品显示需要刷新
            bool refreshGrid = false;

            foreach (OrderItem item in items)
            {
                // 如果移动端订单的商品中存在优惠，可能返回有多个结果，因此，加一下下面的逻辑
                if (item.Promotions != null)
                {
                    // 加一者，将单价清空后，培训金额就无法显示（加一者特别处理）
                    // 当订单重新计算时，培训金额的单价会根据明细单价自动计算
                    var _p3 = item.Promotions?.Find(x => x.PromotionType == PromotionType.培训金额);

                    if (_p3 != null)
                    {
                        _p3.ReceivableAmount = _p3.BargainPrice * item.Quantity;
                    }
                }

                // Only Item2 is used here, so unlike the plus path no excess line is split off.
                Tuple<bool, bool, decimal> _Result = await PromotionEngine.Calculate(orderObject, item);

                // 是否执行过捆绑商品的减一操作
                if (_Result.Item2 && !refreshGrid)
                {
                    refreshGrid = true;
                }

                // 指定联系人商品(移动端订单存在商品发生变化的情况，即原先的商品变为自助点单的商品)
                // 在一定程度上造成了移动端订单的部分功能不可用,特此记录
                await ContactProduct(selectedOrderItem);

                string msg = string.Format("门店:{0},[{1}]执行了[数量减]操作,更改商品为[{2}]",
                    BusinessConsts.Store.Name,
                    BusinessConsts.Worker.Name,
                    item.ProductName
                );
                this.WriteBizLog(LogAction.执行,
                    ModuleKeyCode.QuantityMinus,
                    msg,
                    "",
                    item.TradeNo, item.ReceivableAmount, item.BarCode, item.SpecId, item.ProductName, item.SpecName
                );
            }

            if (refreshGrid)
            {
                await RefreshGrid();
            }

            // The selected row is redrawn last, even after a full refresh.
            await UpdateGridRow(selectedOrderItem);
        }

        private async Task RemoveOrderItem_Click(RoutedEventArgs args)
        {
            OrderItem item = null;

            // The neighbour is chosen before removal because removing the item shifts the indices.
            var _index = orderObject.Items.IndexOf(selectedOrderItem);

            // For the first item, the next one is selected if it exists; any later item selects
            // the previous one. A sole item, or one not found (index -1), leaves item null. For
            // example, removing index 2 of 4 selects index 1.
            if (_index == 0)
            {
                if (orderObject.Items.Count > 1)
                {
                    item = orderObject.Items[_index + 1];
                }
            }
            else if (_index > 0)
            {
                item = orderObject.Items[_index - 1];
            }

            await RemoveOrderItem(selectedOrderItem);
            // Receives the chosen neighbour, or null when there is none.
            await SetCutItem(item);
        }
    }
}
