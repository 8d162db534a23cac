/*
 * Tests the UI widgets and effects one kind at a time, each built from plain objects with the
 * children the widget looks up by name and advanced through the engine loop with Seconds. The
 * progress bar, timer, spinner and toast are each checked partway through their animation and
 * again at its end, through scales, fills, text, angles and alpha.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The UI widgets and effects, one kind at a time, each running on an object through the loop.</summary>
public class WidgetTests : EngineTest
{
	/// <summary>A UI object with the children Background, Foreground and Text that the bars and timers find.</summary>
	static GameObject Widget<TText>(string name) where TText : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		foreach (string part in new[] { "Background", "Foreground" })
		{
			var child = new GameObject(part, typeof(RectTransform));
			child.transform.SetParent(go.transform, false);
			child.AddComponent<Image>();
		}
		var text = new GameObject("Text", typeof(RectTransform));
		text.transform.SetParent(go.transform, false);
		// The text component type is a parameter so the same layout serves both widgets that use
		// legacy Text and those that use TextMeshPro.
		text.AddComponent<TText>();
		return go;
	}

	[Fact]
	public void AProgressBarFillsToItsValueAndShowsIt()
	{
		GameObject go = Widget<Text>("Bar");
		var bar = go.AddComponent<SimpleProgressBar>();
		bar.value = 3;
		bar.maxvalue = 4;
		bar.symbol = " pts";
		bar.colorType = new[] { ZingUpUtility.ColorType.White };
		bar.bgColorType = new[] { ZingUpUtility.ColorType.GreyDark };
		bar.autoStart = true;
		Seconds(0.5f);
		// The bar grows its Background, not its Foreground: halfway through the animation it is
		// between 0.3 and 0.45, and it ends at 3 / 4 = 0.75.
		Assert.InRange(go.transform.Find("Background").localScale.x, 0.3f, 0.45f);
		Seconds(0.6f);
		Assert.True(bar.AnimDone);
		Assert.Equal(0.75f, go.transform.Find("Background").localScale.x);
		// The shown value is the number followed by the symbol.
		Assert.Equal("3 pts", go.transform.Find("Text").GetComponent<Text>().text);
	}

	[Fact]
	public void ACountdownShowsTheTimeLeftAndItsFillAndStopsAtZero()
	{
		GameObject go = Widget<TextMeshProUGUI>("Timer");
		var timer = go.AddComponent<Timer>();
		// One frame lets the timer find its children before it starts.
		Seconds(0.1f);
		timer.StartTimer(10f, 1);
		Seconds(2.5f);
		Assert.Equal("7.5", go.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
		// At 2.5 seconds into 10, the text shows 7.5 left and the fill is 7.5 / 10 = 0.75.
		Assert.InRange(go.transform.Find("Foreground").GetComponent<Image>().fillAmount, 0.74f, 0.76f);
		timer.PauseTimer(true);
		Seconds(1f);
		Assert.Equal("7.5", go.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
		timer.PauseTimer(false);
		Seconds(8f);
		Assert.True(timer.IsFinished());
		// A finished countdown empties the fill.
		Assert.Equal(0f, go.transform.Find("Foreground").GetComponent<Image>().fillAmount);
	}

	[Fact]
	public void ASpinnerTurnsClockwiseAtItsSpeedUntilPaused()
	{
		var go = new GameObject("Spinner", typeof(RectTransform));
		go.AddComponent<Image>();
		var spinner = go.AddComponent<RotateSpinner>();
		spinner.rotSpeed = 90;
		Seconds(1f);
		// At 90 degrees a second, a clockwise turn for one second is -90 about z, which reads back
		// as 270.
		Assert.InRange(go.transform.localEulerAngles.z, 268f, 272f);
		spinner.TogglePause(true);
		Seconds(1f);
		Assert.InRange(go.transform.localEulerAngles.z, 268f, 272f);
	}

	[Fact]
	public void AToastAppearsHoldsFadesAndCallsBackWhenItHasGone()
	{
		var go = new GameObject("Toast", typeof(RectTransform));
		var background = new GameObject("Background", typeof(RectTransform));
		background.transform.SetParent(go.transform, false);
		background.AddComponent<Image>();
		var text = new GameObject("Text", typeof(RectTransform));
		text.transform.SetParent(go.transform, false);
		text.AddComponent<TextMeshProUGUI>();
		// Gives the toast an Appear clip of 0.3 seconds to play when it shows.
		go.AddComponent<Animation>().clip = new AnimationClip { name = "Appear", length = 0.3f };
		var toast = go.AddComponent<ToastMessage>();
		bool finished = false;
		toast.StartCoroutine(toast.SetMessage("Well done"));
		toast.SetTimings(1f, 0.5f);
		toast.SetActionWhenFinished(() => finished = true);
		toast.Appear();
		Seconds(1f);
		Assert.Equal("Well done", text.GetComponent<TextMeshProUGUI>().text);
		// With timings of 1 and 0.5, the text is still fully opaque at 1 second, partly faded at
		// 1.6, and the callback has run by 2.1.
		Assert.Equal(1f, text.GetComponent<TextMeshProUGUI>().color.a);
		Seconds(0.6f);
		Assert.InRange(text.GetComponent<TextMeshProUGUI>().color.a, 0.01f, 0.99f);
		Assert.False(finished);
		Seconds(0.5f);
		Assert.True(finished);
		Seconds(0.1f);
		// Unity's equality reports a destroyed object as null, so the toast removes itself after
		// its callback.
		Assert.True(go == null);
	}
}
