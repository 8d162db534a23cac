/*
 * Runs a two-step onboarding screen: first the EULA, then the disclaimer. Each step has a checkbox
 * that enables its continue button. Accepting a step posts the agreement through an MCP coroutine.
 * Failure callbacks retry the post, and after too many failures an error popup offers a manual
 * retry. After the EULA succeeds, both panels slide left to show the disclaimer; after the
 * disclaimer succeeds, the Games_Screen menu loads. Without MCP.userInfo nothing is posted and
 * each step succeeds locally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EULA_Screen : TestBase
{

    /// <summary>
    /// Canvas that hosts the error popup created after repeated post failures.
    /// </summary>
    public GameObject localCanvas;

	public TextMeshProUGUI titleObject;
	public Toggle agreeCheckboxEula;
	public Toggle agreeCheckboxDisclaimer;
	public Button continueButtonEula;
	public Button continueButtonDisclaimer;

    public GameObject eulaScrollview;
    public GameObject disclaimerScrollview;

    public GameObject eulaScrollContent;
    public GameObject disclaimerScrollContent;

    private TextAsset eulaText;
    private TextAsset disclaimerText;

    /// <summary>
    /// Selects the active step: false means EULA, true means disclaimer. Update, ContinueClicked
    /// and RetryPost all branch on it.
    /// </summary>
    private bool eulaAgreed = false;
	
    /// <summary>
    /// True while a post is in flight, which keeps both continue buttons disabled;
    /// EULAagreedSuccess clears it.
    /// </summary>
    private bool isTransmitting = false;
	private string eulaPath;
	private string disclaimerPath;
    
    /// <summary>
    /// Fixed reference size; only its height is used, to give bottomMargin 576 × 0.08 = 46.08.
    /// </summary>
    private Rect screenSize;
    private float topMargin = 20;
    private float bottomMargin = 20;

    /// <summary>
    /// A failure reported with a count above 5 shows the popup; counts 0 to 5 start another post
    /// and pass the count on.
    /// </summary>
    private int maxRetryNumber = 5;

    /// <summary>
    /// This IMGUI style is used only to carry the font size and colour that SetPositionAfterInit
    /// copies onto the TextMeshPro text.
    /// </summary>
    GUIStyle GetTextStyle()
    {
		GUIStyle guiStyleVersion = new GUIStyle()
		{
			alignment = TextAnchor.UpperLeft,
			fontSize = 16,
			normal = { textColor = ZingUpUtility.color_greyDark },
			font = ZingUpUtility.defaultFont
		};
        return guiStyleVersion;
    }

	void Start() {
		disclaimerPath = @"Text/Disclaimer_v1.2";
		eulaPath = @"Text/EULA_v_1.2";

		StartCoroutine(ZingUpUtility.Init());

        screenSize = new Rect(0, 0, 1024, 576);

        bottomMargin = screenSize.height * 0.08f;

        eulaText = (TextAsset)Resources.LoadAsync(eulaPath).asset;
        disclaimerText = (TextAsset)Resources.LoadAsync(disclaimerPath).asset;

		
		if (MCP.userInfo != null) {

			// The EULA was already accepted, so the screen starts on the disclaimer. The panel's
			// parent is moved left by 1100 at once, the same offset that EULAagreedSuccess
			// animates.
			if (MCP.userInfo.eulaAgreedGame) {
                
				eulaAgreed = true;
				titleObject.text = MCP.Text("onboarding_disclaimer_maintitle");
				eulaScrollview.SetActive(false);
                disclaimerScrollview.transform.parent.localPosition = new Vector3(disclaimerScrollview.transform.parent.localPosition.x - 1100, disclaimerScrollview.transform.parent.localPosition.y, disclaimerScrollview.transform.parent.localPosition.z);
            } else {

				//EULA
				titleObject.text = MCP.Text("onboarding_eula_maintitle");
				eulaScrollview.SetActive(true);
            }
		} else {

			//EULA
			titleObject.text = MCP.Text("onboarding_eula_maintitle");
		}

        // Text layout runs in a coroutine, after a short delay.
        StartCoroutine(SetPositionAfterInit());

    }

    IEnumerator SetPositionAfterInit()
    {
        // Waits 0.1 seconds before filling in and measuring the text.
        yield return new WaitForSeconds(0.1f);
        float textHeight = 0;
        GUIStyle style = GetTextStyle();

        if (eulaText != null)
        {

			var textComponent = eulaScrollContent.transform.Find("Text").GetComponent<TextMeshProUGUI>();
			textComponent.text = eulaText.text;
			textComponent.font = ZingUpUtility.defaultFontTMP;
			textComponent.fontSize = style.fontSize;
			textComponent.color = style.normal.textColor;

			// The height is the text's preferred height plus bottomMargin. For example, 900
			// becomes 946.08, and the text and content rects are placed topMargin (20) below the
			// parent's top with that height.
			textHeight = textComponent.GetPreferredValues().y;

            textHeight += bottomMargin;

            RectTransform eulaScrollRect = eulaScrollContent.GetComponent<RectTransform>();
            Vector3 eulaRectVec = eulaScrollRect.localPosition;
            // Resetting y to 0 makes the content start scrolled to the top.
            eulaRectVec.y = 0;
            eulaScrollRect.localPosition = eulaRectVec;

            eulaScrollContent.transform.Find("Text").GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, topMargin, textHeight);
            eulaScrollRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, topMargin, textHeight);
        }

        // Reset so the disclaimer is measured on its own.
        textHeight = 0;

        if (disclaimerText != null)
        {

			var textComponent = disclaimerScrollContent.transform.Find("Text").GetComponent<TextMeshProUGUI>();
			textComponent.text = disclaimerText.text;
			textComponent.font = ZingUpUtility.defaultFontTMP;
			textComponent.fontSize = style.fontSize;
			textComponent.color = style.normal.textColor;

			textHeight = textComponent.GetPreferredValues().y;

            textHeight += bottomMargin;

            RectTransform disclaimerScrollRect = disclaimerScrollContent.GetComponent<RectTransform>();
            Vector3 disclaimerRectVec = disclaimerScrollRect.localPosition;
            disclaimerRectVec.y = 0;
            disclaimerScrollRect.localPosition = disclaimerRectVec;

            disclaimerScrollContent.transform.Find("Text").GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, topMargin, textHeight);
            disclaimerScrollRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, topMargin, textHeight);
        }

        // Stretches each scroll content's parent to fill its own parent.
        eulaScrollContent.transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        eulaScrollContent.transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        disclaimerScrollContent.transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        disclaimerScrollContent.transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
    }

    /// <summary>
    /// Sets button state every frame. Both buttons are disabled while transmitting; otherwise only
    /// the current step's button follows its checkbox, and the other button keeps its last state.
    /// </summary>
    void Update () {
		
		if (isTransmitting) {
			this.continueButtonEula.interactable = false;
			this.continueButtonDisclaimer.interactable = false;
		} else if (eulaAgreed) {
			this.continueButtonDisclaimer.interactable = this.agreeCheckboxDisclaimer.isOn;
		} else {
			this.continueButtonEula.interactable = this.agreeCheckboxEula.isOn;
		}
	}

	/// <summary>
	/// With no userInfo, no post is made and the success callback runs directly.
	/// </summary>
	public void ContinueClicked()
    {
		if (eulaAgreed)
        {
			if (MCP.userInfo != null)
            {
                isTransmitting = true;
                StartCoroutine(MCP.DisclaimerAgreed(DisclaimerPostSuccess, DisclaimerPostFailed));
            } else
            {
                DisclaimerPostSuccess();
            }
        } else
        {
            if (MCP.userInfo != null)
            {
                isTransmitting = true;
                StartCoroutine(MCP.EULAagreed(EULAagreedSuccess, EULAagreedFailed));
            } else
            {
                EULAagreedSuccess();
            }
        }
	}
	
	public void QuitDueToError()
    {
		MCP.Log("Quitting App", LOG_LEVEL.e_info);
		
		Application.Quit();
	}

	public void CheckboxClicked()
    {
		SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
	}

    /// <summary>
    /// Called from the error popup; it re-enters the failure handler with count 0, which starts a
    /// new post because 0 ≤ 5.
    /// </summary>
    public void RetryPost()
    {
        isTransmitting = true;

        if (eulaAgreed)
        {
            DisclaimerPostFailed(0);
        }
        else
        {
            EULAagreedFailed(0);
        }
    }

    /// <summary>
    /// Switches to the disclaimer step and clears both checkboxes, so the disclaimer must be ticked
    /// afresh. It then slides both panel parents left by 1100 over 2 seconds.
    /// </summary>
    public void EULAagreedSuccess()
    {
        eulaAgreed = true;

        isTransmitting = false;

        titleObject.text = MCP.Text("onboarding_disclaimer_maintitle");

        agreeCheckboxEula.isOn = false;
        agreeCheckboxDisclaimer.isOn = false;

        StartCoroutine(AnimateHelper.SmoothStepGameObjectPosition(eulaScrollview.transform.parent.gameObject, eulaScrollview.transform.parent.localPosition, new Vector3(eulaScrollview.transform.parent.localPosition.x - 1100, eulaScrollview.transform.parent.localPosition.y, eulaScrollview.transform.parent.localPosition.z), 2.0f));
        StartCoroutine(AnimateHelper.SmoothStepGameObjectPosition(disclaimerScrollview.transform.parent.gameObject, disclaimerScrollview.transform.parent.localPosition, new Vector3(disclaimerScrollview.transform.parent.localPosition.x - 1100, disclaimerScrollview.transform.parent.localPosition.y, disclaimerScrollview.transform.parent.localPosition.z), 2.0f));
    }

    public void EULAagreedFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryPost, localCanvas);
        } else
        {
            StartCoroutine(MCP.EULAagreed(EULAagreedSuccess, EULAagreedFailed, _retryNumber));
        }
    }

    /// <summary>
    /// Plays the click sound and loads the Games_Screen menu.
    /// </summary>
    public void DisclaimerPostSuccess()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        StartCoroutine(ZingUpUtility.LoadMenu("Games_Screen"));
    }

    public void DisclaimerPostFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryPost, localCanvas);
        } else
        {
            StartCoroutine(MCP.DisclaimerAgreed(DisclaimerPostSuccess, DisclaimerPostFailed, _retryNumber));
        }
    }

    public void OnDestroy()
    {

    }
}
