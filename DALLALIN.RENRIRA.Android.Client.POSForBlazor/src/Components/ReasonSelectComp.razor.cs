/*
 * Lists the reasons that the business cache holds for the ReasonCode parameter and tracks which
 * one is selected. Each parameter update reloads the list and selects its first entry. A click
 * selects the clicked entry, and RegisterShortcutKey steps the selection forward. The selection is
 * public, so a parent can read it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Net.Http.Json;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

public class ReasonSelectComp : ComponentBase
{
    [Parameter]
    public string ReasonCode { get; set; }
    private List<BaseParameter> reasonList = new List<BaseParameter>();
    public BaseParameter SelectedReason { get; set; }   

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "reason-list");
        foreach (var reason in reasonList)
        {
            builder.OpenElement(2, "div");
            // The highlight compares Ids, so a reason from a reloaded list still matches a
            // selection with the same Id.
            builder.AddAttribute(3, "class", "reason-item " + (SelectedReason?.Id == reason.Id ? "selected" : ""));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onSelectReason(reason)));
            builder.AddContent(5, reason.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {

        await base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Every time parameters are set, the selection resets to the first reason, or to null when
        // the code has none.
        reasonList = BusinessDataCache.Cache.GetDetailReason(ReasonCode);
        SelectedReason = reasonList.FirstOrDefault();
        await base.OnParametersSetAsync();
    }

    private void onSelectReason(BaseParameter reason)
    {
        SelectedReason = reason;
    }

    public async Task RegisterShortcutKey()
    {
        if (reasonList != null && SelectedReason != null)
        {
            // Steps to the next reason and wraps around: with three reasons, index 2 goes back to
            // 0. A selection no longer in the list gives -1 and lands on 0.
            int index = reasonList.IndexOf(SelectedReason);
            if (index + 1 < reasonList.Count)
            {
                index += 1;
            }
            else
            {
                index = 0;
            }
            SelectedReason = reasonList[index];
        }
        // Re-renders through InvokeAsync, so the call also works when made from outside the
        // component's own event handlers.
        await InvokeAsync(StateHasChanged);
    }
}
