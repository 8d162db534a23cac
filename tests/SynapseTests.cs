/*
 * Tests for the Synapse game that play it through the player and the in-process server set up by
 * PlayerSession. StartLevel records earlier levels as completed, then opens the game from the
 * menu. Move and ClickBesideSpark send input and run the engine loop until the controller's
 * neuronMovement is zero, which marks the end of a slide. The assertions then read the controller
 * and grid directly, and read the private move counter by reflection. The editor test sets
 * MCP.isDebug and clears it in a finally block, so a failing assertion does not leave it set for
 * later tests.
 */
using System.IO;
using Games.Synapse;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Synapse ("Temple of Gems"): the spark slides over the grid of gridScript to the exit.</summary>
public class SynapseTests : PlayerSession
{
	/// <summary>
	/// Looked up on every use, so it always reads the controller of the scene that is loaded now.
	/// </summary>
	static controllerScript Controller { get { return Camera.main.GetComponent<controllerScript>(); } }
	static gridScript Grid { get { return Object("Plane").GetComponent<gridScript>(); } }

	/// <summary>Opens level n from the menu, the levels before it counted as done.</summary>
	void StartLevel(int n)
	{
		// For n = 10 this stores 9; it has to be set before the game opens.
		PlayerPrefs.SetInt("LevelsCompleted_synapse_0", n - 1);
		OpenGame("Temple of Gems", "Synapse");
		Do("click Level~" + n, "wait 0.5");
	}

	void Move(string key)
	{
		Do("key " + key);
		// The result of the wait is not checked here; the assertions that follow in each test read
		// the spark's position.
		EngineLoop.RunUntil(() => Controller.neuronMovement == Vector2.zero, 5);
	}

	void ClickBesideSpark(float dx, float dy)
	{
		// The offset is added to the spark's screen point; (0, 200) points straight above it.
		Vector2 at = Grid.GetNeuronPosition() + new Vector2(dx, dy);
		Do(Mouse(at), "down", "up");
		EngineLoop.RunUntil(() => Controller.neuronMovement == Vector2.zero, 5);
	}

	static int Moves()
	{
		// Reads the controller's private int field "moves"; renaming the field or changing its
		// type makes this throw.
		return (int)typeof(controllerScript).GetField("moves", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Controller);
	}

