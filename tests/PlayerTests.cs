/*
 * Checks Player on its own, with no server started: an unknown scene makes Start return false and
 * end the player, Execute runs frames for wait and reports unknown commands without ending, quit
 * ends it, and each of three sound effects plays in its own group of the mixer.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start: the player's loop and its commands.</summary>
public class PlayerTests : EngineTest
{
	[Fact]
	public void AnUnknownSceneIsReportedAndEndsThePlayer()
	{
		var output = new StringWriter();
		var player = new Player(output);
		Assert.False(player.Start("NoSuchScene", true));
		Assert.True(player.Ended);
		Assert.Contains("Unknown scene: NoSuchScene", output.ToString());
	}

	[Fact]
	public void ThePlayerRunsTheLoopUntilQuit()
	{
		var output = new StringWriter();
		var player = new Player(output);
		player.Start(Player.FirstScene, false);
		player.Execute("wait 1");
		player.Execute("bogus");
		Assert.False(player.Ended);
		// The exact count pins a one-second wait to a fixed number of frames.
		Assert.Equal(61, UnityEngine.Time.frameCount);
		player.Execute("quit");
		Assert.True(player.Ended);
		Assert.Contains("Unknown command: bogus", output.ToString());
	}

	[Fact]
	public void DuckedReverbAndDelayEffectsPlayInTheirGroupsOfTheMixer()
	{
		new Player(new StringWriter()).Start(Player.FirstScene, false);
		// Each clip is one second long: 44100 mono samples at 44100 Hz.
		AudioClip duck = AudioClip.Create("duck", 44100, 1, 44100, false), reverb = AudioClip.Create("reverb", 44100, 1, 44100, false), delay = AudioClip.Create("delay", 44100, 1, 44100, false);
		SoundManager.Instance.PlaySFXDuck(duck);
		SoundManager.Instance.PlaySFXReverb(reverb);
		SoundManager.Instance.PlaySFXDelay(delay);
		// Single throws unless exactly one of the manager's playing sources holds the clip, and
		// that source's mixer group must have the expected name.
		foreach (var played in new[] { new { clip = duck, group = "duck" }, new { clip = reverb, group = "sfxreverb" }, new { clip = delay, group = "sfxdelay" } })
			Assert.Equal(played.group, SoundManager.Instance.GetComponents<AudioSource>().Single(s => s.clip == played.clip && s.isPlaying).outputAudioMixerGroup.name);
	}
}
