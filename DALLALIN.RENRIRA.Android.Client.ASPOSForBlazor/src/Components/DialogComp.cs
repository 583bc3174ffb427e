/*
 * Shows one modal at a time. Show stores the option, re-renders and waits for that render to
 * finish before opening the Modal, then completes ShowTask and runs OnShownAsync. CloseAsync hides
 * the Modal, clears the option and re-renders, then runs the closed option's OnCloseAsync. The
 * state changes run through InvokeAsync on the renderer's dispatcher.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 对话框宿主：注册到 AlertDialog 的对话框池，Show 时按 DialogCompOption 弹出 Modal，
    /// 并向对话框内容级联关闭方法（BaseDialog.OnCloseAsync）
    /// </summary>
    public class DialogComp : BaseComponent, IDisposable
    {
        private Modal _modal;
        private DialogCompOption _option;
        /// <summary>
        /// Completed in OnAfterRender, so Show resumes only after the new option's markup has been
        /// rendered and _modal has been captured.
        /// </summary>
        private TaskCompletionSource<bool> _rendered;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            AlertDialog.RegisterDialog(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var option = _option;
            builder.OpenComponent<Modal>(0);
            builder.AddAttribute(1, "IsKeyboard", option?.IsKeyboard ?? false);
            builder.AddAttribute(2, "IsBackdrop", option?.IsBackdrop ?? false);
            // The option's ZIndex raises the modal above 1055; for example, ZIndex 10 gives 1065.
            builder.AddAttribute(3, "style", $"z-index:{1055 + (option?.ZIndex ?? 0)}");
            // 不用淡入淡出：bootstrap 在过渡中忽略 hide，很快结束的加载框会关不掉
            builder.AddAttribute(36, "IsFade", false);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
            {
                if (option != null)
                {
                    b.OpenComponent<ModalDialog>(5);
                    // BodyTemplate is left out here and added below, so the content can be wrapped
                    // in the cascading close function.
                    b.AddMultipleAttributes(6, option.ToAttributes().Where(a => a.Key != "BodyTemplate"));
                    // 对话框内容通过级联参数拿到关闭方法
                    b.AddAttribute(30, "BodyTemplate", (RenderFragment)(body =>
                    {
                        body.OpenComponent<CascadingValue<Func<Task>>>(31);
                        body.AddAttribute(32, "Value", new Func<Task>(CloseAsync));
                        // IsFixed tells Blazor not to track the value for changes, so consumers do
                        // not re-render when it is passed again.
                        body.AddAttribute(33, "IsFixed", true);
                        body.AddAttribute(34, "ChildContent", option.BodyTemplate);
                        body.CloseComponent();
                    }));
                    b.CloseComponent();
                }
            }));
            builder.AddComponentReferenceCapture(35, value => _modal = (Modal)value);
            builder.CloseComponent();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Each render calls TrySetResult, so renders after the first completion are ignored.
            _rendered?.TrySetResult(true);
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        public async Task Show(DialogCompOption option)
        {
            await InvokeAsync(async () =>
            {
                _option = option;
                _rendered = new TaskCompletionSource<bool>();
                StateHasChanged();
                await _rendered.Task;
                // _modal comes from the reference capture made during render, which is why the
                // wait above must come first.
                await _modal.Show();
            });
            // ShowTask is completed only after the modal has opened on the dispatcher.
            option.ShowTask.TrySetResult(true);
            if (option.OnShownAsync != null)
            {
                await option.OnShownAsync();
            }
        }

        /// <summary>
        /// 关闭对话框（由对话框内容 BaseDialog.Close 调用）
        /// </summary>
        private async Task CloseAsync()
        {
            // The option is kept before _option is cleared, so its OnCloseAsync still runs after
            // the Modal closes.
            var option = _option;
            await InvokeAsync(async () =>
            {
                await _modal.Close();
                _option = null;
                StateHasChanged();
            });
            if (option?.OnCloseAsync != null)
            {
                await option.OnCloseAsync();
            }
        }

        public void Dispose()
        {
            // Removes this host from the dialog pool, so AlertDialog no longer uses it after
            // disposal.
            AlertDialog.UnRegisterDialog(this);
        }
    }
}
