/*
 * Downloads an update package to the app data directory and then launches the system installer on
 * it. DownloadFileAsync streams the file to AppDataDirectory/<package name>.apk and reports
 * progress as it goes. InstallNewVersion opens an install intent on that same path, so the
 * download must finish first. One HttpClient is shared by all calls.
 */
using System;
using Android.Content;
using Android.Net;
using Android.OS;
using AndroidX.Core.Content;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using DALLALIN.RENRIRA.Android.Common;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android
{
    public static class UpgradeService
    {
        private static readonly HttpClient _client;

        private const string appPackageName = "com.cyterel.lspos";
        static UpgradeService()
        {
            _client = new HttpClient();
        }

        public static async Task DownloadFileAsync(string url, Action<long, long> action,Action<string> error)
        {
            try
            {
                var r = new HttpRequestMessage(HttpMethod.Get, url);
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed in
                // chunks rather than buffered whole.
                var response = await _client.SendAsync(r, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                var allLength = response.Content.Headers.ContentLength;
                var stream = await response.Content.ReadAsStreamAsync();

                var path = $"{FileSystem.AppDataDirectory}/{appPackageName}.apk";
                // FileMode.Create overwrites any earlier download at the same path.
                await using var fileStream = new FileStream(path, FileMode.Create);

                await using (stream)
                {
                    var buffer = new byte[10 * 1024];
                    int num;
                    int readLength = 0;
                    while ((num = await stream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                    {
                        
                        readLength += num;
                        // Progress is reported before each write. With no Content-Length the total
                        // equals the bytes read so far. For a 25600-byte file whose reads each
                        // fill the 10240-byte buffer, the calls are (10240, 25600), (20480,
                        // 25600), (25600, 25600).
                        action(readLength, allLength ?? readLength);
                        fileStream.Write(buffer, 0, num);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and passed to error as the message, not rethrown, so the
                // returned task completes normally.
                LogUtil.Error("下载升级错误", ex);
                error(ex.Message);
            }
        }

        public static void InstallNewVersion()
        {
            string path = $"{FileSystem.AppDataDirectory}/{appPackageName}.apk";
            File apkFile = new File(path);
            Intent installIntent = new Intent(Intent.ActionView);
            // From Android 7.0 on, a file-provider content Uri with a read grant is used; older
            // versions take a plain file Uri.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                installIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
                //注意这里的fileprovider的值要与AndroidManifest.xml里provider节点里的android:authorities的值相同，后面的apkFile是apk的路径
                Uri uriForFile = FileProvider.GetUriForFile(global::Android.App.Application.Context, $"{appPackageName}.fileprovider", apkFile);
                installIntent.SetDataAndType(uriForFile, "application/vnd.android.package-archive");
            }
            else
            {
                installIntent.SetDataAndType(Uri.FromFile(new File(path)), "application/vnd.android.package-archive");
            }
            installIntent.AddFlags(ActivityFlags.NewTask);//注意：这里必须设置否则程序崩溃
            global::Android.App.Application.Context.StartActivity(installIntent);

        }
    }
}
