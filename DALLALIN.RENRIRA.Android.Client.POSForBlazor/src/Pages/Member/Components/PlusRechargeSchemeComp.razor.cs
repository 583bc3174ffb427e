/*
 * Lists the plus-member recharge schemes as clickable items, each showing its detail name and a
 * ￥-prefixed price. The item whose Id equals SelectedScheme.Id is highlighted. The component keeps
 * no state of its own. A click only raises SelectedSchemeChanged, and the highlight follows
 * whatever scheme the parent passes back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

using System.Timers;

using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
   /// <summary>
   /// 会员方案列表组件
   /// </summary>
    public class PlusRechargeSchemeComp:BaseComponent
    {
        /// <summary>
        /// Added as a bare attribute to each element so attribute-scoped style rules apply.
        /// </summary>
        private const string CssScope = "b-h591qlq3ld";

        [Parameter] public List<PlusMemberRechargeScheme>? Schemes { get; set; }

        /// <summary>
        /// Matched by Id, so a different instance with the same Id still shows as selected.
        /// </summary>
        [Parameter]  
        public PlusMemberRechargeScheme? SelectedScheme { get; set; }

        [Parameter]
        public EventCallback<PlusMemberRechargeScheme?> SelectedSchemeChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "scheme-list");
            builder.AddAttribute(2, CssScope);

            // A null or empty list leaves only the empty container.
            if (!Schemes.IsNullOrEmpty())
            {
                foreach (var scheme in Schemes!)
                {
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelected(scheme)));
                    // For example, with SelectedScheme.Id equal to 5, only the scheme with Id 5
                    // gets "scheme-item selected".
                    builder.AddAttribute(5, "class", "scheme-item " + (scheme.Id == SelectedScheme?.Id ? "selected" : ""));
                    builder.AddAttribute(6, "tabindex", scheme.GetHashCode());
                    builder.AddAttribute(7, CssScope);

                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, CssScope);
                    builder.AddContent(10, scheme.DetailName);
                    builder.CloseElement();

                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, CssScope);
                    // The currency sign is written before the price, which is rendered with its
                    // default string form.
                    builder.AddMarkupContent(13, "￥");
                    builder.AddContent(14, scheme.Price);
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
        /// Raises the change event with the clicked scheme and does not change SelectedScheme
        /// itself.
        /// </summary>
        private async Task OnSelected(PlusMemberRechargeScheme scheme)
        {
            await SelectedSchemeChanged.InvokeAsync(scheme);
        }

    }
}
