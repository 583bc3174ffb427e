#pragma warning disable 1591

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
    #line hidden
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using System.Net.Http;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Microsoft.Extensions.Logging;
    using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor;
    using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
    using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
    using DALLALIN.RENRIRA.Android.Common;
    using BootstrapBlazor.Components;
    using System.Reflection;
    public class Main : Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<BootstrapBlazorRoot>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<Router>(2);
                __builder2.AddAttribute(3, "AppAssembly", typeof(Main).Assembly);
                __builder2.AddAttribute(4, "Found", (RenderFragment<RouteData>)((routeData) => (__builder3) =>
                {
                    __builder3.OpenComponent<RouteView>(5);
                    __builder3.AddAttribute(6, "RouteData", routeData);
                    __builder3.AddAttribute(7, "DefaultLayout", typeof(MainLayout));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(8, "\r\n            ");
                    __builder3.OpenComponent<FocusOnNavigate>(9);
                    __builder3.AddAttribute(10, "RouteData", routeData);
                    __builder3.AddAttribute(11, "Selector", "h1");
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(12, "NotFound", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<LayoutView>(13);
                    __builder3.AddAttribute(14, "Layout", typeof(MainLayout));
                    __builder3.AddAttribute(15, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddMarkupContent(16, "<p role=\"alert\">Sorry, there's nothing at this address.</p>");
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(17, "\r\n");
            __builder.OpenComponent<DialogComp>(18);
            __builder.CloseComponent();
            __builder.AddMarkupContent(19, "\r\n");
            __builder.OpenComponent<DialogComp>(20);
            __builder.CloseComponent();
            __builder.AddMarkupContent(21, "\r\n");
            __builder.OpenComponent<DialogComp>(22);
            __builder.CloseComponent();
            __builder.AddMarkupContent(23, "\r\n");
            __builder.OpenComponent<DialogComp>(24);
            __builder.CloseComponent();
            __builder.AddMarkupContent(25, "\r\n");
            __builder.OpenComponent<DialogComp>(26);
            __builder.CloseComponent();
        }
        #pragma warning restore 1998

        private Task OnErrorHandleAsync(ILogger log, Exception ex)
        {
            System.Console.WriteLine($"[OnErrorHandleAsync]{ex}");
            LogUtil.Error(ex, "未处理的异常");
            return Task.CompletedTask;
        }
    }
}
#pragma warning restore 1591
