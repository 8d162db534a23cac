/*
 * Replaces the text on this object's Text or TextMeshProUGUI component with MCP.Text(stringID). It
 * runs in Start and on every enable, and a legacy Text component wins when both are present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StringLocalizer : MonoBehaviour
{
	private Text text;
	private TextMeshProUGUI textMP;
	public string stringID = "-";
	public string demoStringID = "-";
	
	// Use this for initialization
	void Start () {
		
		if (!SolriVioUtility.isInit)
		{
			StartCoroutine(SolriVioUtility.Init());
			// Sets the shared flag here, so the other objects that check isInit do not start
			// initialisation again.
			SolriVioUtility.isInit = true;
		}
		
		Localize();
	}
	
	void Awake() {
		
		if (stringID == "-") {
			// Disabling the component in Awake stops Start and OnEnable from running, so an object
			// whose stringID is still "-" is never localized.
			enabled = false;
			return;
		}
	}
	
	void OnEnable () {
		Localize();
	}

	private void Localize () {
		text = gameObject.GetComponent<Text>();
		textMP = gameObject.GetComponent <TextMeshProUGUI> ();
		
		if(demoStringID == "0"){
			demoStringID = stringID;
		}
		
		if(text != null)
		{
			text.text = MCP.Text(stringID);
		}
		else if(textMP != null)
		{
			textMP.text = MCP.Text(stringID);
		}
		else
		{
			Debug.LogWarning ("No Text Object To Localize: " + gameObject.transform.parent.name + "/" + gameObject.name);
		}
	}
}
