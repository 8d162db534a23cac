/*
 * Animates three bar images (front, middle, back) from zero up to each value's share of its max,
 * counting up text labels and blending each bar from a low to a high color. StartAnimation drives
 * the flow: SetUpBar registers named children in a fresh GOMDManager, shows the label of the
 * largest value, resolves per-build colors and places the target band, then the Animate coroutine
 * calls DynamicSetup and DisplayText every frame. SetUpBar reads values only when StartAnimation
 * runs, while the coroutine re-reads them each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ComplexBar : MonoBehaviour {

	public float		frontValue;
	public float		middleValue;
	public float		backValue;
	/// <summary>
	/// Denominators for bar ratios and percentage text; percentage mode divides by them unshifted,
	/// and float division makes a zero max give Infinity or NaN text rather than an exception.
	/// </summary>
	public float		frontMaxvalue	= 10f;
	public float		middleMaxvalue	= 10f;
	public float		backMaxvalue	= 10f;
	/// <summary>
	/// Bounds of the target band drawn by TargetGraphic, both scaled by frontMaxvalue;
	/// targetValueHigh is also the threshold for keeping the star visible.
	/// </summary>
	public float		targetValueLow;
	public float		targetValueHigh	= 10f;
	public bool			autoStart;
	public float		duration		= 1f;
	public float		startDelay;
	public bool			showText		= true;
	/// <summary>
	/// DisplayText checks percentage, then decrement, then fraction, so the first true flag wins
	/// and plain counting is used when none is set.
	/// </summary>
	public bool			showAsPercentage;
	public bool			showAsDecrement;
	public bool			showAsFraction;
	public bool			dynamicNumbers;
	public string		symbol;

	/// <summary>
	/// Each array is indexed by currentBuildIndex, so every one needs an entry at that index or
	/// SetUpBar throws IndexOutOfRangeException.
	/// </summary>
	public SolriVioUtility.ColorType[] lowFrontColorType;
	public SolriVioUtility.ColorType[] highFrontColorType;
	public SolriVioUtility.ColorType[] lowMiddleColorType;
	public SolriVioUtility.ColorType[] highMiddleColorType;
	public SolriVioUtility.ColorType[] lowBackColorType;
	public SolriVioUtility.ColorType[] highBackColorType;
	public SolriVioUtility.ColorType[] bgColorType;

	private float		startTime;
	private float		maxHeight;
	private int			currentBuildIndex		= SolriVioUtility.GetBuildIndex();
	/// <summary>
	/// Set only by the catch in SetUpBar and never cleared in this class, so once true every later
	/// StartAnimation(false) skips the animation.
	/// </summary>
	private bool		noInformation;

	private Color		lowFrontColor;
	private Color		highFrontColor;
	private Color		lowMiddleColor;
	private Color		highMiddleColor;
	private Color		lowBackColor;
	private Color		highBackColor;
	private Color		bgColor;

	public bool			animDone;
	
	private Image				front;
	private Image				middle;
	private Image				back;
	private Image				background;
	private TextMeshProUGUI 	frontText;
	private TextMeshProUGUI 	middleText;
	private TextMeshProUGUI 	backText;

	/// <summary>
	/// Kept so a new StartAnimation can stop the previous run; otherwise two coroutines would write
	/// the same bars and labels.
	/// </summary>
	private Coroutine			activeCoroutine;

	// Helpers
	private GOMDManager gomdManager;

	public bool AnimDone
	{
		get { return animDone; }
	}

	void Start() {
		if (autoStart) {
			StartAnimation(false);
		}
	}

	// These exist in the situation where they want the star to be animated
	// Called from the GameObject itself
	public void AnimateStar() {
		// Needs a child named Star, since Find returns null and .gameObject then throws; the null
		// check only covers a missing Animation component.
		Animation anim = transform.Find("Star").gameObject.GetComponent<Animation>();
		if (anim != null) {
			anim.Play();
		}
	}

	private void SetUpBar() {

		// GameObject MetaData Manager for bar, first need to set up
		gomdManager = new GOMDManager ();
		// Background and the three score bars must exist as direct children, or .gameObject on
		// Find's null result throws; CalcScoreBar is optional.
		GameObject backgroundBar = transform.Find ("Background").gameObject;
		
		GameObject frontBar = transform.Find ("FrontScoreBar").gameObject;
		GameObject middleBar = transform.Find ("MiddleScoreBar").gameObject;
		GameObject backBar = transform.Find ("BackScoreBar").gameObject;
		Transform calcScoreChild = transform.Find ("CalcScoreBar");
		GameObject calcScoreBar = calcScoreChild != null ? calcScoreChild.gameObject : null;

		// Add all game objects to manager
		gomdManager.AddGameObject (frontBar);
		gomdManager.AddGameObject (middleBar);
		gomdManager.AddGameObject (backBar);
		// Find returns null when the child is absent, so calcScoreBar may be null here.
		if (calcScoreBar != null) {
			gomdManager.AddGameObject(calcScoreBar);
		}

		// Set the appropriate value text to be highest value
		ValueAssignment valueManager = new ValueAssignment ();
		valueManager.AddValue (frontValue, ValuePosition.Front);
		valueManager.AddValue (middleValue, ValuePosition.Middle);
		valueManager.AddValue (backValue, ValuePosition.Back);

		// If the switch below throws, currentVal stays -1, which always meets the star check
		// (either -1 < targetValueHigh or targetValueHigh <= 0), so the star is hidden.
		float currentVal = -1; // for checker

		try {
			switch (valueManager.GetHighestValuePosition ()) {
				case ValuePosition.Front:
					gomdManager.GetGameObjectMetaDataByName("FrontScoreText").SetActiveStatus(true, true);
					currentVal = frontValue;
				break;
				case ValuePosition.Middle:
					gomdManager.GetGameObjectMetaDataByName("MiddleScoreText").SetActiveStatus(true, true);
					currentVal = middleValue;
				break;
				case ValuePosition.Back:
					gomdManager.GetGameObjectMetaDataByName("BackScoreText").SetActiveStatus(true, true);
					currentVal = backValue;
				break;
			}
		} catch {
			Debug.LogError ("Null values found");
			noInformation = true;
		}

		// Print part where target line should be
		if (transform.Find("TargetGraphic") != null) {
			gomdManager.AddGameObject (transform.Find("TargetGraphic").gameObject);
		}
		
		// Add star if exists
		if (transform.Find("Star") != null) {
			gomdManager.AddGameObject(transform.Find("Star").gameObject);

			// Activate / Deactivate star
			if ( currentVal < targetValueHigh || targetValueHigh <= 0 ) {
				gomdManager.GetGameObjectMetaDataByName("Star").SetActiveStatus(false, true);
			}
		}

		background = backgroundBar.GetComponent<Image> ();
		
		front = gomdManager.GetGameObjectByName ("FrontScoreBar").GetComponent<Image> ();
		middle = gomdManager.GetGameObjectByName ("MiddleScoreBar").GetComponent<Image> ();
		back = gomdManager.GetGameObjectByName ("BackScoreBar").GetComponent<Image> ();
		
		frontText = gomdManager.GetGameObjectByName ("FrontScoreText").GetComponent<TextMeshProUGUI> ();
		// Labels start at "0" so no stale text shows during startDelay, and stay that way when
		// showText is false.
		frontText.text = "0";
		middleText = gomdManager.GetGameObjectByName ("MiddleScoreText").GetComponent<TextMeshProUGUI> ();
		middleText.text = "0";
		backText = gomdManager.GetGameObjectByName ("BackScoreText").GetComponent<TextMeshProUGUI> ();
		backText.text = "0";
		
		lowFrontColor = SolriVioUtility.SetColorFromColorType(lowFrontColorType[currentBuildIndex]);
		highFrontColor = SolriVioUtility.SetColorFromColorType(highFrontColorType[currentBuildIndex]);
		
		lowMiddleColor = SolriVioUtility.SetColorFromColorType(lowMiddleColorType[currentBuildIndex]);
		highMiddleColor = SolriVioUtility.SetColorFromColorType(highMiddleColorType[currentBuildIndex]);
		
		lowBackColor = SolriVioUtility.SetColorFromColorType(lowBackColorType[currentBuildIndex]);
		highBackColor = SolriVioUtility.SetColorFromColorType(highBackColorType[currentBuildIndex]);
		
		bgColor = SolriVioUtility.SetColorFromColorType(bgColorType[currentBuildIndex]);
		
		background.color = new Color (bgColor.r, bgColor.g, bgColor.b, 0.5f);

		// Places the band's bottom at targetValueLow/frontMaxvalue of maxHeight and its height at
		// the span over frontMaxvalue, e.g. low 6, high 8, max 10 gives a bottom at 60% and a
		// height of 20%; unlike the bars, no +5 offset applies.
		if (gomdManager.GetGameObjectByName("TargetGraphic") != null) {
			gomdManager.GetGameObjectByName("TargetGraphic").GetComponent<RectTransform> ().localPosition = new Vector3 (gomdManager.GetGameObjectByName("TargetGraphic").GetComponent<RectTransform> ().localPosition.x, maxHeight * (targetValueLow / frontMaxvalue), gomdManager.GetGameObjectByName("TargetGraphic").GetComponent<RectTransform> ().localPosition.x);
			gomdManager.GetGameObjectByName("TargetGraphic").GetComponent<RectTransform>().sizeDelta = new Vector2 (gomdManager.GetGameObjectByName("TargetGraphic").GetComponent<RectTransform> ().sizeDelta.x, maxHeight * ((targetValueHigh - targetValueLow) / frontMaxvalue));
		}
	}
	
	/// <summary>
	/// Runs two timed phases: bars and labels grow for duration seconds after startDelay, then a
	/// hold of another duration with no drawing before animDone turns true.
	/// </summary>
	private IEnumerator Animate () {
		animDone = false;
		yield return new WaitForSeconds(startDelay);
		
		// StartAnimation set startTime to Time.time, so adding the delay makes progress begin at
		// zero after the wait: started at 10 with delay 2, startTime is 12, and at 12.5 with
		// duration 1 progress is 0.5.
		this.startTime += startDelay;
		float progress;
		
		while (true) {
			progress = (Time.time-startTime) / duration;
			
			// The loop leaves before drawing any progress of 1 or more, and the final state is
			// drawn at exactly 1 below, so bars never overshoot their value.
			if (progress >= 1f) {
				break;
			}
			
			DynamicSetup(dynamicNumbers, progress);
			DisplayText(progress);
			yield return null;
		}
		
		DisplayText(1f);
		DynamicSetup(dynamicNumbers, 1f);
		
		this.startTime = Time.time;
		
		while (true) {
			progress = (Time.time-startTime) / duration;
			if (progress >= 1f) {
				break;
			}
			yield return null;
		}
		
		animDone = true;
	}
	
	// Function to activate start of Animation, isCalculating is for when CalcBar is active and needs to be shown
	public void StartAnimation (bool isCalculating = false) {
		SetUpBar ();
		
		if (!isCalculating) {
			
			if (!noInformation) {
				// Ensure Bars are activated and CalcScoreBar is deactivated
				gomdManager.GetGameObjectByName ("BackScoreBar").SetActive (true);
				gomdManager.GetGameObjectByName ("MiddleScoreBar").SetActive (true);
				gomdManager.GetGameObjectByName ("FrontScoreBar").SetActive (true);
	
				gomdManager.GetGameObjectMetaDataByName ("FrontScoreText").ApplyActiveStatus ();
				gomdManager.GetGameObjectMetaDataByName ("MiddleScoreText").ApplyActiveStatus ();
				gomdManager.GetGameObjectMetaDataByName ("BackScoreText").ApplyActiveStatus ();
	
				if (gomdManager.GetGameObjectByName ("CalcScoreBar") != null) {
					gomdManager.GetGameObjectByName ("CalcScoreBar").SetActive (false);
				}
	
				if (front == null) {
					this.Start ();
				}
				this.startTime = Time.time;
				front.gameObject.GetComponent<RectTransform> ().SetInsetAndSizeFromParentEdge (RectTransform.Edge.Bottom, 2, 0);
	
				if (activeCoroutine != null) {
					StopCoroutine (activeCoroutine);
				}
				// Draws progress 0 at once, so during startDelay the bars sit at zero height in
				// their low colors instead of keeping earlier sizes.
				DynamicSetup(dynamicNumbers, 0f);
				this.activeCoroutine = StartCoroutine (Animate ());
			}
			
		} else {
			gomdManager.GetGameObjectByName ("BackScoreBar").SetActive (false);
			gomdManager.GetGameObjectByName ("MiddleScoreBar").SetActive (false);
			gomdManager.GetGameObjectByName ("FrontScoreBar").SetActive (false);
			
			gomdManager.GetGameObjectByName ("FrontScoreText").SetActive (false);
			gomdManager.GetGameObjectByName ("MiddleScoreText").SetActive (false);
			gomdManager.GetGameObjectByName ("BackScoreText").SetActive (false);
		}
	}
	
	// Displays bars as per Dynamic Setting
	public void DynamicSetup (bool isDynamic, float progress) {
		if (isDynamic) {
			DisplayBar (front, frontText, frontValue, frontMaxvalue, lowFrontColor, highFrontColor, progress);
			DisplayBar (middle, middleText, middleValue, middleMaxvalue, lowMiddleColor, highMiddleColor, progress);
			DisplayBar (back, backText, backValue, backMaxvalue, lowBackColor, highBackColor, progress);
		} else {
			DisplayBar (front, frontValue, frontMaxvalue, lowFrontColor, highFrontColor, progress);
			DisplayBar (middle, middleValue, middleMaxvalue, lowMiddleColor, highMiddleColor, progress);
			DisplayBar (back, backValue, backMaxvalue, lowBackColor, highBackColor, progress);
		}
	}
	
	// Displays text as per Bar Text Setting
	private void DisplayText (float progress) {
		// With value 6, max 10 and progress 0.5, percentage gives "30", decrement "7", fraction
		// "3/10" and plain "3"; fraction skips symbol and the F0 format, so mid-animation frames
		// can show decimals.
		if (showText) {
			if (showAsPercentage) {
				frontText.text = ((frontValue / frontMaxvalue * 100f) * progress).ToString ("F0") + symbol;
				middleText.text = ((middleValue / middleMaxvalue * 100f) * progress).ToString ("F0") + symbol;
				backText.text = ((backValue / backMaxvalue * 100f) * progress).ToString ("F0") + symbol;
			} else if (showAsDecrement) {
				frontText.text = (frontMaxvalue - (frontValue * progress)).ToString ("F0") + symbol;
				middleText.text = (middleMaxvalue - (middleValue * progress)).ToString ("F0") + symbol;
				backText.text = (backMaxvalue - (backValue * progress)).ToString ("F0") + symbol;
			} else if (showAsFraction) {
				frontText.text = (frontValue * progress).ToString () + "/" + frontMaxvalue;
				middleText.text = (middleValue * progress).ToString () + "/" + middleMaxvalue;
				backText.text = (backValue * progress).ToString () + "/" + backMaxvalue;
			} else {
				frontText.text = (frontValue * progress).ToString ("F0") + symbol;
				middleText.text = (middleValue * progress).ToString ("F0") + symbol;
				backText.text = (backValue * progress).ToString ("F0") + symbol;
			}
		}
	}
	
	private void DisplayBar(Image barImageScript, float value, float maxValue, Color lowColor, Color highColor, float progress, bool setTextToColour = false)
	{
		//Add 5 to min and max value to keep all bars with a minimum basic scale of 5%
		value += 5f;
		maxValue += 5f;

		barImageScript.gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 2f, maxHeight * (value / maxValue) * progress);

		// Color.Lerp clamps its factor to 0..1, so a value above its max gets the high color,
		// while the height set above is not clamped.
		Color col = Color.Lerp(lowColor, highColor, (value / maxValue) * progress);
		barImageScript.color = col;

		if (setTextToColour) {
			frontText.color = col;
		}
	}
	
	private void DisplayBar(Image barImageScript, TextMeshProUGUI textScript, float value, float maxValue, Color lowColor, Color highColor, float progress, bool setTextToColour = false)
	{
		//Add 5 to min and max value to keep all bars with a minimum basic scale of 5%
		value += 5f;
		maxValue += 5f;

		float barScale = maxHeight * (value / maxValue) * progress;
		float bottomCap = maxHeight * 0.05f; // This represents 5% of the total scale and propagates to the Icon/ScoreMeter so it is a minimum value
		
		barImageScript.gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 2f, barScale);
		// The label is inset 10.5 from the left edge and sized to the bar height or the 5% floor,
		// whichever is larger, e.g. maxHeight 100 and barScale 2 give width 5.
		textScript.gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 10.5f, (barScale < bottomCap) ? bottomCap : barScale);
		
		Color col = Color.Lerp(lowColor, highColor, (value / maxValue) * progress);
		barImageScript.color = col;
		
		if (setTextToColour) {
			frontText.color = col;
		}
	}
	
	private void DisplayCalculating () {
		
	}
	
	/// <summary>
	/// The setters only store fields: bar heights and labels pick up new values on the next
	/// animated frame, but the shown label and the star are chosen only in SetUpBar.
	/// </summary>
	public void SetFrontScore(float frontScoreToAdd)
	{
		this.frontValue = frontScoreToAdd;
	}
	
	public void SetMiddleScore(float middleScoreToAdd) {
		this.middleValue = middleScoreToAdd;
	}
	
	public void SetBackScore(float backScoreToAdd) {
		this.backValue = backScoreToAdd;
	}
	
	public void SetFrontMaxScore(float frontMaxScoreToAdd)
	{
		this.frontMaxvalue = frontMaxScoreToAdd;
	}
	
	public void SetMiddleMaxScore(float middleMaxScoreToAdd) {
		this.middleMaxvalue = middleMaxScoreToAdd;
	}
	
	public void SetBackMaxScore(float backMaxScoreToAdd) {
		this.backMaxvalue = backMaxScoreToAdd;
	}
	
	public void SetLowTarget(float lowTargetToAdd)
	{
		this.targetValueLow = lowTargetToAdd;
	}
	
	public void SetHighTarget(float highTargetToAdd) {
		this.targetValueHigh = highTargetToAdd;
	}
	
	public void SetDelay(float delayToAdd) {
		this.startDelay = delayToAdd;
	}
	
	private class ValueAssignment {
		private List<float> floatValues = new List<float> ();
		private List<ValuePosition> posValues = new List<ValuePosition> ();
		
		public void AddValue (float floatToAdd, ValuePosition posToAdd) {
			this.floatValues.Add(floatToAdd);
			this.posValues.Add(posToAdd);
		}
		
		/// <summary>
		/// Starts from -1 with index -1, so an empty list, or one whose values are all -1 or below,
		/// leaves index -1 and posValues[-1] throws ArgumentOutOfRangeException, which SetUpBar
		/// catches.
		/// </summary>
		public ValuePosition GetHighestValuePosition () {
			int index = -1;
			float currHighest = -1f;
			
			for (int i = 0; i < floatValues.Count; i++) {
				if (floatValues [i] > currHighest) {
					currHighest = floatValues[i];
					index = i;
				}
			}
			
			return posValues [index];
		}
	}

	public enum ValuePosition {
		Front,
		Middle,
		Back,
		Error
	}
}
