/*
 * Scrolls its object toward negative z at the game's current wall speed, only while the game on
 * the main camera is started and unpaused and the player is alive.
 */
using UnityEngine;

public class DesertGameCubeMover : MonoBehaviour
{
    private DesertGame gameManager;

    private void Start()
    {
        gameManager = Camera.main.GetComponent<DesertGame>();
    }

    private void Update()
    {
        if (gameManager != null && gameManager.started && !gameManager.paused && !gameManager.player.dead)
        {
            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z - Time.smoothDeltaTime * gameManager.GetWallSpeed());
        }
    }
}
