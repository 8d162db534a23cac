/*
 * Drives the DesertRush game through a player session with key, click, type and wait commands,
 * then checks scores, stage choices and debug settings against the DesertGame component on the
 * main camera. RollToGap reads the cube's and the gap's cell indices before each press and sends
 * one key per cell until they match. PassWall then waits for stage removal to begin and to end, so
 * the next stage exists before the test goes on. The playing tests seed Random first so stage
 * choices repeat. Four of the five tests end by asserting that EngineLoop recorded no exceptions.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>DesertRush: the cube rolled through the gaps of the walls, from the menu and started alone.</summary>
public class DesertRushTests : PlayerSession
{
	/// <summary>
	/// The component is looked up on each use, so every check sees the DesertGame on whichever
	/// camera is main at that moment.
	/// </summary>
	static DesertGame Game { get { return Camera.main.GetComponent<DesertGame>(); } }

	/// <summary>
	/// Gives the cell as "x,y" from the game's own index functions. The stage strings in
	/// DesertGameStages use this same form, which lets the tests compare them directly.
	/// </summary>
	static string Cell(Transform t) { return Game.GetCoordIndexX(t.position.x) + "," + Game.GetCoordIndexY(t.position.y); }

	static string Text(string path) { return Object(path).GetComponent<TextMeshProUGUI>().text; }

	static int WaterDrops() { return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "WaterDrops"); }

	/// <summary>
	/// Rolls the cube to the gap in the wall as a player would: toward the gap's lane, and in that lane
	/// up the side of the cube beside it or down away from it; reversed controls swap the keys. Each
	/// press moves the cube one cell.
	/// </summary>
	void RollToGap(string left, string right)
	{
		// Waits, within a limit of 3, for the cube's x scale to reach 0.75 before any key is
		// pressed. The test fails if it never does.
		Assert.True(EngineLoop.RunUntil(() => Game.player.transform.localScale.x == 0.75f, 3));
		Transform cube = Game.player.transform, gap = Game.nextStageCube;
		// Allows at most 15 presses. A press that leaves the cube in the same cell fails at once
		// through the NotEqual check below.
		for (int i = 0; i < 15 && Cell(cube) != Cell(gap); i++)
		{
			int x = Game.GetCoordIndexX(cube.position.x), y = Game.GetCoordIndexY(cube.position.y);
			int gx = Game.GetCoordIndexX(gap.position.x), gy = Game.GetCoordIndexY(gap.position.y);
			// Example: the cube is at 2,1 and the gap at 2,3 with a block at 1,1. The lanes match
			// and gy > y is true, and it equals the block test, so toLeft is true: the cube rolls
			// toward the block.
			bool toLeft = gx != x ? gx < x : (gy > y) == Game.stageSystem.IsStageBlockAtLocation(x - 1, y);
			string before = Cell(cube);
			// Example: when toLeft is true and reversal mode is on, true != true gives false, so
			// the right key is pressed.
			Do("key " + (toLeft != Game.IsInReversalMode() ? left : right), "wait 0.25");
			Assert.NotEqual(before, Cell(cube));
		}
		Assert.Equal(Cell(gap), Cell(cube));
	}

	/// <summary>Rolls to the gap and waits while the wall passes and the next stage is built.</summary>
	void PassWall(string left = "A", string right = "D")
	{
		RollToGap(left, right);
		// The first wait is for stage removal to start and the second for it to end. Without the
		// second, the next stage may not yet be built.
		Assert.True(EngineLoop.RunUntil(() => Game.stageSystem.IsRemovingStage(), 6));
		Assert.True(EngineLoop.RunUntil(() => !Game.stageSystem.IsRemovingStage(), 2));
	}

	[Fact]
	public void FromTheMenuTheCubeRollsThroughTheGapsAndAWallEndsTheGame()
	{
		OpenGame("Desert Rush", "DesertRush");
		Random.InitState(3);
		Do("click Level~1");
		int walls = 0;
		// Passes at least one wall and at most six, stopping early once any object named
		// WaterDrops exists.
		while (walls < 6 && (walls == 0 || WaterDrops() == 0))
		{
			PassWall();
			walls++;
		}
		Assert.NotEqual(0, WaterDrops());
		Do("wait 2");
		// The expected score is one, plus one per wall passed, plus one per WaterDrops object.
		// With 2 walls and 1 drop, the HUD must read "4".
		Assert.Equal((1 + walls + WaterDrops()).ToString(), Text("HUD/Score"));

		// Standing still, the cube meets the next wall.
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 8));
		Assert.True(Game.player.IsDead());
		Assert.Equal((1 + walls + WaterDrops()).ToString(), Text("GameOverCanvas/Score"));
		Assert.Equal("SCORE: " + (1 + walls + WaterDrops()), Game.gameOverPanel.Find("GameOverPanel/Score").GetComponent<TextMeshProUGUI>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void StartedAloneTheArrowKeysRollTheCubeAndItsOwnPanelShowsTheScore()
	{
		Random.InitState(1);
		Assert.True(player.Start("DesertRush", true));
		PassWall("LeftArrow", "RightArrow");
		Assert.True(EngineLoop.RunUntil(() => Object("GameOver/GameOverPanel/Score") != null, 8));
		Assert.Equal("SCORE: " + (2 + WaterDrops()), Text("GameOver/GameOverPanel/Score"));

		Do("click RestartButton", "wait 0.5");
		Assert.Null(Object("GameOverPanel"));
		Assert.True(Game.started);
		Assert.Equal("1", Text("HUD/Score"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void HarderStagesComeAt20And50PointsAndTheControlsReverseAfter40()
	{
		MCP.isDebug = true;
		Random.InitState(2);
		Assert.True(player.Start("DesertRush", true));
		// Opens the debug panel, types a Points value and closes the panel again.
		System.Action<int> points = n => Do("click DebugButton", "type Points " + n, "click DebugButton");

		points(20);
		PassWall();
		Assert.Equal(4, Game.GetStageCollectionID());
		Assert.StartsWith("Current Stage: \nWidth 4", Text("CurrentStageText"));
		Assert.False(Game.IsInReversalMode());

		points(41);
		// Passes up to six more walls until reversal mode starts. The next assert fails if it
		// never starts.
		for (int i = 0; i < 6 && !Game.IsInReversalMode(); i++) PassWall();
		Assert.True(Game.IsInReversalMode());
		Assert.NotNull(Object("HUD/ReverseSign"));
		// The keys are swapped on this stage: rolling left takes D.
		PassWall();

		points(50);
		PassWall();
		Assert.Equal(6, Game.GetStageCollectionID());
		Assert.StartsWith("Current Stage: \nWidth 6", Text("CurrentStageText"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void EachDebugControlChangesWhatItNamesAndTheForcedStageComesNext()
	{
		MCP.isDebug = true;
		Assert.True(player.Start("DesertRush", true));
		Do("wait 1.1", "click DebugButton");
		Assert.True(Game.paused);
		Do("type PlayerRotateTime 0.3", "type StartWallSpeed 2", "type MaxWallSpeed 5", "type Points 7", "type MinStepsFromHole 2", "type MaxStepsFromHole 9");
		Assert.Equal(new[] { 0.3f, 2f, 5f }, new[] { Game.GetPlayerRotateTime(), Game.GetStartWallSpeed(), Game.GetMaxWallSpeed() });
		Assert.Equal(new[] { 7, 2, 9 }, new[] { Game.GetPoints(), Game.GetMinStepsAwayFromHole(), Game.GetMaxStepsAwayFromHole() });
		Assert.Equal("7", Text("HUD/Score"));
		// What is not a number, or is out of range, puts the value back.
		Do("type PlayerRotateTime fast", "type Points 0", "type MinStepsFromHole 0");
		// Rejected entries restore 0.225, 1 and 3, the same values ResetAll gives below.
		Assert.Equal(0.225f, Game.GetPlayerRotateTime());
		Assert.Equal("0.225", Text("PlayerRotateTime/Text"));
		Assert.Equal(new[] { 1, 3 }, new[] { Game.GetPoints(), Game.GetMinStepsAwayFromHole() });

		Do("click NextForceStageButton", "click NextForceStageButton", "click PrevForceStageButton", "click NextForceStageButton");
		Assert.Equal("2 Wide | 2", Text("ForceStageDropdown/Label"));
		Assert.Equal(new[] { 2, 1 }, new[] { Game.GetForceStageCollectionID(), Game.GetForcedStageIndex() });
		string[] stage = DesertGameStages.GetStagesCollection(2)[1].Split('|');
		Transform blocks = Object("StageDisplay/BlockDisplay").transform;
		// The preview holds 32 blocks. Each is red when its CoordText, with parentheses trimmed,
		// is one of the forced stage's cells, and black otherwise.
		Assert.Equal(32, blocks.childCount);
		foreach (Transform block in blocks)
		{
			string cell = block.Find("CoordText").GetComponent<TextMeshProUGUI>().text.Trim('(', ')');
			Assert.Equal(stage.Contains(cell) ? Color.red : Color.black, block.GetComponent<Image>().color);
		}

		Do("click ReversalForceToggle", "click MoveDesertToggle");
		Assert.Equal("REVERSAL FORCE OFF", Text("ReversalForceToggle/Text"));
		Assert.Equal("MOVE DESERT OFF", Text("MoveDesertToggle/Text"));
		Assert.True(Game.IsReversalModeForced());
		Do("click DebugButton", "wait 0.5");
		Assert.False(Game.paused);
		Assert.True(Game.desertFloor.position.z < 0);
		Assert.True(Object("Billboard").transform.position.z < 10);

		// The stage chosen in the panel is the next one, as the preview shows it.
		PassWall();
		Assert.Equal(stage.OrderBy(c => c), Game.GetInPlayStageCubes().Select(Cell).OrderBy(c => c));
		Assert.Equal("Current Stage: \nWidth 2, Stage 2", Text("CurrentStageText"));

		Do("click DebugButton", "click ResetAllButton");
		Assert.Equal(new[] { 0.225f, 3.5f, 4.25f }, new[] { Game.GetPlayerRotateTime(), Game.GetStartWallSpeed(), Game.GetMaxWallSpeed() });
		Assert.Equal(new[] { 1, 3, 11, -1, -1 }, new[] { Game.GetPoints(), Game.GetMinStepsAwayFromHole(), Game.GetMaxStepsAwayFromHole(), Game.GetForceStageCollectionID(), Game.GetForcedStageIndex() });
		Assert.False(Game.IsReversalModeForced() || Game.ShouldMoveDesert());
		Assert.Equal("REVERSAL FORCE ON", Text("ReversalForceToggle/Text"));
		Assert.Equal("None", Text("ForceStageDropdown/Label"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AStageOfTheFileIsBuiltWithTheCubeAndTheGapInTheLanes()
	{
		Assert.True(player.Start("DesertRush", true));
		Game.SetForceStageCollectionID(2);
		Game.SetForcedStageIndex(0);
		Game.stageSystem.GenerateDesertRushStage();
		string[] stage = DesertGameStages.GetStagesCollection(2)[0].Split('|');
		Assert.Equal(stage.OrderBy(c => c), Game.GetInPlayStageCubes().Select(Cell).OrderBy(c => c));
		// The number of bad cubes is 40 less the stage's cells, less one more. A stage of 5 cells
		// leaves 34.
		Assert.Equal(40 - stage.Length - 1, Game.GetInPlayBadCubes().Count);
		Assert.NotEqual(Cell(Game.player.transform), Cell(Game.nextStageCube));
		// Both the cube and the gap must lie within ±2.625 on x.
		Assert.InRange(Game.player.transform.position.x, -2.625f, 2.625f);
		Assert.InRange(Game.nextStageCube.position.x, -2.625f, 2.625f);
	}
}
