using UnityEngine;

// This class is for destroying off-screen platforms and respawning them above
//   the player with a new random position.
// Create a new GameObject in the game World, move it way off below the stage, and
//   attach this script to the new object.
// Uncheck Render > MeshRenderer on the new object so you can't see it.
// Add a BoxCollider to the new object and check "Is Trigger".
// Make the BoxCollider nice and wide, but short - just so that it is wider than the widest platform
// NOTE: platform prefabs must have a BoxCollider (for trigger detection),
//       which is separate from any other colliders (such as EdgeColliders)

public class DoodleJumpPlatformDestroyer : MonoBehaviour {

	/// <summary>
	/// Only read while the game has started and is not paused; both fields and GetPoints are
	/// assumed non-null here.
	/// </summary>
	public DoodleJumpGame gameManager;
	public Transform[] startingPlatforms;

	void Update()
    {
		if (gameManager.started && !gameManager.paused)
        {
			// Above 100 points the starting platforms are hidden, and they come back if the score
			// drops to 100 or below.
			if (gameManager.GetPoints () > 100)
            {
				foreach (Transform t in startingPlatforms)
                {
					// Checking the state first avoids calling SetActive on every frame when
					// nothing changes.
					if (t.gameObject.activeInHierarchy)
                    {
						t.gameObject.SetActive( false );
					}
				}
			}
			else
            {
				foreach (Transform t in startingPlatforms)
                {
					if (!t.gameObject.activeInHierarchy)
                    {
						t.gameObject.SetActive( true );
					}
				}
			}
		}
	}

	void OnTriggerEnter2D( Collider2D collision ) {
        var platform = collision.transform;
        // The trigger hits the child collider, so the platform itself is its parent; a collider
        // with no parent would throw here.
        var platformPlatform = platform.parent;
		// Is this a Platform? (NOT an Enemy Platform, etc.
		if (platformPlatform.name.Contains( "Platform" ) && !platformPlatform.name.Contains("Starting")) {
			// Collided with a platform - move the platform up
			gameManager.ResetPlatform( platformPlatform );
		}
	}
}
