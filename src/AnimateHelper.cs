/*
 * Static coroutines that ease a UI object's local position, a transform's local scale, or an Image
 * colour from a start value to a target, for a caller to run with StartCoroutine. Each one
 * advances its own timer by Time.smoothDeltaTime times speed every frame and feeds it to
 * Mathf.SmoothStep per component. Each stops once the timer passes 1 or the object is destroyed,
 * then snaps to the target. The methods share no state.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AnimateHelper
{
	/// <summary>
	/// The start is taken from moveFrom, not the current position, so a call made mid-move first
	/// jumps to moveFrom. At speed 1 the move lasts about one second; at speed 2, about half a
	/// second.
	/// </summary>
	public static IEnumerator SmoothStepGameObjectPosition(GameObject objToMove, Vector3 moveFrom, Vector3 moveTo, float speed = 1.0f) {
		if (objToMove.GetComponent<RectTransform> () == null) {
			throw new System.ArgumentException ("<color=red>GameObject must have a RectTransform Component</color>");
		}
		float timer = 0.0f;
		RectTransform rtrans = objToMove.GetComponent<RectTransform>();
		Vector3 startPos = moveFrom;
		// If the object is already within 0.1 of the target on x and y, the loop is skipped and
		// only the final snap runs; z is not part of this check.
		bool isInPosition = (Mathf.Abs(rtrans.localPosition.x - moveTo.x) < 0.1f && Mathf.Abs(rtrans.localPosition.y - moveTo.y ) < 0.1f);
		while (!isInPosition && objToMove != null) {
			timer += Time.smoothDeltaTime * speed;
			// z keeps its current value while easing; only the final assignment sets z to
			// moveTo.z.
			rtrans.localPosition = new Vector3 (Mathf.SmoothStep (startPos.x, moveTo.x, timer), Mathf.SmoothStep (startPos.y, moveTo.y, timer), rtrans.localPosition.z);
			// SmoothStep clamps its input, so a timer slightly past 1 still yields exactly the
			// target on this last frame.
			if (timer > 1) {
				isInPosition = true;
			}
			yield return null;
		}
		rtrans.localPosition = moveTo;
	}

	/// <summary>
	/// One scalar drives both axes unless onlyAnimateX or onlyAnimateY is set, and onlyAnimateX
	/// wins when both are true. Every branch writes z scale as 1. No RectTransform is required
	/// here.
	/// </summary>
	public static IEnumerator SmoothStepGameObjectScale(GameObject objectToScale, float moveFrom, float moveTo, float speed = 1.0f, bool onlyAnimateX = false, bool onlyAnimateY = false) {
		float timer = 0.0f;
		float start = moveFrom;
		// The 0.05 closeness test checks both x and y against the target, even when only one axis
		// will be animated.
		bool isNear = (Mathf.Abs(objectToScale.transform.localScale.x - moveTo) < 0.05f && Mathf.Abs(objectToScale.transform.localScale.y - moveTo ) < 0.05f);
		while (!isNear && objectToScale != null) {
			timer += Time.smoothDeltaTime * speed;
			if (onlyAnimateX) {
				if (objectToScale != null) {
					objectToScale.transform.localScale = new Vector3 (Mathf.SmoothStep (start, moveTo, timer), objectToScale.transform.localScale.y, 1);
				}
			} else if (onlyAnimateY) {
				if (objectToScale != null) {
					objectToScale.transform.localScale = new Vector3 (objectToScale.transform.localScale.x, Mathf.SmoothStep (start, moveTo, timer), 1);
				}
			} else {
				if (objectToScale != null) {
					objectToScale.transform.localScale = new Vector3 (Mathf.SmoothStep (start, moveTo, timer), Mathf.SmoothStep (start, moveTo, timer), 1);
				}
			}
			if (timer > 1) {
				isNear = true;
			}
			yield return null;
		}
		// The final snap writes the exact target to the animated axis and keeps the other axis as
		// it is.
		if (onlyAnimateX) {
			if (objectToScale != null) {
				objectToScale.transform.localScale = new Vector3 (moveTo, objectToScale.transform.localScale.y, 1);
			}
		} else if (onlyAnimateY) {
			if (objectToScale != null) {
				objectToScale.transform.localScale = new Vector3 (objectToScale.transform.localScale.x, moveTo, 1);
			}
		} else {
			if (objectToScale != null) {
				objectToScale.transform.localScale = new Vector3 (moveTo, moveTo, 1);
			}
		}
	}

	/// <summary>
	/// Requires a RectTransform and reads the Image from the same object; all four channels, alpha
	/// included, ease together.
	/// </summary>
	public static IEnumerator SmoothStepImageColour(GameObject objToMove, Color colourFrom, Color colourTo, float speed = 1.0f) {
		if (objToMove.GetComponent<RectTransform> () == null) {
			throw new System.ArgumentException ("<color=red>GameObject must have a RectTransform Component</color>");
		}
		float timer = 0.0f;
		RectTransform rtrans = objToMove.GetComponent<RectTransform>();
		Color startColour = colourFrom;
		// The animation is skipped only when every channel is within 0.1 of its target.
		bool isInPosition = (Mathf.Abs(rtrans.GetComponent<Image>().color.r - colourTo.r) < 0.1f && Mathf.Abs(rtrans.GetComponent<Image>().color.g - colourTo.g ) < 0.1f && Mathf.Abs(rtrans.GetComponent<Image>().color.b - colourTo.b ) < 0.1f && Mathf.Abs(rtrans.GetComponent<Image>().color.a - colourTo.a ) < 0.1f);
		while (!isInPosition && objToMove != null) {
			timer += Time.smoothDeltaTime * speed;
			rtrans.GetComponent<Image>().color = new Color(Mathf.SmoothStep (startColour.r, colourTo.r, timer), Mathf.SmoothStep (startColour.g, colourTo.g, timer), Mathf.SmoothStep (startColour.b, colourTo.b, timer), Mathf.SmoothStep (startColour.a, colourTo.a, timer));
			if (timer > 1) {
				isInPosition = true;
			}
			yield return null;
		}
		rtrans.GetComponent<Image> ().color = colourTo;
	}
} 
