using UnityEngine;
using TMPro;

/// <summary>
/// Needs a TextMeshProUGUI on the same object. Without one, Update does nothing.
/// </summary>
public class UpdateTextEveryFrame : MonoBehaviour {

	private TextMeshProUGUI text;

	// Use this for initialization
	void Start () {
		text = GetComponent<TextMeshProUGUI> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (text != null) {
			text.text = text.text;
		}
	}

}
