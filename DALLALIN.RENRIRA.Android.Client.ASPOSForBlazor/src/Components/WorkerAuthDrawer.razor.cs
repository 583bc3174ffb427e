/*
 * Renders a bottom drawer with a fixed staff-scan authorization header and background image; it
 * holds no timer and raises no result. IsOpen comes from the parent as a parameter. A backdrop
 * click hands the current IsOpen value back through IsOpenChanged, so the parent decides the next
 * state.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    public class WorkerAuthDrawer : BaseComponent
    {
        [Parameter]
        public bool IsOpen { get; set; }
        [Parameter]
        public EventCallback<bool> IsOpenChanged { get; set; }

        public async Task OnClickBackdrop()
        {
            await IsOpenChanged.InvokeAsync(IsOpen);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Drawer>(0);
            builder.AddAttribute(1, "Height", "82.875rem");
            builder.AddAttribute(2, "IsBackdrop", true);
            builder.AddAttribute(3, "ShowBackdrop", true);
            builder.AddAttribute(4, "Placement", Placement.Bottom);
            builder.AddAttribute(5, "OnClickBackdrop", new Func<Task>(OnClickBackdrop));
            builder.AddAttribute(6, "IsOpen", IsOpen);
            // When the Drawer reports a change, only the local IsOpen copy is updated; the next
            // parent render overwrites it with the parameter value.
            builder.AddAttribute(7, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, value => IsOpen = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(9, "<div class=\"drawer-content\" b-87s6l7beo3><div class=\"drawer-header\" b-87s6l7beo3>员工扫码授权</div>\r\n        <div class=\"drawer-main\" b-87s6l7beo3><img class=\"image\" src=\"images/stafftscan_bg.png\" b-87s6l7beo3></div></div>");
            }));
            builder.CloseComponent();
        }
    }
}
