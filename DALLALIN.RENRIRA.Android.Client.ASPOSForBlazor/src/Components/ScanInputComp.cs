/*
 * Collects keystrokes from a scanner that types like a keyboard and reports each finished code.
 * OnInitialized registers with KeyService under this instance, and InvokeAsync moves every batch
 * onto the component's dispatcher. Dispose removes the registration.
 */
using Android.Views;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 不可见的扫码输入：接收扫码枪（键盘输入）经 KeyService 传来的按键，
    /// 回车结束一次扫码，把扫到的内容交给 OnScanCallback
    /// </summary>
    public class ScanInputComp : BaseComponent, IDisposable
    {
        [Parameter]
        public EventCallback<string> OnScanCallback { get; set; }

        private string _scanValue = string.Empty;

        protected override void OnInitialized()
        {
            KeyService.RegisterKeyInputCallback(this, keys => InvokeAsync(() => OnKeyInput(keys)));
            base.OnInitialized();
        }

        /// <summary>
        /// Characters build up across batches in _scanValue. Enter hands the buffer over and resets
        /// it; an empty buffer is not reported, and other function keys are skipped without
        /// clearing it. Keys 6, 9, Enter give "69".
        /// </summary>
        private async Task OnKeyInput(List<InputKey> keys)
        {
            foreach (var key in keys)
            {
                if (!key.IsFunctionKey)
                {
                    _scanValue += key.Value;
                }
                else if (key.Code == Keycode.Enter)
                {
                    var value = _scanValue;
                    _scanValue = string.Empty;
                    if (value.Length > 0)
                    {
                        await OnScanCallback.InvokeAsync(value);
                    }
                }
            }
        }

        public void Dispose()
        {
            KeyService.UnRegisterKeyInputCallback(this);
        }
    }
}
