/*
 * Button handlers: play the click sound and start the scene-loading coroutine, hide this object,
 * or quit the application.
 */
using UnityEngine;

public class GoToScene : MonoBehaviour
{
	public void GoToSceneButton(string _sceneName)
	{
		SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
		StartCoroutine(ZingUpUtility.LoadMenu(_sceneName));
	}
	
	public void DisableThisObject()
	{
		this.gameObject.SetActive(false);
	}

	public void ExitApp()
	{
		Debug.Log("Exitting App");
		Application.Quit();
	}
}
