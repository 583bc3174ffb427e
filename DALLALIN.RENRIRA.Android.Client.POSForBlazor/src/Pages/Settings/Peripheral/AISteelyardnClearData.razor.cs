/*
 * Dialog body that either confirms clearing everything or lets the user search products, tick
 * some, and return the ticked ids through the Response callback. OnSearch fills the product list,
 * Selected and SelectedAll flip flags in the shared checkeds map, and ClearData reads that map.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    public partial class AISteelyardnClearData : BaseDialog<DialogResult>
    {
        string searchText = string.Empty;

        List<ProductExt> products = new List<ProductExt>();

        /// <summary>
        /// Product id to ticked flag; an id is added only on its first click, so unclicked products
        /// are absent rather than false.
        /// </summary>
        Dictionary<string, bool> checkeds = new Dictionary<string, bool>();


        /// <summary>
        /// With the default isAll true it answers Yes with no ids; with false it returns only ids
        /// flagged true, or shows an error if none are.
        /// </summary>
        private async Task ClearData(bool isAll = true)
        {
            if (Response == null)
                return;

            if (isAll)
            {
                await Response.Invoke(new AlertResult(DialogResult.Yes));
                return;
            }


            var ids = checkeds.Where(o => o.Value).Select(o => o.Key);

            if (!ids.Any())
            {
                await AlertDialog.ShowErrorMessage("请选择需要清除的商品");
                return;
            }

            await Response.Invoke(new ConfirmResult(DialogResult.Yes, ids.ToList()));
        }


        /// <summary>
        /// An empty search or one with no matching ids keeps the current list instead of clearing
        /// it.
        /// </summary>
        public async Task OnSearch()
        {
            if (string.IsNullOrEmpty(searchText))
                return;

            var ids = await ProductService.Instance.GetEntityIdsCodeByText(searchText);

            if (!ids.Any())
                return;

            products = await ProductService.Instance.GetListById(ids.ToArray());
        }

        private async Task Selected(string productId)
        {
            if (checkeds.ContainsKey(productId))
            {
                checkeds[productId] = !checkeds[productId];
            }
            else
            {
                checkeds.Add(productId, true);
            }
        }

        private async Task SelectedAll()
        {
            var count = checkeds.Count(x => x.Value);

            foreach (var key in checkeds.Keys)
            {
                // Unticks everything only when all tracked entries are ticked, otherwise ticks
                // all; with 3 entries and 2 ticked, 2 ≠ 3, so all three become true.
                checkeds[key] = count == checkeds.Count ? false : true;
            }
        }
    }
}
