/*
 * Rocks an object back and forth about its z axis by a small angle around its starting rotation.
 * Update moves a running offset by rotSpeed per frame, not per second, and reverses direction once
 * the offset passes rotMax. For UI objects, Start also schedules a coroutine that moves the pivot
 * to the centre, so the wobble turns about the middle of the rect.
 */
using UnityEngine;
using System.Collections;

public class MonsterWobble : MonoBehaviour {

	public float rotSpeed = 0.05f;
	public float rotMax = 2f;
	float currentRot;

	RectTransform rectTransform;
	Vector3 startRot;

    bool clockwise = true;

	// Use this for initialization
	void Start () {
		rectTransform = this.GetComponent<RectTransform>();
        currentRot = 0f;

        if (rectTransform != null)
        {
            startRot = rectTransform.localEulerAngles;

            // Moving the pivot is delayed by this coroutine; until it runs, the wobble turns about
            // the original pivot.
            StartCoroutine(SetPivotToCenter());
        }
        else
        {
            startRot = this.transform.localEulerAngles;
        }
    }

    IEnumerator SetPivotToCenter()
    {
        yield return new WaitForSeconds(0.1f);
        // Shifting the pivot from 0 to 0.5 on a rect 100 wide gives an offset of 50; adding it to
        // the position keeps the rect where it was.
        float xOffset = rectTransform.rect.width * (0.5f - rectTransform.pivot.x); // Horizontal offset
        float yOffset = rectTransform.rect.height * (0.5f - rectTransform.pivot.y); // Vertical offset

        // Set the pivot to the center
        rectTransform.pivot = new Vector2(0.5f, 0.5f);

        // Adjust the position to compensate for the pivot change
        Vector3 newPos = rectTransform.localPosition;
        newPos.x += xOffset;
        newPos.y += yOffset;
        rectTransform.localPosition = newPos;
    }

    // Update is called once per frame
    void Update () {
        if (clockwise) currentRot += rotSpeed;
        else currentRot -= rotSpeed;
        // The clamp leaves 0.1 degrees past rotMax, so the offset can go just over the limit and
        // the next check flips direction; with rotSpeed 0.05 and rotMax 2, it climbs from 0 to
        // 2.05 in 41 frames, then turns back.
        currentRot = Mathf.Clamp(currentRot, -rotMax - 0.1f, rotMax + 0.1f);
        if (Mathf.Abs(currentRot) > rotMax) clockwise = !clockwise;
		Vector3 newRot = new Vector3(startRot.x, startRot.y, startRot.z + currentRot);

        if (rectTransform != null)
        {
            rectTransform.localEulerAngles = newRot;
        }
        else
        {
            this.transform.localEulerAngles = newRot;
        }
    }

    public void SetStartClockwise(bool _clockwise)
    {
        clockwise = _clockwise;
    }
}
