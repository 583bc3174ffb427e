/*
 * Draws a twelve-key on-screen pad and turns each tap into input for whatever receiver
 * ScanKeyManager currently holds. Digit taps go through ScanKeyManager.AnalysisKeyEvent, the same
 * parsing hardware keys use. The clear and delete keys skip that parsing and hand a ready-made
 * function-key InputKey straight to mCallBack.
 */
using Android.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 屏幕数字键盘（不弹系统键盘）：按键与实体键盘走同一条路（ScanKeyManager -> KeyService），
    /// 由当前注册的 KeyInputComp 接收
    /// </summary>
    public class IntNoKeyboardComp : ComponentBase
    {
        /// <summary>
        /// The order sets the grid: three rows of digits, then clear, zero and delete. The Chinese
        /// labels also serve as the switch values in OnKey, so renaming one means changing both.
        /// </summary>
        private static readonly string[] Keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "清空", "0", "删除" };

        [Inject]
        private ScanKeyManager ScanKeyManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "num-keyboard");
            foreach (var key in Keys)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "num-key");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnKey(key)));
                builder.AddContent(5, key);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private void OnKey(string key)
        {
            switch (key)
            {
                case "清空":
                    // When no receiver is set, mCallBack is null and the tap does nothing.
                    ScanKeyManager.mCallBack?.Invoke(new InputKey { Code = Keycode.Clear, Value = nameof(Keycode.Clear), IsFunctionKey = true });
                    break;
                case "删除":
                    ScanKeyManager.mCallBack?.Invoke(new InputKey { Code = Keycode.Del, Value = nameof(Keycode.Del), IsFunctionKey = true });
                    break;
                default:
                    ScanKeyManager.AnalysisKeyEvent(key);
                    break;
            }
        }
    }
}
