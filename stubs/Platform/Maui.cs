// Stand-in for MAUI's Android platform layer: MauiApplication and MauiAppCompatActivity (Microsoft.Maui, Android
// only), the Android members of Microsoft.Maui.ApplicationModel.Platform, Xamarin.Essentials.Platform, and the part
// the Android platform plays for MAUI Essentials. When a MauiApplication is created, FileSystem, AppInfo, DeviceInfo,
// Vibration (no vibrator here), MainThread and MAUI's dispatcher answer for this machine (as they do on a device) instead of throwing; MAUI keeps
// their SetCurrent hooks internal, so they are set by reflection.
using System.Collections.Concurrent;
using System.Reflection;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
            IPlatformApplication.Current = this;
            EssentialsHost.Start(GetType().Assembly);
        }

        public static MauiApplication Current { get; private set; }

        /// <summary>The app-data folder: MAUI_APP_DATA_DIRECTORY, else a folder named after the app under the user's local app data.</summary>
        public static string AppDataDirectory { get; set; } = System.Environment.GetEnvironmentVariable("MAUI_APP_DATA_DIRECTORY");

        /// <summary>Where the app's packaged files (MauiAsset, Resources/Raw) lie; the program's folder unless set.</summary>
        public static string AppPackageDirectory { get; set; } = AppContext.BaseDirectory;

        public IServiceProvider Services { get; private set; }
        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>As on Android: builds the MauiApp and creates the app (the IApplication) from its services.</summary>
        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
            var handler = new HostApplicationHandler();
            handler.SetMauiContext(new HostMauiContext(Services));
            Application.Handler = handler;
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>As on Android: the app creates its window (the page it shows) for this activity.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var app = MauiApplication.Current;
            MauiWindow = app.Application.CreateWindow(new ActivationState(app.Application.Handler.MauiContext));
            EssentialsHost.CurrentActivity = this;
        }

        /// <summary>The MAUI window this activity shows (its Content is the app's main page).</summary>
        public IWindow MauiWindow { get; private set; }
    }

    /// <summary>MAUI's context here: the handlers MAUI registers, except that a page gets one whose platform view exists
    /// on this host (MAUI's own page handler needs an Android build to make one).</summary>
    sealed class HostMauiContext : IMauiContext, IMauiHandlersFactory
    {
        readonly IMauiHandlersFactory _handlers;
        public HostMauiContext(IServiceProvider services) { Services = services; _handlers = services.GetRequiredService<IMauiHandlersFactory>(); }

        public IServiceProvider Services { get; }
        public IMauiHandlersFactory Handlers => this;

        public IElementHandler GetHandler(Type type) => _handlers.GetHandler(type) is Handlers.PageHandler ? new HostPageHandler() : _handlers.GetHandler(type);
        public IElementHandler GetHandler<T>() where T : IElement => GetHandler(typeof(T));
        public Type GetHandlerType(Type iview) => _handlers.GetHandlerType(iview);
        public IMauiHandlersCollection GetCollection() => _handlers.GetCollection();
        public object GetService(Type serviceType) => _handlers.GetService(serviceType);
    }

    sealed class HostPageHandler : Handlers.PageHandler
    {
        protected override object CreatePlatformView() => new Platform.ContentViewGroup(Android.App.Application.Context, VirtualView);
    }

    /// <summary>As on Android, the app's Quit (MAUI's Terminate command) finishes the activity and removes its task.</summary>
    sealed class HostApplicationHandler() : Handlers.ApplicationHandler(Mapper, new CommandMapper<IApplication, Handlers.ApplicationHandler>(CommandMapper)
        { ["Terminate"] = (_, _, _) => EssentialsHost.CurrentActivity?.FinishAndRemoveTask() })
    {
        protected override object CreatePlatformElement() => MauiApplication.Current;
    }

    /// <summary>The Android platform's answers for MAUI Essentials, on this machine.</summary>
    static class EssentialsHost
    {
        static int s_started;
        static Assembly s_app;
        internal static Android.App.Activity CurrentActivity;

        internal static void Start(Assembly app)
        {
            if (Interlocked.Exchange(ref s_started, 1) == 1) return;
            s_app = app;
            MauiApplication.AppDataDirectory ??= Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppName.PackageName);
            SetCurrent(typeof(FileSystem), new HostFileSystem());
            SetCurrent(typeof(AppInfo), new AppName());
            SetCurrent(typeof(DeviceInfo), new HostDevice());
            typeof(Vibration).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new HostVibration() });
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, new object[] { (Func<bool>)(() => MainLooper.IsMainThread), (Action<Action>)MainLooper.Post });
            DispatcherProvider.SetCurrent(new MainLooper());
        }

        static void SetCurrent(Type essentials, object implementation)
            => essentials.GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { implementation });

        /// <summary>This machine has no vibrator.</summary>
        sealed class HostVibration : IVibration
        {
            public bool IsSupported => false;
            public void Vibrate() { }
            public void Vibrate(TimeSpan duration) { }
            public void Cancel() { }
        }

        sealed class HostFileSystem : IFileSystem
        {
            public string AppDataDirectory => Directory.CreateDirectory(MauiApplication.AppDataDirectory).FullName;
            public string CacheDirectory => Directory.CreateDirectory(Path.Combine(MauiApplication.AppDataDirectory, "cache")).FullName;
            public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(MauiApplication.AppPackageDirectory, filename)));
            public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(MauiApplication.AppPackageDirectory, filename)));
        }

        /// <summary>The app's name and version, read from the app's assembly (on Android: from its manifest).</summary>
        sealed class AppName : IAppInfo
        {
            internal static string PackageName => s_app.GetName().Name!.ToLowerInvariant();
            string IAppInfo.PackageName => PackageName;
            public string Name => s_app.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? s_app.GetName().Name;
            public Version Version => s_app.GetName().Version;
            public string VersionString => s_app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? Version.ToString(3);
            public string BuildString => Version.Build.ToString();
            public void ShowSettingsUI() { }
            public AppTheme RequestedTheme => AppTheme.Light;
            public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
            public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        }

        sealed class HostDevice : IDeviceInfo
        {
            public string Model => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
            public string Manufacturer => "";
            public string Name => System.Environment.MachineName;
            public string VersionString => Build.VERSION.SdkInt switch
            {
                BuildVersionCodes.M => "6.0", BuildVersionCodes.N => "7.0", BuildVersionCodes.R => "11", BuildVersionCodes.S => "12", _ => "13"
            };
            public Version Version => Version.Parse(VersionString.Contains('.') ? VersionString : VersionString + ".0");
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceIdiom Idiom => DeviceIdiom.Tablet;
            public DeviceType DeviceType => DeviceType.Virtual;
        }
    }

    /// <summary>The app's main (UI) thread: one thread running the actions posted to it in order.</summary>
    sealed class MainLooper : IDispatcherProvider, IDispatcher
    {
        static readonly BlockingCollection<Action> s_queue = new();
        static readonly Thread s_thread = StartThread();

        static Thread StartThread()
        {
            var thread = new Thread(() =>
            {
                foreach (var action in s_queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception ex) { Console.Error.WriteLine($"Unhandled exception on the main thread: {ex}"); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            return thread;
        }

        internal static bool IsMainThread => Thread.CurrentThread == s_thread;
        internal static void Post(Action action) => s_queue.Add(action);

        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => !IsMainThread;
        public bool Dispatch(Action action) { Post(action); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Post(action)); return true; }
        public IDispatcherTimer CreateTimer() => new Timer();

        sealed class Timer : IDispatcherTimer
        {
            System.Threading.Timer _timer;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => _timer != null;
            public event EventHandler Tick;

            public void Start()
            {
                Stop();
                _timer = new System.Threading.Timer(_ => Post(() =>
                {
                    if (!IsRunning) return;
                    if (!IsRepeating) Stop();
                    Tick?.Invoke(this, EventArgs.Empty);
                }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}

/// <summary>The Android-only members of Microsoft.Maui.ApplicationModel.Platform. In the global namespace, so the
/// apps' fully qualified calls find them without a using directive.</summary>
public static class MauiAndroidPlatformExtensions
{
    extension(Platform)
    {
        public static Android.App.Activity CurrentActivity => Microsoft.Maui.EssentialsHost.CurrentActivity;

        public static void Init(Android.App.Activity activity, Bundle bundle) => Microsoft.Maui.EssentialsHost.CurrentActivity = activity;
    }
}

namespace Microsoft.Maui.Platform
{
    /// <summary>A page's platform view: it knows its MAUI page (a host reads the page's content from it).</summary>
    public class ContentViewGroup : Android.Views.ViewGroup
    {
        public ContentViewGroup(Android.Content.Context context, IView virtualView) : base(context) => VirtualView = virtualView;
        public IView VirtualView { get; }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Bundle bundle) => Microsoft.Maui.ApplicationModel.Platform.Init(activity, bundle);
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    /// <summary>Namespace of MAUI's compatibility package (not served); the apps only name it in a using directive.</summary>
    public static class AppHostBuilderExtensions { }
}
