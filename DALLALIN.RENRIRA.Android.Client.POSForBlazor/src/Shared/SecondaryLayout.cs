/*
 * Minimal layout that places the routed page inside nested main and content divs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class SecondaryLayout : LayoutComponentBase
	{
		[Inject]
		private NavigationManager navigationManager { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "main");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "content");
			// Body is the page content that LayoutComponentBase supplies for this layout.
			builder.AddContent(4, Body);
			builder.CloseElement();
			builder.CloseElement();
		}
    }
}
