// Stand-in for the AndroidX support libraries (AndroidX.Core, AndroidX.AppCompat): permission checks, the
// file provider and the window-insets controller, answering for this machine.
namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>Every permission the app asks for is held: the process may do what the machine's user may.</summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission)
            => Android.Content.PM.Permission.Granted;
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse("content://" + authority + file.AbsolutePath);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>Answers at once, every permission granted (see ContextCompat.CheckSelfPermission).</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
            => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray());
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static WindowInsetsControllerCompat GetWindowInsetsController(Android.Views.View view) => new();
    }

    public class WindowInsetsControllerCompat : Java.Lang.Object
    {
        public const int BehaviorShowTransientBarsBySwipe = 2;
        public int SystemBarsBehavior { get; set; }
        public int HiddenTypes { get; private set; }
        public void Hide(int types) => HiddenTypes |= types;
    }

    public class WindowInsetsCompat : Java.Lang.Object
    {
        public static class Type
        {
            public static int SystemBars() => 1 | 2 | 4;
        }
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat { }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
