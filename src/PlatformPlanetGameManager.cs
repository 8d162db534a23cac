/*
 * Runs a slab-stacking game: on each click the moving top slab is stopped and a new slab is
 * spawned one slab-height above it, sliding in from the next of four side directions and moving a
 * little faster each time. UpdateAccuracy adds each placement's accuracy to the score and may snap
 * the slab onto the one below or widen it as a bonus. After ten slabs UFOs spawn on a timer, and
 * more appear at game over. Start only loads assets and leaves gameIsOver true, so nothing plays
 * until BeginBuilding runs, through StartGame, Restart or the B key. TogglePause spreads one
 * shared paused flag to slabs, UFOs, broken-piece physics and the pause-aware coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlatformPlanetGameManager : MonoBehaviour, IGame
{
    /// <summary>
    /// Slab size in world units. SLAB_HEIGHT is the vertical step between stacked slabs, and
    /// SLAB_WIDTH caps how far a bonus can widen a slab.
    /// </summary>
    public static class Constants
    {
        public const float SLAB_HEIGHT = 0.2f;
        public const float SLAB_WIDTH = 2.0f;
        public const float SLAB_DEPTH = 2.0f;
    }

    public Canvas HUDCanvas;
    public bool smoothStepMove = false;
    public TextMeshPro uiHeightText;
    public TextMeshProUGUI scoreUIText;
    public Text accuracyText;
    public Text forwardBackwardLabel;
    /// <summary>
    /// Counts consecutive placements above accuracyThreshold. It resets on a miss and on each
    /// bonus, and PlayAccuracySound uses it as the scale step, so the note rises with each hit in a
    /// run.
    /// </summary>
    private int accuracyCounter;
    private int bonusesAchieved = 0;
    private GameObject slabPrefab;
    private GameObject ufoPrefab;
    private GameObject ufoPrefabAlt;
    private GameObject accuracyMarkerPrefab;
    public Transform stackHolder;
    public Transform pieceHolder;
    public Transform floorTrans;
    public GameObject nextTargetMarker;
    public MeshRenderer planetSurface;
    /// <summary>
    /// Set when a pause finds the UFO sound playing, so that unpausing resumes it.
    /// </summary>
    bool ufoSoundWasPlaying = false;

    /// <summary>
    /// Sum of every placement accuracy this round; scoreDisplay eases toward it each frame while
    /// the game runs.
    /// </summary>
    private float score;
    private float scoreDisplay;

    public Camera mainCam, sceneryCam, backgroundCam;
    private Vector3 sceneryCamStartPosition;
    private Vector3 sceneryCamTargetPosition;

    public Transform ufoStartPos;
    public Transform ufoEndPos;

    private Texture2D perlinSlabTexture;

    [Range(0.4f, 4f)]
    public float curveFactor = 1f;

    /// <summary>
    /// Four unit directions (+x, -z, -x, +z) taken in turn by CreateNewSlab through currentSide.
    /// currentSide is not reset by BeginBuilding, so a new round continues the cycle where the last
    /// one stopped.
    /// </summary>
    private Vector3[] sides;

    /// <summary>
    /// A placement counts as accurate only when strictly above this value. The dev slider sets it
    /// as its value divided by 10.
    /// </summary>
    [Range(75, 99)]
    public float accuracyThreshold = 92f;
    private int currentSide = 0;

    /// <summary>
    /// True from Start until BeginBuilding and again after SetGameOver; the gameplay part of Update
    /// runs only while it is false.
    /// </summary>
    public bool gameIsOver = false;
    public Button startButton;

    private CameraFollow cameraFollow;

    /// <summary>
    /// Ends of the current gradient segment that PickColorFromGradient walks through; colourIndex
    /// indexes colours for the segment end.
    /// </summary>
    private Color gradientStart, gradientEnd;
    public Color[] colours;
    private int colourIndex = 0;

    private AudioClip gameOverSound;
    private AudioClip accuracySound;
    private AudioClip accuracyBonusSound;
    private AudioClip placeSlabSound;
    public bool magneticSnap = true;

    private float cameraShakeDuration = 2f;
    private float cameraShakeMagnitude = 0.75f;
    /// <summary>
    /// The accumulator grows only while unpaused and resets only after a spawn. Because the timer
    /// starts at zero, the first UFO appears on the first frame with more than 10 slabs, and later
    /// ones follow every 7.5 to 12.5 seconds.
    /// </summary>
    private float ufoGenerationTimerAccumilator = 0f;
    private float ufoGenerationTimer;

    /// <summary>
    /// Fraction of SLAB_WIDTH added on a bonus: 0.2 × 2.0 widens the narrow side by 0.4 units.
    /// </summary>
    public float accuracyBonusScale = 0.2f;
    public int accuracyBonusSteps = 4;
    private int colorCounter = 1;
    public int colorSteps = 6;
    private bool stackVisible = true;
    private bool piecesVisible = true;

    // Dev Panel
    public GameObject devPanel;
    public TMP_InputField minSpeedInput;
    public TMP_InputField startSpeedInput;
    public TMP_InputField speedDeltaInput;
    public TMP_InputField accuracyStepsInput;
    public TMP_InputField colorStepsInput;
    public Slider moveCurveSlider;
    public Slider bonusSizeSlider;
    public Slider accThreshInput;
    public Toggle smoothStepToggle;
    public Toggle magneticSnapToggle;

    public bool piecesBreak = true;

    private float cameraTargetFOV = 60f;

    /// <summary>
    /// Cache of one material per exact colour, shared by every broken piece of that colour.
    /// </summary>
    private List<Material> materialCollection;

    private List<Slab> slabs = new List<Slab>();
    private List<UFO> ufos = new List<UFO>();
    private List<float> accuracyList = new List<float>();

    public Vector3 nextTargetPosition = Vector3.zero;

    /// <summary>
    /// Slab move durations in seconds. moveDuration shrinks by durationChange per slab and is
    /// clamped at minMoveDuration; BeginBuilding resets it to startMoveDuration.
    /// </summary>
    private float startMoveDuration = 2;
    private float moveDuration = 1.5f;
    private float minMoveDuration = 0.5f;
    private float durationChange = 0.0075f;

    private bool paused = false;
    private bool started = false;

    /// <summary>
    /// Waits for GameBase.Init to finish before the calls that depend on it. It then registers
    /// TogglePause as GameBase's pause action and sets each GameBase canvas's plane distance to 1.
    /// </summary>
    private IEnumerator SetupBase()
    {
        yield return StartCoroutine(GameBase.Instance.Init(this));

        ChangeDifficulty(0);
        ChangeLevel(0);

        GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);

        GameBase.Instance.instructionCanvas.GetComponent<Canvas>().planeDistance = 1f;
        GameBase.Instance.levelSelectCanvas.GetComponent<Canvas>().planeDistance = 1f;
        GameBase.Instance.gameplayCanvas.GetComponent<Canvas>().planeDistance = 1f;
        GameBase.Instance.gameOverCanvas.GetComponent<Canvas>().planeDistance = 1f;
        GameBase.Instance.highscoreCanvas.GetComponent<Canvas>().planeDistance = 1f;
    }

    // Use this for initialization
    void Start()
    {
        // Recorded so that each round's scenery camera target starts again from here.
        sceneryCamStartPosition = sceneryCam.transform.position;
        materialCollection = new List<Material>();
        ufoGenerationTimerAccumilator = 0f;

        if (perlinSlabTexture == null)
        {
            perlinSlabTexture = GenerateTexture();
        }

        gameOverSound = Resources.Load("Games/PlatformPlanet/Audio/GameOver") as AudioClip;
        accuracySound = Resources.Load("Games/PlatformPlanet/Audio/Accuracy") as AudioClip;
        accuracyBonusSound = Resources.Load("Games/PlatformPlanet/Audio/AccuracyBonus") as AudioClip;
        placeSlabSound = Resources.Load("Audio/GamesShared/Clink2") as AudioClip;
        sides = new Vector3[4];
        sides[0] = new Vector3(1, 0, 0);
        sides[1] = new Vector3(0, 0, -1f);
        sides[2] = new Vector3(-1f, 0, 0);
        sides[3] = new Vector3(0, 0, 1);

        slabPrefab = Resources.Load("Games/PlatformPlanet/Prefabs/Slab") as GameObject;
        ufoPrefab = Resources.Load("Games/PlatformPlanet/Prefabs/UFO") as GameObject;
        ufoPrefabAlt = Resources.Load("Games/PlatformPlanet/Prefabs/UFO_Alt") as GameObject;
        accuracyMarkerPrefab = Resources.Load("Games/PlatformPlanet/Prefabs/AccuracyMarker") as GameObject;

        // Keeps Update's gameplay block idle until BeginBuilding clears it.
        gameIsOver = true;

        cameraFollow = mainCam.GetComponent<CameraFollow>();

        // GameBase setup runs only when the scene transition manager and GameBase are active;
        // otherwise the scene runs without them.
        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
		{
            StartCoroutine(SetupBase());
        }
    }

    public void SetForwardBackwardLabel(string label)
    {
        forwardBackwardLabel.text = label;
    }

    #region Drawing / Structures

    /// <summary>
    /// Linear search by exact colour equality, so colours that differ only slightly each get their
    /// own Legacy Diffuse material, added to the cache.
    /// </summary>
    public Material GetMaterialForPiece(Color colour)
    {
        foreach (Material m in materialCollection)
        {
            if (m.color == colour)
            {
                return m;
            }
        }

        Material mat = new Material(Shader.Find("Legacy Shaders/Diffuse"));
        mat.color = colour;
        materialCollection.Add(mat);

        return mat;
    }

    /// <summary>
    /// Returns evenly spaced steps from gradientStart to gradientEnd. With colorSteps 6 and
    /// colorCounter 1, calls return factors 1/6, 2/6 … 6/6. After the sixth call the counter passes
    /// 6, the old end becomes the new start, the next colour (wrapping to 0) becomes the end, and
    /// the counter returns to 1. With colorSteps 0 the factor is infinite, which Color.Lerp clamps
    /// to 1, and the segment advances on every call.
    /// </summary>
    public Color PickColorFromGradient()
    {
        float factor = (float)(colorCounter) / (float)(colorSteps);
        Color pickedColor = Color.Lerp(gradientStart, gradientEnd, factor);

        if (++colorCounter > colorSteps)
        {
            colourIndex++;

            if (colourIndex >= colours.Length)
            {
                colourIndex = 0;
            }

            colorCounter = 1;
            gradientStart = gradientEnd;
            gradientEnd = colours[colourIndex];
        }

        return pickedColor;
    }

    public Color PickRandomColor()
    {
        // Each channel is drawn from 0.4 to 0.9, which keeps random colours away from black and
        // white.
        float red = Random.Range(0.4f, 0.9f);
        float green = Random.Range(0.4f, 0.9f);
        float blue = Random.Range(0.4f, 0.9f);

        return new Color(red, green, blue);
    }

    /// <summary>
    /// Averages the accuracyList field. An empty list would give 0/0 = NaN, but UpdateAccuracy only
    /// calls it after adding an entry.
    /// </summary>
    private float GetAverageAccuracy(List<float> accList)
    {
        float result = 0;

        foreach (float acc in accuracyList)
        {
            result += acc;
        }

        result /= accuracyList.Count;

        return result;
    }

    /// <summary>
    /// Returns true when the last slab was snapped onto the one below. Only placements above
    /// accuracyThreshold snap, count toward a bonus or spawn an accuracy marker; every placement is
    /// recorded and added to the score.
    /// </summary>
    public bool UpdateAccuracy(float lastAccuracy)
    {
        bool snap = false;

        if (lastAccuracy > accuracyThreshold)
        {
            // Snapping copies the lower slab's scale and position and lifts the copy by
            // SLAB_HEIGHT, so the top slab sits exactly square on it. This needs at least two
            // slabs.
            if (magneticSnap && slabs.Count >= 2)
            {
                // Size
                slabs[slabs.Count - 1].transform.localScale = slabs[slabs.Count - 2].transform.localScale;

                // Position
                slabs[slabs.Count - 1].transform.position = slabs[slabs.Count - 2].transform.position;
                slabs[slabs.Count - 1].transform.position += new Vector3(0f, Constants.SLAB_HEIGHT, 0);

                snap = true;
            }

            // With accuracyBonusSteps 4, the fourth consecutive accurate placement triggers the
            // bonus and restarts the count. PlayAccuracyBonusSound runs before the reset, so its
            // note uses the full count.
            if (++accuracyCounter >= accuracyBonusSteps)
            {
                PlayAccuracyBonusSound();
                StartCameraShake(0.075f, 0.5f);
                accuracyCounter = 0;

                Slab lastSlab = slabs[slabs.Count - 1];
                Vector3 scale = lastSlab.transform.localScale;

                // Widens the narrower side, using z when the sides are equal. Example: x 1.3 and z
                // 2.0 make x 1.7; x 1.8 would reach 2.2 and is capped at 2.0.
                if (scale.x < scale.z)
                {
                    scale.x += Constants.SLAB_WIDTH * accuracyBonusScale;

                    if (scale.x >= Constants.SLAB_WIDTH)
                    {
                        scale.x = Constants.SLAB_WIDTH;
                    }
                }
                else
                {
                    scale.z += Constants.SLAB_WIDTH * accuracyBonusScale;
                    
                    if (scale.z >= Constants.SLAB_WIDTH)
                    {
                        scale.z = Constants.SLAB_WIDTH;
                    }
                }

                lastSlab.transform.localScale = scale;
                lastSlab.DoParticles();
            }
            else
            {
                PlayAccuracySound();
            }

            GameObject go = Instantiate(accuracyMarkerPrefab);
            AccuracyMarker am = go.GetComponent<AccuracyMarker>();

            if (am != null)
            {
                am.Begin(slabs[slabs.Count - 1].transform.localScale, slabs[slabs.Count - 1].transform.position, 0.5f);
            }
        }
        else
        {
            accuracyCounter = 0;
        }

        // The score is the plain sum of accuracies, so 10 placements at 90 give a score of 900.
        accuracyList.Add(lastAccuracy);
        score += (lastAccuracy);

        accuracyText.text = "Accuracy: " + GetAverageAccuracy(accuracyList).ToString();

        return snap;
    }

    public Vector3 GetNextTargetPosition()
    {
        return nextTargetPosition;
    }

    #endregion

    #region Gameplay

    public void SetGameOver()
    {
        started = false;
        // One delayed UFO for every full ten slabs: 37 slabs give 3 UFOs.
        int upLimit = (int)((slabs.Count * 0.1f));

        for (int j = 0; j < upLimit; j++)
        {
            // Invoke finds GenerateUFO by its name string, so renaming that method silently stops
            // these spawns. Each spawn waits a random 0 to 3 seconds.
            Invoke("GenerateUFO", Random.Range(0f, 3f));
        }

        PlayGameOverSound();

        Debug.LogWarning("GAME OVER");
        gameIsOver = true;
        // The shown score stops easing here, so it is set to the final score.
        scoreUIText.text = "Score: " + score.ToString("F0");

        startButton.interactable = true;
        nextTargetPosition = slabs[slabs.Count / 2].transform.localPosition;
        float s = Mathf.Max(slabs.Count / 10f, 4f);
        cameraFollow.SetOffset(new Vector3(s, s, s));

        StartCoroutine(SetGameOverAfterPan());
    }

    /// <summary>
    /// The 2-second wait lets the camera pan before GameBase switches to its game-over state.
    /// </summary>
    private IEnumerator SetGameOverAfterPan()
    {
        yield return new WaitForSeconds(2f);

        GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);

        uiHeightText.gameObject.SetActive(false);
    }

    private void GenerateUFO()
    {
        Debug.LogWarning("Generating UFO");

        // Random.Range with ints excludes the maximum, so the alternate prefab is picked in 1 of
        // 10 spawns.
        GameObject go = Instantiate((Random.Range(0, 10) == 0)? ufoPrefabAlt : ufoPrefab);
        float scale = Random.Range(1f, 2f);
        go.transform.localScale = new Vector3(scale, scale, scale);
        UFO ufo = go.GetComponent<UFO>();

        int startDir = Random.Range(0, 2);
        Vector3 startPos = ufoStartPos.position;
        Vector3 endPos = ufoEndPos.position;

        // startDir is 0 or 1, so each UFO has an even chance of crossing in either direction
        // between the two marker transforms.
        if (startDir % 2 == 0)
        {
            startPos = ufoEndPos.position;
            endPos = ufoStartPos.position;
        }

        // Both ends are set 0.5 below the next-target marker, and the spawn point is raised 3
        // more, so UFOs start 2.5 units above the current build height.
        startPos.y = nextTargetMarker.transform.position.y - 0.5f;
        endPos.y = startPos.y;

        Vector3 dir = (endPos - startPos).normalized;
        ufo.SetManager(this);
        ufos.Add(ufo);
        ufo.Initialize(mainCam, startPos + new Vector3(0, 3, 0), dir, Random.Range(2f, 4f));
    }

    public void PlaySlabPlaceSound()
    {
        SoundManager.Instance.PlaySFX(placeSlabSound, 1f, Random.Range(0.6f, 0.6f), 0f, false);
    }

    /// <summary>
    /// Removes the UFO from the list before destroying it, so TogglePause and BeginBuilding never
    /// reach a destroyed UFO.
    /// </summary>
    public void DestroyUFO(UFO ufo)
    {
        ufos.Remove(ufo);
        Destroy(ufo.gameObject);
    }

    private void Update()
    {
        // The GameBase pause button is enabled only while a round is started.
        if (!started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
        {
            if (GameBase.GetCurrentInstance() != null)
		    {
                GameBase.Instance.SetPauseButtonInteractable(false);
            }
        }
        else
        {
            if (GameBase.GetCurrentInstance() != null)
		    {
                GameBase.Instance.SetPauseButtonInteractable(true);
            }
		}

        // P and Escape pause only during a round, and when GameBase is active only while its pause
        // button is interactable.
        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (started)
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

        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && GameBase.Instance != null)
		{
			// Hides the planet surface during the intro and while the instructions are shown over
			// the high scores.
			if (GameBase.Instance.GetCurrentState() == GameBase.InternalState.Intro || (GameBase.Instance.GetCurrentState() == GameBase.InternalState.Highscores && GameBase.Instance.instructionCanvas.activeInHierarchy))
        	{
				planetSurface.enabled = false;
			}
			else
			{
				planetSurface.enabled = true;
			}
		}

        if (Input.GetKeyDown(KeyCode.B))
        {
            BeginBuilding();
        }

        if (!gameIsOver)
        {
            // Camera
            sceneryCam.transform.position = Vector3.Lerp(sceneryCam.transform.position, sceneryCamTargetPosition, Time.deltaTime * 10f);

            // Score
            scoreDisplay = Mathf.Lerp(scoreDisplay, score, Time.deltaTime * 10f);
            scoreUIText.text = "Score: " + scoreDisplay.ToString("F0");

            if (ufoGenerationTimerAccumilator > ufoGenerationTimer && slabs.Count > 10)
            {
                GenerateUFO();
                ufoGenerationTimerAccumilator = 0f;
                ufoGenerationTimer = Random.Range(7.5f, 12.5f);
            }

            if (!paused)
            {
                ufoGenerationTimerAccumilator += Time.deltaTime;

                if (SolriVioUtility.GetGameClick() && !devPanel.activeInHierarchy)
                {
                    if (slabs.Count > 0)
                    {
                        // Shows the height before the new slab is added: the base slab counts as
                        // 0.
                        uiHeightText.text = "" + (slabs.Count - 1);

                        // Stop returning true ends the round, and the early return makes sure no
                        // new slab is spawned after game over.
                        if (slabs[slabs.Count - 1].Stop())
                        {
                            SetGameOver();
                            return;
                        }
                    }

                    CreateNewSlab();
                    Vector3 sceneryCamTargetModifier = new Vector3(0, 0.02f, 0);
                    // Each placed slab raises the scenery camera target by 0.02 from where the
                    // camera is now.
                    sceneryCamTargetPosition = sceneryCam.transform.position + sceneryCamTargetModifier;
                }
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Losing focus in a built player pauses an active round. The !paused check matters because
        // TogglePause would otherwise unpause a game that is already paused.
        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && focus == false && !paused && !Application.isEditor)
        {
            if (GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay && GameBase.Instance.IsPauseButtonInteractable())
            {
                TogglePause();
            }
        }
    }

    /// <summary>
    /// Stores the shake settings in fields that CameraShake reads on every frame.
    /// </summary>
    public void StartCameraShake(float magnitude, float duration)
    {
        cameraShakeDuration = duration;
        cameraShakeMagnitude = magnitude;
        StartCoroutine(CameraShake());
    }

    /// <summary>
    /// Shakes only x and y around the position captured at the start, then puts the camera back
    /// there. A stop through StopAllCoroutines skips that restore.
    /// </summary>
    IEnumerator CameraShake()
    {
        float elapsed = 0f;
        Vector3 originalCamPos = mainCam.transform.position;

        while (elapsed < cameraShakeDuration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / cameraShakeDuration;

            // We want to reduce the shake from full power to 0 starting three quarters of the way through
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = Random.Range(-1f, 1f);
            float y = Random.Range(-1f, 1f);

            // Apply damping
            x *= cameraShakeMagnitude * damper;
            y *= cameraShakeMagnitude * damper;

            mainCam.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

        // Fully removing camera shake transform modification
        mainCam.transform.position = originalCamPos;
    }

    /// <summary>
    /// Fills a grayscale texture with Mathf.PerlinNoise sampled at each pixel's integer
    /// coordinates. Apply uploads the pixels to the GPU.
    /// </summary>
    public Texture2D GenerateTexture(int width = 256, int height = 256, float scale = 20)
    {
        Texture2D texture = new Texture2D(width, height);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                float sample = Mathf.PerlinNoise(x, y);
                Color pixelColor = new Color(sample, sample, sample);
                texture.SetPixel(x, y, pixelColor);
            }
        }

        texture.Apply();

        return texture;
    }

    /// <summary>
    /// Creates the texture on first use, so every caller shares one texture.
    /// </summary>
    public Texture2D GetPerlinSlabTexture()
    {
        if (perlinSlabTexture == null)
        {
            perlinSlabTexture = GenerateTexture();
        }

        return perlinSlabTexture;
    }

    /// <summary>
    /// Resets everything for a new round. It must run before clicks do anything, since it clears
    /// gameIsOver and builds the static base slab plus the first moving slab.
    /// </summary>
    public void BeginBuilding()
    {
        SoundManager.Instance.CrossFadeMusic("OMGCircular", 2.5f, 1.0f);

        SoundManager.Instance.SetSFXDelayLevel(0.75f);
        SoundManager.Instance.SetDelayReverbLevel(1.0f);

        gradientStart = colours[0];
        // colourIndex is not reset, so the colours continue from the last round. On the first
        // round it is 0, so the first segment runs from colours[0] to itself.
        gradientEnd = colours[colourIndex];

        started = true;
        paused = false;
        sceneryCamTargetPosition = sceneryCamStartPosition;

        score = scoreDisplay = 0f;

        uiHeightText.gameObject.SetActive(true);
        uiHeightText.text = "";
        accuracyList.Clear();

        moveDuration = startMoveDuration;
        // Stops this component's coroutines, including camera shakes, the game-over pan and piece
        // blinking. Pending Invoke calls are not coroutines and are not cancelled.
        StopAllCoroutines();

        stackHolder.Rotate(Vector3.zero);
        pieceHolder.Rotate(Vector3.zero);

        accuracyCounter = 0;
        bonusesAchieved = 0;

        accuracyText.text = "Accuracy: 0";

        cameraTargetFOV = 60f;

        if (slabs.Count > 0)
        {
            for (int i = 0; i < slabs.Count; i++)
            {
                Destroy(slabs[i].gameObject);
            }

            slabs.Clear();
        }

        foreach (UFO u in ufos)
        {
            Destroy(u.gameObject);
        }

        ufos.Clear();

        // With the list empty, the base slab is placed at y −0.1 + 0.2 = 0.1; it is then made
        // static as the foundation.
        CreateNewSlab();

        slabs[0].isMoving = false;
        slabs[0].transform.position = new Vector3(0, 0.1f, 0);

        foreach (Transform child in pieceHolder)
        {
            Destroy(child.gameObject);
        }

        nextTargetPosition = new Vector3(0, -0.1f, 0);

        startButton.interactable = gameIsOver = false;

        cameraFollow.SetOffset(new Vector3(5, 1.5f, 5));
        // The first moving slab goes at y 0.3. The base slab's creation already cut moveDuration
        // once, so with the defaults this slab moves over 1.9925 s.
        CreateNewSlab();
        GameBase.Instance.StartTimer(false, 0f);
    }

    public float GetTargetFOV()
    {
        return cameraTargetFOV;
    }

    /// <summary>
    /// Places the new slab one SLAB_HEIGHT above the current top slab, or at y 0.1 when there are
    /// none. It links the new slab to the slab below, copies that slab's scale, and then advances
    /// the side and speed for the next call.
    /// </summary>
    public void CreateNewSlab()
    {
        Vector3 modifier = new Vector3(0, Constants.SLAB_HEIGHT, 0);

        if (slabs.Count > 0)
        {
            nextTargetPosition = slabs[slabs.Count - 1].transform.position;
        }
        else
        {
            nextTargetPosition = Vector3.zero;
            nextTargetPosition.y -= 0.1f;
        }

        nextTargetPosition += modifier;
        nextTargetMarker.transform.position = nextTargetPosition;

        GameObject go = Instantiate(slabPrefab, nextTargetPosition, Quaternion.identity, stackHolder);

        Slab s = go.GetComponent<Slab>();

        if (s != null)
        {
            s.SetMoveDuration(moveDuration);
            go.GetComponent<Slab>().SetMoveDirection(nextTargetPosition, sides[currentSide]);
            go.GetComponent<Slab>().isMoving = true;

            if (slabs.Count > 0)
            {
                s.SetBaseSlabReference(slabs[slabs.Count - 1]);
                go.transform.localScale = slabs[slabs.Count - 1].transform.localScale;
            }
        }
        else
        {
            Debug.LogWarning("slab script not found");
        }

        slabs.Add(s);

        if (++currentSide >= sides.Length)
        {
            currentSide = 0;
        }

        // Each slab moves a little faster, with the move duration floored at minMoveDuration. With
        // 2 s start, 0.0075 change and the 0.5 floor, the floor is reached after 200 slabs.
        moveDuration -= durationChange;

        if (moveDuration <= minMoveDuration)
        {
            moveDuration = minMoveDuration;
        }
    }

    /// <summary>
    /// Each piece is a cube with a Rigidbody so it falls under physics. Parenting it to pieceHolder
    /// lets TogglePause freeze it and BeginBuilding delete it.
    /// </summary>
    public void GenerateBrokenPiece(Quaternion rot, Vector3 position, Vector3 scale, Color color)
    {
        GameObject piece = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Renderer r = piece.GetComponent<Renderer>();
        Material m = GetMaterialForPiece(color);
        piece.AddComponent<Rigidbody>();

        r.material = m;
        piece.name = "Piece";
        piece.transform.parent = pieceHolder;
        piece.transform.rotation = rot;
        piece.transform.position = position;
        piece.transform.localScale = scale;
        StartCoroutine(AnimatePiece(piece));
    }

    /// <summary>
    /// A piece lives 8 s of WaitForSeconds time, which keeps counting while paused, then 8 s of
    /// unpaused time. It then blinks off and on at 0.125, 0.0625 and 0.03125 s, about 0.44 s in
    /// all, and is destroyed.
    /// </summary>
    private IEnumerator AnimatePiece(GameObject piece)
    {
        Renderer rend = piece.GetComponent<Renderer>();

        yield return new WaitForSeconds(8f);

        // Done manually, so that flashing stops when the game is paused.
        float waitToStartTimer = 0f;
        float waitToStartDuration = 8f;

        while (waitToStartTimer < waitToStartDuration)
        {
            if (!paused)
            {
                waitToStartTimer += Time.smoothDeltaTime;
            }

            yield return null;
        }

        yield return StartCoroutine(AnimatePieceRendererUtility(rend, false, 0.125f));
        yield return StartCoroutine(AnimatePieceRendererUtility(rend, true, 0.125f));

        yield return StartCoroutine(AnimatePieceRendererUtility(rend, false, 0.0625f));
        yield return StartCoroutine(AnimatePieceRendererUtility(rend, true, 0.0625f));

        yield return StartCoroutine(AnimatePieceRendererUtility(rend, false, 0.03125f));
        yield return StartCoroutine(AnimatePieceRendererUtility(rend, true, 0.03125f));

        Destroy(piece);
    }

    /// <summary>
    /// Sets the visibility first, then waits waitNeeded seconds of unpaused smoothed frame time.
    /// </summary>
    private IEnumerator AnimatePieceRendererUtility(Renderer rend, bool renderEnabled, float waitNeeded)
    {
        rend.enabled = renderEnabled;

        // Done manually, so that flashing stops when the game is paused.
        float waitNeededTimer = 0f;
        float waitNeededDuration = waitNeeded;

        while (waitNeededTimer < waitNeededDuration)
        {
            if (!paused)
            {
                waitNeededTimer += Time.smoothDeltaTime;
            }

            yield return null;
        }
    }

    // These show/hide buttons were created for the dev panel.

    public void ShowHideStack()
    {
        stackVisible = !stackVisible;
        stackHolder.gameObject.SetActive(stackVisible);
    }

    public void ShowHidePieces()
    {
        piecesVisible = !piecesVisible;
        pieceHolder.gameObject.SetActive(piecesVisible);
    }

    public void TogglePiecesFall()
    {
        piecesBreak = !piecesBreak;
    }

    /// <summary>
    /// Stops any playing UFO sound so the game-over sound is heard alone.
    /// </summary>
    public void PlayGameOverSound()
    {
        if (SoundManager.Instance.IsSoundPlaying(UFO.ufoSound))
        {
            SoundManager.Instance.StopSound(UFO.ufoSound);
        }

        SoundManager.Instance.PlaySFXDuck(gameOverSound, 0.85f, 1f, 0f);
    }

    public void PlayAccuracySound()
    {
        int accNoteIncrement = accuracyCounter;
        SoundManager.Instance.PlaySFXScale(accuracySound, accNoteIncrement, SoundManager.ScaleMode.Minor, 1.00f, 0f);
    }

    public void PlayAccuracyBonusSound()
    {
        SoundManager.Instance.PlaySFX(accuracyBonusSound, 1f, 1f, 0f);
        PlayAccuracySound();
        bonusesAchieved++;
    }

    double GetNoteFrequency(float baseFreq, int st)
    {
        // Multiplies by the equal-tempered semitone ratio raised to st, so st 12 gives about twice
        // baseFreq, for example 440 becomes 880.
        double result = baseFreq * Mathf.Pow(1.0594630943592952645618252949463f, st);
        return result;
    }

    /// <summary>
    /// Gives the ratio alone, which does not depend on baseFreq: 12 semitones give about 2.0.
    /// </summary>
    double GetNoteRatio(float baseFreq, int semitones)
    {
        double f = GetNoteFrequency(baseFreq, semitones);
        double result = f / baseFreq;
        return result;
    }

    #endregion

    #region IGame implementation

    public void ChangeDifficulty(int difficulty)
    {
    }

    #region implementation calls right to Old methods which worked

    public void ChangeLevel(int level)
    {
    }

    /// <summary>
    /// Ends the round and returns to the instructions. It also resets the SFX delay level that
    /// BeginBuilding set to 0.75.
    /// </summary>
    public void GoToMenu()
    {
        HUDCanvas.gameObject.SetActive(false);

        started = false;
        for (int i = 0; i < slabs.Count; i++)
        {
            Destroy(slabs[i].gameObject);
        }

        slabs.Clear();
        materialCollection.Clear();

        if (SoundManager.Instance.IsSoundPlaying(UFO.ufoSound))
        {
            SoundManager.Instance.StopSound(UFO.ufoSound);
        }

        GameBase.Instance.GoToInstructions();
        SoundManager.Instance.SetSFXDelayLevel(0f);
    }

    public void StartGame()
    {
        Debug.LogWarning("Start game");

        HUDCanvas.gameObject.SetActive(true);

        // Unpausing through TogglePause rather than just clearing the flag also tells GameBase,
        // unfreezes the pieces and resumes the UFO sound.
        if (paused)
        {
            TogglePause();
        }

        GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
        BeginBuilding();
    }

    #endregion

    public void LevelComplete()
    {
    }

    public void NextLevel()
    {
    }

    public string GetGameTitle()
    {
        return MCP.Text("games_title_game07_maintitle01");
    }

    public string GetGameDatabase()
    {
        return "platformplanet";
    }

    public string GetGameInstruction()
    {
        return MCP.Text("games_title_game07_bodytext01");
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

    #endregion

    /// <summary>
    /// GameBase clears its game-over state before the new round is built.
    /// </summary>
    public void Restart()
    {
        Debug.LogWarning("RESTART");
        GameBase.Instance.CleanUpGameOver();
        BeginBuilding();
    }

    #region Dev Panel Controls

    // for dev panel
    public void ShowHideOptions(bool show)
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f);
        devPanel.SetActive(show);
    }

    /// <summary>
    /// Like the other dev setters, this ignores its argument and reads the input field text. It
    /// falls back to a default when parsing fails and takes the absolute value to remove a minus
    /// sign. A new minimum takes effect at the next slab's clamp.
    /// </summary>
    public void SetMinSpeed(string speed)
    {
        float s = minMoveDuration;

        if (!float.TryParse(minSpeedInput.text, out s))
        {
            s = minMoveDuration;
        }

        s = Mathf.Abs(s);

        Debug.Log("Min Speed changed: " + s.ToString());
        minMoveDuration = s;
    }

    /// <summary>
    /// Applies only from the next BeginBuilding, which copies this value into moveDuration.
    /// </summary>
    public void SetStartSpeed(string speed)
    {
        float s = 2f;

        if (!float.TryParse(startSpeedInput.text, out s))
        {
            s = 2f;
        }

        s = Mathf.Abs(s);

        Debug.Log("Start Speed changed: " + s.ToString());

        startMoveDuration = s;
    }

    public void SetSpeedDelta(string delta)
    {
        // The 0.05 fallback differs from the 0.0075 starting value; with the 2 s start and 0.5 s
        // floor it reaches the floor after 30 slabs instead of 200.
        float d = 0.05f;

        if (!float.TryParse(speedDeltaInput.text, out d))
        {
            d = 0.05f;
        }

        d = Mathf.Abs(d);

        Debug.Log("Speed Delta Vhanged: " + d.ToString());

        durationChange = d;
    }

    public void SetMoveCurve(float curve)
    {
        Debug.Log("Move curve changed: " + moveCurveSlider.value.ToString());
        curveFactor = moveCurveSlider.value;
    }

    public void SetSmoothstep(bool smoothstep)
    {
        smoothStepMove = smoothStepToggle.isOn;
        moveCurveSlider.interactable = !smoothStepMove;
    }

    public void SetMagneticSnap(bool snap)
    {
        magneticSnap = magneticSnapToggle.isOn;
    }

    /// <summary>
    /// The fallback of 3 differs from the starting value of 4. A value of 0 would make every
    /// accurate placement a bonus, because the incremented count is always at least 0.
    /// </summary>
    public void SetAccuracySteps(int steps)
    {
        int s = 3;

        if (!int.TryParse(accuracyStepsInput.text, out s))
        {
            s = 3;
        }

        s = Mathf.Abs(s);

        Debug.Log("Bonus Steps Changed: " + s.ToString());

        accuracyBonusSteps = s;
    }

    public void SetBonusSize(float size)
    {
        Debug.Log("Bonus Size Changed: " + bonusSizeSlider.value.ToString());
        accuracyBonusScale = bonusSizeSlider.value;
    }

    public void SetColorSteps(int steps)
    {
        int s = 16;

        if (!int.TryParse(colorStepsInput.text, out s))
        {
            s = 16;
        }

        s = Mathf.Abs(s);

        Debug.Log("Color steps changed: " + s.ToString());
        colorSteps = s;
    }

    public void SetAccuracyThreshold(float f)
    {
        // The slider value is divided by 10, so 925 sets a threshold of 92.5.
        float aThresh = accThreshInput.value / 10f;
        Debug.Log("Accuracy Threshold Changed: " + aThresh.ToString() + "%");
        accuracyThreshold = aThresh;
    }

    #endregion

    public bool HasStarted()
    {
        return started;
    }

    public int GetScore()
    {
        // Truncates toward zero, so 345.9 becomes 345.
        return (int)score;
    }

    public void OnDestroy()
    {
        // Checks SoundManager.Instance for null before using it, unlike the other sound calls in
        // this class.
        if (SoundManager.Instance != null && SoundManager.Instance.IsSoundPlaying(UFO.ufoSound))
        {
            SoundManager.Instance.StopSound(UFO.ufoSound);
        }

        materialCollection.Clear();
    }

    /// <summary>
    /// Shared by the P and Escape keys, focus loss, StartGame and GameBase, which holds this method
    /// as its pause action. Each call flips the state, so callers check paused first when they only
    /// mean to pause.
    /// </summary>
    public void TogglePause()
    {
        paused = !paused;

        foreach (UFO u in ufos)
        {
            u.SetPaused(paused);
        }

        foreach (Slab s in slabs)
        {
            s.paused = paused;
        }

        if (paused)
        {
            if (SoundManager.Instance.IsSoundPlaying(UFO.ufoSound))
            {
				ufoSoundWasPlaying = true;
                SoundManager.Instance.PauseSound(UFO.ufoSound, true);
            }
        }
        else
        {
            if (ufoSoundWasPlaying)
            {
                SoundManager.Instance.PauseSound(UFO.ufoSound, false);
			}
        }
        
        Rigidbody[] pieces = pieceHolder.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody r in pieces)
        {
            // Kinematic bodies are not moved by the physics simulation, so falling pieces freeze
            // while paused.
            r.isKinematic = paused;
        }

        if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
		{
            GameBase.Instance.ToggleGamePause(paused, TogglePause);
        }
		else
		{
            Debug.LogError("NO PAUSEY!!!!");
		}
    }

    public void CleanUp()
    {
    }
}
