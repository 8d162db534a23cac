/*
 * Builds the PlatformPlanet scene and the prefabs marked with Prefab paths: a slab scaled by the
 * game's constants, two UFOs, an accuracy marker and an empty particles object. The scene puts the
 * game manager on a camera placed at its follow offset and adds two more cameras drawn beneath it.
 * It also makes the holders, the floor, the UFO path ends and a five-colour list, then a HUD
 * canvas whose developer panel edits the manager's settings through its setters.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The scene PlatformPlanet, its slab, UFO and accuracy marker prefabs.</summary>
public static partial class Scenes
{
	/// <summary>A slab, full size: its renderer takes the colour of the gradient.</summary>
	[Prefab("Games/PlatformPlanet/Prefabs/Slab")]
	static GameObject PlatformPlanetSlab()
	{
		var slab = new GameObject("Slab");
		slab.AddComponent<MeshRenderer>();
		slab.AddComponent<Slab>();
		// The slab's size is its scale, so the mesh is read as a unit shape.
		slab.transform.localScale = new Vector3(PlatformPlanetGameManager.Constants.SLAB_WIDTH, PlatformPlanetGameManager.Constants.SLAB_HEIGHT, PlatformPlanetGameManager.Constants.SLAB_DEPTH);
		return slab;
	}

	static GameObject PlatformPlanetUFO(string name)
	{
		var ufo = new GameObject(name);
		ufo.AddComponent<UFO>();
		// Both UFOs get an empty one-second clip under the name "UFO_Wobble", so a play by that
		// name finds one.
		ufo.AddComponent<Animation>().AddClip(new AnimationClip { name = "UFO_Wobble", length = 1f }, "UFO_Wobble");
		return ufo;
	}

	[Prefab("Games/PlatformPlanet/Prefabs/UFO")]
	static GameObject PlatformPlanetUFO() { return PlatformPlanetUFO("UFO"); }

	[Prefab("Games/PlatformPlanet/Prefabs/UFO_Alt")]
	static GameObject PlatformPlanetUFOAlt() { return PlatformPlanetUFO("UFO_Alt"); }

	[Prefab("Games/PlatformPlanet/Prefabs/AccuracyMarker")]
	static GameObject PlatformPlanetAccuracyMarker()
	{
		var marker = new GameObject("AccuracyMarker");
		marker.AddComponent<MeshRenderer>();
		marker.AddComponent<AccuracyMarker>();
		return marker;
	}

	[Prefab("Games/PlatformPlanet/Prefabs/AccuracyEdgeParticles")]
	static GameObject PlatformPlanetParticles() { return new GameObject("AccuracyEdgeParticles"); }

	static TMP_InputField PlatformPlanetInput(string name, Transform parent, float y, string text, UnityAction<string> endEdit)
	{
		// Every developer input field sits at x 100 and is 400 wide.
		TMP_InputField field = Make.InputField(name, parent, 100, y);
		field.text = text;
		field.onEndEdit.AddListener(endEdit);
		return field;
	}

	static Slider PlatformPlanetSlider(string name, Transform parent, float y, float min, float max, float value, UnityAction<float> changed)
	{
		Slider slider = Make.Slider(name, parent, 100, y, 400, 30);
		// The value is set after both limits, so it is clamped to the final range; 920 lies within
		// 750 to 990.
		slider.maxValue = max;
		slider.minValue = min;
		slider.value = value;
		// The listener is added after the value is set, so building the slider does not call the
		// manager's setter.
		slider.onValueChanged.AddListener(changed);
		return slider;
	}

	[Scene("PlatformPlanet")]
	static void PlatformPlanetScene()
	{
		// When this returns true, nothing below is built.
		if (HandedOverToGameBase("PlatformPlanet")) return;

		// The main camera looks at the tower from its follow offset and carries the game.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(5, 1.5f, 5);
		// Yaw 225 points the camera's forward along (-0.71, 0, -0.71), from (5, 5) back toward the
		// origin, tilted 12 degrees down.
		camera.transform.rotation = Quaternion.Euler(12, 225, 0);
		var manager = camera.AddComponent<PlatformPlanetGameManager>();
		manager.mainCam = camera.AddComponent<Camera>();
		// The offset equals the start position, so following starts without a jump.
		camera.AddComponent<CameraFollow>().offset = new Vector3(5, 1.5f, 5);
		manager.sceneryCam = new GameObject("SceneryCamera").AddComponent<Camera>();
		// Lower depth draws first: background at -2, scenery at -1, then the main camera.
		manager.sceneryCam.depth = -1;
		manager.backgroundCam = new GameObject("BackgroundCamera").AddComponent<Camera>();
		manager.backgroundCam.depth = -2;

		manager.stackHolder = new GameObject("StackHolder").transform;
		manager.pieceHolder = new GameObject("PieceHolder").transform;
		// The floor the cut pieces land on; its top is the ground the base slab stands on.
		manager.floorTrans = new GameObject("Floor").transform;
		manager.floorTrans.position = new Vector3(0, -0.5f, 0);
		// The collider is 1 high around y -0.5, so its top is at 0; it spans 40 by 40.
		manager.floorTrans.gameObject.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
		manager.nextTargetMarker = new GameObject("NextTargetMarker");
		manager.uiHeightText = new GameObject("HeightText").AddComponent<TextMeshPro>();
		// The height text moves with the next-target marker.
		manager.uiHeightText.transform.SetParent(manager.nextTargetMarker.transform, false);
		manager.planetSurface = new GameObject("PlanetSurface").AddComponent<MeshRenderer>();
		manager.ufoStartPos = new GameObject("UFOStart").transform;
		// The UFO path runs diagonally across the origin, from (-12, 0, 12) to (12, 0, -12).
		manager.ufoStartPos.position = new Vector3(-12, 0, 12);
		manager.ufoEndPos = new GameObject("UFOEnd").transform;
		manager.ufoEndPos.position = new Vector3(12, 0, -12);
		manager.colours = new[] { new Color(0.95f, 0.45f, 0.3f), new Color(0.95f, 0.8f, 0.3f), new Color(0.4f, 0.8f, 0.45f), new Color(0.3f, 0.6f, 0.9f), new Color(0.65f, 0.45f, 0.85f) };

		// The HUD: the score, the average accuracy, the slide direction and the start button.
		GameObject hud = Make.Canvas("HUDCanvas");
		Transform h = hud.transform;
		manager.HUDCanvas = hud.GetComponent<Canvas>();
		manager.scoreUIText = Make.Text("Score", h, "", 0, 420, 400, 60);
		// These two are legacy UI texts, 40 high by default.
		manager.accuracyText = Make.Add<Text>("Accuracy", h, -700, 420, 400);
		manager.forwardBackwardLabel = Make.Add<Text>("ForwardBackward", h, -700, 370, 400);
		manager.startButton = Make.Button("StartButton", h, manager.BeginBuilding, "Start", 0, -420);

		// The developer panel and its button, in debug builds only; clicks do not drop while it is open.
		GameObject options = Make.Button("OptionsButton", h, () => manager.ShowHideOptions(true), "Options", 800, -420).gameObject;
		options.AddComponent<DisableOnCondition>().condition = new[] { DisableOnCondition.Condition.NonDebug };
		manager.devPanel = Make.Panel("DevPanel", h, 0, 0, 1000, 900, false);
		Transform d = manager.devPanel.transform;
		manager.minSpeedInput = PlatformPlanetInput("MinSpeed", d, 380, "0.5", manager.SetMinSpeed);
		manager.startSpeedInput = PlatformPlanetInput("StartSpeed", d, 300, "2", manager.SetStartSpeed);
		manager.speedDeltaInput = PlatformPlanetInput("SpeedDelta", d, 220, "0.0075", manager.SetSpeedDelta);
		// These two read their field's text; the inspector passes their int parameter a fixed value.
		manager.accuracyStepsInput = PlatformPlanetInput("AccuracySteps", d, 140, "4", text => manager.SetAccuracySteps(0));
		manager.colorStepsInput = PlatformPlanetInput("ColorSteps", d, 60, "6", text => manager.SetColorSteps(0));
		manager.moveCurveSlider = PlatformPlanetSlider("MoveCurve", d, -10, 0.4f, 4f, 1f, manager.SetMoveCurve);
		manager.bonusSizeSlider = PlatformPlanetSlider("BonusSize", d, -70, 0f, 1f, 0.2f, manager.SetBonusSize);
		manager.accThreshInput = PlatformPlanetSlider("AccuracyThreshold", d, -130, 750f, 990f, 920f, manager.SetAccuracyThreshold);
		// Smoothstep starts off and magnetic snap on; both are set without notifying, so the
		// manager's setters are not called here.
		manager.smoothStepToggle = Make.Toggle("SmoothStep", d, -200, -200);
		manager.smoothStepToggle.onValueChanged.AddListener(manager.SetSmoothstep);
		manager.magneticSnapToggle = Make.Toggle("MagneticSnap", d, 200, -200, true);
		manager.magneticSnapToggle.onValueChanged.AddListener(manager.SetMagneticSnap);
		Make.Button("ShowHideStack", d, manager.ShowHideStack, "Stack", -300, -300);
		Make.Button("ShowHidePieces", d, manager.ShowHidePieces, "Pieces", 0, -300);
		Make.Button("PiecesFall", d, manager.TogglePiecesFall, "Pieces fall", 300, -300);
		Make.Button("CloseButton", d, () => manager.ShowHideOptions(false), "Close", 0, -400);
	}
}
