/*
 * Shows a refund dialog where the user picks a reason from a list loaded at initialisation, with
 * the first entry preselected. The reason list (resonDataSource) and the current pick
 * (selectedReason) are private fields that both the key handlers and the rendered buttons read.
 * Accepting, by button or by the Enter key, runs OnAccept: it raises OnAcceptClick with the chosen
 * reason's Name, then closes the dialog. Cancelling, by button or by the close shortcut, closes
 * the dialog without raising OnAcceptClick.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;
public class SelectRefundDialog : BaseDialog<DialogResult>
{
    [Parameter]
    public OrderItem OrderItem { get; set; } = default!;
    [Parameter]
    public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
    [Parameter]
    public EventCallback OnCancelClick { get; set; }
    protected override async Task OnInitializedAsync()
    {
        // FirstOrDefault behind the null-conditional leaves selectedReason null when the source is
        // null or empty.
        resonDataSource = BaseParameterUtils.GetDetailReason("refundReason");
        selectedReason = resonDataSource?.FirstOrDefault();
        await base.OnInitializedAsync();
    }
    protected override bool EnabledShortcutKey => true;
    protected override void RegisterShortcutKey()
    {
        // The close shortcut runs Close through the component's InvokeAsync dispatcher, as the
        // Cancel button's close does.
        AddShortcutKey(new Dictionary<string, Func<Task>>() { { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () => await Close(DialogResult.No)) } });
        AddEnterKey(async () =>
        {
            await OnAccept();
            // A rerender is requested after the Enter-key accept.
            await InvokeAsync(StateHasChanged);
        });
    }
    private BaseParameter? selectedReason = default!;
    private List<BaseParameter> resonDataSource = default!;
    private async Task OnAccept()
    {
        // A missing selection sends an empty reason string rather than failing.
        string reason = selectedReason == null ? "" : selectedReason.Name;
        await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.退货, reason, CashierAction.退货));
        // The dialog closes with DialogResult.No even on accept, so callers learn about acceptance
        // only through OnAcceptClick.
        await Close(DialogResult.No);
    }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        builder.AddAttribute(2, "b-x2semonqv8");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-main");
        builder.AddAttribute(5, "b-x2semonqv8");
        // SelectedChanged writes the user's pick back into selectedReason, so OnAccept always
        // reads the latest choice.
        builder.OpenComponent<ReasonControl>(6);
        builder.AddAttribute(7, "DataSource", resonDataSource);
        builder.AddAttribute(8, "Selected", selectedReason);
        builder.AddAttribute(9, "SelectedChanged", EventCallback.Factory.Create<BaseParameter>(this, value => selectedReason = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n    ");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "m-dialog-footer");
        builder.AddAttribute(13, "b-x2semonqv8");
        builder.OpenComponent<Button>(14);
        builder.AddAttribute(15, "Color", Color.Secondary);
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await Close(DialogResult.No))));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.AddMarkupContent(18, "退出(");
            // The label shows BusinessConsts.CLOSE_KEY, the same key registered as the close
            // shortcut, so the text matches the shortcut.
            childBuilder.AddContent(19, BusinessConsts.CLOSE_KEY);
            childBuilder.AddContent(20, ")");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(21, "\r\n        ");
        builder.OpenComponent<Button>(22);
        builder.AddAttribute(23, "Color", Color.Primary);
        // This button and the Enter shortcut both run OnAccept, so they behave the same.
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnAccept)));
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.AddMarkupContent(26, "确定(Enter)");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
