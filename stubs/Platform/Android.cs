// Stand-in for the Android host (Mono.Android: Android.App, Android.Content, Android.OS, Android.Runtime, Android.Net,
// Android.Manifest and the namespaces the apps only name in using directives). No device is behind it: the
// application context answers for this process, intents that would start another app are recorded, and
// broadcasts reach the receivers registered in this process.
namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string Camera = "android.permission.CAMERA";
            public const string ModifyPhoneState = "android.permission.MODIFY_PHONE_STATE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [System.AttributeUsage(System.AttributeTargets.ReturnValue | System.AttributeTargets.Parameter)]
    public sealed class GeneratedEnumAttribute : System.Attribute { }

    /// <summary>Resource ids are fixed here: there is no aapt build to refresh them from.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, N = 24, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The API level this host answers as (Android 13 unless set).</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public static class Environment
    {
        /// <summary>This process may use every file the machine's user may.</summary>
        public static bool IsExternalStorageManager => true;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        Uri(string text) => _text = text;
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => _text;
    }
}

namespace Android.Content.PM
{
    [System.Flags]
    public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096 }

    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageManager : Java.Lang.Object { }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object { }
}

namespace Android.Content
{
    using Android.App;

    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string DisplayService = "display";
        public const string InputMethodService = "input_method";
        public const string UsbService = "usb";

        static readonly System.Collections.Generic.List<(BroadcastReceiver Receiver, IntentFilter Filter)> s_receivers = new();
        static readonly System.Collections.Generic.Dictionary<string, Java.Lang.Object> s_services = new()
        {
            [UsbService] = new Android.Hardware.Usb.UsbManager(),
            [BluetoothService] = new Android.Bluetooth.BluetoothManager(),
            [DisplayService] = new Android.Hardware.Display.DisplayManager(),
            [InputMethodService] = new Android.Views.InputMethods.InputMethodManager(),
        };

        /// <summary>Intents handed to StartActivity (for example the APK installer): nothing here handles them.</summary>
        public static System.Collections.Generic.List<Intent> StartedActivities { get; } = new();

        public Context ApplicationContext => Application.Context;
        public string PackageName => Application.PackageNameOfApp;
        public Android.Content.PM.PackageManager PackageManager { get; } = new();

        public Java.Lang.Object GetSystemService(string name) => s_services.TryGetValue(name, out var service) ? service : null;

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (s_receivers) s_receivers.Add((receiver, filter));
            // Unlike Android, which returns the current sticky broadcast matching the filter, this
            // stub always returns null and registers no sticky intents.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            // The receiver list is static and shared by every Context, so any context can
            // unregister a receiver another one registered; Android requires the same context.
            lock (s_receivers)
                if (s_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new System.ArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivers the intent to every receiver of this process whose filter has its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            (BroadcastReceiver Receiver, IntentFilter Filter)[] targets;
            // Matching looks at the action only, ignoring categories and data as Android's filter
            // would not, and receivers run synchronously on the caller's thread before
            // SendBroadcast returns rather than later on the main thread.
            lock (s_receivers) targets = s_receivers.Where(r => r.Filter.HasAction(intent.Action)).ToArray();
            foreach (var target in targets) target.Receiver.OnReceive(this, intent);
        }

