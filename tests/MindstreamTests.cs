/*
 * Plays the 5x5 Sheep Trail boards through GameBase. Drags are driven as mouse moves over each
 * cell's screen position. The tests check trail colour, cutting and clearing, the win percentage,
 * the hint toast, the other board sizes, and the debug editor's export, import and save. Grid and
 * Cell are looked up again on every call, so they follow scene reloads.
 */
using System.Linq;
using Games.MindStream;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Mindstream (the tile "Sheep Trail") played through GameBase, and its debug level editor.</summary>
public class MindstreamTests : PlayerSession
{
	// Level 1 of 5x5 is "3,1;4,2 2,0;4,1 0,2;1,0 1,1;0,3": blue squares, green circles, magenta
	// hexagons and orange pentagons. These trails fill the board.
	static readonly int[] blue = { 3, 1, 3, 2, 3, 3, 3, 4, 4, 4, 4, 3, 4, 2 };
	/// <summary>
	/// Each array holds flat x,y pairs from a source to its twin, as in the level string; for
	/// example, green runs 2,0 to 4,1. Together their 7 + 4 + 4 + 10 cells cover all 25.
	/// </summary>
	static readonly int[] green = { 2, 0, 3, 0, 4, 0, 4, 1 };
	static readonly int[] magenta = { 0, 2, 0, 1, 0, 0, 1, 0 };
	static readonly int[] orange = { 1, 1, 2, 1, 2, 2, 1, 2, 1, 3, 2, 3, 2, 4, 1, 4, 0, 4, 0, 3 };

	static GameGrid Grid { get { return Object("gridComponent").GetComponent<GameGrid>(); } }

	/// <summary>
	/// Quads are indexed row by row, x + 5y, so Cell(3, 1) is quads[8]; this holds only on the 5x5
	/// board.
	/// </summary>
	static GameBlock Cell(int x, int y) { return Grid.quads[x + 5 * y]; }

	static string MouseOn(int x, int y)
	{
		return Mouse(Camera.main.WorldToScreenPoint(Cell(x, y).transform.position));
	}

	/// <summary>Presses on the first cell, moves over the others one frame each and lets go.</summary>
	void Drag(params int[] xy)
	{
		Do(MouseOn(xy[0], xy[1]), "down");
		// The arguments step by two, one Do per cell, so the list must have an even length.
		for (int i = 2; i < xy.Length; i += 2) Do(MouseOn(xy[i], xy[i + 1]));
		Do("up", "wait 0.1");
	}

	void Press(int x, int y) { Do(MouseOn(x, y), "down", "up", "wait 0.1"); }

	void StartLevelOne()
	{
		OpenGame("Sheep Trail", "Mindstream");
		Assert.Equal("Sheep Trail", GameBase.Instance.titleText.text);
		Do("click Level~1", "wait 0.5");
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
	}

	/// <summary>
	/// The hint counts as shown while a cloned toast's Text child exists.
	/// </summary>
	static bool Toast() { return Object("ToastMessage(Clone)/Text") != null; }

	/// <summary>
	/// All shown GUI texts are joined with "|" so a message can be found with Contains.
	/// </summary>
	static string Label() { return string.Join("|", GUI.Shown.Select(c => c.text)); }

