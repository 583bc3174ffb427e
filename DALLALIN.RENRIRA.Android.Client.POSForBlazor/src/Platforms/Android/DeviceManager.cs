/*
 * Lists the device nodes under /dev whose names contain "tty" and caches them in a static list. It
 * also hides the soft keyboard for the web view held in CurrentWebView, which must be assigned
 * from inside the assembly before DisabledSystemKeyboard is called.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.IO;
using Java.Lang;
using Android.Webkit;
using Java.Util;
using AndroidX.Core.Content;
using Microsoft.Maui.Storage;
using DALLALIN.RENRIRA.Android.Common;
using Android.Net;
using File = Java.IO.File;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android
{
    public class DeviceManager
    {
        /// <summary>
        /// Filled on the first GetTtyDevicesPath call; later calls return this same list without
        /// rescanning /dev.
        /// </summary>
        private static List<string> mDrivers;
        public static DallalinWebView CurrentWebView { get; internal set; }

        public async static Task<List<string>> GetTtyDevicesPath()
        {
            if (mDrivers == null)
            {
                mDrivers = new List<string>();

                File[] dev = await new File("/dev/").ListFilesAsync();
                // An empty or missing listing leaves an empty cached list, so /dev is not scanned
                // again.
                if (dev.IsNullOrEmpty())
                {
                    mDrivers = new List<string>();
                    return mDrivers;
                }

                foreach (File file in dev)
                {
                    if (file.Name.Contains("tty"))
                    {
                        mDrivers.Add(file.AbsolutePath);
                    }
                }

            }
            return mDrivers;
        }

        public static void DisabledSystemKeyboard()
        {
            InputMethodManager imm = CurrentWebView.Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.HideSoftInputFromWindow(CurrentWebView.WindowToken, 0);
        }

    }
}
