// Stand-in for the Unity engine's scene management: scenes are built by builders that the player
// registers by name (EngineLoop.RegisterScene), loaded single or additive, sync or async, and unloaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal float progressValue;
		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			done = true;
			progressValue = 1;
			if (completed != null) completed(this);
		}
	}

	public static partial class EngineLoop
	{
		/// <summary>Registers the builder of a scene: SceneManager loads the scene by calling it. The
		/// order of registration gives the build indices.</summary>
		public static void RegisterScene(string name, Action builder) { SceneManagement.SceneManager.Register(name, builder); }

		public static bool HasScene(string name) { return SceneManagement.SceneManager.Has(name); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal class SceneData
	{
		internal static int nextHandle;
		internal readonly int handle = ++nextHandle;
		internal string name;
		internal int buildIndex = -1;
		internal bool isLoaded;
		internal readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene
	{
		readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		internal SceneData Data { get { return data; } }
		public string name { get { return data == null ? null : data.name; } }
		public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
		public bool isLoaded { get { return data != null && data.isLoaded; } }
		/// <summary>
		/// This stub builds the path from the scene name under Assets/Scenes, while Unity gives the
		/// path of the scene asset itself.
		/// </summary>
		public string path { get { return data == null || data.buildIndex < 0 ? "" : "Assets/Scenes/" + data.name + ".unity"; } }
		public int handle { get { return data == null ? 0 : data.handle; } }
		public bool IsValid() { return data != null; }
		public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.Where(g => !g.destroyed).ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
		public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).data == data; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		class Pending
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation op;
			public SceneData unload;
			public bool seen;
		}

		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> buildOrder = new List<string>();
		static readonly List<SceneData> scenes = new List<SceneData>();
		static readonly List<Pending> pending = new List<Pending>();
		static SceneData active, building, dontDestroy;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }

		internal static void Reset()
		{
			scenes.Clear();
			pending.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			building = null;
			active = new SceneData { name = "Untitled", isLoaded = true };
			scenes.Add(active);
			dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
		}

		internal static void Register(string name, Action builder)
		{
			if (!builders.ContainsKey(name)) buildOrder.Add(name);
			builders[name] = builder;
		}
		internal static bool Has(string name) { return builders.ContainsKey(name); }

		internal static void AddRoot(GameObject go, SceneData scene)
		{
			SceneData s = scene ?? building ?? active;
			go.sceneData = s;
			if (!s.roots.Contains(go)) s.roots.Add(go);
		}
		internal static void RemoveRoot(GameObject go)
		{
			if (go.sceneData != null) go.sceneData.roots.Remove(go);
		}
		internal static void MoveToDontDestroy(GameObject go)
		{
			RemoveRoot(go);
			AddRoot(go, dontDestroy);
		}

		public static int sceneCount { get { return scenes.Count; } }
		public static Scene GetActiveScene() { return new Scene(active); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			Scene old = GetActiveScene();
			active = scene.Data;
			if (activeSceneChanged != null) activeSceneChanged(old, scene);
			return true;
		}
		public static Scene GetSceneAt(int index) { return new Scene(scenes[index]); }
		public static Scene GetSceneByName(string name) { return new Scene(scenes.FirstOrDefault(s => s.name == name)); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			return Queue(sceneName, mode, op) ? op : null;
		}

		static bool Queue(string name, LoadSceneMode mode, AsyncOperation op)
		{
			if (!builders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return false;
			}
			pending.Add(new Pending { name = name, mode = mode, op = op });
			return true;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			// This stub also queues an unload for the only loaded scene, and Unload then makes a
			// new empty Untitled scene active. Unity instead refuses to unload the last loaded
			// scene.
			if (!scene.IsValid() || pending.Any(p => p.unload == scene.Data)) return null;
			var op = new AsyncOperation();
			pending.Add(new Pending { unload = scene.Data, op = op });
			return op;
		}

		/// <summary>Called by the loop at the start of each frame: carries out the loads and unloads that are due.</summary>
		internal static void ProcessLoads()
		{
			foreach (Pending p in pending.ToArray())
			{
				if (p.unload != null)
				{
					pending.Remove(p);
					Unload(p.unload);
					p.op.Complete();
					continue;
				}
				if (p.op != null)
				{
					if (!p.seen) { p.seen = true; p.op.progressValue = 0.9f; continue; }
					if (!p.op.allowSceneActivation) continue;
				}
				pending.Remove(p);
				Load(p.name, p.mode);
				if (p.op != null) p.op.Complete();
			}
		}

		static void Unload(SceneData s)
		{
			if (!scenes.Contains(s)) return;
			foreach (GameObject go in s.roots.ToArray()) EngineLoop.DestroyNow(go);
			s.isLoaded = false;
			scenes.Remove(s);
			if (active == s) active = scenes.FirstOrDefault() ?? new SceneData { name = "Untitled", isLoaded = true };
			if (!scenes.Contains(active)) scenes.Add(active);
			if (sceneUnloaded != null) sceneUnloaded(new Scene(s));
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in scenes.ToArray()) Unload(s);
			var scene = new SceneData { name = name, buildIndex = buildOrder.IndexOf(name) };
			scenes.Add(scene);
			if (mode == LoadSceneMode.Single)
			{
				scenes.Remove(active);
				active = scene;
			}
			SceneData before = building;
			building = scene;
			try { EngineLoop.Deferred(builders[name]); }
			finally { building = before; }
			scene.isLoaded = true;
			if (sceneLoaded != null) sceneLoaded(new Scene(scene), mode);
		}
	}
}
