/*
 * On start, marks this GameObject to survive scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour 
{
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
}
