using UnityEngine;

/// <summary>The scene BrainBlocks and its cube and thruster prefabs.</summary>
public static partial class Scenes
{
	/// <summary>A tile: a cube whose collider takes the click; the game adds its GameBlock to each copy.</summary>
	static GameObject Tile(string name)
	{
		GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		cube.name = name;
		return cube;
	}

	/// <summary>The rocket thruster set under a board when it flies off.</summary>
	static GameObject Thruster()
	{
		var thruster = new GameObject("Thruster");
		thruster.AddComponent<ParticleSystem>();
		thruster.AddComponent<ParticleSystemRenderer>();
		return thruster;
	}

	[Scene("BrainBlocks")]
	static void BrainBlocksScene()
	{
		GameObject camera = MainCamera();
		camera.transform.position = new Vector3(0.225f, -0.4f, -10f);
		camera.GetComponent<Camera>().orthographicSize = 4f;
		var manager = camera.AddComponent<Games.BrainBlocks.GameManager>();
		manager.gridHolder = new GameObject("GridHolder");
		manager.CubeCorrect = EngineLoop.CreatePrefab(() => Tile("CubeCorrect"));
		manager.CubeIncorrect = EngineLoop.CreatePrefab(() => Tile("CubeIncorrect"));
		manager.thrusterPrefab = EngineLoop.CreatePrefab(Thruster);
	}
}
