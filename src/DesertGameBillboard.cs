/*
 * Scrolls a billboard toward negative z while the desert game runs, then recycles it far ahead;
 * movement starts a quarter second after Start and follows the game manager's pause, started and
 * ShouldMoveDesert state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertGameBillboard : MonoBehaviour
{
    public DesertGame gameManager;
    bool move = false;
    void Start()
    {
        StartCoroutine(Wait());
    }
    void Update()
    {
        if (!gameManager.paused && gameManager.started && move && gameManager.ShouldMoveDesert())
        {
            if (transform.position.z < -3)
            {
                // Past z -3 it respawns at z 14.7, 1.75 to 4.5 units from center on its current
                // side; x of exactly 0 goes negative.
                transform.position = new Vector3(Random.Range(1.75f, 4.5f) * (transform.position.x > 0 ? 1 : -1), transform.position.y, 14.7f);
                // Integer Random.Range excludes 2, so this is a coin flip that mirrors the sprite
                // half the time.
                transform.localScale = new Vector3(Random.Range(0, 2) == 0 ? transform.localScale.x : -transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }
            else{
                // Moves at wall speed divided by 1.2, so wall speed 6 gives 5 units per second.
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - (Time.smoothDeltaTime * (gameManager.GetWallSpeed() / 1.2f)));
            }
        }
    }
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.25f);
        move = true;
    }
}
