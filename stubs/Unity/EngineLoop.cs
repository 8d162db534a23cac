// Stand-in for the Unity engine's player loop. It is not part of Unity's API: the player and the tests
// drive it. Each frame is a fixed step of 1/60 s: scene loads, Start, FixedUpdate and physics, mouse
// events, Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines, then destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static int deferDepth;
		static float fixedAccumulator;

		/// <summary>Every exception that a script threw inside a message or coroutine; the loop logs it and goes on, as the engine does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Called by the stand-in at the end of each frame, after destruction (the player's hooks).</summary>
		public static event Action FrameEnded;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time, repeat;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (Assets.Building > 0) go.isAsset = true;
			else SceneManagement.SceneManager.AddRoot(go, null);
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed && !o.isAsset).ToArray(); }

		/// <summary>Runs the given action with Awake/OnEnable held back until it returns, as a scene or a copy
		/// is wired completely before its scripts wake.</summary>
		public static void Deferred(Action build)
		{
			deferDepth++;
			try { build(); }
			finally
			{
				deferDepth--;
				if (deferDepth == 0) FlushAwake();
			}
		}

		static void FlushAwake()
		{
			while (pendingAwake.Count > 0)
			{
				MonoBehaviour[] batch = pendingAwake.ToArray();
				pendingAwake.Clear();
				foreach (MonoBehaviour mb in batch) Wake(mb);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (!c.go.activeInHierarchy) return;
			var mb = c as MonoBehaviour;
			if (mb == null) { if (!(c is Behaviour) || ((Behaviour)c).enabled) c.OnEngineEnable(); return; }
			if (deferDepth > 0) pendingAwake.Add(mb);
			else Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake", null);
			}
			if (mb.isEnabled && !mb.enableCalled && mb.go.activeInHierarchy && !mb.destroyed)
			{
				mb.enableCalled = true;
				mb.OnEngineEnable();
				Messages.Send(mb, "OnEnable", null);
			}
		}

		internal static void Activate(GameObject go)
		{
			if (go.isAsset) return;
			var list = new List<Component>();
			CollectActive(go.transform, list);
			foreach (Component c in list)
			{
				var mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (deferDepth > 0) pendingAwake.Add(mb);
					else Wake(mb);
				}
				else if (!(c is Behaviour) || ((Behaviour)c).enabled) c.OnEngineEnable();
			}
		}

		static void CollectActive(Transform t, List<Component> list)
		{
			if (!t.go.active) return;
			list.AddRange(t.go.components);
			foreach (Transform c in t.children.ToArray()) CollectActive(c, list);
		}

		internal static void Deactivate(GameObject go)
		{
			var list = new List<Component>();
			CollectAll(go.transform, list);
			foreach (Component c in list) Disable(c);
		}

		static void CollectAll(Transform t, List<Component> list)
		{
			list.AddRange(t.go.components);
			foreach (Transform c in t.children.ToArray()) CollectAll(c, list);
		}

		static void Disable(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Messages.Send(mb, "OnDisable", null);
					mb.OnEngineDisable();
				}
				Coroutines.Stop(mb, r => true);
			}
			else c.OnEngineDisable();
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || !b.go.activeInHierarchy) return;
			var mb = b as MonoBehaviour;
			if (b.isEnabled)
			{
				if (mb != null) { if (deferDepth > 0) pendingAwake.Add(mb); else Wake(mb); }
				else b.OnEngineEnable();
			}
			else if (mb != null)
			{
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Messages.Send(mb, "OnDisable", null);
					mb.OnEngineDisable();
				}
			}
			else b.OnEngineDisable();
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (pendingDestroy.Any(p => ReferenceEquals(p.Key, obj))) return;
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				var list = new List<Component>();
				CollectAll(go.transform, list);
				foreach (Component c in list)
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.awoken) Messages.Send(mb, "OnDestroy", null);
					c.OnEngineDestroy();
				}
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				else SceneManagement.SceneManager.RemoveRoot(go);
				go.transform.parentT = null;
				MarkDestroyed(go.transform);
				return;
			}
			var comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				if (comp.go != null && comp.go.activeInHierarchy) Disable(comp);
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.awoken) Messages.Send(mb, "OnDestroy", null);
				comp.OnEngineDestroy();
				if (comp.go != null) comp.go.components.Remove(comp);
				comp.destroyed = true;
				invokes.RemoveAll(i => i.target == (object)comp);
				return;
			}
			obj.destroyed = true;
		}

		static void MarkDestroyed(Transform t)
		{
			t.go.destroyed = true;
			foreach (Component c in t.go.components)
			{
				c.destroyed = true;
				invokes.RemoveAll(i => i.target == (object)c);
			}
			objects.Remove(t.go);
			foreach (Transform child in t.children) MarkDestroyed(child);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = target, method = method, time = Time.time + time, repeat = repeat });
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.isEnabled && !mb.destroyed) list.Add(mb);
				}
			}
			return list;
		}

		static void CallStarts()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				Messages.Send(mb, "Start", null);
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, message, null);
		}

		/// <summary>Runs one frame of 1/60 s (scaled by Time.timeScale).</summary>
		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			CallStarts();
			SceneManagement.SceneManager.ProcessLoads();
			CallStarts();

			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Time.fixedTime += Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}

			Input.SendMouseEvents();
			CallStarts();
			CallAll("Update");
			Coroutines.Resume(Coroutines.Phase.Update);
			RunInvokes();
			Animation.Advance();
			CallAll("LateUpdate");
			GUI.BeginFrame();
			// Unity calls OnGUI several times a frame, at least once for layout and once for
			// repaint plus once per input event; here each script gets one call a frame.
			CallAll("OnGUI");
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			// In Unity, objects passed to Destroy are gone before rendering, so end-of-frame
			// coroutines no longer see them; here destruction runs after those coroutines, so they
			// still do.
			RunDestroys();
			Input.EndFrame();
			if (FrameEnded != null) FrameEnded();
		}

		/// <summary>Runs frames for the given seconds of unscaled game time.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds or the seconds run out; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.time < inv.time) continue;
				if (inv.target == null) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0) inv.time += inv.repeat;
				else invokes.Remove(inv);
				Messages.Send(inv.target, inv.method, null);
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
			{
				if (p.Value > Time.time) continue;
				pendingDestroy.Remove(p);
				DestroyNow(p.Key);
			}
		}

		/// <summary>Destroys every object, clears the loop's queues, time and input, and the registered scenes
		/// and assets: a clean engine for the next test.</summary>
		public static void Reset()
		{
			// A script's OnDisable or OnDestroy may make new objects (a singleton asked for again):
			// those go too.
			for (int pass = 0; pass < 10 && objects.Any(o => !o.destroyed && !o.isAsset); pass++)
				foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parentT == null && !go.isAsset) DestroyNow(go);
			objects.Clear();
			pendingDestroy.Clear();
			pendingAwake.Clear();
			invokes.Clear();
			Coroutines.Clear();
			Exceptions.Clear();
			lock (Debug.Lines) Debug.Lines.Clear();
			FrameEnded = null;
			deferDepth = 0;
			fixedAccumulator = 0;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Assets.Reset();
			Physics2D.Reset();
			Physics.Reset();
			Animation.Reset();
			EventSystems.EventSystem.Reset();
			SceneManagement.SceneManager.Reset();
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Debug.LogException(e);
		}
	}

	/// <summary>Finds and calls script messages (Awake, Update, OnMouseDown...) by name, as the engine does.</summary>
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
				if (found != null) break;
			}
			if (found == null && argCount == 1)
				found = Find(type, name, 0);
			cache[key] = found;
			return found;
		}

		/// <summary>Calls the message on the component if it has it; tells whether it had it.</summary>
		internal static bool Send(Component target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0] : new[] { arg };
			try
			{
				object result = m.Invoke(target, args);
				var routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour && ((MonoBehaviour)target).isActiveAndEnabled)
					((MonoBehaviour)target).StartCoroutine(routine);
			}
			catch (Exception e) { EngineLoop.Report(e); }
			return true;
		}
	}
}
