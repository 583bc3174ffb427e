/*
 * Brings the listed namespaces into scope for the app's components.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using BootstrapBlazor.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    public class _Imports : ComponentBase
    {
        /// <summary>
        /// Renders nothing, so it has no effect if it is ever rendered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
