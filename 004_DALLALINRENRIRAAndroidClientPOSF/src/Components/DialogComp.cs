using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 弹窗宿主：Main 中放置若干个，注册到 AlertDialog 的池中，每个同时承载一个组件弹窗
    /// </summary>
    public class DialogComp : ComponentBase, IDisposable
    {
        [Inject] private AlertDialog AlertDialog { get; set; }

        private Modal modal;
        private DialogCompOption option;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            AlertDialog.RegisterDialog(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var current = option;
            builder.OpenComponent<Modal>(0);
            builder.AddAttribute(1, "IsKeyboard", current?.IsKeyboard ?? false);
            builder.AddAttribute(2, "IsBackdrop", current?.IsBackdrop ?? false);
            builder.AddAttribute(3, "style", $"z-index:{1050 + (current?.ZIndex ?? 0)}");
            builder.AddAttribute(4, "OnShownAsync", new Func<Task>(OnShownAsync));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                if (current != null)
                {
                    // 弹窗内的 BaseDialog 通过级联参数 OnCloseAsync 拿到关闭方法
                    content.OpenComponent<CascadingValue<Func<Task>>>(6);
                    content.AddAttribute(7, "Value", new Func<Task>(CloseAsync));
                    content.AddAttribute(8, "IsFixed", true);
                    content.AddAttribute(9, "ChildContent", (RenderFragment)(dialog =>
                    {
                        dialog.OpenComponent<ModalDialog>(10);
                        dialog.AddMultipleAttributes(11, current.ToAttributes());
                        dialog.CloseComponent();
                    }));
                    content.CloseComponent();
                }
            }));
            builder.AddComponentReferenceCapture(12, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// 显示弹窗，渲染完成后通过 option.ShowTask 通知
        /// </summary>
        public async Task Show(DialogCompOption option)
        {
            this.option = option;
            await InvokeAsync(StateHasChanged);
            await InvokeAsync(() => modal.Show());
        }

        private async Task OnShownAsync()
        {
            var current = option;
            if (current == null)
                return;
            current.ShowTask.TrySetResult(true);
            if (current.OnShownAsync != null)
                await current.OnShownAsync();
        }

        /// <summary>
        /// 关闭弹窗并移除其内容，下次显示重新创建组件
        /// </summary>
        private async Task CloseAsync()
        {
            var current = option;
            await modal.Close();
            option = null;
            current?.ShowTask.TrySetResult(false);
            if (current?.OnCloseAsync != null)
                await current.OnCloseAsync();
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            AlertDialog.UnRegisterDialog(this);
        }
    }
}
