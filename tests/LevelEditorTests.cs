/*
 * Runs the HexConnect scene alone with its level editor. It checks grid sizing, dragging palette
 * tiles onto hexes, the palette filter and scrolling, shuffling, saving and loading levels, and
 * the file browser. Each test gets its own temporary folder holding a Pack subfolder with one
 * level file, plus a notes.md that is not a level; Dispose deletes the folder. Grid types a size
 * and applies it. Drag presses on one object's screen point, moves to another's and releases, so
 * tiles arrive the way a user's drag brings them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The HexConnect level editor and its file browser, in the HexConnect scene run alone.</summary>
public class LevelEditorTests : PlayerSession
{
	/// <summary>
	/// A new GUID per test instance keeps each test's folder apart from the others.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "hex-levels-" + Guid.NewGuid().ToString("N"));

	public LevelEditorTests()
	{
		Directory.CreateDirectory(Path.Combine(folder, "Pack"));
		// Rows are ended by '-' and a newline, and each hex is two numbers joined by '_'.
		File.WriteAllText(Path.Combine(folder, "Pack", "one.txt"), "2_0,3_0,4_0-\n3_120,4_60,1_240");
		File.WriteAllText(Path.Combine(folder, "notes.md"), "not a level");
		// A browser that an earlier test left open blocks the editor's input through this static.
		RotateHex.blockHexClick = false;
		player.Start("HexConnect", true);
		Do("wait 0.5");
	}

	public override void Dispose()
	{
		Directory.Delete(folder, true);
		base.Dispose();
	}

	/// <summary>
	/// levelObjects holds one list per grid row, each with one entry per hex across.
	/// </summary>
	static int Rows() { return HexConnect.GameManager.levelObjects.Count; }
	static ProcessHex Hex(string at) { return Object("HexConnect: " + at).GetComponent<ProcessHex>(); }

	void Grid(int width, int height)
	{
		Do("type WidthInput " + width, "type HeightInput " + height, "click ApplyButton", "wait 0.2");
	}

	/// <summary>Presses on a palette tile, drags to a grid hex and lets go, as a user's drag does.</summary>
	void Drag(string tile, string hex)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(Object(tile).transform.position);
		Vector3 to = Camera.main.WorldToScreenPoint(Object(hex).transform.position);
		Do(Mouse(from), "down", Mouse(to), "up", "wait 0.1");
	}

	[Fact]
	public void TheSizeRebuildsTheGridAndASizeUnderTwoIsRefused()
	{
		Grid(4, 3);
		Assert.Equal(3, Rows());
		Assert.Equal(4, HexConnect.GameManager.levelObjects[0].Count);
		Grid(1, 3);
		Assert.True(Object("ErrorPanel").activeSelf);
		// The refused width of 1 leaves the 3 rows from before.
		Assert.Equal(3, Rows());
	}

	[Fact]
	public void APaletteTileDraggedOntoTheGridGivesItsTypeAndTheFilterShowsTilesByEdges()
	{
		Grid(3, 2);
		// A press and release on a hex with no tile held leaves it as it was.
		Do(Mouse(Camera.main.WorldToScreenPoint(Object("HexConnect: 0, 0").transform.position)), "down", "up");
		Drag("Palette/Viewport/Content/Hex02", "HexConnect: 1, 0");
		// Palette tile Hex02 gives type 3, one above the number in its name. The untouched hex
		// keeps type 1.
		Assert.Equal(3, Hex("1, 0").hexType);
		Assert.Equal(1, Hex("0, 0").hexType);

		Do("click Filter3", "wait 0.1");
		string[] shown = Object("Palette/Viewport/Content").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
		// Filter3 leaves the blank tile and Hex07 to Hex16 shown: Range(7, 10) gives 7 through 16,
		// each written with two digits.
		Assert.Equal(new[] { "HexBlank" }.Concat(Enumerable.Range(7, 10).Select(i => "Hex" + i.ToString("d2"))), shown);
	}

	[Fact]
	public void TabMovesFromTheWidthFieldToTheHeightField()
	{
		Do("click WidthInput", "key Tab");
		Assert.True(Object("HeightInput").GetComponent<InputField>().isFocused);
		Assert.False(Object("WidthInput").GetComponent<InputField>().isFocused);
	}

	[Fact]
	public void ADragOverThePaletteBringsATileFromBelowThatIsThenDraggedOntoAHex()
	{
		Grid(3, 2);
		Drag("Palette/Viewport/Content/Hex00", "HexConnect: 0, 0");
		// Up by 400 pixels, in the palette's margin beside its tiles.
		Rect palette = EngineLoop.ScreenRect((RectTransform)Object("Palette").transform);
		Do(Mouse(new Vector2(palette.xMin + 8, palette.yMin + 50)), "down", Mouse(new Vector2(palette.xMin + 8, palette.yMin + 450)), "up", "wait 0.5");
		// The scroll must have brought Hex04 inside the palette's screen rectangle, so the next
		// drag can start on it.
		Assert.True(palette.Contains(Camera.main.WorldToScreenPoint(Object("Palette/Viewport/Content/Hex04").transform.position)));
		Drag("Palette/Viewport/Content/Hex04", "HexConnect: 1, 0");
		// Hex04 gives type 5, again one above its number.
		Assert.Equal(5, Hex("1, 0").hexType);
	}

	[Fact]
	public void TheFileBrowsersEntriesComeOntoTheScreen()
	{
		Do("click LoadButton", "wait 1");
		Rect view = EngineLoop.ScreenRect((RectTransform)Object("FolderScrollArea").transform);
		// The first file button's centre must lie on screen inside the scroll area's rectangle.
		Assert.True(view.Contains(EngineLoop.ScreenRect((RectTransform)Object("FileButton(Clone)").transform).center));
	}

	[Fact]
	public void ShuffleTurnsTheTilesAndSaveWritesALevelThatLoadsBack()
	{
		Grid(3, 2);
		// A fixed seed makes the shuffle repeat between runs. At least one turn must come out
		// non-zero.
		UnityEngine.Random.InitState(7);
		Do("click ShuffleButton", "wait 0.1");
		float[] turns = HexConnect.GameManager.levelObjects.SelectMany(r => r).Select(h => h.GetComponent<RotateHex>().currentRot).ToArray();
		Assert.Contains(turns, r => r != 0);

		Do("click SaveButton", "type FolderInput " + Path.Combine(folder, "New"), "type FileNameInput made", "click SaveLevelButton", "wait 0.1");
		string saved = File.ReadAllText(Path.Combine(folder, "New", "made.txt"));
		// Each of the 2 rows holds 3 entries of "1_" plus the hex's turn, joined by commas, and
		// rows are joined by ",-" and a newline. So turns 60, 0, 120 give "1_60,1_0,1_120,-".
		Assert.Equal(string.Join(",-\n", Enumerable.Range(0, 2).Select(y => string.Join(",", Enumerable.Range(0, 3).Select(x => "1_" + turns[y * 3 + x])))), saved);
		// The save panel must be gone once the level is written.
		Assert.False(Object("SavePanel") != null);

		Grid(2, 2);
		Do("click LoadButton", "wait 0.1");
		var browser = Object("FileBrowser").GetComponent<FileBrowser>();
		// The browser is pointed at the new folder and refreshed here, so its single file button
		// is made.txt.
		browser.currentFilePath = Path.Combine(folder, "New");
		browser.RefreshFileList();
		Do("wait 0.1", "click FileButton(Clone)", "wait 0.2");
		// Loading replaces the 2x2 grid with the saved 2 rows of 3.
		Assert.Equal(2, Rows());
		Assert.Equal(3, HexConnect.GameManager.levelObjects[0].Count);
	}

	[Fact]
	public void TheFileBrowserListsFoldersAndLevelsGoesUpAndIntoFoldersAndSelectsAFolder()
	{
		Do("click SaveButton", "click BrowseButton", "wait 0.1");
		var browser = Object("FileBrowser").GetComponent<FileBrowser>();
		browser.currentFilePath = Path.Combine(folder, "Pack");
		browser.RefreshFileList();
		Do("wait 0.1");
		Assert.Equal("one.txt", Object("FileButton(Clone)/Name").GetComponent<TMPro.TextMeshProUGUI>().text);
		Do("click UpButton", "wait 0.1");
		Assert.Equal("Pack", Object("FolderButton(Clone)/Name").GetComponent<TMPro.TextMeshProUGUI>().text);
		// Up shows the temporary folder, which lists Pack as a folder and has no file button, so
		// notes.md is not offered as a level.
		Assert.Null(Object("FileButton(Clone)"));
		Do("click FolderButton(Clone)", "wait 0.1", "click SelectButton", "wait 0.1");
		// Selecting a folder writes its path into FolderInput and closes the browser.
		Assert.Equal(Path.Combine(folder, "Pack"), Object("FolderInput").GetComponent<InputField>().text);
		Assert.False(Object("FileBrowser") != null);
	}
}
