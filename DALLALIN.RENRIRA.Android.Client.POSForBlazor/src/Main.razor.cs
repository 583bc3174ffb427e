/*
 * Builds the app's root UI by hand. A BootstrapBlazorRoot wraps a Router that looks for routable
 * components in this assembly. A matched route is rendered with MainLayout as the default layout,
 * and focus moves to the page's first h1. An unmatched address shows an alert inside MainLayout.
 * Five DialogComp instances are placed next to the root, outside it, and render on every page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    public class Main : ComponentBase, IDisposable
    {

        [Inject]
        private NavigationManager navigationManager { get; set; } = null!;

        [Inject]
        private Common.KeyService KeyService { get; set;}


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, each unique within this method. The renderer
            // diffs frames by them across renders, so changing or reusing them would make it
            // rebuild or mismatch elements.
            builder.OpenComponent<BootstrapBlazorRoot>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(root =>
            {
                root.OpenComponent<Router>(2);
                root.AddAttribute(3, "AppAssembly", typeof(Main).Assembly);
                // The Router calls this template with the RouteData of the component that matched
                // the current address.
                root.AddAttribute(4, "Found", new RenderFragment<RouteData>(routeData => found =>
                {
                    found.OpenComponent<RouteView>(5);
                    found.AddAttribute(6, "RouteData", routeData);
                    found.AddAttribute(7, "DefaultLayout", typeof(Shared.MainLayout));
                    found.CloseComponent();
                    // This whitespace only keeps the markup's line layout and does not change what
                    // is displayed.
                    found.AddMarkupContent(8, "\r\n            ");
                    found.OpenComponent<FocusOnNavigate>(9);
                    found.AddAttribute(10, "RouteData", routeData);
                    // After each navigation, FocusOnNavigate moves focus to the first element that
                    // matches this CSS selector.
                    found.AddAttribute(11, "Selector", "h1");
                    found.CloseComponent();
                }));
                root.AddAttribute(12, "NotFound", new RenderFragment(notFound =>
                {
                    notFound.OpenComponent<LayoutView>(13);
                    notFound.AddAttribute(14, "Layout", typeof(Shared.MainLayout));
                    notFound.AddAttribute(15, "ChildContent", new RenderFragment(content =>
                    {
                        content.AddMarkupContent(16, "<p role=\"alert\">Sorry, there's nothing at this address.</p>");
                    }));
                    notFound.CloseComponent();
                }));
                root.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(17, "\r\n");
            // The same dialog component is added five times as separate instances, using sequence
            // numbers 18, 20, 22, 24 and 26.
            builder.OpenComponent<Components.DialogComp>(18);
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n");
            builder.OpenComponent<Components.DialogComp>(20);
            builder.CloseComponent();
            builder.AddMarkupContent(21, "\r\n");
            builder.OpenComponent<Components.DialogComp>(22);
            builder.CloseComponent();
            builder.AddMarkupContent(23, "\r\n");
            builder.OpenComponent<Components.DialogComp>(24);
            builder.CloseComponent();
            builder.AddMarkupContent(25, "\r\n");
            builder.OpenComponent<Components.DialogComp>(26);
            builder.CloseComponent();
        }


        private Task OnErrorHandleAsync(Microsoft.Extensions.Logging.ILogger log, System.Exception ex)
        {
            // The exception goes both to the console and to the shared error log, under a fixed
            // message.
            System.Console.WriteLine($"[OnErrorHandleAsync]{ex}");
            DALLALIN.RENRIRA.Android.Common.LogUtil.Error(ex, "未处理的异常");
            // Returns a completed task, so the work above runs synchronously and nothing is
            // awaited.
            return Task.CompletedTask;
        }


        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }


        public void Dispose()
        {

        }
    }
}
