using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// Loading对话框
    /// </summary>
    public class LoadingDialogComp : BaseComponent
    {
        /// <summary>
        /// 加载提示弹框
        /// </summary>
        private Modal tipModal;
        /// <summary>
        /// 提示消息
        /// </summary>
        private string tipMsg;
        /// <summary>
        /// 弹框可见
        /// </summary>
        private bool tipModalVisible;

        /// <summary>
        /// 构建组件内容
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Modal>(0);
            // Keyboard dismissal is turned off, so the overlay closes only through Close.
            __builder.AddAttribute(1, "IsKeyboard", false);
            __builder.AddAttribute(2, "IsFade", false);
            // The z-index is set so the loading overlay draws above other dialogs.
            __builder.AddAttribute(3, "style", "z-index:1089");
            __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<ModalDialog>(5);
                __builder2.AddAttribute(6, "ShowHeader", false);
                __builder2.AddAttribute(7, "ShowFooter", false);
                __builder2.AddAttribute(8, "IsCentered", true);
                __builder2.AddAttribute(9, "ShowCloseButton", false);
                __builder2.AddAttribute(10, "Size", Size.Medium);
                __builder2.AddAttribute(11, "BodyTemplate", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenElement(12, "div");
                    __builder3.OpenComponent<Spinner>(13);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(14, "\r\n                ");
                    __builder3.AddContent(15, tipMsg);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }));
            // tipModal is set only after the first render, so Show called earlier only stores the
            // message and leaves the overlay not visible.
            __builder.AddComponentReferenceCapture(16, (__value) =>
            {
                this.tipModal = (Modal)__value;
            });
            __builder.CloseComponent();
        }

        /// <summary>
        /// 组件初始化事件
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The dialog service reaches the single loading overlay through these registered
            // delegates.
            AlertDialog.RegisterShowLoading(Show);
            AlertDialog.RegisterCloseLoading(Close);
        }

        /// <summary>
        /// 显示加载
        /// </summary>
        /// <param name="msg">提示消息</param>
        public async Task Show(string msg)
        {
            // A second Show while the overlay is visible only updates the message, which avoids
            // reopening the modal.
            if (!tipModalVisible)
            {
                tipMsg = msg; 
                // Before the first render tipModal is null, so the modal is opened and marked
                // visible only once the reference exists.
                if (tipModal != null)
                {
                    tipModalVisible = true;
                    await tipModal.Show();
                }
                StateHasChanged();
            }
            else
            {
                tipMsg = msg;
                StateHasChanged();
            }
           
        }

        /// <summary>
        /// 关闭加载
        /// </summary>
        public async Task Close()
        {
            // Close does nothing unless the overlay is shown, so repeated calls are harmless.
            if (tipModalVisible)
            {
                await tipModal?.Close();
                tipModalVisible = false;
            }
        }
    }
}
