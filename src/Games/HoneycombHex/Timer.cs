namespace Games.HoneycombHex
{
	using UnityEngine;

	/// <summary>
	/// A countdown bar made of an icon, a left cap, a stretched middle and a right cap. currentTime
	/// is the share of time left, held between 0 and 1.
	/// </summary>
	public class Timer : MonoBehaviour
	{
		public float timerIconDistance;
		public float timerLength;
		public float currentTime;
		
		public Sprite iconSprite;

		public Color color;

		public Vector3 defaultPosition;
		public Vector3 requiredPosition;

		public HoneycombHexGameManager manager;

		private float totalTime;

		public enum Type
		{
			Mono,
			SloMo,
			RockOn,
			Freeze,
		}
		
		public Type type;

		private bool countdownOn;

		private void Awake()
		{
			// find manager object
			manager = Camera.main.GetComponent<HoneycombHexGameManager>();
		}

		void Start()
		{
			transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = iconSprite;
			transform.Find("LeftEnd").GetComponent<SpriteRenderer>().color = color;
			transform.Find("Middle").GetComponent<SpriteRenderer>().color = color;
			transform.Find("RightEnd").GetComponent<SpriteRenderer>().color = color;
		}

		void Update()
		{
			// move the timer into place
			float timerSpeed = 20.0f;

			if (transform.position != requiredPosition)
			{
				Vector3 movement;

				float distance = (requiredPosition - transform.position).magnitude;

				if (distance > 0.0f)
				{
					// Steps toward the target at 20 units per second, snapping onto it when a step
					// would overshoot.
					movement = timerSpeed * Time.deltaTime * (requiredPosition - transform.position).normalized;

					if (distance > movement.magnitude)
					{
						transform.position += movement;
					}
					else
					{
						transform.position = requiredPosition;
					}
				}
			}

			if (countdownOn)
			{
				// Each second removes 1/totalTime of the bar, e.g. with totalTime 4, a 0.5 s frame
				// takes 0.125.
				if (currentTime > 0.0f)
				{
					// Dividing by totalTime keeps the remaining time normalized
					currentTime -= Time.deltaTime / totalTime;
				}

				// The manager is told before the bar is destroyed. A paused countdown never
				// reaches this.
				if (currentTime <= 0.0f)
				{
					manager.RemoveTimer(this);
					
					// destroy object
					Destroy(this.gameObject);
				}
			}

			// StartCountdown stores totalTime itself, so any value above 1 becomes a full bar
			// here.
			if (currentTime > 1.0f)
			{
				// Normalized time cannot be more than 1
				currentTime = 1.0f;
			}

			if (currentTime <= 0.0f)
			{
				currentTime = 0.0f;

				// not enough time left -- de-active rendering
				transform.Find("LeftEnd").GetComponent<Renderer>().enabled = false;
				transform.Find("Middle").GetComponent<Renderer>().enabled = false;
				transform.Find("RightEnd").GetComponent<Renderer>().enabled = false;
			}
			else
			{
				// re-activate rendering
				transform.Find("LeftEnd").GetComponent<Renderer>().enabled = true;
				transform.Find("Middle").GetComponent<Renderer>().enabled = true;
				transform.Find("RightEnd").GetComponent<Renderer>().enabled = true;
			}

			transform.Find("LeftEnd").transform.localPosition = new Vector3(timerIconDistance, 0, 0);
			// The middle is scaled to timerLength × fraction and centred at half that width past a
			// 0.5 offset. E.g. length 4 at 0.5 gives width 2, centre at distance + 1.5, and the
			// right end at distance + 3.
			transform.Find("Middle").transform.localPosition = new Vector3(timerIconDistance + 0.5f + timerLength * currentTime / 2.0f, 0, 0);
			transform.Find("Middle").transform.localScale = new Vector3(timerLength * currentTime, 1, 1);
			transform.Find("RightEnd").transform.localPosition = new Vector3(timerIconDistance + 1.0f + timerLength * currentTime, 0, 0);
		}

		/// <summary>
		/// Initialize the specified timer.
		/// </summary>
		/// <param name="color">Color.</param>
		/// <param name="iconSprite">Icon sprite.</param>
		public void Initialize(Color color, Sprite iconSprite)
		{
			// Lowers alpha by 0.3, so bars draw partly see-through.
			this.color = color + new Color(0, 0, 0, -0.3f);
			this.iconSprite = iconSprite;
		}

		/// <summary>
		/// Start countdown
		/// Takes in the total time it takes for the countdown
		/// </summary>
		/// <param name="totalTime">Total time.</param>
		public void StartCountdown(float totalTime)
		{
			this.totalTime = totalTime;
			this.currentTime = totalTime;
			countdownOn = true;
		}

		/// <summary>
		/// Pause the countdown
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		public void PauseCountDown(bool pause)
		{
			countdownOn = !pause;
		}

		public void SetCountDown(float value)
		{
			// Takes seconds and turns them into the same fraction, so zero empties the bar at
			// once.
			currentTime = value / totalTime;
		}
	}
}
