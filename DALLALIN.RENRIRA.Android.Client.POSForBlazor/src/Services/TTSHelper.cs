using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Services
{
    /// <summary>
    /// 页面所在的 Android 界面（系统播放器以它为 Context 播放）
    /// </summary>
    public static class PageRender
    {
        public static Microsoft.Maui.MauiAppCompatActivity Instance => BusinessConsts.CurrentActivity;
    }

    /// <summary>
    /// 语音播报
    /// </summary>
    public static class TTSHelper
    {
        /// <summary>
        /// 用系统播放器朗读文字：文字合成语音后由 PlayVoiceUtils 排队，经 Android 的 MediaPlayer 在页面所在界面上播放
        /// </summary>
        public static Task SpeekTextWithtSystemPlayer(string text, Microsoft.Maui.MauiAppCompatActivity activity)
        {
            PlayVoiceUtils.Play(text);
            return Task.CompletedTask;
        }
    }
}
