/*
 * At start, rolls a value from 0 to 100 and keeps the object active only when it falls below the
 * chosen percentage.
 */
using UnityEngine;
using System;

public class ChanceToDisable : MonoBehaviour {

	public bool useStaticVal = false;
	[Range(0,100)]
	public float percentToEnable;
	public static float staticPercentToEnable = 20.0f;
	public int seedMultiplier = 1;

	// Use this for initialization
	void Start () 
	{
		// Reseeds Unity's global generator, so objects starting in the same millisecond with equal
		// multipliers roll the same value.
		UnityEngine.Random.InitState(DateTime.Now.Millisecond * seedMultiplier);

		float randomValue = UnityEngine.Random.Range(0.0f, 100.0f);

		if (useStaticVal) {
			if (randomValue < staticPercentToEnable) {
				gameObject.SetActive (true);
			} else {
				gameObject.SetActive (false);
			}
		} else {
			if (randomValue < percentToEnable) {
				gameObject.SetActive (true);
			} else {
				gameObject.SetActive (false);
			}
		}
	}
}
