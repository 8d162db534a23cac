/*
 * Builds the HexConnect scene: a main camera, a canvas rendered through it, and GameManager and
 * GenerateLevel side by side on the camera, both given that canvas. GenerateLevel gets the hex
 * prefab and its parent; GameManager gets the robot, its sprites, the rotation toggle and the
 * toast prefab loaded by path. LevelEditor then adds an editor panel to the same canvas, with its
 * palette, filter buttons, size fields, save and error panels and a file browser. The BlockPairs,
 * BrainBlocks and HoneycombHex builders also use MainCamera and change its size afterwards.
 * Relative turns the level folder into a path relative to the working folder.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scene HexConnect and its hex prefab.</summary>
public static partial class Scenes
{
	/// <summary>A hex: its image, its topper with an icon, and a collider that takes the click.</summary>
	static GameObject HexPrefab()
	{
		// The root image is made fully transparent with Color.clear, so only the HexImage, topper
		// and icon children draw.
		GameObject hex = Make.Image("Hex", null, 0, 0, 100, 88).gameObject;
		hex.GetComponent<Image>().color = Color.clear;
		hex.tag = "Player";
		Make.Image("HexImage", hex.transform, 0, 0, 100, 88);
		Image topper = Make.Image("Topper", hex.transform, 0, 0, 50, 50);
		Make.Image("Icon", topper.transform, 0, 0, 40, 40);
		// The topper and its icon start inactive.
		topper.gameObject.SetActive(false);
		hex.AddComponent<ProcessHex>();
		hex.AddComponent<RotateHex>();
		// The collider matches the image's 100 by 88 rect in canvas units.
		hex.AddComponent<BoxCollider2D>().size = new Vector2(100, 88);
		return hex;
	}

	/// <summary>An orthographic main camera that sees canvas pixels as world units at the window's size.</summary>
	static GameObject MainCamera()
	{
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		go.transform.position = new Vector3(0, 0, -10);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		// Half the screen height, read once at build time. A window 1080 pixels high gives 540, so
		// the view is 1080 units tall, one unit per pixel.
		cam.orthographicSize = Screen.height / 2f;
		return go;
	}

	static GameObject CameraCanvas(Camera cam)
	{
		GameObject canvas = Make.Canvas("Canvas");
		canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvas.GetComponent<Canvas>().worldCamera = cam;
		return canvas;
	}

	[Scene("HexConnect")]
	static void HexConnectScene()
	{
		GameObject camera = MainCamera();
		GameObject canvas = CameraCanvas(camera.GetComponent<Camera>());
		// Both components sit on the camera object and receive the same canvas.
		var manager = camera.AddComponent<HexConnect.GameManager>();
		var generate = camera.AddComponent<HexConnect.GenerateLevel>();
		manager.localCanvas = canvas;
		manager.backgroundObj = Make.Image("Background", canvas.transform, 0, 0, 1024, 576).gameObject;
		generate.localCanvas = canvas;
		generate.hexParent = Make.Panel("HexParent", canvas.transform, 0, 0, 1200, 800);
		generate.hexPrefab = EngineLoop.CreatePrefab(HexPrefab);
		manager.robotObj = Make.Image("Robot", canvas.transform, -400, -200, 150, 150);
		manager.sadRobot = Resources.Load<Sprite>("Games/HexConnect/robotSad");
		manager.happyRobot = Resources.Load<Sprite>("Games/HexConnect/robotHappy");
		manager.happyRobotLightOff = Resources.Load<Sprite>("Games/HexConnect/robotHappyLightOff");
		// Three frames, in order: light off, light on, light off.
		manager.robotEndAnimSprites = new[] { manager.happyRobotLightOff, manager.happyRobot, manager.happyRobotLightOff };
		// Make.Button returns a Button; its transform is cast to RectTransform for the manager's
		// field.
		manager.toggleRotDirButton = (RectTransform)Make.Button("RotateDirectionButton", canvas.transform, manager.ToggleRotDir, null, 400, -200, 100, 100).transform;
		// The path is the one on Toast's Prefab attribute in the GameBase builders.
		manager.toastMessagePrefab = Resources.Load<GameObject>("Prefabs/GUI Elements/ToastMessage");
		// The editor is built last, so it is the canvas's latest child and draws over the game's
		// UI.
		LevelEditor(canvas);
	}

	/// <summary>A palette tile of the level editor: an image with a collider that the editor's query finds.</summary>
	static GameObject EditorHexPrefab()
	{
		GameObject tile = Make.Image("EditorHex", null, 0, 0, 100, 88).gameObject;
		tile.AddComponent<BoxCollider2D>().size = new Vector2(100, 88);
		tile.AddComponent<LE_HexType>();
		return tile;
	}

	static InputField EditorField(string name, Transform parent, float x, float y)
	{
		// The legacy InputField goes on a 200 by 40 image, with a 190 by 36 text child as its text
		// component.
		InputField field = Make.Image(name, parent, x, y, 200, 40).gameObject.AddComponent<InputField>();
		field.textComponent = Make.Add<Text>("Text", field.transform, 0, 0, 190, 36);
		return field;
	}

	/// <summary>A file-browser entry: an icon, then its name.</summary>
	static GameObject BrowserEntry(string name)
	{
		Button entry = Make.Button(name, null, null, null, 0, 0, 600, 40);
		Make.Image("Icon", entry.transform, -280, 0, 30, 30);
		Make.Text("Name", entry.transform, "", 0, 0, 500);
		return entry.gameObject;
	}

	/// <summary>The level editor, which stays only when the game runs alone, and its file browser.</summary>
	static void LevelEditor(GameObject canvas)
	{
		// The editor panel has the same 1024 by 576 size as the game's background. e is its
		// transform and the parent of most controls below.
		var editor = Make.Panel("LevelEditor", canvas.transform, 0, 0, 1024, 576).AddComponent<LE_HexController>();
		Transform e = editor.transform;
		editor.localCanvas = canvas;
		editor.hexPrefab = EngineLoop.CreatePrefab(EditorHexPrefab);
		// At x -430 and 140 wide, the palette covers x -500 to -360 of the 1024-wide panel, near
		// its left edge.
		editor.editorScroll = Make.Add<ScrollRect>("Palette", e, -430, 0, 140, 560);
		// The viewport's image takes the drags that scroll the palette; the content hangs from its top left.
		editor.editorScroll.viewport = Make.Image("Viewport", editor.editorScroll.transform, 0, 0, 140, 560).rectTransform;
		// (-70, 280) is half the viewport's width and height, which is its top left corner.
		editor.editorScroll.content = (RectTransform)Make.Panel("Content", editor.editorScroll.viewport, -70, 280, 140, 560).transform;
		editor.editorScroll.content.pivot = new Vector2(0, 1);
		// Seven filter buttons, for 0 through 6 inclusive, at x -300 to 0 in steps of 50.
		for (int edges = 0; edges <= 6; edges++)
		{
			// All lambdas in a for loop share the loop's variable. Without this copy, every button
			// would pass 7, the value left after the loop.
			int n = edges;
			Make.Button("Filter" + edges, e, () => editor.FilterHexSelection(n), edges.ToString(), -300 + edges * 50, 260, 40, 40);
		}
		editor.widthInputField = EditorField("WidthInput", e, 250, 250);
		editor.heightInputField = EditorField("HeightInput", e, 250, 200);
		Make.Button("ApplyButton", e, editor.ApplyWidthHeight, "Apply", 420, 225, 100, 40);
		Make.Button("ShuffleButton", e, editor.ShuffleRotation, "Shuffle", 420, 150, 100, 40);
		// Save and Load open their panels with true; the save panel's Cancel passes false.
		Make.Button("SaveButton", e, () => editor.OpenSavePanel(true), "Save", 420, 100, 100, 40);
		Make.Button("LoadButton", e, () => editor.OpenLoadPanel(true), "Load", 420, 50, 100, 40);
		editor.shadowImageObj = Make.Image("ShadowImage", e, 0, 0, 100, 88).gameObject;

		editor.errorPanel = Make.Panel("ErrorPanel", e, 0, 0, 500, 200, false);
		// The error text sits 40 above the panel's centre and its OK button 60 below.
		editor.errorTextObj = Make.Text("ErrorText", editor.errorPanel.transform, "", 0, 40, 480);
		Make.Button("CloseButton", editor.errorPanel.transform, editor.CloseErrorPopup, "OK", 0, -60);

		editor.savePanel = Make.Panel("SavePanel", e, 0, 0, 600, 300, false);
		// The folder field has a Browse button beside it; the file name field and the Save and
		// Cancel buttons follow below.
		editor.saveFolderInputField = EditorField("FolderInput", editor.savePanel.transform, -50, 80);
		Make.Button("BrowseButton", editor.savePanel.transform, editor.OpenSaveFileBrowser, "Browse", 200, 80, 100, 40);
		editor.saveFilepathInputField = EditorField("FileNameInput", editor.savePanel.transform, -50, 20);
		Make.Button("SaveLevelButton", editor.savePanel.transform, editor.SaveLevel, "Save", -100, -80, 150, 50);
		Make.Button("CancelButton", editor.savePanel.transform, () => editor.OpenSavePanel(false), "Cancel", 100, -80, 150, 50);

		GameObject browserRoot = Make.Panel("FileBrowser", e, 0, 0, 900, 560, false);
		var browser = browserRoot.AddComponent<FileBrowser>();
		editor.fileBrowser = browserRoot;
		// The browser's localCanvas points at its own root panel, while mainCanvas and leParent
		// point back at the scene canvas and the editor.
		browser.localCanvas = browserRoot;
		browser.mainCanvas = canvas;
		browser.leParent = editor.gameObject;
		browser.currentPathObject = Make.Add<Text>("Path", browserRoot.transform, 0, 250, 800, 40).gameObject;
		var area = Make.Add<ScrollRect>("FolderScrollArea", browserRoot.transform, 0, 0, 800, 400);
		area.viewport = (RectTransform)Make.Panel("Viewport", area.transform, 0, 0, 800, 400).transform;
		// (-400, 200) is the viewport's top left corner, as in the palette.
		area.content = (RectTransform)Make.Panel("Content", area.viewport, -400, 200, 800, 400).transform;
		area.content.pivot = new Vector2(0, 1);
		// The horizontal bar sits 10 below the area's bottom edge at -200, and the vertical bar 10
		// right of its right edge at 400.
		area.horizontalScrollbar = Make.Add<Scrollbar>("HorizontalScrollbar", area.transform, 0, -210, 800, 20);
		area.verticalScrollbar = Make.Add<Scrollbar>("VerticalScrollbar", area.transform, 410, 0, 20, 400);
		browser.folderScrollArea = area.gameObject;
		browser.noFilesFoundLabel = Make.Text("NoFilesFound", browserRoot.transform, "No files found", 0, 0).gameObject;
		Make.Button("UpButton", browserRoot.transform, browser.GoUpFolder, "Up", -350, 250, 80, 40);
		browser.selectButton = Make.Button("SelectButton", browserRoot.transform, browser.SelectFolder, "Select", 200, -250, 150, 40).gameObject;
		Make.Button("CloseButton", browserRoot.transform, browser.Close, "Close", 350, -250, 150, 40);
		// Folder entries and file entries come from the same builder and differ only by name.
		browser.folderButtonPrefab = EngineLoop.CreatePrefab(() => BrowserEntry("FolderButton"));
		browser.fileButtonPrefab = EngineLoop.CreatePrefab(() => BrowserEntry("FileButton"));
		// The browser starts in the game's level folder, given relative to the working folder as
		// the browser climbs a path by its parts.
		browser.currentFilePath = Relative(System.IO.Path.Combine(EngineLoop.ResourcesPath, "Games/HexConnect/Levels"));
		browser.upPathLimit = string.Empty;
	}

	static string Relative(string path)
	{
		// The single trailing slash makes the Uri a folder. Without it, MakeRelativeUri resolves
		// against the parent: for working folder /work and target /work/a/b, the result would be
		// work/a/b instead of a/b.
		var here = new System.Uri(System.IO.Directory.GetCurrentDirectory().TrimEnd('/') + "/");
		// GetFullPath makes the target absolute for Uri, and UnescapeDataString turns escapes such
		// as %20 back into spaces.
		return System.Uri.UnescapeDataString(here.MakeRelativeUri(new System.Uri(System.IO.Path.GetFullPath(path))).ToString());
	}
}
