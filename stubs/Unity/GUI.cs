// Stand-in for the Unity engine's immediate-mode GUI (IMGUI) and its WWW requests. GUI records each
// frame's labels, buttons and fields, and answers a scripted click on a button or toggle by its label
// (GUI.ClickNext). WWW and WWWForm make real HTTP requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public int fontSize;
		public FontStyle fontStyle;
		public Font font;
		public TextAnchor alignment;
		public bool wordWrap, richText = true;
		public float fixedWidth, fixedHeight;
		public string name = "";
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
			onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
			fontSize = other.fontSize; fontStyle = other.fontStyle; font = other.font; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; name = other.name;
		}
		static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { textColor = s.textColor, background = s.background }; }
		/// <summary>
		/// Unity's conversion looks the name up in the current GUI skin; this stub makes a new
		/// default style that only carries the name.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
		/// <summary>
		/// Sizes here are estimates from the character count and the font size (at least 12), not
		/// measured in the style's font as in Unity: "Hello" at font size 0 gives 5 × 12 × 0.5 = 30
		/// wide and 12 × 1.2 = 14.4 high.
		/// </summary>
		public float CalcHeight(GUIContent content, float width) { float w = CalcSize(content).x; return Math.Max(1, Mathf.Ceil(w / Math.Max(1, width))) * Math.Max(fontSize, 12) * 1.2f; }
		public Vector2 CalcSize(GUIContent content) { return new Vector2((content.text ?? "").Length * Math.Max(fontSize, 12) * 0.5f, Math.Max(fontSize, 12) * 1.2f); }
	}

	public class GUISkin : Object
	{
		/// <summary>
		/// This skin has only label and toggle styles, where Unity's has one for each control kind,
		/// such as button, box and textField.
		/// </summary>
		public GUIStyle label = new GUIStyle(), toggle = new GUIStyle();
	}

	public class GUIContent
	{
		public string text = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public static class GUI
	{
		/// <summary>Stand-in: what one IMGUI call of the last frame showed.</summary>
		public class Control
		{
			public string kind, text;
			public Rect rect;
		}

		static List<Control> drawing = new List<Control>();
		static readonly HashSet<string> clicks = new HashSet<string>();
		static readonly Dictionary<string, string> typing = new Dictionary<string, string>();
		static GUISkin defaultSkin;

		/// <summary>Stand-in: the controls of the last frame's OnGUI calls, in order.</summary>
		public static List<Control> Shown { get; private set; } = new List<Control>();

		/// <summary>Stand-in: the button or toggle with this label answers a click in the next OnGUI.</summary>
		public static void ClickNext(string label) { clicks.Add(label); }

		/// <summary>Stand-in: the next text field drawn with this current text returns the new text.</summary>
		public static void TypeNext(string current, string text) { typing[current ?? ""] = text; }

		public static GUISkin skin { get { return defaultSkin ?? (defaultSkin = new GUISkin { name = "Default" }); } set { defaultSkin = value; } }
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }

		internal static void BeginFrame()
		{
			Shown = drawing;
			drawing = new List<Control>();
		}

		internal static void Reset()
		{
			drawing = new List<Control>();
			Shown = new List<Control>();
			clicks.Clear();
			typing.Clear();
			defaultSkin = null;
			GUIUtility.systemCopyBuffer = "";
		}

		static void Record(string kind, Rect r, string text) { drawing.Add(new Control { kind = kind, rect = r, text = text ?? "" }); }
		static bool Clicked(string label) { return enabled && clicks.Remove(label ?? ""); }

		public static void Label(Rect r, string text) { Record("label", r, text); }
		/// <summary>
		/// Label, Box and Button ignore their style argument in this stub, and Box is recorded as a
		/// label.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style) { Record("label", r, text); }
		public static void Box(Rect r, string text, GUIStyle style) { Record("label", r, text); }
		/// <summary>
		/// Both overloads draw nothing and add nothing to Shown, unlike Unity, which draws the
		/// image.
		/// </summary>
		public static void DrawTexture(Rect r, Texture image) { }
		public static void DrawTexture(Rect r, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }

		public static bool Button(Rect r, string text) { Record("button", r, text); return Clicked(text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, text); }

		public static bool Toggle(Rect r, bool value, string text)
		{
			Record("toggle", r, text + (value ? " [x]" : " [ ]"));
			if (!Clicked(text)) return value;
			changed = true;
			return !value;
		}
		public static bool Toggle(Rect r, bool value, string text, GUIStyle style) { return Toggle(r, value, text); }

		public static string TextField(Rect r, string text) { return Field(r, text); }
		static string Field(Rect r, string text)
		{
			Record("field", r, text);
			string typed;
			if (!enabled || !typing.TryGetValue(text ?? "", out typed)) return text;
			typing.Remove(text ?? "");
			changed = true;
			return typed;
		}

		/// <summary>
		/// The slider never moves in this stub: it records the value and returns it as passed,
		/// ignoring both ends of the range.
		/// </summary>
		public static float HorizontalSlider(Rect r, float value, float leftValue, float rightValue) { Record("slider", r, value.ToString()); return value; }

		/// <summary>
		/// Every choice is recorded as a button with the whole grid's rect and xCount is ignored,
		/// where Unity splits the rect into cells.
		/// </summary>
		public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount)
		{
			for (int i = 0; i < texts.Length; i++)
			{
				Record("button", r, texts[i]);
				if (Clicked(texts[i])) { changed = true; selected = i; }
			}
			return selected;
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which moves keyboard focus to the named
		/// control.
		/// </summary>
		public static void FocusControl(string name) { }
	}

	public static class GUIUtility
	{
		/// <summary>Stand-in: the system clipboard, a string kept for the run.</summary>
		public static string systemCopyBuffer { get; set; } = "";
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	/// <summary>A real HTTP request. It runs beside the loop; the frame that asks whether it is done waits
	/// for it (at most 30 s), so a yield on it resumes in the next frame, as on a fast network.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Task task;
		byte[] body = new byte[0];
		string failure;
		Dictionary<string, string> headersIn = new Dictionary<string, string>();

		/// <summary>Stand-in: rewrites a request's address before it is sent. The setting
		/// UNITY_WWW_EXTERNAL (an address on this machine) sends every request for another host there,
		/// path and query kept, as this machine reaches no other host.</summary>
		public static Func<string, string> Redirect = External(Environment.GetEnvironmentVariable("UNITY_WWW_EXTERNAL"));

		public static Func<string, string> External(string local)
		{
			if (string.IsNullOrEmpty(local)) return null;
			return url =>
			{
				var u = new Uri(url);
				return u.IsLoopback ? url : local.TrimEnd('/') + u.PathAndQuery;
			};
		}

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string target = Redirect != null ? Redirect(url) : url;
			task = Task.Run(() => Send(target, postData, headers));
		}

		void Send(string target, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var req = (HttpWebRequest)WebRequest.Create(target);
				req.Timeout = 30000;
				if (headers != null) foreach (KeyValuePair<string, string> h in headers) if (h.Key != "Content-Type") req.Headers[h.Key] = h.Value;
				if (postData != null)
				{
					req.Method = "POST";
					req.ContentType = headers != null && headers.ContainsKey("Content-Type") ? headers["Content-Type"] : "application/x-www-form-urlencoded";
					using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				using (var resp = (HttpWebResponse)req.GetResponse()) Read(resp);
			}
			catch (WebException e)
			{
				var resp = e.Response as HttpWebResponse;
				if (resp != null) { Read(resp); failure = (int)resp.StatusCode + " " + resp.StatusDescription; }
				else failure = e.Message;
			}
			catch (Exception e) { failure = e.Message; }
		}

		void Read(HttpWebResponse resp)
		{
			var ms = new System.IO.MemoryStream();
			using (var s = resp.GetResponseStream()) s.CopyTo(ms);
			body = ms.ToArray();
			var h = new Dictionary<string, string>();
			foreach (string k in resp.Headers.AllKeys) h[k.ToUpperInvariant()] = resp.Headers[k];
			h["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription;
			headersIn = h;
		}

		public string url { get; private set; }
		public bool isDone { get { return task.Wait(30000); } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(body) : ""; } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
		/// <summary>
		/// Reads only WAV data and ignores threeD, stream and audioType; Unity can decode other
		/// formats such as Ogg Vorbis.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return WavClip.Read(bytes, url); }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}

	/// <summary>Makes an AudioClip from WAV data: its samples, channels and rate, so its length is right.</summary>
	static class WavClip
	{
		internal static AudioClip Read(byte[] data, string name)
		{
			if (data == null || data.Length < 44 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF") return AudioClip.Create(name, 0, 1, 44100, false);
			int channels = 1, rate = 44100, bits = 16, pos = 12;
			while (pos + 8 <= data.Length)
			{
				string id = Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				if (id == "fmt ")
				{
					channels = BitConverter.ToInt16(data, pos + 10);
					rate = BitConverter.ToInt32(data, pos + 12);
					bits = BitConverter.ToInt16(data, pos + 22);
				}
				else if (id == "data")
				{
					int bytesPer = bits / 8, n = Math.Min(size, data.Length - pos - 8) / (bytesPer * channels);
					AudioClip clip = AudioClip.Create(name, n, channels, rate, false);
					var samples = new float[n * channels];
					for (int i = 0; i < samples.Length; i++)
					{
						int o = pos + 8 + i * bytesPer;
						samples[i] = bits == 16 ? BitConverter.ToInt16(data, o) / 32768f : bits == 8 ? (data[o] - 128) / 128f : BitConverter.ToInt32(data, o) / 2147483648f;
					}
					clip.SetData(samples, 0);
					return clip;
				}
				pos += 8 + size + (size & 1);
			}
			return AudioClip.Create(name, 0, channels, rate, false);
		}
	}
}
