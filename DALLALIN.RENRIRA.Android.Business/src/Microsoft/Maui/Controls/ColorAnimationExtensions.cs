/*
 * Animates the text colour of Entry, Label, Picker, RadioButton, SearchBar and TimePicker controls
 * from their current colour to a target colour, and reports when it ends through a Task<bool>.
 * Each static class pairs one TextColorTo extension with four channel factories. TextColorTo
 * builds a parent Animation and adds one child per channel (red, green, blue, alpha), each
 * spanning the whole 0 to 1 timeline, so the channels move together. Each child fixes its start
 * value when it is built. On every tick it writes TextColor back with only its own channel
 * replaced, so all four children share the element's TextColor as state. A TaskCompletionSource is
 * completed with true by the finished callback, or with false when building or committing throws
 * ArgumentException.
 */
using CommunityToolkit.Maui.Core.Extensions;

using Microsoft.Maui.Graphics;

using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Entry version of TextColorTo and its factories. The five classes below repeat the same code for
/// other control types, so a behaviour change here has to be repeated in each of them to keep the
/// controls consistent.
/// </summary>
static class ColorAnimationExtensions_Entry
{
    /// <summary>
    /// Starts the animation and returns at once; the task completes only when the animation
    /// finishes. rate is the frame interval and length the total duration, both in milliseconds, so
    /// the defaults give about 250 / 16 ≈ 15 frames. A null easing is passed on to Commit
    /// unchanged.
    /// </summary>
    public static Task<bool> TextColorTo(this Entry element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        // Both null checks throw before anything on the element is touched, so a null argument
        // never leaves TextColor modified.
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        // This ArgumentException reaches the caller instead of becoming a false result, because it
        // is thrown before the try block.
        if (element is not ITextStyle _)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

        Entry cView = element;
        // The factories read TextColor.Red, Green, Blue and Alpha while building their animations,
        // so a null TextColor is replaced first. With Colors.Transparent the alpha child starts
        // from zero, which fades the text in when the target alpha is above zero.
        cView.TextColor ??= Colors.Transparent;
        // Completed either by the finished callback or by the catch block; its Task is what the
        // caller awaits.
        var animationCompletionSource = new TaskCompletionSource<bool>();
        try
        {
            var animation = new Animation();
            // All four factories run before Commit, so every start value comes from the same
            // unanimated TextColor. Example: red going from 0.2 to a target of 1.0 with linear
            // easing is written as 0.6 halfway through, while the other children write their own
            // channels into the same TextColor.
            animation.Add(0, 1, GenerateRedAnimation(element, color.Red));
            animation.Add(0, 1, GenerateGreenAnimation(element, color.Green));
            animation.Add(0, 1, GenerateBlueAnimation(element, color.Blue));
            animation.Add(0, 1, GenerateAlphaAnimation(element, color.Alpha));
            // Registers the animation on the element under the handle "TextColorTo" and starts the
            // frames. The finished callback ignores both of its arguments and sets the result to
            // true.
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            // An ArgumentException from building or committing becomes a false result; any other
            // exception type still propagates to the caller.
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    /// <summary>
    /// Red child: its start value is the element's red at call time. Each tick assigns a new Color
    /// that copies the current TextColor with only red set to v, which keeps what the other
    /// children wrote on the same tick.
    /// </summary>
    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateRedAnimation(Entry element, float targetRed) =>
        new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

    /// <summary>
    /// Green counterpart of the red factory. Its start value is likewise fixed when the factory
    /// runs, not when the first frame plays.
    /// </summary>
    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateGreenAnimation(Entry element, float targetGreen) =>
        new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

    /// <summary>
    /// Blue counterpart. A TextColor change made between this call and Commit would not move the
    /// recorded start value.
    /// </summary>
    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateBlueAnimation(Entry element, float targetBlue) =>
        new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

    /// <summary>
    /// Alpha counterpart. The interpolated double v is cast to float for WithAlpha; from a start of
    /// 0 to a target of 0.5, the linear midpoint writes 0.25f.
    /// </summary>
    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateAlphaAnimation(Entry element, float targetAlpha) =>
        new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

/// <summary>
/// Label copy of the Entry class, identical apart from the element type.
/// </summary>
static class ColorAnimationExtensions_Label
{
    /// <summary>
    /// Same defaults, checks and results as the Entry overload: true on finish, false on a caught
    /// ArgumentException, and thrown exceptions for null or non-ITextStyle input.
    /// </summary>
    public static Task<bool> TextColorTo(this Label element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle _)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

        Label cView = element;
        // Defaulting a null TextColor here prevents a NullReferenceException in the factories,
        // which the ArgumentException-only catch would not handle.
        cView.TextColor ??= Colors.Transparent;
        var animationCompletionSource = new TaskCompletionSource<bool>();
        try
        {
            var animation = new Animation();
            animation.Add(0, 1, GenerateRedAnimation(element, color.Red));
            animation.Add(0, 1, GenerateGreenAnimation(element, color.Green));
            animation.Add(0, 1, GenerateBlueAnimation(element, color.Blue));
            animation.Add(0, 1, GenerateAlphaAnimation(element, color.Alpha));
            // Every control type uses the same handle string, but handles are kept per element, so
            // animations on different controls do not replace one another.
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateRedAnimation(Label element, float targetRed) =>
        new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateGreenAnimation(Label element, float targetGreen) =>
        new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateBlueAnimation(Label element, float targetBlue) =>
        new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateAlphaAnimation(Label element, float targetAlpha) =>
        new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

/// <summary>
/// Picker copy of the Entry class, differing only in the element type.
/// </summary>
static class ColorAnimationExtensions_Picker
{
    /// <summary>
    /// Same contract as the Entry overload; only the Picker's TextColor is read and written.
    /// </summary>
    public static Task<bool> TextColorTo(this Picker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle _)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

        Picker cView = element;
        // Picker's TextColor can also be null, so it gets the same Transparent default before its
        // channels are read.
        cView.TextColor ??= Colors.Transparent;
        var animationCompletionSource = new TaskCompletionSource<bool>();
        try
        {
            var animation = new Animation();
            animation.Add(0, 1, GenerateRedAnimation(element, color.Red));
            animation.Add(0, 1, GenerateGreenAnimation(element, color.Green));
            animation.Add(0, 1, GenerateBlueAnimation(element, color.Blue));
            animation.Add(0, 1, GenerateAlphaAnimation(element, color.Alpha));
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            // Same false-result path as the other overloads; the task is never left pending when
            // Commit throws ArgumentException.
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateRedAnimation(Picker element, float targetRed) =>
        new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateGreenAnimation(Picker element, float targetGreen) =>
        new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateBlueAnimation(Picker element, float targetBlue) =>
        new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

    /// <summary>
    /// Alpha factory for Picker; like the other alpha factories, it casts the interpolated double
    /// to float before WithAlpha.
    /// </summary>
    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateAlphaAnimation(Picker element, float targetAlpha) =>
        new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

/// <summary>
/// RadioButton copy of the Entry class, differing only in the element type.
/// </summary>
static class ColorAnimationExtensions_RadioButton
{
    /// <summary>
    /// Same validation order as the other overloads: nulls first, then the ITextStyle check, then
    /// the animation.
    /// </summary>
    public static Task<bool> TextColorTo(this RadioButton element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle _)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

        RadioButton cView = element;
        // Transparent default so that the channel factories below have a non-null colour to read
        // from.
        cView.TextColor ??= Colors.Transparent;
        var animationCompletionSource = new TaskCompletionSource<bool>();
        try
        {
            var animation = new Animation();
            animation.Add(0, 1, GenerateRedAnimation(element, color.Red));
            animation.Add(0, 1, GenerateGreenAnimation(element, color.Green));
            animation.Add(0, 1, GenerateBlueAnimation(element, color.Blue));
            animation.Add(0, 1, GenerateAlphaAnimation(element, color.Alpha));
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            // Reported as false rather than thrown, matching the other control types.
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateRedAnimation(RadioButton element, float targetRed) =>
        new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateGreenAnimation(RadioButton element, float targetGreen) =>
        new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateBlueAnimation(RadioButton element, float targetBlue) =>
        new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateAlphaAnimation(RadioButton element, float targetAlpha) =>
        new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

/// <summary>
/// SearchBar copy of the Entry class, differing only in the element type.
/// </summary>
static class ColorAnimationExtensions_SearchBar
{
    /// <summary>
    /// Same contract as the Entry overload, applied to the SearchBar's TextColor.
    /// </summary>
    public static Task<bool> TextColorTo(this SearchBar element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle _)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

        SearchBar cView = element;
        cView.TextColor ??= Colors.Transparent;
        var animationCompletionSource = new TaskCompletionSource<bool>();
        try
        {
            var animation = new Animation();
            animation.Add(0, 1, GenerateRedAnimation(element, color.Red));
            animation.Add(0, 1, GenerateGreenAnimation(element, color.Green));
            animation.Add(0, 1, GenerateBlueAnimation(element, color.Blue));
            animation.Add(0, 1, GenerateAlphaAnimation(element, color.Alpha));
            // The finished callback sets true once the last frame has run; the task carries no
            // information about interruption.
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateRedAnimation(SearchBar element, float targetRed) =>
        new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateGreenAnimation(SearchBar element, float targetGreen) =>
        new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateBlueAnimation(SearchBar element, float targetBlue) =>
        new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateAlphaAnimation(SearchBar element, float targetAlpha) =>
        new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

/// <summary>
/// TimePicker copy of the Entry class, differing only in the element type.
/// </summary>
static class ColorAnimationExtensions_TimePicker
{
    /// <summary>
    /// Same contract as the Entry overload, applied to the TimePicker's TextColor.
    /// </summary>
    public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle _)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

        TimePicker cView = element;
        // Transparent default, as in the other classes, before any channel value is read.
        cView.TextColor ??= Colors.Transparent;
        var animationCompletionSource = new TaskCompletionSource<bool>();
        try
        {
            var animation = new Animation();
            animation.Add(0, 1, GenerateRedAnimation(element, color.Red));
            animation.Add(0, 1, GenerateGreenAnimation(element, color.Green));
            animation.Add(0, 1, GenerateBlueAnimation(element, color.Blue));
            animation.Add(0, 1, GenerateAlphaAnimation(element, color.Alpha));
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            // Same false-result path as the other overloads.
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateRedAnimation(TimePicker element, float targetRed) =>
        new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateGreenAnimation(TimePicker element, float targetGreen) =>
        new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateBlueAnimation(TimePicker element, float targetBlue) =>
        new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

    /// <summary>
    /// Alpha factory for TimePicker; the start alpha is read once, here, and the float cast matches
    /// the other alpha factories.
    /// </summary>
    [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "False positive, see https://github.com/DotNet-Foundation/.omnisharp/issues/249")]
    internal static Animation GenerateAlphaAnimation(TimePicker element, float targetAlpha) =>
        new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}
