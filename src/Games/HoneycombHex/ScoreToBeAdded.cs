/*
 * Animated score label that eases from its starting position and height to a target over delay
 * seconds, then adds its score to the manager's shown total, plays the points sound and destroys
 * itself. Awake captures the start values and resets pointAddStep, and Initialize then supplies
 * the target and duration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.HoneycombHex
{
	public class ScoreToBeAdded : MonoBehaviour
	{
		private Text textComponent;
		private HoneycombHexGameManager manager;

		private float delay;
		private float originalHeight;
		private Vector2 originalPosition;
		private float progress;
		private int score;
		private float targetHeight;
		private Vector2 targetPosition;

		public void Initialize(Vector2 targetPosition, float targetHeight, int score, float delay)
		{
			this.targetPosition = targetPosition;
			textComponent.text = score.ToString();
			this.targetHeight = targetHeight;
			this.delay = delay;
			this.score = score;
		}


		public void Awake()
		{
			manager = Camera.main.GetComponent<HoneycombHexGameManager>();
			originalPosition = transform.localPosition;
			textComponent = GetComponent<Text>();
			originalHeight = textComponent.rectTransform.rect.height;
			manager.pointAddStep = 0;
		}

		private void Update()
		{
			float offset = Time.deltaTime / delay;
			progress += offset;
			if (progress < 1)
			{
				// Squaring progress eases in: at progress 0.5 the label has covered only a quarter
				// of the way.
				transform.localPosition = Vector2.Lerp(originalPosition, targetPosition, Mathf.Pow(progress, 2));
				textComponent.rectTransform.sizeDelta = new Vector2(160, Mathf.Lerp(originalHeight, targetHeight, Mathf.Pow(progress, 2)));
				// The threshold is 1.5 minus the current alpha, so fading starts after progress
				// 0.5 and each fade step raises the threshold; alpha ends up tracking about 1.5
				// minus progress, near 0.5 on arrival.
				if (progress > 1 - textComponent.color.a + 0.5f)
				{
					textComponent.color -= new Color(0, 0, 0, offset * 2);
				}
			}
			else
			{
				manager.AddToShownScore(score);
				manager.PlayPointsAddSound();
				Destroy(gameObject);
			}
		}
	}
}
