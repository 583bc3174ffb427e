/*
 * Android application class whose MAUI app is built by MauiProgram.CreateMauiApp; its handle
 * constructor lets the Android runtime create it.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
