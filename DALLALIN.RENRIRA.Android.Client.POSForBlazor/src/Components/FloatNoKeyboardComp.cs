/*
 * Decimal keypad: enables the dot key, so one decimal point may be typed.
 */
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 小数屏幕键盘（金额、折扣、数量）
    /// </summary>
    public class FloatNoKeyboardComp : NoKeyboardCompBase
    {
        protected override bool AllowDot => true;
    }
}
