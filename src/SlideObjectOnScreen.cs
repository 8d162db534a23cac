using UnityEngine;

public class SlideObjectOnScreen : MonoBehaviour
{
  public enum Direction { Top, Bottom, Right, Left };
  public Direction direction = Direction.Bottom;

  private float lerpTimer;
  public float lerpInterval = 0.5f;

  private RectTransform rectTransform;

  private Vector3 startPos;
  private Vector3 endPos;

  private bool hasFinished = false;

  /* func to get offset start pos (hidden pos) */
  Vector3 GetStartPositionOffset()
  {
    Vector3 offset = Vector3.zero;

    switch (direction)
    {
      case Direction.Top:
        offset.y += Screen.height * 2f;
        break;
      case Direction.Bottom:
        offset.y -= Screen.height * 2f;
        break;
      case Direction.Right:
        offset.x += Screen.height * 2f;
        break;
      case Direction.Left:
        offset.x -= Screen.height * 2f;
        break;
    }

    return offset;
  }

  /* Cache the Rect Transform */
  void Start()
  {
    rectTransform = GetComponent<RectTransform>();
  }

  /* Sets it to start position when the Game Object gets activated */
  void OnEnable()
  {
    hasFinished = false;

    // OnEnable runs before Start on first activation, so the component is fetched here too.
    if (rectTransform == null) rectTransform = GetComponent<RectTransform>();
    // The resting spot is read from the current position. OnDisable puts it back at endPos, so
    // re-enabling mid-slide doesn't take the hidden spot as resting.
    endPos = rectTransform.localPosition;
    startPos = endPos + GetStartPositionOffset();
    rectTransform.localPosition = startPos;

    lerpTimer = 0;
  }

  /* Sets it to end position when the Game Object gets deactivated */
  void OnDisable()
  {
    hasFinished = false;
    rectTransform.localPosition = endPos;

    lerpTimer = 0;
  }

  /* Lerp object on screen with the time given by the lerpInterval*/
  void Update()
  {
    // start timer
    if (lerpTimer < lerpInterval)
    {
      lerpTimer += Time.deltaTime;

      // Snapping here stops the last frame's overshoot from leaving it short of endPos.
      if (lerpTimer >= lerpInterval)
      {
        rectTransform.localPosition = endPos;
        hasFinished = true;
      }
      else
      {
        float perc = lerpTimer / lerpInterval;

        // SmoothStep eases both ends; perc 0.25 moves it 0.15625 of the way.
        Vector3 pos = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0f, 1f, perc));
        rectTransform.localPosition = pos;
        hasFinished = false;
      }
    }
  }

  /* Set slide object on screen to last deterministic position (animation to last state in time) */
  public void SkipToEnd()
  {
    // Matching the interval keeps Update from moving it again.
    lerpTimer = lerpInterval;
    rectTransform.localPosition = endPos;
    hasFinished = true;
  }

  public bool GetIsFinished()
  {
    return hasFinished;
  }
}
