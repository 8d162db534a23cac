/*
 * Builds the MountBounce scene in code and fills the fields of the game on the main camera. A
 * world-space canvas carries the play field (background, sides, starting platform, climber and a
 * trigger below the screen), and prefabs are made from small builder methods through
 * EngineLoop.CreatePrefab. Sprites and clips come from Resources under one art root. Two screen
 * canvases follow: one for the score, game over, pause, tutorial signs and enemy arrows, and one
 * for debug tools whose buttons and fields call methods of DoodleJumpDebug.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scene MountBounce and the prefabs that its game takes in fields. The game's canvas stands in
/// the world at a tenth of a unit to a pixel, so that the physics of the climber (jump impulse 150,
/// speed up to 175) covers a few platforms a jump; the camera follows it up.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Art root for every sprite here; the bird frames are also registered under a path built from
	/// it.
	/// </summary>
	const string MountBounceArt = "Games/MountBounce/Textures & Materials/";

	static Sprite MountBounceSprite(string name) { return Resources.Load<Sprite>(MountBounceArt + name); }

	static AudioClip MountBounceClip(string name) { return Resources.Load<AudioClip>("Games/MountBounce/Audio/" + name); }

	/// <summary>An image with a box collider of its size.</summary>
	static BoxCollider2D MountBounceBox(string name, Transform parent, float x, float y, float w, float h, bool trigger = false)
	{
		// The collider gets the image's pixel size so that what collides matches what is drawn; a
		// 100x100 climber gets a 100x100 box.
		BoxCollider2D box = Make.Image(name, parent, x, y, w, h).gameObject.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		// Trigger boxes (rocket, bullet, shield, destroyer) report overlaps without physical
		// contact.
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A platform: its image, and as a child the collider that the climber lands on (the code
	/// takes the platform as the parent of what it touched).</summary>
	static GameObject MountBouncePlatform(string name, Transform parent, float x, float y, float w)
	{
		GameObject platform = Make.Image(name, parent, x, y, w, 40).gameObject;
		// The collider sits on a child panel, not on the image, so a hit reports the child and its
		// parent is the platform; both are 40 high.
		Make.Panel("Collider", platform.transform, 0, 0, w, 40).AddComponent<BoxCollider2D>().size = new Vector2(w, 40);
		return platform;
	}

	/// <summary>The rocket: a trigger that is picked up, a body that falls once it is spent, and its flame.</summary>
	static GameObject MountBounceRocket()
	{
		// A null parent puts the rocket at the scene root, as for every prefab built here.
		GameObject rocket = MountBounceBox("Rocket", null, 0, 0, 60, 100, true).gameObject;
		rocket.AddComponent<Rigidbody2D>().isKinematic = true;
		// The flame is centred 70 below the rocket, so it spans -100 to -40 and overlaps the
		// rocket's lower 10 pixels; it stays hidden until enabled.
		GameObject flame = Make.Image("Flame", rocket.transform, 0, -70, 40, 60).gameObject;
		flame.AddComponent<DoodleJumpRocketFlame>();
		flame.SetActive(false);
		return rocket;
	}

	static GameObject MountBounceEnemy()
	{
		BoxCollider2D enemy = MountBounceBox("Enemy", null, 0, 0, 100, 80);
		enemy.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		enemy.gameObject.AddComponent<DoodleJumpEnemy>();
		return enemy.gameObject;
	}

	[Scene("MountBounce")]
	static void MountBounceScene()
	{
		GameObject camera = MainCamera();
		Camera cam = camera.GetComponent<Camera>();
		// The orthographic size is half the view height in world units, so 54 shows 108 units,
		// exactly the 1080-pixel canvas at scale 0.1.
		cam.orthographicSize = 54;
		camera.AddComponent<AudioListener>();
		var game = camera.AddComponent<DoodleJumpGame>();
		var segments = camera.AddComponent<DoodleJumpPlatformSegmentSystem>();
		var tutorial = camera.AddComponent<DoodleJumpTutorialSystem>();
		game.platformSegmentSpawnSystem = segments;
		game.tutorialSystem = tutorial;
		// Button clicks on the UI canvases need an EventSystem in the scene.
		new GameObject("GameEventSystem").AddComponent<EventSystem>();

		GameObject canvas = Make.Canvas("GameCanvas");
		// World space puts the canvas's children among the physics objects, where the moving
		// camera can follow the climber.
		canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		canvas.GetComponent<Canvas>().worldCamera = cam;
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
		// A 1920x1080 canvas at 0.1 covers 192 by 108 world units.
		canvas.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		Transform c = canvas.transform;
		game.gameCanvas = canvas.GetComponent<Canvas>();
		game.gameCamera = cam;
		game.background = Make.Image("Background", c, 0, 0, 1920, 1080).transform;
		// Each side is 320 wide at ±800, spanning 640 to 960 from the centre, and just overlaps
		// the play area, whose edges are at ±645.
		game.sides = new[] { Make.Image("LeftSide", c, -800, 0, 320, 1080).transform, Make.Image("RightSide", c, 800, 0, 320, 1080).transform };
		game.playArea = Make.Panel("PlayArea", c, 0, 0, 1290, 1080).transform;
		// The starting platform spans the whole play area; its top edge is at -430.
		GameObject startingPlatform = MountBouncePlatform("StartingPlatform", c, 0, -450, 1290);
		// The start spot at -400 lies 30 pixels above the starting platform's top.
		game.startSpotForPlayer = Make.Panel("StartSpot", c, 0, -400, 10, 10).transform;
		Make.Panel("PlatformPool", c);
		Make.Panel("BulletPool", c);
		Make.Panel("EnemyPool", c);

		// The climber: a square, so that its width stands for its height where the code reads it.
		BoxCollider2D playerBox = MountBounceBox("Player", c, 0, -300, 100, 100);
		var body = playerBox.gameObject.AddComponent<Rigidbody2D>();
		// Gravity is scaled by 30 so that the fall matches the canvas's pixel-sized units.
		body.gravityScale = 30;
		body.drag = 1;
		// Frozen rotation keeps the climber upright when it lands off-centre on a platform's edge.
		body.freezeRotation = true;
		var player = playerBox.gameObject.AddComponent<DoodleJumpPlayer>();
		player.gameManager = game;
		player.sideSpirte = MountBounceSprite("playerSide");
		player.forwardSprite = MountBounceSprite("playerForward");
		player.inbetweenSprite = MountBounceSprite("playerTurn");
		player.deadSprite = MountBounceSprite("playerDead");
		game.player = player;

		// Below the screen, wide and tall enough that no platform passes it between two steps.
		BoxCollider2D destroyerBox = MountBounceBox("PlatformDestroyer", c, 0, -1900, 3000, 600, true);
		// Platforms carry no rigidbody, so the destroyer needs one for its trigger to register
		// them; being kinematic, it does not fall.
		destroyerBox.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		var destroyer = destroyerBox.gameObject.AddComponent<DoodleJumpPlatformDestroyer>();
		destroyer.gameManager = game;
		destroyer.startingPlatforms = new[] { startingPlatform.transform };
		game.platformDestroyer = destroyer.transform;

		segments.gameManager = game;
		segments.platformNormal = MountBounceSprite("platform");
		segments.platformBroken = MountBounceSprite("platformBroken");
		// The colour list starts empty; nothing is added here.
		segments.platformColours = new List<DoodleJumpColourUnit.PlatformColourData>();
		// The size, collider and place on the platform of each kind of enemy, kept out of play.
		segments.collisionAndSpriteReferences = new List<DoodleJumpEnemy.EnemyCollisionAndSpriteInfo>();
		// The parent is inactive, so the reference boxes never collide or show.
		Transform references = Make.Panel("EnemyReferences", c, 0, 0, 100, 100, false).transform;
		foreach (DoodleJumpEnemy.EnemyType type in new[] { DoodleJumpEnemy.EnemyType.TROLL, DoodleJumpEnemy.EnemyType.SPIDER, DoodleJumpEnemy.EnemyType.WOLF, DoodleJumpEnemy.EnemyType.WASP, DoodleJumpEnemy.EnemyType.BIRD, DoodleJumpEnemy.EnemyType.BAT })
		{
			string name = type.ToString().ToLower();
			// Types at or after WASP in the enum are placed 150 above the platform, the others 60,
			// so this depends on the enum's order.
			BoxCollider2D reference = MountBounceBox(name, references, 0, type >= DoodleJumpEnemy.EnemyType.WASP ? 150 : 60, 100, 80);
			// The collider, 80x60, is smaller than the 100x80 image.
			reference.size = new Vector2(80, 60);
			// Sprites follow the lower-case type name, e.g. "troll" and "trollDead".
			segments.collisionAndSpriteReferences.Add(new DoodleJumpEnemy.EnemyCollisionAndSpriteInfo { type = type, referenceTransform = reference.transform, enemySprite = MountBounceSprite(name), enemyDeathSprite = MountBounceSprite(name + "Dead") });
		}

		// Each prefab comes from a factory that builds at the root; platforms are 200 wide.
		game.platformPrefab = EngineLoop.CreatePrefab(() => MountBouncePlatform("Platform", null, 0, 0, 200)).transform;
		game.bulletPrefab = EngineLoop.CreatePrefab(() => MountBounceBox("Bullet", null, 0, 0, 16, 40, true).gameObject.AddComponent<DoodleJumpBullet>().gameObject).transform;
		game.springPrefab = EngineLoop.CreatePrefab(() => MountBounceBox("Spring", null, 0, 0, 40, 60).gameObject).transform;
		game.rocketPrefab = EngineLoop.CreatePrefab(MountBounceRocket).transform;
		game.shieldPrefab = EngineLoop.CreatePrefab(() => MountBounceBox("Shield", null, 0, 0, 80, 80, true).gameObject).transform;
		game.enemyPrefab = EngineLoop.CreatePrefab(MountBounceEnemy).transform;
		game.brokenParticlesPrefab = EngineLoop.CreatePrefab(() => Make.Panel("BrokenParticles", null, 0, 0, 100, 40).AddComponent<ParticleSystem>().gameObject).transform;
		game.backgroundBird = EngineLoop.CreatePrefab(() => Make.Image("Bird", null, 0, 0, 60, 40).gameObject.AddComponent<DoodleJumpBird>().gameObject).transform;
		// Frames 0 to 7 load from the art root (e.g. "bird3") but register under
		// "birdSpriteSheet/bird3", so lookups by that path find them.
		for (int i = 0; i < 8; i++) EngineLoop.RegisterAsset(MountBounceArt + "birdSpriteSheet/bird" + i, MountBounceSprite("bird" + i));

		game.enemyHitSound = MountBounceClip("enemyHit");
		game.enemyDeathSound = MountBounceClip("enemyDeath");
		game.explodeSound = MountBounceClip("explode");
		game.shootSound = new[] { MountBounceClip("shoot1"), MountBounceClip("shoot2") };
		game.jumpSound = MountBounceClip("jump");
		game.springSound = MountBounceClip("spring");
		game.enemyJumpDeathSound = MountBounceClip("enemyJumpDeath");
		game.rocketSound = MountBounceClip("rocket");
		game.brokenPlatformBreakSound = new[] { MountBounceClip("platformBreak1"), MountBounceClip("platformBreak2") };
		game.fallSound = MountBounceClip("fall");
		game.shieldSound = MountBounceClip("shield");
		// The warning music loops but starts at volume 0, so it is silent until its volume is
		// raised.
		game.warningSource = new GameObject("WarningMusic").AddComponent<AudioSource>();
		game.warningSource.clip = MountBounceClip("warning");
		game.warningSource.loop = true;
		game.warningSource.volume = 0;

		// The score, the game over and pause pages (shown by the game when it runs without GameBase),
		// the tutorial signs and the arrows that point at enemies high above.
		GameObject ui = Make.Canvas("UICanvas");
		Transform u = ui.transform;
		game.scoreArea = Make.Panel("ScoreArea", u, 0, 480, 300, 80).transform;
		game.scoreNumber = Make.Text("ScoreNumber", game.scoreArea, "0", 0, 0, 300, 80);
		// The full-screen holder starts inactive and hides the game over page with it.
		game.gameOverPanel = Make.Panel("GameOver", u, 0, 0, 1920, 1080, false).transform;
		Transform gameOver = Make.Panel("GameOverPanel", game.gameOverPanel, 0, 0, 800, 600).transform;
		Make.Text("Score", gameOver, "", 0, 100, 600, 80);
		// The button calls Restart on the game directly.
		Make.Button("RestartButton", gameOver, game.Restart, "Restart", 0, -150);
		game.pausePanel = Make.Panel("PausePanel", u, 0, 0, 800, 600, false).transform;
		Make.Button("ResumeButton", game.pausePanel, game.TogglePause, "Resume");
		tutorial.gameManager = game;
		tutorial.desktopSigns = new[] { Make.Text("MoveSign", u, "A / D or the arrow keys to move", -500, -200, 500).transform, Make.Text("ShootSign", u, "Click or Space to shoot", 500, -200, 500).transform };
		tutorial.mobileSigns = new[] { Make.Text("TiltSign", u, "Tilt to move, tap to shoot", 0, -200, 500).transform };
		// Every tutorial sign starts hidden.
		foreach (Transform sign in tutorial.desktopSigns) sign.gameObject.SetActive(false);
		tutorial.mobileSigns[0].gameObject.SetActive(false);
		// Three arrows wait hidden near the top edge, which is 540 above the centre.
		game.monsterArrows = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			game.monsterArrows[i] = Make.Image("MonsterArrow", u, 0, 440, 60, 60).transform;
			game.monsterArrows[i].gameObject.SetActive(false);
		}

		// The debug tools, shown when MCP's debug setting is on.
		GameObject debugCanvas = Make.Canvas("DebugCanvas");
		Transform d = debugCanvas.transform;
		var debug = debugCanvas.AddComponent<DoodleJumpDebug>();
		debug.gameManager = game;
		game.debugSystem = debug;
		// The debug button sits near the top-left corner of the 1920x1080 layout.
		debug.debugButton = Make.Button("DebugButton", d, debug.ToggleDebug, "Debug", -880, 400, 120, 60).transform;
		debug.tiltText = Make.Text("TiltText", d, "", -700, 340, 400);
		debug.velocityText = Make.Text("VelocityText", d, "", -700, 300, 400);
		debug.movementForceAppliedText = Make.Text("ForceText", d, "", -700, 260, 400);
		debug.debugPanel = Make.Panel("DebugPanel", d, 0, 0, 800, 1000, false).transform;
		Transform p = debug.debugPanel;
		// Field rows run from 420 down to -140, 80 apart.
		debug.desktopMovementField = DebugField("DesktopMovement", p, 420, debug.ChangeDesktopMovement, debug.ResetDesktopMovement);
		debug.mobileMovementField = DebugField("MobileMovement", p, 340, debug.ChangeMobileMovement, debug.ResetMobileMovement);
		debug.accelerometerDeadzoneField = DebugField("AccelerometerDeadzone", p, 260, debug.ChangeAccelerometerDeadzone, debug.ResetAccelerometerDeadzone);
		debug.pointsOffsetField = DebugField("PointsOffset", p, 180, debug.ChangePointsOffset, debug.ResetPointsOffset);
		debug.minNumberOfPlatformsField = DebugField("MinPlatforms", p, 100, debug.ChangeMinPlatformsForSegment, debug.ResetMinPlatformsForSegment);
		debug.maxNumberOfPlatformsField = DebugField("MaxPlatforms", p, 20, debug.ChangeMaxPlatformsForSegment, debug.ResetMaxPlatformsForSegment);
		debug.minNumberOfAdditionalBrokenPlatformsField = DebugField("MinBrokenPlatforms", p, -60, debug.ChangeMinAdditionalBrokenPlatformsForSegment, debug.ResetMinAdditionalBrokenPlatformsForSegment);
		debug.maxNumberOfAdditionalBrokenPlatformsField = DebugField("MaxBrokenPlatforms", p, -140, debug.ChangeMaxAdditionalBrokenPlatformsForSegment, debug.ResetMaxAdditionalBrokenPlatformsForSegment);
		Make.Button("MobileMovementLogicButton", p, debug.SwitchMobileMovementLogicType, "Switch tilt logic", -100, -220, 400);
		Make.Button("MobileMovementLogicReset", p, debug.ResetMobileMovementLogicType, "Reset", 220, -220, 120);
		debug.enemyDropdown = Make.Add<TMP_Dropdown>("EnemyDropdown", p, -100, -300, 400, 60);
		// Options are in the same order as the enemy types looped over above.
		debug.enemyDropdown.AddOptions(new List<string> { "Troll", "Spider", "Wolf", "Wasp", "Bird", "Bat" });
		Make.Button("AddEnemyButton", p, debug.AddEnemy, "Add enemy", 220, -300, 160);
		Make.Button("AddRocketButton", p, debug.AddRocket, "Add rocket", -200, -380);
		Make.Button("AddShieldButton", p, debug.AddShield, "Add shield", 50, -380);
		Make.Button("ResetAllButton", p, debug.ResetAll, "Reset all", 0, -460);
	}
}
