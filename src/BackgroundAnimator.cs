/// <summary>
/// Slowly pulses the attached UI image's scale: each leg eases from the current scale to a random
/// target over a random duration, and the legs alternate between zooming in above the initial scale
/// and returning to it.
/// </summary>
public class BackgroundAnimator : UnityEngine.MonoBehaviour
{
    private UnityEngine.UI.Image background;
    private UnityEngine.RectTransform rectTransform;
    private UnityEngine.Vector3 initialScale;
    private UnityEngine.Vector3 startScale;
    private UnityEngine.Vector3 targetScale;
    private float timer;
    private float direction = 1f;
    private float duration = 5f;

    public float minDuration = 10.0f;
    public float maxDuration = 15.0f;
    public float minScale = .05f;
    public float maxScale = .1125f;

    private void Start()
    {
        timer = 0;
        background = GetComponent<UnityEngine.UI.Image>();
        if (background)
        {
            rectTransform = background.GetComponent<UnityEngine.RectTransform>();
            initialScale = rectTransform.localScale;
        }
        // Setting 0 here makes the first SetNewZoomTarget call flip direction to 1, so the first
        // leg zooms in.
        direction = 0;
        SetNewZoomTarget();
    }

    private void SetNewZoomTarget()
    {
        // Toggles between 1 and 0, and with 0 the zoom amount is zero so that leg heads back to
        // initialScale; e.g. initial 1 and a roll of 0.08 gives target 1.08, then 1.0.
        direction = 1f - direction;
        timer = UnityEngine.Time.time;
        duration = UnityEngine.Random.Range(minDuration, maxDuration);
        float zoomAmount = direction * UnityEngine.Random.Range(minScale, maxScale);
        startScale = rectTransform.localScale;
        targetScale = new UnityEngine.Vector3(initialScale.x + zoomAmount, initialScale.y + zoomAmount, initialScale.z + zoomAmount);
    }

    private void Update()
    {
        float t = (UnityEngine.Time.time - timer) / duration;
        // SmoothStep clamps t to 0..1, so the scale eases in and out and holds at the target once
        // t passes 1.
        UnityEngine.Vector3 currentScale = UnityEngine.Vector3.Lerp(startScale, targetScale, UnityEngine.Mathf.SmoothStep(0f, 1f, t));
        rectTransform.localScale = currentScale;
        if (t > 1)
        {
            SetNewZoomTarget();
        }
    }
}
