/*
 * Handles a support popup that lives in its own additively loaded scene. Closing it plays a click
 * and unloads that scene by name. The support button opens the app link whose ID is "supportLink"
 * followed by MCP.appType.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class SupportPopup : TestBase
{
	public static string supportPopupScene = "ContactScreen";

	private void Awake()
	{
		if(!SolriVioUtility.isInit)
		{
			StartCoroutine(SolriVioUtility.Init()); // initialize singletons
		}
	}
	
	public void ClosePopup()
	{
		SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1.0f, 1.0f, 0.0f);
		SceneManager.UnloadSceneAsync (supportPopupScene);
	}

	public void OpenSupportLink() {

		SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1.0f, 1.0f, 0.0f);

		string locator 			= "supportLink" + MCP.appType;
		string supportLink		= MCP.GetAppLinkByID(locator);

		Application.OpenURL(supportLink);
	}
}