	[Fact]
	public void DraggingFromASourceOverFreeCellsToItsTwinDrawsATrailOfItsColour()
	{
		StartLevelOne();
		Drag(green);
		for (int i = 0; i < green.Length; i += 2)
		{
			Assert.Equal(PositionColor.Green, Cell(green[i], green[i + 1]).color_fill_path.color);
			Assert.False(Grid.IsEmpty(Cell(green[i], green[i + 1])));
		}
		Assert.NotNull(Object("MindStream/Green_Circle_path"));
		Assert.NotNull(Object("MindStream/Green_complete_fill_at3_0"));
		Assert.True(Cell(2, 0).isConnected && Cell(4, 1).isConnected);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void PressingOnTheMiddleOfATrailCutsWhatFollowsIt()
	{
		StartLevelOne();
		// Draws the first five orange cells. Pressing the third, 2,2, keeps 1,1, 2,1 and 2,2 and
		// empties the two after it.
		Drag(1, 1, 2, 1, 2, 2, 1, 2, 1, 3);
		Assert.Equal(5, Grid.path.Count);
		Press(2, 2);
		Assert.Equal(3, Grid.path.Count);
		Assert.False(Grid.IsEmpty(Cell(2, 2)));
		Assert.True(Grid.IsEmpty(Cell(1, 2)) && Grid.IsEmpty(Cell(1, 3)));
	}

	[Fact]
	public void StartingOverACellOfAnotherColourClearsBothTrailsAndLowersTheWin()
	{
		StartLevelOne();
		Drag(green);
		Drag(1, 1, 2, 1, 2, 2);
		// 3,0 lies on the green trail while the orange trail is being drawn, so both trails are
		// cleared.
		Press(3, 0);
		Assert.True(new[] { Cell(3, 0), Cell(4, 0), Cell(2, 1), Cell(2, 2) }.All(Grid.IsEmpty));
		Assert.False(Cell(2, 0).isConnected || Cell(4, 1).isConnected);
		Assert.Null(Object("MindStream/Green_Circle_path"));

		// The two cleared green fills count as one failed cell of 25.
		Drag(green); Drag(magenta); Drag(blue); Drag(orange);
		Assert.Equal(GameBase.InternalState.GameOver, GameBase.Instance.GetCurrentState());
		// One failed cell of 25 costs 4%, which leaves 96.
		Assert.Contains("Win total percentage 96% GOOD", Label());
	}

	[Fact]
	public void LinkingEveryPairFillsTheBoardCompletesTheLevelAndShowsTheWin()
	{
		StartLevelOne();
		Drag(green);
		Drag(magenta);
		Drag(blue);
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		Drag(orange);
		Assert.Equal(GameBase.InternalState.GameOver, GameBase.Instance.GetCurrentState());
		Assert.Equal("Level complete", Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text);
		Assert.Contains("Win total percentage 100% PERFECT", Label());
		Assert.Empty(EngineLoop.Exceptions);

		Do("click GameOverCanvas/NextButton", "wait 0.5");
		Assert.Equal(1, Camera.main.GetComponent<GameManager>().GetLevelNumber());
		Assert.DoesNotContain("Win total", Label());
	}

	[Fact]
	public void TheHintShowsOnlyWhenEveryPairIsJoinedWithCellsLeftBlank()
	{
		StartLevelOne();
		Drag(green);
		Drag(magenta);
		// Blue is joined by a short way that leaves 3,3, 3,4, 4,4 and 4,3 blank. The toast appears
		// only when orange, the last pair, joins.
		Drag(3, 1, 3, 2, 4, 2);
		Assert.False(Toast());
		Drag(1, 1, 1, 2, 1, 3, 0, 3);
		Assert.True(Toast());
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
	}

	[Fact]
	public void EachSizeOpensItsOwnBoard()
	{
		OpenGame("Sheep Trail", "Mindstream");
		Do("click Difficulty~12x12", "wait 0.2", "click Level~1", "wait 0.5");
		// 144 active quads and 22 sources make a 12x12 board with 11 pairs.
		Assert.Equal(144, Grid.quads.Count(q => q.gameObject.activeSelf));
		Assert.Equal(22, Grid.quads.Count(q => q.IsColorSource()));
	}

	[Fact]
	public void ALevelMadeInTheEditorAndExportedImportsBackAndSavedIsTheLevelTheGameLoads()
	{
		MCP.isDebug = true;
		// isDebug is static, so the finally block clears it even when an assertion fails.
		try
		{
			CopyResources();
			StartLevelOne();
			GUI.ClickNext("Level Editor");
			Do("wait 0.1");
			Assert.Equal(GS.LevelEditor, Camera.main.GetComponent<GameManager>().gameState);
			Assert.False(Grid.quads.Any(q => q.IsColorSource()));

			Drag(0, 0, 1, 0, 2, 0);
			Drag(0, 1, 1, 1, 2, 1, 3, 1);
			Assert.True(Cell(2, 0).IsColorSource() && Cell(3, 1).IsColorSource());
			GUI.ClickNext("Export Solution");
			Do("wait 0.1");
			Assert.Equal("invalid solution", GameManager.message);
			GUI.ClickNext("Export Level");
			Do("wait 0.1");
			Assert.Equal("0,0;2,0 0,1;3,1", GameManager.ClipBoard);
			Assert.Contains("copied to clipboard", Label());

			GUI.ClickNext("Clear");
			Do("wait 0.1");
			Assert.False(Grid.quads.Any(q => q.IsColorSource()));
			GUI.ClickNext("Import Level");
			Do("wait 0.1");
			// Sources come back in quads order: indices 0, 2, 5 and 8.
			Assert.Equal(new[] { Cell(0, 0), Cell(2, 0), Cell(0, 1), Cell(3, 1) }, Grid.quads.Where(q => q.IsColorSource()));
			Assert.Equal(PositionShape.Circle, Cell(3, 1).color_shape.shape);

			// Saving takes a level with all four pairs of a 5x5 board; it replaces level 1 of the file.
			GameManager.ClipBoard = "0,0;4,4 1,0;3,3 2,0;2,2 3,0;4,3";
			GUI.ClickNext("Import Level");
			Do("wait 0.1");
			GUI.ClickNext("Save Level");
			Do("wait 0.1");
			GUI.ClickNext("Exit Editor");
			Do("wait 0.5");
			// The pairs 0,0;4,4 1,0;3,3 2,0;2,2 3,0;4,3 map through x + 5y to 0 and 24, 1 and 18,
			// 2 and 12, and 3 and 19. Sorted, these give this list.
			int[] saved = { 0, 1, 2, 3, 12, 18, 19, 24 };
			Assert.Equal(saved.Select(i => Grid.quads[i]), Grid.quads.Where(q => q.IsColorSource()));
			// A fresh run loading level 1 again shows the save persisted.
			NewRun();
			StartLevelOne();
			Assert.Equal(saved.Select(i => Grid.quads[i]), Grid.quads.Where(q => q.IsColorSource()));
			Assert.Empty(EngineLoop.Exceptions);
		}
		finally
		{
			MCP.isDebug = false;
		}
	}

	[Fact]
	public void MindstreamStartedAloneWaitsWithoutGameBase()
	{
		Assert.True(player.Start("Mindstream", true));
		Do("wait 1");
		// The scene loads, but GameBase stays null and no exception is thrown.
		Assert.True(Loaded("Mindstream"));
		Assert.Null(GameBase.Instance);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
