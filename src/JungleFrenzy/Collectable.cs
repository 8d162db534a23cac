/*
 * Gives a pickup its type and value and plays its collection animation. Pickup hands out both
 * values through out parameters and resets the timer. StartAnim turns off the collider and eases
 * position and scale towards their targets, with time passing only while the GameManager on the
 * main camera is not paused. The object is deactivated at the end, unless it was deactivated
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace JungleFrenzy
{
	public class Collectable : MonoBehaviour
	{
		/// <summary>
		/// Both default to -1 until they are set.
		/// </summary>
		public int		pickupType = -1;
		public int		value = -1;

		float			currentTimer;

		public void Pickup(out int _pickupType, out int _value)
		{
			_pickupType = pickupType;
			_value = value;

			currentTimer = 0;

			gameObject.SetActive(true);
		}

		public void StopIdleAnim(int animFrame = -1)
		{
			MonsterWobble wobble = GetComponent<MonsterWobble>();

			if (wobble != null)
			{
				wobble.enabled = false;

				RectTransform rTrans = GetComponent<RectTransform>();
				rTrans.localEulerAngles = Vector3.zero;
			}

			SpriteAnim anim = GetComponent<SpriteAnim>();

			if (anim != null)
			{
				anim.paused = true;

				// A frame of -1 keeps whatever sprite is currently shown.
				if (animFrame != -1)
				{
					GetComponent<Image>().sprite = anim.defaultSprites[animFrame];	
				}
			}

		}

		public void StartAnim(Vector3 endPos, Vector3 endScale, float time = 0.5f)
		{
			GetComponent<Collider2D>().enabled = false;

			StartCoroutine(Animate(GetComponent<RectTransform>().position,
				endPos, GetComponent<RectTransform>().localScale, endScale, time));
		}

		IEnumerator Animate(Vector3 startPos, Vector3 endPos, Vector3 startScale, Vector3 endScale, float time)
		{
			float percent = 0;

			currentTimer = 0;

			while (percent < 1.0f)
			{
				if (!Camera.main.GetComponent<GameManager>().paused)
				{
					currentTimer += Time.deltaTime;
				}

				// For example, with time 0.5 and 0.25 elapsed, SmoothStep gives 0.5. The loop ends
				// once elapsed time reaches time.
				percent = Mathf.SmoothStep(0, 1, currentTimer / time);

				Vector3 newPos = Vector3.Lerp(startPos, endPos, percent);
				GetComponent<RectTransform>().position = newPos;

				Vector3 newScale = Vector3.Lerp(startScale, endScale, percent);
				GetComponent<RectTransform>().localScale = newScale;

				yield return null;

				// An object deactivated mid-flight exits without running the final
				// SetActive(false).
				if (!gameObject.activeInHierarchy)
				{
					yield break;
				}
			}

			gameObject.SetActive(false);
		}
	}

}
