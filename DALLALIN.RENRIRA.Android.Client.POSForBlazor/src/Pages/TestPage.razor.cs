/*
 * A test page that binds one string field to two inputs side by side: a standard text input and an
 * IntNoKeyboardComp. Each input writes its changes back into the same field. The re-render that
 * follows passes the new value to the other input, so the two stay in step.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System.IO;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages
{
    [Layout(typeof(NormalLayout))]
    [Route("/test")]
    public class TestPage : ComponentBase
    {
        /// <summary>
        /// Shared backing value for both inputs. It starts as null and is changed only by the
        /// ValueChanged callbacks below.
        /// </summary>
        private string? input;
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Lays out a Bootstrap grid row with two columns. Each column is full width on small
            // screens and half width from the sm breakpoint up.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "row g-3");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "col-12 col-sm-6");
            __builder.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(4);
            __builder.AddAttribute(5, "Color", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::BootstrapBlazor.Components.Color>(global::BootstrapBlazor.Components.Color.Primary));
            __builder.AddAttribute(6, "Value", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(this.input));
            // The callback's receiver is this page, so after it assigns input the page re-renders
            // and both components receive the new Value.
            __builder.AddAttribute(7, "ValueChanged", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string?>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string?>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => input = __value, input))));
            // Only the BootstrapInput receives a ValueExpression, which identifies the bound field
            // to it. The second component gets only Value and ValueChanged.
            __builder.AddAttribute(8, "ValueExpression", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string?>>>((global::System.Linq.Expressions.Expression<global::System.Func<string?>>)(() => input)));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(9, "\r\n    ");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "col-12 col-sm-6");
            __builder.OpenComponent<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.IntNoKeyboardComp>(12);
            __builder.AddAttribute(13, "Value", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(this.input));
            // Uses the same assignment as the first input's callback, so a change from this
            // component also updates the text input through the shared field.
            __builder.AddAttribute(14, "ValueChanged", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string?>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string?>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => input = __value, input))));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
