/*
 * Confirm dialog content built with RenderTreeBuilder: a message area followed by a footer with up
 * to two buttons. Cancel closes the dialog with No and confirm closes it with Yes, both through
 * the base dialog's Close. Submit lets a caller confirm from code, but only while the confirm
 * button is shown.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 确认对话框
    /// </summary>
    public class ConfirmDialogComp : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 构建组件内容
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sequence numbers are fixed for each call site so Blazor can match frames between
            // renders. The two message branches therefore use different numbers (4–5 and 6–7).
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "dialog-content");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "dialog-main");
            // A fragment takes precedence, and Message is shown only when MessageFragment is null.
            if (MessageFragment == null)
            {
                __builder.OpenElement(4, "div");
                __builder.AddContent(5, Message);
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(6, "div");
                __builder.AddContent(7, MessageFragment);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\r\n    ");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "m-dialog-footer");
            if (ShowCancel)
            {
                __builder.OpenComponent<Button>(11);
                // Shown alone, cancel is the primary blue button. Next to confirm, it turns red
                // and gets a cross icon.
                __builder.AddAttribute(12, "Color", ShowConfirm ? Color.Danger : Color.Primary);
                __builder.AddAttribute(13, "Icon", ShowConfirm ? "fa-regular fa-circle-xmark" : "");
                __builder.AddAttribute(14, "Text", CancelText);
                // The callback uses this component as its receiver, so the component re-renders
                // after the click is handled.
                __builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnNoClick)));
                __builder.CloseComponent();
            }
            if (ShowConfirm)
            {
                __builder.OpenComponent<Button>(16);
                __builder.AddAttribute(17, "Color", Color.Primary);
                __builder.AddAttribute(18, "Icon", "fa-solid fa-check");
                __builder.AddAttribute(19, "Text", ConfirmText);
                __builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnYesClick)));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// 弹框内容
        /// </summary>
        [Parameter]
        public string Message { get; set; }
        /// <summary>
        /// 弹框内容片段
        /// </summary>
        [Parameter]
        public RenderFragment MessageFragment { get; set; }

        /// <summary>
        /// 是否显示取消按钮
        /// </summary>
        [Parameter]
        public bool ShowCancel { get; set; } = true;
        /// <summary>
        /// 是否显示确认按钮
        /// </summary>
        [Parameter]
        public bool ShowConfirm { get; set; } = true;
        /// <summary>
        /// 确认文本
        /// </summary>
        [Parameter]
        public string ConfirmText { get; set; } = "确认";
        /// <summary>
        /// 取消文本
        /// </summary>
        [Parameter]
        public string CancelText { get; set; } = "取消";

        /// <summary>
        /// 取消事件
        /// </summary>
        private async Task OnNoClick() => await Close(DialogResult.No);
        /// <summary>
        /// 确认事件
        /// </summary>
        private async Task OnYesClick() => await Close(DialogResult.Yes);

        /// <summary>
        /// 提交
        /// </summary>
        public async Task Submit()
        {
            // With the confirm button hidden, Submit does nothing, so an information-only dialog
            // is not closed with Yes by this path.
            if(ShowConfirm)
                await OnYesClick();
        }
    }
}
