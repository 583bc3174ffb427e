/*
 * Base for dialogs that return a T. On initialization it registers a no-op key-input callback and,
 * unless disabled, opens a shortcut scope that binds Enter to Submit and Escape to Close. Close
 * runs its teardown once: it notifies the host, releases the keys and completes ReturnTask.
 */
using System.Threading.Tasks;
using Android.Views;
using BootstrapBlazor.Components;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class BaseDialog<T> : BaseComponent
    {
        protected override void OnInitialized()
        {
            KeyService.RegisterKeyInputCallback(this, keys => Task.CompletedTask);
            if (EnabledShortcutKey)
            {
                KeyService.OpenShortcutKey(this);
                RegisterShortcutKey();
                if (EnabledEscToClose)
                {
                    AddShortcutKey(Keycode.Escape, Close);
                }
            }
            base.OnInitialized();
        }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }
        protected virtual bool EnabledShortcutKey => true;
        protected virtual bool EnabledEscToClose => true;
        protected virtual void RegisterShortcutKey()
        {
            // Enter awaits Submit, which does nothing unless overridden, then re-renders.
            AddEnterKey(async () =>
            {
                await Submit();
                StateHasChanged();
            });
        }
        #region 插件内容定义
        [CascadingParameter]
        public Func<Task> OnCloseAsync { get; set; } = default!;
        /// <summary>
        /// 内部定义关闭弹窗时回调函数用于返回数据使用
        /// </summary>
        [NotNull]
        [Parameter]
        public TaskCompletionSource<T>? ReturnTask { get; set; }
        /// <summary>
        /// 控策弹窗关闭时异步返回 Task 实例
        /// </summary>
        public TaskCompletionSource CloseTask { get; set; } = new TaskCompletionSource();
        #endregion
        #region 关闭弹窗写法
        public virtual Task Submit()
        {
            return Task.CompletedTask;
        }
        public async Task Close()
        {
            await Close(default(T));
        }
        public async virtual Task Close(T result)
        {
            // TrySetResult returns false after the first call, so a second close, such as Escape
            // followed by a button, skips the teardown.
            if (CloseTask.TrySetResult())
            {
                await OnCloseAsync();
                if (EnabledShortcutKey)
                {
                    KeyService.CloseShortcutKey(this);
                }
                KeyService.UnRegisterKeyInputCallback(this);
                // Completed last, after the host's close callback. Close() without an argument
                // delivers default(T).
                ReturnTask?.TrySetResult(result);
            }
        }
        #endregion
    }
}
