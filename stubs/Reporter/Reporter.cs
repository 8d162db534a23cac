// Stand-in for the log-viewer component that the app's ReporterGUI draws: it collects the lines
// that the app logs and draws them, newest last, through the engine's immediate-mode GUI.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	const int shownLines = 20;
	readonly List<string> lines = new List<string>();

	void OnEnable()
	{
		Application.logMessageReceived += Collect;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= Collect;
	}

	void Collect(string message, string stackTrace, LogType type)
	{
		lines.Add(type == LogType.Log ? message : type + ": " + message);
	}

	/// <summary>Draws the last lines logged, one label each.</summary>
	public void OnGUIDraw()
	{
		int first = Mathf.Max(0, lines.Count - shownLines);
		for (int i = first; i < lines.Count; i++)
		{
			GUI.Label(new Rect(10, 10 + (i - first) * 20, Screen.width - 20, 20), lines[i]);
		}
	}
}
