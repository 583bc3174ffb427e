/*
 * Keeps a fullscreen activity's content above the soft keyboard. AssistActivity takes the first
 * child of the content frame and attaches a layout listener to it. After each layout pass the
 * child is resized to the visible window height when the keyboard seems open, and back to the root
 * height otherwise.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
    /// <summary>
    /// 全屏(Fullscreen)时 adjustResize 不生效（Android bug 5497）：软键盘弹出时按可见区域调整内容高度
    /// </summary>
    public class AndroidBug5497Workaround
    {
        private readonly View _childOfContent;
        private int _usableHeightPrevious;

        public static void AssistActivity(Activity activity)
        {
            var content = activity.FindViewById<FrameLayout>(global::Android.Resource.Id.Content);
            var child = content?.GetChildAt(0);
            if (child != null)
            {
                // The instance is not stored anywhere: the GlobalLayout lambda captures it, and
                // the view observer holds that handler.
                new AndroidBug5497Workaround(child);
            }
        }

        private AndroidBug5497Workaround(View childOfContent)
        {
            _childOfContent = childOfContent;
            _childOfContent.ViewTreeObserver.GlobalLayout += (s, e) => PossiblyResizeChildOfContent();
        }

        private void PossiblyResizeChildOfContent()
        {
            var rect = new Rect();
            _childOfContent.GetWindowVisibleDisplayFrame(rect);
            int usableHeightNow = rect.Bottom - rect.Top;
            // The layout pass that RequestLayout causes sees the same visible height and stops
            // here.
            if (usableHeightNow != _usableHeightPrevious)
            {
                // Example: root 1920 and visible 1000 give a difference of 920, above 480, so the
                // child gets 1000. Visible 1850 gives 70, so the child goes back to 1920.
                int usableHeightSansKeyboard = _childOfContent.RootView.Height;
                int heightDifference = usableHeightSansKeyboard - usableHeightNow;
                // 高度差超过 1/4 认为是软键盘弹出
                _childOfContent.LayoutParameters.Height = heightDifference > usableHeightSansKeyboard / 4
                    ? usableHeightSansKeyboard - heightDifference
                    : usableHeightSansKeyboard;
                _childOfContent.RequestLayout();
                _usableHeightPrevious = usableHeightNow;
            }
        }
    }
}
