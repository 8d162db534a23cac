using UnityEngine;

/// <summary>
/// Moves a row of images along scrollDir and moves any image past posToWrap to just after the image
/// currently last in the row.
/// </summary>
public class ScrollTexture : MonoBehaviour
{
    /// <summary>
    /// Static, so setting this pauses every ScrollTexture at once.
    /// </summary>
    public static bool pauseScrolling = false;

    public RectTransform[] imagesToScroll;
    public Vector3 scrollDir;
    public float posToWrap = -3000.0f;
    public float speed = 1.0f;

    private int currentEndIndex;
    private const float wrapOffset = -8.0f;

    void Start()
    {
        // The last array element is taken as the trailing image at start, so the array must be
        // ordered along the scroll direction and not empty.
        currentEndIndex = imagesToScroll.Length - 1;

        // Each axis is limited to -1..1, so the actual speed depends on speed rather than the size
        // of scrollDir.
        scrollDir.x = Mathf.Clamp(scrollDir.x, -1.0f, 1.0f);
        scrollDir.y = Mathf.Clamp(scrollDir.y, -1.0f, 1.0f);
    }

    void Update()
    {
        if(pauseScrolling)
        {
            return;
        }

        for(int i = 0; i < imagesToScroll.Length; i++)
        {
            Vector3 p = imagesToScroll[i].localPosition; //Store position - vector, so a copy
            p += scrollDir * (speed * Time.deltaTime); //Update position

            // Either axis passing posToWrap triggers a wrap; an axis moving the positive way wraps
            // at the same distance on the other side, -posToWrap.
            if(p.x < posToWrap || p.y < posToWrap || (scrollDir.x > 0.0f && p.x > -posToWrap) || (scrollDir.y > 0.0f && p.y > -posToWrap))
            {
                //Go in positive x direction
                if(scrollDir.x > 0.0f)
                {
                    // The new position uses the trailing image's localPosition and adds wrapOffset
                    // (-8), leaving an 8 unit gap behind it.
                    p.x = imagesToScroll[currentEndIndex].localPosition.x - (imagesToScroll[currentEndIndex].rect.width * 0.5f) + wrapOffset;
                    p.x -= imagesToScroll[i].rect.width * 0.5f;
                }
                //Go in negative x direction
                else if(scrollDir.x < 0.0f)
                {
                    p.x = imagesToScroll[currentEndIndex].localPosition.x + (imagesToScroll[currentEndIndex].rect.width * 0.5f) - wrapOffset;
                    p.x += imagesToScroll[i].rect.width * 0.5f;
                }

                //Go in positive y direction
                if(scrollDir.y > 0.0f)
                {
                    p.y = imagesToScroll[currentEndIndex].localPosition.y - (imagesToScroll[currentEndIndex].rect.height * 0.5f) + wrapOffset;
                    p.y -= imagesToScroll[i].rect.height * 0.5f;
                }
                //Go in negative y direction
                else if(scrollDir.y < 0.0f)
                {
                    p.y = imagesToScroll[currentEndIndex].localPosition.y + (imagesToScroll[currentEndIndex].rect.height * 0.5f) - wrapOffset;
                    p.y += imagesToScroll[i].rect.height * 0.5f;
                }

                // The wrapped image becomes the next end index in array order, cycling back to 0
                // after the last element.
                currentEndIndex++;
                if(currentEndIndex >= imagesToScroll.Length)
                {
                    currentEndIndex -= imagesToScroll.Length;
                }
            }

            imagesToScroll[i].localPosition = p; //Store position back
        }
    }
}
