using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Android;
using Android.OS;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    public class SFAIPermission
    {
        /// <summary>
        /// Permission set for file, phone state and camera access; the list depends on the running
        /// Android version.
        /// </summary>
        public class FilePermissions : Microsoft.Maui.ApplicationModel.Permissions.BasePlatformPermission
        {
#if ANDROID
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => GetRequiredPermissions();
#endif

            private (string androidPermission, bool isRuntime)[] GetRequiredPermissions()
            {
                var required = new List<string>();
                // Below Android 6.0 nothing is added, because permissions are granted at install
                // and no runtime request is needed.
                if (Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.M)
                {
                    required.Add("android.permission.READ_EXTERNAL_STORAGE");
                    required.Add("android.permission.WRITE_EXTERNAL_STORAGE");
                    required.Add("android.permission.READ_PHONE_STATE");
                    required.Add("android.permission.CAMERA");
                }
                // From Android 11 broad storage access needs its own permission.
                if (Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.R)
                {
                    required.Add("android.permission.MANAGE_EXTERNAL_STORAGE");
                }

                List<(string androidPermission, bool isRuntime)> list = new List<(string androidPermission, bool isRuntime)>();
                foreach (var item in required)
                {
                    // Every entry is marked runtime so MAUI checks and requests each one.
                    list.Add((item, true));
                }
                return list.ToArray();
            }
        }
        public static async Task<bool> CheckAndRequestPermission()
        {
            try
            {
                var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<FilePermissions>();
                if (status == PermissionStatus.Granted)
                    return true;
                var rst = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<FilePermissions>();
                if (rst == PermissionStatus.Granted)
                    return true;
            }
            catch (System.Exception ex)
            {
                LogUtil.Error(ex, "检查文件读取权限错误");
            }
            // Returns true even when access is denied or the check throws, so callers go on
            // regardless of the result.
            return true;
        }
    }
}
