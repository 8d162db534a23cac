/*
 * Spins the object each frame while a run is active, unpaused and the player alive.
 */
using UnityEngine;

public class DesertGamePickupRotater : MonoBehaviour
{
    private DesertGame gameManager;

    public Vector3 rotationVectorScalar;
    
    private void Start()
    {
        gameManager = Camera.main.GetComponent<DesertGame>();
    }

    private void Update()
    {
        if (gameManager != null && gameManager.started && !gameManager.paused && !gameManager.player.dead)
        {
            // Multiplying smoothDeltaTime by 60 turns each component into degrees per 60 fps
            // frame, so x of 2 gives about 120 degrees per second.
            transform.Rotate((Time.smoothDeltaTime * 60) * rotationVectorScalar.x,
                (Time.smoothDeltaTime * 60) * rotationVectorScalar.y,
                (Time.smoothDeltaTime * 60) * rotationVectorScalar.z);
        }
    }
}
