using System.Collections.Generic;
using Games.HoneycombHex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene HoneycombHex: the manager on the main camera, the board's walls and border rings, the top
/// and alert boundaries, the indicators, the inventory slots, the world canvas with its score texts, and
/// the crystal, score, smart bomb, ice, timer and dark rune prefabs. The board lies on the hex grid of
/// radius 2: column x at 3x, unit row y at y times the short radius.
/// </summary>
public static partial class Scenes
{
	const float HoneycombRadius = 2f;
	static readonly float honeycombShortRadius = HoneycombRadius * Mathf.Sqrt(3) / 2;

	static Vector3 HoneycombCell(int x, int y)
	{
		return new Vector3(x * HoneycombRadius * 1.5f, y * honeycombShortRadius, 0);
	}

	/// <summary>A hexagon: tagged Player, its body, its collider and its "SpriteChild".</summary>
	static GameObject HoneycombHexagon(string name, Transform parent)
	{
		var go = new GameObject(name) { tag = "Player" };
		go.transform.SetParent(parent, false);
		var body = go.AddComponent<Rigidbody2D>();
		body.gravityScale = 20;
		body.freezeRotation = true;
		// The hexagons slide on one another into their places.
		go.AddComponent<PolygonCollider2D>().sharedMaterial = new PhysicsMaterial2D { friction = 0 };
		new GameObject("SpriteChild").transform.SetParent(go.transform, false);
		go.transform.Find("SpriteChild").gameObject.AddComponent<SpriteRenderer>();
		go.AddComponent<Crystal>().chainRoots = new List<Vector3>();
		return go;
	}

	/// <summary>A border crystal of the ring at column x and unit row y: it rides up with each new row.</summary>
	static GameObject HoneycombBorder(int x, int y, Transform parent)
	{
		GameObject go = HoneycombHexagon(x < 0 ? "LeftBorder" : "RightBorder", parent);
		go.transform.position = HoneycombCell(x, y);
		go.GetComponent<Rigidbody2D>().isKinematic = true;
		go.GetComponent<Crystal>().boundaryType = BoundaryType.lineGeneration;
		var fix = go.AddComponent<FixCollider>();
		fix.a = HoneycombRadius;
		fix.threshold = 1;
		var place = go.AddComponent<SetPosition>();
		place.x = x;
		place.y = y;
		place.longestHexagonRadius = HoneycombRadius;
		return go;
	}

	/// <summary>A wall of the board whose edge FixCollider lays out by its name.</summary>
	static void HoneycombWall(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.AddComponent<EdgeCollider2D>();
		var fix = go.AddComponent<FixCollider>();
		fix.a = HoneycombRadius;
		fix.threshold = 1;
	}

