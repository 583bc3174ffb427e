/*
 * Renders a date-only text input that a JavaScript picker enhances once, after the first render.
 * Any change in the input is parsed back into a DateTime and reported through ValueChanged for
 * two-way binding.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

public class DatePickerComp : BaseComponent
{
    private string Id;

    [Parameter]
    public DateTime Value { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public EventCallback<DateTime> ValueChanged { get; set; }

    [Parameter]
    public bool IsDisabled { get; set; }

    /// <summary>
    /// Blazor omits an attribute whose value is null, so readonly and disabled appear in the markup
    /// only when their flags are set.
    /// </summary>
    private string ReadOnlyStr => ReadOnly ? "readonly" : null;

    private string Disabled => this.IsDisabled ? "disabled" : null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "select datetime-picker");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "dropdown-toggle form-control datetime-picker-input");
        // Shown as a date string, matching the "date" mode passed to the script.
        builder.AddAttribute(4, "value", this.Value.ToDateString());
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeValue));
        builder.AddAttribute(6, "id", Id);
        builder.AddAttribute(7, "readonly", ReadOnlyStr);
        builder.AddAttribute(8, "disabled", Disabled);
        builder.CloseElement();
        builder.AddMarkupContent(9, "<i class=\"datetime-picker-bar fa-regular fa-calendar-days\"></i>");
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Waits 100 ms after the first render, then calls renderDateTime with the input id and
            // "date" mode. Later renders skip this step.
            await Task.Delay(100);
            await base.JSRuntime.InvokeVoidAsync("renderDateTime", Id, "date");
        }
    }

    private Task OnChangeValue(ChangeEventArgs ev)
    {
        // Stores the parsed date before raising ValueChanged, so the parent receives the same
        // value the component now holds.
        this.Value = ev.Value.ToStr().ToDateTime();
        return this.ValueChanged.InvokeAsync(this.Value);
    }
}
