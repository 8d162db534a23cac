/*
 * Drives the player cube of a grid game: keyboard input, or optionally a screen touch, picks a
 * roll left or right, and Update animates that roll one frame at a time. Each roll moves the cube
 * by one 0.75-unit grid step. TypeOfMovementCheck chooses the kind of roll by looking for
 * neighbouring cubes from the game manager's in-play stage cube list: straight up, up then across,
 * straight down, across then down, or plain across. The leftTriggered/rightTriggered flags,
 * moveTimer, moving and the captured start positions form one shared roll state, which is cleared
 * only when a roll finishes. Trigger contacts handle death, stage completion, pickups and a
 * one-time wall sound. A coroutine turns a scared face back to happy after two seconds of unpaused
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertGamePlayer : MonoBehaviour
{
    /// <summary>
    /// Central source of game state for this player: pause and start flags, roll duration,
    /// world-to-grid index conversion, stage cubes, sounds, score and particles.
    /// </summary>
    public DesertGame gameManager;

    public Sprite happySprite;
    public Sprite unhappySprite;
    public Sprite scaredSprite;

    /// <summary>
    /// Set only through SetDeath and cleared by ResetPlayer; ScaredTransitionBack reads it to stop
    /// waiting. It is separate from state, which DeathTriggeredState sets and which blocks input.
    /// </summary>
    public bool dead;

    /// <summary>
    /// Child transform named "Face", looked up in Start; facePosition holds its resting local
    /// position, the base for the scared shake and for HappyFace.
    /// </summary>
    private Transform face;

    /// <summary>
    /// True from the first animated frame of a roll until the frame it completes; while true,
    /// DesktopMovementCheck and MobileMovementCheck ignore input.
    /// </summary>
    private bool moving;

    /// <summary>
    /// TypeOfMovementCheck sets at most one of these four flags; if none is set, Update performs a
    /// plain sideways roll.
    /// </summary>
    private bool needToGoUpButNotOver;
    private bool needToGoUpAndOver;

    private bool needToGoDownButNotOver;
    private bool needToGoDownAndOver;

    /// <summary>
    /// Either flag being true means a roll is in progress; leftTriggered also chooses the -1 sign
    /// for sideways offsets, otherwise +1.
    /// </summary>
    private bool leftTriggered;
    private bool rightTriggered;

    /// <summary>
    /// Accumulates Time.smoothDeltaTime from 0 up to GetPlayerRotateTime; a roll ends on the first
    /// frame it is no longer below that limit.
    /// </summary>
    private float moveTimer;

    /// <summary>
    /// Captured on the first frame of a roll; the second vector is captured at the midpoint of
    /// two-phase rolls, with Vector3.zero marking it as not yet captured.
    /// </summary>
    private Vector3 startingPositionForMove = Vector3.zero;
    private Vector3 startingPositionForMove2nd = Vector3.zero;

    private Vector3 facePosition;

    /// <summary>
    /// OnTriggerEnter fires death only when this equals exactly 1, so only the first bad-cube
    /// contact after a reset triggers DeathTriggered.
    /// </summary>
    private int badCubeCollisionCount;

    private PlayerState state;

    private FaceState faceState;

    public enum FaceState
    {
        Happy,
        Unhappy,
        Scared
    }

    public enum PlayerState
    {
        Alive,
        Dead
    }

    /// <summary>
    /// Caches the face and its rest position; the face methods and the shake in Update depend on
    /// both.
    /// </summary>
    private void Start()
    {
        face = transform.Find("Face");
        facePosition = face.localPosition;
    }

    /// <summary>
    /// Returns the player to a live, happy, unrotated state with no roll pending. It also
    /// re-enables the BoxCollider that OnTriggerEnter disables on death.
    /// </summary>
    public void ResetPlayer()
    {
        dead = false;
        state = PlayerState.Alive;
        leftTriggered = false;
        rightTriggered = false;

        // Stops a pending scared-to-happy coroutine so it cannot change the face after the reset.
        if (scaredFaceChangeCo != null)
        {
            StopCoroutine(scaredFaceChangeCo);
            scaredFaceChangeCo = null;
        }

        HappyFace();

        moveTimer = 0f;
        badCubeCollisionCount = 0;

        transform.localEulerAngles = Vector3.zero;
        startingPositionForMove = Vector3.zero;
        startingPositionForMove2nd = Vector3.zero;
        transform.GetComponent<BoxCollider>().enabled = true;
    }

    private void Update()
    {
        // If the game is not paused (which is checked via the Desert Game class), let the player move around
        if (!gameManager.paused)
        {
            // Shakes the face by adding a fresh random 0–0.03 offset to the rest position each
            // frame; because the offset is not accumulated, the face stays near its rest spot.
            if (faceState == FaceState.Scared)
            {
                face.localPosition = facePosition
                                     + new Vector3(Random.Range(0f, .03f), Random.Range(0f, .03f), 0f);
            }
            
            // Input is read only after the game has started and while the local x scale is
            // approximately 0.75. The check runs before the roll block, so a roll requested this
            // frame begins animating in the same frame.
            if (gameManager.started &&
                Mathf.Approximately(transform.localScale.x, .75f))
            {
                DesktopMovementCheck();
            }

            // Roll animation. Each branch fills the whole GetPlayerRotateTime and ends by snapping
            // to an exact grid position, because the neighbour checks compare positions with
            // Mathf.Approximately. Mathf.SmoothStep clamps its fraction to 0–1.
            if (leftTriggered || rightTriggered)
            {
                // Straight climb of one cell: rises 0.75 while spinning 0 to 362 degrees about x.
                // Example with a rotate time of 0.5: at moveTimer 0.25 the fraction is 0.5, so y
                // is start + 0.375 and the angle is 181.
                if (needToGoUpButNotOver)
                {
                    if (moveTimer < gameManager.GetPlayerRotateTime())
                    {
                        if (!moving)
                        {
                            startingPositionForMove = transform.position;
                            moving = true;
                        }

                        moveTimer += Time.smoothDeltaTime;

                        transform.localEulerAngles = new Vector3
                            (Mathf.SmoothStep(0f, 362f, moveTimer * (1f / gameManager.GetPlayerRotateTime())), 0f, 0f);

                        transform.position = new Vector3
                        (startingPositionForMove.x,
                            Mathf.SmoothStep(startingPositionForMove.y, startingPositionForMove.y + 0.75f,
                                moveTimer * (1f / gameManager.GetPlayerRotateTime())),
                            2f);
                    }
                    else
                    {
                        // Snaps to exactly one cell above the start, reports the new grid indices
                        // to the debug text, clears the roll state and resets rotation so the
                        // 362-degree spin leaves no tilt.
                        transform.position = new Vector3(startingPositionForMove.x,
                            startingPositionForMove.y + 0.75f, 2f);

                        gameManager.debugSystem.SetCurrentPositionText(
                            gameManager.GetCoordIndexX(transform.position.x),
                            gameManager.GetCoordIndexY(transform.position.y));

                        leftTriggered = false;
                        rightTriggered = false;
                        needToGoUpButNotOver = false;
                        moving = false;

                        moveTimer = 0f;

                        transform.rotation = Quaternion.identity;
                    }
                }
                else if (needToGoUpAndOver)
                {
                    // Two-phase climb over a neighbour: the first half of the rotate time rises
                    // 0.75 with a negative x spin, then the second half moves one cell sideways.
                    if (moveTimer < gameManager.GetPlayerRotateTime() / 2f)
                    {
                        if (!moving)
                        {
                            startingPositionForMove = transform.position;
                            moving = true;
                        }

                        moveTimer += Time.smoothDeltaTime;

                        transform.localEulerAngles = new Vector3
                            (-Mathf.SmoothStep(0f, 362f,
                                moveTimer * (1f / (gameManager.GetPlayerRotateTime() / 2f))),
                                0f, 0f);

                        transform.position = new Vector3
                        (startingPositionForMove.x,
                            Mathf.SmoothStep(startingPositionForMove.y, startingPositionForMove.y + 0.75f,
                                moveTimer * (1f / (gameManager.GetPlayerRotateTime() / 2f))),
                            2f);
                    }
                    else if (moveTimer < gameManager.GetPlayerRotateTime()
                             && moveTimer > gameManager.GetPlayerRotateTime() / 2f)
                    {
                        // Runs once, at the start of phase two: snaps to the top position, clears
                        // rotation and records it as the base for the sideways half.
                        if (startingPositionForMove2nd == Vector3.zero)
                        {
                            transform.position = new Vector3(startingPositionForMove.x,
                                startingPositionForMove.y + 0.75f, 2f);
                            gameManager.debugSystem.SetCurrentPositionText(
                                gameManager.GetCoordIndexX(transform.position.x),
                                gameManager.GetCoordIndexY(transform.position.y));
                            transform.rotation = Quaternion.identity;
                            startingPositionForMove2nd = transform.position;
                        }

                        moveTimer += Time.smoothDeltaTime;
                        // The fraction here is moveTimer over the full rotate time, so during this
                        // phase it runs from about 0.5 up to 1.
                        transform.localEulerAngles = new Vector3
                            (0f, Mathf.SmoothStep(0f, 362f, moveTimer * (1f / gameManager.GetPlayerRotateTime())),
                                0f);

                        transform.position = new Vector3
                        (Mathf.SmoothStep(startingPositionForMove2nd.x,
                            startingPositionForMove2nd.x + (leftTriggered ? (-1) : 1) * 0.75f,
                            moveTimer * (1f / gameManager.GetPlayerRotateTime())),
                            startingPositionForMove2nd.y, 2f);
                    }
                    else
                    {
                        // Final snap is one cell sideways from the phase-two base. Resetting
                        // startingPositionForMove2nd to zero lets the next two-phase roll capture
                        // its base again.
                        transform.position = new Vector3(startingPositionForMove2nd.x
                                                         + (leftTriggered ? (-1) : 1) * 0.75f,
                            startingPositionForMove2nd.y, 2f);

                        gameManager.debugSystem.SetCurrentPositionText(
                            gameManager.GetCoordIndexX(transform.position.x),
                            gameManager.GetCoordIndexY(transform.position.y));

                        leftTriggered = false;
                        rightTriggered = false;
                        needToGoUpAndOver = false;
                        moving = false;

                        moveTimer = 0f;

                        transform.rotation = Quaternion.identity;
                        startingPositionForMove2nd = Vector3.zero;
                    }
                }
                else if (needToGoDownButNotOver)
                {
                    // Mirror of the straight climb: descends 0.75 with a negative x spin over the
                    // full rotate time.
                    if (moveTimer < gameManager.GetPlayerRotateTime())
                    {
                        if (!moving)
                        {
                            startingPositionForMove = transform.position;
                            moving = true;
                        }

                        moveTimer += Time.smoothDeltaTime;

                        transform.localEulerAngles = new Vector3
                            (-Mathf.SmoothStep(0f, 362f, moveTimer * (1f / gameManager.GetPlayerRotateTime())), 0f,
                                0f);

                        transform.position = new Vector3
                        (startingPositionForMove.x,
                            Mathf.SmoothStep(startingPositionForMove.y, startingPositionForMove.y - 0.75f,
                                moveTimer * (1f / gameManager.GetPlayerRotateTime())),
                            2f);
                    }
                    else
                    {
                        transform.position = new Vector3(startingPositionForMove.x,
                            startingPositionForMove.y - 0.75f, 2f);

                        gameManager.debugSystem.SetCurrentPositionText(
                            gameManager.GetCoordIndexX(transform.position.x),
                            gameManager.GetCoordIndexY(transform.position.y));

                        leftTriggered = false;
                        rightTriggered = false;
                        needToGoDownButNotOver = false;
                        moving = false;

                        moveTimer = 0f;

                        transform.rotation = Quaternion.identity;
                    }
                }
                else if (needToGoDownAndOver)
                {
                    // Two-phase descent: the first half slides one cell sideways with a y spin,
                    // then phase two drops 0.75.
                    if (moveTimer < gameManager.GetPlayerRotateTime() / 2f)
                    {
                        if (!moving)
                        {
                            startingPositionForMove = transform.position;
                            moving = true;
                        }

                        moveTimer += Time.smoothDeltaTime;
                        transform.localEulerAngles = new Vector3
                            (0f, Mathf.SmoothStep(0f, 362f, moveTimer * (1f / (gameManager.GetPlayerRotateTime() / 2f))),
                                0f);

                        transform.position = new Vector3
                        (Mathf.SmoothStep(startingPositionForMove.x,
                            startingPositionForMove.x + (leftTriggered ? (-1) : 1) * 0.75f,
                            moveTimer * (1f / (gameManager.GetPlayerRotateTime() / 2f))),
                            startingPositionForMove.y, 2f);
                    }
                    else if (moveTimer < gameManager.GetPlayerRotateTime()
                             && moveTimer > gameManager.GetPlayerRotateTime() / 2f)
                    {
                        // Runs once, at the start of phase two: snaps to the exact sideways cell,
                        // clears rotation and records the base for the drop.
                        if (startingPositionForMove2nd == Vector3.zero)
                        {
                            transform.position = new Vector3(startingPositionForMove.x
                                                             + (leftTriggered ? (-1) : 1) * 0.75f,
                                startingPositionForMove.y, 2f);

                            gameManager.debugSystem.SetCurrentPositionText(
                                gameManager.GetCoordIndexX(transform.position.x),
                                gameManager.GetCoordIndexY(transform.position.y));
                            transform.rotation = Quaternion.identity;
                            startingPositionForMove2nd = transform.position;
                        }

                        moveTimer += Time.smoothDeltaTime;

                        transform.localEulerAngles = new Vector3
                            (-Mathf.SmoothStep(0f, 362f, moveTimer * (1f / gameManager.GetPlayerRotateTime())), 0f,
                                0f);

                        transform.position = new Vector3
                        (startingPositionForMove2nd.x,
                            Mathf.SmoothStep(startingPositionForMove.y, startingPositionForMove.y - 0.75f,
                                moveTimer * (1f / (gameManager.GetPlayerRotateTime() / 2f))),
                            2f);
                    }
                    else
                    {
                        // Final snap is one cell below the phase-two base, so the cube ends
                        // diagonally down from where it started.
                        transform.position = new Vector3(startingPositionForMove2nd.x,
                            startingPositionForMove2nd.y - 0.75f, 2f);

                        gameManager.debugSystem.SetCurrentPositionText(
                            gameManager.GetCoordIndexX(transform.position.x),
                            gameManager.GetCoordIndexY(transform.position.y));

                        leftTriggered = false;
                        rightTriggered = false;
                        needToGoDownAndOver = false;
                        moving = false;

                        moveTimer = 0f;

                        transform.rotation = Quaternion.identity;
                        startingPositionForMove2nd = Vector3.zero;
                    }
                }
                else if (moveTimer < gameManager.GetPlayerRotateTime())
                {
                    if (!moving)
                    {
                        startingPositionForMove = transform.position;
                        moving = true;
                    }

                    moveTimer += Time.smoothDeltaTime;
                    transform.localEulerAngles = new Vector3
                        (0f, Mathf.SmoothStep(0f, 362f, moveTimer * (1f / gameManager.GetPlayerRotateTime())), 0f);
                    
                    transform.position = new Vector3
                    (Mathf.SmoothStep(startingPositionForMove.x,
                        startingPositionForMove.x + (leftTriggered ? (-1) : 1) * .75f,
                        moveTimer * (1f / gameManager.GetPlayerRotateTime())),
                        startingPositionForMove.y, 2f);
                }
                else
                {
                    // Snaps to exactly one cell sideways and clears the roll state, as the other
                    // branches do.
                    transform.position = new Vector3(startingPositionForMove.x
                                                     + (leftTriggered ? (-1) : 1) * .75f, startingPositionForMove.y,
                        2f);

                    gameManager.debugSystem.SetCurrentPositionText(gameManager.GetCoordIndexX(transform.position.x),
                        gameManager.GetCoordIndexY(transform.position.y));
                    
                    leftTriggered = false;
                    rightTriggered = false;
                    moving = false;
                    moveTimer = 0f;
                    transform.rotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// Opposite keys in the same pair cancel each other: A with D, or Left with Right, produces no
    /// move from that pair. Reversal mode swaps the directions. GetKey reports held keys, so
    /// holding a key starts a new roll on the frame after the previous roll finishes.
    /// </summary>
    private void DesktopMovementCheck()
    {
        if (state != PlayerState.Dead && !moving)
        {
            if (Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D)
                || Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow))
            {
                if (!gameManager.IsInReversalMode())
                {
                    MoveLeft();
                }
                else
                {
                    MoveRight();
                }
            }

            if ((Input.GetKey(KeyCode.D) && !Input.GetKey(KeyCode.A)
                 || Input.GetKey(KeyCode.RightArrow) && !Input.GetKey(KeyCode.LeftArrow)))
            {
                if (!gameManager.IsInReversalMode())
                {
                    MoveRight();
                }
                else
                {
                    MoveLeft();
                }
            }
        }
    }

    /// <summary>
    /// Uses only the first touch. The left half of the viewport (x below 0.5) means left, anything
    /// else means right, with the same reversal swap as the keyboard.
    /// </summary>
    private void MobileMovementCheck()
    {
        if (state != PlayerState.Dead && !moving && Input.touchCount > 0)
        {
            Vector2 touchVect = Input.touches[0].position;
            // Touches near the top corners of the screen are ignored for moving.
            if (!((touchVect.x < 64 &&
                   touchVect.y > Screen.height - 64) ||
                  (touchVect.x > Screen.width - 64
                   && touchVect.y > Screen.height - 64)))
            {
                if (Camera.main.ScreenToViewportPoint(new Vector3(touchVect.x, touchVect.y, 0f)).x < .5)
                {
                    if (!gameManager.IsInReversalMode())
                    {
                        MoveLeft();
                    }
                    else
                    {
                        MoveRight();
                    }
                }
                else
                {
                    if (!gameManager.IsInReversalMode())
                    {
                        MoveRight();
                    }
                    else
                    {
                        MoveLeft();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refused only at grid index X 0, Y 0. Otherwise it plays the move sound, picks the roll kind
    /// and restarts the timer; the roll itself runs in Update.
    /// </summary>
    private void MoveLeft()
    {
        if (!(gameManager.GetCoordIndexY(transform.position.y) == 0 &&
              gameManager.GetCoordIndexX(transform.position.x) == 0))
        {
            gameManager.PlayMoveSound();
            leftTriggered = true;
            TypeOfMovementCheck(true);
            moveTimer = 0f;
        }
    }

    /// <summary>
    /// Refused only at grid index X 7, Y 0, the counterpart of the MoveLeft limit.
    /// </summary>
    private void MoveRight()
    {
        if (!(gameManager.GetCoordIndexY(transform.position.y) == 0 &&
              gameManager.GetCoordIndexX(transform.position.x) == 7))
        {
            gameManager.PlayMoveSound();
            rightTriggered = true;
            TypeOfMovementCheck(false);
            moveTimer = 0f;
        }
    }

    /// <summary>
    /// The direction argument is true for a left move. All four flags are cleared first, then the
    /// first matching rule wins. If no rule matches, the flags stay false and Update performs a
    /// plain sideways roll.
    /// </summary>
    private void TypeOfMovementCheck(bool direction)
    {
        needToGoUpAndOver = false;
        needToGoUpButNotOver = false;

        needToGoDownAndOver = false;
        needToGoDownButNotOver = false;

        int index = gameManager.GetCoordIndexY(transform.position.y);

        // Across then down needs a row index above 0, and one of two cases. Either no cube is
        // beside the player on either side and none is diagonally below on either side. Or a cube
        // is directly below, with none beside or diagonally below on the travel side.
        if (index > 0 &&
            ((NoneToSide(direction) && NoneToSide(!direction) && !OneToSideAndBelow(direction) &&
              !OneToSideAndBelow(!direction))
             || (OneBelow() && NoneToSide(direction) && !OneToSideAndBelow(direction))))
        {
            needToGoDownAndOver = true;
        }
        else if (index > 0 && OneToSide(!direction) && !OneToSide(direction) && !OneBelow())
        {
            needToGoDownButNotOver = true;
        }
        else if ((index == 0 && OneToSideAndOneAbove(direction)) || (index > 0 && OneToSideAndOneAbove(direction)))
        {
            needToGoUpButNotOver = true;
        }
        else if ((index == 0 && OneToSide(direction) && !OneToSideAndOneAbove(direction)) ||
                 (index > 0 && OneToSide(direction) && !OneToSideAndOneAbove(direction)) ||
                 (index > 0 && OneToSide(direction) && OneToSide(!direction)))
        {
            needToGoUpAndOver = true;
        }
        else if (index == 0 && NoneToSide(direction))
        {
            needToGoUpAndOver = false;
            needToGoUpButNotOver = false;

            needToGoDownAndOver = false;
            needToGoDownButNotOver = false;
        }
    }

    /// <summary>
    /// True when no in-play cube sits 0.75 to the chosen side at the same height; also true for an
    /// empty cube list. OneToSide below returns the exact opposite.
    /// </summary>
    private bool NoneToSide(bool left)
    {
        bool valid = true;

        foreach (Transform child in gameManager.GetInPlayStageCubes())
        {
            if (Mathf.Approximately(child.position.x, transform.position.x + (left ? (-1) : 1) * 0.75f))
            {
                if (Mathf.Approximately(child.position.y, transform.position.y))
                {
                    valid = false;
                    break;
                }
            }
        }

        return valid;
    }

    private bool OneToSide(bool left)
    {
        bool valid = false;

        foreach (Transform child in gameManager.GetInPlayStageCubes())
        {
            if (Mathf.Approximately(child.position.x, transform.position.x + (left ? (-1) : 1) * 0.75f))
            {
                if (Mathf.Approximately(child.position.y, transform.position.y))
                {
                    valid = true;
                    break;
                }
            }
        }

        return valid;
    }

    /// <summary>
    /// True when a cube sits exactly one cell directly below the player.
    /// </summary>
    private bool OneBelow()
    {
        bool valid = false;

        foreach (Transform child in gameManager.GetInPlayStageCubes())
        {
            if (Mathf.Approximately(child.position.x, transform.position.x))
            {
                if (Mathf.Approximately(child.position.y, transform.position.y - 0.75f))
                {
                    valid = true;
                    break;
                }
            }
        }

        return valid;
    }

    /// <summary>
    /// Needs two different cubes, one beside the player and one 0.75 above that, so the loop scans
    /// the whole list instead of stopping at the first match.
    /// </summary>
    private bool OneToSideAndOneAbove(bool left)
    {
        bool valid = false;
        bool checkUp = false;
        foreach (Transform child in gameManager.GetInPlayStageCubes())
        {
            if (Mathf.Approximately(child.position.x, transform.position.x + (left ? (-1) : 1) * 0.75f))
            {
                if (Mathf.Approximately(child.position.y, transform.position.y + .75f))
                {
                    checkUp = true;
                }
                else if (Mathf.Approximately(child.position.y, transform.position.y))
                {
                    valid = true;
                }
            }
        }

        return valid && checkUp;
    }

    /// <summary>
    /// True when a cube sits one cell diagonally below on the chosen side.
    /// </summary>
    private bool OneToSideAndBelow(bool left)
    {
        bool valid = false;

        foreach (Transform child in gameManager.GetInPlayStageCubes())
        {
            if (Mathf.Approximately(child.position.x, transform.position.x + (left ? (-1) : 1) * 0.75f))
            {
                if (Mathf.Approximately(child.position.y, transform.position.y - 0.75f))
                {
                    valid = true;
                }
            }
        }

        return valid;
    }

    private void OnCollisionEnter(Collision collision)
    {
    }

    /// <summary>
    /// Each check matches a substring of the other object's name, so one contact can fire more than
    /// one branch. The death check runs last, after the counter may have changed.
    /// </summary>
    private void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.name.Contains("BadCube"))
        {
            badCubeCollisionCount++;
        }

        if (collision.transform.name.Contains("NextStageCube"))
        {
            // Skips the stage change while the stage system is already removing a stage, so a
            // stage change already under way is not started twice.
            if (!gameManager.stageSystem.IsRemovingStage())
            {
                Debug.Log("COMPLETED STAGE");
                gameManager.PlayPlayerSuccessSound();
                gameManager.stageSystem.NewStage();
            }
        }

        // Adds one point, spawns a water-drop effect at the pickup, hands it to the game manager
        // and starts the pickup's removal animation.
        if (collision.transform.name.Contains("Pickup"))
        {
            // Increment the score
            gameManager.AddScoreIncrementProcess(1);

            Transform particle = Instantiate(Resources.Load<Transform>("Games/DesertRush/Prefabs/WaterDrops"));
            particle.name = "WaterDrops";
            particle.position = collision.transform.position;
            gameManager.AddParticleEffect(particle);

            StartCoroutine(RemovePickupOnCollision(collision.transform));

            gameManager.PlayPickupCollectSound();
        }

        if (collision.transform.name.Contains("WallSoundTriggerCube"))
        {
            // The game manager's flag limits the wall sound and the scared face to a single play
            // until that flag is cleared elsewhere.
            if (!gameManager.HasPlayedWallPassSound())
            {
                gameManager.PlayWallPassSound();
                gameManager.SetHasPlayedWallPassSound(true);
                ScaredFace();
            }
        }

        // Death fires only on the first bad-cube hit. Disabling the collider stops further trigger
        // contacts until ResetPlayer turns it back on.
        if (badCubeCollisionCount == 1)
        {
            gameManager.DeathTriggered();
            transform.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Spawns five green-cube effects at the player's position and registers each with the game
    /// manager.
    /// </summary>
    public void BreakUp()
    {
        for (int i = 0; i < 5; i++)
        {
            Transform particle = Instantiate(Resources.Load<Transform>("Games/DesertRush/Prefabs/GreenCubes"));
            particle.name = "GreenCubes";
            particle.position = transform.position;
            gameManager.AddParticleEffect(particle);
        }
    }

    /// <summary>
    /// Disabling the pickup's collider first stops it from triggering again while it animates. It
    /// then grows by 0.2 in x and z, shrinks to zero, and is handed to ResetPickup.
    /// </summary>
    private IEnumerator RemovePickupOnCollision(Transform pickupToBeReset)
    {
        // Disable the box collider
        pickupToBeReset.GetComponent<BoxCollider>().enabled = false;

        // Yielding on StartCoroutine waits for each animation to finish, so the shrink starts only
        // after the grow has completed.
        yield return StartCoroutine(gameManager.stageSystem.AnimateDesertStageObject(pickupToBeReset,
            pickupToBeReset.transform.localScale,
            new Vector3(pickupToBeReset.transform.localScale.x + 0.2f, pickupToBeReset.transform.localScale.y,
                pickupToBeReset.transform.localScale.z + 0.2f),
            2f));

        yield return StartCoroutine(gameManager.stageSystem.AnimateDesertStageObject(pickupToBeReset,
            pickupToBeReset.transform.localScale, Vector3.zero, 2f));

        gameManager.ResetPickup(pickupToBeReset);
    }

    public bool IsDead()
    {
        return dead;
    }

    public void SetDeath(bool death)
    {
        dead = death;
    }

    /// <summary>
    /// Marks the player Dead, which blocks input, and shows the unhappy face; the dead field is set
    /// separately through SetDeath.
    /// </summary>
    public void DeathTriggeredState()
    {
        state = PlayerState.Dead;
        UnhappyFace();
    }

    public Transform GetFace()
    {
        return face;
    }

    public FaceState GetFaceState()
    {
        return faceState;
    }

    public void SetFaceState(FaceState value)
    {
        faceState = value;
    }

    /// <summary>
    /// Returning the face to its rest position undoes any leftover scared-shake offset. Stopping
    /// the scared coroutine prevents a later unwanted reset to happy.
    /// </summary>
    public void HappyFace()
    {
        face.localPosition = facePosition;

        if (scaredFaceChangeCo != null)
        {
            StopCoroutine(scaredFaceChangeCo);
            scaredFaceChangeCo = null;
        }

        face.GetComponent<SpriteRenderer>().sprite = happySprite;
        faceState = FaceState.Happy;
    }

    /// <summary>
    /// Cancels any pending return to happy, so the unhappy face stays until another face method is
    /// called.
    /// </summary>
    public void UnhappyFace()
    {
        if (scaredFaceChangeCo != null)
        {
            StopCoroutine(scaredFaceChangeCo);
            scaredFaceChangeCo = null;
        }

        face.GetComponent<SpriteRenderer>().sprite = unhappySprite;
        faceState = FaceState.Unhappy;
    }

    /// <summary>
    /// Calling this while already scared restarts the two-second countdown, because the old
    /// coroutine is stopped first.
    /// </summary>
    public void ScaredFace()
    {
        if (scaredFaceChangeCo != null)
        {
            StopCoroutine(scaredFaceChangeCo);
            scaredFaceChangeCo = null;
        }

        face.GetComponent<SpriteRenderer>().sprite = scaredSprite;
        faceState = FaceState.Scared;
        scaredFaceChangeCo = StartCoroutine(ScaredTransitionBack(2f));
    }

    /// <summary>
    /// Handle to the running ScaredTransitionBack coroutine, or null when none is running; each
    /// face method and ResetPlayer stop it through this handle.
    /// </summary>
    private Coroutine scaredFaceChangeCo;

    /// <summary>
    /// Counts only unpaused time, so pausing freezes the countdown. With a wait of 2 at 60 unpaused
    /// frames per second, it ends after about 121 frames, since the timer must exceed 2. If the
    /// player dies first, the loop breaks and the face is left as it is.
    /// </summary>
    private IEnumerator ScaredTransitionBack(float wait)
    {
        bool isNear = false;

        float timer = 0f;
        while (!isNear)
        {
            // Stop waiting if the player has died
            if (dead)
            {
                break;
            }

            if (!gameManager.paused)
            {
                timer += Time.smoothDeltaTime;
            }

            // check if the wait time has passed
            isNear = timer > wait;
            yield return null;
        }

        if (!dead)
        {
            HappyFace();
        }

        // Clearing the handle marks that no scared countdown is running any more.
        scaredFaceChangeCo = null;
    }
}
