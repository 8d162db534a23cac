using UnityEngine;

//This is a separate class to make it easier to drop
//sound right into a sprite.  The sound starts when the
//sprite comes onto the screen, is panned left/right with
//its screen position, and stops once the sprite has moved
//past the configured distance offscreen.  Looping sounds
//also fade out as they leave the screen.
public class SpriteSound : MonoBehaviour {

	public AudioClip sound;
	public bool looping;
	public bool paused;
	private bool activated;

	public float distance = 0.1f;
	public float pitchMin = 1;
	public float pitchMax = 1;
	public float volume = 1;
	/// <summary>
	/// -1 means no source has been obtained yet.
	/// </summary>
	private int source = -1;

	void Update () {
		//Check and see if the sound is currently playing.
		bool spaying = SoundManager.Instance.IsSoundPlaying(sound);

		if(paused)
		{
			if(spaying)
			SoundManager.Instance.PauseSound(sound,true);

			return;
		}

		//Get the viewport point of the sprite (the relation
		//of this sprite to the screen, from 0 to 1).
		Vector3 viewChecker = Camera.main.WorldToViewportPoint(gameObject.transform.position);

		// activated limits this to one start per entry. The range 0 to 1 + distance means a sprite
		// coming from the right starts just before it is visible.
		if(viewChecker.x < 1+distance && viewChecker.x >= 0f && !activated)
		{
			activated = true;

			if(sound != null && source == -1)
			{
				source = SoundManager.Instance.PlaySFX(sound, volume, Random.Range(pitchMin, pitchMax), 0f, false, looping);
			}
		}

		if(activated)
		{
			//If we're past the distance, stop the sound.
			if(viewChecker.x < -distance)
			{
				activated = false;

				Stop();
			}

			//Pan the sound left/right with the sprite's screen position.
			if(spaying)
			{
				float pan = Mathf.Clamp(viewChecker.x, 0f, 1f);
				// Viewport 0 becomes pan -1, 0.5 becomes 0, and 1 becomes 1.
				pan = -1f + pan*2f;
				SoundManager.Instance.SetSFxSourcePan(source, pan);
			}
		}

		//Fade a looping sound out as it moves past the edges of the screen.
		if(spaying && looping && activated && source >= 0)
		{
			float additionalVolume = 1;

			if(viewChecker.x > 1)
			{
				// With distance 0.1, x = 1.05 or -0.05 gives half volume. The volume reaches 0 at
				// distance past either edge.
				additionalVolume = 1-((viewChecker.x-1f)/distance);
			}
			else if(viewChecker.x < 0)
			{
				additionalVolume = 1-(-viewChecker.x/distance);
			}

			SoundManager.Instance.SetSFXSourceVolume(source, volume*additionalVolume);
		}
	}

	void OnDestroy()
	{
		Stop();
	}

	void OnDisable()
	{
			Stop();
	}

	/// <summary>
	/// Acts only after a source was obtained. It also deactivates the sprite's object.
	/// </summary>
	void Stop()
	{
		if(source >= 0)
		{
			if(SoundManager.Instance != null)
				SoundManager.Instance.StopSFXSource(source);
			source = -1;
			activated = false;
			if(gameObject != null)
				gameObject.SetActive(false);
		}
	}
}
