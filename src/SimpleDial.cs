/*
 * Drives a UI dial built from named child objects. Start finds those children and their Image,
 * uGUI Text and TextMeshPro components, and leaves any that are absent as null so later code can
 * skip them. The first Update then picks the colours for the current build, sets which text,
 * divider and sprite children are visible, places the foreground just above the background and, if
 * autoStart is set, calls StartAnimation. StartAnimation clears fill and rotation and runs the
 * Animate coroutine, which fills toward value/maxvalue while blending colour and writing the
 * number, then may spin the dial, sets animDone and may spawn a particle effect. OverrideText
 * stops the coroutine from writing numbers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SimpleDial :  MonoBehaviour
{

    /// <summary>
    /// Target reading. The fill fraction is value/maxvalue, and Animate divides by 1 instead when
    /// maxvalue is 0.
    /// </summary>
    public float value;
    /// <summary>
    /// Animate sets this false when it starts and true after the fill and any spin finish.
    /// ResetDial also clears it.
    /// </summary>
    public bool animDone;
    /// <summary>
    /// Seconds taken by the fill phase of Animate. The progress of each frame is elapsed time
    /// divided by this.
    /// </summary>
    public float duration = 1f;
    /// <summary>
    /// Seconds for one full Y-axis turn after the fill, used only when spinAtEnd is set.
    /// </summary>
    public float spinDuration = .5f;
    /// <summary>
    /// Appended after the number in percentage, decrement and plain modes, but not in fraction
    /// mode.
    /// </summary>
    public string symbol = string.Empty;
    public float maxvalue = 10;

    public bool spinAtEnd = true;

    public bool AnimDone
    {
        get
        {
            return animDone;
        }
    }

    /// <summary>
    /// Written into the dual bottom text during first-frame setup; Animate never changes it.
    /// </summary>
    public string botTextOutput = string.Empty;

    public Sprite spriteImage;

    /// <summary>
    /// The text modes are tested in this order: percentage, then decrement, then fraction, then
    /// plain. Plain text is written only when showAsImage is off.
    /// </summary>
    public bool autoStart;
    public bool showAsPercentage;
    public bool showAsDecrement;
    public bool showAsFraction;
    public bool showAsImage;
    public bool showDualText;
    public bool showDivider;

    /// <summary>
    /// Used as the "F" format precision. For example, 2 turns 7.5 into "7.50".
    /// </summary>
    public int decimalPoints;

    /// <summary>
    /// Makes the setup block in Update run only once.
    /// </summary>
    private bool firstFrame = true;

    /// <summary>
    /// -1 means no override. The size is applied only during first-frame setup, so
    /// SetBottomTextSize must be called before that frame.
    /// </summary>
    private int bottomTextFontSize = -1;

    public float lowAlpha = 1;
    public float highAlpha = 1;

    /// <summary>
    /// Set by OverrideText and never cleared here. While it is set, Animate leaves every text
    /// unchanged.
    /// </summary>
    private bool textOverwritten = false;

    public float startTime;

    /// <summary>
    /// Both uGUI and TextMeshPro references are looked up on the same children, and every text
    /// write touches whichever of them exists.
    /// </summary>
    private UnityEngine.UI.Text textS;
    private UnityEngine.UI.Text textDT;
    private UnityEngine.UI.Text textDB;
    private TMPro.TextMeshProUGUI textSTMP;
    private TMPro.TextMeshProUGUI textDTTMP;
    private TMPro.TextMeshProUGUI textDBTMP;

    private GameObject fgObject;
    private GameObject bgObject;
	private GameObject bgsObject;
    private GameObject txtSingleObject;
    private GameObject txtDualTopObject;
    private GameObject txtDualBotObject;
    private GameObject spriteDial;
    private GameObject dividerObj;

	public GameObject fullDialEffectPrefab;

    private Image foreground;
    private Image background;
	private Image backgroundShadow;

	public bool fullDialEffect = false;
	public bool dotAnimatingWithRing = false;

	/// <summary>
	/// The colour and alpha arrays are indexed by currentBuildIndex. Update falls back to index 0
	/// if any array is too short.
	/// </summary>
	public ZingUpUtility.ColorType[] lowColorType;
	public ZingUpUtility.ColorType[] highColorType;
	public ZingUpUtility.ColorType[] bgColorType;
	public float[] bgAlpha;

	private Color lowColor;
	private Color highColor;
	private Color bgColor;
    private Transform myTransform;

    private int currentBuildIndex = ZingUpUtility.GetBuildIndex();

    /// <summary>
    /// When false, the dial leaves text colours and the bottom text alone during setup and
    /// animation.
    /// </summary>
    private bool useDialDefaultsOnText = true;

    void Start()
    {
        // When MCP.appType is "4", the text keeps its own colours.
        if (MCP.appType == "4") useDialDefaultsOnText = false;

        // Foreground is looked up without a null check, so it must exist as a child. Every other
        // child is optional.
        fgObject = transform.Find("Foreground").gameObject;
        bgObject = transform.Find("Background") == null ? null : transform.Find("Background").gameObject;
		bgsObject = transform.Find("BackgroundShadow") == null ? null : transform.Find("BackgroundShadow").gameObject;
        txtSingleObject = transform.Find("TextSingle") == null ? null : transform.Find("TextSingle").gameObject;
        txtDualTopObject = transform.Find("TextDualTop") == null ? null : transform.Find("TextDualTop").gameObject;
        txtDualBotObject = transform.Find("TextDualBot") == null ? null : transform.Find("TextDualBot").gameObject;
        spriteDial = transform.Find("DialSprite") == null ? null : transform.Find("DialSprite").gameObject;
        dividerObj = transform.Find("Divider") == null ? null : transform.Find("Divider").gameObject;
        
        // Each component lookup checks its object first, so a missing child leaves the matching
        // reference null.
        background = bgObject != null ? bgObject.GetComponent<Image>() : null;
		backgroundShadow = bgsObject != null ? bgsObject.GetComponent<Image>() : null;
        foreground = fgObject != null ? fgObject.GetComponent<Image>() : null;
        textSTMP = txtSingleObject != null ? txtSingleObject.GetComponent<TMPro.TextMeshProUGUI>() : null;
        textDTTMP = txtDualTopObject != null ? txtDualTopObject.GetComponent<TMPro.TextMeshProUGUI>() : null;
        textDBTMP = txtDualBotObject != null ? txtDualBotObject.GetComponent<TMPro.TextMeshProUGUI>() : null;
        textS = txtSingleObject != null ? txtSingleObject.GetComponent<UnityEngine.UI.Text>() : null;
        textDT = txtDualTopObject != null ? txtDualTopObject.GetComponent<UnityEngine.UI.Text>() : null;
        textDB = txtDualBotObject != null ? txtDualBotObject.GetComponent<UnityEngine.UI.Text>() : null;
    }

	
	void Update ()
	{
        // Setup runs once, on the first frame that has a foreground.
        if (firstFrame && fgObject != null)
        { 
            // An index past the end of any array resets to 0. For example, index 2 with only two
            // bgAlpha entries becomes 0. An empty bgAlpha also triggers the warning, but index 0
            // still requires the three colour arrays to be non-empty.
            if(currentBuildIndex > lowColorType.Length - 1 || currentBuildIndex > highColorType.Length - 1 ||
                currentBuildIndex > bgColorType.Length - 1 || currentBuildIndex > bgAlpha.Length - 1)
            {
                Debug.LogWarning("CurrentBuildIndex Out Of Range; Setting To 0");
                currentBuildIndex = 0;
            }

            lowColor = ZingUpUtility.SetColorFromColorType(lowColorType[currentBuildIndex], lowAlpha);
            highColor = ZingUpUtility.SetColorFromColorType(highColorType[currentBuildIndex], highAlpha);
            // With no alpha entries, the background colour is fully opaque.
            if (bgAlpha.Length > 0)
            {
                bgColor = ZingUpUtility.SetColorFromColorType(bgColorType[currentBuildIndex], bgAlpha[currentBuildIndex]);
            }
            else
            {
                bgColor = ZingUpUtility.SetColorFromColorType(bgColorType[currentBuildIndex], 1);
            }

            if (background != null)
            {
                background.color = bgColor;
            }
			if(backgroundShadow != null)
			{
				backgroundShadow.color = bgColor;
			}
            if (foreground != null)
            {
                foreground.color = lowColor;
            }

			// The centre dot takes the foreground's current colour, which is the low colour at
			// this point.
			if(dotAnimatingWithRing && MCP.appTypeVanity == "2" && transform.Find("Centre") != null)
			{
				transform.Find("Centre/Dot").GetComponent<Image>().color = transform.Find("Foreground").GetComponent<Image>().color;
			}

            if (useDialDefaultsOnText)
            {
                if (textSTMP != null)
                {
                    textSTMP.color = lowColor;
                }
                if (textDTTMP != null)
                {
                    textDTTMP.color = lowColor;
                }
                if (textDBTMP != null)
                {
                    textDBTMP.color = lowColor;
                    // The dual bottom text receives botTextOutput along with its colour.
                    textDBTMP.text = botTextOutput;
                }
                if (textS != null)
                {
                    textS.color = lowColor;
                }
                if (textDT != null)
                {
                    textDT.color = lowColor;
                }
                if (textDB != null)
                {
                    textDB.color = lowColor;
                    textDB.text = botTextOutput;
                }
            }

            if (dividerObj != null)
			{
                // The divider is white when MCP.appTypeVanity is "4" and takes the low colour
                // otherwise.
                if (MCP.appTypeVanity == "4")
                {
                    dividerObj.GetComponent<Image>().color = Color.white;
                }
                else
                {
                    dividerObj.GetComponent<Image>().color = lowColor;
                }
            }

			// This call comes before myTransform is assigned below, so the rotation reset inside
			// StartAnimation is skipped on this first call.
			if (autoStart)
			{
				StartAnimation ();
			}

			// Single text shows when neither dual text nor image is on. Dual top and bottom show
			// when dual is on and image is off. The divider also needs showDivider, and the sprite
			// shows only when showAsImage is set.
			if (txtSingleObject != null)
				txtSingleObject.SetActive(!showDualText && !showAsImage);
			if (txtDualTopObject != null)
				txtDualTopObject.SetActive(showDualText && !showAsImage);
			// The bottom dual object is shown or hidden only when it carries a TextMeshPro
			// component.
			if (txtDualBotObject != null && textDBTMP != null)
			{
				txtDualBotObject.SetActive(showDualText && !showAsImage);
				textDBTMP.text = botTextOutput;
			}
			if (dividerObj != null)
				dividerObj.SetActive(showDivider && !showAsImage);
			if (spriteDial != null)
			{
				spriteDial.SetActive(showAsImage);
				spriteDial.GetComponent<Image> ().sprite = spriteImage;
			}

			myTransform = transform;

			firstFrame = false;

            if (bottomTextFontSize != -1)
            {
                if (textDB != null)
                    textDB.fontSize = bottomTextFontSize;
                if (textDBTMP != null)
                    textDBTMP.fontSize = bottomTextFontSize;
            }

            // Moves the foreground to the sibling slot right after the background so it draws over
            // it. For example, a background at index 1 moves the foreground to index 2. If the
            // background is the last child, the foreground becomes the last child instead.
            if (foreground != null && background != null)
            {
                int siblingIndex = background.transform.GetSiblingIndex();
                if (siblingIndex == transform.childCount - 1)
                {
                    foreground.transform.SetAsLastSibling();
                }
                else
                {
                    foreground.transform.SetSiblingIndex(siblingIndex + 1);
                }
            }
		}

		// Runs every frame. The centre turns around Z by -fill*360 degrees, so a fill of 0.25
		// gives -90 degrees.
		if(dotAnimatingWithRing && MCP.appTypeVanity == "2" && transform.Find("Centre") != null)
		{
			transform.Find("Centre").localRotation = Quaternion.Euler (new Vector3 (0, 0, -foreground.fillAmount * 360));
		}
	}

	/// <summary>
	/// Restarts the clock, clears animDone and empties the fill, but does not start Animate.
	/// </summary>
	public void ResetDial()
	{
		animDone = false;
		startTime = Time.time;
		if(foreground != null)
			foreground.fillAmount = 0.0f;
	}

	IEnumerator Animate()
	{
		animDone = false;

		while (true) 
		{
			float currentTime = Time.time;
			// Elapsed time over duration; for example, 0.5 s into a 1 s duration gives 0.5. The
			// loop exits at 1 or more without drawing that frame, and the exact final values are
			// written after the loop.
			float progress = (currentTime - startTime) / duration;
			if (progress >= 1) 
			{
				break;
			}

			if (foreground != null) 
			{
				// Fill is value/maxvalue times progress. For example, value 7, maxvalue 10 and
				// progress 0.5 give 0.35.
				foreground.fillAmount = value / (maxvalue == 0 ? 1 : maxvalue) * progress;
			}

			// Blends from lowColor toward highColor by the same fraction as the fill, so a dial
			// only reaches highColor when it is full.
			Color lerpedColor = Color.Lerp(lowColor, highColor, (value / (maxvalue == 0 ? 1 : maxvalue)) * progress);

            if (useDialDefaultsOnText)
            {
                if (textSTMP != null)
                    textSTMP.color = lerpedColor;
                if (textDTTMP != null)
                    textDTTMP.color = lerpedColor;
                if (textDBTMP != null)
                    textDBTMP.color = lerpedColor;
                if (textS != null)
                    textS.color = lerpedColor;
                if (textDT != null)
                    textDT.color = lerpedColor;
                if (textDB != null)
                    textDB.color = lerpedColor;
            }
            if (foreground != null)
                foreground.color = lerpedColor;
            
			if(!textOverwritten)
			{
				if (showAsPercentage) 
				{
					if (textSTMP)
						textSTMP.text = (((value/ (maxvalue == 0 ? 1 : maxvalue)) * 100) * progress).ToString("F" + decimalPoints) + symbol;
					if (textDTTMP)
						textDTTMP.text = (((value/(maxvalue == 0 ? 1 : maxvalue)) * 100) * progress).ToString("F" + decimalPoints) + symbol;
					if (textS)
						textS.text = ((value / (maxvalue == 0 ? 1 : maxvalue) * 100) * progress).ToString("F" + decimalPoints) + symbol;
					if (textDT)
						textDT.text = (((value/ (maxvalue == 0 ? 1 : maxvalue)) * 100) * progress).ToString("F" + decimalPoints) + symbol;
				} 
				else if (showAsDecrement) 
				{
					if(textSTMP)
						textSTMP.text = (maxvalue - value * progress).ToString("F" + decimalPoints) + symbol;
					if(textDTTMP)
						textDTTMP.text = (maxvalue - value * progress).ToString("F" + decimalPoints) + symbol;
					if(textS)
						textS.text = (maxvalue - value * progress).ToString("F" + decimalPoints) + symbol;
					if(textDT)
						textDT.text = (maxvalue - value * progress).ToString("F" + decimalPoints) + symbol;
				}
				else if(showAsFraction)
				{
					// Only the numerator animates. maxvalue is appended with default float
					// formatting and no symbol.
					if (textSTMP)
						textSTMP.text = (value * progress).ToString("F" + decimalPoints) + "/" + maxvalue;
					if (textDTTMP)
						textDTTMP.text = (value * progress).ToString("F" + decimalPoints) + "/" + maxvalue;
					if (textS)
						textS.text = (value * progress).ToString("F" + decimalPoints) + "/" + maxvalue;
					if (textDT)
						textDT.text = (value * progress).ToString("F" + decimalPoints) + "/" + maxvalue;
				} 
				else if(!showAsImage) 
				{
					if (textSTMP)
						textSTMP.text = (value * progress).ToString ("F" + decimalPoints) + symbol;
					if (textDTTMP)
						textDTTMP.text = (value * progress).ToString ("F" + decimalPoints) + symbol;
					if (textS)
						textS.text = (value * progress).ToString ("F" + decimalPoints) + symbol;
					if (textDT)
						textDT.text = (value * progress).ToString ("F" + decimalPoints) + symbol;
				}
			}

			// Waits one frame before the next step.
			yield return null;
		}
		// Writes the exact end values, because the loop stops before progress reaches 1.
		if (!textOverwritten)
		{
			if (showAsPercentage) 
			{
				if (textSTMP)
					textSTMP.text = ((value/ (maxvalue == 0 ? 1 : maxvalue) * 100)).ToString("F" + decimalPoints) + symbol;
				if (textDTTMP)
					textDTTMP.text = ((value/ (maxvalue == 0 ? 1 : maxvalue) * 100)).ToString("F" + decimalPoints) + symbol;
				if (textS)
					textS.text = ((value/ (maxvalue == 0 ? 1 : maxvalue) * 100)).ToString("F" + decimalPoints) + symbol;
				if (textDT)
					textDT.text = ((value/ (maxvalue == 0 ? 1 : maxvalue) * 100)).ToString("F" + decimalPoints) + symbol;
			} 
			else if (showAsDecrement) 
			{
				if(textSTMP)
					textSTMP.text = (maxvalue - value).ToString("F" + decimalPoints) + symbol;
				if(textDTTMP)
					textDTTMP.text = (maxvalue - value).ToString("F" + decimalPoints) + symbol;
				if(textS)
					textS.text = (maxvalue - value).ToString("F" + decimalPoints) + symbol;
				if(textDT)
					textDT.text = (maxvalue - value).ToString("F" + decimalPoints) + symbol;
			} 
			else if(showAsFraction) 
			{
				if (textSTMP)
					textSTMP.text = value.ToString("F" + decimalPoints) + "/" + maxvalue;
				if (textDTTMP)
					textDTTMP.text = value.ToString("F" + decimalPoints) + "/" + maxvalue;
				if (textS)
					textS.text = value.ToString("F" + decimalPoints) + "/" + maxvalue;
				if (textDT)
					textDT.text = value.ToString("F" + decimalPoints) + "/" + maxvalue;
			}
			else if(!showAsImage) 
			{
				if (textSTMP)
					textSTMP.text = value.ToString("F" + decimalPoints) + symbol;
				if (textDTTMP)
					textDTTMP.text = value.ToString("F" + decimalPoints) + symbol;
				if (textS)
					textS.text = value.ToString("F" + decimalPoints) + symbol;
				if (textDT)
					textDT.text = value.ToString("F" + decimalPoints) + symbol;
			}
		}
        if (foreground != null)
            foreground.fillAmount = (value / (maxvalue == 0 ? 1 : maxvalue));

		// Restarts the clock so the spin phase measures its own time.
		startTime = Time.time;
        if (spinAtEnd)
        {
            while (true)
            {
                float currentTime = Time.time;
                float progress = (currentTime - startTime) / spinDuration;
                if (progress >= 1)
                {
                    break;
                }
                if (myTransform != null)
                    myTransform.localRotation = Quaternion.Euler(new Vector3(0, 360 * progress, 0));

                yield return null;
            }
        }

        // Rotation returns to zero whether or not a spin ran.
        if (myTransform != null)
            myTransform.localRotation = Quaternion.Euler(Vector3.zero);

        animDone = true;

		// The effect fires when value reaches maxvalue. The prefab is spawned at the dial's
		// position and emits 100 particles, and this code neither parents nor destroys the spawned
		// object.
		if (fullDialEffect && value >= maxvalue)
		{
			var spawnedParticles = (GameObject)Instantiate(fullDialEffectPrefab, myTransform.position, Quaternion.identity);
			spawnedParticles.GetComponent<ParticleSystem>().Emit(100);
		}
	}

	public void StartAnimation()
	{
		if (foreground != null) 
		{
			// startTime is reset only when a foreground exists.
			startTime = Time.time;
			foreground.fillAmount = 0;
		} 
		if (myTransform != null) 
		{
			myTransform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		// StartCoroutine needs an active object, so calling this on an inactive dial runs no
		// animation.
		if(gameObject.activeInHierarchy)
			StartCoroutine (Animate ());
	}

	/// <summary>
	/// Stores the size for first-frame setup to apply to the bottom text.
	/// </summary>
	public void SetBottomTextSize(int _fontSize)
	{
		bottomTextFontSize = _fontSize;
	}

	/// <summary>
	/// Sets the fill directly, with no animation and no change to colour or text.
	/// </summary>
	public void SetFillAmount(float percent)
	{
		if (foreground != null)
		{
			foreground.fillAmount = percent;
		}
	}

	/// <summary>
	/// Replaces the single and dual-top text, but not the bottom text, and stops Animate from
	/// writing numbers from then on. A _fontSize of -1 keeps the current sizes.
	/// </summary>
	public void OverrideText(string _text, int _fontSize = -1)
	{
		textOverwritten = true;
		if (textSTMP != null)
        {
			textSTMP.text = _text;
			if (_fontSize != -1) textSTMP.fontSize = _fontSize;
        }
		if (textDTTMP != null)
        {
			textDTTMP.text = _text;
			if (_fontSize != -1) textDTTMP.fontSize = _fontSize;
		}
		if (textS != null)
        {
			textS.text = _text;
			if (_fontSize != -1) textS.fontSize = _fontSize;
		}
		if (textDT != null)
        {
			textDT.text = _text;
			if (_fontSize != -1) textDT.fontSize = _fontSize;
		}
	}
}
