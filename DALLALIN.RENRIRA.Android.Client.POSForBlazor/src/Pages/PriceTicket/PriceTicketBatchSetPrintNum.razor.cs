/*
 * Renders a dialog where the user picks one print quantity for a batch of price tickets, then
 * returns it. The number input writes each change into num, and the confirm button calls Submit,
 * which passes num to Close from BaseDialog<int>.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.PriceTicket
{
    public class PriceTicketBatchSetPrintNum : BaseDialog<int>
    {
        /// <summary>
        /// Added to every element this class renders, so the component's isolated CSS rules match
        /// them.
        /// </summary>
        private const string ScopeAttribute = "b-rnpjuq05zj";

        /// <summary>
        /// Starts at 1, the lowest value the input allows, so confirming without any edit returns
        /// 1.
        /// </summary>
        private int num = 1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Blazor diffs renders by these sequence numbers, so each call site must keep a fixed,
            // distinct number.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, ScopeAttribute);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, nameof(Row.RowType), RowType.Inline);
            builder.AddAttribute(8, nameof(Row.ChildContent), (RenderFragment)(content =>
            {
                content.OpenComponent<BootstrapInputNumber<int>>(9);
                content.AddAttribute(10, "ShowLabel", (bool?)true);
                content.AddAttribute(11, "DisplayText", "请输入打印数量：");
                // Limits the quantity to 1 through 999.
                content.AddAttribute(12, "Min", "1");
                content.AddAttribute(13, "Max", "999");
                content.AddAttribute(14, "ShowButton", true);
                content.AddAttribute(15, "MinusIcon", "fa-solid fa-minus");
                content.AddAttribute(16, "PlusIcon", "fa-solid fa-plus");
                content.AddAttribute(17, "Value", num);
                // Two-way binding: every change updates num, so Submit always reads the latest
                // entered value.
                content.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<int>(this, value => num = value));
                // Identifies num as the bound field for the component's validation and display
                // logic.
                content.AddAttribute(19, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<int>>)(() => num));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(20, "\r\n    ");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-dialog-footer");
            builder.AddAttribute(23, ScopeAttribute);
            builder.OpenComponent<Button>(24);
            // Clicking the confirm button runs Submit.
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(27, "确认批量修改");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Hands the current quantity to Close as the dialog's integer result.
        /// </summary>
        public override Task Submit()
        {
            return Close(num);
        }
    }
}
