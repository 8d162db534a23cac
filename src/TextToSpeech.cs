using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TextToSpeech : MonoBehaviour {

	private static string GoogleURL = "http://translate.google.com/translate_tts?tl=en&q=";
	public AudioSource source;
	public InputField inputField;

	private bool hasPlayed;
	private bool hasLoaded;

	private string text;

	void Update()
	{
		// Playback starts once, on the first frame where a clip has loaded and nothing is playing.
		// Each new load resets hasPlayed, so every loaded clip plays once.
		if (!source.isPlaying && !hasPlayed && hasLoaded) 
		{
			source.Play ();
			hasPlayed = true;	
		}
	}

	public void GetSpeech(string text)
	{
		Debug.Log ("Starting get speech.....");

		this.text = text;

		StartCoroutine(GetAudioFromGoogle());
	}

	public void GetSpeech()
	{
		if (inputField != null) {
			Debug.Log ("Starting get speech.....");

			text = inputField.text;

			StartCoroutine (GetAudioFromGoogle ());
		} else {
			Debug.LogWarning ("InputField not set");
		}
	}

	public IEnumerator GetAudioFromGoogle()
	{
		// The text is URL-escaped before it is appended as the query value.
		WWW hs_get = new WWW(GoogleURL + WWW.EscapeURL(text));
		Debug.Log (GoogleURL + WWW.EscapeURL(text));

		yield return hs_get;

		// On error the clip and the flags are left as they were.
		if(hs_get.error != null)
		{
			Debug.Log("There was an error retrieving messages " + hs_get.error);
		}	
		else
		{
			source.clip = hs_get.GetAudioClip(false);
			hasLoaded = true;
			hasPlayed = false;

			Debug.Log ("Got speech.....");
		}
	}

}
