/*
 * Runs one endless lane game. It pools stage cubes, bad cubes and pickups, hands them out on
 * request and parks them off-screen again, and it keeps the score, pause, death and reset state.
 * Start builds the pools, then either hands setup to GameBase or starts a session at once. Update
 * raises the wall speed with the score, works through queued score steps one coroutine at a time,
 * and scrolls the desert floor. Death runs break-up and removal in order before game over, and
 * GameReset returns every pooled object and counter to its start state.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Main class that holds all the game variables and methods,
/// some debug vars are held in: DesertGameDebugSystem
/// </summary>

public class DesertGame : MonoBehaviour, IGame
{
    /// <summary>
    /// A queued score step. Type 1 tints the score outline while it animates; any other value keeps
    /// the outline black.
    /// </summary>
    public class ScoreIncrement
    {
        public int type;

        public ScoreIncrement(int _type)
        {
            type = _type;
        }
    }

    //constants
    public const float PICKUP_ROTATE_SPEED = 60f;

    public const float BILLBOARD_MOVE_SPEED = 2.5f;

    public const int REVERSE_STAGES_WAIT = 5;

    //Variables
    private List<Transform> stageCubePool;  //stage cube pool

    private List<Transform> badCubePool;  //wrong cube pool

    private List<Transform> pickupPool;  //pickup pool

    private List<Transform> particleEffects;  //all current particle effects

    /// <summary>
    /// Stage cubes handed out by GetStageCubeFromPool and not yet reset. Pickups have no matching
    /// list and are found by scanning their pool.
    /// </summary>
    private List<Transform> aliveStageCubes;

    private List<Transform> aliveBadCubes;

    /// <summary>
    /// First-in, first-out queue of pending score steps. Update starts ChangeScore for the head,
    /// and the coroutine removes that head when it finishes.
    /// </summary>
    private List<ScoreIncrement> scoreIncrements;

    private bool forceRandom;

    /// <summary>
    /// True while a ChangeScore coroutine runs, so Update does not start a second one for the same
    /// queued step.
    /// </summary>
    private bool incrementingScore;

    private bool moveDesert;

    private bool forceReversalMode;

    private bool reversalMode;

    private bool playedWallPassSound;

    private int numberOfStageCubesUsed;

    private int numberOfBadCubesUsed;

    private int numberOfPickupsUsed;

    /// <summary>
    /// Length of a reversal run, from 2 to 4, rerolled by ChangeRandomReverseInRow. It is 0 until
    /// the first session starts.
    /// </summary>
    private int randomNumberOfReverseInRow;

    private float playerRotateTime = 0.225f;

    /// <summary>
    /// Defaults to -1. Its getter and setter cap it at 6 but pass lower values, including -1,
    /// through unchanged.
    /// </summary>
    private int forceStageCollectionID = -1;

    private int stageCollectionID = 2;

    private float startWallSpeed = 3.5f;

    private float maxWallSpeed = 4.25f;

    /// <summary>
    /// Update recomputes this from the score on every unpaused frame, so a value set anywhere else
    /// is overwritten. The floor scroll and the cube movers read it.
    /// </summary>
    private float wallSpeed;

    private int forcedStageIndex = -1;

    private int forceRandomWidth = 3;

    private int minStepsAwayFromHole = 3;

    private int maxStepsAwayFromHole = 11;

    /// <summary>
    /// The score starts at 1, not 0, and GameReset restores it to 1.
    /// </summary>
    private int currentScore = 1;

    public bool paused;

    public bool started;

    public Camera gameCamera;

    public Transform gameOverPanel;

    public Transform pausePanel;

    public Transform lanesParent;

    public Transform desertObjectsParent;

    public Transform cubePoolTrans;

    public Transform pickupPoolTrans;

    public Transform desertFloor;

    public Transform background;

    public Transform nextStageCube;

    public Transform wallSoundTriggerCube;

    public TextMeshProUGUI scoreNumber;

    public Transform levelCubePrefab;

    public Transform badCubePrefab;

    public Transform pickupPrefab;

    public DesertGamePlayer player;

    public DesertGameStageSystem stageSystem;

    public DesertGameDebugSystem debugSystem;

    //Sounds
    public AudioClip[] moveSounds;

    public AudioClip pickupCollectSound;

    public AudioClip playerSuccessSound;

    public AudioClip playerFailureSound;

    public AudioClip wallPassSound;

    //Reset the game vars and create the pools when start
    //Also start the next level / start session
    private void Start()
    {
        stageCubePool = new List<Transform>();
        // Fifty stage cubes are made up front. Each is parked at local x 1000 with zero scale and
        // left inactive, and being inactive is what marks a pooled object as free.
        for (int i = 0; i < 50; i++)
        {
            Transform stageCube = UnityEngine.Object.Instantiate(levelCubePrefab);
            stageCube.SetParent(cubePoolTrans);
            stageCube.name = "StageCube-Unused";
            stageCube.localPosition = new Vector3(1000f, 0f, 0f);
            stageCube.localScale = new Vector3(0f, 0f, 0f);
            stageCube.gameObject.SetActive(false);
            stageCubePool.Add(stageCube);
        }

        badCubePool = new List<Transform>();
        for (int j = 0; j < 50; j++)
        {
            Transform badCube = UnityEngine.Object.Instantiate(badCubePrefab);
            badCube.SetParent(cubePoolTrans);
            badCube.name = "BadCube-Unused";
            badCube.localPosition = new Vector3(1000f, 0f, 0f);
            badCube.localScale = new Vector3(0f, 0f, 0f);
            badCube.gameObject.SetActive(false);
            badCubePool.Add(badCube);
        }

        pickupPool = new List<Transform>();
        // Only three pickups exist, so at most three can be in play; GetPickupFromPool returns
        // null after that.
        for (int k = 0; k < 3; k++)
        {
            Transform pickup = UnityEngine.Object.Instantiate(pickupPrefab);
            pickup.SetParent(pickupPoolTrans);
            pickup.name = "Pickup-Unused";
            pickup.localPosition = new Vector3(1000f, 0f, 0f);
            pickup.localScale = new Vector3(0f, 0f, 0f);
            pickup.gameObject.SetActive(false);
            pickupPool.Add(pickup);
        }

        aliveStageCubes = new List<Transform>();
        aliveBadCubes = new List<Transform>();
        particleEffects = new List<Transform>();
        scoreIncrements = new List<ScoreIncrement>();
        // When GameBase is present the session is not started here: SetupBase hands control to it
        // and the camera's listener is turned off. Standalone, the camera listens and play begins
        // at once.
        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
        {
            StartCoroutine(SetupBase());
            Camera.main.GetComponent<AudioListener>().enabled = false;
        }
        else
        {
            Camera.main.GetComponent<AudioListener>().enabled = true;
            StartDesertRushGameSession();
        }

        scoreNumber.text = "1";
        scoreNumber.outlineColor = Color.black;
        scoreNumber.outlineWidth = 0f;
        scoreNumber.gameObject.SetActive(false);
        scoreNumber.gameObject.SetActive(true);
        // Initial speed, used until Update first derives it from the score.
        wallSpeed = startWallSpeed;
    }

    private IEnumerator SetupBase()
    {
        // The pause action is registered only after GameBase's Init coroutine has finished with
        // this game.
        yield return StartCoroutine(GameBase.Instance.Init(this));
        GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);
    }

    //Initial Setup
    private void StartDesertRushGameSession()
    {
        // Session start: music fades in, the score shows, started is set, a new reversal run
        // length is rolled, and then the stage system generates the stage.
        SoundManager.Instance.CrossFadeMusic("TrancerLoop", 2.5f, 1f);
        scoreNumber.gameObject.SetActive(true);
        started = true;
        ChangeRandomReverseInRow();
        stageSystem.GenerateDesertRushStage();
    }

    //in the update if not paused
    private void Update()
    {
        // At the 4:3 and 3:2 aspect ratios the camera pulls back to z -4.8; at any other aspect it
        // sits at -3.85. This runs every frame, even while paused.
        if (Mathf.Approximately(gameCamera.aspect, 1.3333334f) || Mathf.Approximately(gameCamera.aspect, 1.5f))
        {
            gameCamera.transform.position = new Vector3(gameCamera.transform.position.x, gameCamera.transform.position.y, -4.8f);
        }
        else
        {
            gameCamera.transform.position = new Vector3(gameCamera.transform.position.x, gameCamera.transform.position.y, -3.85f);
        }

        // Under GameBase, the pause button is interactable only while a session is started.
        if (!started)
        {
            if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && GameBase.GetCurrentInstance() != null)
            {
                GameBase.Instance.SetPauseButtonInteractable(false);
            }
        }
        else if (started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && GameBase.GetCurrentInstance() != null)
        {
            GameBase.Instance.SetPauseButtonInteractable(true);
        }

        if (started)
        {
            // P or Escape toggles pause. Under GameBase the key is honored only while its pause
            // button is interactable, so the key and the button agree.
            if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
            {
                if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
                {
                    if (GameBase.Instance.IsPauseButtonInteractable())
                    {
                        TogglePause();
                    }
                }
                else
                {
                    TogglePause();
                }
            }
        }
        else
        {
            // The score stays hidden on every frame the game is not started, for example after
            // death.
            scoreNumber.gameObject.SetActive(false);
        }

        // Everything below stops while paused or not started, including the score queue and the
        // floor scroll.
        if (paused || !started)
        {
            return;
        }

        // The speed rises linearly from the start speed to the max speed over 150 points. With the
        // defaults, a score of 1 gives 3.5 + 1 × 0.75 / 150 = 3.505, a score of 150 gives 4.25,
        // and anything higher is clamped to 4.25.
        wallSpeed = startWallSpeed + (float)GetPoints() * ((maxWallSpeed - startWallSpeed) / 150f);
        if (wallSpeed > maxWallSpeed)
        {
            wallSpeed = maxWallSpeed;
        }

        // Each queued step adds one point to the current score. Steps are played one after
        // another, so two queued steps take two full animations.
        if (!incrementingScore && scoreIncrements.Count > 0)
        {
            StartCoroutine(ChangeScore(GetPoints() + 1, scoreIncrements[0].type, true, 2f));
        }

        if (moveDesert)
        {
            // The floor scrolls toward negative z at wall speed and jumps back to 0 once it passes
            // -2.22, so it loops endlessly.
            if (desertFloor.position.z<-2.22f )
            {
                desertFloor.position = new Vector3(desertFloor.position.x, desertFloor.position.y, 0f);
            }
            else
            {
                desertFloor.position = new Vector3(desertFloor.position.x, desertFloor.position.y, desertFloor.position.z - Time.smoothDeltaTime * wallSpeed);
            }
            
        }
    }

    private void OnDestroy()
    {
        
    }

    private void OnApplicationFocus(bool focus)
    {
        // Losing focus auto-pauses only under GameBase, outside the editor, during Gameplay, when
        // not already paused and when the pause button is interactable.
        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && !focus && !paused && !Application.isEditor && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay && GameBase.Instance.IsPauseButtonInteractable())
        {
            TogglePause();
        }
    }

    //Methods for score 
    public void AddScoreIncrementProcess(int type)
    {
        // Only queues the step. Update applies it later, and only while the game runs unpaused.
        scoreIncrements.Add(new ScoreIncrement(type));
    }

    private IEnumerator ChangeScore(int scoreTo, int type, bool animate = true, float speed = 1f)
    {
        // Because the width was just set to 0 and 0 is far from 0.7, the first loop always runs at
        // least one frame.
        incrementingScore = true;
        scoreNumber.outlineColor = Color.black;
        scoreNumber.outlineWidth = 0f;
        scoreNumber.gameObject.SetActive(false);
        scoreNumber.gameObject.SetActive(true);
        if (animate)
        {
            float animTimer = 0f;
            bool isInPosition = Mathf.Abs(0.7f - scoreNumber.outlineWidth) < 0.05f;
            // Pausing ends the loop early. The width is then snapped to its end value, so a paused
            // step completes at once.
            while (!isInPosition && !paused)
            {
                // animTimer grows by speed per second, so with the speed of 2 used by Update each
                // half of the animation lasts about 0.5 s.
                animTimer += Time.smoothDeltaTime * speed;
                scoreNumber.outlineColor = ((type == 1) ? new Color(0.38431374f, 140f / 204f, 41f / 51f) : Color.black);
                scoreNumber.outlineWidth = Mathf.SmoothStep(0f, 0.7f, animTimer);
                isInPosition = animTimer > 1f;
                yield return null;
            }

            scoreNumber.outlineWidth = 0.7f;
            // The number changes at the outline's peak, between the grow and shrink halves.
            currentScore = scoreTo;
            scoreNumber.text = currentScore.ToString();
            animTimer = 0f;
            isInPosition = Mathf.Abs(0f - scoreNumber.outlineWidth) < 0.05f;
            while (!isInPosition && !paused)
            {
                animTimer += Time.smoothDeltaTime * speed;
                scoreNumber.outlineColor = ((type == 1) ? new Color(0.38431374f, 140f / 204f, 41f / 51f) : Color.black);
                scoreNumber.outlineWidth = Mathf.SmoothStep(0.7f, 0f, animTimer);
                isInPosition = animTimer > 1f;
                yield return null;
            }

            scoreNumber.outlineWidth = 0f;
        }
        else
        {
            // The non-animated path updates only the text and leaves currentScore unchanged.
            scoreNumber.text = scoreTo.ToString();
        }

        // The count check covers a queue that GameReset emptied while this coroutine was still
        // running.
        if (scoreIncrements.Count > 0)
        {
            scoreIncrements.RemoveAt(0);
        }

        incrementingScore = false;
    }

    //Method that activates the 2D Gameover screen + gameover ending coroutine
    public void DeathTriggered()
    {
        Debug.Log("DEAD");
        // Order matters here. The score is captured for the game-over text before anything resets,
        // and clearing started stops Update's scrolling and score queue as well as the cube
        // movers.
        player.dead = true;
        scoreNumber.gameObject.SetActive(false);
        gameOverPanel.Find("GameOverPanel/Score").GetComponent<TextMeshProUGUI>().text = "SCORE: " + GetPoints();
        stageSystem.NoReversalSignNeeded();
        player.SetDeath(true);
        player.DeathTriggeredState();
        started = false;
        SoundManager.Instance.FadeOutMusic(1.5f);
        StartCoroutine(DeathEnd());
    }

    //Custom logic for Game Over first call for player and bad cubes Break up (explode).
    //Second call after Wait that resets the cubes and player and calls in the UI the Game Over Screen
    private IEnumerator DeathEnd()
    {
        // The player breaks up first. The player removal then runs for 2 s and bad-cube removal
        // follows, and the game-over state or panel appears only after both coroutines finish.
        player.BreakUp();
        PlayPlayerFailureSound();
        yield return StartCoroutine(stageSystem.RemovePlayer(2f));
        yield return StartCoroutine(stageSystem.RemoveBadCubes());
        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
        {
            GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
        }
        else
        {
            gameOverPanel.gameObject.SetActive(true);
        }
    }

    //Resets all the current alive stage cubes and bad cubes and pickups if activeInHierarchy
    //to their pools position and sets them to hide. Also resets all game vars.
    public void GameReset(bool resetAndQuit = false)
    {
        // The stage system and player reset before the pools, then every pooled object returns to
        // its park position and all score and mode flags return to their start values.
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        stageSystem.ResetStageSystem();
        player.ResetPlayer();
        ResetAllStageCubes();
        ResetAllBadCubes();
        ResetAllPickups();
        // The resets above have already removed most entries; clearing here also drops any alive
        // entry that was never activated.
        aliveStageCubes.Clear();
        aliveBadCubes.Clear();
        nextStageCube.position = new Vector3(1000f, 0f, 0f);
        wallSoundTriggerCube.position = new Vector3(1000f, 0f, 0f);
        // Particle effects are destroyed rather than pooled, so the list is cleared afterwards.
        foreach (Transform particleEffect in particleEffects)
        {
            UnityEngine.Object.Destroy(particleEffect.gameObject);
        }

        particleEffects.Clear();
        scoreIncrements.Clear();
        currentScore = 1;
        gameOverPanel.gameObject.SetActive(false);
        scoreNumber.text = "1";
        scoreNumber.outlineColor = Color.black;
        scoreNumber.outlineWidth = 0f;
        scoreNumber.gameObject.SetActive(false);
        scoreNumber.gameObject.SetActive(true);
        incrementingScore = false;
        reversalMode = false;
        forceReversalMode = false;
        playedWallPassSound = false;
        // With resetAndQuit the game stays stopped. Otherwise it unpauses first, through
        // TogglePause so the panel or GameBase stays in step, and then starts a new session.
        if (!resetAndQuit)
        {
            if (paused)
            {
                TogglePause();
            }

            StartDesertRushGameSession();
        }
    }

    //Toggles the pause state and shows or hides the pause panel
    public void TogglePause()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        // Under GameBase, the pause is forwarded together with this method as the callback;
        // standalone, the local pause panel is shown or hidden to match.
        paused = !paused;
        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
        {
            GameBase.Instance.ToggleGamePause(paused, TogglePause);
        }
        else
        {
            pausePanel.gameObject.SetActive(paused);
        }
    }

    //For the Debug control: set and unset pause
    public void TogglePauseDebug()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        // Flips pause without touching the panel or GameBase, so their state can disagree with
        // paused.
        paused = !paused;
    }

    //Methods for gettting objects from Pool to in use (alive) : wells deactiavte the obj and return to pool andk pos
    public Transform GetStageCubeFromPool()
    {
        // Returns the first inactive cube, or null when all 50 are active. The cube is not
        // activated here, so the caller must activate it; otherwise the next call returns the same
        // cube and adds it to aliveStageCubes again.
        Transform freeStageCube = null;
        foreach (Transform stageCube in stageCubePool)
        {
            if (!stageCube.gameObject.activeInHierarchy)
            {
                freeStageCube = stageCube;
                break;
            }
        }

        if (freeStageCube != null)
        {
            numberOfStageCubesUsed++;
            aliveStageCubes.Add(freeStageCube);
        }

        return freeStageCube;
    }

    public void ResetStageCube(Transform stageCubeToBeReset)
    {
        stageCubeToBeReset.gameObject.SetActive(false);
        // The pool parent is looked up by object name on each reset, and the position is set in
        // world space.
        stageCubeToBeReset.SetParent(GameObject.Find("CubePool").transform);
        stageCubeToBeReset.position = new Vector3(1000f, 0f, 0f);
        stageCubeToBeReset.localScale = Vector3.zero;
        stageCubeToBeReset.name = "StageCube-Unused";
        aliveStageCubes.Remove(stageCubeToBeReset);
    }

    public void ResetAllStageCubes()
    {
        foreach (Transform stageCube in stageCubePool)
        {
            if (stageCube.gameObject.activeInHierarchy)
            {
                ResetStageCube(stageCube);
            }
        }

        // The counter is zeroed only here, not by single resets.
        numberOfStageCubesUsed = 0;
    }

    public Transform GetBadCubeFromPool()
    {
        // Same rules as the stage cube fetch: first inactive cube, null when all 50 are active,
        // and the caller activates it.
        Transform freeBadCube = null;
        foreach (Transform badCube in badCubePool)
        {
            if (!badCube.gameObject.activeInHierarchy)
            {
                freeBadCube = badCube;
                break;
            }
        }

        if (freeBadCube != null)
        {
            numberOfBadCubesUsed++;
            aliveBadCubes.Add(freeBadCube);
        }

        return freeBadCube;
    }

    public void ResetBadCube(Transform badCubeToReset)
    {
        badCubeToReset.gameObject.SetActive(false);
        badCubeToReset.SetParent(GameObject.Find("CubePool").transform);
        badCubeToReset.position = new Vector3(1000f, 0f, 0f);
        badCubeToReset.localScale = Vector3.zero;
        badCubeToReset.name = "BadCube-Unused";
        aliveBadCubes.Remove(badCubeToReset);
    }

    public void ResetAllBadCubes()
    {
        foreach (Transform badCube in badCubePool)
        {
            if (badCube.gameObject.activeInHierarchy)
            {
                ResetBadCube(badCube);
            }
        }

        numberOfBadCubesUsed = 0;
    }

    public Transform GetPickupFromPool()
    {
        // Unlike the cube fetches, this adds the pickup to no list; pickups in play are found
        // later by their active state.
        Transform freePickup = null;
        foreach (Transform pickup in pickupPool)
        {
            if (!pickup.gameObject.activeInHierarchy)
            {
                freePickup = pickup;
                break;
            }
        }

        if (freePickup != null)
        {
            numberOfPickupsUsed++;
        }

        return freePickup;
    }

    public void ResetPickup(Transform pickupToBeReset)
    {
        pickupToBeReset.gameObject.SetActive(false);
        // Restores the -90° local rotation and re-enables the collider, so a reused pickup starts
        // upright and can be collected again.
        pickupToBeReset.SetParent(GameObject.Find("PickupPool").transform);
        pickupToBeReset.position = new Vector3(1000f, 0f, 0f);
        pickupToBeReset.localEulerAngles = new Vector3(-90f, 0f, 0f);
        pickupToBeReset.localScale = Vector3.zero;
        pickupToBeReset.name = "Pickup-Unused";
        pickupToBeReset.GetComponent<BoxCollider>().enabled = true;
    }

    public void ResetAllPickups()
    {
        foreach (Transform pickup in pickupPool)
        {
            if (pickup.gameObject.activeInHierarchy)
            {
                ResetPickup(pickup);
            }
        }

        numberOfPickupsUsed = 0;
    }

    //Additions to the particle effect list
    public void AddParticleEffect(Transform particleEffect)
    {
        // Tracked only so GameReset can destroy any effects still alive; RemoveParticleEffect
        // stops that.
        particleEffects.Add(particleEffect);
    }

    public void RemoveParticleEffect(Transform particleEffect)
    {
        particleEffects.Remove(particleEffect);
    }

    //Sounds
    public void PlayMoveSound()
    {
        if (moveSounds.Length > 0)
        {
            // Picks a random clip and passes a second argument drawn from 0.45–0.65 and a third
            // from 1.125–1.225, that is 0.95–1.05 plus 0.175.
            SoundManager.Instance.PlaySFX(moveSounds[Random.Range(0, moveSounds.Length)], Random.Range(0.45f, 0.65f), Random.Range(0.95f, 1.05f) + 0.175f);
        }
    }

    public void PlayPickupCollectSound()
    {
        if (pickupCollectSound)
        {
            SoundManager.Instance.PlaySFX(pickupCollectSound);
        }
    }

    public void PlayPlayerSuccessSound()
    {
        if (playerSuccessSound)
        {
            SoundManager.Instance.PlaySFX(playerSuccessSound, 0.5f, 1.096f);
        }
    }

    public void PlayPlayerFailureSound()
    {
        if (playerFailureSound)
        {
            SoundManager.Instance.PlaySFX(playerFailureSound);
        }
    }

    public void PlayWallPassSound()
    {
        if (wallPassSound)
        {
            SoundManager.Instance.PlaySFX(wallPassSound);
        }
    }
    // list getters
    public List<Transform> GetInPlayStageCubes()
    {
        // Returns the field itself, not a copy, so changes made by callers change the alive list.
        return aliveStageCubes;
    }

    public List<Transform> GetInPlayBadCubes()
    {
        return aliveBadCubes;
    }

    public List<Transform> GetInPlayPickups()
    {
        // Builds a new list on each call from pickups active in the hierarchy.
        List<Transform> list = new List<Transform>();
        foreach (Transform pickup in pickupPool)
        {
            if (pickup.gameObject.activeInHierarchy)
            {
                list.Add(pickup);
            }
        }

        return list;
    }

    //Turns off stuff to hide the game
    public void MakeGameNotVisible()
    {
        // Only deactivates objects; nothing here reactivates them.
        player.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
        lanesParent.gameObject.SetActive(false);
        desertFloor.gameObject.SetActive(false);
        desertObjectsParent.gameObject.SetActive(false);
        cubePoolTrans.gameObject.SetActive(false);
        pickupPoolTrans.gameObject.SetActive(false);
    }

    //helper methods
    public int GetCoordIndexX(float x)
    {
        // Lanes are 0.75 apart, ending at 2.625 for lane 7. Lane 0 is 2.625 − 7 × 0.75 = −2.625,
        // and x = 0.375 matches lane 4. An x that matches no lane falls back to 7.
        int result = 7;
        for (int lane = 7; lane >= 0; lane--)
        {
            float laneX = 2.625f - (float)(7 - lane) * 0.75f;
            if (Mathf.Approximately(laneX, x))
            {
                result = lane;
                break;
            }
        }

        return result;
    }

    public int GetCoordIndexY(float y)
    {
        // The cast truncates toward zero: y = 1.5 gives 2 and y = 1.4 gives 1.
        return (int)(y / 0.75f);
    }

    //list of methods for the getter's and setter's
    public bool HasPlayedWallPassSound()
    {
        return playedWallPassSound;
    }

    public void SetHasPlayedWallPassSound(bool value)
    {
        playedWallPassSound = value;
    }

    public float GetPlayerRotateTime()
    {
        return playerRotateTime;
    }

    public bool IsInReversalMode()
    {
        return reversalMode;
    }

    public void SetReversalMode(bool value)
    {
        reversalMode = value;
    }

    public void SetPlayerRotateTime(float value)
    {
        playerRotateTime = value;
    }

    public int GetForceStageCollectionID()
    {
        // Values above 6 are capped to 6; lower values pass through unchanged.
        return (forceStageCollectionID > 6) ? 6 : forceStageCollectionID;
    }

    public void SetForceStageCollectionID(int value)
    {
        forceStageCollectionID = ((value > 6) ? 6 : value);
    }

    public int GetStageCollectionID()
    {
        return (stageCollectionID > 6) ? 6 : stageCollectionID;
    }

    public void SetStageCollectionID(int value)
    {
        stageCollectionID = ((value > 6) ? 6 : value);
    }

    public float GetStartWallSpeed()
    {
        return startWallSpeed;
    }

    public void SetStartWallSpeed(float value)
    {
        startWallSpeed = value;
    }

    public float GetMaxWallSpeed()
    {
        return maxWallSpeed;
    }

    public void SetMaxWallSpeed(float value)
    {
        maxWallSpeed = value;
    }

    public float GetWallSpeed()
    {
        return wallSpeed;
    }

    public int GetForcedStageIndex()
    {
        // Caps the index at the last stage of the collection looked up by the raw forced
        // collection field, not the capped getter.
        return (forcedStageIndex > DesertGameStages.GetStagesCollection(forceStageCollectionID).Length - 1) ? (DesertGameStages.GetStagesCollection(forceStageCollectionID).Length - 1) : forcedStageIndex;
    }

    public void SetForcedStageIndex(int value)
    {
        forcedStageIndex = value;
    }

    public bool IsForceRandom()
    {
        return forceRandom;
    }

    public void SetForceRandom(bool value)
    {
        forceRandom = value;
    }

    public int GetForcedRandomWidth()
    {
        return forceRandomWidth;
    }

    public void SetForcedRandomWidth(int value)
    {
        forceRandomWidth = value;
    }

    public void SetScoreFromDebug(int value)
    {
        currentScore = value;
        // Sets the score directly; the wall speed follows on the next unpaused frame.
        scoreNumber.text = GetPoints().ToString();
    }

    public bool ShouldMoveDesert()
    {
        return moveDesert;
    }

    public void SetMoveDesert(bool value)
    {
        moveDesert = value;
    }

    public bool IsReversalModeForced()
    {
        return forceReversalMode;
    }

    public void SetReversalModeForced(bool value)
    {
        forceReversalMode = value;
    }

    public int GetMinStepsAwayFromHole()
    {
        return minStepsAwayFromHole;
    }

    public void SetMinStepsAwayFromHole(int value)
    {
        minStepsAwayFromHole = value;
    }

    public int GetMaxStepsAwayFromHole()
    {
        return maxStepsAwayFromHole;
    }

    public void SetMaxStepsAwayFromHole(int value)
    {
        maxStepsAwayFromHole = value;
    }

    public int GetRandomReverseInRow()
    {
        return randomNumberOfReverseInRow;
    }

    public void ChangeRandomReverseInRow()
    {
        // Rerolls until the value differs from the previous run length, so two runs in a row never
        // have the same length.
        int previousCount = randomNumberOfReverseInRow;
        bool changed = false;
        while (!changed)
        {
            // The integer overload excludes the upper bound, so this yields 2, 3 or 4.
            int newCount = Random.Range(2, 5);
            if (newCount != previousCount)
            {
                randomNumberOfReverseInRow = newCount;
                changed = true;
            }
        }
    }

    //Interface implementations
    public int GetPoints()
    {
        return currentScore;
    }

    /// <summary>
    /// These interface members do nothing; the game has one level and no difficulty.
    /// </summary>
    public void ChangeDifficulty(int difficulty)
    {
    }

    public void ChangeLevel(int level)
    {
    }

    public void GoToMenu()
    {
        // Resets without restarting only if a session was running, then hands control to
        // GameBase's instructions screen.
        if (started)
        {
            GameReset(true);
        }

        started = false;
        GameBase.Instance.GoToInstructions();
    }

    public void StartGame()
    {
        // A living player starts a fresh session unless the game is paused, in which case it takes
        // a full reset. A dead player always takes a full reset, which restarts the session.
        if (!player.IsDead())
        {
            GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
            if (paused)
            {
                GameReset();
            }
            else
            {
                StartDesertRushGameSession();
            }
        }
        else
        {
            GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
            GameReset();
        }
    }

    public void LevelComplete()
    {
    }
    public void NextLevel()
    {
    }

    public string GetGameTitle()
    {
        // The title and instruction text come from localized text keys.
        return MCP.Text("games_title_game10_maintitle01");
    }

    public string GetGameDatabase()
    {
        return "desertrush";
    }

    public string GetGameInstruction()
    {
        return MCP.Text("games_title_game10_bodytext01");
    }

    public int GetDifficulty()
    {
        return 0;
    }

    public List<string> GetDifficultyLabels()
    {
        return new List<string>();
    }

    public int GetLevelNumber()
    {
        return 1;
    }

    public int GetNumberOfLevels()
    {
        return 1;
    }

    public int GetNumberOfLevels(int difficulty)
    {
        return GetNumberOfLevels();
    }

    public void Restart()
    {
        GameReset();
    }

    public int GetScore()
    {
        return GetPoints();
    }

    public void CleanUp()
    {
        // Resets without restarting if a session was running, then hides the game's objects.
        if (started)
        {
            GameReset(resetAndQuit: true);
        }

        started = false;
        MakeGameNotVisible();
    }
}
