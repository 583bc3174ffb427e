/*
 * Animates the text color of an Editor, Button or DatePicker toward a target color, with one
 * static extension class per control type whose code differs only in that type. Each TextColorTo
 * call first sets a null TextColor to transparent. It then builds a parent Animation from four
 * child animations for red, green, blue and alpha, all spanning the full 0 to 1 timeline, and
 * commits it on the element. The child factories read the element's current channel values as
 * start points, so they must run after that null default and before the color starts changing. The
 * returned task completes with true from the commit's finished callback, or with false if building
 * or committing throws ArgumentException.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    /// <summary>
    /// Editor variant; the Button and DatePicker classes below repeat these steps with only the
    /// element type changed, so an edit here affects Editor alone.
    /// </summary>
    static class ColorAnimationExtensions_Editor
    {
        /// <summary>
        /// rate is the frame interval and length the total duration, both in milliseconds and
        /// passed straight to Commit, so the defaults give roughly 250 / 16, about 15 updates;
        /// easing is passed through as given, null included.
        /// </summary>
        public static Task<bool> TextColorTo(this Editor element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
			ArgumentNullException.ThrowIfNull(element);
			ArgumentNullException.ThrowIfNull(color);

			// This check runs before TextColor is touched, so a rejected element is left
			// unchanged.
			if (element is not ITextStyle)
				throw new ArgumentException("Element must implement ITextStyle", nameof(element));

			// The channel factories read TextColor.Red and the others as start values, which would
			// fail on null; with the transparent default every channel starts at 0, so animating
			// to opaque white raises all four from 0 to 1.
			element.TextColor ??= Colors.Transparent;
			var animationCompletionSource = new TaskCompletionSource<bool>();

			try
			{
				// All four children span 0 to 1, so the channels move together over the whole
				// duration; at each tick every callback replaces one channel of the color
				// currently set, e.g. red going from 0.2 toward 1.0 reads 0.6 halfway under a
				// linear easing.
				var animation = new Animation();
				animation.Add(0, 1, TextColorRedAnimation(element, color.Red));
				animation.Add(0, 1, TextColorGreenAnimation(element, color.Green));
				animation.Add(0, 1, TextColorBlueAnimation(element, color.Blue));
				animation.Add(0, 1, TextColorAlphaAnimation(element, color.Alpha));
				// The finished callback ignores both of its arguments and completes the task with
				// true; the animation handle name is the string TextColorTo.
				animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
			}
			catch (ArgumentException)
			{
				// Only ArgumentException is turned into a false result; other exceptions propagate
				// to the caller.
				animationCompletionSource.SetResult(false);
			}

			return animationCompletionSource.Task;
		}

		/// <summary>
		/// The start value is read when this factory runs, not when the animation starts, and each
		/// tick writes a new color with only red changed.
		/// </summary>
		internal static Animation TextColorRedAnimation(Editor element, float targetRed)
			=> new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

		internal static Animation TextColorGreenAnimation(Editor element, float targetGreen)
			=> new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

		internal static Animation TextColorBlueAnimation(Editor element, float targetBlue)
			=> new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

		internal static Animation TextColorAlphaAnimation(Editor element, float targetAlpha)
			=> new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
	}

    static class ColorAnimationExtensions_Button
    {
        public static Task<bool> TextColorTo(this Button element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
			ArgumentNullException.ThrowIfNull(element);
			ArgumentNullException.ThrowIfNull(color);

			if (element is not ITextStyle)
				throw new ArgumentException("Element must implement ITextStyle", nameof(element));

			// This default is not undone if a later step throws, so a null TextColor stays
			// transparent after a false result.
			element.TextColor ??= Colors.Transparent;
			var animationCompletionSource = new TaskCompletionSource<bool>();

			try
			{
				var animation = new Animation();
				animation.Add(0, 1, TextColorRedAnimation(element, color.Red));
				animation.Add(0, 1, TextColorGreenAnimation(element, color.Green));
				animation.Add(0, 1, TextColorBlueAnimation(element, color.Blue));
				animation.Add(0, 1, TextColorAlphaAnimation(element, color.Alpha));
				animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
			}
			catch (ArgumentException)
			{
				animationCompletionSource.SetResult(false);
			}

			return animationCompletionSource.Task;
		}

		internal static Animation TextColorRedAnimation(Button element, float targetRed)
			=> new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

		internal static Animation TextColorGreenAnimation(Button element, float targetGreen)
			=> new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

		internal static Animation TextColorBlueAnimation(Button element, float targetBlue)
			=> new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

		internal static Animation TextColorAlphaAnimation(Button element, float targetAlpha)
			=> new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
	}

    static class ColorAnimationExtensions_DatePicker
    {
        public static Task<bool> TextColorTo(this DatePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
			ArgumentNullException.ThrowIfNull(element);
			ArgumentNullException.ThrowIfNull(color);

			if (element is not ITextStyle)
				throw new ArgumentException("Element must implement ITextStyle", nameof(element));

			element.TextColor ??= Colors.Transparent;
			var animationCompletionSource = new TaskCompletionSource<bool>();

			try
			{
				var animation = new Animation();
				animation.Add(0, 1, TextColorRedAnimation(element, color.Red));
				animation.Add(0, 1, TextColorGreenAnimation(element, color.Green));
				animation.Add(0, 1, TextColorBlueAnimation(element, color.Blue));
				animation.Add(0, 1, TextColorAlphaAnimation(element, color.Alpha));
				animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
			}
			catch (ArgumentException)
			{
				animationCompletionSource.SetResult(false);
			}

			return animationCompletionSource.Task;
		}

		internal static Animation TextColorRedAnimation(DatePicker element, float targetRed)
			=> new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

		internal static Animation TextColorGreenAnimation(DatePicker element, float targetGreen)
			=> new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

		internal static Animation TextColorBlueAnimation(DatePicker element, float targetBlue)
			=> new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

		internal static Animation TextColorAlphaAnimation(DatePicker element, float targetAlpha)
			=> new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
	}
}
