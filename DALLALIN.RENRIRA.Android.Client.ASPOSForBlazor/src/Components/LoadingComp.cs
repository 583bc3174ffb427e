/*
 * Shows a busy dialog built directly in BuildRenderTree on top of BaseDialog: a BootstrapBlazor
 * Spinner followed by the Message text.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 加载对话框
    /// </summary>
    public class LoadingComp : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 构建组件内容
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.OpenComponent<Spinner>(1);
            __builder.CloseComponent();
            // Plain whitespace text separating the spinner from the message; a null Message
            // renders no text after it.
            __builder.AddMarkupContent(2, "\r\n    ");
            __builder.AddContent(3, Message);
            __builder.CloseElement();
        }

        /// <summary>
        /// 弹框消息
        /// </summary>
        [Parameter]
        public string Message { get; set; }
    }
}
