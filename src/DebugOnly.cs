/*
 * Deactivates its GameObject at startup unless MCP.isDebug is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOnly : MonoBehaviour {

	private void Start () 
	{
		GameObject go = this.gameObject;

		if (go != null && !MCP.isDebug) 
			go.SetActive (false);
	}
}
