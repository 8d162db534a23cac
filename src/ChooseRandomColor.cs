/*
 * On start, tints the attached UI Image with a random colors entry; integer Range excludes Count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChooseRandomColor : MonoBehaviour {

	public List<Color> colors;

	// Use this for initialization
	void Start () 
	{
		int randNum = UnityEngine.Random.Range(0, colors.Count);
		GetComponent<Image>().color = colors[randNum];
	}
}
