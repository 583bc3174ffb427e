/*
 * Downloads an APK to a fixed path in the app data directory, then hands that file to the system
 * package installer. Both methods build the same path from AppPackageName, so DownloadFileAsync
 * must finish before InstallNewVersion is called. On Android 7.0 and later the file is shared
 * through a FileProvider content URI with read permission granted. Earlier versions pass a plain
 * file URI.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using Java.IO;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android
{
    public static class UpgradeService
    {
        private static readonly HttpClient _client;
        private const string AppPackageName = "com.cyterel.ls.aspos";
        static UpgradeService()
        {
            _client = new HttpClient();
        }

        /// <summary>
        /// action receives (bytes read so far, total). With no Content-Length the total equals the
        /// bytes read; a 25,000-byte body then reports (10240, 10240), (20480, 20480), (25000,
        /// 25000).
        /// </summary>
        public static async Task DownloadFileAsync(string url, Action<long, long> action)
        {
            var req = new HttpRequestMessage(new HttpMethod("GET"), url);

            // ResponseHeadersRead returns once the headers arrive, so the body is streamed in
            // chunks instead of being buffered whole.
            var response = await _client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();

            var allLength = response.Content.Headers.ContentLength;

            var stream = await response.Content.ReadAsStreamAsync();
            var path = $"{Microsoft.Maui.Storage.FileSystem.AppDataDirectory}/{AppPackageName}.apk";
            // FileMode.Create overwrites any APK left by an earlier download.
            await using var fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
            {
                await using var contentStream = stream;
                byte[] buffer = new byte[10 * 1024];
                int readLength = 0, length;
                while ((length = await stream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                {
                    readLength += length;
                    // Progress is reported before each chunk is written to the file.
                    action(readLength, allLength ?? readLength);
                    fileStream.Write(buffer, 0, length);
                }
            }
        }

        public static void InstallNewVersion()
        {
            var filePath = $"{Microsoft.Maui.Storage.FileSystem.AppDataDirectory}/{AppPackageName}.apk";

            var file = new Java.IO.File(filePath);
            var intent = new Intent(Intent.ActionView);
            if (BuildVersionCodes.N <= Build.VERSION.SdkInt) //7.0版本之后处理
            {
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                // The authority must match the one registered for the FileProvider, or the URI
                // cannot be created.
                var fileUri = FileProvider.GetUriForFile(global::Android.App.Application.Context, $"{AppPackageName}.fileprovider", file);
                intent.SetDataAndType(fileUri, "application/vnd.android.package-archive");
            }
            else
            {
                intent.SetDataAndType(global::Android.Net.Uri.FromFile(new Java.IO.File(filePath)), "application/vnd.android.package-archive");
            }
            //弹出程序窗口
            intent.AddFlags(ActivityFlags.NewTask);
            // The NewTask flag above is needed because the activity is started from the
            // application context, not from an activity.
            global::Android.App.Application.Context.StartActivity(intent);

        }
    }
}
