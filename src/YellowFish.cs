/*
 * Animates a background fish from a sprite sheet. It chooses a random idle or swim action every 3
 * to 10 seconds, steps animation frames at a fixed rate, and, while swimming, moves sideways and
 * turns around at the screen edges. The game manager shows or hides it and pauses it through Show
 * and Pause. A click picks a new action.
 */
using UnityEngine;

public class YellowFish : MonoBehaviour {

	public float fps = 6f;
	public float swimSpeed = 1f;
	private float frameTimer = 0.0f;
    private bool visible = true;

    public enum ActionState
    {
        idleLeft,
        idleRight,
        swimLeft,
        swimRight
    }
    public ActionState state = ActionState.idleLeft;

    /// <summary>
    /// Static, so every fish shares one copy of the sheet, and only the first fish to start loads
    /// it.
    /// </summary>
    private static Sprite[] sprite;
    private SpriteRenderer rend;
    
    private float actionTimer;
    private float actionClock;

    /// <summary>
    /// Each array lists six sprite-sheet indices for one action.
    /// </summary>
    private int[] idleRightFrames = { 0, 1, 2, 3, 4, 5};
	private int[] idleLeftFrames = { 6, 7, 8, 9, 10, 11};
	private int[] swimRightFrames = { 12, 13, 14, 15, 16, 17 };
	private int[] swimLeftFrames = { 18, 19, 20, 21, 22, 23 };
	private int frameIndex = 0;
	private bool fishPaused = false;

	// Use this for initialization
	private void Start () 
	{
		if (sprite == null)
		{
			sprite = Resources.LoadAll <Sprite>("Games/Brain-Pairs/Sprites/fish-spritesheet");
		}

		rend = GetComponent<SpriteRenderer> ();
	}

	private void AdvanceFrame()
	{
		if (rend == null)
		{
			rend = GetComponent<SpriteRenderer> ();
		}

		// frameIndex carries over when the action changes, and each case wraps it back to 0 when
		// it passes that action's frames.
		frameIndex ++;

		switch (state)
		{
		    case ActionState.idleLeft:
			    if (frameIndex >= idleLeftFrames.Length)
			    {
				    frameIndex = 0;
			    }

			    rend.sprite = sprite [idleLeftFrames [frameIndex]];
			    break;
		    case ActionState.idleRight:
			    if (frameIndex >= idleRightFrames.Length)
			    {
				    frameIndex = 0;
			    }

			    rend.sprite = sprite [idleRightFrames [frameIndex]];
			    break;
		    case ActionState.swimLeft:
			    if (frameIndex >= swimLeftFrames.Length)
			    {
				    frameIndex = 0;
			    }

			    rend.sprite = sprite [swimLeftFrames [frameIndex]];
			    break;
		    case ActionState.swimRight:
			    if (frameIndex >= swimRightFrames.Length)
			    {
				    frameIndex = 0;
			    }

			    rend.sprite = sprite [swimRightFrames [frameIndex]];
			    break;
		}
	}

    private void PickNewAction()
    {
        // Integer Range excludes its upper bound, so each of the four actions can be picked.
        state = (ActionState)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(ActionState)).Length);
        actionClock = 0.0f;
        actionTimer = UnityEngine.Random.Range(3f, 10f);
    }

	// Update is called once per frame
	private void Update()
	{
        if (fishPaused)
		{
			return;
		}

		frameTimer += Time.deltaTime;
        actionClock += Time.deltaTime;
        // Once the random duration runs out, a new action and duration are picked.
        if (actionClock > actionTimer)
        {
            PickNewAction();
        }

		// At the default 6 fps, the frame changes about every 0.167 seconds, and the timer resets
		// rather than carrying over the extra time.
		if (frameTimer > 1f / fps)
		{
			frameTimer = 0f;
			AdvanceFrame ();
		}

		Vector3 pos = transform.position;
		//movement
		if (state == ActionState.swimRight) 
		{
			pos.x += ((swimSpeed * Time.deltaTime));

			// Leaving the right edge of the viewport turns the fish left, and the left-edge check
			// below turns it right.
			if (Camera.main.WorldToViewportPoint (pos).x > 1.0f) 
			{
				state = ActionState.swimLeft;
			}
		}

		if (state == ActionState.swimLeft) 
		{
			pos.x -= ((swimSpeed * Time.deltaTime));

			if (Camera.main.WorldToViewportPoint (pos).x < 0.0f) 
			{
				state = ActionState.swimRight;
			}
		}
		
		transform.position = pos;
	}

	public void OnMouseDown()
	{
		if (fishPaused == false)
		{
			PickNewAction();
		}
	}

	public void Pause(bool pause)
	{
		fishPaused = pause;
	}

    public void Show(bool show)
    {
        // Show can be called before this component's Start runs, so the renderer is fetched here
        // when still missing.
        if (rend == null)
        {
            rend = GetComponent<SpriteRenderer>();
        }

        visible = show;
        rend.enabled = visible;
    }
}
