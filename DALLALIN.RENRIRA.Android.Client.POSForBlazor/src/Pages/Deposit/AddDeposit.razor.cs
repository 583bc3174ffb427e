/*
 * Dialog for depositing items from a member's order. OnSearch loads an order and its depositable
 * items by keyword and clears any earlier selection. OnItemSelected and OnSelectAll add
 * DeepCloneByEmit copies of items to selectedDepositItems, one per Id. OnItemQuantityChanged
 * clamps a quantity edit to the item's remaining amount. Submit checks the order, membership, the
 * selection and each quantity, asks for confirmation, and then creates the deposit through
 * DepositBusiness.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Deposit
{
    public partial class AddDeposit : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Returned by ShouldRender, so clearing it blocks re-rendering until it is set back to
        /// true.
        /// </summary>
        private bool shouldRender = true;
        private string keyword;
        private OrderObject order;
        private List<DepositOrderItem> depositItems;
        /// <summary>
        /// Filled only by OnItemSelected and OnSelectAll, and emptied on each search. Submit sends
        /// these entries, not depositItems.
        /// </summary>
        private List<DepositOrderItem> selectedDepositItems;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Runs only once, after the first render, when the table markup exists.
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        public override async Task Submit()
        {
            if (order == null)
            {
                await AlertDialog.ShowErrorMessage("订单信息不能为空");
                return;
            }
            if(order.IsMember != (int)YesOrNoEnum.Y)
            {
                await AlertDialog.ShowErrorMessage("只允许会员寄存");
                return;
            }
            if (selectedDepositItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择要寄存的商品");
                return;
            }
            foreach (var item in selectedDepositItems)
            {
                var itemProductName = item.ProductName;
                var itemSaleQuantity = item.SaleQuantity;
                var itemDepositQuantity = item.DepositQuantity;
                var itemQuantity = item.Quantity;
                // An item fails when its already-deposited amount plus the requested quantity
                // exceeds the sold amount. For example, sold 10, deposited 4, requested 7 gives 11
                // > 10, and the message shows 6.
                if(itemDepositQuantity + itemQuantity > itemSaleQuantity)
                {
                    // Remaining amount, rounded to 3 decimals for the message.
                    decimal remainQuantity = OrderUtils.ToRound(itemSaleQuantity - itemDepositQuantity, 3);
                    await AlertDialog.ShowErrorMessage($"商品[{itemProductName}]可寄存数量[{remainQuantity}]");
                    return;
                }
                if (itemQuantity == 0)
                {
                    await AlertDialog.ShowErrorMessage($"商品[{itemProductName}]可寄存数量[0]");
                    return;
                }
                // A negative quantity always passes the check above, so it is caught here.
                if (itemQuantity < 0)
                {
                    await AlertDialog.ShowErrorMessage($"商品[{itemProductName}]寄存数量非法");
                    return;
                }
            }
            // Nothing is created unless the user answers Yes.
            if (await AlertDialog.ShowConfirm("确认寄存？") != DialogResult.Yes)
            {
                return;
            }
            await Invoke(async () =>
            {
                DepositOrder depositOrder = await DepositBusiness.Instance.CreateDeposit(order, selectedDepositItems);
                await AlertDialog.ShowInfoMessage($"寄存成功，寄存单号:{depositOrder.OrderNo} ");
            });
        }

        protected override bool ShouldRender() => shouldRender;

        private async Task OnSearch()
        {
            if (string.IsNullOrWhiteSpace(keyword))
            {
                await AlertDialog.ShowErrorMessage("请输入查询条件");
                return;
            }
            await Invoke(async () =>
            {
                var t = await DepositBusiness.Instance.QueryDepositItems(keyword);
                order = t.Item1;
                depositItems = t.Item2;
                // A new search discards the old selection, so items from a previous order are
                // never submitted with the new one.
                selectedDepositItems = new List<DepositOrderItem>();
            });
        }

        private Task OnItemSelected(DepositOrderItem item, bool isChecked)
        {
            if(isChecked)
            {
                // Ticking an item that is already selected does not add it again.
                if(!selectedDepositItems.Exists(t => t.Id == item.Id))
                    selectedDepositItems.Add(ObjectCopyUtil.DeepCloneByEmit(item));
            }
            else
            {
                // Unticking removes every entry with this Id.
                selectedDepositItems.RemoveAll(t => t.Id == item.Id);
            }
            StateHasChanged();
            return Task.CompletedTask;
        }

        private Task OnItemQuantityChanged(DepositOrderItem item, decimal value)
        {
            var saleQuantity = item.SaleQuantity;
            var depositQuantity = item.DepositQuantity;
            var quantity = value;

            // Rendering is blocked while Quantity is updated, then restored before
            // StateHasChanged.
            shouldRender = false;

            decimal remainQuantity = OrderUtils.ToRound(saleQuantity - depositQuantity, 3);
            item.Quantity = value;
            // Zero, negative, or too-large values become the remainder. For example, sold 10,
            // deposited 4: entering 8 or 0 sets the quantity to 6, and entering 5 keeps 5.
            if(quantity <= 0 || quantity > saleQuantity - depositQuantity)
            {
                item.Quantity = remainQuantity;
            }

            shouldRender = true;

            StateHasChanged();

            return Task.CompletedTask;
        }

        private Task OnSelectAll()
        {
            if (depositItems.IsNullOrEmpty())
                return Task.CompletedTask;
            foreach (var item in depositItems)
            {
                // Items that are already selected keep their existing copies, so earlier quantity
                // edits are not overwritten.
                if(!selectedDepositItems.Exists(t => t.Id == item.Id))
                    selectedDepositItems.Add(ObjectCopyUtil.DeepCloneByEmit(item));
            }
            return Task.CompletedTask;
        }
    }
}
