using System.Collections.Generic;
using System.IO;
using System.Linq;
using Games.HoneycombHex;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>HoneycombHex started by its scene name and played through GameBase, and its debug level editor.</summary>
public class HoneycombHexTests : PlayerSession
{
	static HoneycombHexGameManager Manager { get { return Camera.main.GetComponent<HoneycombHexGameManager>(); } }

	static List<Crystal> Board { get { return Manager.activeCrystals.Where(c => c != null && !c.destroyed).ToList(); } }

	static string Text(string path) { return Object(path).GetComponent<Text>().text; }

	static string MouseOn(Component c)
	{
		return Mouse(Camera.main.WorldToScreenPoint(c.transform.position));
	}

	/// <summary>Presses on the first crystal, moves over the others one frame each and lets go.</summary>
	void Drag(params Crystal[] chain)
	{
		Do(MouseOn(chain[0]), "down");
		foreach (Crystal c in chain.Skip(1)) Do(MouseOn(c));
		Do("up");
	}

	/// <summary>Where a crystal rests on the grid: its column, and its row in half hexes.</summary>
	static Vector2 Cell(Crystal c) { return Manager.TransformFromHexCoord(c.hexPosition); }

	static bool OnGrid(Crystal c)
	{
		Vector3 grid = Manager.TransformToRealPosition(Cell(c));
		return ((Vector2)(c.transform.position - grid)).magnitude < 0.05f;
	}

	/// <summary>Three touching crystals of one colour, the first, unless anywhere, under a crystal of another colour.</summary>
	static Crystal[] ChainOfThree(bool anywhere = false)
	{
		List<Crystal> board = Board;
		foreach (Crystal a in board.Where(a => anywhere || board.Any(o => o.color != a.color && Cell(o) == Cell(a) + new Vector2(0, 2))))
			foreach (Crystal b in board.Where(b => b.color == a.color && b.DistanceToCrystal(a) == 1))
				foreach (Crystal c in board.Where(c => c != a && c.color == a.color && c.DistanceToCrystal(b) == 1))
					if (a.rockLevel == 0 && b.rockLevel == 0 && c.rockLevel == 0) return new[] { a, b, c };
		return null;
	}

	/// <summary>Opens the game as a user would: its scene, the instructions, then the level.</summary>
	void StartGame()
	{
		player.Start("HoneycombHex", true);
		Do("wait 0.5", "click InstructionCanvas/PlayButton", "wait 0.2", "click Level~1");
		Assert.True(EngineLoop.RunUntil(() => Manager.gameReady && Manager.allSnapped, 5));
	}

