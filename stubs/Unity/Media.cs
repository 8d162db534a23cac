// Stand-in for the Unity engine's audio, particles and animation. Nothing is heard or drawn: each keeps
// the state that scripts read (clip, isPlaying, time, volume, parameters) and advances it with the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data;
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }
		public bool loadInBackground { get { return false; } }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}
		public bool GetData(float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length; i++) { int j = offsetSamples * channels + i; buffer[i] = j < data.Length ? data[j] : 0; }
			return true;
		}
		public bool SetData(float[] buffer, int offsetSamples)
		{
			Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
			return true;
		}
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
	}

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float position;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public bool ignoreListenerPause { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return playing && !paused; } }
		public float time { get { return position; } set { position = value; } }
		public int timeSamples { get { return clip == null ? 0 : (int)(position * clip.frequency); } set { position = clip == null ? 0 : (float)value / clip.frequency; } }

		/// <summary>The one-shot clips that still sound, with the time each has left.</summary>
		readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

		public void Play() { if (clip == null) return; playing = true; paused = false; position = 0; Track(this); }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); position = -delay; }
		public void PlayScheduled(double time) { Play(); }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) { oneShots.Add(new KeyValuePair<AudioClip, float>(c, c.length)); Track(this); } }
		public void Stop() { playing = false; paused = false; position = 0; oneShots.Clear(); }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.Play();
			Destroy(go, clip != null ? clip.length : 0);
		}

		internal override void OnEngineEnable() { if (playOnAwake && clip != null && !playing) Play(); }
		internal override void OnEngineDisable() { playing = false; }

		static readonly List<AudioSource> live = new List<AudioSource>();
		static void Track(AudioSource s) { if (!live.Contains(s)) live.Add(s); }

		/// <summary>Called by the loop each frame: moves the play heads on, ends clips that ran out, and
		/// hands the sources' samples to OnAudioFilterRead.</summary>
		internal static void Advance(float dt)
		{
			foreach (AudioSource s in live.ToArray())
			{
				if (s.destroyed) { live.Remove(s); continue; }
				for (int i = s.oneShots.Count - 1; i >= 0; i--)
				{
					float left = s.oneShots[i].Value - dt;
					if (left <= 0) s.oneShots.RemoveAt(i);
					else s.oneShots[i] = new KeyValuePair<AudioClip, float>(s.oneShots[i].Key, left);
				}
				if (!s.isPlaying || AudioListener.pause && !s.ignoreListenerPause) continue;
				float before = s.position;
				s.position += dt * s.pitch;
				if (s.clip != null && s.position >= s.clip.length)
				{
					if (s.loop && s.clip.length > 0) s.position %= s.clip.length;
					else { s.playing = false; s.position = 0; }
				}
				s.Filter(before, dt);
			}
		}

		void Filter(float from, float dt)
		{
			if (clip == null || clip.frequency == 0 || !gameObject.activeInHierarchy) return;
			int n = (int)(dt * clip.frequency) * clip.channels;
			if (n <= 0) return;
			var buffer = new float[n];
			clip.GetData(buffer, Mathf.Max(0, (int)(from * clip.frequency)));
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
				if (mb.isActiveAndEnabled && Messages.Find(mb.GetType(), "OnAudioFilterRead", 2) != null)
				{
					try { Messages.Find(mb.GetType(), "OnAudioFilterRead", 2).Invoke(mb, new object[] { buffer, clip.channels }); }
					catch (Exception e) { EngineLoop.Report(e); }
				}
		}

		internal static void Reset() { live.Clear(); }
	}

	// ---------------------------------------------------------------- particles

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
	public enum ParticleSystemSimulationSpace { Local, World, Custom }
	public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
		public Material trailMaterial { get; set; }
	}

	public class ParticleSystem : Component
	{
		internal bool playing, emitting, paused;
		internal float elapsed;
		internal int count;
		internal float duration = 5, simulationSpeed = 1, gravityModifier;
		internal bool loop = true, playOnAwake = true;
		internal MinMaxGradient startColor = Color.white;
		internal MinMaxCurve startSize = 1, startSpeed = 5, startLifetime = 5, startRotation = 0, startDelay = 0;
		internal int maxParticles = 1000;
		internal float rateOverTime = 10;
		internal bool emissionEnabled = true;
		internal ParticleSystemSimulationSpace space;

		public bool isPlaying { get { return playing && !paused; } }
		public bool isEmitting { get { return playing && emitting; } }
		public bool isStopped { get { return !playing; } }
		public bool isPaused { get { return paused; } }
		public float time { get { return elapsed; } set { elapsed = value; } }
		public int particleCount { get { return count; } }
		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(); } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForEach(withChildren, p => { p.playing = true; p.emitting = true; p.paused = false; p.elapsed = 0; Track(p); }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior behavior)
		{
			ForEach(withChildren, p => { p.emitting = false; if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear || p.count == 0) { p.playing = false; p.count = 0; } });
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { ForEach(withChildren, p => p.paused = true); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { ForEach(withChildren, p => p.count = 0); }
		public void Emit(int n) { count = Math.Min(maxParticles, count + n); playing = true; Track(this); }
		public void Simulate(float t) { elapsed += t; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return playing; }

		void ForEach(bool withChildren, Action<ParticleSystem> act)
		{
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
			else act(this);
		}

		internal override void OnEngineEnable() { if (playOnAwake && !playing) Play(false); }

		static readonly List<ParticleSystem> live = new List<ParticleSystem>();
		static void Track(ParticleSystem p) { if (!live.Contains(p)) live.Add(p); }

		internal static void Advance(float dt)
		{
			foreach (ParticleSystem p in live.ToArray())
			{
				if (p.destroyed) { live.Remove(p); continue; }
				if (!p.isPlaying || !p.gameObject.activeInHierarchy) continue;
				float step = dt * p.simulationSpeed;
				p.elapsed += step;
				float life = p.startLifetime.constantMax;
				if (p.emitting && p.emissionEnabled) p.count = Math.Min(p.maxParticles, Math.Max(p.count, (int)(p.rateOverTime * Math.Min(p.elapsed, life))));
				if (!p.loop && p.elapsed >= p.duration) p.emitting = false;
				if (!p.emitting && p.elapsed >= p.duration + life) { p.count = 0; p.playing = false; }
				if (p.loop && p.elapsed >= p.duration && p.emitting) p.elapsed -= p.duration;
			}
		}

		internal static void Reset() { live.Clear(); }

		public struct MainModule
		{
			readonly ParticleSystem s;
			internal MainModule(ParticleSystem s) { this.s = s; }
			public float duration { get { return s.duration; } set { s.duration = value; } }
			public bool loop { get { return s.loop; } set { s.loop = value; } }
			public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
			public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
			public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
			public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
			public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
			public MinMaxCurve startRotation { get { return s.startRotation; } set { s.startRotation = value; } }
			public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
			public MinMaxCurve gravityModifier { get { return s.gravityModifier; } set { s.gravityModifier = value.constant; } }
			public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
			public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return s.space; } set { s.space = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem s;
			internal EmissionModule(ParticleSystem s) { this.s = s; }
			public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value.constant; } }
		}

		public struct ShapeModule
		{
			public float radius { get; set; }
			public float angle { get; set; }
		}

		[Serializable]
		public struct MinMaxCurve
		{
			public float constant, constantMin, constantMax;
			public MinMaxCurve(float c) { constant = constantMin = constantMax = c; }
			public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
			public static implicit operator MinMaxCurve(float c) { return new MinMaxCurve(c); }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public Color color, colorMin, colorMax;
			public MinMaxGradient(Color c) { color = colorMin = colorMax = c; }
			public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
		}
	}

	// ---------------------------------------------------------------- animation

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
	}

	public class AnimationState
	{
		internal bool playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1;
		public float time { get; set; }
		public float length { get { return clip != null ? clip.length : 1; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		public float weight { get; set; } = 1;
		public bool enabled { get { return playing; } set { playing = value; } }
		public WrapMode wrapMode { get; set; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		/// <summary>Stand-in: adds a clip of the given length under a name, for the player to set up.</summary>
		public void AddClip(AnimationClip c, string newName) { states[newName] = new AnimationState { name = newName, clip = c, wrapMode = c.wrapMode }; if (clip == null) clip = c; }
		public AnimationState this[string n]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(n, out s))
				{
					s = new AnimationState { name = n, clip = clip != null && clip.name == n ? clip : new AnimationClip { name = n } };
					states[n] = s;
				}
				return s;
			}
		}
		public int GetClipCount() { return states.Count; }
		public bool isPlaying { get { return states.Values.Any(s => s.playing); } }
		public bool IsPlaying(string n) { AnimationState s; return states.TryGetValue(n, out s) && s.playing; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string n) { foreach (AnimationState s in states.Values) s.playing = false; AnimationState st = this[n]; st.playing = true; st.time = 0; Track(this); return true; }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string n, PlayMode mode) { return Play(n); }
		public void CrossFade(string n) { Play(n); }
		public void CrossFade(string n, float fadeLength) { Play(n); }
		public AnimationState PlayQueued(string n) { Play(n); return this[n]; }
		public void Stop() { foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0; } }
		public void Stop(string n) { AnimationState s; if (states.TryGetValue(n, out s)) { s.playing = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
		public void Sample() { }
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }

		internal override void OnEngineEnable() { if (playAutomatically && clip != null && !isPlaying) Play(); }

		static readonly List<Animation> live = new List<Animation>();
		static void Track(Animation a) { if (!live.Contains(a)) live.Add(a); }

		/// <summary>Called by the loop each frame: moves playing animations and animators on.</summary>
		internal static void Advance()
		{
			float dt = Time.deltaTime;
			foreach (Animation a in live.ToArray())
			{
				if (a.destroyed) { live.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				foreach (AnimationState s in a.states.Values.Where(s => s.playing))
				{
					s.time += dt * s.speed;
					WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : a.wrapMode;
					if (s.time >= s.length && w != WrapMode.Loop && w != WrapMode.PingPong && w != WrapMode.ClampForever) { s.playing = false; s.time = 0; }
				}
			}
			Animator.Advance(dt);
			ParticleSystem.Advance(dt);
			AudioSource.Advance(Time.unscaledDeltaTime * (Time.timeScale > 0 ? 1 : 0));
		}

		internal static void Reset() { live.Clear(); Animator.Reset(); ParticleSystem.Reset(); AudioSource.Reset(); }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public struct AnimatorStateInfo
	{
		internal int hash;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) { return Animator.StringToHash(name) == hash || name.EndsWith("." + stateName) || name == stateName; }
		internal string stateName;
		public int shortNameHash { get { return hash; } }
		public int fullPathHash { get { return hash; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state = "";
		float stateTime;
		public float speed { get; set; } = 1;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }

		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

		T Get<T>(string n) { object v; return parameters.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		public void SetTrigger(string n) { parameters[n] = true; }
		public void SetTrigger(int id) { parameters["#" + id] = true; }
		public void ResetTrigger(string n) { parameters.Remove(n); }
		public void SetBool(string n, bool v) { parameters[n] = v; }
		public bool GetBool(string n) { return Get<bool>(n); }
		public void SetFloat(string n, float v) { parameters[n] = v; }
		public float GetFloat(string n) { return Get<float>(n); }
		public void SetInteger(string n, int v) { parameters[n] = v; }
		public int GetInteger(string n) { return Get<int>(n); }
		public void Play(string stateName) { Play(stateName, -1, 0); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0); }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateTime = normalizedTime; Track(this); }
		public void CrossFade(string stateName, float duration) { Play(stateName); }
		public void Rebind() { state = ""; stateTime = 0; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { hash = StringToHash(state), stateName = state, normalizedTime = stateTime, length = 1 };
		}

		static readonly List<Animator> live = new List<Animator>();
		static void Track(Animator a) { if (!live.Contains(a)) live.Add(a); }
		internal static void Advance(float dt)
		{
			foreach (Animator a in live.ToArray())
			{
				if (a.destroyed) { live.Remove(a); continue; }
				if (a.isActiveAndEnabled) a.stateTime += dt * a.speed;
			}
		}
		internal static void Reset() { live.Clear(); }
	}

	// ---------------------------------------------------------------- platform

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>There is no Java runtime here: every call fails as it does off Android.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw new AndroidJavaException("Java is not available: " + className); }
		protected AndroidJavaObject() { }
		public T Call<T>(string methodName, params object[] args) { throw new AndroidJavaException("Java is not available"); }
		public void Call(string methodName, params object[] args) { throw new AndroidJavaException("Java is not available"); }
		public T Get<T>(string fieldName) { throw new AndroidJavaException("Java is not available"); }
		public T GetStatic<T>(string fieldName) { throw new AndroidJavaException("Java is not available"); }
		public T CallStatic<T>(string methodName, params object[] args) { throw new AndroidJavaException("Java is not available"); }
		public void CallStatic(string methodName, params object[] args) { throw new AndroidJavaException("Java is not available"); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new AndroidJavaException("Java is not available: " + className); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		readonly AudioMixerGroup[] groups;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public AudioMixer() : this(new string[0]) { }

		/// <summary>Stand-in: a mixer with the named groups, as its asset defines them.</summary>
		public AudioMixer(params string[] groupNames)
		{
			groups = groupNames.Select(n => new AudioMixerGroup { name = n, audioMixer = this }).ToArray();
		}
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return values.Remove(name); }
		public AudioMixerGroup[] FindMatchingGroups(string subPath) { return groups.Where(g => g.name.Contains(subPath)).ToArray(); }
		public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name, audioMixer = this }; }
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }
		public void TransitionTo(float timeToReach) { }
	}
}
