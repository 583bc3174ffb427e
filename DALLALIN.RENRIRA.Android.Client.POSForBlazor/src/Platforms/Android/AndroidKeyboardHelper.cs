/*
 * Feeds on-screen keyboard input into the current Android activity as if it came from hardware
 * keys. A single key becomes a down and up pair. A string is turned into key events through the
 * virtual keyboard character map. Every event goes through one dispatch helper to
 * BusinessConsts.CurrentActivity.
 */
using Android.Views;
using DALLALIN.RENRIRA.Android.Business;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// 屏幕键盘按键注入：按键像硬件按键一样交给当前 Activity 分发（扫码分析 + 焦点输入框）
    /// </summary>
    public static class AndroidKeyboardHelper
    {
        /// <summary>
        /// 注入一个按键（按下 + 抬起）
        /// </summary>
        public static Task SetKey(Keycode keycode)
        {
            // Runs on a thread-pool thread and dispatches the down event before the up event.
            return Task.Run(() =>
            {
                Dispatch(new KeyEvent(KeyEventActions.Down, keycode));
                Dispatch(new KeyEvent(KeyEventActions.Up, keycode));
            });
        }

        /// <summary>
        /// 注入一串字符，按虚拟键盘的字符映射转成按键事件
        /// </summary>
        public static Task SetString(string text)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(text))
                    return;
                var events = KeyCharacterMap.Load(KeyCharacterMap.VirtualKeyboard).GetEvents(text.ToCharArray());
                // GetEvents returns null when some character cannot be produced from the virtual
                // keyboard map; then nothing at all is sent.
                if (events == null)
                    return;
                foreach (var e in events)
                {
                    Dispatch(e);
                }
            });
        }

        private static void Dispatch(KeyEvent e)
        {
            // When there is no current activity, the event is dropped without error.
            BusinessConsts.CurrentActivity?.DispatchKeyEvent(e);
        }
    }
}
