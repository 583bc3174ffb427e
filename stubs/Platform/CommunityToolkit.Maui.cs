// Stand-in for CommunityToolkit.Maui (not served here): the builder hook, Toast and the colour extensions the apps
// call. A toast has no screen to show on: its text is written to the console and handed to Toast.Showing, where a
// host may display it.
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
        Task Show(CancellationToken token = default);
        Task Dismiss(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public sealed class Toast : IToast
    {
        public string Text { get; private init; }
        public ToastDuration Duration { get; private init; }
        public double TextSize { get; private init; }

        public static event Action<IToast> Showing;

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"[toast] {Text}");
            Showing?.Invoke(this);
            return Task.CompletedTask;
        }

        public Task Dismiss(CancellationToken token = default) => Task.CompletedTask;
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorConversionExtensions
    {
        public static Color WithRed(this Color baseColor, double newR) => Color.FromRgba(newR, baseColor.Green, baseColor.Blue, baseColor.Alpha);
        public static Color WithGreen(this Color baseColor, double newG) => Color.FromRgba(baseColor.Red, newG, baseColor.Blue, baseColor.Alpha);
        public static Color WithBlue(this Color baseColor, double newB) => Color.FromRgba(baseColor.Red, baseColor.Green, newB, baseColor.Alpha);
    }
}

// A namespace the apps name in a using directive only.
namespace CommunityToolkit.Maui.Extensions { public static class PopupExtensions { } }
