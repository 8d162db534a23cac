using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A test that drives the player as a user would, with the server stand-in started in the test's
/// own process.
/// </summary>
public abstract class PlayerSession : EngineTest
{
	protected readonly GameServer server;
	protected readonly StringWriter output = new StringWriter();
	protected readonly Player player;

	protected PlayerSession()
	{
		server = new GameServer(GameServer.FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
		server.Start();
		MCP.serverURL = server.Url;
		MCP.userInfo = null;
		GamesScreen.returnPageIndex = -1;
		player = new Player(output);
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	protected void Do(params string[] commands)
	{
		foreach (string c in commands) player.Execute(c);
	}

	protected static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

	/// <summary>Runs the loop until the scene is loaded; false when it is not within the seconds.</summary>
	protected static bool WaitFor(string scene, float seconds = 10) { return EngineLoop.RunUntil(() => Loaded(scene), seconds); }

	protected static GameObject Object(string path) { return Player.Find(path); }
}
