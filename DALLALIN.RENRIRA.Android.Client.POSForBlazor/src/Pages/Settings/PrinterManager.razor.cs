/*
 * Shows the printer list held in the shared business cache. printerItems is assigned from
 * BusinessDataCache when the page initializes, and Blazor injects navigationManager.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings;

public partial class PrinterManager
{
    private List<PrinterItem> printerItems;

    [Inject]
    private NavigationManager navigationManager { get; set; }

    protected override Task OnInitializedAsync()
    {
        printerItems = BusinessDataCache.Cache.PrinterItems;
        return base.OnInitializedAsync();
    }
}
