/*
 * Builds the JungleFrenzy scene in code, along with the level pieces its pool loads by the paths
 * in their Prefab attributes. The piece builders stack: JunglePiece makes an image with a matching
 * box collider, JungleHazard turns that into a trigger the runner's look-ahead skips, and
 * JungleCoin adds a Collectable with a type and a value. The scene method puts the game manager
 * and the level generator on the camera, then builds the backdrop, the scrolling level container
 * with the pool's parents, the runner, the HUD and the results panel. JungleDebug runs last
 * because it reads values that the earlier steps set.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene JungleFrenzy, the pieces its object pool loads and its signpost. The game's canvas is
/// drawn by a camera that sees ten canvas pixels as one world unit, the scale the runner's jump and
/// gravity are tuned for.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Prefix for the pool's prefab paths, which the Prefab attributes below concatenate with a
	/// piece name.
	/// </summary>
	const string JunglePrefabs = "Games/JungleFrenzy/Prefabs/";
	const string JungleArt = "Games/JungleFrenzy/";

	/// <summary>A piece of the level: an image with a box collider of its size, solid or a trigger.</summary>
	static GameObject JunglePiece(string name, float w, float h, bool trigger = false)
	{
		// Width and height are in canvas pixels, so the collider added below covers exactly the
		// drawn image.
		GameObject piece = Make.Image(name, null, 0, 0, w, h).gameObject;
		var box = piece.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		// Solid pieces such as ground and platforms keep this false so the runner's body stands on
		// them, while hazards and coins pass true.
		box.isTrigger = trigger;
		return piece;
	}

	/// <summary>A hazard: a trigger the runner's look-ahead ignores; the ones the level places with a bob carry one.</summary>
	static GameObject JungleHazard(string name, float w, float h, float bob = -1)
	{
		GameObject hazard = JunglePiece(name, w, h, true);
		hazard.AddComponent<IgnoreRunCast>();
		// The default of -1 adds no bob. A bob of 0 still adds a BobUIElement with zero amplitude,
		// as the Boulder and Snake prefabs below do.
		if (bob >= 0) hazard.AddComponent<BobUIElement>().amplitudeY = bob;
		return hazard;
	}

	static GameObject JungleCoin(string name, float size, int type, int value)
	{
		// A coin is built as a hazard without a bob, so it is a trigger that the runner's
		// look-ahead ignores.
		GameObject coin = JungleHazard(name, size, size);
		var collectable = coin.AddComponent<JungleFrenzy.Collectable>();
		collectable.pickupType = type;
		collectable.value = value;
		return coin;
	}

	/// <summary>
	/// Every ground tile is 200 by 100, while the three platform pieces below are 200 by 40.
	/// </summary>
	[Prefab(JunglePrefabs + "GroundPrefabs/GroundLeftGrass")] static GameObject GroundLeftGrass() { return JunglePiece("GroundLeftGrass", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/GroundRightGrass")] static GameObject GroundRightGrass() { return JunglePiece("GroundRightGrass", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/UnderGroundLeftGrass")] static GameObject UnderGroundLeftGrass() { return JunglePiece("UnderGroundLeftGrass", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/UnderGroundCenterGrass")] static GameObject UnderGroundCenterGrass() { return JunglePiece("UnderGroundCenterGrass", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/UnderGroundRightGrass")] static GameObject UnderGroundRightGrass() { return JunglePiece("UnderGroundRightGrass", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/GroundLeftWater")] static GameObject GroundLeftWater() { return JunglePiece("GroundLeftWater", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/GroundRightWater")] static GameObject GroundRightWater() { return JunglePiece("GroundRightWater", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/UnderGroundLeftWater")] static GameObject UnderGroundLeftWater() { return JunglePiece("UnderGroundLeftWater", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/UnderGroundCenterWater")] static GameObject UnderGroundCenterWater() { return JunglePiece("UnderGroundCenterWater", 200, 100); }
	[Prefab(JunglePrefabs + "GroundPrefabs/UnderGroundRightWater")] static GameObject UnderGroundRightWater() { return JunglePiece("UnderGroundRightWater", 200, 100); }
	[Prefab(JunglePrefabs + "PlatformL")] static GameObject PlatformL() { return JunglePiece("PlatformL", 200, 40); }
	[Prefab(JunglePrefabs + "PlatformMid")] static GameObject PlatformMid() { return JunglePiece("PlatformMid", 200, 40); }
	[Prefab(JunglePrefabs + "PlatformR")] static GameObject PlatformR() { return JunglePiece("PlatformR", 200, 40); }
	/// <summary>
	/// The diamond has pickup type 1 and value 50. The star has type 2 and value 250, and it is
	/// larger at 80 pixels against 60.
	/// </summary>
	[Prefab(JunglePrefabs + "TurningCoinDiamond")] static GameObject TurningCoinDiamond() { return JungleCoin("TurningCoinDiamond", 60, 1, 50); }
	[Prefab(JunglePrefabs + "TurningCoinStar")] static GameObject TurningCoinStar() { return JungleCoin("TurningCoinStar", 80, 2, 250); }
	[Prefab(JunglePrefabs + "Wasp")] static GameObject Wasp() { return JungleHazard("Wasp", 80, 60, 30); }
	[Prefab(JunglePrefabs + "Bees")] static GameObject Bees() { return JungleHazard("Bees", 100, 80, 30); }
	[Prefab(JunglePrefabs + "Fire")] static GameObject Fire() { return JungleHazard("Fire", 80, 80); }
	[Prefab(JunglePrefabs + "FlyTrap")] static GameObject FlyTrap() { return JungleHazard("FlyTrap", 80, 100); }
	[Prefab(JunglePrefabs + "FloorSpikes")] static GameObject FloorSpikes() { return JungleHazard("FloorSpikes", 120, 40); }
	[Prefab(JunglePrefabs + "Bird")] static GameObject Bird() { return JungleHazard("Bird", 100, 60, 40); }
	[Prefab(JunglePrefabs + "Boulder")] static GameObject Boulder() { return JungleHazard("Boulder", 100, 100, 0); }
	[Prefab(JunglePrefabs + "Snake")] static GameObject Snake() { return JungleHazard("Snake", 120, 40, 0); }
	/// <summary>
	/// A plain panel with no image or collider, so nothing collides with it.
	/// </summary>
	[Prefab(JunglePrefabs + "WaterfallSound")] static GameObject WaterfallSound() { return Make.Panel("WaterfallSound", null); }

	/// <summary>Grass with a flower that shows by the chance the debug options set.</summary>
	[Prefab(JunglePrefabs + "GroundPrefabs/GroundCenterGrass")]
	static GameObject GroundCenterGrass()
	{
		GameObject grass = JunglePiece("GroundCenterGrass", 200, 100);
		// The flower sits 70 pixels above the tile's centre. Its ChanceToDisable uses the shared
		// static percentage, which the ShowFlowerChance slider in JungleDebug starts from.
		Make.Image("Flower", grass.transform, 0, 70, 40, 40).gameObject.AddComponent<ChanceToDisable>().useStaticVal = true;
		return grass;
	}

	/// <summary>The water's surface: its sprite is the waterfall's, which the signpost waits to pass.</summary>
	[Prefab(JunglePrefabs + "GroundPrefabs/GroundCenterWater")]
	static GameObject GroundCenterWater()
	{
		GameObject water = JunglePiece("GroundCenterWater", 200, 100);
		// Replaces the sprite on the Image that JunglePiece created, leaving the collider as it
		// was.
		water.GetComponent<Image>().sprite = Resources.Load<Sprite>(JungleArt + "Waterfall");
		return water;
	}

	/// <summary>The distance sign: post, board, distance, highlight, sparkles and the treasure chest, in that order.</summary>
	[Prefab(JunglePrefabs + "Signpost")]
	static GameObject Signpost()
	{
		// Children are created in order, so Post is child 0, Board 1, Distance 2, Highlight 3,
		// Sparkles 4 and Chest 5.
		GameObject sign = Make.Panel("Signpost", null, 0, 0, 200, 200);
		Make.Image("Post", sign.transform, 0, -50, 20, 100);
		Make.Image("Board", sign.transform, 0, 30, 160, 60);
		Make.Text("Distance", sign.transform, "", 0, 30, 150, 50);
		Make.Image("Highlight", sign.transform, 0, 0, 300, 300);
		Make.Panel("Sparkles", sign.transform).AddComponent<ParticleSystem>();
		Make.Image("Chest", sign.transform, 60, -70, 80, 60).gameObject.AddComponent<SpriteAnim>();
		return sign;
	}

	/// <summary>
	/// Frame names are numbered from 1 up to count and zero-padded to four digits. For example,
	/// JungleFrames("Caveman/Caveman", 2) loads Caveman0001 and Caveman0002 under the art folder.
	/// </summary>
	static List<Sprite> JungleFrames(string path, int count)
	{
		var frames = new List<Sprite>();
		for (int i = 1; i <= count; i++) frames.Add(Resources.Load<Sprite>(JungleArt + path + i.ToString("d4")));
		return frames;
	}

	/// <summary>A layer of the backdrop: two images side by side that scroll left and wrap.</summary>
	static GameObject JungleBackground(string name, Transform parent, float speed)
	{
		// Each layer is a full 1920 by 1080 panel, and both images scroll inside it.
		var scroll = Make.Panel(name, parent, 0, 0, 1920, 1080).AddComponent<ScrollTexture>();
		scroll.imagesToScroll = new[] { (RectTransform)Make.Image("Image1", scroll.transform, 0, 0, 1920, 1080).transform, (RectTransform)Make.Image("Image2", scroll.transform, 1928, 0, 1920, 1080).transform };
		scroll.scrollDir = new Vector3(-1, 0, 0);
		scroll.speed = speed;
		// The wrap point equals minus the image width, the point where an image has scrolled
		// completely off the left edge.
		scroll.posToWrap = -1920;
		return scroll.gameObject;
	}

	/// <summary>A row of the debug panel: name, value, and the buttons that step it down and up.</summary>
	static TextMeshProUGUI JungleDebugRow(Transform panel, string name, int row, Action<int> modify)
	{
		// Rows are stacked 60 pixels apart from y 450 downward. Row 0 sits at 450 and row 9 at
		// -90, and the sliders and toggles in JungleDebug reuse the same formula.
		GameObject r = Make.Panel(name, panel, 0, 450 - row * 60, 700, 50);
		Make.Text("Name", r.transform, name, -180, 0, 300);
		TextMeshProUGUI value = Make.Text("Value", r.transform, "", 60, 0, 120);
		Make.Button("Minus", r.transform, () => modify(-1), "-", 170, 0, 50, 50);
		Make.Button("Plus", r.transform, () => modify(1), "+", 240, 0, 50, 50);
		// The value text is returned so DebugOptions can write the current number into it. The
		// minus and plus buttons pass -1 and 1 to the modify callback.
		return value;
	}

	static Slider JungleDebugSlider(Transform panel, string name, int row, float min, float max, float value)
	{
		var slider = Make.Slider(name, panel, -100, 450 - row * 60, 300, 40);
		// The range is set before the value. A Slider clamps its value to the range it currently
		// has, so setting the value first could clamp it to the default range.
		slider.minValue = min;
		slider.maxValue = max;
		// Whole numbers make the slider snap to integers.
		slider.wholeNumbers = true;
		slider.value = value;
		return slider;
	}

	/// <summary>The debug tools, shown only in debug runs: distance and speed, the keys help, and the options panel.</summary>
	static void JungleDebug(JungleFrenzy.GameManager manager, JungleFrenzy.GenerateLevel generate, JungleFrenzy.PlayerController player)
	{
		GameObject canvas = Make.Canvas("DebugCanvas");
		// DebugOnly sits on the canvas itself, so it governs the whole debug overlay.
		canvas.AddComponent<DebugOnly>();
		var debug = canvas.AddComponent<JungleFrenzy.DebugOptions>();
		debug.manager = manager;
		debug.genLevel = generate;
		debug.player = player;
		Make.Text("DistText", canvas.transform, "", -800, 300, 300);
		Make.Text("SpeedText", canvas.transform, "", -800, 250, 300);
		// The callbacks are methods on the DebugOptions just added, so they must be wired after
		// that component exists.
		Make.Button("DebugButton", canvas.transform, debug.ToggleDebugOptions, "Debug", -880, 380, 120, 60);
		Make.Toggle("DebugKeysToggle", canvas.transform, -880, 180).onValueChanged.AddListener(debug.ToggleDebugKeysPanel);
		debug.debugKeysPanel = Make.Panel("DebugKeysPanel", canvas.transform, -700, 0, 400, 200, false);
		Make.Text("Keys", debug.debugKeysPanel.transform, "D: hit  F: physics on/off");

		debug.debugPanel = Make.Panel("DebugPanel", canvas.transform, 300, 0, 800, 1000, false);
		Transform p = debug.debugPanel.transform;
		// Rows 0 through 9 each bind a label and its step method on DebugOptions, with the row
		// number fixing the y position.
		debug.maxLivesLabel = JungleDebugRow(p, "MaxLives", 0, debug.ModifyMaxLives);
		debug.distBetweenSignsLabel = JungleDebugRow(p, "DistBetweenSigns", 1, debug.ModifyDistanceBetweenSigns);
		debug.pointsPerPickupLabel = JungleDebugRow(p, "PointsPerPickup", 2, debug.ModifyPointsPerPickup);
		debug.minMoveSpeedLabel = JungleDebugRow(p, "MinMoveSpeed", 3, debug.ModifyMinMoveSpeed);
		debug.maxMoveSpeedLabel = JungleDebugRow(p, "MaxMoveSpeed", 4, debug.ModifyMaxMoveSpeed);
		debug.speedIncreaseAmountLabel = JungleDebugRow(p, "SpeedIncreaseAmount", 5, debug.ModifySpeedIncreaseAmount);
		debug.distVanityMultiplierLabel = JungleDebugRow(p, "DistVanityMultiplier", 6, debug.ModifyDistVanityMultiplier);
		debug.jumpStrengthLabel = JungleDebugRow(p, "JumpStrength", 7, debug.ModifyJumpStrength);
		debug.catchUpSpeedLabel = JungleDebugRow(p, "CatchUpSpeed", 8, debug.ModifyCatchUpSpeed);
		debug.stopRunningDistLabel = JungleDebugRow(p, "StopRunningDist", 9, debug.ModifyStopRunningDist);

		// The starting value is read from the runner's catchUpXPos when the scene is built, so the
		// PlayerController must already exist.
		debug.catchUpPosSlider = JungleDebugSlider(p, "CatchUpPos", 10, 0, 100, player.catchUpXPos);
		debug.catchUpPosSlider.onValueChanged.AddListener(v => debug.ModifyCatchUpPosition());
		// Each slider's value text sits at x 200 on the slider's own row; row 10 gives y 450 - 600
		// = -150.
		debug.catchUpPosLabel = Make.Text("CatchUpPosValue", p, "", 200, 450 - 10 * 60, 120);
		debug.showFlowerChanceSlider = JungleDebugSlider(p, "ShowFlowerChance", 11, 0, 100, ChanceToDisable.staticPercentToEnable);
		debug.showFlowerChanceSlider.onValueChanged.AddListener(v => debug.ModifyShowFlowerChance());
		debug.showFlowerChanceLabel = Make.Text("ShowFlowerChanceValue", p, "", 200, 450 - 11 * 60, 120);
		// The range runs from 1 to the number of loaded segments, 1 to 4 here. That is why this
		// method runs only after the scene has filled platformSegmentPrefabs.
		debug.forceSegmentNumberSlider = JungleDebugSlider(p, "ForceSegmentNumber", 12, 1, generate.platformSegmentPrefabs.Count, 1);
		debug.forceSegmentNumberSlider.onValueChanged.AddListener(v => debug.ModifyForceSegmentNumber());
		debug.forceSegmentNumberLabel = Make.Text("ForceSegmentNumberValue", p, "", 200, 450 - 12 * 60, 120);

		// Both toggles share row 13, at y 450 - 780 = -330, and sit side by side at x -300 and 0.
		debug.invincibilityToggle = Make.Toggle("Invincibility", p, -300, 450 - 13 * 60);
		debug.invincibilityToggle.onValueChanged.AddListener(on => debug.ToggleInvincibility());
		debug.forceSegmentToggle = Make.Toggle("ForceSegment", p, 0, 450 - 13 * 60);
		debug.forceSegmentToggle.onValueChanged.AddListener(on => debug.ToggleForceSegment());
	}

	[Scene("JungleFrenzy")]
	static void JungleFrenzyScene()
	{
		// When the game is handed over, none of the objects below are built.
		if (HandedOverToGameBase("JungleFrenzy")) return;

		// The intro music runs a second past the countdown's "GO!", which shows until it ends.
		EngineLoop.RegisterAsset("Audio/Music/SwayThisWayIntro", AudioClip.Create("SwayThisWayIntro", 4000, 1, 1000, false));
		GameObject camera = MainCamera();
		// An orthographic size of 54 shows 108 world units vertically. At the canvas scale of 0.1
		// set below, that equals the 1080-pixel layout height.
		camera.GetComponent<Camera>().orthographicSize = 54;
		GameObject canvas = CameraCanvas(camera.GetComponent<Camera>());
		canvas.transform.localScale = Vector3.one * 0.1f;
		Transform c = canvas.transform;
		// The manager and the generator share the camera's GameObject.
		var manager = camera.AddComponent<JungleFrenzy.GameManager>();
		var generate = camera.AddComponent<JungleFrenzy.GenerateLevel>();

		// The near layer scrolls at 180, three times the far layer's speed of 60.
		manager.backgroundObjs = new List<GameObject> { JungleBackground("BackgroundFar", c, 60), JungleBackground("BackgroundNear", c, 180) };

		// The level scrolls inside GameElements, which the game puts back at its parent's origin.
		GameObject level = Make.Panel("Level", c, 0, -365, 1920, 300);
		GameObject elements = Make.Panel("GameElements", level.transform, 0, 0, 1920, 300);
		generate.gameElementParent = (RectTransform)elements.transform;
		generate.startBackgroundParentObj = Make.Panel("StartBackground", elements.transform, 0, 0, 1920, 300);
		// The pool's four parents sit under GameElements, so pooled ground, platforms, coins and
		// obstacles scroll together with the level.
		var pool = new GameObject("ObjectPool").AddComponent<ObjectPool>();
		pool.groundParent = Make.Panel("Ground", elements.transform).transform;
		pool.platformParent = Make.Panel("Platforms", elements.transform).transform;
		pool.collectableParent = Make.Panel("Collectables", elements.transform).transform;
		pool.obstacleParent = Make.Panel("Obstacles", elements.transform).transform;
		// The generator is given the same ground and platform containers that the pool fills.
		generate.groundParentObj = pool.groundParent.gameObject;
		generate.platformParentObj = pool.platformParent.gameObject;
		generate.platformSegmentPrefabs = new List<TextAsset>();
		// Segment assets are numbered 1 to 4 without padding, unlike the animation frames.
		for (int i = 1; i <= 4; i++) generate.platformSegmentPrefabs.Add(Resources.Load<TextAsset>(JungleArt + "Segments/Segment" + i));
		// A list that the game fills but never makes, as the engine gives every serialized list.
		generate.collectableObjects = new List<GameObject>();
		generate.underwaterFrames = JungleFrames("Water/Underwater", 4);
		generate.chestFrames = JungleFrames("Chest/Chest", 4);

		// The caveman starts paused with autorun on; the manager holds its SpriteAnim.
		var caveman = Make.Image("Caveman", c, 700, -100, 200, 200).gameObject.AddComponent<SpriteAnim>();
		caveman.defaultSprites = JungleFrames("Caveman/Caveman", 2);
		caveman.autorunAttachedAnim = true;
		caveman.paused = true;
		manager.cavemanAnim = caveman;

		// The runner: its collider, a body that falls, and at child 0 the feet that find the ground.
		GameObject highlight = Make.Image("DoubleJumpHighlight", c, 0, 0, 80, 80).gameObject;
		highlight.SetActive(false);
		GameObject runner = Make.Image("Player", c, 0, -120, 160, 120).gameObject;
		// The feet are centred 50 pixels below the runner's middle and are 10 tall, spanning -55
		// to -45. The body collider spans -50 to 50, so the feet reach 5 pixels below it.
		var feet = Make.Panel("Feet", runner.transform, 0, -50, 80, 10).AddComponent<BoxCollider2D>();
		feet.size = new Vector2(80, 10);
		// As a trigger, the feet detect ground without pushing against it, and the body collider
		// below does the standing.
		feet.isTrigger = true;
		runner.AddComponent<BoxCollider2D>().size = new Vector2(120, 100);
		// The runner's Rigidbody2D falls with a gravity scale of 30.
		runner.AddComponent<Rigidbody2D>().gravityScale = 30;
		runner.AddComponent<SpriteAnim>();
		var player = runner.AddComponent<JungleFrenzy.PlayerController>();
		player.manager = manager;
		player.doubleJumpHighlightObj = highlight;
		player.deadSprite = Resources.Load<Sprite>(JungleArt + "TigerSprites/TigerDead");
		// The runner starts inactive. Both the manager and the generator are given a reference to
		// it.
		runner.SetActive(false);
		manager.playerObj = runner;
		generate.playerObj = runner;

		GameObject hud = Make.Panel("HUD", c, 0, 0, 1920, 1080);
		manager.lifeSprite = Resources.Load<Sprite>(JungleArt + "Life");
		manager.lifeFadedSprite = Resources.Load<Sprite>(JungleArt + "LifeFaded");
		manager.livesImages = new List<Image>();
		// Three life images are placed 90 pixels apart at x -880, -790 and -700.
		for (int i = 0; i < 3; i++) manager.livesImages.Add(Make.Image("Life" + (i + 1), hud.transform, -880 + i * 90, 460, 80, 80));
		var coin = Make.Image("CoinIcon", hud.transform, 620, 460, 80, 80).gameObject.AddComponent<SpriteAnim>();
		coin.defaultSprites = JungleFrames("Coin/Coin", 2);
		coin.autorunAttachedAnim = true;
		manager.scoreIcon = (RectTransform)coin.transform;
		// The same coin SpriteAnim serves as the manager's score icon and as the generator's HUD
		// coin.
		generate.hudCoinSpriteAnim = coin;
		manager.scoreText = Make.Text("Score", hud.transform, "", 760, 460, 200, 80);
		manager.countdownText = Make.Text("Countdown", c, "", 0, 100, 400, 200);
		manager.countdownText.gameObject.SetActive(false);
		manager.countdownOutlineColour = Color.black;

		// The results panel: distance, small and large pickups and score at children 5, 8, 11 and 13.
		manager.gameOverPanel = Make.Panel("GameOverPanel", c, 0, 0, 800, 600, false);
		var results = new Dictionary<int, string> { { 5, "Distance" }, { 8, "SmallPickups" }, { 11, "LargePickups" }, { 13, "Score" } };
		// Fourteen texts are stacked 40 pixels apart from y 260 down to -260. Indices 5, 8, 11 and
		// 13 take the dictionary's names, so for example i = 5 is Distance at y 60, and the rest
		// are named Label plus their index.
		for (int i = 0; i < 14; i++) Make.Text(results.ContainsKey(i) ? results[i] : "Label" + i, manager.gameOverPanel.transform, "", 0, 260 - i * 40, 400);

		// This runs after the manager, generator, runner and segment list exist, because
		// JungleDebug reads from them.
		JungleDebug(manager, generate, player);
	}
}
