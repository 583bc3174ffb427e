/*
 * Hosts the online-store tabs and runs a module permission check for the tab being opened, both on
 * the first render and on each tab click.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout
{
    [Route("/takeout-index")]
    public partial class TakeoutIndex : BasePage
    {
        Tab tab;
        private bool hasCheckRole;
        private async Task TableItemClick(TabItem item)
        {
            if (item == null)
                return;
            // Only these two tab titles trigger a check, but hasCheckRole is set to true for any
            // non-null tab.
            if (item.Text == "网店订单")
            {
                await CheckAuthzUseRightMapping(ModuleKeyCode.网店订单);
            }
            else if (item.Text == "网店管理")
            {
                await CheckAuthzUseRightMapping(ModuleKeyCode.网店管理);
            }
            hasCheckRole = true;
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // On first render, the initially active tab gets the same check a click would give
                // it.
                await TableItemClick(tab.GetActiveTab());
            }
            await base.OnAfterRenderAsync(firstRender);
        }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }
    }
}
