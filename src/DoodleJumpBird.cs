/*
 * Drives one bird sprite. Once Setup has supplied the game, direction and speed, each unpaused
 * frame of a started game slides the bird sideways, steps a looping sprite animation at a fixed
 * rate, and removes the bird once it is far enough below the player. The sprite frames live in a
 * static array that every bird shares, loaded by the first Start that finds it empty. Start falls
 * back to the main camera's game component only when Setup left the reference null and the utility
 * check returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoodleJumpBird : MonoBehaviour
{
    private static Sprite[] birdSpriteSheet;

    private DoodleJumpGame gameManager;

    private float frameTimer;

    private float speed;

    private int frameCount;
    private int birdDirection;

    /// <summary>
    /// Animation rate. At 24, a frame advances once the timer passes 1/24 ≈ 0.042 s.
    /// </summary>
    private int fps = 24;

    public void Setup(int direction, DoodleJumpGame game, Transform backgroundTransform, float setSpeed)
    {
        gameManager = game;
        birdDirection = direction;
        speed = setSpeed;
    }

    private void Start()
    {
        if (birdSpriteSheet == null)
        {
            birdSpriteSheet = Resources.LoadAll<Sprite>("Games/MountBounce/Textures & Materials/birdSpriteSheet");
        }

        if (gameManager == null)
        {
            if (!SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
            {
                gameManager = Camera.main.GetComponent<DoodleJumpGame>();
            }
        }
    }

    private void Update()
    {
        if (gameManager != null && !gameManager.paused && gameManager.started)
        {
            // A direction of 1 moves right at speed units per second with normal scale. A
            // direction of -1 moves left and mirrors the image through a negative x scale. Any
            // other value leaves the bird in place, though it still animates.
            if (birdDirection == 1)
            {
                transform.localPosition = new Vector3(transform.localPosition.x + Time.smoothDeltaTime
                    * speed, transform.localPosition.y, transform.localPosition.z);
                transform.localScale = Vector3.one;
            }
            else if (birdDirection == -1)
            {
                transform.localPosition = new Vector3(transform.localPosition.x - Time.smoothDeltaTime
                    * speed, transform.localPosition.y, transform.localPosition.z);
                transform.localScale = new Vector3(-1, 1, 1);
            }

            frameTimer += Time.deltaTime;

            if (frameTimer > 1f / fps)
            {
                // The timer resets to zero rather than subtracting the interval, so leftover time
                // is dropped and at most one frame advances per Update.
                frameTimer = 0;
                AdvanceFrame();
            }

            // This compares world-space y. The game is told to drop the bird, and the bird is
            // destroyed, once it is more than 600 units below the player.
            if (transform.position.y < gameManager.player.transform.position.y)
            {
                if (gameManager.player.transform.position.y - transform.position.y > 600)
                {
                    gameManager.RemoveBird(transform);
                    Destroy(gameObject);
                }
            }
        }
    }

    private void AdvanceFrame()
    {
        if (birdSpriteSheet != null)
        {
            // Wraps the index. With 8 sprites it runs 1 to 7, then back to 0. Because frameCount
            // starts at 0, the first advance shows sprite 1.
            if (frameCount == birdSpriteSheet.Length - 1)
            {
                frameCount = 0;
            }
            else
            {
                frameCount = frameCount + 1;
            }

            GetComponent<Image>().sprite = birdSpriteSheet[frameCount];
        }
    }
}
