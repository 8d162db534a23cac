using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The two memory games, BrainBlocks (Space Blocks) and BlockPairs (Ocean Recall), played from the menu.</summary>
public class MemoryGamesTests : PlayerSession
{
	/// <summary>The game's running score, which it keeps to itself (it shows none).</summary>
	static int Score(MonoBehaviour game)
	{
		return (int)game.GetType().GetField("scores", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
	}

	static T[] Active<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
	}

	static bool LevelOver()
	{
		return GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver;
	}

	// Level 4 of Space Blocks: a 3x3 board, three tiles to find, one quarter turn.
	[Fact]
	public void BrainBlocksShowsTheTilesTurnsTheBoardScoresEachFoundTileAndFailsOnAWrongOne()
	{
		PlayerPrefs.SetInt("LevelsCompleted_brainblocks_0", 3);
		OpenGame("Space Blocks", "BrainBlocks");
		Do("click Level~4", "wait 0.2", "click CubeCorrect(Clone)#1", "wait 1");
		var game = Camera.main.GetComponent<Games.BrainBlocks.GameManager>();
		Games.BrainBlocks.GameBlock[] tiles = Active<Games.BrainBlocks.GameBlock>();
		Assert.Equal(9, tiles.Length);
		// The tiles to remember are turned face up; the others stay down.
		Assert.All(tiles, t => Assert.Equal(t.blockType == Games.BrainBlocks.Constants.BLOCK_TYPE_CORRECT ? 180 : 0, t.transform.localEulerAngles.y, 1));
		Assert.Equal(0, Score(game));

		Transform board = Object("GridHolder/gridHolder").transform;
		Assert.True(EngineLoop.RunUntil(() => board.localEulerAngles.z > 10, 5));
		Assert.DoesNotContain(tiles, t => t.flipped || t.can_click);
		Assert.True(EngineLoop.RunUntil(() => tiles.All(t => t.can_click), 5));
		// The turn ends a frame or two after the wait for it, and the tiles turn back upright.
		Do("wait 0.1");
		Assert.Equal(90, board.localEulerAngles.z, 0);
		Assert.All(tiles, t => Assert.True(Quaternion.Angle(t.transform.rotation, Quaternion.identity) < 0.1f));

		for (int i = 1; i <= 3; i++)
		{
			Do("click CubeCorrect(Clone)#" + i, "wait 0.3");
			Assert.Equal(10 * i, Score(game));
		}
		Assert.True(EngineLoop.RunUntil(LevelOver, 6));
		Assert.Equal("Level complete", Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text);
		// The bonus: 30 for the tiles times 4 (one board and a turn), plus 1 for a board of 9.
		Assert.Equal(30 + 30 * 4 + 1, Score(game));

		Do("click RestartButton");
		Assert.True(EngineLoop.RunUntil(() => Active<Games.BrainBlocks.GameBlock>().All(t => t.can_click), 8));
		Do("click CubeIncorrect(Clone)#1", "wait 0.2");
		Assert.DoesNotContain(Active<Games.BrainBlocks.GameBlock>(), t => t.can_click);
		Assert.Equal(1, game.lost_in_row);
		// The same level comes back and shows its tiles again.
		Assert.True(EngineLoop.RunUntil(() => Active<Games.BrainBlocks.GameBlock>().Count(t => t.flipped) == 3, 5));
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void BrainBlocksStartedAloneWaitsWithoutGameBase()
	{
		Assert.True(player.Start("BrainBlocks", true));
		Do("wait 1");
		Assert.Null(GameBase.Instance);
		Assert.Empty(Active<Games.BrainBlocks.GameBlock>());
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Level 1 of Ocean Recall: two pairs on a 2x2 board.
	[Fact]
	public void BlockPairsKeepsPairsTurnedTurnsOthersBackAndCompletesWithTheTimeBonus()
	{
		OpenGame("Ocean Recall", "BlockPairs");
		Do("click Level~1", "wait 0.5");
		// The first bubble rises at once; a click pops it into smaller ones.
		Do("click Bubble(Clone)", "wait 0.1");
		Assert.InRange(Active<Bubble>().Length, 2, 3);
		var game = UnityEngine.Object.FindObjectOfType<Games.BlockPairs.GameManager>();
		Games.BlockPairs.GameBlock[] cubes = Active<Games.BlockPairs.GameBlock>();
		Assert.Equal(4, cubes.Length);
		Games.BlockPairs.GameBlock a = cubes[0];
		Games.BlockPairs.GameBlock other = cubes.First(c => c.cube_type != a.cube_type);
		Games.BlockPairs.GameBlock pair = cubes.First(c => c != a && c.cube_type == a.cube_type);
		Games.BlockPairs.GameBlock third = cubes.First(c => c != other && c.cube_type == other.cube_type);

		Click(a);
		Click(other);
		// While two different cubes show, a third cannot be turned.
		Click(third);
		Assert.False(third.flipped);
		Do("wait 1.5");
		Assert.All(cubes, c => Assert.True(!c.flipped && c.can_click && c.transform.localEulerAngles.y == 0));

		Click(a);
		Click(pair);
		Do("wait 2");
		Assert.True(a.paired && pair.paired);
		Assert.Equal(180, pair.transform.localEulerAngles.y, 1);
		Assert.Equal(100, Score(game));

		Click(other);
		Click(third);
		Assert.True(EngineLoop.RunUntil(LevelOver, 3));
		Assert.Equal("Level complete", Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text);
		// The time bonus: up to 100 (ten times the 10 s allowed a 2x2 board), less as time goes, in tens.
		int bonus = Score(game) - 200;
		Assert.InRange(bonus, 10, 100);
		Assert.Equal(0, bonus % 10);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>Presses the mouse on the cube where it shows on screen.</summary>
	void Click(Games.BlockPairs.GameBlock cube)
	{
		Do(Mouse(Camera.main.WorldToScreenPoint(cube.transform.position)), "down", "up", "wait 0.4");
	}
}
