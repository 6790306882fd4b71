using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Core.Extensions;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Extensions for <see cref="SearchBar"/>
/// </summary>
[ExcludeFromCodeCoverage]
[GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
internal static class ColorAnimationExtensions_SearchBar
{
	/// <summary>
	/// Animates the <see cref="ITextStyle.TextColor"/> property of an <see cref="Element"/> implementing <see cref="ITextStyle"/>.
	/// </summary>
	/// <param name="element">The <see cref="Element"/> to apply the animation to. This parameter is the object that will have its <see cref="ITextStyle.TextColor"/> property animated.</param>
	/// <param name="color">The destination <see cref="Color"/> to apply to the <see cref="ITextStyle.TextColor"/> property.</param>
	/// <param name="rate">The frame rate of the animation in milliseconds. By default, the rate is 16 milliseconds, which is equivalent to 60 frames per second.</param>
	/// <param name="length">The duration of the animation in milliseconds, with a default value of 250 milliseconds.</param>
	/// <param name="easing">An <see cref="Easing"/> function to apply to the animation for smoother transitions.</param>
	/// <param name="token">Optional <see cref="CancellationToken"/> that can be used to cancel the animation.</param>
	/// <returns>Returns a <see cref="Task"/> of type <see cref="bool"/> indicating whether the animation completed successfully.</returns>
	public static Task<bool> TextColorTo(this SearchBar element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

		if (element is not ITextStyle)
		{
			throw new ArgumentException("Element must implement ITextStyle", nameof(element));
		}

		if (element.TextColor is null)
		{
			element.TextColor = Colors.Transparent;
		}

		var animationCompletionSource = new TaskCompletionSource<bool>();
		try
		{
			var animation = new Animation();
			animation.Add(0, 1, ((SearchBar)element).TextColorToRedAnimation(color.Red));
			animation.Add(0, 1, ((SearchBar)element).TextColorToGreenAnimation(color.Green));
			animation.Add(0, 1, ((SearchBar)element).TextColorToBlueAnimation(color.Blue));
			animation.Add(0, 1, ((SearchBar)element).TextColorToAlphaAnimation(color.Alpha));
			animation.Commit(element, "TextColorTo", rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException e)
		{
			Trace.WriteLine($"{e.GetType().Name} thrown in {typeof(ColorAnimationExtensions_SearchBar).FullName}: {e.Message}");
			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation TextColorToRedAnimation(this SearchBar element, float targetRed)
	{
		return new Animation(v => element.TextColor = element.TextColor!.WithRed(v),
							 element.TextColor!.Red,
							 targetRed,
							 null,
							 null);
	}

	internal static Animation TextColorToGreenAnimation(this SearchBar element, float targetGreen)
	{
		return new Animation(v => element.TextColor = element.TextColor!.WithGreen(v),
							 element.TextColor!.Green,
							 targetGreen,
							 null,
							 null);
	}

	internal static Animation TextColorToBlueAnimation(this SearchBar element, float targetBlue)
	{
		return new Animation(v => element.TextColor = element.TextColor!.WithBlue(v),
							 element.TextColor!.Blue,
							 targetBlue,
							 null,
							 null);
	}

	internal static Animation TextColorToAlphaAnimation(this SearchBar element, float targetAlpha)
	{
		return new Animation(v => element.TextColor = element.TextColor!.WithAlpha((float)v),
							 element.TextColor!.Alpha,
							 targetAlpha,
							 null,
							 null);
	}
}
