// Stand-in for Android's views, keys, windows and web view (Android.Views, Android.Views.InputMethods,
// Android.Hardware.Display, Android.Webkit). Nothing is drawn: a host hands key events in through
// Activity.DispatchKeyEvent / View.DispatchKeyEvent and shows the pages in a browser.
namespace Android.Views
{
    using Android.Content;

    /// <summary>Android's key codes, with Android's values.</summary>
    public enum Keycode
    {
        Unknown = 0, SoftLeft, SoftRight, Home, Back, Call, Endcall,
        Num0, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9, Star, Pound,
        DpadUp, DpadDown, DpadLeft, DpadRight, DpadCenter, VolumeUp, VolumeDown, Power, Camera, Clear,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Comma, Period, AltLeft, AltRight, ShiftLeft, ShiftRight, Tab, Space, Sym, Explorer, Envelope, Enter, Del,
        Grave, Minus, Equals, LeftBracket, RightBracket, Backslash, Semicolon, Apostrophe, Slash, At, Num,
        Headsethook, Focus, Plus, Menu, Notification, Search,
        PageUp = 92, PageDown = 93,
        Escape = 111, ForwardDel, CtrlLeft, CtrlRight, CapsLock, ScrollLock, MetaLeft, MetaRight, Function, Sysrq, Break,
        MoveHome, MoveEnd, Insert,
        F1 = 131, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, NumLock,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        NumpadDivide, NumpadMultiply, NumpadSubtract, NumpadAdd, NumpadDot, NumpadComma, NumpadEnter, NumpadEquals,
    }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    [System.Flags]
    public enum MetaKeyStates { None = 0, ShiftOn = 1, CapsLockOn = 0x100000 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) : this(0, 0, action, code, 0, MetaKeyStates.None) { }

        /// <summary>
        /// The stub drops downTime and eventTime, while Android's KeyEvent keeps them and exposes
        /// them as DownTime and EventTime.
        /// </summary>
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
        {
            Action = action; KeyCode = code; RepeatCount = repeat; MetaState = metaState;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount { get; }
        public MetaKeyStates MetaState { get; }
        public bool IsShiftPressed => MetaState.HasFlag(MetaKeyStates.ShiftOn);
        public bool IsCapsLockOn => MetaState.HasFlag(MetaKeyStates.CapsLockOn);
    }

    public class KeyCharacterMap : Java.Lang.Object
    {
        public const int VirtualKeyboard = -1;
        const string Plain = "0123456789-=`\\[];',./", Shifted = ")!@#$%^&*(_+~|{}:\"<>?";
        static readonly Keycode[] Keys =
        {
            Keycode.Num0, Keycode.Num1, Keycode.Num2, Keycode.Num3, Keycode.Num4, Keycode.Num5, Keycode.Num6, Keycode.Num7, Keycode.Num8, Keycode.Num9,
            Keycode.Minus, Keycode.Equals, Keycode.Grave, Keycode.Backslash, Keycode.LeftBracket, Keycode.RightBracket,
            Keycode.Semicolon, Keycode.Apostrophe, Keycode.Comma, Keycode.Period, Keycode.Slash,
        };

        /// <summary>
        /// The stub ignores deviceId and always uses the same US layout, while Android loads the
        /// key map of the given device.
        /// </summary>
        public static KeyCharacterMap Load(int deviceId) => new();

        /// <summary>A down and an up event per character of a US keyboard (shift held for capitals and symbols); null when a character cannot be typed.</summary>
        public KeyEvent[] GetEvents(char[] chars)
        {
            var events = new System.Collections.Generic.List<KeyEvent>();
            foreach (var c in chars)
            {
                int i;
                (Keycode code, bool shift) key =
                    c >= 'a' && c <= 'z' ? (Keycode.A + (c - 'a'), false) :
                    c >= 'A' && c <= 'Z' ? (Keycode.A + (c - 'A'), true) :
                    (i = Plain.IndexOf(c)) >= 0 ? (Keys[i], false) :
                    (i = Shifted.IndexOf(c)) >= 0 ? (Keys[i], true) :
                    c == ' ' ? (Keycode.Space, false) : c == '\n' ? (Keycode.Enter, false) : c == '\t' ? (Keycode.Tab, false) : (Keycode.Unknown, false);
                if (key.code == Keycode.Unknown) return null;
                var meta = key.shift ? MetaKeyStates.ShiftOn : MetaKeyStates.None;
                events.Add(new KeyEvent(0, 0, KeyEventActions.Down, key.code, 0, meta));
                events.Add(new KeyEvent(0, 0, KeyEventActions.Up, key.code, 0, meta));
            }
            return events.ToArray();
        }
    }

    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

    [System.Flags]
    public enum SystemUiFlags { Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, Immersive = 2048, ImmersiveSticky = 4096 }

    [System.Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024 }

