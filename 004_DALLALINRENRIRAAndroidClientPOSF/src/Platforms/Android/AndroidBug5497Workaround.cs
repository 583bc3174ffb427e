using Android.App;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// Stand-in for the Android adjustResize fix (issue 5497): on a device it resizes the full-screen
    /// activity's content when the soft keyboard shows. The page here runs in a browser, which resizes
    /// itself, so there is nothing to adjust.
    /// </summary>
    public static class AndroidBug5497Workaround
    {
        public static void AssistActivity(Activity activity)
        {
        }
    }
}
