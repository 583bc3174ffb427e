/*
 * Shared logic for the on-screen keypads; subclasses only choose whether a dot key and a confirm
 * key appear. The component keeps its own text in current and seeds it from Value whenever the
 * parent passes a value it has not seen. It edits the text on each key and reports the result
 * through ValueChanged. It remembers that result in lastValue, so an echoed Value is not treated
 * as new.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 屏幕数字键盘（代替系统键盘）：点击按键修改 Value 并回调 ValueChanged
    /// </summary>
    public abstract class NoKeyboardCompBase : BaseComponent
    {
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// 最大长度，0 为不限
        /// </summary>
        [Parameter]
        public int Length { get; set; }

        /// <summary>
        /// 是否检查输入框全选，全选时按键替换原值
        /// </summary>
        [Parameter]
        public bool CheckRangeText { get; set; }

        /// <summary>
        /// 是否禁用小数点
        /// </summary>
        [Parameter]
        public bool Disable { get; set; }

        /// <summary>
        /// 是否有小数点键
        /// </summary>
        protected abstract bool AllowDot { get; }

        /// <summary>
        /// 是否有确定键
        /// </summary>
        protected virtual bool ShowFinished => false;

        protected virtual Task OnFinishedClick(string value) => Task.CompletedTask;

        private string current;
        private string lastValue;

        protected override void OnParametersSet()
        {
            // 只调用 ValueChanged 不绑定 Value 的调用方，由组件自己保存输入
            if (Value != lastValue)
            {
                // Example: after typing "12", lastValue is "12". A parent that binds Value and
                // passes "12" back leaves current alone, while passing "" resets it.
                current = Value;
                lastValue = Value;
            }
            base.OnParametersSet();
        }

        private async Task OnKey(string key)
        {
            // With CheckRangeText, the page's getRangeText function is asked for the selected
            // text. Any selection clears current first, so the key replaces it: "35" fully
            // selected plus 7 gives "7", and del leaves it empty.
            if (CheckRangeText && !current.IsNullOrEmpty())
            {
                string rangeText = await JSRuntime.InvokeAsync<string>("getRangeText");
                if (!rangeText.IsNullOrEmpty())
                    current = string.Empty;
            }
            switch (key)
            {
                case "del":
                    if (!current.IsNullOrEmpty())
                        current = current.Substring(0, current.Length - 1);
                    break;
                case "clear":
                    current = string.Empty;
                    break;
                default:
                    // Over-long input is dropped without a ValueChanged call: with Length 4 and
                    // "123", the two-character 00 key would make 5 characters and is ignored.
                    if (Length > 0 && (current?.Length ?? 0) + key.Length > Length)
                        return;
                    // A dot needs existing digits and no earlier dot, so ".5" cannot be started
                    // and "1.2." never forms; Disable blocks the dot outright.
                    if (key == "." && (Disable || string.IsNullOrEmpty(current) || current.Contains('.')))
                        return;
                    current += key;
                    break;
            }
            lastValue = current;
            await ValueChanged.InvokeAsync(current);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fourteen keys, four per row. Without a dot, that slot keeps key "0" but an empty
            // label, which renders as a disabled cell with no click handler.
            var keys = new List<(string Key, string Text)>
            {
                ("7", "7"), ("8", "8"), ("9", "9"), ("del", "删除"),
                ("4", "4"), ("5", "5"), ("6", "6"), ("clear", "清空"),
                ("1", "1"), ("2", "2"), ("3", "3"), ("00", "00"),
                (AllowDot ? "." : "0", AllowDot ? "." : ""), ("0", "0")
            };
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "num-keyboard");
            foreach (var k in keys)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", string.IsNullOrEmpty(k.Text) ? "num-key disabled" : "num-key");
                if (!string.IsNullOrEmpty(k.Text))
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnKey(k.Key)));
                builder.AddContent(5, k.Text);
                builder.CloseElement();
            }
            if (ShowFinished)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "num-key num-key-ok");
                // Passes current as it is now, without a ValueChanged call.
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFinishedClick(current)));
                builder.AddContent(9, "确定");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// 整数屏幕键盘（密码、卡号、手机号）
    /// </summary>
    public class IntNoKeyboardComp : NoKeyboardCompBase
    {
        protected override bool AllowDot => false;
    }
}
