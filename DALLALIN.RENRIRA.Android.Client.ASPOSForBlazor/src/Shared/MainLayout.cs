/*
 * Layout that wraps each routed page's Body in a div with class page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared
{
    public class MainLayout:LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "page");
            // Valueless attribute that lets this layout's scoped CSS rules match the div.
            __builder.AddAttribute(2, "b-n30rriqdu8");
            __builder.AddContent(3, Body);
            __builder.CloseElement();
        }
    }
}
