using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// Stand-in for the device's text-to-speech player: no speaker engine here, so the text is
    /// written to the log.
    /// </summary>
    public static class TTSHelper
    {
        public static Task SpeekTextWithtSystemPlayer(string text, object render = null)
        {
            LogUtil.Info($"[TTS]{text}");
            return Task.CompletedTask;
        }
    }
}
