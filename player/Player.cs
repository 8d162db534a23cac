using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the engine stand-in's loop and carries out the player's commands: wait, show, click, type,
/// mouse, down, up, key and quit. Tests drive the same object.
/// </summary>
public class Player
{
	public const string FirstScene = "Splash_Screen";
	readonly TextWriter output;

	public bool Ended { get; private set; }

	public Player(TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Registers the scenes and loads the given one; an unknown scene is reported and ends the player.</summary>
	public bool Start(string scene, bool named)
	{
		EngineLoop.Reset();
		// The window opens at the app's own default size, the one the splash sets on a first run.
		Screen.SetResolution(1024, 576, false);
		Scenes.Register();
		SceneManager.sceneLoaded += (s, mode) => output.WriteLine("loaded scene " + s.name);
		SceneManager.sceneUnloaded += s => { if (s.buildIndex >= 0) output.WriteLine("unloaded scene " + s.name); };
		if (!EngineLoop.HasScene(scene))
		{
			output.WriteLine("Unknown scene: " + scene);
			if (named) { Ended = true; return false; }
			output.WriteLine("Running with no scene.");
		}
		else
		{
			// Past the splash the app already holds the app links: they are fetched as the splash does.
			if (scene != FirstScene) FetchAppLinks();
			SceneManager.LoadScene(scene);
		}
		EngineLoop.Frame();
		return true;
	}

	/// <summary>Asks the server for the app links with the splash's call and retries, and runs the loop until they come or the tries are spent.</summary>
	static void FetchAppLinks()
	{
		var runner = new GameObject("AppLinks").AddComponent<CoroutineHandler>();
		bool done = false;
		Action<int> ask = null;
		ask = retry =>
		{
			if (retry > 5) done = true;
			else runner.StartNewCoroutine(MCP.GetAppLinks(() => done = true, ask, retry));
		};
		ask(0);
		EngineLoop.RunUntil(() => done, 30);
		UnityEngine.Object.Destroy(runner.gameObject);
	}

	/// <summary>Carries out one command line; says so when it is not understood.</summary>
	public void Execute(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return;
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		try
		{
			switch (parts[0])
			{
				case "wait": EngineLoop.Run(Number(arg)); break;
				case "show": Show(); break;
				case "click": Click(arg); break;
				case "type": Type(arg); break;
				case "mouse": Mouse(arg); break;
				case "down": Input.SetMouseButton(0, true); EngineLoop.Frame(); break;
				case "up": Input.SetMouseButton(0, false); EngineLoop.Frame(); break;
				case "key": Key(arg); break;
				case "quit": Ended = true; break;
				default: output.WriteLine("Unknown command: " + parts[0]); break;
			}
		}
		catch (FormatException) { output.WriteLine("Bad argument: " + line); }
		if (EngineLoop.QuitRequested) Ended = true;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>The path of an object from its scene root, names joined by '/'.</summary>
	public static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static GameObject[] Active() { return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToArray(); }

	/// <summary>
	/// Finds the active object at a path from its scene root, else the first active one whose path
	/// ends with the given names. "#N" at the end picks the Nth of objects that share the path.
	/// </summary>
	public static GameObject Find(string path)
	{
		int n = 1;
		int hash = path.LastIndexOf('#');
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
		else n = 1;
		GameObject[] all = Active();
		GameObject[] exact = all.Where(g => PathOf(g.transform) == path).ToArray();
		GameObject[] matches = exact.Length > 0 ? exact : all.Where(g => ("/" + PathOf(g.transform)).EndsWith("/" + path)).ToArray();
		return n >= 1 && n <= matches.Length ? matches[n - 1] : null;
	}

	/// <summary>The path that Find takes back to this object: "#N" marks the Nth of several with one path.</summary>
	static string Address(GameObject go, GameObject[] all)
	{
		string path = PathOf(go.transform);
		GameObject[] same = all.Where(g => PathOf(g.transform) == path).ToArray();
		return same.Length > 1 ? path + "#" + (Array.IndexOf(same, go) + 1) : path;
	}

	void Show()
	{
		var names = new List<string>();
		for (int i = 0; i < SceneManager.sceneCount; i++) if (SceneManager.GetSceneAt(i).isLoaded) names.Add(SceneManager.GetSceneAt(i).name);
		output.WriteLine("scenes: " + string.Join(", ", names));
		foreach (GameObject go in Active())
		{
			string text = go.GetComponent<Text>() != null && go.GetComponent<Text>().enabled ? go.GetComponent<Text>().text
				: go.GetComponent<TMP_Text>() != null && go.GetComponent<TMP_Text>().enabled ? go.GetComponent<TMP_Text>().text
				: go.GetComponent<TextMesh>() != null ? go.GetComponent<TextMesh>().text : null;
			if (!string.IsNullOrEmpty(text)) output.WriteLine("text " + PathOf(go.transform) + ": " + text.Replace("\n", "\\n"));
		}
		foreach (GUI.Control c in GUI.Shown)
			output.WriteLine("gui " + c.kind + ": " + c.text.Replace("\n", "\\n"));
		GameObject[] all = Active();
		foreach (GameObject go in all)
		{
			Vector2? at = Clickable(go);
			if (at.HasValue) output.WriteLine(string.Format(CultureInfo.InvariantCulture, "click {0} ({1:F0}, {2:F0})", Address(go, all), at.Value.x, at.Value.y));
		}
	}

	/// <summary>Where an interactable UI object or a collider that takes mouse messages shows on screen; null for others.</summary>
	static Vector2? Clickable(GameObject go)
	{
		var sel = go.GetComponent<Selectable>();
		if (sel != null && sel.enabled) return sel.IsInteractable() && go.transform is RectTransform ? EngineLoop.ScreenRect((RectTransform)go.transform).center : (Vector2?)null;
		// A collider is clickable when a script of its object takes the mouse, or when it is part of a
		// screen canvas, where a script finds it under the mouse.
		bool collider = go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null;
		Canvas canvas = go.GetComponentInParent<Canvas>();
		bool onScreenCanvas = go.transform is RectTransform && canvas != null && canvas.rootCanvas.renderMode != RenderMode.WorldSpace;
		bool takesMouse = onScreenCanvas || go.GetComponents<MonoBehaviour>().Any(m => m.GetType().GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null);
		if (!collider || !takesMouse) return null;
		return ScreenPoint(go);
	}

	/// <summary>Where a collider shows on screen: on a screen-overlay canvas by its rectangle, elsewhere
	/// through the main camera; null when there is none.</summary>
	static Vector2? ScreenPoint(GameObject go)
	{
		Canvas canvas = go.GetComponentInParent<Canvas>();
		if (go.transform is RectTransform && canvas != null && canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay) return EngineLoop.ScreenRect((RectTransform)go.transform).center;
		Camera cam = Camera.main;
		return cam == null ? (Vector2?)null : (Vector2)cam.WorldToScreenPoint(go.transform.position);
	}

	void Click(string path)
	{
		GameObject go = Find(path);
		var control = go == null ? GUI.Shown.Find(c => (c.kind == "button" || c.kind.StartsWith("toggle")) && c.text.StartsWith(path)) : null;
		if (control != null)
		{
			// A button or toggle of the immediate-mode GUI, clicked by its label, less a toggle's mark.
			GUI.ClickNext(control.kind == "button" ? control.text : control.text.Substring(0, control.text.Length - 4));
			EngineLoop.Frame();
			return;
		}
		if (go == null) { output.WriteLine("No active object: " + path); return; }
		Vector2? at = ScreenPoint(go);
		if (go.GetComponent<Selectable>() == null && (go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null) && at.HasValue)
		{
			// A collider is clicked with the mouse, so the engine's OnMouse* messages reach it.
			Input.mousePosition = at.Value;
			Input.SetMouseButton(0, true);
			EngineLoop.Frame();
			Input.SetMouseButton(0, false);
			EngineLoop.Frame();
			return;
		}
		if (!EngineLoop.Click(go)) output.WriteLine("Not clickable: " + path);
		EngineLoop.Frame();
	}

	void Type(string arg)
	{
		string[] p = arg.Split(new[] { ' ' }, 2);
		GameObject go = Find(p[0]);
		string text = p.Length > 1 ? p[1] : "";
		var field = go == null ? null : go.GetComponent<InputField>();
		var tmp = go == null ? null : go.GetComponent<TMP_InputField>();
		if (field != null) { field.ActivateInputField(); field.text = text; field.DeactivateInputField(); }
		else if (tmp != null) { tmp.ActivateInputField(); tmp.text = text; tmp.DeactivateInputField(); }
		else { output.WriteLine("No input field: " + p[0]); return; }
		EngineLoop.Frame();
	}

	void Mouse(string arg)
	{
		string[] p = arg.Split(' ');
		Input.mousePosition = new Vector3(Number(p[0]), Number(p[1]), 0);
		EngineLoop.Frame();
	}

	void Key(string arg)
	{
		string[] p = arg.Split(' ');
		KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), p[0], true);
		Input.SetKey(key, true);
		if (p.Length > 1) EngineLoop.Run(Number(p[1]));
		else EngineLoop.Frame();
		Input.SetKey(key, false);
		EngineLoop.Frame();
	}
}
