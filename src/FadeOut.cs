/*
 * Fades a UI Image's alpha from 1 to 0 after an optional delay, then deactivates the object.
 * Update steps a small state machine from Delay to Fading to Idle, and OnEnable calls Reset, which
 * restores full alpha and zeroes both timers so each activation replays the fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOut : MonoBehaviour 
{
	private enum State {Delay, Fading, Idle};

	public float startAfterSeconds = 0.0f;
	public float fadeDuration = 0.0f;

	private float delayTimer = 0.0f;
	private float fadeTimer = 0.0f;

	private Image image;
	private State state;

	private void Fade(float _percent)
	{
		_percent = Mathf.Clamp01(_percent);

		Color newColor = image.color;
		newColor.a = 1 - _percent;
		image.color = newColor;
	}

	public void Reset()
	{
		image = gameObject.GetComponent<Image>();
		state = State.Delay;
		delayTimer = 0.0f;
		fadeTimer = 0.0f;

		Color newColor = image.color;
		newColor.a = 1;
		image.color = newColor;
	}

	void OnEnable()
	{
		Reset();
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch(state)
		{
			case State.Delay:
				delayTimer += Time.deltaTime;
				if(delayTimer > startAfterSeconds)
				{
					state = State.Fading;
				}
				break;
			case State.Fading:
				fadeTimer += Time.deltaTime;

				// With a zero duration the alpha step is skipped to avoid dividing by zero; the
				// timer already exceeds the duration, so Idle follows at once.
				if(fadeDuration > 0.0f)
				{
					Fade(fadeTimer / fadeDuration);
				}
				if(fadeTimer > fadeDuration)
				{
					state = State.Idle;
				}
				break;
			case State.Idle:
				delayTimer = 0.0f;
				fadeTimer = 0.0f;
				gameObject.SetActive (false);
				break;
		}
	}
}
