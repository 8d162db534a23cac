/*
 * Repeats an action while the control is held. It fires once on press, again after delay seconds,
 * then every interval seconds until release. With the defaults that is 0, 1, 1.25, 1.5 seconds.
 * Real time is used, so time scale has no effect.
 */
using UnityEngine;

public class RepeatButtons : MonoBehaviour
{
    private bool  mIsPressed = false;
    private float mNextClick = 0f;
    public  float delay = 1f, interval = 0.25f;

    void OnPress(bool isPressed)
    {
        mIsPressed = isPressed;
        mNextClick = Time.realtimeSinceStartup + delay;
        if (isPressed) PerformAction();
    }

    void Update ()
    {
        // At most one repeat per frame, because Update checks only once per frame.
        if (mIsPressed && Time.realtimeSinceStartup >= mNextClick)
        {
            mNextClick = Time.realtimeSinceStartup + interval;
            PerformAction();
        }
    }

    void PerformAction ()
    {
        print("touch on button");
    }
}