	static GameObject HoneycombSprite(string name, Transform parent, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = position;
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static GameObject HoneycombCrystal()
	{
		return HoneycombHexagon("Crystal", null);
	}

	static GameObject HoneycombText(string name)
	{
		var go = new GameObject(name, typeof(RectTransform));
		((RectTransform)go.transform).sizeDelta = new Vector2(8, 2);
		go.AddComponent<Text>();
		return go;
	}

	static GameObject HoneycombLocalScore()
	{
		GameObject go = HoneycombText("LocalScore");
		go.AddComponent<LocalScore>();
		return go;
	}

	static GameObject HoneycombScoreToBeAdded()
	{
		GameObject go = HoneycombText("ScoreToBeAdded");
		go.AddComponent<ScoreToBeAdded>();
		return go;
	}

	/// <summary>A smart bomb: the manager adds the script of its type.</summary>
	static GameObject HoneycombSmartBomb()
	{
		var go = new GameObject("SmartBomb");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
		return go;
	}

	static GameObject HoneycombTimer()
	{
		var go = new GameObject("Timer");
		foreach (string part in new[] { "Icon", "LeftEnd", "Middle", "RightEnd" })
			HoneycombSprite(part, go.transform, Vector3.zero);
		var timer = go.AddComponent<Games.HoneycombHex.Timer>();
		timer.timerIconDistance = 1.5f;
		timer.timerLength = 12;
		timer.defaultPosition = new Vector3(40, 24, 0);
		return go;
	}

	static GameObject HoneycombDarkRune()
	{
		GameObject go = HoneycombSprite("DarkRune", null, Vector3.zero);
		go.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Games/HoneycombHex/DarkRune");
		go.AddComponent<DarkRune>();
		return go;
	}

	/// <summary>An inventory slot of a smart bomb type: its count, its buy button, its cooldown quad and its price.</summary>
	static InventorySlot HoneycombSlot(Transform canvas, HoneycombHexGameManager.SmartBombType type, int price, float y)
	{
		GameObject go = Make.Panel(type + "Slot", canvas, 92, y, 4, 4);
		go.AddComponent<SpriteRenderer>();
		var slot = go.AddComponent<InventorySlot>();
		slot.type = type;
		slot.number = (int)type;
		slot.price = price;
		slot.maxItems = 3;
		slot.disableDuration = 3;
		slot.unlocked = true;
		slot.items = new List<SmartBombBase>();
		Make.Add<Text>("NumberOfItemsText", go.transform, 4, 1, 3, 2);
		Make.Button("PlusButton", go.transform, slot.Buy, "+", 4, -1.5f, 2, 2);
		Make.Add<RawImage>("ShaderQuad", go.transform, 0, 0, 4, 4).raycastTarget = false;
		Make.Add<Text>("PriceText", go.transform, 8, 0, 4, 2);
		return slot;
	}

	[Scene("HoneycombHex")]
	static void HoneycombHexScene()
	{
		// The game registers with GameBase as it starts: GameBase is built here, for this scene, as the menu
		// would open it.
		if (GameBase.Instance == null)
		{
			GameBase.sceneToLoad = "HoneycombHex";
			GameBaseScene();
		}

		GameObject camera = MainCamera();
		Camera cam = camera.GetComponent<Camera>();
		cam.orthographicSize = 33;
		cam.backgroundColor = new Color(0.1f, 0.08f, 0.05f);
		camera.transform.position = new Vector3(38, 21, -10);
		var manager = camera.AddComponent<HoneycombHexGameManager>();

		manager.longestHexagonRadius = HoneycombRadius;
		manager.cColliderA = HoneycombRadius;
		manager.cColliderThreshold = 1;
		manager.cSnapTreshold = 0.3f;
		manager.cVelocityTreshold = 2;
		manager.cMinMagnitude = 1.5f;
		manager.cGravityMagnitude = 2;
		manager.maxRockLevel = 3;
		manager.dynamiteRadius = 1;
		manager.freezeDuration = 5;
		manager.slowMotionDuration = 5;
		manager.slowMotionTimeScale = 0.5f;
		manager.darkRunePulseDelay = 0.1f;
		manager.monoDuration = 5;
		manager.rockOnDuration = 5;
		manager.monoColor = new Color(0.5f, 0.5f, 0.5f);
		manager.colorOptions = new[] { new Color(0.9f, 0.2f, 0.2f), new Color(1f, 0.6f, 0.1f), new Color(1f, 0.9f, 0.2f), new Color(0.3f, 0.8f, 0.3f), new Color(0.2f, 0.5f, 1f), new Color(0.6f, 0.3f, 0.9f) };
		manager.activeCrystals = new List<Crystal>();
		manager.switchControlFirstSelected = new List<Crystal>();
		manager.controlChainSelected = new List<Crystal>();
		manager.smartBombSelectedCrystals = new List<Crystal>();

		manager.hexSprites = new List<Sprite>();
		for (int i = 0; i < manager.colorOptions.Length; i++) manager.hexSprites.Add(Resources.Load<Sprite>("Games/HoneycombHex/Hex" + i));
		manager.rockSprites = new List<Sprite>();
		for (int i = 0; i <= manager.maxRockLevel; i++) manager.rockSprites.Add(Resources.Load<Sprite>("Games/HoneycombHex/Rock" + i));
		manager.smartBombSprites = new List<Sprite>();
		foreach (string bomb in new[] { "Dynamite", "ColourBomb", "SloMo", "ColourPicker", "Freeze", "Shield" })
			manager.smartBombSprites.Add(Resources.Load<Sprite>("Games/HoneycombHex/" + bomb));
		manager.boundarySprite = Resources.Load<Sprite>("Games/HoneycombHex/Boundary");
		manager.lockedInventorySlotSprite = Resources.Load<Sprite>("Games/HoneycombHex/LockedSlot");

		manager.crystalPrefab = EngineLoop.CreatePrefab(HoneycombCrystal);
		manager.localScorePrefab = EngineLoop.CreatePrefab(HoneycombLocalScore);
		manager.scoreToBeAddedPrefab = EngineLoop.CreatePrefab(HoneycombScoreToBeAdded);
		manager.smartBombPrefab = EngineLoop.CreatePrefab(HoneycombSmartBomb);
		manager.icePrefab = EngineLoop.CreatePrefab(() => HoneycombSprite("Ice", null, Vector3.zero));
		manager.timerPrefab = EngineLoop.CreatePrefab(HoneycombTimer);
		manager.darkRunePrefab = EngineLoop.CreatePrefab(HoneycombDarkRune);

		// The board: its walls, and the two border rings of fourteen crystals from unit row 23 down to -3.
		var board = new GameObject("Board");
		HoneycombWall("LeftBoundary", board.transform);
		HoneycombWall("BotBoundary", board.transform);
		HoneycombWall("RightBoundary", board.transform);
		manager.leftTop = new GameObject[14];
		manager.rightTop = new GameObject[14];
		for (int i = 0; i < 14; i++)
		{
			manager.leftTop[i] = HoneycombBorder(-1, 23 - 2 * i, board.transform);
			manager.rightTop[i] = HoneycombBorder(11, 23 - 2 * i, board.transform);
		}
		// A crystal resting against the top ends the game; falling ones pass through it.
		var top = new GameObject("TopBoundary") { tag = "Finish" };
		top.transform.SetParent(board.transform, false);
		top.transform.position = new Vector3(15, 21 * honeycombShortRadius + 1.7f, 0);
		top.AddComponent<BoxCollider2D>().size = new Vector2(34, 4);
		top.AddComponent<TopBoundary>();
		var alert = new GameObject("AlertBoundary");
		alert.transform.SetParent(board.transform, false);
		alert.transform.position = new Vector3(15, 17 * honeycombShortRadius, 0);
		var alarm = alert.AddComponent<BoxCollider2D>();
		alarm.size = new Vector2(32, 0.5f);
		alarm.isTrigger = true;
		alert.AddComponent<AlertBoundary>();

		manager.gameBoardContainer = new GameObject("GameBoard");
		manager.indicators = new GameObject[5];
		for (int i = 0; i < 5; i++) manager.indicators[i] = HoneycombSprite("Indicator" + (i + 1), manager.gameBoardContainer.transform, new Vector3(38 + 2.5f * i, 2, 0));
		manager.gameOverContainer = new GameObject("GameOverContainer");
		manager.gameOverCanvas = Make.Canvas("HexGameOverCanvas").GetComponent<Canvas>();

		// The world canvas, in world units: the score texts, the final score and the inventory.
		var world = new GameObject("WorldCanvas", typeof(RectTransform));
		manager.worldCanvas = world.AddComponent<Canvas>();
		manager.worldCanvas.renderMode = RenderMode.WorldSpace;
		manager.worldCanvas.worldCamera = cam;
		Make.Add<Text>("TotalScoreShadow", world.transform, 50, 38, 16, 3);
		Make.Add<Text>("TotalScore", world.transform, 50, 38, 16, 3);
		Make.Add<Text>("CurrentScore", world.transform, 50, 34, 16, 3);
		Make.Add<Text>("CurrentMultiplier", world.transform, 50, 31, 16, 3);
		manager.gameOverScoreText = Make.Add<Text>("FinalScore", world.transform, 15, 20, 30, 4);
		manager.inventory = new InventorySlot[5];
		int[] prices = { 50, 40, 30, 30, 40 };
		for (int i = 0; i < 5; i++)
			manager.inventory[i] = HoneycombSlot(world.transform, (HoneycombHexGameManager.SmartBombType)i, prices[i], 40 - 8 * i);
	}
}
