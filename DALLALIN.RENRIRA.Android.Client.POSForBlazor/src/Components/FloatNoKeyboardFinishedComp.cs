/*
 * Decimal keypad with an extra confirm key whose press forwards the current text to OnFinished.
 */
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 带“确定”键的小数屏幕键盘，确定时回调 OnFinished
    /// </summary>
    public class FloatNoKeyboardFinishedComp : NoKeyboardCompBase
    {
        [Parameter]
        public EventCallback<string> OnFinished { get; set; }

        protected override bool AllowDot => true;

        protected override bool ShowFinished => true;

        /// <summary>
        /// The value is the text typed so far; it can be null when nothing was typed and no Value
        /// was given.
        /// </summary>
        protected override Task OnFinishedClick(string value) => OnFinished.InvokeAsync(value);
    }
}
