using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A simple script for creating a vertical bar above it's location
/// Can display either a percentage or a fraction
/// </summary>
public class SimpleBar : MonoBehaviour
{
    /// <summary>
    /// value passed in to determine the bars height
    /// </summary>
    public float value;

    #region adjustable fields
    /// <summary>
    /// Arrays for determining the bar's colours
    /// </summary>
    public ZingUpUtility.ColorType[] lowColorType, highColorType, bgColorType;

    /// <summary>
    /// The number of seconds for which to lerp the text.
    /// Beware of division by zero
    /// </summary>
    public float duration = 1f;

    /// <summary>
    /// the maximum possible value
    /// </summary>
    public float maxvalue = 10f;

    /// <summary>
    /// Symbol added before animating the value (ei '/' divisor or '+' plus)
    /// </summary>
    public string symbol;

    /// <summary>
    /// Does the bar animate automatically
    /// </summary>
    public bool autoStart;

    /// <summary>
    /// Determines if the bar shows a percentage or not
    /// </summary>
    public bool showAsPercentage;

    /// <summary>
    /// Determines if the bar shows as a decrement
    /// </summary>
    public bool showAsDecrement;

    /// <summary>
    /// Determines if the bar shows a fractional value
    /// If input is 5 of max value 10 when this is true it'll show as "5/10"
    /// </summary>
    public bool showAsFraction;

    /// <summary>
    /// Determines if the bar shows text value or not.
    /// </summary>
    public bool showText = true;
    #endregion
    /// <summary>
    /// startTime is reset twice per run: once at StartAnimation and again for the half-second hold
    /// after the bar fills.
    /// </summary>
    float startTime;
    float maxHeight;
    Color lowColor, highColor, bgColor;
    /// <summary>
    /// Picks which entry of each colour array is used, so every colour array needs an element at
    /// this index.
    /// </summary>
    int currentBuildIndex = ZingUpUtility.GetBuildIndex();
    TextMeshProUGUI text;
    Image foreground, background;
    public bool animDone;
    Coroutine activeCoroutine;

    //Getters and Setters
    public bool AnimDone { get { return animDone; } }

    void Start()
    {
        if (autoStart)
        {
            StartAnimation();
        }
    }

    /// <summary>
    /// Expects children named "Background", "Foreground" and "Text"; Find returns null without them
    /// and .gameObject then throws.
    /// </summary>
    void SetUpBar()
    {
        GameObject bckgObj = transform.Find("Background").gameObject;
        GameObject foreObj = transform.Find("Foreground").gameObject;
        GameObject txtObj = transform.Find("Text").gameObject;

        background = bckgObj.GetComponent<Image>();
        foreground = foreObj.GetComponent<Image>();
        text = txtObj.GetComponent<TextMeshProUGUI>();

        //creates the correct color
        lowColor = ZingUpUtility.SetColorFromColorType(lowColorType[currentBuildIndex], 1f);
        highColor = ZingUpUtility.SetColorFromColorType(highColorType[currentBuildIndex], 1f);
        bgColor = ZingUpUtility.SetColorFromColorType(bgColorType[currentBuildIndex], 1f);

        //make sure that a bar isn't drawn on an overly low value
        if (value > 0)
        {
            background.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a);
        }
        text.color = lowColor;
        foreground.color = lowColor;
    }

    /// <summary>
    /// Progress runs 0 to 1 over duration seconds. With value 5, maxvalue 10 and progress 0.5, the
    /// bar is a quarter of maxHeight tall and the colour is 25% of the way from low to high.
    /// </summary>
    IEnumerator Animate()
    {
        animDone = false;
        while (true)
        {
            //find out how far through the animation we are, then set the height and colour accordingly
            float progress = (Time.time - startTime) / duration;
            if (progress >= 1)
            {
                break;
            }
            //animate the height
            foreground.gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 2, (maxHeight * (value / maxvalue)) * progress);
            //animate the colour
            Color lerpedColor = Color.Lerp(lowColor, highColor, (value / (maxvalue != 0 ? maxvalue : 1)) * progress);
            text.color = lerpedColor;
            foreground.color = lerpedColor;
            //animate the text
            if (showText)
            {
                if (showAsPercentage)
                {
                    text.text = (((value / maxvalue) * 100) * progress).ToString("F0") + symbol;

                }
                else if (showAsDecrement)
                {
                    text.text = (maxvalue - (value * progress)).ToString("F0") + symbol;
                }
                else if (showAsFraction)
                {
                    text.text = value.ToString() + "/" + maxvalue;
                }
                else
                {
                    text.text = (value * progress).ToString("F0") + symbol;
                }
            }

            yield return null;
        }

        //set the text now we're done animating, doing this after ensures that it's correct
        if (showText)
        {
            if (showAsPercentage)
            {
                text.text = ((value / maxvalue) * 100).ToString("F0") + symbol;

            }
            else if (showAsDecrement)
            {
                text.text = (maxvalue - value).ToString("F0") + symbol;
            }
            else if (showAsFraction)
            {
                text.text = value.ToString() + "/" + maxvalue;
            }
            else
            {
                text.text = value.ToString("F0") + symbol;
            }
        }
        // Changes the field itself, so any later StartAnimation on this bar animates over 0.5 s
        // rather than the inspector value.
        duration = .5f;
        //restart timer
        startTime = Time.time;
        while (true)
        {
            float progress = (Time.time - startTime) / duration;
            if (progress >= 1)
            {
                break;
            }
            yield return null;
        }
        // AnimDone only turns true after the extra half-second hold, not when the bar stops
        // growing.
        animDone = true;
    }

    /// <summary>
    /// Calls the animation and sets up the initial bar size
    /// </summary>
    public void StartAnimation()
    {
        SetUpBar();

        if (foreground == null)
        {
            Start();
        }

        //set the time that the animation started;
        startTime = Time.time;
        foreground.gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        // Stops a run still in progress so two coroutines never drive the same bar.
        if (activeCoroutine != null)
        {
            StopCoroutine(activeCoroutine);
        }
        activeCoroutine = StartCoroutine(Animate());
    }

}
