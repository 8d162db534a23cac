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
	protected GameServer server;
	protected readonly StringWriter output = new StringWriter();
	protected readonly Player player;

	protected PlayerSession()
	{
		Serve(DataFile);
		MCP.userInfo = null;
		GamesScreen.returnPageIndex = -1;
		player = new Player(output);
	}

	static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");

	void Serve(string dataFile)
	{
		server = new GameServer(GameServer.FreePort(), dataFile);
		server.Start();
		MCP.serverURL = server.Url;
	}

	/// <summary>Puts in place of the test's server one whose data has the text replaced, as a change on the site.</summary>
	protected void ServeChanged(string text, string replacement)
	{
		server.Dispose();
		string file = Path.Combine(Directory.CreateDirectory(Application.persistentDataPath).FullName, "data.json");
		File.WriteAllText(file, File.ReadAllText(DataFile).Replace(text, replacement));
		Serve(file);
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

	/// <summary>Starts a game alone and waits while it hands over to GameBase, which shows its instructions.</summary>
	protected void StartAlone(string gameScene)
	{
		Xunit.Assert.True(player.Start(gameScene, true));
		Xunit.Assert.True(EngineLoop.RunUntil(() => Loaded("GameBase") && Loaded(gameScene) && GameBase.Instance.titleText.text != "", 5));
	}

	/// <summary>Moves the mouse onto a UI object, presses the button and lets it go.</summary>
	protected void ClickAt(string path)
	{
		Do(Mouse(EngineLoop.ScreenRect((RectTransform)Object(path).transform).center), "down", "up");
	}

	/// <summary>The player's command that moves the mouse to that screen point.</summary>
	protected static string Mouse(Vector2 at)
	{
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", at.x, at.y);
	}

	/// <summary>
	/// Opens a game from the games menu as a user would: turns the pages to its tile, presses Play,
	/// waits for GameBase and the game's scene, and goes from the instructions to the level select.
	/// </summary>
	protected void OpenGame(string tileName, string gameScene)
	{
		player.Start("Games_Screen", true);
		Do("wait 0.5");
		for (int page = 0; page < 3 && Object("GameButton~" + tileName + "/PlayButton") == null; page++) Do("click RightArrow", "wait 2");
		Do("click GameButton~" + tileName + "/PlayButton");
		Xunit.Assert.True(WaitFor(gameScene));
		Xunit.Assert.True(EngineLoop.RunUntil(() => GameBase.Instance != null && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Intro, 5));
		Do("click InstructionCanvas/PlayButton", "wait 0.2");
	}
}
