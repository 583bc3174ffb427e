/*
 * Carries one keystroke from ScanKeyManager: key code, text, modifier states and a function-key
 * flag.
 */
using Android.Views;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android
{
    public class InputKey
    {
        public Keycode Code { get; set; }
        public string Value { get; set; }
        public bool IsShift { get; set; }
        public bool IsCapsLock { get; set; }

        public bool IsFunctionKey { get; set; }
    }
}
