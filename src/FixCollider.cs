/*
 * Reshapes the object's 2D collider every frame, in the editor as well as in play, into a hexagon
 * tile or a boundary line. The shape is chosen by the object's name, or by whether it has a
 * PolygonCollider2D. All shapes share one scale: a times threshold is the hexagon's side, and b
 * times h is half its height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixCollider : MonoBehaviour {
    public float a;
    public float threshold;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        float b = a / 2;
        // With a=1 and threshold=1, b is 0.5 and h is about 1.732, so the hexagon's top edge sits
        // at y≈0.866 and its right corner at x=1.
        float c = Mathf.Sqrt(3);
        float h = c * threshold;
        if (gameObject.name == "LeftBoundary")
        {
            EdgeCollider2D coll = GetComponent<EdgeCollider2D>();
            Vector2[] Points = { new Vector2((-a) * threshold, (a) * 22), new Vector2((-a) * threshold, (-b) * h) };
            coll.points = Points; 

        }else if (gameObject.name == "BotBoundary")
        {
            EdgeCollider2D coll = GetComponent<EdgeCollider2D>();
            // Runs along the hexagon's bottom from x=-a*threshold to x=16*a*threshold, which is
            // where the right boundary line stands.
            Vector2[] Points = { new Vector2((-a) * threshold, (-b) * h), new Vector2((-a) * threshold + 17 * (a * threshold), (-b) * h) };
            coll.points = Points;

        }
        else if (gameObject.name == "RightBoundary")
        {
            EdgeCollider2D coll = GetComponent<EdgeCollider2D>();
            Vector2[] Points = { new Vector2((-a) * threshold + 17 * (a * threshold), (a) * 22), new Vector2((-a) * threshold + 17 * (a * threshold), (-b) * h) };
            coll.points = Points;

        }
        else if (GetComponent<PolygonCollider2D>() != null)
        {
            PolygonCollider2D coll = GetComponent<PolygonCollider2D>();
            Vector2[] Points = { new Vector2((b) * threshold, (b) * h), 
                                  new Vector2((a) * threshold, (0) * threshold), 
                                  new Vector2((b) * threshold, (-b) * h), 
                                  new Vector2((-b) * threshold, (-b) * h), 
                                  new Vector2((-a) * threshold, (0) * threshold), 
                                  new Vector2((-b) * threshold, (b) * h) };
            coll.points = Points;
        }
        else
        {
            EdgeCollider2D coll = GetComponent<EdgeCollider2D>();
            Vector2[] Points = { new Vector2((-b) * threshold, (b) * h), new Vector2((b) * threshold, (b) * h) };
            coll.points = Points;
        }
       
	}
}
