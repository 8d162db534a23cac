using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class SimpleCountUp : MonoBehaviour
{
    /// <summary>
    /// The number of seconds for which to lerp the text.
    /// Beware of division by zero
    /// </summary>
    public float duration = 1f;

    /// <summary>
    /// string for getting a hard coded symbol
    /// </summary>
    public string symbol;

    /// <summary>
    /// Value embedded inside of the text
    /// </summary>
    public float value;

    /// <summary>
    /// When true the object spins 360 degrees on completion
    /// </summary>
    public bool spinAtEnd = true;

    /// <summary>
    /// Does the count up animation automatically
    /// </summary>
    public bool autoStart;

    float startTime;
    TextMeshProUGUI text;
    public bool animDone;
    Transform myTransform;
    bool textOverwritten;

    //Getters and Setters
    public bool AnimDone { get { return animDone; } }

    /// <summary>
    /// Looks up the text once and, with autoStart set, starts the animation.
    /// </summary>
    IEnumerator Start()
    {
        GameObject txtObject = transform.Find("Text").gameObject;
        text = txtObject.GetComponent<TextMeshProUGUI>();
        //start the animation if you've set autostart to true
        if (autoStart)
        {
            StartAnimation();
        }
        myTransform = transform;
        yield return null;
    }

    /// <summary>
    /// Waiting a frame lets Start set text and myTransform before the first frame writes to
    /// them.
    /// </summary>
    IEnumerator Animate()
    {
        //waits a frame to guaratnee all objects are active
        yield return null;

        animDone = false;
        while (true)
        {
            //reports how far through animation we are (from 0 - 1)
            float progress = (Time.time - startTime) / duration;
            //ends the animation if progress finished
            if (progress >= 1)
            {
                break;
            }

            // Once OverrideText has been called, the count-up never writes the text again, even at
            // the end.
            if (!textOverwritten)
            {
                text.text = (value * progress).ToString("F0") + symbol;
            }

            yield return null;
        }

        if (!textOverwritten)
        {
            text.text = value.ToString("F0") + symbol;
        }
        // Rewrites the field, so a second StartAnimation counts over 0.5 s.
        duration = .5f;
        //restart the timer
        startTime = Time.time;
        //make the button spin 360 degrees if enabled
        if (spinAtEnd)
        {
            while (true)
            {
                float progress = (Time.time - startTime) / duration;
                if (progress >= 1)
                {
                    break;
                }
                // One full turn about Y over 0.5 s: at progress 0.5 the object faces 180 degrees.
                myTransform.rotation = Quaternion.Euler(new Vector3(0, 360 * progress, 0));
                yield return null;
            }
        }
        //finish, setting the thing to zero (in case it's..y'know, spinned) and define ourselves as done
        myTransform.rotation = Quaternion.Euler(Vector3.zero);
        animDone = true;
    }

    /// <summary>
    /// Starts the animation, use this if you haven't set autostart=true
    /// </summary>
    public void StartAnimation()
    {
        // Each call starts a new coroutine without stopping an earlier one, so overlapping calls
        // both write the text.
        startTime = Time.time;
        StartCoroutine(Animate());
    }

    /// <summary>
    /// Overwrites the text inside of the Count Up text object, remember to set it back!
    /// </summary>
    /// <param name="_text">The text to overwrite the current text</param>
    /// <param name="_fontSize">The font size to use, -1 if we won't be changing it</param>
    public void OverrideText(string _text, int _fontSize = -1)
    {
        // The flag is never cleared here, so later animations leave this text alone.
        textOverwritten = true;
        text.text = _text;
        if (_fontSize != -1)
        {
            text.fontSize = _fontSize;
        }
    }
}
