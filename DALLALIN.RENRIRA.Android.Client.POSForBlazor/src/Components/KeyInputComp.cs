/*
 * Turns key presses delivered by KeyService into edits of a bound string value and renders no
 * markup of its own. On initialization it registers a callback with KeyService under this
 * instance, and Dispose removes it again. Each batch of keys goes to OnKeyInput, which may first
 * clear the value when the input's text is selected, then appends or deletes characters and
 * reports the result through ValueChanged.
 */
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Android.Views;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 按键输入组件
    /// </summary>
    public class KeyInputComp : BaseComponent, IDisposable
    {
        /// <summary>
        /// 构建组件内容
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }

        /// <summary>
        /// 长度
        /// </summary>
        [Parameter]
        public int Length { get; set; }
        /// <summary>
        ///  值
        /// </summary>
        [Parameter]
        public string Value { get; set; }
        /// <summary>
        ///  值发生改变事件
        /// </summary>
        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }
        /// <summary>
        /// 是否禁用小数点
        /// </summary>
        [Parameter]
        public bool Disable { get; set; }
        /// <summary>
        /// 是否检查输入框全选
        /// </summary>
        [Parameter]
        public bool CheckRangeText { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void OnInitialized()
        {
            // The handler is wrapped in InvokeAsync so key batches run on the component's
            // dispatcher, where changing Value and raising callbacks is allowed.
            KeyService.RegisterKeyInputCallback(this, async (List<InputKey> keys) =>
            {
                await InvokeAsync(async () => { await OnKeyInput(keys); });
            });
            base.OnInitialized();
        }

        /// <summary>
        /// 是否选中了文本框中所有文本
        /// </summary>
        private async Task<bool> IsSelectAll()
        {
            // The JavaScript getRangeText call is made only when CheckRangeText is on and there is
            // text to replace. Any non-empty selection is treated as select-all here.
            if(CheckRangeText &&  !Value.IsNullOrEmpty())
            {
                string rangeText = await JSRuntime.InvokeAsync<string>("getRangeText");
                return !rangeText.IsNullOrEmpty();
            }
            return false;
        }

        /// <summary>
        /// 输入
        /// </summary>
        /// <param name="keys"></param>
        private async Task OnKeyInput(List<InputKey> keys)
        {
            // A selection makes typing replace instead of append: with Value "12" selected and key
            // "5" pressed, Value becomes "" and then "5".
            if(await IsSelectAll())
            {
                Value = string.Empty;
                await ValueChanged.InvokeAsync(Value);
            }
            foreach (var key in keys)
            {
                if (!key.IsFunctionKey)
                {
                    // A Length of 0 or less means no limit. Otherwise characters are dropped once
                    // Value reaches Length, while later function keys in the batch are still
                    // processed.
                    if (Length > 0 && Value?.Length >= Length)
                    {
                        continue;
                    }
                    if (key.Value == "." && Disable) continue;
                    // A decimal point cannot be the first character of an empty-string value.
                    if((Value?.Length == 0 && key.Value == "."))
                        continue;
                    Value += key.Value;
                }
                else
                {
                    // Back and Del both remove the last character, so "123" becomes "12". Other
                    // function keys are ignored, and an empty value stays unchanged.
                    if (key.Code == Keycode.Back || key.Code == Keycode.Del)
                    {
                        if(!Value.IsNullOrEmpty())
                            Value = Value.Substring(0, Value.Length - 1);
                    }
                }
            }
            // ValueChanged is raised once after the whole batch, carrying the final value.
            await InvokeAsync(() => { ValueChanged.InvokeAsync(Value); });
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Unregistering stops KeyService from calling into this component after it has been
            // disposed.
            KeyService.UnRegisterKeyInputCallback(this);
            GC.SuppressFinalize(this);
        }
    }
}