    public class View : Java.Lang.Object
    {
        sealed class WindowTokenBinder : Android.OS.IBinder { }
        IOnLongClickListener _longClick;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public View Parent { get; internal set; }
        public View RootView => Parent?.RootView ?? this;
        /// <summary>Nothing is laid out here: sizes stay 0 and no layout pass raises ViewTreeObserver.GlobalLayout.</summary>
        public int Height { get; }
        public ViewTreeObserver ViewTreeObserver => Parent?.ViewTreeObserver ?? (_observer ??= new ViewTreeObserver());
        ViewTreeObserver _observer;
        public void RequestLayout() { }
        /// <summary>
        /// Here Right is always 0 and Bottom is always the root height, which stays 0, whereas
        /// Android fills in the window's visible area.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Android.Graphics.Rect outRect) { outRect.Left = outRect.Top = 0; outRect.Right = 0; outRect.Bottom = RootView.Height; }
        public Android.OS.IBinder WindowToken { get; } = new WindowTokenBinder();
        /// <summary>
        /// Setting this never raises SystemUiVisibilityChange here, whereas Android notifies its
        /// listener when system UI visibility changes.
        /// </summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public event System.EventHandler<KeyEventArgs> KeyPress;
        public event System.EventHandler<SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange;

        public void SetOnLongClickListener(IOnLongClickListener l) => _longClick = l;

        /// <summary>A long press: true when the listener consumed it.</summary>
        public bool PerformLongClick() => _longClick?.OnLongClick(this) ?? false;

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        /// <summary>As on Android: the KeyPress handlers first, then OnKeyDown for a key-down left unhandled.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (KeyPress != null)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                if (args.Handled) return true;
            }
            return e.Action == KeyEventActions.Down && OnKeyDown(e.KeyCode, e);
        }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public class KeyEventArgs : System.EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class SystemUiVisibilityChangeEventArgs : System.EventArgs
        {
            public StatusBarVisibility Visibility { get; init; }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event System.EventHandler GlobalLayout;
    }

    public class ViewGroup : View
    {
        readonly System.Collections.Generic.List<View> _children = new();
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        /// <summary>
        /// A child that already has a parent is added again here, whereas Android throws when the
        /// child has a parent.
        /// </summary>
        public void AddView(View child) { child.Parent = this; _children.Add(child); }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            var decor = new Android.Widget.FrameLayout(context);
            ContentFrame = new Android.Widget.FrameLayout(context);
            ContentFrame.AddView(new View(context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) });
            decor.AddView(ContentFrame);
            DecorView = decor;
        }

        public View DecorView { get; }
        /// <summary>The frame with id android.R.id.content; its child is the app's content.</summary>
        internal Android.Widget.FrameLayout ContentFrame { get; }
        public WindowManagerFlags Flags { get; private set; }
        public bool DecorFitsSystemWindows { get; private set; } = true;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) => DecorFitsSystemWindows = decorFitsSystemWindows;
    }

    public class Display : Java.Lang.Object
    {
        public Display(int displayId, string name) { DisplayId = displayId; Name = name; }
        public int DisplayId { get; }
        public string Name { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    /// <summary>There is no on-screen keyboard here, so there is never one to hide.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Hardware.Display
{
    /// <summary>Lists the displays attached besides the main screen: none unless one is added to <see cref="PresentationDisplays"/>.</summary>
    public class DisplayManager : Java.Lang.Object
    {
        public const string DisplayCategoryPresentation = "android.hardware.display.category.PRESENTATION";

        public static System.Collections.Generic.List<Android.Views.Display> PresentationDisplays { get; } = new();

        /// <summary>
        /// Any other category, null included, gives only the main display here, whereas Android's
        /// GetDisplays with no category lists every display.
        /// </summary>
        public Android.Views.Display[] GetDisplays(string category)
            => category == DisplayCategoryPresentation ? PresentationDisplays.ToArray() : new[] { new Android.Views.Display(0, "main") };
    }
}

namespace Android.Webkit
{
    using Android.Content;

    public class WebSettings : Java.Lang.Object
    {
        /// <summary>The user agent of the page's engine; a host sets it to the browser's.</summary>
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 13)";
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool SupportMultipleWindows { get; private set; }
        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebViewClient : Java.Lang.Object { }

    public class WebChromeClient : Java.Lang.Object { }

    /// <summary>The web view; the page itself is rendered by a browser, which keeps its own history.</summary>
    public class WebView : Android.Widget.AbsoluteLayout
    {
        public WebView(Context context) : base(context) { }

        public static bool WebContentsDebuggingEnabled { get; private set; }
        public static void SetWebContentsDebuggingEnabled(bool enabled) => WebContentsDebuggingEnabled = enabled;

        public WebSettings Settings { get; } = new();
        public WebViewClient WebViewClient { get; private set; } = new();
        public WebChromeClient WebChromeClient { get; private set; } = new();

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        /// <summary>
        /// This always returns false and GoBack does nothing, whereas Android's WebView reports and
        /// walks its own history.
        /// </summary>
        public bool CanGoBack() => false;
        public void GoBack() { }
    }
}
