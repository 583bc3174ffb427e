using Microsoft.AspNetCore.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    /// <summary>
    /// Renders nothing.
    /// </summary>
    public class CardReadConfig : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
