/*
 * Builds the DesertRush scene from code. A camera built by hand carries DesertGame, and most later
 * objects either get a reference to that game or are stored in one of its fields, so the game must
 * exist first. Cubes and the pickup are made once through EngineLoop.CreatePrefab and kept as
 * transforms for the game's pools, while NextStageCube and WallSoundTriggerCube are single scene
 * objects. A HUD canvas holds the score, the stage system's reverse sign and the game's own pause
 * and game-over panels. A separate debug canvas wires each tuning field, the dropdown and the
 * toggles to DesertGameDebugSystem methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The scene DesertRush, its cube prefabs and the prefabs it loads by path.</summary>
public static partial class Scenes
{
	/// <summary>A cube of the lanes' grid; movers and triggers as the game reads them.</summary>
	static GameObject DesertCube(string name, bool trigger, bool mover)
	{
		// No mesh or renderer is added. The cube is an empty object scaled to 0.75, the same scale
		// as the player, and gets only the parts its flags ask for.
		var cube = new GameObject(name);
		cube.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		// StageCube passes false here, so level cubes have no collider at all.
		if (trigger)
		{
			// A little smaller than its cell, so that a cube in the next cell does not touch it.
			var box = cube.AddComponent<BoxCollider>();
			box.size = new Vector3(0.9f, 0.9f, 0.9f);
			box.isTrigger = true;
		}
		// BadCube, NextStageCube and WallSoundTriggerCube set both flags; only StageCube sets
		// neither.
		if (mover) cube.AddComponent<DesertGameCubeMover>();
		return cube;
	}

	/// <summary>
	/// The pickup has no mesh. Every pooled copy shares this trigger box and a rotater set to (0,
	/// 0, 2).
	/// </summary>
	static GameObject DesertPickup()
	{
		var pickup = new GameObject("Pickup");
		// Its spawn rotation, which ResetPickup restores.
		pickup.transform.localEulerAngles = new Vector3(-90, 0, 0);
		pickup.AddComponent<BoxCollider>().isTrigger = true;
		pickup.AddComponent<DesertGamePickupRotater>().rotationVectorScalar = new Vector3(0, 0, 2);
		return pickup;
	}

	/// <summary>
	/// Both prefabs are empty objects named after the last part of their path, and no builder here
	/// passes them to CreatePrefab.
	/// </summary>
	[Prefab("Games/DesertRush/Prefabs/WaterDrops")]
	static GameObject DesertWaterDrops() { return new GameObject("WaterDrops"); }

	[Prefab("Games/DesertRush/Prefabs/GreenCubes")]
	static GameObject DesertGreenCubes() { return new GameObject("GreenCubes"); }

	/// <summary>A cell of the debug panel's stage preview: its image and its coordinates.</summary>
	[Prefab("Games/DesertRush/Prefabs/DebugBlock")]
	static GameObject DesertDebugBlock()
	{
		// Built with a null parent, so each copy is a root object. The coordinate text covers the
		// same 40 by 40 rect, centred over the image.
		Image block = Make.Image("DebugBlock", null, 0, 0, 40, 40);
		Make.Text("CoordText", block.transform, "", 0, 0, 40, 40);
		return block.gameObject;
	}

	/// <summary>A tuning field of the debug panel, set on end of edit, with its reset button.</summary>
	static TMP_InputField DebugField(string name, Transform parent, float y, UnityAction change, UnityAction reset)
	{
		// The field sits at x -60 and its 120-wide reset button at x 240 on the same y, so each
		// call makes one row of the panel.
		TMP_InputField field = Make.InputField(name, parent, -60, y);
		// The edited string is dropped: change takes no argument, so it only learns that an edit
		// ended.
		field.onEndEdit.AddListener(s => change());
		Make.Button(name + "Reset", parent, reset, "Reset", 240, y, 120);
		return field;
	}

	[Scene("DesertRush")]
	static void DesertRushScene()
	{
		// Made by hand rather than through MainCamera. No orthographic flag is set, so the camera
		// keeps Unity's perspective default, placed 1.5 up and 3.85 behind the origin.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(0, 1.5f, -3.85f);
		camera.AddComponent<AudioListener>();
		var game = camera.AddComponent<DesertGame>();
		game.gameCamera = camera.AddComponent<Camera>();

		// Empty transforms that the game uses as parents; none gets a component here.
		game.background = new GameObject("Background").transform;
		game.lanesParent = new GameObject("Lanes").transform;
		game.desertFloor = new GameObject("DesertFloor").transform;
		game.desertObjectsParent = new GameObject("DesertObjects").transform;
		// SetParent with false keeps the local values, and the parent sits at the origin, so the
		// position set two lines on is the same in world and local space.
		var billboard = new GameObject("Billboard").AddComponent<DesertGameBillboard>();
		billboard.transform.SetParent(game.desertObjectsParent, false);
		billboard.transform.position = new Vector3(3, 0, 10);
		billboard.gameManager = game;
		game.cubePoolTrans = new GameObject("CubePool").transform;
		game.pickupPoolTrans = new GameObject("PickupPool").transform;
		// Level cubes are plain, while bad cubes are triggers with a mover. Both are stored as
		// transforms, the type the game's fields take.
		game.levelCubePrefab = EngineLoop.CreatePrefab(() => DesertCube("StageCube", false, false)).transform;
		game.badCubePrefab = EngineLoop.CreatePrefab(() => DesertCube("BadCube", true, true)).transform;
		game.pickupPrefab = EngineLoop.CreatePrefab(DesertPickup).transform;
		// These two are scene instances, not prefabs. The chained assignment on the next line
		// starts both at x 1000, far from the player at (0, 0, 2).
		game.nextStageCube = DesertCube("NextStageCube", true, true).transform;
		game.wallSoundTriggerCube = DesertCube("WallSoundTriggerCube", true, true).transform;
		game.nextStageCube.position = game.wallSoundTriggerCube.position = new Vector3(1000, 0, 0);

		// The player's cube: a kinematic body, so that its box meets the walls' and pickups' triggers.
		var player = new GameObject("Player").AddComponent<DesertGamePlayer>();
		player.transform.position = new Vector3(0, 0, 2);
		player.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		player.gameObject.AddComponent<BoxCollider>();
		player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		// The face renderer gets no sprite here; the three face sprites go to the player instead.
		// Resources.Load gives null for a path that does not exist.
		var face = new GameObject("Face").AddComponent<SpriteRenderer>();
		face.transform.SetParent(player.transform, false);
		player.happySprite = Resources.Load<Sprite>("Games/DesertRush/Sprites/HappyFace");
		player.unhappySprite = Resources.Load<Sprite>("Games/DesertRush/Sprites/UnhappyFace");
		player.scaredSprite = Resources.Load<Sprite>("Games/DesertRush/Sprites/ScaredFace");
		player.gameManager = game;
		game.player = player;

		// The two move clips go into an array; every other sound is a single clip.
		game.moveSounds = new[] { Resources.Load<AudioClip>("Games/DesertRush/Audio/Move1"), Resources.Load<AudioClip>("Games/DesertRush/Audio/Move2") };
		game.pickupCollectSound = Resources.Load<AudioClip>("Games/DesertRush/Audio/PickupCollect");
		game.playerSuccessSound = Resources.Load<AudioClip>("Games/DesertRush/Audio/PlayerSuccess");
		game.playerFailureSound = Resources.Load<AudioClip>("Games/DesertRush/Audio/PlayerFailure");
		game.wallPassSound = Resources.Load<AudioClip>("Games/DesertRush/Audio/WallPass");

		GameObject hud = Make.Canvas("HUD");
		game.scoreNumber = Make.Text("Score", hud.transform, "1", 0, 450, 200, 80);
		var stages = new GameObject("StageSystem").AddComponent<DesertGameStageSystem>();
		stages.gameManager = game;
		// The reverse sign is hidden in two ways, scaled to zero and made inactive, so showing it
		// takes an active object and a nonzero scale.
		stages.reverseSign = Make.Image("ReverseSign", hud.transform, 0, 250, 300, 150).transform;
		stages.reverseSign.localScale = Vector3.zero;
		stages.reverseSign.gameObject.SetActive(false);
		game.stageSystem = stages;

		// Started alone, the game shows its own pause and game-over panels.
		game.pausePanel = Make.Panel("PausePanel", hud.transform, 0, 0, 600, 400, false).transform;
		Make.Button("ResumeButton", game.pausePanel, game.TogglePause, "Resume");
		// The game-over field holds a whole canvas, not a panel. It is deactivated only after its
		// panel, score text and restart button are built under it.
		game.gameOverPanel = Make.Canvas("GameOver").transform;
		GameObject panel = Make.Panel("GameOverPanel", game.gameOverPanel, 0, 0, 800, 600);
		Make.Text("Score", panel.transform, "", 0, 100, 400, 80);
		Make.Button("RestartButton", panel.transform, game.Restart, "Restart", 0, -150);
		game.gameOverPanel.gameObject.SetActive(false);

		// The debug tools: a button that opens the tuning panel, and the stage and position texts.
		GameObject debugCanvas = Make.Canvas("DebugCanvas");
		var debug = debugCanvas.AddComponent<DesertGameDebugSystem>();
		debug.gameManager = game;
		game.debugSystem = debug;
		// The debug button lives on the debug canvas, outside the tuning panel, at (850, 400).
		debug.debugButton = Make.Button("DebugButton", debugCanvas.transform, debug.ToggleDebug, "Debug", 850, 400, 120).transform;
		debug.currentStageText = Make.Text("CurrentStageText", debugCanvas.transform, "", -750, 400, 300, 80);
		debug.currentPositionText = Make.Text("CurrentPositionText", debugCanvas.transform, "", -750, 320, 300);
		// Six tuning rows follow, from y 400 down to 0 in steps of 80. Then come the force-stage
		// row at -80, the toggle rows at -200 and -280, and Reset all at -380.
		Transform p = Make.Panel("DebugPanel", debugCanvas.transform, 0, 0, 1400, 900, false).transform;
		debug.debugPanel = p;
		debug.playerRotateTimeField = DebugField("PlayerRotateTime", p, 400, debug.ChangePlayerRotateTime, debug.ResetPlayerRotateTime);
		debug.startWallSpeedField = DebugField("StartWallSpeed", p, 320, debug.ChangeStartWallSpeed, debug.ResetStartWallSpeed);
		debug.maxWallSpeedField = DebugField("MaxWallSpeed", p, 240, debug.ChangeMaxWallSpeed, debug.ResetMaxWallSpeed);
		debug.pointsField = DebugField("Points", p, 160, debug.ChangePoints, debug.ResetPoints);
		debug.minStepsFromHoleField = DebugField("MinStepsFromHole", p, 80, debug.ChangeMinStepsFromHole, debug.ResetMinStepsFromHole);
		debug.maxStepsFromHoleField = DebugField("MaxStepsFromHole", p, 0, debug.ChangeMaxStepsFromHole, debug.ResetMaxStepsFromHole);
		// At x -60 and 400 wide, the dropdown spans -260 to 140. The < and > buttons sit just
		// outside it at -320 and 200, and its caption is a text made for it here.
		debug.forceStageDropdown = Make.Add<TMP_Dropdown>("ForceStageDropdown", p, -60, -80, 400, 60);
		debug.forceStageDropdown.captionText = Make.Text("Label", debug.forceStageDropdown.transform, "", 0, 0, 380, 50);
		// The chosen index is dropped; ChangeForceStageSelection takes no argument.
		debug.forceStageDropdown.onValueChanged.AddListener(v => debug.ChangeForceStageSelection());
		debug.prevForceStageButton = Make.Button("PrevForceStageButton", p, debug.PreviousOptionForForceStageDropdown, "<", -320, -80, 80).transform;
		debug.nextForceStageButton = Make.Button("NextForceStageButton", p, debug.NextOptionForForceStageDropdown, ">", 200, -80, 80).transform;
		Make.Button("ForceStageReset", p, debug.ResetForceStageSelection, "Reset", 320, -80, 120);
		// The stage preview area is 360 by 200, and a BlockDisplay panel of the same size fills
		// it.
		debug.stageDisplay = Make.Panel("StageDisplay", p, 500, 200, 360, 200).transform;
		Make.Panel("BlockDisplay", debug.stageDisplay, 0, 0, 360, 200);
		// Only the button's TextMeshProUGUI is kept in the debug system's field. The label starts
		// as REVERSAL FORCE ON.
		debug.reversalForceToggleText = Make.Button("ReversalForceToggle", p, debug.ToggleReversalModeForce, "REVERSAL FORCE ON", -300, -200, 400).GetComponentInChildren<TextMeshProUGUI>();
		Make.Button("ReversalForceReset", p, debug.ResetForceReversalMode, "Reset", 0, -200, 120);
		// Same pattern as the reversal row: the label's text component is kept, starting as MOVE
		// DESERT ON.
		debug.moverDesertToggleText = Make.Button("MoveDesertToggle", p, debug.ToggleShouldMoveDesert, "MOVE DESERT ON", -300, -280, 400).GetComponentInChildren<TextMeshProUGUI>();
		Make.Button("MoveDesertReset", p, debug.ResetShouldMoveDesert, "Reset", 0, -280, 120);
		Make.Button("ResetAllButton", p, debug.ResetAll, "Reset all", 0, -380);
	}
}
