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
		public bool UnloadAudioData() { return true; }
	}

	public enum AudioType { UNKNOWN = 0 }

	public class AudioListener : Behaviour
	{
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
		public bool playOnAwake { get; set; } = true;
		public float panStereo { get; set; }
		public bool ignoreListenerPause { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return playing && !paused; } }
		public float time { get { return position; } set { position = value; } }
		public int timeSamples { get { return clip == null ? 0 : (int)(position * clip.frequency); } set { position = clip == null ? 0 : (float)value / clip.frequency; } }

		/// <summary>The one-shot clips that still sound, with the time each has left.</summary>
		readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

		public void Play() { if (clip == null) return; playing = true; paused = false; position = 0; Track(this); }
		public void Stop() { playing = false; paused = false; position = 0; oneShots.Clear(); }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }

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
			// The buffer gets the clip's raw samples, not scaled by volume or pitch.
			// OnAudioFilterRead is then invoked from the main loop, while Unity calls it on the
			// audio thread with the mixed output.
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

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		internal bool playing, emitting, paused;
		internal float elapsed;
		internal int count;
		internal float duration = 5, simulationSpeed = 1;
		internal bool loop = true, playOnAwake = true;
		internal MinMaxGradient startColor = Color.white;
		internal MinMaxCurve startLifetime = 5;
		internal int maxParticles = 1000;
		internal float rateOverTime = 10;
		internal bool emissionEnabled = true;

		public bool isPlaying { get { return playing && !paused; } }
		public MainModule main { get { return new MainModule(this); } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForEach(withChildren, p => { p.playing = true; p.emitting = true; p.paused = false; p.elapsed = 0; Track(p); }); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { ForEach(withChildren, p => p.paused = true); }
		public void Emit(int n) { count = Math.Min(maxParticles, count + n); playing = true; Track(this); }
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// The withChildren argument is ignored, and the answer is only the playing flag. Unity
		/// also checks for live particles and, when asked, the child systems.
		/// </summary>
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
			public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
			public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
		}

		[Serializable]
		public struct MinMaxCurve
		{
			public float constant, constantMin, constantMax;
			public MinMaxCurve(float c) { constant = constantMin = constantMax = c; }
			public static implicit operator MinMaxCurve(float c) { return new MinMaxCurve(c); }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public Color color, colorMin, colorMax;
			public MinMaxGradient(Color c) { color = colorMin = colorMax = c; }
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
		}
	}

	// ---------------------------------------------------------------- animation

	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal bool playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1;
		public float time { get; set; }
		public float length { get { return clip != null ? clip.length : 1; } }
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
		/// <summary>
		/// Any name that has no state gets a new state, created and stored on first access. Unity's
		/// indexer gives null for such a name.
		/// </summary>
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
		public bool isPlaying { get { return states.Values.Any(s => s.playing); } }
		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>
		/// Play always returns true here, since an unknown name gets a new state through the
		/// indexer. Unity returns false when no animation of that name exists.
		/// </summary>
		public bool Play(string n) { foreach (AnimationState s in states.Values) s.playing = false; AnimationState st = this[n]; st.playing = true; st.time = 0; Track(this); return true; }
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

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		float stateTime;
		public float speed { get; set; } = 1;

		T Get<T>(string n) { object v; return parameters.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		/// <summary>
		/// The trigger stays set until it is overwritten, because nothing consumes it. In Unity a
		/// transition that uses a trigger resets it.
		/// </summary>
		public void SetTrigger(string n) { parameters[n] = true; }
		public bool GetBool(string n) { return Get<bool>(n); }
		public float GetFloat(string n) { return Get<float>(n); }

		static readonly List<Animator> live = new List<Animator>();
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
		protected AndroidJavaObject() { }
		public T Call<T>(string methodName, params object[] args) { throw new AndroidJavaException("Java is not available"); }
		public void Call(string methodName, params object[] args) { throw new AndroidJavaException("Java is not available"); }
		public T GetStatic<T>(string fieldName) { throw new AndroidJavaException("Java is not available"); }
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

		public AudioMixer() : this(new string[0]) { }

		/// <summary>Stand-in: a mixer with the named groups, as its asset defines them.</summary>
		public AudioMixer(params string[] groupNames)
		{
			groups = groupNames.Select(n => new AudioMixerGroup { name = n, audioMixer = this }).ToArray();
		}
		/// <summary>
		/// Every name is accepted and true is returned. Unity returns false for names that are not
		/// exposed parameters, and GetFloat below only knows values set here, not the asset's
		/// defaults.
		/// </summary>
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
		public AudioMixerGroup[] FindMatchingGroups(string subPath) { return groups.Where(g => g.name.Contains(subPath)).ToArray(); }
		/// <summary>
		/// A snapshot is made for any name. Unity returns null when the mixer has no snapshot of
		/// that name.
		/// </summary>
		public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name, audioMixer = this }; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }
		/// <summary>
		/// The body is empty, so nothing changes. Unity blends the mixer's parameters toward the
		/// snapshot over timeToReach seconds.
		/// </summary>
		public void TransitionTo(float timeToReach) { }
	}
}
