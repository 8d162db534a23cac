/*
 * Detonates a platform in timed stages once the player comes near. Nothing runs until Setup
 * supplies the game. The private state field goes from 0 (waiting for the player) to 1 (first
 * delay) to 2 (turned red, second delay) to 3, where particles are spawned and the game resets the
 * platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoodleJumpPlatformExploder : MonoBehaviour {

	public bool exploding;

	private DoodleJumpGame gameManager;
	private float explodingTimer;
	private int state;

	public void Setup( DoodleJumpGame game ) {
		gameManager = game;
	}

	void Update() {
		if (gameManager != null)
        {
            if (state == 0)
            {
                if (Vector2.Distance(transform.localPosition, gameManager.player.transform.localPosition) < DoodleJumpGame.EXPLODE_PLATFORM_DETONATE_DISTANCE)
                {
                    state = 1;
                    explodingTimer = DoodleJumpGame.EXPLODE_PLATFORM_DELAY;
                }
            }
			if (state == 1 && !gameManager.paused)
            {
				// Only unpaused frames count down, but the player-distance check in state 0 also
				// runs while the game is paused.
				explodingTimer -= Time.smoothDeltaTime;
				if (explodingTimer < 0.0f)
                {
					state = 2;
					explodingTimer = DoodleJumpGame.EXPLODE_PLATFORM_DELAY;
					transform.GetComponent<Image>().color = Color.red;
				}
			}
			if (state == 2 && !gameManager.paused)
            {
				explodingTimer -= Time.smoothDeltaTime;
				if (explodingTimer < 0.0f)
                {
					state = 3;
					var brokenParticles = Instantiate<Transform>( gameManager.brokenParticlesPrefab );
					brokenParticles.name = "BrokenParticles:" + transform.name;
					// Parenting to the platform's parent lets the copied local position place the
					// particles exactly where the platform was.
					brokenParticles.SetParent( transform.parent );
					brokenParticles.localPosition = transform.localPosition;
					brokenParticles.localScale = Vector3.one;
					ParticleSystem.MainModule settings = brokenParticles.GetComponent<ParticleSystem>().main;
					// The image was turned red when the second delay began, so the particles start
					// red.
					settings.startColor = transform.GetComponent<Image>().color;
					gameManager.AddParticleEffect( brokenParticles );
					gameManager.PlayPlatformExplodeSound();
                    gameManager.ResetPlatform(transform);
				}
			}
		}
	}
}
