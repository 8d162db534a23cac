using UnityEngine;
using UnityEngine.UI;

/// <summary>The scene InsAndOuts (Tropical Crush), its grid prefab and its level library.</summary>
public static partial class Scenes
{
	/// <summary>A tile: its renderer and a flat collider that takes the editor's click.</summary>
	static GameObject InsAndOutsBlock()
	{
		var block = new GameObject("Block");
		block.AddComponent<MeshRenderer>();
		block.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
		block.AddComponent<InsAndOutsTile>();
		return block;
	}

	/// <summary>A corner node: its renderer, its debug text, and a collider in front of the tiles.</summary>
	static GameObject InsAndOutsPathNode()
	{
		var node = new GameObject("Path");
		var path = node.AddComponent<InsAndOutsPath>();
		path.rend = node.AddComponent<MeshRenderer>();
		node.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		var debugText = new GameObject("DebugText");
		debugText.transform.SetParent(node.transform, false);
		path.debugText = debugText.AddComponent<TextMesh>();
		return node;
	}

	static GameObject InsAndOutsGrid()
	{
		var go = new GameObject("Grid");
		new GameObject("blocks").transform.SetParent(go.transform, false);
		new GameObject("path").transform.SetParent(go.transform, false);
		var grid = go.AddComponent<InsAndOutsGrid>();
		// A grid of the digit keys takes input at once; a loaded level holds it through its opening turn.
		grid.readyForInput = true;
		grid.editorReticle = new GameObject("EditorReticle");
		grid.editorReticle.transform.SetParent(go.transform, false);
		grid.editorReticle.SetActive(false);
		grid.blockPrefab = EngineLoop.CreatePrefab(InsAndOutsBlock);
		grid.pathPrefab = EngineLoop.CreatePrefab(InsAndOutsPathNode);
		grid.inFruitTextures = new Texture[3];
		grid.outFruitTextures = new Texture[3];
		for (int i = 0; i < 3; i++)
		{
			grid.inFruitTextures[i] = Resources.Load<Texture>("Games/InsAndOuts/Textures/InFruit" + (i + 1));
			grid.outFruitTextures[i] = Resources.Load<Texture>("Games/InsAndOuts/Textures/OutFruit" + (i + 1));
		}
		return go;
	}

	/// <summary>A level name in the library's list: a button with its child "Text".</summary>
	static GameObject InsAndOutsLevelLabel()
	{
		Button button = Make.Button("LevelLabel", null, null, null, 0, 0, 400, 40);
		Make.Add<Text>("Text", button.transform, 0, 0, 400, 40);
		return button.gameObject;
	}

	static Camera InsAndOutsCamera(string name, bool orthographic, float depth)
	{
		Camera cam = new GameObject(name).AddComponent<Camera>();
		cam.orthographic = orthographic;
		cam.depth = depth;
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	[Scene("InsAndOuts")]
	static void InsAndOutsScene()
	{
		if (HandedOverToGameBase("InsAndOuts")) return;

		Camera cam = InsAndOutsCamera("Main Camera", true, 0);
		cam.gameObject.tag = "MainCamera";
		var manager = cam.gameObject.AddComponent<InsAndOutsGameManager>();
		manager.pathCamera = InsAndOutsCamera("PathCamera", true, 1);
		manager.backgroundCamera = InsAndOutsCamera("BackgroundCamera", false, -1);
		manager.gridPrefab = EngineLoop.CreatePrefab(InsAndOutsGrid);
		manager.pathColor = new Color(1f, 0.9f, 0.5f);
		manager.skyObject = new GameObject("Sky");
		manager.skyObject.AddComponent<MeshRenderer>();
		manager.boardTrans = new GameObject("Board").transform;
		manager.levelCompleteUI = new GameObject("LevelComplete");
		manager.levelCompleteUI.AddComponent<TextMesh>();
		manager.levelCompleteUI.SetActive(false);
		manager.toastCanvas = Make.Canvas("ToastCanvas");
		Make.Panel("ToastObject", manager.toastCanvas.transform, 0, 0, 1920, 1080);

		// Behind the board and moving with the camera: a press off the nodes and tiles clears the path.
		var clear = new GameObject("ClearPathArea");
		clear.transform.SetParent(cam.transform, false);
		clear.transform.localPosition = new Vector3(0, 0, 50);
		clear.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
		clear.AddComponent<ClearPathHandler>().manager = manager;

		// The level library, closed until its button opens it.
		manager.levelSaveCanvas = Make.Canvas("LevelSaveCanvas");
		Transform c = manager.levelSaveCanvas.transform;
		var files = Make.Panel("LevelLibrary", c, 0, 0, 1000, 900).AddComponent<LoadSaveLevels>();
		manager.fileManager = files;
		files.manager = manager;
		files.levelsFile = Resources.Load<TextAsset>("Games/InsAndOuts/InsAndOutsLevels");
		files.levelLabelPrefab = EngineLoop.CreatePrefab(InsAndOutsLevelLabel);
		files.levelsScrollContent = Make.Panel("Content", files.transform, 0, 0, 400, 700).transform;
		files.levelToLoadLabel = Make.Add<Text>("LevelToLoad", files.transform, 300, 300, 300);
		files.currentLevelNameInput = Make.Add<InputField>("LevelNameInput", files.transform, 300, 200, 300);
		files.currentLevelNameInput.textComponent = Make.Add<Text>("Text", files.currentLevelNameInput.transform, 0, 0, 300);
		Make.Add<Text>("Placeholder", files.currentLevelNameInput.transform, 0, 0, 300);
		files.currentLevelNameInput.onEndEdit.AddListener(text => files.OnCurrentLevelNameEdit());
		files.saveCurrentLevelButton = Make.Button("SaveButton", files.transform, files.SaveCurrentLevel, "Save", 300, 100);
		files.loadLevelButton = Make.Button("LoadButton", files.transform, files.LoadSelectedLevel, "Load", 300, 0);
		files.deleteLevelButton = Make.Button("DeleteButton", files.transform, files.DeleteSelectedLevel, "Delete", 300, -100);
		Make.Button("CloseButton", files.transform, manager.ToggleFileLoader, "Close", 300, -400);
		// The editor: while it is on, a clicked tile takes I, O and E, and C clears every tile.
		Make.Toggle("EditorModeToggle", files.transform, 300, -250).onValueChanged.AddListener(on => InsAndOutsGameManager.editorMode = on);
		manager.levelSaveCanvas.SetActive(false);

		// The level library's button, a debug tool.
		GameObject tools = Make.Canvas("DebugCanvas");
		tools.AddComponent<DisableOnCondition>().condition = new[] { DisableOnCondition.Condition.NonDebug };
		Make.Button("LevelLibraryButton", tools.transform, manager.ToggleFileLoader, "Levels", -850, 400, 160, 60);
	}
}
