/*
 * Slowly pulses the object's scale, alternating between growing by a random amount in
 * minScale..maxScale and shrinking back to its starting scale, each leg eased with SmoothStep over
 * a random 10 to 15 seconds.
 */
using UnityEngine;

public class InsAndOutsPathAnimator : MonoBehaviour {

    float timer;
    Vector3 initialScale;
    Vector3 startScale, targetScale;
    float direction = 1;
    public float minDuration = 10;
    public float maxDuration = 15;
    public float minScale = 0.05f;
    public float maxScale = 0.1125f;
    float duration = 5;
    

	void Start () {
	    timer = 0;
        initialScale = transform.localScale;
        // Set to 0 so SetNewZoomTarget flips it to 1 and the first leg grows.
        direction = 0;
        SetNewZoomTarget();
	}
	

    void SetNewZoomTarget(){
        direction = 1-direction;
        timer = Time.time;
        duration = Random.Range(minDuration, maxDuration);
        float scale = direction * Random.Range(minScale, maxScale);
        startScale = transform.localScale;
        targetScale = new Vector3(initialScale.x + scale, initialScale.y + scale, initialScale.z + scale);
    }


	void Update () {
        float progress = (Time.time-timer)/duration;

	    Vector3 cur = Vector3.Lerp(startScale, targetScale, Mathf.SmoothStep(0, 1, progress));

        transform.localScale = cur;

        if(progress > 1){
            SetNewZoomTarget();
        }
	}
}
