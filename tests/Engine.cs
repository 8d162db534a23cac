using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns in it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A clean engine for each test: no objects, time at zero, PlayerPrefs in a folder of the test's own.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		Debug.ToConsole = Environment.GetEnvironmentVariable("TEST_LOG") == "1";
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N"));
		Application.dataPath = Application.persistentDataPath;
		// Each test is a new run of the app in this process, with the debug tools off.
		NewRun();
		MCP.isDebug = false;
		// The same random numbers on every run, so a test sees the same play each time.
		UnityEngine.Random.InitState(1);
	}

	/// <summary>
	/// Ends the last run of the app in this process: its objects and the singletons of the last run go,
	/// and the sound manager's flag that the last run ended (set when it was destroyed) is cleared.
	/// </summary>
	protected static void NewRun()
	{
		EngineLoop.Reset();
		SceneTransitionManager.DestroyInstance();
		typeof(SoundManager).GetField("isQuitting", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.ResourcesPath = null;
		Directory.Delete(Application.persistentDataPath, true);
	}

	protected static void Seconds(float s) { EngineLoop.Run(s); }

	/// <summary>Resources.Load reads a copy of the data files in the test's data folder, where the editors save.</summary>
	protected static void CopyResources()
	{
		string from = EngineLoop.ResourcesPath, to = Path.Combine(Application.dataPath, "Resources");
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(to + file.Substring(from.Length)));
			File.Copy(file, to + file.Substring(from.Length));
		}
		EngineLoop.ResourcesPath = to;
	}
}
