using UnityEngine;
using UnityEngine.UI;

/// <summary>The scene HexConnect and its hex prefab.</summary>
public static partial class Scenes
{
	/// <summary>A hex: its image, its topper with an icon, and a collider that takes the click.</summary>
	static GameObject HexPrefab()
	{
		GameObject hex = Make.Panel("Hex", null, 0, 0, 100, 88);
		Make.Image("HexImage", hex.transform, 0, 0, 100, 88);
		Image topper = Make.Image("Topper", hex.transform, 0, 0, 50, 50);
		Make.Image("Icon", topper.transform, 0, 0, 40, 40);
		topper.gameObject.SetActive(false);
		hex.AddComponent<ProcessHex>();
		hex.AddComponent<RotateHex>();
		hex.AddComponent<BoxCollider2D>().size = new Vector2(100, 88);
		return hex;
	}

	/// <summary>An orthographic main camera that sees canvas pixels as world units.</summary>
	static GameObject MainCamera()
	{
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		go.transform.position = new Vector3(0, 0, -10);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 540;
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
		var manager = camera.AddComponent<HexConnect.GameManager>();
		var generate = camera.AddComponent<HexConnect.GenerateLevel>();
		manager.localCanvas = canvas;
		manager.backgroundObj = Make.Image("Background", canvas.transform, 0, 0, 1920, 1080).gameObject;
		generate.localCanvas = canvas;
		generate.hexParent = Make.Panel("HexParent", canvas.transform, 0, 0, 1200, 800);
		generate.hexPrefab = EngineLoop.CreatePrefab(HexPrefab);
		manager.robotObj = Make.Image("Robot", canvas.transform, -750, -350, 200, 200);
		manager.sadRobot = Resources.Load<Sprite>("Games/HexConnect/robotSad");
		manager.happyRobot = Resources.Load<Sprite>("Games/HexConnect/robotHappy");
		manager.happyRobotLightOff = Resources.Load<Sprite>("Games/HexConnect/robotHappyLightOff");
		manager.robotEndAnimSprites = new[] { manager.happyRobotLightOff, manager.happyRobot, manager.happyRobotLightOff };
		manager.toggleRotDirButton = (RectTransform)Make.Button("RotateDirectionButton", canvas.transform, manager.ToggleRotDir, null, 750, -350, 120, 120).transform;
		manager.toastMessagePrefab = Resources.Load<GameObject>("Prefabs/GUI Elements/ToastMessage");
	}
}
