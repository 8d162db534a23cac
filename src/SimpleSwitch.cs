/*
 * Draws an on/off toggle whose pip slides 26 units right for on and left for off, with index 1 of
 * each colour array used for on and index 0 for off. SetSwitch applies a state at once without
 * calling the toggle action, while ToggleSwitch flips the state, calls the action and then
 * animates the pip. pipOn records where the pip currently sits, so both paths move it only when it
 * is on the wrong side.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SimpleSwitch : MonoBehaviour
{
    public Transform toggleSwitch;
    public Color[] switchBackgroundColours;
    public Color[] switchColours;

    bool movingSwitch;
    bool isOn;
    /// <summary>
    /// Starts true, so the pip is expected to sit in its on position in the scene.
    /// </summary>
    bool pipOn = true;
    System.Action onToggleAction;

    public bool IsOn() { return isOn;  }
    /// <summary>
    /// The pip must start in its on position; it is moved only when its position differs from
    /// the requested state.
    /// </summary>
    public void SetSwitch(bool isOnValue)
    {
        isOn = isOnValue;
        if (isOn)
        {
            // Without this check, calling SetSwitch(true) twice would push the pip 52 units to the
            // right.
            if (!pipOn) toggleSwitch.localPosition = new Vector3(toggleSwitch.localPosition.x + 26, toggleSwitch.localPosition.y, toggleSwitch.localPosition.z);
            pipOn = true;
            toggleSwitch.GetComponent<Image>().color = switchColours[1];
            transform.GetComponent<Image>().color = switchBackgroundColours[1];
        }
        else
        {
            if (pipOn) toggleSwitch.localPosition = new Vector3(toggleSwitch.localPosition.x - 26, toggleSwitch.localPosition.y, toggleSwitch.localPosition.z);
            pipOn = false;
            toggleSwitch.GetComponent<Image>().color = switchColours[0];
            transform.GetComponent<Image>().color = switchBackgroundColours[0];
        }
    }

    public void ToggleSwitch()
    {
        // Toggles during the slide are ignored, so the pip cannot be sent a second offset from a
        // midway position.
        if (!movingSwitch)
        {
            isOn = !isOn;
            // The action runs before the pip starts moving, so IsOn already reports the new state
            // inside it.
            if (onToggleAction != null) onToggleAction();
            StartCoroutine(MovePip());
        }
        
    }

    IEnumerator MovePip()
    {
        movingSwitch = true;
        if (isOn)
        {
            // The target is worked out from the pip's position when the slide starts.
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectPosition(toggleSwitch.gameObject, toggleSwitch.transform.localPosition, new Vector3(toggleSwitch.localPosition.x + 26, toggleSwitch.localPosition.y, toggleSwitch.localPosition.z), 4.0f));
            toggleSwitch.GetComponent<Image>().color = switchColours[1];
            transform.GetComponent<Image>().color = switchBackgroundColours[1];
        }
        else
        {
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectPosition(toggleSwitch.gameObject, toggleSwitch.transform.localPosition, new Vector3(toggleSwitch.localPosition.x - 26, toggleSwitch.localPosition.y, toggleSwitch.localPosition.z), 4.0f));
            toggleSwitch.GetComponent<Image>().color = switchColours[0];
            transform.GetComponent<Image>().color = switchBackgroundColours[0];
        }
        pipOn = isOn;
        movingSwitch = false;
    }

    public void SetOnToggleAction(System.Action onToggle)
    {
        onToggleAction = onToggle;
    }
}
