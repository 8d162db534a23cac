using System.IO;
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
		Assert.Equal(61, UnityEngine.Time.frameCount);
		player.Execute("quit");
		Assert.True(player.Ended);
		Assert.Contains("Unknown command: bogus", output.ToString());
	}
}
