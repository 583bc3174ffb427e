/*
 * Main launcher activity. On creation it records itself in BusinessConsts and asks at runtime for
 * storage, camera and phone-state permissions; on Android 11 and later it also opens the
 * all-files-access settings screen. It then fetches the ScanKeyManager singleton, forces a
 * full-screen, keep-awake window, registers USB printer handling and installs lazily built default
 * JSON settings. Finally it starts tty and USB printer discovery and the background job manager.
 * Every dispatched key event passes through the scan key manager before normal handling, and the
 * full-screen layout is reapplied whenever the window regains focus.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor;

[Activity(Theme = "@style/MyAppTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
	/// <summary>
	/// Assigned in OnCreate after base.OnCreate; DispatchKeyEvent uses it without a null check.
	/// </summary>
	ScanKeyManager _scanKeyManager;
    /// <summary>
    /// Static, and built on first use by the JsonConvert.DefaultSettings factory, so all activity
    /// instances share one settings object.
    /// </summary>
    private static JsonSerializerSettings _jsonSetting;

	protected override void OnCreate(Bundle savedInstanceState)
	{
        System.Console.WriteLine("OnCreate");
        // Set before base.OnCreate, which builds the page: the dialog in MainPage that rejects
        // old WebView engines is built on this activity.
        BusinessConsts.CurrentActivity = this;
        base.OnCreate(savedInstanceState);

        // Runtime permissions exist from Android 6.0 (API 23). Only permissions not yet granted
        // are gathered and requested in one call. The answer arrives in
        // OnRequestPermissionsResult, which only forwards it to the base.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
        {
            int REQUEST_CODE_CONTACT = 101;
            //验证是否许可权限 
            var permissions = new string[] { global::Android.Manifest.Permission.ReadExternalStorage, global::Android.Manifest.Permission.WriteExternalStorage, global::Android.Manifest.Permission.Camera, global::Android.Manifest.Permission.ModifyPhoneState };
            List<string> applyList = new List<string>();
            foreach (var perm in permissions)
            {
                if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(ApplicationContext, perm) != Permission.Granted)
                {
                    if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(ApplicationContext, perm) != Permission.Granted)
                    {
                        applyList.Add(perm);
                    }
                }
            }
            if (applyList.Count > 0)
            {
                //申请
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, applyList.ToArray(), REQUEST_CODE_CONTACT);
            }
        }
        // From Android 11 (API 30), broad file access needs the all-files-access grant, which the
        // user gives on a settings screen rather than through RequestPermissions.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
        {
            int REQUEST_CODE_STORAGE = 102;
            if (!global::Android.OS.Environment.IsExternalStorageManager)
            {
                //Android R以上跳转到设置界面让用户选中"允许管理所有文件"
                global::Android.Content.Intent intent = new global::Android.Content.Intent("android.settings.MANAGE_ALL_FILES_ACCESS_PERMISSION");
                intent.SetData(global::Android.Net.Uri.Parse("package:" + PackageName));
                // If no activity handles the package-specific form, a new intent with the same
                // action and no package data is used instead.
                if (intent.ResolveActivity(PackageManager) == null)
                {
                    intent = new global::Android.Content.Intent("android.settings.MANAGE_ALL_FILES_ACCESS_PERMISSION");
                }
                // OnCreate continues at once; this class does not examine the returned result.
                StartActivityForResult(intent, REQUEST_CODE_STORAGE);
            }
        }

        // This is the singleton registered in MauiProgram, so any state the manager keeps persists
        // across key events.
        _scanKeyManager = MauiApplication.Current.Services.GetRequiredService<ScanKeyManager>();

        // Hides the system bars and keeps the screen on; OnWindowFocusChanged calls this again
        // later.
        SetWindowLayout();

        PrinterFactory.RegisterUsbReceive();

        // Json.NET calls this factory whenever it needs defaults. Caching in the static field
        // means SetDefaultSetting normally runs once and later calls get the same object.
        JsonConvert.DefaultSettings = () =>
        {
            if (_jsonSetting == null)
            {
                _jsonSetting = new JsonSerializerSettings();
                DefaultJsonSetting.SetDefaultSetting(_jsonSetting);
            }

            return _jsonSetting;
        };

        // Initializes the MAUI platform helpers against this activity and its saved state.
        Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

        AndroidBug5497Workaround.AssistActivity(this);

        DeviceManager.GetTtyDevicesPath();
        USBPrinter.GetAllUsbPrinters();
        Business.Tasks.JobManager.Start();
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public override bool DispatchKeyEvent(KeyEvent e)
    {
		// The analysis cannot stop the event, because base dispatch always runs afterwards.
		_scanKeyManager.AnalysisKeyEvent(e);
        return base.DispatchKeyEvent(e);
    }
    protected override void OnResume()
    {
        System.Console.WriteLine("OnResume");
        base.OnResume();
    }

    protected override void OnPause()
    {
        System.Console.WriteLine("OnPause");
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        System.Console.WriteLine("OnDestroy");
        base.OnDestroy();
    }

    /// <summary>
    /// KeepScreenOn keeps the display awake while this window is visible. From Android 11, the
    /// insets controller hides the status and navigation bars, which reappear briefly on a swipe.
    /// Older versions get the same effect from the immersive-sticky visibility flags.
    /// </summary>
    void SetWindowLayout()
    {
        if (this.Window != null)
        {
            this.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                this.Window.SetDecorFitsSystemWindows(false);
                this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

                var wi = AndroidX.Core.View.ViewCompat.GetWindowInsetsController(Window.DecorView);
                if (wi == null)
                {
                    // Without a controller the full-screen flags stay set, but the system bars are
                    // not hidden.
                    return;
                }
                wi.SystemBarsBehavior = AndroidX.Core.View.WindowInsetsControllerCompat.BehaviorShowTransientBarsBySwipe;
                wi.Hide(AndroidX.Core.View.WindowInsetsCompat.Type.SystemBars());
            }
            else
            {
                this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
                this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.ImmersiveSticky | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation);
            }
        }
    }

    public override void OnWindowFocusChanged(bool hasFocus)
    {
        if (hasFocus)
        {
            // Focus loss, for example to a dialog, can bring the bars back; reapplying on regained
            // focus restores full screen.
            SetWindowLayout();
        }

        base.OnWindowFocusChanged(hasFocus);
    }
}
