/*
 * Renders a back bar with a clickable "返回" block, a divider and the Title text. The render tree is
 * built by hand, so the ScopeId marker is added to every element and markup fragment to keep
 * scoped styles matching. Navigation goes through the injected NavigationManager.
 */
using DALLALIN.RENRIRA.Android.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class GoBackNav : ComponentBase
    {
        private const string ScopeId = "b-zl12zqwe41";

        [Parameter]
        public string Url { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Inject]
        private NavigationManager navigationManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-row-custom goback");
            // Added as a bare attribute with no value. The same marker is spliced by hand into the
            // raw markup strings below.
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "f-r-c-c");
            // A click anywhere in this inner block calls the parameterless GoBack, so it always
            // navigates to Url.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoBack()));
            builder.AddAttribute(6, ScopeId);
            builder.AddMarkupContent(7, "<img class=\"icon\" src=\"images/go-back.png\" " + ScopeId + ">\r\n        ");
            builder.AddMarkupContent(8, "<span " + ScopeId + ">返回</span>");
            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n    ");
            builder.AddMarkupContent(10, "<span style=\"color: #bdb6b6;\" " + ScopeId + ">|</span>\r\n    ");

            builder.OpenElement(11, "span");
            builder.AddAttribute(12, ScopeId);
            // Title is added as text content and gets encoded, unlike the raw markup fragments.
            builder.AddContent(13, Title);
            builder.CloseElement();

            builder.CloseElement();
        }

        public void GoBack()
        {
            navigationManager.NavigateTo(Url);
        }

        public void GoBack(string url)
        {
            // An explicit url wins. If it fails the IsNullOrEmpty check, the Url parameter is used
            // instead.
            if (url.IsNullOrEmpty())
                url = Url;

            navigationManager.NavigateTo(url);
        }
    }
}
