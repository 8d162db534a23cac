/*
 * Exercises standalone engine components under the engine loop, each set up by hand on new objects
 * rather than through the app's scenes: the sound manager's effects and music, the silence
 * detector, speech fetched from a local server, the log reporter, the popup manager, the test
 * harness raycast and two helpers. Tests advance time with Seconds and check GUI drawing through
 * GUI.Shown. The speech test swaps the static WWW redirect and puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The sound manager, speech, the log viewer, the popups, the test harness and the two helpers.</summary>
public class SoundAndToolsTests : EngineTest
{
	/// <summary>
	/// Returns every audio source on the manager, effect pool and music channels alike.
	/// </summary>
	static AudioSource[] Sources() { return SoundManager.Instance.GetComponents<AudioSource>(); }

	[Fact]
	public void EffectsPlayFromThePoolAndMusicCrossFadesUnlessTheSettingsTurnThemOff()
	{
		AudioClip pop = AudioClip.Create("pop", 44100, 1, 44100, false);
		// PlaySFX gives a non-negative result when an effect plays and -1 when sound is off, as
		// shown below.
		Assert.True(SoundManager.Instance.PlaySFX(pop) >= 0);
		Assert.True(SoundManager.Instance.IsSoundPlaying(pop));

		SoundManager.Instance.CrossFadeMusic("First", 1f);
		Seconds(1.5f);
		SoundManager.Instance.CrossFadeMusic("Second", 1f);
		Seconds(1.5f);
		// After the second one-second cross-fade has run for 1.5 seconds, the new track is near
		// full volume and the old one is near silent but still attached.
		Assert.True(SoundManager.Instance.IsMusicPlaying("Second"));
		Assert.InRange(Sources().Single(s => s.clip != null && s.clip.name == "Second").volume, 0.9f, 1f);
		Assert.InRange(Sources().Single(s => s.clip != null && s.clip.name == "First").volume, 0f, 0.1f);

		SoundManager.Instance.SetSoundEnabled(false);
		SoundManager.Instance.SetMusicEnabled(false);
		Assert.Equal(0, PlayerPrefs.GetInt(MCP.ppSoundEnabled));
		Assert.Equal(-1, SoundManager.Instance.PlaySFX(pop));
		Assert.False(SoundManager.Instance.IsSoundPlaying());
		Assert.False(SoundManager.Instance.IsMusicPlaying());
	}

	[Fact]
	public void TheSilenceDetectorHearsTheSamplesItsSourcePlays()
	{
		// A two-second clip whose first second alternates between +0.5 and -0.5 and whose second
		// second stays at zero.
		AudioClip clip = AudioClip.Create("tone", 88200, 1, 44100, false);
		var samples = new float[88200];
		for (int i = 0; i < 44100; i++) samples[i] = i % 2 == 0 ? 0.5f : -0.5f;
		clip.SetData(samples, 0);
		var go = new GameObject("Speaker");
		var source = go.AddComponent<AudioSource>();
		var detector = go.AddComponent<SilenceDetector>();
		source.clip = clip;
		source.Play();
		Seconds(0.5f);
		Assert.False(detector.silence);
		// At 1.7 seconds the source is in the zero half, so the detector reports silence.
		Seconds(1.2f);
		Assert.True(detector.silence);
	}

	[Fact]
	public void SpeechIsFetchedForTheTextAndPlays()
	{
		var speech = new SpeechServer(GameServer.FreePort());
		speech.Start();
		// The redirect is static, so it is saved here and put back in the finally block, so that
		// other tests fetch normally.
		Func<string, string> redirect = WWW.Redirect;
		WWW.Redirect = WWW.External(speech.Url);
		try
		{
			var go = new GameObject("Speaker");
			var tts = go.AddComponent<TextToSpeech>();
			tts.source = go.AddComponent<AudioSource>();
			tts.GetSpeech("Hello.");
			// Speech arrives over the network, so the test waits, for up to five seconds, for the
			// source to start playing.
			Assert.True(EngineLoop.RunUntil(() => tts.source.isPlaying, 5));
		}
		finally
		{
			WWW.Redirect = redirect;
			speech.Dispose();
		}
	}

	[Fact]
	public void TheLogViewerDrawsThroughItsReporter()
	{
		var go = new GameObject("Reporter");
		go.AddComponent<Reporter>();
		go.AddComponent<ReporterGUI>();
		Debug.Log("a line");
		Seconds(0.1f);
		Assert.Contains(GUI.Shown, c => c.text == "a line");
	}

	[Fact]
	public void APopupShowsItsTitleAndMessageAndClosesOnItsButton()
	{
		Scenes.Register();
		var manager = new GameObject("PopupManager").AddComponent<PopupManager>();
		Seconds(0.1f);
		manager.AddPopup("The level is saved.", "Saved");
		Seconds(0.1f);
		Assert.True(manager.PopupsVisible);
		Assert.Contains(GUI.Shown, c => c.text == "Saved");
		Assert.Contains(GUI.Shown, c => c.text == "The level is saved.");
		// Clicks the button labelled Dismiss on the next GUI pass, after which no popup remains
		// visible.
		GUI.ClickNext("Dismiss");
		Seconds(0.1f);
		Assert.False(manager.PopupsVisible);
	}

	class Probe : Test_Sample
	{
		/// <summary>
		/// Exposes the harness's protected raycast so the test can call it with a chosen point.
		/// </summary>
		public string At(Vector2 point, GameObject eventSystem) { return GraphicRaycastToTarget(point, eventSystem, false); }
	}

	[Fact]
	public void TheTestHarnessFindsTheButtonUnderAPoint()
	{
		var canvas = new GameObject("Canvas", typeof(RectTransform));
		canvas.AddComponent<Canvas>();
		var button = new GameObject("OkButton", typeof(RectTransform));
		button.transform.SetParent(canvas.transform, false);
		button.transform.localPosition = new Vector3(100, 50, 0);
		((RectTransform)button.transform).sizeDelta = new Vector2(160, 60);
		button.AddComponent<Image>();
		button.AddComponent<Button>();
		var eventSystem = new GameObject("EventSystem");
		eventSystem.AddComponent<EventSystem>();
		var probe = new GameObject("Probe").AddComponent<Probe>();

		// The button's local position is relative to the canvas centre, so the point at centre
		// plus (100, 50) falls on it, while 300 to the left falls on nothing and gives an empty
		// name.
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Assert.Equal("OkButton", probe.At(centre + new Vector2(100, 50), eventSystem));
		Assert.Equal(string.Empty, probe.At(centre + new Vector2(-300, 50), eventSystem));
	}

	[Fact]
	public void SetTimerGivesTheNextSuchWeekdayAtThatTime()
	{
		var monday = new DateTime(2026, 12, 14, 18, 0, 0);
		// Arguments are minutes then hours: from Monday at 18:00, Friday with (30, 9) is four days
		// later at 9:30, Monday with (5, 7) stays on the same day though that hour has passed, and
		// Sunday with (0, 0) is six days later at midnight.
		Assert.Equal(new DateTime(2026, 12, 18, 9, 30, 0), monday.SetTimer(DayOfWeek.Friday, 30, 9));
		Assert.Equal(new DateTime(2026, 12, 14, 7, 5, 0), monday.SetTimer(DayOfWeek.Monday, 5, 7));
		Assert.Equal(new DateTime(2026, 12, 20, 0, 0, 0), monday.SetTimer(DayOfWeek.Sunday, 0, 0));
	}

	[Fact]
	public void AMultiKeyDictionaryFindsAValueByItsTwoKeys()
	{
		var d = new MultiKeyDictionary<string, int, string>();
		d["level"][3] = "three";
		Assert.Equal("three", d["level"][3]);
		Assert.True(d.ContainsKey("level", 3));
		Assert.False(d.ContainsKey("level", 4));
		// Checking an absent outer key adds no entry, so the dictionary still holds just one.
		Assert.False(d.ContainsKey("other", 3));
		Assert.Single(d);
	}
}
