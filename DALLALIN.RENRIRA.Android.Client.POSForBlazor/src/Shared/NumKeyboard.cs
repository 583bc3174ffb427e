/*
 * Placeholder component that renders only a fixed heading with its name.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class NumKeyboard : ComponentBase
	{
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.AddMarkupContent(0, "<h3>NumKeyboard</h3>");
		}
	}
}
