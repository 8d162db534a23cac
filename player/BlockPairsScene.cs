using System.Collections.Generic;
using UnityEngine;

/// <summary>The scene BlockPairs: its cube, the bubble prefab, the fish and the cubes' pictures.</summary>
public static partial class Scenes
{
	const string fishSheet = "Games/Brain-Pairs/Sprites/fish-spritesheet";

	/// <summary>A cube: its collider takes the click, its back (tagged CubeBack) shows the picture, and it
	/// plays an animation when paired.</summary>
	static GameObject PairCube()
	{
		GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		cube.name = "Cube";
		var anim = cube.AddComponent<Animation>();
		anim.clip = new AnimationClip { name = "CubePaired", length = 0.5f };
		anim.playAutomatically = false;
		var back = new GameObject("CubeBack") { tag = "CubeBack" };
		back.AddComponent<MeshRenderer>();
		back.transform.SetParent(cube.transform, false);
		return cube;
	}

	/// <summary>A bubble that rises until clicked; its mesh collider takes the click.</summary>
	static GameObject BubblePrefab()
	{
		GameObject bubble = GameObject.CreatePrimitive(PrimitiveType.Quad);
		bubble.name = "Bubble";
		bubble.AddComponent<Bubble>();
		return bubble;
	}

	/// <summary>A fish that swims on its own and picks a new action when clicked.</summary>
	static GameObject Fish(string name, float x, float y)
	{
		var fish = new GameObject(name);
		fish.transform.position = new Vector3(x, y, 95);
		fish.AddComponent<SpriteRenderer>();
		fish.AddComponent<BoxCollider2D>();
		fish.AddComponent<YellowFish>();
		return fish;
	}

	[Scene("BlockPairs")]
	static void BlockPairsScene()
	{
		if (HandedOverToGameBase("BlockPairs")) return;

		// The fish sheet's 24 frames: idle right, idle left, swim right, swim left.
		for (int i = 0; i < 24; i++)
		{
			EngineLoop.RegisterAsset(fishSheet + "/fish-spritesheet_" + i.ToString("00"), Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)));
		}
		GameObject camera = MainCamera();
		camera.GetComponent<Camera>().orthographicSize = 5f;
		var manager = new GameObject("GameManager").AddComponent<Games.BlockPairs.GameManager>();
		manager.gameMasterParent = new GameObject("GameMasterParent");
		manager.staticFish = new[] { Fish("YellowFish", -6.5f, -3.5f), Fish("YellowFish2", 6.5f, 3f) };
		manager.bubblePrefab = EngineLoop.CreatePrefab(BubblePrefab);
		manager.Cubes = new[] { EngineLoop.CreatePrefab(PairCube) };
		manager.normalImages = new List<Material>();
		foreach (string picture in System.Enum.GetNames(typeof(Games.BlockPairs.CubeType)))
		{
			manager.normalImages.Add(new Material(Shader.Find("Unlit/Texture")) { name = picture });
		}
	}
}