        public virtual void StartActivity(Intent intent)
        {
            // Android throws ActivityNotFoundException when nothing can handle the intent; this
            // stub never throws and only records it.
            lock (StartedActivities) StartedActivities.Add(intent);
        }
    }

    [System.Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, NewTask = 0x10000000 }

    public class ComponentName : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly System.Collections.Generic.Dictionary<string, object> _extras = new();

        public Intent() { }
        public Intent(string action) => Action = action;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public string Package { get; private set; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        /// <summary>No other app is installed here to handle an intent.</summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => null;

        public Intent PutExtra(string name, bool value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { _extras[name] = value; return this; }
        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly System.Collections.Generic.List<string> _actions = new();
        public IntentFilter(string action) => _actions.Add(action);
        public void AddAction(string action) => _actions.Add(action);
        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IDialogInterface { }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class ClipData : Java.Lang.Object { }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;
    using Android.Runtime;

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ApplicationAttribute : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ActivityAttribute : System.Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>The application object; <see cref="Context"/> is this process's application context.</summary>
    public class Application : Context
    {
        static Application s_current;
        internal static string PackageNameOfApp = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name?.ToLowerInvariant();

        public Application() => s_current = this;
        public Application(System.IntPtr handle, JniHandleOwnership transfer) : this()
        {
            PackageNameOfApp = GetType().Assembly.GetName().Name.ToLowerInvariant();
        }

        public static Context Context => s_current ?? new Application();

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        public Activity() => Window = new Android.Views.Window(this);

        public Android.Views.Window Window { get; }

        /// <summary>
        /// Only the content id gives a view, the window's content frame; Android searches the whole
        /// view hierarchy for any id.
        /// </summary>
        public T FindViewById<T>(int id) where T : Android.Views.View => id == Android.Resource.Id.Content ? Window.ContentFrame as T : null;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        /// <summary>As on Android, a key ends at the focused view, the page's web view, which types it into the page's
        /// focused element: the host that shows the page does that part through <see cref="KeyToPage"/>; false without one.</summary>
        public virtual bool DispatchKeyEvent(Android.Views.KeyEvent e) => KeyToPage?.Invoke(e) ?? false;

        public System.Func<Android.Views.KeyEvent, bool> KeyToPage { get; set; }

        /// <summary>
        /// The request code is dropped and no result is ever delivered back to the activity.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        public bool IsFinishing { get; private set; }

        /// <summary>As Android closes it: paused, then destroyed; the host (the device) learns of it through Finished.</summary>
        public void FinishAndRemoveTask()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            // Unlike Android, onStop is skipped and both callbacks run synchronously inside this
            // call.
            OnPause();
            OnDestroy();
            Finished?.Invoke(this, System.EventArgs.Empty);
        }

        public event System.EventHandler Finished;
    }

    [System.Flags]
    public enum PendingIntentFlags { Mutable = 0x2000000, Immutable = 0x4000000, UpdateCurrent = 0x8000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal Context Context { get; private init; }
        internal Intent Intent { get; private init; }

        /// <summary>
        /// The request code and flags are ignored and each call gives a new object, whereas Android
        /// may return or update a matching existing PendingIntent.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Context = context, Intent = intent };

        internal void Send() => Context.SendBroadcast(Intent);
    }

    /// <summary>A window shown over the app; <see cref="Showing"/> lists those open, for a host to present.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly System.Collections.Generic.List<Dialog> s_showing = new();
        bool _created;

        public Dialog(Context context) => Context = context;

        public static System.Collections.Generic.IReadOnlyList<Dialog> Showing { get { lock (s_showing) return s_showing.ToArray(); } }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public Android.Views.View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public void SetContentView(Android.Views.View view) => ContentView = view;
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// The flag is ignored here; nothing records touches outside a dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public void Show()
        {
            if (!_created) { _created = true; OnCreate(null); }
            IsShowing = true;
            lock (s_showing) if (!s_showing.Contains(this)) s_showing.Add(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            lock (s_showing) s_showing.Remove(this);
        }
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveButtonText { get; private set; }
        IDialogInterfaceOnClickListener _positive;

        /// <summary>What a tap on the button does: the listener runs and the dialog closes.</summary>
        public void Click(int which)
        {
            if (which == ButtonPositive) _positive?.OnClick(this, which);
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) => _dialog = new AlertDialog(context);
            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener)
            {
                _dialog.PositiveButtonText = text;
                _dialog._positive = listener;
                return this;
            }
            /// <summary>
            /// Every call returns the same dialog instance, where Android's builder creates a new
            /// dialog on each call.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }

    /// <summary>A dialog shown on a second (presentation) display.</summary>
    public class Presentation : Dialog
    {
        public Presentation(Context outerContext, Android.Views.Display display) : base(outerContext) => Display = display;
        public Android.Views.Display Display { get; }
    }
}

namespace Android.Util
{
    public static class Log { }
}

namespace Android.Provider
{
    public static class Settings { }
}

namespace Android.Window
{
    public interface IOnBackInvokedDispatcher { }
}

namespace Android.Widget
{
    public class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Android.Content.Context context) : base(context) { }
    }

    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Android.Content.Context context) : base(context) { }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height, int x, int y) : base(width, height) { X = x; Y = y; }
            public int X { get; set; }
            public int Y { get; set; }
        }
    }
}
