/*
 * A WebView that turns the back key into in-page history navigation.
 */
using Android;
using Android.Content;
using Android.Views;
using Android.Webkit;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor;
public class DallalinWebView : global::Android.Webkit.WebView
{
    public DallalinWebView(Context context) : base(context)
    {

    }
    public override bool OnKeyDown(Keycode keyCode, KeyEvent? e)
    {
        if (keyCode == Keycode.Back)//点击返回
        {
            // RepeatCount 0 means only the first event of a held key navigates. Every other case
            // returns false, leaving the key unhandled.
            if (CanGoBack() && e != null && e.RepeatCount == 0)
            {
                GoBack();
                return true;
            }
        }

        return false;
    }
}
