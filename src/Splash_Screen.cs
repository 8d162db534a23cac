/*
 * Shows a logo that fades in, holds, then slides and resizes to an end rectangle before the menu
 * scene is loaded. Awake resets shared static flags and starts utility initialisation. Start seeds
 * the saved window-size value, applies a windowed resolution, and requests text resources and app
 * links. Update runs the state machine, and SetState resets the shared timer when the state
 * changes, so each phase times itself from zero. The hold only ends once its duration has passed
 * and the app links have arrived. Failed link requests are retried until a limit, then an error
 * popup offers a fresh retry sequence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Splash_Screen : TestBase
{
	public GameObject	localCanvas;

	public Image		logoImage;
	
	public string 		levelToLoad;
	
	
	
	private enum State
	{
		FadeIn,
		FadeOut,
		Hold,
		Finished
	}
	
	/// <summary>
	/// Start sets FadeIn directly, without SetState, because FadeIn needs no entry work.
	/// </summary>
	private State 	state = State.FadeIn;

	
	// Local vars
	
	private bool	appLinksPulled		= false;
	
	private float	timer;
	private Color	logoCol 			= Color.white;
	
	public float	fadeInDuration;
	public float	holdDuration;
	public float	fadeOutDuration;
	
	public Vector3	logoEndPos;
	public Vector2	logoEndSize;
	
	private Vector3	logoStartPos;
	private Vector2	logoStartSize;
	
	private float 	progress;

	/// <summary>
	/// Static, so its value outlives this object; Update uses it to start the menu load only once,
	/// and Awake clears it each time a splash loads.
	/// </summary>
	public static bool splashComplete = false;
	
	private string ppToggleState = "ToggleState_Game";
	private int toggleVal = 2;
	private const int maxRetryNumber = 5;
	
	/// <summary>
	/// Uses the saved value, or 2 if there is none, waits one second, then sets a windowed
	/// resolution. Values 0 and 1 both give 1280x720, and the value is saved as 1; for example, a
	/// stored 0 is rewritten as 1. Any value other than 0 to 3 leaves the resolution alone and is
	/// saved back unchanged.
	/// </summary>
	private IEnumerator DoScreenChange(){
		this.toggleVal = 2;
		if(PlayerPrefs.HasKey(this.ppToggleState))
		{
			this.toggleVal = PlayerPrefs.GetInt(this.ppToggleState);
		}
		yield return new WaitForSeconds (1.0f);
		switch(this.toggleVal)
		{
		case 0:
		case 1:
			Screen.SetResolution (1280, 720, false);
			this.toggleVal = 1;
			break;
			
		case 2:
			Screen.SetResolution (1024, 576, false);
			break;
			
		case 3:
			Screen.SetResolution (768, 432, false);
			break;
		}
		PlayerPrefs.SetInt(this.ppToggleState, this.toggleVal);
		yield return null;
	}
	
	
	private void Awake () 
	{
		MCP.shownHomescreenToast 	= false;
		splashComplete				= false;
		Screen.fullScreen 			= false;
		MCP.loginSuccess 	= false;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		StartCoroutine(SolriVioUtility.Init());	// initialize Solrivio utilities
	}
	
	private void Start () 
	{
		Screen.fullScreen = false;
		
		if(!PlayerPrefs.HasKey(this.ppToggleState))
		{
			PlayerPrefs.SetInt(this.ppToggleState, 2);
		}

		StartCoroutine(DoScreenChange());
		
		state = State.FadeIn;
		
		// Load default localization file

		StartCoroutine(MCP.LoadTextResources(LoadTextResourcesSuccess, SolriVioUtility.GetLocalizationFilePath(), true));
		
		StartCoroutine(
			MCP.GetAppLinks(GetAppLinksSuccess,GetAppLinksFailed)
			);
	}
	
	
	// Handle returning from server call
	
	private void GetAppLinksSuccess() 
	{ 
		appLinksPulled = true; 
	}

	private void RetryGetAppLinks() {
		this.GetAppLinksFailed (0);
	}

	/// <summary>
	/// Once the passed count exceeds maxRetryNumber (5), an error popup is shown, and its retry
	/// action starts again at 0. Otherwise the request is reissued with the same count, because
	/// nothing here increments it.
	/// </summary>
	private void GetAppLinksFailed(int _retryNumber) {
		if(_retryNumber > Splash_Screen.maxRetryNumber){
			MCP.CreateErrorPopup(this.RetryGetAppLinks, localCanvas);
		} else {
			StartCoroutine(MCP.GetAppLinks (GetAppLinksSuccess, this.GetAppLinksFailed, _retryNumber));
		}
	}
	
	private void LoadTextResourcesSuccess() { }
	
	
	
	// State setter
	
	private void SetState(State state) 
	{
		// Runs the entry work for the new state before storing it. Entering Hold shows the logo at
		// full logoCol. Entering FadeOut captures the logo's current position and size as the
		// start of the move, so the slide begins from wherever the logo is.
		switch (state) 
		{
		case State.FadeIn:
			break;
			
		case State.Hold:
			timer = 0.0f;
			logoImage.color = logoCol;
			break;
			
		case State.FadeOut:
			timer = 0.0f;
			logoStartPos = logoImage.rectTransform.localPosition;
			logoStartSize  = logoImage.rectTransform.sizeDelta;
			break;
			
		case State.Finished:
			break;
		}
		
		this.state = state;
	}
	
	void LoadNextScene() 
	{
		StartCoroutine(LoadingNextScene());
	}
	
	IEnumerator LoadingNextScene() 
	{ 
		string levelName 					= levelToLoad;
		AsyncOperation load 				= SceneManager.LoadSceneAsync (levelName);
		load.allowSceneActivation 			= false;
		// Unity stops loading at 0.9 while allowSceneActivation is false, so this loop waits there
		// and then lets the scene activate.
		while (load.progress < 0.9f) {
			
			MCP.Log("Progress: " + load.progress, MCP.logLevel.SpamCaller);
			
			yield return null;
		}
		
		load.allowSceneActivation 			= true;
	}
	
	/******************************************************************************
	 **********                      Update Loop                         **********
	 ******************************************************************************/
	
	private void Update () 
	{
		// Time.smoothDeltaTime is used rather than the raw frame time. In Finished the timer stops
		// advancing.
		if (state != State.Finished)
			timer += Time.smoothDeltaTime;
		
		switch (state) 
		{
		case State.FadeIn:
			// Alpha is the fraction of fadeInDuration that has elapsed. For example, with a
			// duration of 2 and a timer of 0.5 the alpha is 0.25; Lerp clamps it at 1.
			logoImage.color = new Color (logoCol.r, logoCol.g, logoCol.b, Mathf.Lerp (0.0f, 1.0f, timer / fadeInDuration));
			if (timer >= fadeInDuration) 
			{
				SetState(State.Hold);
			}
			break;
			
		case State.Hold:
			// Waits on both conditions, so a slow app-link request keeps the logo held past
			// holdDuration.
			if (timer >= holdDuration && appLinksPulled)
				 SetState(State.FadeOut);
			break;
			
		case State.FadeOut:
			
			// Clamping the timer to fadeOutDuration makes progress reach exactly 1. For example,
			// with a duration of 1 and a timer of 1.3, progress is 1 and the state becomes
			// Finished. The z value jumps straight to logoEndPos.z.
			progress = Mathf.Lerp (0.0f, 1.0f, Mathf.Clamp (timer, 0.0f, fadeOutDuration) / fadeOutDuration);
			progress = progress < 1 ? progress : 1;
			
			logoImage.rectTransform.localPosition 	= new Vector3(
				Mathf.Lerp(logoStartPos.x, logoEndPos.x, progress), 
				Mathf.Lerp(logoStartPos.y, logoEndPos.y, progress), 
				logoEndPos.z
				);
			logoImage.rectTransform.sizeDelta 		= new Vector2(
				Mathf.Lerp(logoStartSize.x, logoEndSize.x, progress), 
				Mathf.Lerp(logoStartSize.y, logoEndSize.y, progress)
				);
			
			// End
			
			if (Mathf.Approximately(progress, 1)) SetState(State.Finished);
			break;
			
		case State.Finished:
			
			// Load the menu once, the first time the splash finishes
			if (!splashComplete)
			{
				MCP.Log("################# LOADING SCENE:  " + levelToLoad + " #################");
				StartCoroutine(SolriVioUtility.LoadMenu(levelToLoad));
				splashComplete = true;
			}
			break;
		}
	}
	
	void OnDestroy() 
	{

	}
	
}
