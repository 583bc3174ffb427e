/*
 * Renders a clickable back link for page headers: a div holding a static icon span and label,
 * whose click handler sends the app to the address in Url through the injected NavigationManager.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 页头的返回按钮，点击返回 Url 指定的页面
    /// </summary>
    public class GoBackNavComp : ComponentBase
    {
        [Parameter]
        public string Url { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "go-back");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddMarkupContent(3, "<span class=\"go-back-icon\">&lt;</span><span>返回</span>");
            builder.CloseElement();
        }

        public void GoBack()
        {
            // Url is passed on as given, so a relative value resolves against the app's base
            // address.
            NavigationManager.NavigateTo(Url);
        }
    }
}
