/// <summary>
/// Bobs a UI element around its recorded start position: a phase advanced each fixed step drives
/// cosine on x and sine on y, and Abs keeps each offset between zero and the amplitude, on one side
/// only.
/// </summary>
public class BobUIElement : UnityEngine.MonoBehaviour
{
    public float speed = 1.0f;
    public float amplitudeY = 0;
    public float amplitudeX = 0;

    private float omegaX = 5;
    private float omegaY = 5;
    private float index = 0;
    private float startY;
    private float startX;

    private void Awake()
    {
        startY = transform.localPosition.y;
        startX = transform.localPosition.x;
    }

    private void FixedUpdate()
    {   
        index += UnityEngine.Time.deltaTime * speed;
        UnityEngine.Vector3 pos = transform.localPosition;
        if(amplitudeX != 0)
        {
            pos.x = startX + UnityEngine.Mathf.Abs(amplitudeX * UnityEngine.Mathf.Cos (omegaX * index));
        }

        if (amplitudeY != 0)
        {
            pos.y = startY + UnityEngine.Mathf.Abs(amplitudeY * UnityEngine.Mathf.Sin (omegaY * index));
        }

        transform.localPosition = pos;
    }

	/// <summary>
	/// Re-records the rest position; call it after moving the element, or bobbing snaps back to the
	/// old start.
	/// </summary>
	public void StartSet() {
		startY = transform.localPosition.y;
		startX = transform.localPosition.x;
	}
}
