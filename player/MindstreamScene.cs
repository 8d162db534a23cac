using UnityEngine;

/// <summary>The scene Mindstream: the manager on the main camera, the board's parent, the canvas for its toast, and the six level files.</summary>
public static partial class Scenes
{
	[Scene("Mindstream")]
	static void MindstreamScene()
	{
		GameObject camera = MainCamera();
		Camera cam = camera.GetComponent<Camera>();
		cam.orthographicSize = 4;
		camera.transform.position = new Vector3(0, 0.5f, -10);
		var manager = camera.AddComponent<Games.MindStream.GameManager>();
		manager.gameMasterParent = new GameObject("MindStream");
		manager.localCanvas = CameraCanvas(cam);
		manager.file_5x5 = Resources.Load<TextAsset>("MindStream/JSON/levels_grid_5x5");
		manager.file_6x6 = Resources.Load<TextAsset>("MindStream/JSON/levels_grid_6x6");
		manager.file_7x7 = Resources.Load<TextAsset>("MindStream/JSON/levels_grid_7x7");
		manager.file_8x8 = Resources.Load<TextAsset>("MindStream/JSON/levels_grid_8x8");
		manager.file_9x9 = Resources.Load<TextAsset>("MindStream/JSON/levels_grid_9x9");
		manager.file_12x12 = Resources.Load<TextAsset>("MindStream/JSON/levels_grid_12x12");
	}
}
