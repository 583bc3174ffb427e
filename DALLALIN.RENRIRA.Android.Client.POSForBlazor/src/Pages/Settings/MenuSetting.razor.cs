/*
 * Lets the user reorder the cashier page's key modules. On load, the fixemain modules are taken
 * from the business cache, renumbered and saved. After that, a selected module can be swapped with
 * its left or right neighbour. Each move saves only the two changed modules through
 * SettingBusiness and rebuilds the list from the cache, so the view follows the stored order.
 */
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings;

public partial class MenuSetting
{
    private List<Module> _modules = new();

    /// <summary>
    /// Id of the module chosen by SelectModule. While it is empty or matches no module, MoveLeft
    /// and MoveRight do nothing.
    /// </summary>
    private string selectedId = string.Empty;

    /// <summary>
    /// Set while a move runs, so a second click is ignored until the save finishes.
    /// </summary>
    private bool isLoading;

    protected override async Task OnInitializedAsync()
    {
        // Only the cashier keys (area fixemain, the cashier page's key panel) are shown and sorted by OrderNo, then renumbered 0..n-1 and
        // saved, so OrderNo matches the list index that MoveLeft and MoveRight rely on.
        _modules = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.Modules.Where(t => t.Area == ModuleArea.fixemain.ToString()).OrderBy(t => t.OrderNo).ToList();
        var index = 0;
        foreach (var m in _modules)
        {
            m.OrderNo = index++;
        }

        await DALLALIN.RENRIRA.Android.Business.SettingBusiness.Instance.SaveModules(_modules.ToArray());

        await base.OnInitializedAsync();
    }

    private Task SelectModule(string mid)
    {
        selectedId = mid;
        return Task.CompletedTask;
    }

    private async Task MoveLeft()
    {
        if (isLoading)
            return;
        try
        {
            isLoading = true;
            var m = _modules.Find(t => t.Id == selectedId);
            if (m is null)
                return;
            // Holds the same-area modules. Every listed module is fixemain, so this is the whole
            // list, and after the renumbering on load its indices equal OrderNo.
            var all = _modules.FindAll(x => m.Area.Equals(x.Area));
            
            // Example: with the selected module at OrderNo 3, all[2] becomes 3 and the selected
            // module becomes 2, and both slots are rewritten. At OrderNo 0 nothing moves.
            if (m.OrderNo > 0)
            {
                var m2 = all[m.OrderNo - 1];
                m2.OrderNo += 1;
                m.OrderNo -= 1;
                all[m2.OrderNo] = m2;
                all[m.OrderNo] = m;

                await DALLALIN.RENRIRA.Android.Business.SettingBusiness.Instance.SaveModules(new[] { m2, m });
                // Re-reads and re-sorts from the cache, so the list order comes from the stored
                // OrderNo values.
                _modules = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.Modules.Where(t => t.Area == ModuleArea.fixemain.ToString()).OrderBy(t => t.OrderNo).ToList();

                StateHasChanged();
            }
        }
        finally
        {
            // Also runs on the early return when nothing is selected, so the guard is always
            // released.
            isLoading = false;
        }
    }
    
    private async Task MoveRight()
    {
        if (isLoading)
            return;
        try
        {
            isLoading = true;
            var m = _modules.Find(t => t.Id == selectedId);
            if (m is null)
                return;
            var all = _modules.FindAll(x => m.Area.Equals(x.Area));
            
            // Moves only while a next module exists. The last module, at OrderNo Count-1, stays in
            // place.
            if (m.OrderNo + 1 < all.Count )
            {
                var m2 = all[m.OrderNo + 1];
                m2.OrderNo -= 1;
                m.OrderNo += 1;
                all[m2.OrderNo] = m2;
                all[m.OrderNo] = m;

                await DALLALIN.RENRIRA.Android.Business.SettingBusiness.Instance.SaveModules(new[] { m2, m });
                _modules = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.Modules.Where(t => t.Area == ModuleArea.fixemain.ToString()).OrderBy(t => t.OrderNo).ToList();

                StateHasChanged();
            }
        }
        finally
        {
            isLoading = false;
        }
    }
}
