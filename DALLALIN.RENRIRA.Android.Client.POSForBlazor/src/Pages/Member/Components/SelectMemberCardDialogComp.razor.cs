/*
 * A dialog that lists the member's cards with type, number and balance, and confirms one of them.
 * The first card is preselected at initialization. Clicking a card stores it locally, and the list
 * highlights it by reference identity. Confirming, through the button or Submit, shows an error
 * and keeps the dialog open when no card is selected. Otherwise it raises SelectCardChanged with
 * the card and then closes with DialogResult.Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
    /// <summary>
    /// 选择会员卡页面
    /// </summary>
    public class SelectMemberCardDialogComp:BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a bare attribute to each element so attribute-scoped style rules apply.
        /// </summary>
        private const string CssScope = "b-5kccq1nfi4";

        /// <summary>
        /// Defaults to an empty member, so Member itself is not null unless the parent passes null;
        /// its CardList may still be null.
        /// </summary>
        [Parameter] [EditorRequired] 
        public Model.Member Member { get; set; } = new Model.Member();
        
        [Parameter] 
        public EventCallback<MemberCard> SelectCardChanged { get; set; }

        /// <summary>
        /// Local selection that is never sent to the parent until confirmation.
        /// </summary>
        private MemberCard? selectedCard;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "member-card-list");
            builder.AddAttribute(8, CssScope);

            // A null CardList renders an empty list.
            if (Member.CardList != null)
            {
                foreach (var card in Member.CardList)
                {
                    builder.OpenElement(9, "div");
                    // Compared by reference, so only the exact card object from CardList is
                    // highlighted.
                    builder.AddAttribute(10, "class", "member-card-item " + (ReferenceEquals(selectedCard, card) ? "selected" : ""));
                    // Only updates selectedCard; the highlight changes on the re-render that
                    // follows the event.
                    builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(card)));
                    builder.AddAttribute(12, CssScope);

                    builder.OpenElement(13, "p");
                    builder.AddAttribute(14, CssScope);
                    builder.OpenElement(15, "label");
                    builder.AddAttribute(16, CssScope);
                    builder.AddContent(17, card.CardTypeName);
                    builder.AddMarkupContent(18, "：");
                    builder.CloseElement();
                    builder.OpenElement(19, "span");
                    builder.AddAttribute(20, CssScope);
                    builder.AddContent(21, card.CardNo);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(22, "p");
                    builder.AddAttribute(23, CssScope);
                    builder.OpenElement(24, "label");
                    builder.AddAttribute(25, CssScope);
                    builder.AddContent(26, "余额：");
                    builder.CloseElement();
                    builder.OpenElement(27, "span");
                    builder.AddAttribute(28, CssScope);
                    builder.AddContent(29, card.TotalAmount);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "m-dialog-footer");
            builder.AddAttribute(32, CssScope);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(33);
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddContent(36, "确认(Enter)")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // An empty or null card list leaves nothing selected, so confirming right away shows
            // the error.
            selectedCard = Member.CardList?.FirstOrDefault();

            await base.OnInitializedAsync();
        }

        private async Task Select(MemberCard card)
        {
            selectedCard = card;
            await Task.CompletedTask;
        }
        /// <summary>
        /// Offered as the dialog's submit entry point, with the same path as the confirm button.
        /// </summary>
        public override async Task Submit()
        {
            await OnAccept();
        }

        private async Task OnAccept()
        {
            // The dialog stays open after the error so the user can pick a card.
            if (selectedCard == null)
            {
                await AlertDialog.ShowErrorMessage("请选择会员卡");
                return;
            }

            // The parent is notified before closing, so its handler runs while the dialog is still
            // open.
            await SelectCardChanged.InvokeAsync(selectedCard);

            await Close(DialogResult.Yes);
        }
    }
}
