/*
 * Hosts one modal dialog at a time; it registers itself with AlertDialog on init and unregisters
 * on dispose. Show stores the option and marks a pending show. The next render puts a ModalDialog
 * built from that option into the Modal, and OnAfterRenderAsync then opens the Modal. The Modal's
 * shown and closed callbacks complete option.ShowTask and run the option's own hooks. Closing also
 * clears the option, so the content is dropped.
 */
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
        private bool showPending;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            AlertDialog.RegisterDialog(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Reads the option once into a local, so the child fragment renders the option this
            // render started with even if Show or the close handler replaces the field first.
            var current = option;
            builder.OpenComponent<Modal>(0);
            builder.AddAttribute(1, "IsKeyboard", current?.IsKeyboard ?? false);
            builder.AddAttribute(2, "IsBackdrop", current?.IsBackdrop ?? false);
            // Stacks hosts by the option's ZIndex: a ZIndex of 2 gives z-index 1052, and no option
            // gives 1050.
            builder.AddAttribute(3, "style", $"z-index:{1050 + (current?.ZIndex ?? 0)}");
            builder.AddAttribute(4, "OnShownAsync", new Func<Task>(OnShownAsync));
            // 弹窗内容关闭时（BB 的 ModalDialog 向内容级联关闭方法，BaseDialog.Close 调用它）Modal 隐藏后回调这里
            builder.AddAttribute(5, "OnCloseAsync", new Func<Task>(OnClosedAsync));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                if (current != null)
                {
                    content.OpenComponent<ModalDialog>(7);
                    content.AddMultipleAttributes(8, current.ToAttributes());
                    content.CloseComponent();
                }
            }));
            // Fills modal on render; OnAfterRenderAsync needs it before calling Show.
            builder.AddComponentReferenceCapture(12, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// 显示弹窗，渲染完成后通过 option.ShowTask 通知
        /// </summary>
        public async Task Show(DialogCompOption option)
        {
            this.option = option;
            showPending = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Modal 的脚本只在弹窗内容已到页面后才能显示它，所以等这次渲染完成再显示
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (showPending)
            {
                // The flag is cleared before awaiting, so a render that finishes during Show does
                // not open the Modal a second time.
                showPending = false;
                await modal.Show();
            }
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
        /// 弹窗已隐藏：移除其内容（下次显示重新创建组件）并通知打开方
        /// </summary>
        private async Task OnClosedAsync()
        {
            var current = option;
            option = null;
            // TrySetResult leaves an earlier result alone, so ShowTask reads false only when the
            // dialog closed before it was shown.
            current?.ShowTask.TrySetResult(false);
            if (current?.OnCloseAsync != null)
                await current.OnCloseAsync();
            // Re-renders with no option, which removes the ModalDialog.
            StateHasChanged();
        }

        /// <summary>Set once the host's page has gone: a dialog still open in it then does not put it back into the pool.</summary>
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            AlertDialog.UnRegisterDialog(this);
        }
    }
}
