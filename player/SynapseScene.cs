/*
 * Builds the Synapse scene, unless HandedOverToGameBase reports true, in which case it builds
 * nothing. The camera holds the controller and the input script. The controller gets a GameMaster
 * parent, a quad prefab, a particle prefab and its speeds. The Plane primitive carries the grid
 * with its sphere object, and an empty World object is created last.
 */
using Games.Synapse;
using UnityEngine;

/// <summary>The scene Synapse: its camera with the controller and the input, the grid "Plane", "World".</summary>
public static partial class Scenes
{
	/// <summary>The teleports' burst; RemoveLevel destroys the copies by their tag.</summary>
	static GameObject TeleportParticle()
	{
		var go = new GameObject("TeleportParticle") { tag = "Respawn" };
		go.AddComponent<ParticleSystem>();
		return go;
	}

	[Scene("Synapse")]
	static void SynapseScene()
	{
		// When this returns true, the builder stops before creating any object.
		if (HandedOverToGameBase("Synapse")) return;

		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(0, 0, -10);
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		// An orthographic size of 6 shows 12 units of height.
		cam.orthographicSize = 6;
		var controller = camera.AddComponent<controllerScript>();
		camera.AddComponent<inputScript>();
		controller.gameMasterParent = new GameObject("GameMaster");
		// The quad prefab is built by an inline builder around a primitive.
		controller.quad = EngineLoop.CreatePrefab(() => GameObject.CreatePrimitive(PrimitiveType.Quad));
		controller.teleportParticle = EngineLoop.CreatePrefab(TeleportParticle).GetComponent<ParticleSystem>();
		controller.speed = 8;
		controller.fastRotateSpeed = 720;
		controller.slowRotateSpeed = 90;

		GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
		plane.name = "Plane";
		var grid = plane.AddComponent<gridScript>();
		grid.neuronSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		grid.neuronSphere.name = "Spark";
		// The sphere keeps a scale of one.
		grid.neuronSphere.transform.localScale = Vector3.one;

		new GameObject("World");
	}
}
