using UnityEngine;

/// <summary>
/// Destroys its object waitTime seconds after its first frame; the time is read in Start, so it can
/// be set right after AddComponent.
/// </summary>
public class DoodleJumpDestroyAfterWait : MonoBehaviour {
	public float waitTime;

	void Start() {
		GameObject.Destroy (this.gameObject, this.waitTime);
	}
}
