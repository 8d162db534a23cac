/*
 * Plays pooled sound effects and double-buffered background music through an audio mixer loaded
 * from resources, from one lazily created object that survives scene loads. Awake builds twelve
 * effect sources and two music sources on the same GameObject, restores enable flags and volumes
 * from PlayerPrefs, and preloads shared clips. Effect playback picks a pool source (idle, same
 * clip name, or furthest into its clip), routes it to the mixer group chosen by the calling
 * wrapper and returns the pool index for later pan, volume or stop calls. Music is cued into the
 * idle slot and cross-faded by coroutines that share the fade fields. Volumes are kept linear and
 * written to exposed mixer parameters in decibels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
	//sound
	public static AudioClip buttonClick = null; //150902 is made public for standalone button sounds
	public static AudioClip positive = null;
	public static AudioClip negative = null;
	public static AudioClip pop = null;
	public static AudioClip pause = null;

	/// <summary>
	/// Set by OnDestroy so Instance returns null during teardown instead of creating a fresh
	/// object; Awake clears it again.
	/// </summary>
	static bool isQuitting = false;

	/// <summary>
	/// Semitone offsets per scale step, read by PlaySFXScale and GetPitchForScale; the major and
	/// minor tables span two octaves in fifteen steps, e.g. Major step 7 is 12 semitones.
	/// </summary>
	private int[] chromaticModeIndex = new int[16]{0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15};
	private int[] ionianModeIndex = new int[15]{0,2,4,5,7,9,11,12,14,16,17,19,21,23,24};
	private int[] aeolianModeIndex = new int[15]{0,2,3,5,7,8,10,12,14,15,17,19,20,22,24};

	/// <summary>
	/// Kept as 0 or 1 ints because they are written to PlayerPrefs with SetInt.
	/// </summary>
	private int musicEnabled = 1; //failsafe on off switch for music
	private float musicVolume = 0.4f;
	private int soundEnabled = 1;
	private float soundVolume = 1.0f;

	/// <summary>
	/// Size of the effect pool built in Awake; once every source is busy or paused, PlaySFXGroup
	/// falls back to GetOldestSFXSource.
	/// </summary>
	private int audioPolyphony = 12;

	public static string currentTrackName;

	private AudioMixer mixer;
	private AudioMixerGroup[] mixerGroups;

	/// <summary>
	/// Set by each PlaySFX wrapper just before PlaySFXGroup reads it, so a direct PlaySFXGroup call
	/// uses whichever group was chosen last.
	/// </summary>
	private AudioMixerGroup sfxGroup; //current sfx group to route sound to

	private AudioSource[] sfxSource; //sfx sources generic
	/// <summary>
	/// A paused AudioSource reports isPlaying false, so this flag is what keeps GetFreeSFXSource
	/// from handing out a paused source and losing its position.
	/// </summary>
	[SerializeField] private bool[] sfxPauseStatus; //specific that need to be paused e.g. reload sounds, we want to retain status

	/// <summary>
	/// Two music slots used as a double buffer: currentMusicIndex is the audible one and the other
	/// receives the next cued track.
	/// </summary>
	private AudioSource[] musicSource; //music source
	/// <summary>
	/// playingMusicSource is the incoming track and fadeOutMusicSource the outgoing one; both are
	/// assigned only in CrossFadeMusic.
	/// </summary>
	private AudioSource playingMusicSource;
	private AudioSource fadeOutMusicSource;

	public int currentMusicIndex = 0;
	public int cuedMusicIndex = 1;

	private bool musicIsPaused = false;
	/// <summary>
	/// Fade state shared by both fade coroutines; each new fade stops the running coroutines before
	/// overwriting these.
	/// </summary>
	private float musicFadeTarget = 1f;
	private float musicFadeDuration = 0;
	private float musicFadeTimer;
	private float musicFadeStart;
	private float playingMusicFadeStart;
	private float playingMusicFadeTarget = 1f;

	private AudioClip[] musicClip;

	private SilenceDetector silenceDetector;

	//110809 For standalone piece, sometimes silence whilst playing

	// Return a frequency given a base frequency and a number of semitones above
	// or below said frequency.
	double GetNoteFrequency (float baseFreq, int st)
	{
		// 1.0594631 is about the twelfth root of two, so a base of 100 at st = 12 gives about 200
		// and at st = -12 about 50.
		double n = baseFreq * Mathf.Pow (1.0594631f, st);
		return n;
	}

	// Return a frequency ratio given a base frequency and a number of semitones
	// above or below said frequency. This ratio can be used with music which has
	// has been pitched up or down in musical notes. (for instance in Unity)
	double GetNoteRatio (float baseFreq, int semitones)
	{
		double a = GetNoteFrequency (baseFreq, semitones);
		// Dividing out the base leaves 1.0594631^semitones, so the result does not depend on
		// baseFreq; 7 semitones gives about 1.498, usable directly as AudioSource.pitch.
		double r = a / baseFreq;
		return r;
	}

	public static SoundManager Instance
	{
		get
		{
			// After OnDestroy has run, callers get null and must check for it.
			if( isQuitting == true )
			{
				Debug.Log("SOUNDMANAGER IS QUITTING!");
				return null;
			}

			if(instance == null)
			{
				Debug.Log("CREATING SOUNDMANAGER");

				GameObject rootGO  = new GameObject("SoundManager");
				// AddComponent on a new GameObject runs Awake at once, so the pools exist before
				// the instance is returned; DontDestroyOnLoad then keeps it across scene loads.
				instance = rootGO.AddComponent<SoundManager>();

				//181202
				DontDestroyOnLoad (instance);
			}

			return instance;
		}
	}

	void Awake()   
	{
		Debug.Log("Soundmanager Awake");

		// Slot 1 starts as the current music slot, so the first CueMusicTrack loads into slot 0.
		currentMusicIndex = 1;
		isQuitting = false;

		// The volume setters below write to this mixer, so it has to be loaded first.
		mixer = Resources.Load("ZingAudioMixer") as AudioMixer;

		if( mixer != null ) { 
			Debug.Log( "SoundManager loaded " + mixer.name + " successfully" );
			// An empty search string returns every group, which GetMixerGroupByName then scans by
			// name.
			mixerGroups = mixer.FindMatchingGroups(string.Empty);
		}

		sfxGroup = GetMixerGroupByName("sfx");

		// Pool sources get their mixer group only when played.
		sfxSource = new AudioSource[audioPolyphony];
		sfxPauseStatus = new bool[audioPolyphony];

		for(int i=0;i< audioPolyphony;i++ )
		{
			sfxSource[i] = this.gameObject.AddComponent<AudioSource>();
			sfxSource[i].playOnAwake = false;
		}
		
		musicSource = new AudioSource[2];
		musicClip = new AudioClip[2];
		
		for(int i=0;i< 2;i++ )
		{
			musicSource[i] = this.gameObject.AddComponent<AudioSource>();
			musicSource[i].outputAudioMixerGroup = GetMixerGroupByName("music");
			musicSource[i].loop = true;
			musicSource[i].playOnAwake = false;
			musicClip[i] = null;
			musicSource[i].clip = musicClip[i];
		}

		//sound default 170103

		// try and load sound emabled flag
		if( PlayerPrefs.HasKey(MCP.ppMusicEnabled) ) {
			musicEnabled = PlayerPrefs.GetInt(MCP.ppMusicEnabled);
		} else {
			musicEnabled = 1;
			// On first run the default is saved so the key exists at the next launch.
			PlayerPrefs.SetInt(MCP.ppMusicEnabled, 1);
		}

		// try and volume
		if( PlayerPrefs.HasKey(MCP.ppMusicVolume) ) {
			// SetMusicVolume stores the linear value and pushes it to the mixer in decibels, e.g.
			// the 0.4 default becomes about -8 dB.
			SetMusicVolume(PlayerPrefs.GetFloat(MCP.ppMusicVolume));
		} else {
			SetMusicVolume(0.4f);
			PlayerPrefs.SetFloat(MCP.ppMusicVolume, 0.4f);
		}

		// try and load sound emabled flag
		if( PlayerPrefs.HasKey(MCP.ppSoundEnabled) ) {
			soundEnabled = PlayerPrefs.GetInt(MCP.ppSoundEnabled);
		} else {
			soundEnabled = 1;
			PlayerPrefs.SetInt(MCP.ppSoundEnabled, soundEnabled);
		}

		// try and volume
		if( PlayerPrefs.HasKey(MCP.ppSoundVolume) ) {
			SetSFXVolume(PlayerPrefs.GetFloat(MCP.ppSoundVolume));
		} else {
			SetSFXVolume(1.0f);
			PlayerPrefs.SetFloat(MCP.ppSoundVolume, 1.0f);
		}

		// load common button sounds
		if (buttonClick == null)
		{
			buttonClick = Resources.LoadAsync("Audio/ButtonClick").asset as AudioClip;
		}

		if( positive == null ) {
			positive = Resources.LoadAsync("Audio/Count").asset as AudioClip;
		}

		if( negative == null ) {
			negative = Resources.LoadAsync("Audio/Negative").asset as AudioClip;
		}

		if( pop == null ) {
			pop = Resources.LoadAsync("Audio/Pop").asset as AudioClip;
		}

		if( pause == null ) {
			pause = Resources.LoadAsync("Audio/GamesShared/Pause").asset as AudioClip;
		}
	}

	//180625 update for unity 5.2 - don't use closest found, use finished playing. should be much
	//more reliable for things like reload
	private int GetFreeSFXSource(ref AudioSource src)
	{
		// Returns the first idle, unpaused source after resetting pitch, volume and loop left by
		// its last use; -1 with src unchanged when all are busy or paused.
		int index = -1;

		for( int i=0;i< sfxSource.Length;i++ ) {
			if( !sfxSource[i].isPlaying && !sfxPauseStatus[i] ) {
				sfxSource[i].pitch = 1.0f;
				sfxSource[i].volume = 1.0f;
				sfxSource[i].loop = false;
				index = i;
				src = sfxSource[index];
				break;
			}
		}

		return index;
	}

	private int GetUsedSFXSource( ref AudioSource src, AudioClip clip ) {
		
		int index = -1;

		// A null clip yields -1 without trying a free source, which sends PlaySFXGroup to the
		// oldest-source fallback.
		if( clip == null ) return index;

		for( int i=0;i< sfxSource.Length;i++ ) {
			// Matching is by clip name and ignores whether the source is still playing, so a
			// oneshot replay restarts the same source instead of layering a second copy.
			if( sfxSource[i].clip == null ) continue;
			if( clip.name == sfxSource[i].clip.name ) {
				index = i;
				src = sfxSource[index];
				return index;
			}
		}

		//cant find oneshot clip based on clip name, must have changed clip so return a new free sfx slot
		index = GetFreeSFXSource(ref src );
		return index;
	}

	public void SetSFXVolume( float volume ) {
		
		soundVolume = volume;
		//sound Attenuation
		mixer.SetFloat("SFXLevel", LinearToDecibel(soundVolume ) );
	}

	public AudioSource GetSpeechAudioSource() {
		
		if( sfxSource != null ) {
			if( sfxSource.Length > 0 ) {
				// Source 0 also serves as the speech source but stays in the general pool, so
				// GetFreeSFXSource can hand it out while idle.
				return sfxSource[0];
			}
		}
		
		return null;
	}
	
	IEnumerator FreeAfterPlaying( int source, float time ) {
		// After one frame and a range check, the source is stopped once the given seconds pass,
		// whatever it is playing by then.
		yield return null; 
		if( source >= 0 && source < sfxSource.Length ) {
			yield return new WaitForSeconds(time);
			StopSFXSource( source );
		}
	}

	int GetOldestSFXSource( ref AudioSource src ) {
		
		Debug.LogWarning("FAILSAFE: Getting oldest audiosource for sfx");

		// s stays -1 and src untouched when no non-looping source has advanced past sample 0.
		int s = -1;
		int t = 0;

		//find oldest playing audio source that is not looping
		for(int i=0;i<sfxSource.Length;i++) {

			if( sfxSource[i].clip == null ) continue;

			// The highest timeSamples means furthest into its clip, taken here as the oldest;
			// looping sources are skipped so they are not cut by this fallback.
			if( sfxSource[i].timeSamples > t ) {
				if( !sfxSource[i].loop ) {
					t = sfxSource[i].timeSamples;
					src = sfxSource[i];
					s = i;
				}
			}
		}

		return s;
	}

	public int PlaySFXGroup(AudioClip clip, float vol = 1.0f, float pitch = 1.0f, float pan = 0f, bool oneshot=false, bool loop = false ) {
		
		int s = -1;
		// Returns the pool index used, or -1 when effects are disabled or no source was found;
		// callers pass the index to SetSFXSourceVolume, SetSFxSourcePan or StopSFXSource.
		if( soundEnabled == 0 ) return s;

		AudioSource src = null;

		//150129
		if( oneshot ) {
			s = GetUsedSFXSource(ref src, clip );
		}else {
			s = GetFreeSFXSource(ref src);	
		}

		// Falls back to the oldest non-looping source, which replaces whatever it was playing.
		if( src == null || s == -1 ) {
			Debug.LogWarning("ERROR getting sound source");
			s = GetOldestSFXSource(ref src);
		}

		if( src != null )
		{
			src.clip = clip;
			src.volume = vol;
			src.pitch = pitch;
			src.panStereo = pan;	
			src.loop = loop;
			// sfxGroup is null when the named group is missing from the mixer, and the source then
			// plays without a mixer group.
			src.outputAudioMixerGroup = sfxGroup;
			src.Play();
		} else {
			Debug.LogError("SRC NULL");

		}

		return s;
	}

	public int PlaySFX(AudioClip clip, float vol = 1.0f, float pitch = 1.0f, float pan = 0f, bool oneshot=false, bool loop = false ) {
		
		int s = -1;
		if( soundEnabled == 0 ) return s;

		// Each wrapper only picks the mixer group before delegating; names match
		// case-insensitively.
		sfxGroup = GetMixerGroupByName("sfx");

		s = PlaySFXGroup( clip, vol, pitch, pan, oneshot, loop );
		
		return s;
	}

	public int PlaySFXReverb(AudioClip clip, float vol = 1.0f, float pitch = 1.0f, float pan = 0f, bool oneshot=false, bool loop = false) {
		int s = -1;
		if( soundEnabled == 0 ) return s;

		sfxGroup = GetMixerGroupByName("sfxreverb");

		s = PlaySFXGroup( clip, vol, pitch, pan, oneshot, loop );
		
		return s;
	}

	public int PlaySFXDelay(AudioClip clip, float vol = 1.0f, float pitch = 1.0f, float pan = 0f, bool oneshot=false, bool loop = false) {
		
		int s = -1;
		if( soundEnabled == 0 ) return s;

		sfxGroup = GetMixerGroupByName("sfxdelay");
		s = PlaySFXGroup( clip, vol, pitch, pan, oneshot, loop );
		
		return s;
	}

	public int PlaySFXDuck(AudioClip clip, float vol = 1.0f, float pitch = 1.0f, float pan = 0f, bool oneshot=false, bool loop = false) {
		
		int s = -1;
		if( soundEnabled == 0 ) return s;

		sfxGroup = GetMixerGroupByName("duck");
		s = PlaySFXGroup( clip, vol, pitch, pan, oneshot, loop );
		
		return s;
	}

	/// <summary>
	/// Selects which semitone table PlaySFXScale and GetPitchForScale read.
	/// </summary>
	public enum ScaleMode {
		Chromatic = 0,
		Major,
		Minor
	};

	private static SoundManager instance = null;
	
	public int PlaySFXScale(AudioClip clip, int scalestep = 0, ScaleMode mode= ScaleMode.Chromatic, float vol = 1.0f, float pan = 0f, bool oneshot=false)
	{
		
		int s = -1;
		if( soundEnabled == 0 ) return s;

		AudioSource src = null;

		//150129
		if( oneshot ) {
			s = GetUsedSFXSource(ref src, clip );//return if already playing in one shot mode
		}else {
			s = GetFreeSFXSource(ref src);	
		}

		// Unlike PlaySFXGroup there is no oldest-source fallback; with no source the note is
		// dropped.
		if( src == null ) {
			return s;
		}
		
		float scalefactor = 1f;
		switch( mode ) {
			case ScaleMode.Chromatic:
				// Steps are clamped to the table, so out-of-range values repeat the end notes:
				// Major step 20 clamps to 14, which is 24 semitones, a pitch of about 4.
				scalestep = Mathf.Clamp(scalestep,0, chromaticModeIndex.Length-1);
				scalefactor = (float)GetNoteRatio(523.25f,chromaticModeIndex[scalestep%chromaticModeIndex.Length]);
				break;
			
			case ScaleMode.Major:
				scalestep = Mathf.Clamp(scalestep, 0, ionianModeIndex.Length-1);
				scalefactor = (float)GetNoteRatio(523.25f,ionianModeIndex[scalestep%ionianModeIndex.Length]);
				break;
			
			case ScaleMode.Minor:
				scalestep = Mathf.Clamp(scalestep, 0, aeolianModeIndex.Length-1);
				scalefactor = (float)GetNoteRatio(523.25f,aeolianModeIndex[scalestep%aeolianModeIndex.Length]);
				break;
		}

		// Loop is not set here; a source from GetFreeSFXSource has it reset to false, while a
		// reused oneshot source keeps its previous setting.
		src.pitch = scalefactor;
		src.panStereo = pan;
		src.volume = vol;
		src.clip = clip;
		src.outputAudioMixerGroup = GetMixerGroupByName("sfx");
		src.Play();
		
		return s;
	}

	/// <summary>
	/// Same table lookup as PlaySFXScale without playing anything; because the ratio cancels the
	/// base, startfreq changes the result only by float rounding.
	/// </summary>
	public float GetPitchForScale ( int step, ScaleMode scale, float startfreq =523.25f ) {
		float scalefactor = 1f;
		int i = 0; 
		switch( scale ) {
			case ScaleMode.Chromatic:
				i = Mathf.Clamp(step,0, chromaticModeIndex.Length-1);
				scalefactor = (float)GetNoteRatio(startfreq,chromaticModeIndex[i%chromaticModeIndex.Length]);
				break;
			
			case ScaleMode.Major:
				i = Mathf.Clamp(step, 0, ionianModeIndex.Length-1);
				scalefactor = (float)GetNoteRatio(startfreq,ionianModeIndex[i%ionianModeIndex.Length]);
				break;
			
			case ScaleMode.Minor:
				i = Mathf.Clamp(step, 0, aeolianModeIndex.Length-1);
				scalefactor = (float)GetNoteRatio(startfreq,aeolianModeIndex[i%aeolianModeIndex.Length]);
				break;
		}

		return scalefactor;
	}
	
	public void ResetMixerToDefault()
	{
		
		if( mixer != null ) {
			// The snapshot is looked up by this exact name and nothing changes when it is absent;
			// a transition time of 0 switches immediately.
			AudioMixerSnapshot def = mixer.FindSnapshot("DefaultShapshot");
			if( def != null ) {
				def.TransitionTo(0.0f);
			}
		}
	}

	public AudioMixerGroup GetMixerGroupByName( string name ) {
		// Both sides are upper-cased, so "sfx" and "SFX" match; the first match wins, and null
		// comes back when groups were never loaded or none matches.
		name = name.ToUpper();

		if( mixerGroups != null ) {
			for (int i = 0; i < mixerGroups.Length; i++) {  
				if( mixerGroups[i].name.ToUpper() == name ) {
					return mixerGroups[i];
				}
			}
		}

		return null;
	}
	
	
	//-------------------------------------------------------------------------------
	public void ResetSFX()
	{
		Debug.Log("Soundmanager ResetSFX called");
		
		for(int i=0;i<sfxSource.Length;i++)
		{
			sfxSource[i].Stop();
			// Clearing the flag returns the source to the free pool.
			sfxPauseStatus[i] = false;
		}
	}
	
	public void PauseSound(AudioClip clip, bool pause) {
			
		if( soundEnabled == 0 ) return;
		
		if( clip != null ) {
			for( int i=0;i< sfxSource.Length;i++ ) {
				if( sfxSource[i].clip != null ) {
					// Every source whose clip name matches is affected, not only the first.
					if( clip.name ==  sfxSource[i].clip.name) {
						
						if( pause ) {
							Debug.LogWarning("pausing " + clip.name + " at index " + i + " timescale: " + Time.timeScale);
							sfxSource[i].Pause();
							// The flag keeps this source out of GetFreeSFXSource until it is
							// unpaused or stopped.
							sfxPauseStatus[i] = true;
							
						} else {
							
							// Only sources marked as paused are resumed; the flag is cleared
							// either way.
							if( sfxPauseStatus[i] ) {
								Debug.LogWarning("unpausing " + clip.name + " at index " + i + " timescale: " + Time.timeScale );
								sfxSource[i].UnPause();
							}
							sfxPauseStatus[i] = false;
						}
					}
				}
			}
		}
	}
	
	public bool IsSilent() {
		
		bool silent = true;
	
		// With no detector the manager reports silence.
		if( silenceDetector != null ) {
			silent = silenceDetector.silence;
		}
		
		return silent;
	}
	
	public bool IsMusicPlaying() {
		
		// currentMusicIndex flips on each crossfade, so this checks the audible slot.
		return musicSource[currentMusicIndex].isPlaying;
	}
	
	public bool IsMusicPlaying(string trackname)  {
		
		bool isplaying = false;
		
		if( musicSource[currentMusicIndex] != null && musicSource[currentMusicIndex].clip != null) {
			isplaying = (musicSource[currentMusicIndex].clip.name == trackname );	
		}
		
		return isplaying;
	}
	
	public float GetMusicVolume() {
		
		float linear = 0.5f;
		// Reads the mixer's dB value back and converts it, so a volume of 0 set through
		// SetMusicVolume reads back as 0.0001 (-80 dB).
		mixer.GetFloat("MusicLevel", out linear);
		float v = DecibelToLinear(linear);
		
		return v;
	}
	
	public float GetSoundVolume() {
		
		float attenVol = 0f;
        mixer.GetFloat( "SFXLevel", out attenVol );
		
		return DecibelToLinear(attenVol); //return value between 0 and 1
	}
	
		
	public bool IsSoundPlaying( AudioClip clip ) {
		
		for( int i=0;i< sfxSource.Length;i++ ) {
			// Compares by reference, unlike PauseSound which matches by name.
			if( sfxSource[i].clip == clip ) {
				if( sfxSource[i].isPlaying ) return true;	
			}
		}
		
		return false;
	}
	
	public bool IsSoundPlaying() {
		
		for( int i=0;i< sfxSource.Length;i++ ) {
			if( sfxSource[i].isPlaying ) return true;				
		}
		
		return false;
	}
	
	public bool IsMuted
	{ 
		get
		{ 
			// True only when both music and effects are off.
			return (musicEnabled == 0) && (soundEnabled == 0) ;
		}
	}
	
	public void StopSound(AudioClip clip) 
	{
		for( int i=0;i< sfxSource.Length;i++ ) {
			if(sfxSource[i].clip == null) continue;
			if(sfxSource[i].clip == clip) {
				StopSFXSource(i);		
			}
		}
	}
	
	public void StopSFXSource( int index ) 
	{
		// index must be a valid pool index, such as a non-negative PlaySFX return value; resetting
		// loop, pan, volume and the pause flag leaves the source ready for reuse.
		sfxSource[index].loop = false;
		sfxSource[index].Stop();
		sfxSource[index].panStereo = 0;
		sfxSource[index].volume = 1.0f;
		sfxPauseStatus[index] = false;
	}
	
	public void StopAllSFX()
	{
	   for( int i=0;i< sfxSource.Length;i++ ) {
			StopSFXSource(i);
		}
	}
	
	public void SetSFxSourcePan( int index, float pan )
	{
		if( index >= 0 & index < sfxSource.Length ) {

			// Pan is clamped to the stereo range -1 to 1.
			if( pan < -1.0f ) pan  = -1.0f;
			else if( pan > 1.0f) pan = 1.0f;

			sfxSource[index].panStereo = pan;
		} else {
			Debug.LogWarning("SetSFXSourcePan: Index " + index + " out of range (" + sfxSource.Length + ")" );
		}
	}
	
	public void SetSFXSourceVolume( int index, float volume )
	{
		if( index >= 0 && index < sfxSource.Length ) {
			sfxSource[index].volume = volume;
		} else {
			Debug.LogWarning("SetSFXSourceVolume: Index " + index + " out of range (" + sfxSource.Length + ")" );
		}
	}
	
	public void StopSpeech() {
		sfxSource[0].Stop();	
	}
	
	public void SetMusicEnabled(bool enabled) {
	
		musicEnabled = enabled ? 1 : 0;
        
		// Disabling pauses rather than stops, so re-enabling resumes the track where it left off.
		if( !enabled ) {
            PauseMusic(true);
		} else {
			// Music resumes only when no GameBase instance exists or it reports not paused.
			if( GameBase.Instance != null) {
				if(!GameBase.Instance.IsPaused() ) {
					PauseMusic(false);
				}
			}
			else {
				PauseMusic(false);
			}
		}

		PlayerPrefs.SetInt(MCP.ppMusicEnabled, musicEnabled);
	}
	
	public bool GetMusicEnabled()
	{
		return (musicEnabled != 0 ) ? true : false;
	}
	
	public void SetSoundEnabled(bool enabled)
	{
		soundEnabled = enabled ? 1 : 0; 
		
		if( !enabled ) {
			// ForceStopAllSFX stops and unloops sources but leaves pause flags, volume and pan as
			// they were, unlike StopAllSFX.
			ForceStopAllSFX();
		}
		
		PlayerPrefs.SetInt(MCP.ppSoundEnabled, soundEnabled);
	}
	
	public bool GetSoundEnabled()
	{
		return (soundEnabled == 1) ? true : false;
	}
	
	void ForceStopAllSFX() {
		
		for(int i=0;i<sfxSource.Length;i++)
		{
			sfxSource[i].Stop();
			sfxSource[i].loop = false;
		}
	}
	
	//=====================================================================================
	
	public void OnDestroy() {
      		
		//there should be only one !
		
		isQuitting = true;
		// From here Instance returns null until another Awake clears isQuitting.
		Debug.LogWarning("SOUNDMANAGER HAS BEEN DESTROYED!");       
	}

	public bool CueMusicTrack( string trackName ) {
		
		Debug.Log("Cueing music track: " + trackName);
		bool r = true;
		
		// Returns false without loading when the audible slot already holds this track; otherwise
		// true, even if the load fails.
		if( musicSource[currentMusicIndex].clip != null && musicSource[currentMusicIndex].clip.name == trackName) {
			Debug.Log("Already Loaded music: " + trackName);
			return false;
		}

		// The idle slot is the other of the two, so 0 becomes 1 and 1 becomes 0.
		int index = 1 - currentMusicIndex;
		bool changed = true;
		
		// unload unused clip
		if( musicSource[index].clip != null ) {
			if( musicSource[index].clip.name != trackName ) {
				Debug.Log("Unloading music clip " + musicSource[index].clip.name + " from music track " + index );
				// A different clip in the idle slot has its audio data released before being
				// replaced; the same clip is kept and not reloaded.
				musicSource[index].clip.UnloadAudioData();
			} else {
				changed = false;
			}
		}

		if(changed) {
			musicSource[index].clip = Resources.LoadAsync("Audio/Music/" + trackName).asset as AudioClip;
		}

		if( musicSource[index].clip == null ) {
			Debug.LogWarning("ERROR loading music track '" + trackName + "'");
		}
		
		cuedMusicIndex = index;
		// The cued slot starts silent so a crossfade ramps it up from 0.
		musicSource[cuedMusicIndex].volume = 0f;
		
		return r;
	}

	
	public void CrossFadeMusic(string track, float time=1.0f, float pitch = 1.0f, bool restart = false)
	{
		Debug.Log("CrossFadeMusic() currentMusicIndex: " + currentMusicIndex + " cuedMusicIndex: " + cuedMusicIndex );
		
		// Same track already current: if stopped it fades in from silence, otherwise nothing
		// changes.
		if( musicSource[currentMusicIndex].clip != null && musicSource[currentMusicIndex].clip.name == track ) {

			if( !musicSource[currentMusicIndex].isPlaying ) {
				musicSource[currentMusicIndex].volume =0;
				FadeInMusic(time);
			} else {
				Debug.Log("Crossfade not neccessary - Already playing music: " + track);
			}

			return;
		}

		// The fade coroutines are started by name, which lets these string StopCoroutine calls
		// cancel a running fade before its shared fields are overwritten.
		StopCoroutine( "CrossFadeMusicCoroutine" );
		StopCoroutine( "FadeMusicCoroutine" );

		CueMusicTrack(track);

		playingMusicSource = musicSource[cuedMusicIndex];
		fadeOutMusicSource = musicSource[currentMusicIndex];

		// After the swap currentMusicIndex points at the incoming track, so later PauseMusic,
		// StopMusic and IsMusicPlaying calls act on it.
		currentMusicIndex= 1 - currentMusicIndex;
		cuedMusicIndex= 1 - cuedMusicIndex;

		playingMusicFadeTarget = 1;
		// Fade-in starts from the cued slot's volume, which CueMusicTrack set to 0.
		playingMusicFadeStart = playingMusicSource.volume;

		musicFadeTarget = 0;
		musicFadeStart = fadeOutMusicSource.volume;
		musicFadeDuration = time;
		musicFadeTimer = Time.time;
		
		playingMusicSource.pitch = pitch;

		PauseMusic(true);

		if( !playingMusicSource.isPlaying ) {
			Debug.Log("Playing fading in music");
			if( GetMusicEnabled() ) {
				PauseMusic(false);
				if( restart ) {
					playingMusicSource.time = 0;
				}
				playingMusicSource.Play();
			}
		} 

		currentTrackName = track;
		
		// With time 2, after 0.5 s progress is 0.25: the incoming source is at 0.25 and the
		// outgoing one, if it started at 1, at 0.75.
		StartCoroutine( "CrossFadeMusicCoroutine" );
	}
	
	public AudioMixerGroup GetSFXMixerGroup() {
		
		AudioMixerGroup g = GetMixerGroupByName("sfx");
		return g;
	}
	
	public void FadeInMusic(float time = 1.0f) {
		
		Debug.LogWarning("FADE IN MUSIC CALLED (" + time + " seconds)" );

		// playingMusicSource is assigned only by CrossFadeMusic, so a crossfade must have happened
		// before this is called.
		if( GetMusicEnabled() == false ) return;

		StopCoroutine( "CrossFadeMusicCoroutine" );
		StopCoroutine( "FadeMusicCoroutine" );

		musicFadeTarget = 1.0f;
		musicFadeStart = playingMusicSource.volume;
		
		musicFadeTimer = Time.time;
		musicFadeDuration = time;
		
		if( !playingMusicSource.isPlaying ) {
			
			playingMusicSource.volume = 0;
			
			if( playingMusicSource.clip != null ) {
				// A paused track is resumed through PauseMusic, which plays the current slot;
				// otherwise Play starts it.
				if( musicIsPaused ) {
					PauseMusic(false);
				} else {
					playingMusicSource.Play();
				}
				musicIsPaused = false;
			} else {
				Debug.LogWarning("Can't fade music - Clip is NULL");
				return;
			}
		}
		
		StartCoroutine( "FadeMusicCoroutine", false );
	}
	
	public void FadeOutMusic(float time=1.0f, bool stop = false) {
		
		Debug.LogWarning("FADE OUT MUSIC CALLED ("  + time + " seconds)" );

		if( GetMusicEnabled() == false ) return;

		StopCoroutine( "CrossFadeMusicCoroutine" );
		StopCoroutine( "FadeMusicCoroutine" );

		musicFadeTarget = 0;
		musicFadeStart = playingMusicSource.volume;
		
		musicFadeTimer = Time.time;
		musicFadeDuration = time;
		
		// The stop flag decides whether a track faded to 0 is stopped or only paused.
		StartCoroutine( "FadeMusicCoroutine", stop );
	}
	
	
	
	IEnumerator CrossFadeMusicCoroutine() {
		
		float progress = 0;
		
		while(true) {
			
			yield return null;

			// A duration of 0 gives infinite progress on the first frame, so the loop exits at
			// once and volumes snap to their targets.
			progress  = (Time.time - musicFadeTimer) / musicFadeDuration;
			
			if( progress > 1.0f ) break;

				playingMusicSource.volume = Mathf.Lerp(playingMusicFadeStart, playingMusicFadeTarget, progress);
				fadeOutMusicSource.volume = Mathf.Lerp(musicFadeStart, musicFadeTarget, progress);
		}
			
		playingMusicSource.volume = playingMusicFadeTarget;
		fadeOutMusicSource.volume = musicFadeTarget;

		// Pauses only if the audible slot ended the crossfade silent.
		if(musicSource[currentMusicIndex].volume == 0) {
			PauseMusic(true);
		}
	}
	
	IEnumerator FadeMusicCoroutine( bool stop = false ) {

		float progress = 0; 
		
		// Starts a stopped source fading up from 0 so the fade is heard.
		if( musicFadeTarget > 0 && musicFadeStart == 0 && !playingMusicSource.isPlaying ) {
			playingMusicSource.Play();
			musicIsPaused = false;
		}
		
		while(true) {
			
			yield return null;
			progress  = (Time.time - musicFadeTimer) / musicFadeDuration;
			
			if( playingMusicSource != null && playingMusicSource.clip != null ) {
				Debug.Log(playingMusicSource.clip.name + " " +progress);
			}

			if( progress > 1.0f ) break;

			float value = Mathf.Lerp(musicFadeStart, musicFadeTarget, progress);
				
			playingMusicSource.volume = value;
		}

		Debug.LogWarning("Exited fade loop");

		playingMusicSource.volume = musicFadeTarget;
		
		// Only a fade to 0 stops or pauses; StopMusic and PauseMusic act on currentMusicIndex.
		if(musicFadeTarget == 0) {
			if( stop ) {
				StopMusic();
			} else {
				PauseMusic(true);
			}
		}
	}
	float LinearToDecibel(float linear) {
		float dB;
	
		// 0 maps to -80 dB instead of negative infinity; 0.5 gives about -6 dB and 1 gives 0 dB.
		if (linear != 0) {
			dB = 20.0f * Mathf.Log10(linear);
		} else {
			dB = -80.0f;
		}
	
		return dB;
	}
	
	float DecibelToLinear(float dB) {
		// Inverse of LinearToDecibel: -6 dB gives about 0.5 and -80 dB gives 0.0001.
		float lin = Mathf.Pow(10.0f, (dB/20.0f));
    	return lin;
	}
	
	public void SetMusicVolume( float volume ) {
		
		Debug.Log("SetMusicVolume: " + volume);
		musicVolume = volume;
		mixer.SetFloat("MusicLevel", LinearToDecibel(musicVolume));
	}
	
	public void PauseMusic(bool pause) {
		
		musicIsPaused = pause;
		
		if(pause) {
			musicSource[currentMusicIndex].Pause();
		} else {
			if( GetMusicEnabled() ) {
				musicSource[currentMusicIndex].Play();
			}
		}
	}
	
	public void UnloadCurrentMusicTrack() {
		Debug.LogWarning("Unloading current music track");
		
		// Stops the audible slot, then releases and clears whatever clip its musicClip entry
		// holds.
		if( musicSource[currentMusicIndex].isPlaying ) {
			musicSource[currentMusicIndex].Stop();
		}
			
		if( musicClip[currentMusicIndex] != null ) {
			musicClip[currentMusicIndex].UnloadAudioData();
			musicClip[currentMusicIndex] = null;
		}
	}
	
	public void StopMusic()
	{	
		Debug.LogWarning("Stopping Music");
		musicSource[currentMusicIndex].Stop();
	}
	
	public void SetSFXReverbLevel( float level ) {
		
		if( mixer != null ){
			// Level is clamped to 0..1 before conversion, so 0 sends -80 dB and 1 sends 0 dB.
			mixer.SetFloat("SFXReverbSend", LinearToDecibel( Mathf.Clamp01(level) ));
		}
	}
	
	public void SetSFXDelayLevel( float level ) {
		if( mixer != null ){
			mixer.SetFloat("SFXDelaySend", LinearToDecibel( Mathf.Clamp01(level) ));
		}
	}

	public void SetDelayReverbLevel( float level ) {
		if( mixer != null ){
			mixer.SetFloat("DelayReverbSend", LinearToDecibel( Mathf.Clamp01(level) ));
		}
	}
	
	public void TurnOffEffects()
	{
		// Each send drops to -80 dB through the zero case of LinearToDecibel.
		SetSFXDelayLevel(0);
		SetSFXReverbLevel(0);
		SetDelayReverbLevel(0);
	}
}
