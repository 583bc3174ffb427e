/*
 * Lists times-count card schemes as clickable items, each labelled with its price and number of
 * uses. The item whose Id equals SelectedScheme.Id is highlighted. A click only raises
 * SelectedSchemeChanged, and the selection shown follows the value the parent passes back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;


using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
    /// <summary>
    /// 次卡列表组件
    /// </summary>
    public class TimesCountSchemeComp : BaseComponent
    {
        /// <summary>
        /// Added as a bare attribute to each element so attribute-scoped style rules apply.
        /// </summary>
        private const string CssScope = "b-34bgy1rwd3";

        /// <summary>
        /// Has no default value; the check during rendering covers a parent that never sets it.
        /// </summary>
        [Parameter] public List<TimesCountScheme> Schemes { get; set; }

        [Parameter] public TimesCountScheme? SelectedScheme { get; set; }

        [Parameter]
        public EventCallback<TimesCountScheme> SelectedSchemeChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "scheme-list");
            builder.AddAttribute(2, CssScope);

            // A null or empty list renders only the empty container.
            if (!Schemes.IsNullOrEmpty())
            {
                foreach (var scheme in Schemes)
                {
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelected(scheme)));
                    // Matched by Id, so an equal copy from the parent still highlights.
                    builder.AddAttribute(5, "class", "scheme-item " + (scheme.Id == SelectedScheme?.Id ? "selected" : ""));
                    builder.AddAttribute(6, "tabindex", scheme.GetHashCode());
                    builder.AddAttribute(7, CssScope);

                    builder.OpenElement(8, "span");
                    builder.AddAttribute(9, CssScope);
                    // For example, Amount 100 and TotalCount 10 render as "100元/10次".
                    builder.AddContent(10, $"{scheme.Amount}元/{scheme.TotalCount}次");
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Raises the change event with the clicked scheme and does not set SelectedScheme locally.
        /// </summary>
        private async Task OnSelected(TimesCountScheme scheme)
        {
            await SelectedSchemeChanged.InvokeAsync(scheme);
        }

    }
}
