/*
 * Drives one floating bubble. Once Activate places and sizes it, each frame it rises at a speed
 * tied to its size and drifts sideways in a direction re-rolled every 2 to 4 seconds. Its x and y
 * scale also squash on a sine wave. When it passes the top of the camera view, its manager removes
 * it, or it destroys itself if no manager is set.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
	/// <summary>
	/// Shared by all bubbles and filled once, by the first instance to run Awake.
	/// </summary>
	private static AudioClip[] bubbleSounds;

	private Vector3 viewportPoint;
	private Vector3 startSize;

	private float moveSpeed = 1.5f;
	private float yScaleFactor = 0.125f;
	private float direction = 0.1f;
	private float directionTimer;
	private float directionClock;
	private float scaleTimer; 

	public bool clicked;

	private bool paused = true;
	public Games.BlockPairs.GameManager manager;

	private bool started = false;

	private MeshRenderer rend;

	void Awake()
	{
		// Awake clears manager, so SetManager must be called after instantiation for Kill to route
		// through it.
		manager = null;

		if (bubbleSounds == null)
		{
			bubbleSounds = new AudioClip[4];
			for (int i = 0; i < 4; ++i)
			{
				bubbleSounds[i] = Resources.Load ("Audio/GamesShared/Bubble" + (i+1)) as AudioClip;
			}
		}
		rend = GetComponent < MeshRenderer >();
	}

	public void SetManager(Games.BlockPairs.GameManager m) {
		manager = m;
	}

	public void Activate(float size, Vector3 position, bool sound = true)
	{
		viewportPoint = Camera.main.WorldToViewportPoint(position);
		startSize = new Vector3(size, size, size);
		transform.localScale = startSize;
		// Speed is 1.5 units per second per unit of size, e.g. size 2 rises at 3.
		moveSpeed = size * 1.5f;
		transform.position = position;
		direction = Random.Range(-0.25f, 0.25f);
		started = true;
		paused = false;

		if (sound)
		{
			PlayBubbleSound();
		}

		// A random start point in the sine cycle keeps bubbles spawned together from pulsing in
		// step.
		scaleTimer = Random.Range(0.0f, Time.time);
	}

	public void Show(bool show)
	{
		rend.enabled = show;
	}

	public void Pause(bool pause)
	{
		paused = pause;
	}

  // Update is called once per frame
  void Update()
  {
		if (!started || paused)
      return;

		directionClock += Time.deltaTime;
		scaleTimer += Time.deltaTime;

		// directionTimer starts at 0, so the first active frame already picks a new direction.
		if (directionClock > directionTimer)
		{
			directionClock = 0.0f;
			directionTimer = Random.Range(2.0f, 4.0f);
			direction = Random.Range(-0.25f, 0.25f);
		}

		Vector3 nextPosition = new Vector3( 
			transform.position.x + (direction * Time.deltaTime),
      		transform.position.y + (moveSpeed * Time.deltaTime),
			transform.position.z );
		viewportPoint = Camera.main.WorldToViewportPoint(nextPosition);

		// Kill does not end this frame, so the position and scale below are still applied.
		if (viewportPoint.y > 1.0f)
			Kill();

		transform.position = nextPosition;

		// x and y shrink by up to 0.125 below the start size while z stays; size 1 with sin at ±1
		// gives 0.875.
		float scaleY = startSize.y - Mathf.Abs(Mathf.Sin(scaleTimer) * yScaleFactor);

		Vector3 newSize = new Vector3(scaleY, scaleY, startSize.z);
		transform.localScale = newSize;
  }

	private void Kill()
	{
		if (manager != null)
			manager.DestroyBubble(this);
		else
			Destroy(this.gameObject);
	}

	public void PlayBubbleSound()
	{
		if (bubbleSounds == null)
		{
			Debug.LogWarning("bubblesounds are null");
		}

    // The last argument maps viewport x from 0..1 onto -1..1, so a bubble at screen centre gives
    // 0.
    SoundManager.Instance.PlaySFX(bubbleSounds[Random.Range ( 0, bubbleSounds.Length)], 1.0f, Random.Range ( 0.25f, 0.5f), -1.0f + (2.0f * this.viewportPoint.x));
	}

  public void OnBecameVisible()
  {
  }

  public void OnMouseDown()
  {
    Debug.Log("Clicked Bubble");
    clicked = true;
    PlayBubbleSound();
  }
}
