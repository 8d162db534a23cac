/*
 * Draws loops in InsAndOuts by moving a scripted mouse over corner nodes with the button held. It
 * then checks the grid's path, each node's section shape and the static game-manager flags. Node
 * and Grid find objects by scene path, and Over projects a node's world position to a screen point
 * for the mouse command. Drag therefore means: press over the first node, move over each of the
 * rest, release. The library tests start the game alone in debug mode to load, save, delete and
 * edit levels, and NewRun shows which changes outlast a run.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>InsAndOuts (Tropical Crush): drawing the loop over the corner nodes, its rules, its level library and editor.</summary>
public class InsAndOutsTests : PlayerSession
{
	// Level 1 (3x2): "in" fruit on tiles (0,0) and (1,0), "out" fruit on (2,0) and (1,1).
	static readonly string[] levelOneLoop = { "0,0", "1,0", "2,0", "2,1", "1,1", "0,1", "0,0" };
	public override void Dispose()
	{
		// The game's flags are static: they would carry into the next run in this process.
		InsAndOutsGameManager.paused = InsAndOutsGameManager.editorMode = InsAndOutsGameManager.levelComplete = InsAndOutsGameManager.mouseDown = false;
		base.Dispose();
	}

	void StartLevelOne()
	{
		OpenGame("Tropical Crush", "InsAndOuts");
		// The 1.2 wait lets the level come up before readyForInput is checked.
		Do("click Level~1", "wait 1.2");
		Assert.True(Grid().readyForInput);
	}

	/// <summary>Starts the game alone, with the debug tools, and opens its level library.</summary>
	void OpenLibrary()
	{
		// The flag is set before StartAlone, so the scene starts with the library button present.
		MCP.isDebug = true;
		StartAlone("InsAndOuts");
		Do("click LevelLibraryButton");
	}

	static InsAndOutsPath Node(string at) { return Object("path/Path " + at).GetComponent<InsAndOutsPath>(); }
	static InsAndOutsGrid Grid() { return Object("path/Path 0,0").GetComponentInParent<InsAndOutsGrid>(); }
	/// <summary>
	/// Gives the path in drawing order as "x,y", the same form the node object names use.
	/// </summary>
	static string[] PathNodes() { return Grid().path.Select(p => p.xpos + "," + p.ypos).ToArray(); }

	void Over(string node)
	{
		// Projecting through the main camera puts the mouse on the node whatever the screen size.
		Do(Mouse(Camera.main.WorldToScreenPoint(Node(node).transform.position)));
	}

	void Drag(params string[] nodes)
	{
		Over(nodes[0]);
		Do("down");
		foreach (string n in nodes.Skip(1)) Over(n);
		Do("up");
	}

	[Fact]
	public void HoldingTheButtonOverCornerNodesDrawsStepsBackAndClosingTheRightLoopCompletesTheLevel()
	{
		StartLevelOne();
		Over("0,0");
		Do("down");
		Over("1,0");
		Over("2,0");
		Assert.Equal(new[] { "0,0", "1,0", "2,0" }, PathNodes());
		Assert.Equal(InsAndOutsPath.Section.horizontal, Node("1,0").sectionType);
		Over("1,0");
		// Moving back onto the node before the head removes the head: three nodes become two, and
		// (2,0) loses its shape.
		Assert.Equal(new[] { "0,0", "1,0" }, PathNodes());
		Assert.Equal(InsAndOutsPath.Section.none, Node("2,0").sectionType);

		foreach (string n in levelOneLoop.Skip(2)) Over(n);
		Do("up");
		// Seven moves give six nodes. Returning to the first node closes the loop without adding
		// it again, and (0,0) takes the bottom-left corner shape.
		Assert.Equal(6, PathNodes().Length);
		Assert.Equal(InsAndOutsPath.Section.BLCorner, Node("0,0").sectionType);
		Assert.True(InsAndOutsGameManager.levelComplete);
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 5));
		Assert.Equal("Level complete", Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text);

		Do("click GameOverCanvas/NextButton", "wait 1.2");
		Assert.NotNull(Object("Level 2/path/Path 0,0"));
		Assert.False(InsAndOutsGameManager.levelComplete);
	}

	[Fact]
	public void AWrongLoopShowsTheToastAndClears()
	{
		StartLevelOne();
		// This loop round tile (2,0) encloses an "out" fruit, so it is wrong. The path clears at
		// once, and the toast is read after half a second.
		Drag("2,0", "3,0", "3,1", "2,1", "2,0");
		Assert.Empty(PathNodes());
		Assert.Equal(InsAndOutsPath.Section.none, Node("3,1").sectionType);
		Assert.False(InsAndOutsGameManager.levelComplete);
		Do("wait 0.5");
		Assert.Equal(MCP.Text("tropical_crush_toast_message_text01"), Object("ToastObject/ToastMessage(Clone)/Text").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
	}

	[Fact]
	public void SpaceOrAPressOffTheBoardClearsThePath()
	{
		StartLevelOne();
		Drag("0,0", "1,0", "1,1");
		Do("key Space");
		Assert.Empty(PathNodes());
		Assert.Equal(InsAndOutsPath.Section.none, Node("1,0").sectionType);

		Drag("0,0", "1,0");
		// A press at screen point (10, 10), off the board, also clears the path.
		Do("mouse 10 10", "down", "up");
		Assert.Empty(PathNodes());

		// A jump back onto the first node from a head that is not beside it closes no loop.
		Drag("0,0", "1,0", "2,0", "2,1", "0,0");
		// The path keeps its four nodes. Unlike a diagonal step onto another node, this move
		// leaves the path as it was.
		Assert.Equal(4, PathNodes().Length);
	}

	[Fact]
	public void TheLevelLibraryListsTheLevelsAndLoadsTheOneChosen()
	{
		OpenLibrary();
		Assert.True(InsAndOutsGameManager.paused);
		// The library holds 30 levels, each labelled with its name and then width x height.
		Assert.Equal(30, Object("LevelLibrary/Content").transform.childCount);
		Assert.Equal("Level 3 ( 4x3 )", Object("Content/Level 3/Text").GetComponent<Text>().text);
		Do("click Content/Level 3", "click LoadButton", "wait 1.2");
		Assert.Null(Object("LevelSaveCanvas"));
		Assert.False(InsAndOutsGameManager.paused);
		Assert.Equal("Level 3", Grid().GetName());
		Assert.Equal(4, Grid().Width);
		// Twelve values, one for each tile of the 4x3 level.
		Assert.Equal(new[] { 0, 0, 0, -2, 0, 2, 0, -1, 0, 2, 0, 1 }, Grid().GetGridData());

		Drag("0,0", "1,0");
		Assert.Equal(new[] { "0,0", "1,0" }, PathNodes());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ALevelSavedUnderANewNameAndALevelDeletedStaySoWhenThePlayerStartsAgain()
	{
		// CopyResources comes before the save and the delete.
		CopyResources();
		OpenLibrary();
		Do("click Content/Level 3", "click LoadButton", "wait 1.2", "click LevelLibraryButton");
		Do("type LevelNameInput My Level", "click SaveButton", "click Content/Level 2", "click DeleteButton", "wait 0.1");
		Assert.NotNull(Object("Content/My Level"));
		Assert.Null(Object("Content/Level 2"));

		// NewRun restarts the player, so the list is read again. The count stays 30 because one
		// level was added and one removed.
		NewRun();
		OpenLibrary();
		Assert.Equal("My Level ( 4x3 )", Object("Content/My Level/Text").GetComponent<Text>().text);
		Assert.Null(Object("Content/Level 2"));
		Assert.Equal(30, Object("LevelLibrary/Content").transform.childCount);
	}

	[Fact]
	public void ANameThatExistsIsRefused()
	{
		OpenLibrary();
		Do("type LevelNameInput Level 3", "click SaveButton");
		// A name already in the list is reported through the field's placeholder and adds nothing,
		// so 30 remain.
		Assert.Equal("Name already exists!", Object("LevelNameInput/Placeholder").GetComponent<Text>().text);
		Assert.Equal(30, Object("LevelLibrary/Content").transform.childCount);
	}

	[Fact]
	public void InTheEditorIOAndESetTheChosenTileAndCClearsThemAll()
	{
		OpenLibrary();
		Do("click EditorModeToggle", "click Content/Level 1", "click LoadButton", "wait 1.2");
		InsAndOutsTile tile = Object("blocks/Tile 1,1").GetComponent<InsAndOutsTile>();
		Do("click blocks/Tile 1,1", "key I");
		Assert.Equal(3, tile.GetTileValue());
		Do("key I");
		Assert.Equal(1, tile.GetTileValue());
		Do("key O");
		Assert.Equal(-2, tile.GetTileValue());
		Do("key E");
		Assert.Equal(0, tile.GetTileValue());
		// Only the chosen tile changed: (0,0) still holds its loaded 1.
		Assert.Equal(1, Object("blocks/Tile 0,0").GetComponent<InsAndOutsTile>().GetTileValue());
		Do("key C");
		Assert.All(Grid().GetGridData(), v => Assert.Equal(0, v));
	}

	[Fact]
	public void TheInsideOfAConcaveLoopIsFoundAndAJumpStartsANewPath()
	{
		StartAlone("InsAndOuts");
		Do("key Alpha2");
		InsAndOutsGrid grid = Grid();
		// Every tile in the 5x4 range is set to 0, then (0,1) and (2,1) to 1, so that only they
		// and (1,1) decide the result.
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 4; y++) grid.SetBlockTargetStatus(x, y, 0);
		grid.SetBlockTargetStatus(0, 1, 1);
		grid.SetBlockTargetStatus(2, 1, 1);

		// A diagonal step drops the path and starts again from the node reached.
		Over("0,0");
		Do("down");
		Over("1,0");
		Over("2,1");
		Assert.Equal(new[] { "2,1" }, PathNodes());
		Do("up");

		// A U round tiles (0,0), (1,0), (2,0), (0,1) and (2,1): the notch (1,1) lies outside.
		string[] u = { "0,0", "1,0", "2,0", "3,0", "3,1", "3,2", "2,2", "2,1", "1,1", "1,2", "0,2", "0,1", "0,0" };
		// With 2 on (1,1), outside the loop, the level fails and the path clears. With -2, the
		// value the O key gives, the same loop completes it.
		grid.SetBlockTargetStatus(1, 1, 2);
		Drag(u);
		Assert.Empty(PathNodes());
		Assert.False(InsAndOutsGameManager.levelComplete);

		grid.SetBlockTargetStatus(1, 1, -2);
		Drag(u);
		Assert.True(InsAndOutsGameManager.levelComplete);
		Do("wait 3");
		Assert.Empty(EngineLoop.Exceptions);
	}
}
