/*
 * Adds ShowError to BootstrapBlazor's ToastService, raising an error toast with a fixed Chinese
 * title and the given text.
 */
using BootstrapBlazor.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    public static class ToastServiceExtensions
    {
        /// <summary>
        /// 错误提示（右下角弹出）
        /// </summary>
        public static Task ShowError(this ToastService toast, string content)
        {
            return toast.Error("错误", content);
        }
    }
}
