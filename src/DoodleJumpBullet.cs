/*
 * Moves a bullet each unpaused frame along bulletDirection at the game's BULLET_SPEED. Once it is
 * more than 1000 local units from the player, it goes back to the game through ResetBullet. Until
 * Setup supplies the game, the bullet does not move.
 */
using UnityEngine;

public class DoodleJumpBullet : MonoBehaviour
{
    private DoodleJumpGame gameManager;

    public Vector2 bulletDirection;

    public void Setup(Vector2 direction, DoodleJumpGame game)
    {
        bulletDirection = direction;
        gameManager = game;
    }

    private void Update()
    {
        if (gameManager != null && !gameManager.paused)
        {
            // The direction is not normalised here, so its length scales the speed: (0, 2) travels
            // twice as fast as (0, 1).
            transform.localPosition = new Vector3(transform.localPosition.x + Time.smoothDeltaTime * DoodleJumpGame.BULLET_SPEED * bulletDirection.x,
                                                  transform.localPosition.y + Time.smoothDeltaTime * DoodleJumpGame.BULLET_SPEED * bulletDirection.y,
                                                  transform.localPosition.z);

            if (Vector3.Distance(gameManager.player.transform.localPosition, transform.localPosition) > 1000)
            {
                gameManager.ResetBullet(transform);
            }
        }
    }
}
