// Stand-in for the Unity engine's Resources and its asset types. Load returns a prefab or asset that the
// player registered, a TextAsset read from the folder src/Resources, or, for art and audio that the
// repository lacks, a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		/// <summary>The folder that Resources.Load reads text assets from: the setting UNITY_RESOURCES_PATH,
		/// else the first src/Resources found above the running program.</summary>
		public static string ResourcesPath
		{
			get
			{
				if (Assets.root == null) Assets.root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? FindUp(Path.Combine("src", "Resources"));
				return Assets.root;
			}
			set { Assets.root = value; }
		}

		static string FindUp(string relative)
		{
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, relative))) return Path.Combine(d.FullName, relative);
			return relative;
		}

		/// <summary>Registers a prefab under its Resources path. The builder runs once, on first load, and
		/// what it creates is an asset: it is in no scene and gets no messages until it is instantiated.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> builder) { Assets.prefabs[path] = builder; }

		/// <summary>Builds a prefab asset now, for a scene that takes it in a field.</summary>
		public static GameObject CreatePrefab(Func<GameObject> builder) { return Assets.Build(builder); }

		/// <summary>Registers any other asset under its Resources path. An untyped Load of a path that is
		/// neither registered nor a text file gives a blank AudioClip under an Audio folder, a Material under a
		/// Materials folder, nothing under Prefabs and a Texture2D elsewhere; the player registers the art that differs.</summary>
		public static void RegisterAsset(string path, Object asset) { Assets.registered[path] = asset; Assets.Forget(path); }
	}

	static class Assets
	{
		internal static string root;
		internal static int Building;
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Reset() { cache.Clear(); Building = 0; }

		/// <summary>Drops what earlier loads of the path found, so the next load finds what is registered now.</summary>
		internal static void Forget(string path)
		{
			foreach (string key in cache.Keys.Where(k => k.StartsWith(path + "|")).ToArray()) cache.Remove(key);
		}

		internal static GameObject Build(Func<GameObject> builder)
		{
			Building++;
			try { return builder(); }
			finally { Building--; }
		}

		static readonly Type[] art = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(Material), typeof(AudioClip), typeof(Font), typeof(TMPro.TMP_FontAsset) };

		static Type Guess(string path)
		{
			string p = "/" + path;
			if (p.Contains("/Audio/") || p.Contains("/Sounds/") || p.Contains("/Music/")) return typeof(AudioClip);
			if (p.Contains("/Materials/")) return typeof(Material);
			if (p.StartsWith("/Prefabs/")) return null;
			return typeof(Texture2D);
		}

		internal static Object Load(string path, Type type)
		{
			string key = path + "|" + (type == null ? "" : type.FullName);
			Object found;
			if (cache.TryGetValue(key, out found) && found != null) return found;
			found = Find(path, type);
			if (found != null) cache[key] = found;
			return found;
		}

		static Object Find(string path, Type type)
		{
			Func<GameObject> builder;
			if (prefabs.TryGetValue(path, out builder))
			{
				string pk = path + "|prefab";
				Object prefab;
				if (!cache.TryGetValue(pk, out prefab) || prefab == null)
				{
					prefab = Build(builder);
					cache[pk] = prefab;
				}
				if (type == null || type.IsInstanceOfType(prefab)) return prefab;
				if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return ((GameObject)prefab).GetComponent(type);
				return null;
			}
			Object asset;
			if (registered.TryGetValue(path, out asset)) return type == null || type.IsInstanceOfType(asset) ? asset : null;
			if (type == null || type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = TextFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			if (type == null || type == typeof(Object)) type = Guess(path);
			if (type != null && art.Any(a => a.IsAssignableFrom(type) || type == a)) return Placeholder(type, Path.GetFileName(path));
			return null;
		}

		static string TextFile(string path)
		{
			string dir = Path.Combine(EngineLoop.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).FirstOrDefault();
		}

		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Texture)) type = typeof(Texture2D);
			Object o;
			if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			else if (type == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false);
			else if (type == typeof(Texture2D)) o = new Texture2D(4, 4);
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		internal static Object[] LoadAll(string path, Type type)
		{
			var result = new List<Object>();
			foreach (KeyValuePair<string, Object> r in registered)
				if ((r.Key == path || r.Key.StartsWith(path + "/")) && (type == null || type.IsInstanceOfType(r.Value))) result.Add(r.Value);
			foreach (string p in prefabs.Keys.Where(k => k == path || k.StartsWith(path + "/")).ToArray())
			{
				Object o = Load(p, type);
				if (o != null) result.Add(o);
			}
			string dir = Path.Combine(EngineLoop.ResourcesPath, path);
			if (Directory.Exists(dir) && (type == null || type == typeof(TextAsset)))
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f))
					result.Add(new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) });
			return result.ToArray();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Assets.Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Assets.Load(path, typeof(T)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Assets.LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, null); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { loaded = Assets.Load(path, type) };
			r.Complete();
			return r;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}
}
