/*
 * Component whose Start is empty, so adding it has no runtime effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnOffOutline : MonoBehaviour {

	void Start () {
	}
		
}
