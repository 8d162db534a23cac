/*
 * Makes a rocket flame flicker: every 0.2 s of unpaused time it sets a random vertical scale of
 * 0.85–1.2, or 0.7–0.85 once the player's rocket progress passes 0.85.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoodleJumpRocketFlame : MonoBehaviour {
	private float timer;
	private DoodleJumpGame gameManager;

	void Start() {
		this.gameManager = Camera.main.GetComponent<DoodleJumpGame> ();
	}

	void Update() {
		if (this.gameManager != null && !this.gameManager.paused) {
			this.timer += Time.smoothDeltaTime;

			if (this.timer > 0.2f && this.transform != null) {
				this.timer = 0.0f;
				this.transform.localScale = new Vector3 (1.0f, (this.gameManager.player.GetRocketTimerProgressValue () > 0.85f) ? Random.Range (0.7f, 0.85f) : Random.Range (0.85f, 1.2f), 1.0f);
			}
		}
	}
}
