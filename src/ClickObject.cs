/*
 * Grows the object from startScale to endScale over clickInterval seconds, then either destroys it
 * or, through the ResetPulse coroutine, hides it for a moment and zeroes the timer so the pulse
 * starts again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ClickObject : MonoBehaviour {

	public bool destroyAfterPulse = true;
	public float clickInterval = 1.0f;
	public Vector3 startScale = new Vector3 (0.1f, 0.1f, 0.1f);
	public Vector3 endScale = new Vector3 (1.0f, 1.0f, 1.0f);
	public float clickTimer = 0;

	private Vector3 currentScale = new Vector3 (0.1f, 0.1f, 0.1f);
	private Image image;

	void Start ()
	{
		// A zero interval would make the interpolation in Update divide by zero, so it falls back
		// to one second.
		if(clickInterval == 0.0f)
		{
			clickInterval = 1.0f;
		}

		image = this.GetComponent<Image>();
	}

	private IEnumerator ResetPulse(float waitTime = .25f)
	{
		image.enabled = false;
		this.transform.localScale= Vector2.zero;
		yield return new WaitForSeconds(waitTime);
		clickTimer = 0.0f;
		image.enabled = true;
	}

	void Update ()
	{
		clickTimer += Time.deltaTime;

		if (clickTimer > clickInterval) {
			if(destroyAfterPulse)
			{
				Destroy (this.gameObject);
			}
			else
			{
				StartCoroutine(ResetPulse());
			}
		} else {
			// Fraction of the interval elapsed; with interval 1 and timer 0.5 the scale sits
			// halfway between start and end.
			var interpolation = clickTimer / clickInterval;
			currentScale = Vector3.Lerp(startScale, endScale, interpolation);
			transform.localScale = currentScale;
		}
	}
}
