/*
 * Device feedback helpers. One vibrates for half a second where the device supports it; the other
 * creates an audio player from a file packaged with the app.
 */
using Microsoft.Maui.Devices;
using Plugin.Maui.Audio;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    /// <summary>
    /// 设备的提示（振动）
    /// </summary>
    public static class SystemSound
    {
        /// <summary>
        /// 振动一下提示收银员（设备不支持振动时不振动）
        /// </summary>
        public static void Vibrate()
        {
            if (Vibration.Default.IsSupported)
            {
                Vibration.Default.Vibrate(TimeSpan.FromMilliseconds(500));
            }
        }
    }

    public static class AudioManagerExtensions
    {
        /// <summary>
        /// 用应用包里的音频文件（Resources/Raw）建一个播放器
        /// </summary>
        public static IAudioPlayer CreateFromAsset(this IAudioManager audioManager, string fileName)
        {
            // .Result blocks the caller until the package file is open, and the opened stream is
            // passed to the player.
            return audioManager.CreatePlayer(Microsoft.Maui.Storage.FileSystem.OpenAppPackageFileAsync(fileName).Result);
        }
    }
}
