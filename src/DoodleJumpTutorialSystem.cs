/*
 * Shows or hides desktop and mobile tutorial signs, either instantly or through scale animations.
 * SetupTutorialSigns shows desktop signs and hides mobile ones. RemoveSigns hides both and latches
 * a flag that IsTutorialOffTriggered reports until ResetTutorialSystem clears it. Animated changes
 * run AnimateSign, which chains SmoothStepAnimateScaleWithPause steps. Those steps wait while the
 * game manager is paused and stop once its player is dead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DoodleJumpTutorialSystem : MonoBehaviour
{
    public Transform[] desktopSigns;
    public Transform[] mobileSigns;

    public DoodleJumpGame gameManager;

    private bool tutorialOffTriggered;

    public void ResetTutorialSystem()
    {
        tutorialOffTriggered = false;
    }

    public void SetupTutorialSigns(bool animate)
    {
        ToggleSigns(desktopSigns, true, animate);
        ToggleSigns(mobileSigns, false, animate);
    }

    public void RemoveSigns(bool animate)
    {
        tutorialOffTriggered = true;
        ToggleSigns(desktopSigns, false, animate);
        ToggleSigns(mobileSigns, false, animate);
    }

    /// <summary>
    /// Sets the starting scale for the change: zero before an animated show so the sign can grow
    /// in, and one otherwise, so a hide always shrinks from full size. When animating, activation
    /// and deactivation are left to AnimateSign.
    /// </summary>
    private void ToggleSigns(Transform[] signs, bool value, bool animate = false)
    {
        for (int i = 0; i < signs.Length; i++)
        {
            if (value)
            {
                if (animate)
                {
                    signs[i].localScale = Vector3.zero;
                }
                else
                {
                    signs[i].localScale = Vector3.one;
                }
            }
            else
            {
                signs[i].localScale = Vector3.one;
            }

            if (animate)
            {
                StartCoroutine(AnimateSign(signs[i], value));
            }
            else
            {
                signs[i].gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Showing activates the sign first, grows it from 0 to 1 at speed 2 (about half a second),
    /// then pulses to 1.15 and back at speed 3. Hiding pulses, shrinks to 0, and deactivates only
    /// after the shrink ends.
    /// </summary>
    IEnumerator AnimateSign(Transform sign, bool on)
    {
        if(on)
        {
            sign.gameObject.SetActive(true);
            yield return StartCoroutine(SmoothStepAnimateScaleWithPause(sign.gameObject, (0), (1), 2));

            yield return StartCoroutine(SmoothStepAnimateScaleWithPause(sign.gameObject, (1), (1.15f), 3));
            yield return StartCoroutine(SmoothStepAnimateScaleWithPause(sign.gameObject, (1.15f), (1), 3));
        }
        else
        {
            yield return StartCoroutine(SmoothStepAnimateScaleWithPause(sign.gameObject, (1), (1.15f), 3));
            yield return StartCoroutine(SmoothStepAnimateScaleWithPause(sign.gameObject, (1.15f), (1), 3));

            yield return StartCoroutine(SmoothStepAnimateScaleWithPause(sign.gameObject, (1), (0), 2));

            sign.gameObject.SetActive(false);
        }
    }

   

    public IEnumerator SmoothStepAnimateScaleWithPause(GameObject objectToScale, float moveFrom,
    float moveTo, float speed = 1, bool onlyAnimateX = false, bool onlyAnimateY= false)
    {  
        float timer = 0;
        float start = moveFrom;

        // If the current x and y are already within 0.05 of moveTo, the loop is skipped and only
        // the snap below runs. Otherwise the animation starts from moveFrom, not from the current
        // scale.
        bool isNear = (Mathf.Abs(objectToScale.transform.localScale.x - moveTo) < 0.05f && Mathf.Abs(objectToScale.transform.localScale.y - moveTo) < 0.05f);

        while (!isNear && objectToScale != null)
        {
            // Leaves without the final snap, so the scale stays wherever the last frame put it.
            if (gameManager.player.IsDead()) yield break;

            if (!gameManager.paused)
            {              
                // The timer advances only while unpaused, and the loop ends when it passes 1, for
                // example after about 0.5 s at speed 2. Mathf.SmoothStep clamps t, so any
                // overshoot yields moveTo.
                timer += Time.smoothDeltaTime * speed;
                if (onlyAnimateX)
                {
                    if(objectToScale != null)
                        objectToScale.transform.localScale = new Vector3(Mathf.SmoothStep(start, moveTo, timer), objectToScale.transform.localScale.y, 1);
                }
                else if (onlyAnimateY)
                {
                    if (objectToScale != null)
                        objectToScale.transform.localScale = new Vector3(objectToScale.transform.localScale.x, Mathf.SmoothStep(start, moveTo, timer), 1);
                }
                else
                {
                    if (objectToScale != null)
                        objectToScale.transform.localScale = new Vector3(Mathf.SmoothStep(start, moveTo, timer),
                            Mathf.SmoothStep(start, moveTo, timer), 1);
                }

                isNear = (timer > 1.0f);
            }

            yield return null;
        }

        // Snaps exactly to moveTo so a partial value from the last frame does not remain. z is
        // always set to 1.
        if (onlyAnimateX)
        {
            if (objectToScale != null)
                objectToScale.transform.localScale = new Vector3(moveTo, objectToScale.transform.localScale.y, 1);
        }
        else if (onlyAnimateY)
        {
            if (objectToScale != null)
                objectToScale.transform.localScale = new Vector3(objectToScale.transform.localScale.x, moveTo, 1);
        }
        else
        {
            if (objectToScale != null)
                objectToScale.transform.localScale = new Vector3(moveTo, moveTo, 1);
        }
    }

    public bool IsTutorialOffTriggered()
    {
        return tutorialOffTriggered;
    }
}
