using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays a list of sprites on this object's Image, one frame at a time. With autorun ticked, the
/// default list starts looping each time the object is enabled.
/// </summary>
public class SpriteAnim : MonoBehaviour {

	public bool autorunAttachedAnim;
	public bool paused;

	public List<Sprite> defaultSprites;
	public float defaultSpeed = 10;

	Coroutine playAnimCBChild;

	void OnEnable () {
		if (autorunAttachedAnim && defaultSprites != null) {
			StartCoroutine (PlayAnim (defaultSprites, defaultSpeed, true));
		}
	}

	/// <summary>
	/// A negative speed plays a reversed copy at the same rate, so the caller's list is left
	/// untouched. Each frame lasts 1/speed seconds: 60 gives about 0.017 s.
	/// </summary>
	public IEnumerator PlayAnim (List<Sprite> animSprites, float speed = 60, bool looping = false) {

		if (speed < 0) {
			List<Sprite> newSprites = new List<Sprite> ();
			for (int i = animSprites.Count - 1; i >= 0; i--) {
				newSprites.Add (animSprites [i]);
			}
			animSprites = newSprites;
			speed = -speed;
		}

		float frameTime = 1 / speed;
		if(animSprites != null)
		for (int i = 0; i < animSprites.Count; i++) {
			// While paused, the current frame stays up and the flag is checked every 0.1 s.
			while (paused) {
				yield return new WaitForSeconds (0.1f);
			}
			if (this == null || this.gameObject == null || GetComponent<Image> () == null) {
				yield break;
			}
			GetComponent<Image> ().sprite = animSprites [i];
			yield return new WaitForSeconds (frameTime);
			if (looping && i == animSprites.Count - 1) {
				// Setting i to -1 lets the loop's increment bring it back to frame 0, so a looping
				// run never ends by itself.
				i = -1; //cheaty looping shortcut
			}
		}

	}

	//this "PlayAnim" callback version allow you to queue a callback behind a play anim animation that actually waits for the animation complete
	public IEnumerator PlayAnim (List<Sprite> animSprites, System.Action callback, float speed = 60, bool looping = false) {
		if (looping) {
			//cant callback with looping. no point. Callback should be used only to playAnim at round a start or round blow up etc;
			Debug.LogWarning ("Callback requested in a looping anim - Callback will never be called");
		} 

		// The handle is kept so ForceStopCBChildAnim can stop the frames. Otherwise the callback
		// runs only after the last frame's wait.
		playAnimCBChild = StartCoroutine(PlayAnim (animSprites, speed, looping));
		yield return playAnimCBChild;
		callback ();
	}

	//you could call this if you're playing out the anim in the loading screen - no point otherwise!
	public void ForceStopCBChildAnim () {
		if (playAnimCBChild != null) {
			StopCoroutine (playAnimCBChild);
		}
	}

}
