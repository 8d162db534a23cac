/*
 * Editor-only helper that, outside play mode, puts the object on a grid from integer x and y: for
 * longestHexagonRadius r, each x step is 1.5 * r and each y step r * √3 / 2.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetPosition : MonoBehaviour {
	public int x,y;
	public float longestHexagonRadius;

	void Start () {} 
	
	// Update is called once per frame
	void Update () {


        if (!Application.isPlaying)
        {


            float root = Mathf.Sqrt(3);

            transform.position = new Vector2(x * (((longestHexagonRadius * 0.5f) * root) * (root)), y * (((longestHexagonRadius * 0.5f) * root)));
        }
    }
}
