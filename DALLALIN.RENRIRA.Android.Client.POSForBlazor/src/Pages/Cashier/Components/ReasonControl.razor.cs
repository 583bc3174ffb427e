/*
 * A single-select list of reason entries: a click stores the choice and raises SelectedChanged,
 * and the shortcut key moves the selection to the next entry, wrapping around.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;

public partial class ReasonControl
{
    /// <summary>
    /// 数据源
    /// </summary>
    [Parameter] public List<BaseParameter> DataSource { get; set; } = new();

    [Parameter] public BaseParameter Selected { get; set; } = new();

    /// <summary>
    /// 选中事件回调
    /// </summary>
    [Parameter] public EventCallback<BaseParameter> SelectedChanged { get; set; }


    private async Task CheckedChanged(BaseParameter parameter)
    {
        Selected = parameter;
        await SelectedChanged.InvokeAsync(parameter);
    }

    /// <summary>
    /// 快捷键处理，选中下一个数据
    /// </summary>
    public async Task RegisterShortcutKey()
    {
        // The early return also covers a null Selected, so a cycle can only start after something
        // has been chosen.
        if (DataSource == null || DataSource.Count == 0 || Selected == null) return; //没有数据源或没有选中值的时候，不允许切换

        // If Selected is not in DataSource, idx is -1 and becomes 0, which selects the first
        // entry. With three entries and idx 2, the selection wraps back to 0.
        int idx = DataSource.IndexOf(Selected);
        if (idx + 1 < DataSource.Count) idx++;
        else idx = 0;
        Selected = DataSource[idx];
        await CheckedChanged(Selected);
    }
}