	[Fact]
	public void TheKeyOpensTheDoorAndTheExitCompletesTheLevelInItsMoves()
	{
		StartLevel(1);
		EndPos door = (EndPos)Grid.getGridCell(Grid.endPosition);
		// The door at the exit stays closed while the key remains on the grid.
		Assert.False(door.IsCrossable(Grid.endPosition, Vector2.up));
		Move("RightArrow");
		Assert.Equal(new Vector2(4, 0), Controller.neuronPosition);
		// Collecting the key at (4, 0) empties that square.
		Assert.Null(Grid.getGridCell(new Vector2(4, 0)));
		// The door opens only after a short wait, so the check comes after it.
		Do("wait 0.1");
		Assert.True(door.IsCrossable(Grid.endPosition, Vector2.up));
		Move("UpArrow");
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 3));
		Assert.Equal("Level complete", Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(Grid.minimumMoves, Moves());
		// One move right and one move up, which equals the level's stored minimum.
		Assert.Equal(2, Moves());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void StartedAloneAClickBesideTheSparkSlidesItUntilABlockerStopsIt()
	{
		PlayerPrefs.SetInt("LevelsCompleted_synapse_0", 1);
		StartAlone("Synapse");
		// After StartAlone the instructions are on screen, and their Play button leads to the
		// level select.
		Do("click InstructionCanvas/PlayButton", "click Level~2", "wait 0.5");
		// Level 2: a blocker stands at (0, 2), above the start.
		ClickBesideSpark(0, 200);
		Assert.Equal(new Vector2(0, 1), Controller.neuronPosition);
		// The small 10-pixel vertical offset still counts as a rightward click, so the spark
		// slides to (5, 1).
		ClickBesideSpark(200, 10);
		Assert.Equal(new Vector2(5, 1), Controller.neuronPosition);
		// A tap near the screen's edge is no move.
		Do("mouse 30 500", "down", "up", "wait 0.5");
		Assert.Equal(new Vector2(5, 1), Controller.neuronPosition);
		Assert.Equal(2, Moves());
	}

	[Fact]
	public void OnlyAReversalTurnsTheSlidingSparkAndCountsAsAMove()
	{
		StartLevel(1);
		// Both keys are sent before the slide ends; the UpArrow pressed mid-slide is ignored.
		Do("key RightArrow", "key UpArrow");
		Assert.Equal(Vector2.right, Controller.neuronMovement);
		Do("key LeftArrow");
		Assert.Equal(-Vector2.right, Controller.neuronMovement);
		EngineLoop.RunUntil(() => Controller.neuronMovement == Vector2.zero, 5);
		Assert.Equal(Vector2.zero, Controller.neuronPosition);
		// The RightArrow and the reversal count as moves, but the ignored UpArrow does not.
		Assert.Equal(2, Moves());
	}

	[Fact]
	public void DeflectorsTurnTheSparkAndTheirBacksStopIt()
	{
		StartLevel(3);
		// Level 3: a deflector open north and west at (4, 0), one open south and west at (4, 4).
		Do("key RightArrow");
		// Moving right, the spark reaches the deflector at (4, 0) and is sent upward.
		Assert.True(EngineLoop.RunUntil(() => Controller.neuronMovement == Vector2.up, 2));
		Assert.Equal(new Vector2(4, 0), Controller.neuronPosition);
		Assert.True(EngineLoop.RunUntil(() => Controller.neuronMovement == -Vector2.right, 2));
		Assert.Equal(new Vector2(4, 4), Controller.neuronPosition);
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 3));
		Assert.Equal(new Vector2(0, 4), Controller.neuronPosition);

		Deflector deflector = (Deflector)Grid.getGridCell(new Vector2(4, 0));
		// Of the three directions tested, only -Vector2.up can cross this deflector.
		Assert.False(deflector.IsCrossable(deflector.position, -Vector2.right));
		Assert.False(deflector.IsCrossable(deflector.position, Vector2.up));
		Assert.True(deflector.IsCrossable(deflector.position, -Vector2.up));
	}

	[Fact]
	public void ATeleportMovesTheSparkToItsTwin()
	{
		StartLevel(5);
		// Level 5: the spark starts at (1, 4); the green teleports are at (5, 4) and (1, 2).
		Do("key RightArrow");
		// Entering the teleport at (5, 4) puts the spark on its twin at (1, 2), and it keeps
		// moving right.
		Assert.True(EngineLoop.RunUntil(() => Controller.neuronPosition == new Vector2(1, 2), 2));
		Assert.Equal(Vector2.right, Controller.neuronMovement);
		EngineLoop.RunUntil(() => Controller.neuronMovement == Vector2.zero, 5);
		Assert.Equal(new Vector2(5, 2), Controller.neuronPosition);
		Assert.True(Object("TeleportParticle(Clone)").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void ARotatingDeflectorTurnsEachSecondPastFacingsOpenToABlockerAndBendsTheSpark()
	{
		StartLevel(10);
		// Level 10: the rotating deflector at (3, 3) turns anticlockwise from nw; a blocker stands east of it.
		RotatingDeflector rotating = (RotatingDeflector)Grid.getGridCell(new Vector2(3, 3));
		Assert.Equal(RotatingDeflector.facingDirection.nw, rotating.direction);
		// Each change of facing must come within 1.5 seconds: nw, then sw, then nw again.
		Assert.True(EngineLoop.RunUntil(() => rotating.direction == RotatingDeflector.facingDirection.sw, 1.5f));
		Assert.True(EngineLoop.RunUntil(() => rotating.direction == RotatingDeflector.facingDirection.nw, 1.5f));
		Assert.True(EngineLoop.RunUntil(() => rotating.direction == RotatingDeflector.facingDirection.sw, 1.5f));
		Move("RightArrow");
		Assert.Equal(new Vector2(3, 0), Controller.neuronPosition);
	}

	[Fact]
	public void InTheEditorPiecesPlacedAndSavedLoadBackAsALevel()
	{
		MCP.isDebug = true;
		try
		{
			OpenGame("Temple of Gems", "Synapse");
			GUI.ClickNext("Level editor");
			Do("wait 0.1", "click Level~1", "wait 0.5");
			Assert.True(Controller.editor);
			Assert.Equal("2", Controller.minimumMovesString);

			// The mouse is left over (2, 2), and the right-button press below acts on that square.
			PlaceAt(controllerScript.CellType.Blocker, 2, 2);
			// Holding the right button over the square clears it, and a blocker goes back on it.
			Input.SetMouseButton(1, true);
			Do("wait 0.1");
			Input.SetMouseButton(1, false);
			Assert.Null(Grid.getGridCell(new Vector2(2, 2)));
			PlaceAt(controllerScript.CellType.Blocker, 2, 2);
			PlaceAt(controllerScript.CellType.Blocker, 1, 3);
			PlaceAt(controllerScript.CellType.StartPos, 1, 1);
			PlaceAt(controllerScript.CellType.Teleport, 1, 3);
			PlaceAt(controllerScript.CellType.Teleport, 3, 3);
			// Placing the second teleport links the pair: (3, 3) now targets (1, 3).
			Assert.Equal(new Vector2(1, 3), ((Teleport)Grid.getGridCell(new Vector2(3, 3))).target);
			GUI.TypeNext("2", "5");
			Do("wait 0.1");
			GUI.ClickNext("Save level 1");
			Do("wait 0.1");
			GUI.ClickNext("Load level 1");
			Do("wait 0.5");

			Assert.IsType<Blocker>(Grid.getGridCell(new Vector2(2, 2)));
			Assert.Equal(new Vector2(3, 3), ((Teleport)Grid.getGridCell(new Vector2(1, 3))).target);
			Assert.Equal(5, Grid.minimumMoves);
			string saved = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/Games/Synapse/Levels.txt"));
			// The cells are saved in order of x, then y, and the header line ends with the typed
			// 5. The teleport at (1, 3) has replaced the blocker placed there.
			Assert.StartsWith("5 5 5 4\nStartPos 1 1\nTeleport 1 3 green 3 3\nBlocker 2 2\nTeleport 3 3 green 1 3\nKey 4 0\nEndPos 4 4\n\n", saved);

			int levels = Controller.GetNumberOfLevels();
			GUI.ClickNext("Save as new level " + (levels + 1));
			Do("wait 0.1");
			Assert.Equal(levels + 1, Controller.GetNumberOfLevels());
			// After the save, the current level is the new last one, so it is counted from zero:
			// the index equals the old count.
			Assert.Equal(levels, Controller.GetLevelNumber());
			Assert.Empty(EngineLoop.Exceptions);
		}
		finally
		{
			// Cleared here so later tests start with debug off.
			MCP.isDebug = false;
		}
	}

	void PlaceAt(controllerScript.CellType type, int x, int y)
	{
		GUI.ClickNext("Place " + type);
		Do("wait 0.1");
		// Every ClickAble is scanned, and the one at (x, y) is clicked at the screen projection of
		// its world position.
		foreach (ClickAble square in UnityEngine.Object.FindObjectsOfType<ClickAble>())
		{
			if (square.position == new Vector2(x, y))
			{
				Input.mousePosition = Camera.main.WorldToScreenPoint(square.transform.position);
				Do("down", "up");
			}
		}
	}
}
