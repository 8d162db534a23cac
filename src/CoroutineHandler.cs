using UnityEngine;
using System.Collections;

/// <summary>
/// Lets scripts without their own MonoBehaviour run coroutines on this object.
/// </summary>
public class CoroutineHandler : MonoBehaviour {
	
	// Replacement function that simply calls the normal StartCoroutine function
	public Coroutine StartNewCoroutine (IEnumerator currentCoroutine) {
		return StartCoroutine (currentCoroutine);
	}
	
	// Replacement function that simply calls the normal StopCoroutine (Stop - NOT StopAll) function
	public void StopNewCoroutine (IEnumerator currentCoroutine) {
		// Stops only a coroutine started from this same enumerator on this object.
		StopCoroutine (currentCoroutine);
	}

}