	[Fact]
	public void DraggingOverThreeTouchingCrystalsOfOneColourClearsThemAndScoresAndTheOnesAboveFallAndRest()
	{
		StartGame();
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		Assert.Equal(44, Board.Count);
		Assert.All(Board, c => Assert.True(c.snapped && OnGrid(c)));
		Crystal[] chain = ChainOfThree();
		Dictionary<Crystal, Vector2> before = Board.ToDictionary(c => c, Cell);

		Drag(chain);
		Assert.All(chain, c => Assert.True(c.destroyed));
		Assert.Equal("50", Text("WorldCanvas/CurrentScore"));
		Assert.True(EngineLoop.RunUntil(() => Manager.allSnappedPositions && Text("WorldCanvas/TotalScore") != "", 8));
		Assert.True(Manager.GetScore() >= 50);
		Assert.Equal(Manager.GetScore().ToString(), Text("WorldCanvas/TotalScore"));
		// Crystals above the gap fell into it, and a new one fell from the top.
		Assert.Contains(Board, c => before.ContainsKey(c) && Cell(c).y < before[c].y);
		Assert.Contains(Board, c => !before.ContainsKey(c));
		Assert.All(Board, c => Assert.True(c.snapped && OnGrid(c)));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TenChainsInARowLeaveEveryCrystalOnTheBoardAndEachChainIsScored()
	{
		StartGame();
		for (int i = 0; i < 10; i++)
		{
			// Without three of one colour in touch, a new row brings more.
			Crystal[] chain = null;
			Assert.True(EngineLoop.RunUntil(() => (chain = ChainOfThree(true)) != null, 15));
			int before = Manager.GetScore();
			Drag(chain);
			Assert.True(EngineLoop.RunUntil(() => Manager.allSnappedPositions && Manager.GetScore() >= before + 50 && Text("WorldCanvas/TotalScore") == Manager.GetScore().ToString(), 15));
			// Between the walls and above the floor: columns 0 to 10, rows from 0.
			Assert.All(Board, c => Assert.True(OnGrid(c) && Cell(c).x >= 0 && Cell(c).x <= 10 && Cell(c).y >= 0));
		}
	}

	[Fact]
	public void TwoCrystalsOrAChainThatChangesColourClearNothing()
	{
		StartGame();
		Crystal[] chain = ChainOfThree();
		Drag(chain[0], chain[1]);
		Crystal other = Board.First(c => c.color != chain[0].color && c.DistanceToCrystal(chain[1]) == 1);
		Drag(chain[0], chain[1], other);
		Seconds(0.5f);
		Assert.Equal(44, Board.Count);
		Assert.Equal(0, Manager.GetScore());
	}

	[Fact]
	public void ARowRisesFromTheBottomWhenTheTimerRunsOut()
	{
		StartGame();
		Crystal bottom = Board.First(c => Cell(c).y == 0);
		Seconds(9);
		Assert.Equal(44, Board.Count);
		Assert.True(EngineLoop.RunUntil(() => Board.Count == 55 && Manager.allSnapped, 3));
		Assert.Equal(2, Cell(bottom).y);
		Assert.Equal(11, Board.Count(c => Cell(c).y <= 1));
		Assert.All(Board, c => Assert.True(OnGrid(c)));
	}

	[Fact]
	public void ADynamiteBoughtInTheInventoryAndDroppedOnACrystalClearsItAndItsNeighbours()
	{
		StartGame();
		Do("click WorldCanvas/DynamiteSlot/PlusButton");
		Assert.Equal("1", Text("WorldCanvas/DynamiteSlot/NumberOfItemsText"));
		SmartBombBase bomb = Manager.inventory[0].items[0];
		// A crystal with six neighbours, none of them under rock.
		Crystal target = Board.First(t => Board.Count(c => c.DistanceToCrystal(t) <= 1 && c.rockLevel == 0) == 7);
		List<Crystal> around = Board.Where(c => c.DistanceToCrystal(target) <= 1).ToList();

		Do(MouseOn(bomb), "down", MouseOn(target), "wait 0.1", "up");
		Assert.All(around, c => Assert.True(c.destroyed));
		Assert.Equal("0", Text("WorldCanvas/DynamiteSlot/NumberOfItemsText"));
		Assert.True(EngineLoop.RunUntil(() => Manager.allSnapped, 8));
		Assert.All(Board, c => Assert.True(c.snapped && OnGrid(c)));
	}

	[Fact]
	public void TheColourBombClearsEveryFreeCrystalOfTheTargetsColourAndTheSlowMotionBombSlowsTimeOnAClick()
	{
		StartGame();
		Do("click WorldCanvas/ColourBombSlot/PlusButton", "click WorldCanvas/SloMoSlot/PlusButton");
		// A free crystal of a colour that a crystal under rock has too.
		Crystal target = Board.First(c => c.rockLevel == 0 && Board.Any(r => r.rockLevel > 0 && r.color == c.color));
		List<Crystal> same = Board.Where(c => c.color == target.color).ToList();

		Do(MouseOn(Manager.inventory[1].items[0]), "down", MouseOn(target), "wait 0.1", "up");
		Assert.All(same, c => Assert.Equal(c.rockLevel == 0, c.destroyed));
		Do(MouseOn(Manager.inventory[2].items[0]), "down", "up");
		Assert.Equal(Manager.slowMotionTimeScale, Time.timeScale);
		Assert.Single(Manager.timers);
		Manager.GameOver();
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ACrystalRestingAgainstTheTopEndsTheGameWithTheFinalScore()
	{
		StartGame();
		Drag(ChainOfThree());
		// Each new row pushes the board up a hexagon, until its top row meets the top.
		Assert.True(EngineLoop.RunUntil(() => Manager.gameOver, 90));
		Assert.True(Manager.GetScore() >= 50);
		Assert.Equal("Final score: " + Manager.GetScore(), Text("WorldCanvas/FinalScore"));
		Assert.Contains(Board, c => c.causedGameOver && c.IsConnectedToTheGround());
		Seconds(2.5f);
		Assert.Equal(GameBase.InternalState.GameOver, GameBase.Instance.GetCurrentState());
		Assert.Empty(EngineLoop.Exceptions);
	}

	static JsonData LevelsFile() { return JsonMapper.ToObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "CrystalCrushLevels.txt"))); }

	[Fact]
	public void TheEditorSavesALevelAsNewInTheLevelsFileAndLoadsItBack()
	{
		MCP.isDebug = true;
		StartGame();
		Do("click Enter Editor", "wait 0.1");
		Assert.Equal(1, LevelsFile().Count);
		Do("click Rocks", "click Save as new level (#1)", "wait 0.1");
		Assert.Equal(2, LevelsFile().Count);
		Assert.False((bool)LevelsFile()[1]["rocksEnabled"]);

		Do("click 0", "wait 0.1");
		Assert.True(Manager.rocksEnabled);
		Do("click 1", "wait 0.1");
		Assert.False(Manager.rocksEnabled);
		Do("click Score", "click Replace this level (#1)", "wait 0.1");
		Assert.False((bool)LevelsFile()[1]["scoreEnabled"]);
		Do("click Delete level #1", "wait 0.1");
		Assert.Equal(1, LevelsFile().Count);
		Assert.Equal(0, Manager.currentLevelNumber);
	}
}
