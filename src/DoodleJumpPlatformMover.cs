/*
 * Slides a platform back and forth across the play area, starting in a random direction picked by
 * Setup, and stays still until Setup has supplied the game.
 */
using UnityEngine;

public class DoodleJumpPlatformMover : MonoBehaviour {

	private DoodleJumpGame gameManager;
	private int direction;		// -1 is left, 1 is right

	public void Setup( DoodleJumpGame game ) {
		direction = 1;
		if (Random.Range( 0, 2 ) == 1) {
			direction *= -1;
		}
		gameManager = game;
	}

	void Update() {
		if (gameManager != null && !gameManager.paused)
        {
			// Direction flips only when the platform is past a 10-unit edge margin while still
			// heading outward; e.g. width 400 flips a right-moving platform beyond x=190, and the
			// direction test stops it flipping back on the next frame.
			if ((transform.localPosition.x > ((gameManager.GetPlayAreaRect().width/2f) - 10f) && direction == 1) ||
               (transform.localPosition.x < ((-gameManager.GetPlayAreaRect().width/2f) + 10f) && direction == -1))
            {
				direction *= -1;
			}

			if (direction > 0)
            {
				transform.localPosition = new Vector3 (transform.localPosition.x + (Time.smoothDeltaTime * 2.0f * gameManager.GetPlatformMovingMultiplier()), transform.localPosition.y, transform.localPosition.z);
			}
			else
            {
				transform.localPosition = new Vector3 (transform.localPosition.x - (Time.smoothDeltaTime * 2.0f * gameManager.GetPlatformMovingMultiplier()), transform.localPosition.y, transform.localPosition.z);
			}
		}
	}
}
