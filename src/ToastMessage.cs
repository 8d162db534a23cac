/*
 * Shows a short on-screen message that moves through a fixed set of states: it waits until Appear
 * plays its animation, holds for holdTime seconds after the animation ends, fades its background
 * and text out over fadeOutTime seconds, runs an optional callback and then destroys its own
 * object. Update keeps the clock for each state through stateTimer and stateDuration, and resets
 * both on each change of state. SetMessage fits the rect to the rendered text and can be run as a
 * coroutine before the message appears.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;

public class ToastMessage : MonoBehaviour {
	/// <summary>
	/// Idle lasts a single frame: Update's default branch destroys the object on the next frame.
	/// </summary>
	public enum ToastMessageState { Waiting, Appearing, Holding, Dissapearing, Idle };
	Image background;
	TextMeshProUGUI tmpText;
    RectTransform rectTransform;
    Animation anim;

	float progress;

    float width = 128, height = 32;

	ToastMessageState state;
	float fadeOutTime = 1.0f;
	float holdTime = 5.0f;
	float stateTimer = 1.0f;
	float stateDuration = 1.0f;
	// Use this for initialization
	void Awake () {
		state = ToastMessageState.Waiting;
		background = this.gameObject.GetComponentInChildren<Image>();
		tmpText = this.gameObject.GetComponentInChildren<TextMeshProUGUI>();
        rectTransform = this.gameObject.GetComponent<RectTransform>();
        anim = this.gameObject.GetComponent<Animation>();
	}
    private System.Action actionWhenFinished;

    // Update is called once per frame
    void Update () {
		// progress is the fraction of the current state's duration that has passed; Waiting and
		// Appearing ignore it.
		progress = (Time.time - stateTimer) / stateDuration;
		switch (state) {
			case ToastMessageState.Waiting:
				break;
            // The Appearing stage lasts as long as the Animation component plays, not a set time.
            case ToastMessageState.Appearing:
                if (!anim.isPlaying)
                {
                    state = ToastMessageState.Holding;
                    stateTimer = Time.time;
                    // Timings are read at each change of state, so SetTimings takes effect if
                    // called before the hold or fade begins.
                    stateDuration = holdTime;
                }
                break;
			case ToastMessageState.Holding:
				if (progress > 1.0f) {
					state = ToastMessageState.Dissapearing;
					stateTimer = Time.time;
					stateDuration = fadeOutTime;
				}
				break;
			case ToastMessageState.Dissapearing:
				background.color = new Color(background.color.r, background.color.g, background.color.b, 1.0f-progress);
				tmpText.color = new Color(tmpText.color.r, tmpText.color.g, tmpText.color.b, 1.0f-progress);
				if (progress > 1.0f) {
					state = ToastMessageState.Idle;
                        // The callback runs in the frame the fade ends, before the object is
                        // destroyed on the next frame.
                        if (actionWhenFinished != null) actionWhenFinished();
				}
				break;
			default:
				Destroy(this.gameObject);
				break;
		}
	}

	public IEnumerator SetMessage(string message, string uniID = "")
	{
		while (tmpText == null) yield return new WaitForSeconds(0.1f);
		tmpText.SetText(message);
		tmpText.ForceMeshUpdate();

        width = tmpText.renderedWidth;
        height = tmpText.renderedHeight;

        if (width > Screen.width * 0.8f)
        {
            // A message wider than 80 percent of the screen wraps: on a screen 1000 wide, text
            // 1500 wide gives 2 lines, a width of 660 and a doubled height.
            int multiLines = (int)(width / Screen.width) + 1;
            tmpText.enableWordWrapping = true;

            width = Screen.width * 0.66f;
            height *= multiLines;
        }

        // Pads the rect to 1.25 times the text width and twice its height.
        rectTransform.sizeDelta = new Vector2(width * 1.25f, height * 2f);
        
        tmpText.ForceMeshUpdate();
		// Reports completion under uniID so that code waiting on that id can go on.
		SolriVioUtility.DeclareGlobalCoroutineFinished(uniID);
    }

	public void SetTimings(float hold, float fadeout)
	{
		holdTime = hold;
		fadeOutTime = fadeout;
	}

    public void SetActionWhenFinished(System.Action action)
    {
        actionWhenFinished = action;
    }

    public void Appear()
    {
       state = ToastMessageState.Appearing;

        anim.Play();
        SoundManager.Instance.PlaySFX(SoundManager.pop, 1.0f, 1.0f, 0.0f, false, false);
    }

}
