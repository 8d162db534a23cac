/*
 * Animates a bar by scaling the "Background" child along X from 0 to value/maxvalue over duration
 * seconds, writing the value or a percentage with no decimals into the "Text" child. Start finds
 * the three children, colours them for the current build and may start the animation at once.
 * StartAnimation runs Start itself if it has not run yet, collapses the bar and runs the Animate
 * coroutine, which sets animDone when done. SetValue clamps the value and applies the scale
 * immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SimpleProgressBar :  MonoBehaviour
{
	public float value;
	public bool animDone;
	public float duration = 1f;
	public float maxvalue = 10;

    public ZingUpUtility.ColorType[] colorType;
    public ZingUpUtility.ColorType[] bgColorType;

    public string symbol;

	public bool showAsPercent;
	public bool autoStart;

	private float startTime;
	private Color color;
	private Color bgColor;

	private Text text;

	private Image foreground;
	private Image background;

    /// <summary>
    /// The index is not range-checked here, so both colour arrays must have an entry for it.
    /// </summary>
    private int currentBuildIndex = ZingUpUtility.GetBuildIndex();

    public bool AnimDone
	{
		get 
		{
			return animDone;
		}
	}

	void Start () {
		
		GameObject backgroundObject = transform.Find("Background").gameObject;
		GameObject foregroundObject = transform.Find("Foreground").gameObject;
		GameObject textObject = transform.Find("Text").gameObject;

		background = backgroundObject.GetComponent<Image>();
		foreground = foregroundObject.GetComponent<Image>();
		text = textObject.GetComponent<Text>();

		color = ZingUpUtility.SetColorFromColorType(colorType[currentBuildIndex], 1f);
		bgColor = ZingUpUtility.SetColorFromColorType(bgColorType[currentBuildIndex], 1f);
		// The scaled Background takes colorType's colour, and Foreground takes bgColorType's
		// colour.
		background.color = color;
		foreground.color = bgColor;

		if(autoStart)
		{
			StartAnimation ();
		}
	}

	IEnumerator Animate()
	{
		animDone = false;
		while (true) 
		{
			float currentTime = Time.time;
			float progress = (currentTime - startTime) / duration;
			if (progress >= 1) 
			{
				break;
			}

			// A maxvalue of 0 is replaced by value, so the bar fills completely; for example,
			// value 4 gives a scale of 1.
			if (maxvalue == 0)
			{
				Debug.LogWarning("Max Val set to 0");
				maxvalue = value;
			}
			background.transform.localScale = new Vector3(value/ (maxvalue) * progress, 1, 1);

			if (showAsPercent) 
			{
				text.text = ((value / (maxvalue) * progress) * 100).ToString ("F0") + symbol;
			} 
			else 
			{
				text.text = (value * progress).ToString ("F0") + symbol;
			}

			yield return null;
		}

		background.transform.localScale = new Vector3(value/ (maxvalue), 1, 1);
		// The final text matches the format used during the animation.
		if (showAsPercent) 
		{
			text.text = ((value / (maxvalue)) * 100).ToString ("F0") + symbol;
		} 
		else 
		{
			text.text = value.ToString ("F0") + symbol;
		}
		animDone = true;
	}

	public void StartAnimation()
	{
		if (background == null) 
		{
			// Lets StartAnimation run before Unity has called Start.
			Start ();
		}
		startTime = Time.time;
		// A zero scale hides the bar until the first animated frame sets Y back to 1.
		background.transform.localScale = new Vector3 (0, 0, 0);
		StartCoroutine (Animate ());
	}

	public void SetValue(float _value)
	{
		// The value is clamped to 0–maxvalue, and the scale divides by maxvalue. For example, an
		// input of 5 with maxvalue 10 gives an X scale of 0.5.
		_value = Mathf.Clamp(_value, 0, maxvalue);
		value = _value;
        background.transform.localScale = new Vector3(((_value) / maxvalue), 1, 1);
	}
}
