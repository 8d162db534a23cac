/*
 * Scales this object uniformly between minScale and maxScale each frame, using its RectTransform
 * when it has one and its plain transform otherwise. pulseTimer counts frame time, and each time
 * it passes pulseInterval the direction flips and the timer restarts, so one full in-and-out cycle
 * takes about twice pulseInterval. Update reads all settings fresh each frame, so Init can change
 * them at any time.
 */
using UnityEngine;

public class Pulse : MonoBehaviour
{
	public enum ScaleType
    {
        Lerp = 0,
        SmoothStep = 1
    }

    public float maxScale = 1.0f;
    public float minScale = 0.5f;
    public float pulseInterval = 1.0f; //How fast to pulse in and out
    public Pulse.ScaleType scaleType = Pulse.ScaleType.Lerp;
    private bool growing;
    private float pulseTimer;

    private RectTransform rectTransform;
	
	void Start() {
        // Starting with growing false makes the first half-cycle shrink from maxScale down to
        // minScale.
        growing = false;
        pulseTimer = 0.0f;
        rectTransform = GetComponent<RectTransform>();
	}

    public void Init(float _maxScale, float _minScale, float _pulseInterval, Pulse.ScaleType _scaleType)
    {
        maxScale = _maxScale;
        minScale = _minScale;
        pulseInterval = _pulseInterval;
        scaleType = _scaleType;
    }
	
	void Update() {
        pulseTimer += Time.deltaTime;

        if (pulseTimer > pulseInterval) {
            growing = !growing; 
            // The overshoot past pulseInterval is dropped rather than carried into the next
            // half-cycle.
            pulseTimer = 0.0f;
        }

        // pulseInterval must be positive since it divides here; e.g. interval 2, timer 0.5 gives t
        // 0.25, and growing from 0.5 to 1 yields scale 0.625.
        float t = pulseTimer / pulseInterval;

        float scaleChange = 0.0f;

        if (growing)
        {
            switch (scaleType)
            {
                case Pulse.ScaleType.Lerp:
                    scaleChange = Mathf.Lerp(minScale, maxScale, t);
                    break;
                case Pulse.ScaleType.SmoothStep:
                    scaleChange = Mathf.Lerp(minScale, maxScale, t);
                    break;
            }
        }
        else
        {
            switch (scaleType)
            {
                case Pulse.ScaleType.Lerp:
                    scaleChange = Mathf.Lerp(maxScale, minScale, t);
                    break;
                case Pulse.ScaleType.SmoothStep:
                    scaleChange = Mathf.Lerp(maxScale, minScale, t);
                    break;
            }
        }

        if (rectTransform != null)
        {
            rectTransform.localScale = Vector3.one * scaleChange;
        }
        else
        {
            transform.localScale = Vector3.one * scaleChange;
        }
	}
}
