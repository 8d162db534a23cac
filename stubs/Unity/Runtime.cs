// Stand-in for the Unity engine's runtime services: Time, Input (a scripted state), Debug (standard
// output), Application, Screen, PlayerPrefs (a file under Application.persistentDataPath), Cursor,
// SystemInfo and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unity's inputString gives a line feed for Return and a backspace character for Backspace.
	/// Here Return adds a carriage return (char 13), Backspace adds nothing, and letters stay lower
	/// case even with Shift held.
	/// </summary>
	public static class Time
	{
		static float frameDelta, scale = 1;
		internal static bool inFixedStep, inEndOfFrame;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		/// <summary>Stand-in: the frame's scaled delta, unsmoothed; while time is stopped it keeps its last
		/// value, as the engine's smoothing is not updated then.</summary>
		public static float smoothDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		public static float timeScale
		{
			get { return scale; }
			set { if (value < 0) throw new ArgumentException("Time.timeScale is out of range."); scale = value; }
		}

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			frameDelta = dt * scale;
			if (scale > 0) smoothDeltaTime = frameDelta;
			time += frameDelta;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			frameDelta = 0; smoothDeltaTime = 0; scale = 1; time = 0; unscaledTime = 0; realtimeSinceStartup = 0; unscaledDeltaTime = 0;
			fixedDeltaTime = 0.02f; fixedTime = 0; frameCount = 0; inFixedStep = false; inEndOfFrame = false;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), wasHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static string typed = "", nextTyped = "";
		static readonly List<Touch> touchList = new List<Touch>();

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static string inputString { get { return typed; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		/// <summary>Stand-in: holds or releases a key (mouse buttons are Mouse0..Mouse6); the change shows as
		/// GetKeyDown/GetKeyUp in the next frame, and a key that types a character (Return, a space, a letter,
		/// a digit or a sign) adds it to that frame's inputString.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && !held.Contains(key) && (key == KeyCode.Return || key >= KeyCode.Space && key < KeyCode.Delete)) nextTyped += (char)key;
			if (pressed) held.Add(key); else held.Remove(key);
		}

		/// <summary>Stand-in: holds or releases a mouse button.</summary>
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		/// <summary>Maps the engine's key names ("a", "1", "space", "up", "left shift", "escape") to key codes.</summary>
		public static KeyCode KeyFromName(string name)
		{
			string n = name.ToLowerInvariant().Trim();
			if (n.Length == 1 && char.IsLetter(n[0])) return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			switch (n)
			{
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": case "enter": return KeyCode.Return;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
			}
			KeyCode k;
			// Some names Unity accepts, such as "mouse 0" or the keypad's "[1]", are not in the
			// switch above. They reach this enum-name parse, fail it and throw here.
			if (Enum.TryParse(name, true, out k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			foreach (KeyCode k in held) if (!wasHeld.Contains(k)) down.Add(k);
			foreach (KeyCode k in wasHeld) if (!held.Contains(k)) up.Add(k);
			wasHeld.Clear();
			foreach (KeyCode k in held) wasHeld.Add(k);
			typed = nextTyped;
			nextTyped = "";
		}

		internal static void EndFrame() { }

		internal static void Reset()
		{
			held.Clear(); wasHeld.Clear(); down.Clear(); up.Clear(); touchList.Clear();
			typed = nextTyped = "";
			mousePosition = Vector3.zero;
			MouseEvents.Reset();
			EventSystems.UIHover.Reset();
			EventSystems.UIPress.Reset();
		}

		internal static void SendMouseEvents() { MouseEvents.Send(); EventSystems.UIHover.Send(); EventSystems.UIPress.Send(); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }

		/// <summary>Stand-in: every line written, in order, for tests to read.</summary>
		public static readonly List<string> Lines = new List<string>();

		/// <summary>Stand-in: whether the lines also go to standard output (on by default).</summary>
		public static bool ToConsole = true;

		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = prefix + text;
			lock (Lines) Lines.Add(line);
			if (ToConsole) Console.WriteLine(line);
			LogType type = prefix.StartsWith("Error") || prefix.StartsWith("Assert") ? LogType.Error : prefix.StartsWith("Warning") ? LogType.Warning : prefix.StartsWith("Exception") ? LogType.Exception : LogType.Log;
			// The stack-trace argument is always empty here, where Unity passes the trace.
			Application.RaiseLog(text, "", type);
		}
	}

	public static class Application
	{
		static string persistent;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Every Unix-type system, macOS included, reports LinuxPlayer here, and anything else
		/// reports WindowsPlayer. Unity reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer; } }
		static string data;

		/// <summary>The setting UNITY_DATA_PATH, else the folder above Resources; tests set their own.</summary>
		public static string dataPath
		{
			get { return data ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.GetDirectoryName(EngineLoop.ResourcesPath); }
			set { data = value; }
		}

		/// <summary>The setting UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local data; tests set their own.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistent == null)
					persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "player");
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			// Unity's persistentDataPath is read-only. This setter replaces the folder and makes
			// PlayerPrefs read its file anew on next use.
			set { persistent = value; PlayerPrefs.Reload(); }
		}

		public static event Action<string, string, LogType> logMessageReceived;

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Only logs and sets EngineLoop.QuitRequested, where Unity's player ends the process.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.QuitRequested = true; }
		internal static void RaiseLog(string message, string stack, LogType type) { if (logMessageReceived != null) logMessageReceived(message, stack, type); }
	}

	public enum RuntimePlatform { WindowsPlayer, IPhonePlayer, LinuxPlayer }

	[Serializable]
	public struct Resolution
	{
		public int width, height;
		public int refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// Takes effect at once, where Unity applies the change when the frame ends.
		/// currentResolution then follows these values with a fixed 60 Hz, not the display's.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class QualitySettings
	{
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
		static int level;
	}

	public enum CursorMode { Auto }

	public static class Cursor
	{
		public static Texture2D current { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
	}

	public static class SystemInfo
	{
		public static bool supportsAccelerometer { get { return false; } }
	}

	/// <summary>Stand-in: keys and values kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(File_))
						foreach (string line in File.ReadAllLines(File_))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		/// <summary>
		/// Every set rewrites the whole file at once, where Unity keeps changes in memory until
		/// Save or a normal quit.
		/// </summary>
		static void Set(string key, string typeAndValue) { Values[key] = typeAndValue; Save(); }
		static string Get(string key, char type)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
		}

		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void Save()
		{
			File.WriteAllLines(File_, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)).ToArray());
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// Header and Range drop their arguments here, where Unity's attributes keep them in public
	/// fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
