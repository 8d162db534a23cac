/*
 * Moves an object a fixed distance along moveDir each physics step, scaled by speed and the time
 * scale, and can skip moving while it is off screen.
 */
using UnityEngine;

public class MoveObject : MonoBehaviour {

    public bool onlyMoveWhenOnscreen = false;

    public float speed;
	public Vector3 moveDir;

	void FixedUpdate () {
        if (onlyMoveWhenOnscreen)
        {
            Vector3 camPos = Camera.main.WorldToViewportPoint(this.transform.position);
            // Outside a 10 percent margin around the main camera's viewport the step is skipped.
            if (camPos.x < -0.1f || camPos.x > 1.1f || camPos.y < -0.1f || camPos.y > 1.1f) return;
        }

		Vector3 pos = this.transform.localPosition;
        // Scaling by Time.timeScale instead of deltaTime makes speed a distance per fixed step.
        if (moveDir.x != 0) pos.x += moveDir.x * speed * Time.timeScale;
        if (moveDir.y != 0) pos.y += moveDir.y * speed * Time.timeScale;
        if (moveDir.z != 0) pos.z += moveDir.z * speed * Time.timeScale;
        
        this.transform.localPosition = pos;
    }
}
