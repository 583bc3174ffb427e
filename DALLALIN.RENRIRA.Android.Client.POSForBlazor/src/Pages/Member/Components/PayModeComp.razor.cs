/*
 * Renders the available payment modes as clickable tiles and marks the tile whose No equals
 * SelectedMode.No. When IsMergeScanPay is set, Merge runs once at initialization. It collapses
 * every mode whose No is in MergePayModeNos into one cloned mode with No "0405" and shows the
 * result sorted by OrderNo. Otherwise the PayModes list is shown exactly as passed. Merge changes
 * the caller's PayModes list in place. A click only raises SelectedModeChanged, so the highlight
 * moves only when the parent binds the new SelectedMode back.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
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
   /// 会员充值，支付方式组件
   /// </summary>
    public class PayModeComp:BaseComponent
    {
        /// <summary>
        /// Added as a bare attribute to each element so attribute-scoped style rules apply.
        /// </summary>
        private const string CssScope = "b-xidx9a1yww";

        /// <summary>
        /// Copied unchanged onto the outer container div.
        /// </summary>
        [Parameter]
        public string? style { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        [Parameter] public List<PayMode>? PayModes { get; set; } 
        /// <summary>
        /// 是否合并扫码，默认不合并
        /// </summary>
        [Parameter]
        public bool IsMergeScanPay { get; set; } = false;

        /// <summary>
        /// 存在图片的支付方式
        /// </summary>
        private List<string> ImagePayModeCodes = new List<string>
        {
           "0405",
           "04",
           "05",
           "09",
           "01",
           "02",
           "03"
        };


        /// <summary>
        /// 需合并为扫码的支付方式编号
        /// </summary>
        private List<string> MergePayModeNos = new List<string>
        {
           "04",
           "05",
           "09",
        };

        /// <summary>
        /// Compared by No, not by reference, so an equal copy from the parent still highlights.
        /// </summary>
        [Parameter]
        public PayMode? SelectedMode { get; set; }

        [Parameter]
        public EventCallback<PayMode> SelectedModeChanged { get; set; }

        /// <summary>
        /// Null until initialization. It is either a new sorted list after merging or the same
        /// reference as PayModes.
        /// </summary>
        private List<PayMode>? payModesForDisplay;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pay-contain");
            builder.AddAttribute(2, "style", style);
            builder.AddAttribute(3, CssScope);

            // A null or empty list renders only the empty container.
            if (!payModesForDisplay.IsNullOrEmpty())
            {
                foreach (var payMode in payModesForDisplay!)
                {
                    var imageUrl = string.Empty;
                    // For example, No "04" gives "images/payMode/04.png"; codes not in the list
                    // show the name only.
                    if (ImagePayModeCodes.Contains(payMode.No))
                    {
                        imageUrl = "images/payMode/" + payMode.No + ".png";
                    }

                    // For example, when SelectedMode.No is "01", the tile for "01" gets "pay-item
                    // tag pay-item-selected" and every other tile gets "pay-item tag ".
                    var itemClass = "pay-item tag " + (payMode.No == SelectedMode?.No ? "pay-item-selected" : "");

                    builder.OpenElement(4, "div");
                    builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelected(payMode)));
                    builder.AddAttribute(6, "class", itemClass);
                    builder.AddAttribute(7, "tabindex", payMode.GetHashCode());
                    builder.AddAttribute(8, CssScope);

                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        builder.OpenElement(9, "img");
                        builder.AddAttribute(10, "src", imageUrl);
                        builder.AddAttribute(11, CssScope);
                        builder.CloseElement();
                        // Puts a space between the icon and the name text.
                        builder.AddMarkupContent(12, " ");
                    }

                    builder.OpenElement(13, "span");
                    builder.AddAttribute(14, CssScope);
                    builder.AddContent(15, payMode.Name);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Merging happens only at first initialization; later parameter changes do not re-run
            // it.
            Merge();
        }
     
        private void Merge()
        {
            if (!PayModes.IsNullOrEmpty() && IsMergeScanPay)
            {
                // The first match in list order supplies the merged tile's name, OrderNo and other
                // fields.
                var mergePayMode = PayModes.FirstOrDefault(o => MergePayModeNos.Contains(o.No));
                if (mergePayMode != null)
                {
                    // The clone is deep, so setting No below does not touch the original object
                    // that RemoveAll then drops.
                    var temp = ObjectCopyUtil.DeepCloneByEmit<PayMode>(mergePayMode);
                    // For example, modes [01, 04, 05, 09] become [01, clone of 04 with No "0405"].
                    temp.No = "0405";
                    // Removes every mode in the merge set from the caller's own list.
                    PayModes.RemoveAll(o => MergePayModeNos.Contains(o.No));
                    PayModes.Add(temp);

                    payModesForDisplay = PayModes.OrderBy(o => o.OrderNo).ToList();

                    // Queues a re-render so the merged list is shown; the call is not awaited.
                    InvokeAsync(StateHasChanged);
                    return;
                }
            }

            // Without merging, the list is neither copied nor sorted.
            payModesForDisplay = PayModes;
        }

        private async Task OnSelected(PayMode payMode )
        {
            await SelectedModeChanged.InvokeAsync(payMode);
        }

    }
}
