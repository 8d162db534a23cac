/*
 * Shows or hides this object, reading activeInHierarchy to decide.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleEnabled : MonoBehaviour {

	public void Toggle () {
		gameObject.SetActive (!gameObject.activeInHierarchy);
	}

}
