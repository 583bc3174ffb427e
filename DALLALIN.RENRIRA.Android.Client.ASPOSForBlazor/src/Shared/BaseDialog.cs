/*
 * Base for dialogs that hand a typed result back through ReturnTask. The first Close call marks
 * CloseTask done, awaits the cascaded OnCloseAsync, drops the key registration made in
 * OnInitialized, then completes ReturnTask with the result.
 */
using Microsoft.AspNetCore.Components;
using JetBrains.Annotations;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared
{
    /// <summary>
    /// 弹窗基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseDialog<T>:BaseComponent
    { /// <summary>
      /// 任务
      /// </summary>
        public TaskCompletionSource CloseTask { get; set; } = new TaskCompletionSource();

        [CascadingParameter]
        public Func<Task> OnCloseAsync { get; set; }

        protected override void OnInitialized()
        {
            // Registers a handler that ignores every key, giving this dialog its own entry in
            // KeyService that Close removes.
            KeyService.RegisterKeyInputCallback(this, (keys) => Task.CompletedTask);

            base.OnInitialized();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 表示弹窗是否支持Esc关闭
        /// </summary>
        protected virtual bool EnabledEscToClose { get => true; }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        /// <returns></returns>
        public async Task Close()
        {
            // Passes default(T), which is null for a reference type.
            await Close(default);
        }

        /// <summary>
        /// 关闭弹窗，并返回结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public virtual async Task Close(T result)
        {
            // TrySetResult succeeds only once, so later Close calls do nothing and ReturnTask is
            // completed at most once.
            if (CloseTask.TrySetResult())
            {
                await OnCloseAsync();
                KeyService.UnRegisterKeyInputCallback(this);
                ReturnTask?.TrySetResult(result);
            }
        }
        /// <summary>
        /// 弹窗返回值
        /// </summary>
        [Parameter, NotNull]
        public TaskCompletionSource<T> ReturnTask { get; set; }

        /// <summary>
        /// 弹窗标题
        /// </summary>
        [Parameter]
        public string Title { get; set; }
    }
}
