/*
 * Hosts the MAUI Blazor app as the launcher activity. On creation it requests storage, camera and
 * phone-state permissions, and on Android 11+ it opens the all-files-access settings screen. It
 * then makes the window full screen and keeps the screen on, and runs device, printer and job
 * start-up. Every key event goes to the ScanKeyManager singleton from the MAUI service container
 * before normal dispatch. The full-screen layout is applied again whenever system UI visibility
 * changes or the window regains focus.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
    /// <summary>
    /// Declaring these configuration changes means rotation, size, UI-mode and density changes do
    /// not recreate the activity, so OnCreate and its permission and start-up work do not run again
    /// for them.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        /// <summary>
        /// Static and shared by every instance; it is built on the first request for JsonConvert
        /// default settings and reused afterwards.
        /// </summary>
        static JsonSerializerSettings _jsonSetting;
        /// <summary>
        /// DispatchKeyEvent relies on this being resolved in OnCreate.
        /// </summary>
        Platforms.Android.ScanKeyManager _scanKeyManager;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Console.WriteLine("OnCreate");
            base.OnCreate(savedInstanceState);
            //设置视图全屏
            this.Window.DecorView.SystemUiVisibilityChange += DecorView_SystemUiVisibilityChange;
            // Runtime permission prompts exist only from API 23; below that, manifest permissions
            // are granted at install.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                int requestCode = 101;
                string[] requestPermissions = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera, Manifest.Permission.ModifyPhoneState };
                List<string> permissions = new();
                foreach (var requestPermission in requestPermissions)
                {
                    if (ContextCompat.CheckSelfPermission(this.ApplicationContext, requestPermission) != Permission.Granted && ContextCompat.CheckSelfPermission(this.ApplicationContext, requestPermission) != Permission.Granted)
                    {
                        permissions.Add(requestPermission);
                    }
                }
                // Only permissions not yet granted are collected, so no prompt appears when all
                // are already held.
                if (permissions.Count > 0)
                {
                    // The request is asynchronous; its result arrives in
                    // OnRequestPermissionsResult with code 101, which only forwards to base.
                    ActivityCompat.RequestPermissions(this, permissions.ToArray(), requestCode);
                }
            }
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                int requestCode = 102;
                // On API 30+ broad file access is granted from a settings screen rather than a
                // prompt, so the screen is launched only while access is missing.
                if (!global::Android.OS.Environment.IsExternalStorageManager)
                {
                    Intent intent = new Intent("android.settings.MANAGE_ALL_FILES_ACCESS_PERMISSION");
                    intent.SetData(global::Android.Net.Uri.Parse("package:" + this.PackageName));
                    // If no activity handles the package-specific screen, the same action is used
                    // without package data.
                    if (intent.ResolveActivity(this.PackageManager) == null)
                    {
                        intent = new Intent("android.settings.MANAGE_ALL_FILES_ACCESS_PERMISSION");
                    }
                    StartActivityForResult(intent, requestCode);
                }
            }
            // GetRequiredService throws if ScanKeyManager is not registered; MauiProgram registers
            // it as a singleton.
            _scanKeyManager = MauiApplication.Current.Services.GetRequiredService<Platforms.Android.ScanKeyManager>();
            SetWindowLayout();
            //注册USB广播
            PrinterFactory.RegisterUsbReceive();
            //开机设置全局配置
            JsonConvert.DefaultSettings = () =>
            {
                if (_jsonSetting == null)
                {
                    _jsonSetting = new JsonSerializerSettings();
                    DALLALIN.RENRIRA.Android.Common.DefaultJsonSetting.SetDefaultSetting(_jsonSetting);
                }
                return _jsonSetting;
            };
            // Xamarin.Essentials needs the activity and saved state to initialise its platform
            // features.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            AndroidBug5497Workaround.AssistActivity(this);
            Platforms.Android.DeviceManager.GetTtyDevicesPath();
            USBPrinter.GetAllUsbPrinters();
            JobManager.Start();
            // Assigned last, so the reference is set only after the rest of OnCreate has finished.
            BusinessConsts.CurrentActivity = this;
        }

        private void DecorView_SystemUiVisibilityChange(object sender, global::Android.Views.View.SystemUiVisibilityChangeEventArgs e)
        {
            SetWindowLayout();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// 扫码枪数据
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // The scanner manager sees every key event, but the base result is still returned, so
            // analysis never consumes keys.
            _scanKeyManager.AnalysisKeyEvent(e);
            return base.DispatchKeyEvent(e);
        }

        protected override void OnResume()
        {
            Console.WriteLine("OnResume");
            base.OnResume();
        }

        protected override void OnPause()
        {
            Console.WriteLine("OnPause");
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            Console.WriteLine("OnDestroy");
            base.OnDestroy();
        }

        /// <summary>
        /// 设置应用全屏
        /// </summary>
        private void SetWindowLayout()
        {
            // Window can be null, in which case nothing is changed.
            if (this.Window != null)
            {
                // Keep-screen-on is set on every call and on every API level.
                this.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);                                                                //屏幕常量
                if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
                {
                    // Content is laid out under the system bar areas instead of being inset from
                    // them.
                    this.Window.SetDecorFitsSystemWindows(false);
                    this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);                                                               //全屏
                    var controller = ViewCompat.GetWindowInsetsController(Window.DecorView);
                    // Without a controller the bars are not hidden, although the keep-screen-on
                    // and fullscreen flags are already set.
                    if (controller == null) return;
                    // Hidden bars reappear only temporarily when the user swipes from the edge.
                    controller.SystemBarsBehavior = WindowInsetsControllerCompat.BehaviorShowTransientBarsBySwipe;
                    controller.Hide(WindowInsetsCompat.Type.SystemBars());
                }
                else
                {
                    this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);                                                               //全屏
                    // Legacy flags: ImmersiveSticky hides swiped-in bars again on its own. The
                    // cast is needed because the property is typed as StatusBarVisibility.
                    this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky);
                }
            }
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            // The layout is applied again only when focus is gained, since system bars may have
            // been shown while focus was away.
            if (hasFocus)
            {
                SetWindowLayout();
            }
            base.OnWindowFocusChanged(hasFocus);
        }
    }
}
