/*
 * On start, gives the attached UI Image a random sprites entry; integer Range excludes Count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChooseRandomSprite : MonoBehaviour {

	public List<Sprite> sprites;

	// Use this for initialization
	void Start () 
	{
		int randNum = UnityEngine.Random.Range(0, sprites.Count);
		GetComponent<Image>().sprite = sprites[randNum];
	}
}
