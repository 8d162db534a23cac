/*
 * Back-button behaviour that walks a shared history of scene names kept in
 * ZingUpUtility.lastMenuScreen. Start makes sure the list exists and sizes the icon and its label
 * by MCP.appTypeVanity. BackButton pops the newest entry and loads that scene, falling back to
 * HomeScreen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Back : MonoBehaviour {

	void Start () {
		if (ZingUpUtility.lastMenuScreen == null) {
			ZingUpUtility.lastMenuScreen = new List<string> ();
		}

		if (transform.Find ("Icon") != null) {
			// For "1" or "2" the icon shrinks to 0.8 and shows its BackText child; otherwise it is
			// full size with the text hidden.
			if (MCP.appTypeVanity == "1" || MCP.appTypeVanity == "2") {
				transform.Find ("Icon").localScale = new Vector3 (0.8f, 0.8f, 0.8f);
				if (transform.Find ("Icon").Find ("BackText") != null) {
					transform.Find ("Icon").Find ("BackText").gameObject.SetActive (true);
				}
			} else {
				transform.Find ("Icon").localScale = new Vector3 (1f, 1f, 1f);
				if (transform.Find ("Icon").Find ("BackText") != null) {
					transform.Find ("Icon").Find ("BackText").gameObject.SetActive (false);
				}
			}
		}
	}

	public void BackButton () {
		SoundManager.Instance.PlaySFX (SoundManager.buttonClick, 1.0f, 1.0f, 0f, false, false);

		string activeScene = SceneManager.GetActiveScene ().name;
		// These scenes ignore the history and go home directly, leaving the list untouched.
		if (activeScene == "InsightFeedbackReport_Screen" || activeScene == "InsightFeedbackReport_ScreenJr" || activeScene == "Overview") {
			StartCoroutine (ZingUpUtility.LoadMenu ("HomeScreen", false, false, false, true, string.Empty));
			return;
		}

		if (ZingUpUtility.lastMenuScreen.Count > 0) {
			int i = ZingUpUtility.lastMenuScreen.Count - 1;
			string sceneName = ZingUpUtility.lastMenuScreen [i];
			if (sceneName != "HomeScreen") {
				// These names are opened through the GameBase scene, which reads
				// GameBase.sceneToLoad to know which one to show.
				if (sceneName == "Synapse" || sceneName == "Mindstream" || sceneName == "BrainBlocks" || sceneName == "BlockPairs") {
					GameBase.sceneToLoad = sceneName;
					sceneName = "GameBase";
				}
				ZingUpUtility.lastMenuScreen.RemoveAt (i);
				StartCoroutine (ZingUpUtility.LoadMenu (sceneName, false, false, false, true, string.Empty));
			} else {
				// Reaching HomeScreen clears the whole history, so any older entries are dropped.
				ZingUpUtility.lastMenuScreen.Clear ();
				StartCoroutine (ZingUpUtility.LoadMenu ("HomeScreen", false, false, false, true, string.Empty));
			}
		} else {
			Debug.Log ("Loading main screen as failsafe for back button");
			ZingUpUtility.lastMenuScreen.Clear ();
			StartCoroutine (ZingUpUtility.LoadMenu ("HomeScreen", false, false, false, true, string.Empty));
		}
	}
}
