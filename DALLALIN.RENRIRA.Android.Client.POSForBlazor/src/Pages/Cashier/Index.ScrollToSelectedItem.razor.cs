/*
 * Scrolls the cart list to the selected order item by summing the rendered heights, fetched
 * through JavaScript, of the rows above it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using System.Threading;
using Microsoft.Maui.Controls;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        private async Task ScrollToSelectedItem()
        {
            int scrollTop = 0;
            // With no barcode match, FindIndex gives -1, so nothing is summed and the list scrolls
            // to the top.
            int selectedIndex = orderObject.Items.FindIndex(x => x.BarCode == selectedOrderItem.BarCode);
            List<int> itemHeights = await JSRuntime.InvokeAsync<List<int>>("getCartItemHeights", "cartList");
            if (itemHeights != null && itemHeights.Any() && itemHeights.Count >= selectedIndex)
            {
                for (int i = 0; i < itemHeights.Count && i < selectedIndex; i++)
                {
                    // For heights [60, 80, 70] and index 2, scrollTop becomes 60 + 80 = 140.
                    scrollTop += itemHeights[i];
                }
            }

            // Also runs when no heights came back, scrolling to offset 0.
            await JSRuntime.InvokeVoidAsync("setterScrollTop", "cartList", scrollTop);
            // Queues a re-render through the component's dispatcher.
            await InvokeAsync(StateHasChanged);
        }
    }
}
