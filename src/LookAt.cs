/*
 * Turns this object each frame so its forward axis points at the target go.
 */
using UnityEngine;

public class LookAt : MonoBehaviour {

	public Transform go;

	void Update () {
		transform.LookAt (go.position);
	}
}
