/*
 * Asks for a value through an on-screen key component and confirms it with an async check supplied
 * by the caller. The displayed input is read-only and only mirrors Value, which changes through
 * KeyInputComp's ValueChanged callback. KeyInputComp's Enter and the confirm button both go
 * through Submit, and the dialog closes only when OnSubmit returns true. Because of that, the
 * caller can reject a value and keep the dialog open.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;

public   class IntNoKeyboardDialog: BaseDialog<DialogResult>
{
    /// <summary>
    /// Starts as null and is passed to OnSubmit as it stands if nothing was entered.
    /// </summary>
    private string Value { get; set; }

    [Parameter]
    public string PlaceHolder { get; set; }

    /// <summary>
    /// 回调
    /// </summary>
    [Parameter]
    public Func<string, Task<bool>> OnSubmit { get; set; }

    private async Task Submit()
    {
        // With no OnSubmit the dialog never closes here, and only the close icon closes it. If
        // OnSubmit returns false, the dialog stays open and Value is kept for correction.
        if (OnSubmit!=null && await OnSubmit(Value))
        {
            await Close();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-container");
        builder.AddAttribute(2, "b-a933b2ow69");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "close-btn");
        // The close icon closes without calling OnSubmit.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(6, "b-a933b2ow69");
        builder.AddMarkupContent(7, "<img src=\"images/close_icon.png\" b-a933b2ow69>");
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n    ");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "dialog-header");
        builder.AddAttribute(11, "b-a933b2ow69");
        builder.AddContent(12, Title);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n    ");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "dialog-main");
        builder.AddAttribute(16, "b-a933b2ow69");
        // Readonly means the user cannot type here, and the field only displays what KeyInputComp
        // reports.
        builder.OpenComponent<BootstrapInput<string>>(17);
        builder.AddAttribute(18, "IsTrim", true);
        builder.AddAttribute(19, "Readonly", true);
        builder.AddAttribute(20, "Value", Value);
        builder.AddAttribute(21, "PlaceHolder", PlaceHolder);
        builder.CloseComponent();
        builder.AddMarkupContent(22, "\r\n        ");
        // Two-way binding: ValueChanged writes Value, and the re-render that follows refreshes
        // both this component and the read-only input.
        builder.OpenComponent<KeyInputComp>(23);
        builder.AddAttribute(24, "OnEnter", EventCallback.Factory.Create(this, Submit));
        builder.AddAttribute(25, "Value", Value);
        builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Value = value));
        builder.CloseComponent();
        builder.AddMarkupContent(27, "\r\n        ");
        // Rendered without parameters, with no link to Value in this file.
        builder.OpenComponent<IntNoKeyboardComp>(28);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(29, "\r\n    ");

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "dialog-footer");
        builder.AddAttribute(32, "b-a933b2ow69");
        builder.OpenComponent<BootstrapBlazor.Components.Button>(33);
        builder.AddAttribute(34, "Text", "确定");
        // The same Submit path as Enter in KeyInputComp.
        builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
