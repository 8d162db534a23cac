/*
 * Floating score popup: after Initialize sets its position, colour and value, it rises 30 units
 * over one second, fades during the second half and then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Games.HoneycombHex
{
	public class LocalScore : MonoBehaviour
	{
		private Text textComponent;
		private float delay = 1;
		private float progress;
		private float length = 30;

		public void Initialize(Vector2 position, Color color, int score)
		{
			transform.localPosition = position;
			textComponent.text = score.ToString();
			textComponent.color = color;
		}

		public void Awake()
		{
			textComponent = GetComponent<Text>();
		}


		void Update()
		{
			float offset = Time.deltaTime / delay;
			progress += offset;
			if (progress < 1)
			{
				transform.localPosition += (Vector3)Vector2.up * offset * length;
				if (progress > 0.5f)
				{
					// Alpha drops by twice the step after the halfway point, so it reaches about
					// zero as progress reaches 1.
					textComponent.color -= new Color(0, 0, 0, offset * 2);
				}
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
