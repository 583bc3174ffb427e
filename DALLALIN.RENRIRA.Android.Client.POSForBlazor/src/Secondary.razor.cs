/*
 * Renders the UI for the secondary screen. It uses the same BootstrapBlazorRoot and Router
 * structure as the main screen, with SecondaryLayout as its layout. Each matched page is wrapped
 * in a CascadingValue that carries IsSecondary. That lets any page or layout below it read the
 * flag through a bool cascading parameter. No dialog components are added here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using BootstrapBlazor.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// 副屏界面呈现，作为AppHost加载
    /// </summary>
    public class Secondary : ComponentBase
    {
        /// <summary>
        /// 是否是副屏
        /// </summary>
        [Parameter] public bool IsSecondary { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazorRoot>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(root =>
            {
                root.OpenComponent<Router>(2);
                root.AddAttribute(3, "AppAssembly", typeof(Secondary).Assembly);
                root.AddAttribute(4, "Found", new RenderFragment<RouteData>(routeData => found =>
                {
                    // The cascading value has no name, so it is matched by type. Any descendant's
                    // cascading parameter of type bool receives it.
                    found.OpenComponent<CascadingValue<bool>>(5);
                    // IsSecondary is read again on every render, so a new value set by the host
                    // reaches all descendants on the next render.
                    found.AddAttribute(6, "Value", IsSecondary);
                    found.AddAttribute(7, "ChildContent", new RenderFragment(cascaded =>
                    {
                        cascaded.OpenComponent<RouteView>(8);
                        cascaded.AddAttribute(9, "RouteData", routeData);
                        cascaded.AddAttribute(10, "DefaultLayout", typeof(Shared.SecondaryLayout));
                        cascaded.CloseComponent();
                        cascaded.AddMarkupContent(11, "\r\n                ");
                        cascaded.OpenComponent<FocusOnNavigate>(12);
                        cascaded.AddAttribute(13, "RouteData", routeData);
                        cascaded.AddAttribute(14, "Selector", "h1");
                        cascaded.CloseComponent();
                    }));
                    found.CloseComponent();
                }));
                // The not-found case skips the cascading value, so content in this branch does not
                // receive IsSecondary.
                root.AddAttribute(15, "NotFound", new RenderFragment(notFound =>
                {
                    notFound.OpenComponent<LayoutView>(16);
                    notFound.AddAttribute(17, "Layout", typeof(Shared.SecondaryLayout));
                    notFound.AddAttribute(18, "ChildContent", new RenderFragment(content =>
                    {
                        content.AddMarkupContent(19, "<p role=\"alert\">Sorry, there's nothing at this address.</p>");
                    }));
                    notFound.CloseComponent();
                }));
                root.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
