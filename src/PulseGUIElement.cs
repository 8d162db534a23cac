/*
 * Pulses a UI element's scale in x and y by the absolute cosine of an angle that grows with time
 * since the element was last enabled, starting each pulse cycle from the largest scale.
 */
using UnityEngine;

public class PulseGUIElement : MonoBehaviour {

    public float scaleFactor = 2f;
    public float scaleSpeed = 60f;
    public Vector3 startScale = Vector3.one;

    RectTransform rectTransform;
    float scalex = 1f, scaley = 1f;
    float angle;
    float startTime;

    private void Awake()
    {
        rectTransform = this.gameObject.GetComponent<RectTransform>();
        // This overrides any startScale set in the inspector with the rect's scale at Awake.
        startScale = rectTransform.localScale;

        angle = 0f;
    }

    private void Update()
    {
        angle = ((Time.time - startTime) * scaleSpeed) % 360f;
        // With startScale x of 1 and the default values, scale starts at 3, falls to 1 at 90
        // degrees (1.5 seconds) and repeats every 180 degrees (3 seconds); only startScale.x is
        // used, and z is always set to 1.
        scalex = scaley = startScale.x + Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad) * scaleFactor);
        rectTransform.localScale = new Vector3(scalex, scaley, 1);
    }

    public void OnEnable()
    {
        rectTransform.localScale = startScale;
        startTime = Time.time;
    }

    public void OnDisable()
    {
        rectTransform.localScale = startScale;
    }
}
