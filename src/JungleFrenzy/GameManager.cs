/*
 * Runs one round of the runner game, wiring itself to the GenerateLevel component on the main
 * camera and tracking lives, pickup score and pickup counts. It drives the start, countdown, pause
 * and game-over flows through GameBase and SoundManager. StartGame resets counters and world
 * pieces, then StartGameAfterTime runs a 3-2-1 countdown before setting started, which Update
 * checks before allowing keyboard pausing. TogglePause, StartGame and LevelComplete send the same
 * set of toggle calls to GenerateLevel, the player's audio and the background ScrollTexture
 * components. The static Instance and the static flags on PlayerController and ScrollTexture are
 * shared state that OnDestroy resets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

namespace JungleFrenzy
{
	/// <summary>
	/// Implements IGame, so several members further down exist to answer that interface and return
	/// fixed values.
	/// </summary>
	public class GameManager : MonoBehaviour, IGame 
    {
		public int lives = 3;
		public bool musicStarted;
        public SpriteAnim cavemanAnim;

		/// <summary>
		/// Assigned in Start, so it stays null until this component's Start has run; a second
		/// GameManager would overwrite it.
		/// </summary>
		public static GameManager Instance = null;
		// Set the GUI element for how many lives we have
		public TextMeshProUGUI livesText;
        /// <summary>
        /// UpdateLivesGUI indexes this by life slot and never touches more than the first three
        /// entries, so it needs at least min(maxLives, 3) images.
        /// </summary>
        public List<Image> livesImages;
		public TextMeshProUGUI scoreText;
		public GameObject gameOverPanel;
        public TextMeshProUGUI countdownText;
        public Color countdownOutlineColour;

        //Animators
        public RectTransform scoreIcon;

        //Pickup Scoring Vars
        int smallPickUps = 0;
        int largePickUps = 0;
        /// <summary>
        /// pickupScore is the real score returned by GetScore; pickupScoreVanity trails it by each
        /// AddScore delay and is the value shown on the score label.
        /// </summary>
        public int pickupScore = 0;
        public int pickupScoreVanity = 0;
        

        //Lives
        public Sprite lifeSprite;
        public Sprite lifeFadedSprite;
        [System.NonSerialized]
        public int maxLives = 3;

        //Distance and Objective Functionality
        [System.NonSerialized]
        public float distToVanityMultiplier = 4f; //Multiplier applied to the distance for Score
        /// <summary>
        /// Being a struct, an entry in objectives cannot be changed in place; ReachedDistance
        /// copies it, edits the copy and writes it back.
        /// </summary>
        public struct Objective {
            public bool complete;
            public int value;
            public System.Action<int> checkCompleteFunc;
        }

        //Bg Gameobjects to toggle ON at Start of game and OFF at
        public List<GameObject> backgroundObjs;
        private AudioClip musicIntro;
        private AudioClip cavemanSound;
        private AudioClip reachedDistanceSound;

        public bool paused;
		public bool started;
        public float startInterval = 3.0f;
        public float startTimer = 0f;
        public GameObject playerObj;
        public GameObject gameElementParent;
        List<Objective> objectives;
        GenerateLevel genLevel;


        /// <summary>
        /// Builds numberOfObjectives distance goals, reusing the list if one exists, e.g. 3 gives
        /// values 500, 1000 and 1500 in shown-distance units, each checked by ReachedDistance with
        /// its own index.
        /// </summary>
        private void SetObjectives(int numberOfObjectives) {
            if (objectives == null) {
                objectives = new List<Objective>();
            } else {
                objectives.Clear();
            }

            for (int i = 0; i < numberOfObjectives; i++) {
                Objective obj = new Objective();
                obj.complete = false;
                obj.value = (i + 1) * 500; //Objectives are numbered first index is 0, so need to add 1

                //At run time on the Gen Level find the index and assign that index to the obj
                obj.checkCompleteFunc = ReachedDistance;

                objectives.Add(obj);
            }
        }

        // Use this for initialization
       
		private void Start () 
		{
			// Instance is set and genLevel is given its back-reference first, because the setup
			// coroutine and later calls go through both.
			Instance = this;
            genLevel = Camera.main.GetComponent<GenerateLevel>();
            genLevel.manager = this; //Reference to Game Manager

            SoundManager.Instance.CueMusicTrack("SwayThisWayLoop"); // for if the music is switched off

            StartCoroutine(SetupBase());

            // These clips are only used later, by the countdown and PlayDistanceReachedSound; the
            // as-cast leaves a field null if the resource is missing or not an AudioClip.
            reachedDistanceSound = Resources.Load("Games/JungleFrenzy/Audio/DistanceMarker") as AudioClip;
            musicIntro = Resources.Load("Audio/Music/SwayThisWayIntro") as AudioClip;
            cavemanSound = Resources.Load("Games/JungleFrenzy/Audio/Caveman") as AudioClip;
        }
		
        /// <summary>
        /// Waits for GameBase.Init to finish before doing anything else; backgrounds stay hidden
        /// until StartGame activates them, and TogglePause is registered as GameBase's in-game
        /// pause action.
        /// </summary>
        private IEnumerator SetupBase() {
            yield return StartCoroutine(GameBase.Instance.Init(this));
            //Setup Levels
            //Setup Gameplay Elements

            ChangeDifficulty(0);
            ChangeLevel(0);

            //Turn off all Backgrounds
            for (int i = 0; i < backgroundObjs.Count; i++) {
                backgroundObjs[i].SetActive(false);
            }

            GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);
        }

        /// <summary>
        /// Type 1 counts a small pickup and type 2 a large one; any other type still adds points
        /// but counts nothing. E.g. AddScore(2, 50) bumps largePickUps and pickupScore by 50 at
        /// once, and the shown score 0.4 s later.
        /// </summary>
        public void AddScore(int _pickupType, int _pickupValue, float _delay = 0.4f) {
            int _amountOfPoints = _pickupValue;
            switch (_pickupType) {
                case 1:
                    smallPickUps++;
                    break;
                case 2:
                    largePickUps++;
                    break;
                default:
                    break;
            }

            this.pickupScore += _amountOfPoints;

            StartCoroutine(AddScoreVanity(_amountOfPoints, _delay));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, and several of these can run at once; each adds only
        /// its own amount, so the shown score catches up with pickupScore once all pending delays
        /// elapse.
        /// </summary>
        IEnumerator AddScoreVanity(int scoreToAdd, float _delay=0.4f) {

            yield return new WaitForSeconds(_delay);

            this.pickupScoreVanity += scoreToAdd;
        }

        /// <summary>
        /// Only the upper bound is clamped; a negative livesToAdd lowers lives with no floor here.
        /// </summary>
        public void AddLives(int livesToAdd=1) {

            lives += livesToAdd;

            if (lives > maxLives) {
                lives = maxLives;
            }
        }

        /// <summary>
        /// Relies on fixed child positions 5, 8, 11 and 13 of the game-over panel, so reordering
        /// the panel's children changes which label receives each value. Distance is shown in
        /// vanity units, truncated to an int.
        /// </summary>
        void SetGameOverPanelText() {
            gameOverPanel.transform.GetChild(5).GetComponent<TextMeshProUGUI>().text = ((int)DistToVanity(genLevel.distanceTravelled)).ToString();

            gameOverPanel.transform.GetChild(8).GetComponent<TextMeshProUGUI>().text = smallPickUps.ToString();
            gameOverPanel.transform.GetChild(11).GetComponent<TextMeshProUGUI>().text = largePickUps.ToString();
            gameOverPanel.transform.GetChild(13).GetComponent<TextMeshProUGUI>().text = GetScore().ToString();
        }

		/// <summary>
		/// started is cleared before the wait, so keyboard pausing stops at once; after one second
		/// sound effects stop, the panel is hidden and LevelComplete freezes the world.
		/// </summary>
		public IEnumerator GameOver()
		{
            ScrollTexture.pauseScrolling = true;
            started = false;
            yield return new WaitForSeconds(1.0f);

            SoundManager.Instance.StopAllSFX();

            gameOverPanel.SetActive(false);

            LevelComplete();
		}

        /// <summary>
        /// Unity's FindObjectsOfType returns only active objects, so inactive particle systems are
        /// left as they are; resuming uses Play on each one found.
        /// </summary>
        void PauseParticleEngines(bool pause) {
            //Find all active particle engines in the scene
            ParticleSystem[] activeParticleEngines = (ParticleSystem[])FindObjectsOfType(typeof(ParticleSystem));

            foreach (var ps in activeParticleEngines) {
                if (pause)
                    ps.Pause();
                else
                    ps.Play();
            }
        }

        /// <summary>
        /// Flips paused and applies the new state to particles, music, GameBase's pause screen, the
        /// world elements, the player's audio and the background scrolling, so two calls restore
        /// the previous state. It hands itself to GameBase.ToggleGamePause as the callback.
        /// </summary>
        public void TogglePause() {
            SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

            paused = !paused;
            PauseParticleEngines(paused);

            if (paused) {
                SoundManager.Instance.FadeOutMusic(1.0f, false);
            } else {
                SoundManager.Instance.FadeInMusic(1.0f);
            }

            // GameBase's pause handling is only involved when SolriVioUtility reports both
            // managers active.
            if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
                GameBase.Instance.ToggleGamePause(paused, TogglePause);
            }

            //Pause All Game World Obj elements
            genLevel.ToggleObstacleMovement(!paused);
            genLevel.ToggleCollectableAnims(!paused);
            genLevel.ToggleWaterAnim(!paused);
            genLevel.TogglePlayerVisualMovement(!paused);
            genLevel.ToggleSignParticleMovement(!paused);

            //Pause Player Audio
            playerObj.GetComponent<PlayerController>().ToggleAudio(paused);

            //Pause Background Obj Elements
            ToggleBackgroundAnim(!paused);
        }

        /// <summary>
        /// Only enables or disables the ScrollTexture component; objects without one are skipped,
        /// and the static ScrollTexture.pauseScrolling flag is separate from this.
        /// </summary>
        public void ToggleBackgroundAnim(bool _enabled) {
            //Go through all the children and find the script, on the object
            for (int i = 0; i < backgroundObjs.Count; i++) {
                ScrollTexture _scrollTexObj = backgroundObjs[i].GetComponent<ScrollTexture>();
                if (_scrollTexObj != null) {
                    _scrollTexObj.enabled = _enabled;
                }
            }
        }

		public void ChangeDifficulty(int _value)
		{
		}

		public void ChangeLevel(int _value)
		{
		}

		/// <summary>
		/// Clears the world and hides the backgrounds, then in debug mode clears the debug flag and
		/// goes to level select, otherwise to the instructions screen.
		/// </summary>
		public void GoToMenu()
		{
            ScrollTexture.pauseScrolling = false;

            DestroyAllGameObjects();

            //Background Object (turn off)
            for (int i = 0; i < backgroundObjs.Count; i++) {
                backgroundObjs[i].SetActive(false);
            }



            if (GameBase.Instance.debug == true)
            {
                GameBase.Instance.debug = false;
                GameBase.Instance.GoToLevelSelect();
            }
            else
            {
                GameBase.Instance.GoToInstructions();
            }

            started = false;
        }

		/// <summary>
		/// If a pause is active, TogglePause both unpauses and re-enables the world; otherwise the
		/// same elements are enabled directly, so both branches leave the world running. Counters,
		/// lives and backgrounds are then reset, the start screen rebuilt and the countdown begun.
		/// </summary>
		public void StartGame()
		{
            if (paused) {
                TogglePause();
            } else {
                genLevel.ToggleObstacleMovement(true);
                genLevel.ToggleCollectableAnims(true);
                genLevel.ToggleWaterAnim(true);
                genLevel.TogglePlayerVisualMovement(true);
                genLevel.ToggleSignParticleMovement(true);

                //Unpause Player Audio
                playerObj.GetComponent<PlayerController>().ToggleAudio(false);

                //Unpause Background Obj Elements
                ToggleBackgroundAnim(true);
            }
           
            countdownText.gameObject.SetActive(true);

            //Set up all gameplay Parms
            pickupScore = 0;
            pickupScoreVanity = 0;
            smallPickUps = 0;
            largePickUps = 0;

            lives = maxLives;

            //Turn on all Backgrounds
            for (int i = 0; i < backgroundObjs.Count; i++) {
                backgroundObjs[i].SetActive(true);
            }

            // Must run before CreateStartScreen so pieces from the previous round are cleared; it
            // also deactivates playerObj, which is reactivated just below.
            DestroyAllGameObjects();
            genLevel.gameElementParent.GetComponent<RectTransform>().localPosition = Vector3.zero;

            //Setup First Appearances of Platforms and Ground
            genLevel.CreateStartScreen();

            //Position the PlayerObj, showing them off
            playerObj.GetComponent<RectTransform>().localPosition = new Vector3(0, -120, 0);
            playerObj.SetActive(true);
            playerObj.GetComponent<PlayerController>().Reset();
            
            // StartCoroutine runs StartGameAfterTime up to its first yield immediately, so this is
            // set back to true, and started to false, before StartGame returns, until "GO!".
            ScrollTexture.pauseScrolling = false;

            GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
            GameBase.Instance.StartTimer(false);
            StartCoroutine(StartGameAfterTime());
		}

        /// <summary>
        /// Timing from "3" to "GO!" is 1.0 + 0.75 + 0.25 + 1.0 = 3 seconds, with the caveman sound
        /// and animation at 1.75 seconds.
        /// </summary>
        private IEnumerator StartGameAfterTime() {
            SoundManager.Instance.FadeOutMusic(1.5f, false);

            if (SoundManager.Instance.GetMusicEnabled()) {
                SoundManager.Instance.PlaySFX(musicIntro, SoundManager.Instance.GetMusicVolume());
            }
            
            // Player input and scrolling stay off for the whole countdown.
            PlayerController.isInit = false;
            ScrollTexture.pauseScrolling = true;
            started = false;
            countdownText.outlineColor = countdownOutlineColour;
            countdownText.outlineWidth = 0.2f;
            countdownText.gameObject.SetActive(false);
            // Turning the object off and on again makes Unity run its OnDisable and OnEnable once
            // more.
            countdownText.gameObject.SetActive(true);
            countdownText.fontSize = 90f;

            countdownText.text = "3";
            yield return new WaitForSeconds(1.0f);

            countdownText.text = "2";
            yield return new WaitForSeconds(0.75f);

            //Get the Cavemans to shake their tails
            SoundManager.Instance.PlaySFX(cavemanSound, 0.5f, 0.85f, 0.25f);
            cavemanAnim.paused = false;
            yield return new WaitForSeconds(0.25f);

            countdownText.text = "1";
            yield return new WaitForSeconds(1.0f);

            countdownText.fontSize = 80f;
            countdownText.text = "GO!";
            PlayerController.isInit = true;
            ScrollTexture.pauseScrolling = false;
            started = true;

            //wait for track to end 
            while (SoundManager.Instance.IsSoundPlaying(musicIntro)) {
                yield return null;
            }

            //Trigger the Loop 
            SoundManager.Instance.CrossFadeMusic("SwayThisWayLoop");
            cavemanAnim.paused = true;
            countdownText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Deactivates rather than destroys pieces and leaves all four GenerateLevel lists empty.
        /// Each loop walks backwards so RemoveAt never shifts an entry not yet visited, and entries
        /// whose objects are already destroyed compare equal to null and are just removed.
        /// </summary>
        private void DestroyAllGameObjects() {
            PlayerController.isInit = false;
            playerObj.SetActive(false);

            //Destroy all ground Objects
            for (int i = genLevel.groundObjects.Count - 1; i >= 0; i--) {
                if (genLevel.groundObjects[i] == null) {
                    genLevel.groundObjects.RemoveAt(i);
                    continue;
                }  else {
                    genLevel.groundObjects[i].SetActive(false);
                    genLevel.groundObjects.RemoveAt(i);
                } 
            }

            //Destroy all Platform Objects
            for (int i = genLevel.platformObjects.Count - 1; i >= 0; i--) {
                if (genLevel.platformObjects[i] == null) {
                    genLevel.platformObjects.RemoveAt(i);
                    continue;
                } else {
                    genLevel.platformObjects[i].SetActive(false);
                    genLevel.platformObjects.RemoveAt(i);
                }
            }

            //Destroy all Obstacle Objects
            for (int i = genLevel.obstacleObjects.Count - 1; i >= 0; i--) {
                if (genLevel.obstacleObjects[i] == null) {
                    genLevel.obstacleObjects.RemoveAt(i);
                    continue;
                } else {
                    genLevel.obstacleObjects[i].SetActive(false);
                    genLevel.obstacleObjects.RemoveAt(i);
                }
            }

            //Destroy all Collectable Objects
            for (int i = genLevel.collectableObjects.Count - 1; i >= 0; i--) {
                if (genLevel.collectableObjects[i] == null) {
                    genLevel.collectableObjects.RemoveAt(i);
                    continue;
                } else {
                    genLevel.collectableObjects[i].SetActive(false);
                    genLevel.collectableObjects.RemoveAt(i);
                }
            }
        }

		/// <summary>
		/// Freezes the same elements that pausing does and moves GameBase to the GameOver state,
		/// but leaves the paused flag untouched.
		/// </summary>
		public void LevelComplete()
		{
            GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);

            SoundManager.Instance.FadeOutMusic(1.5f, true);

            //Pause All Game World Obj elements
            genLevel.ToggleObstacleMovement(false);
            genLevel.ToggleCollectableAnims(false);
            genLevel.ToggleWaterAnim(false);
            genLevel.TogglePlayerVisualMovement(false);
            genLevel.ToggleSignParticleMovement(false);

            //Pause Player Audio
            playerObj.GetComponent<PlayerController>().ToggleAudio(true);

            //Pause Background Obj Elements
            ToggleBackgroundAnim(false);
		}
	
		public void NextLevel()
		{
		}
	
		/// <summary>
		/// Text comes from MCP.Text with these keys.
		/// </summary>
		public string GetGameTitle() {
            return MCP.Text("games_title_game08_maintitle01");
        }

        public string GetGameDatabase() {
            return "junglefrenzy";
        }

        public string GetGameInstruction() {
            return MCP.Text("games_title_game08_bodytext01");
        }

		/// <summary>
		/// A fixed difficulty of -1, no difficulty labels and a single level, whatever difficulty
		/// is asked for.
		/// </summary>
		public int GetDifficulty()
		{
			return -1;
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

		public int GetNumberOfLevels(int _difficulty)
		{
			return 1;
		}
	
		/// <summary>
		/// Restarting is the same as a fresh StartGame, which resets every counter.
		/// </summary>
		public void Restart()
        {
			StartGame();
		}

		private void Update()
		{
           
            // While no round is running, such as during the countdown or after game over, the
            // pause button is disabled when both managers are active; otherwise it is enabled.
            if (!started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
                // Disable pausing the game while Scene Transition Manager is waiting to perform scene transition.
                if (GameBase.GetCurrentInstance() != null) {
                    GameBase.Instance.SetPauseButtonInteractable(false);
                }
            } else {
                if (GameBase.GetCurrentInstance() != null) {
                    GameBase.Instance.SetPauseButtonInteractable(true);
                }
            }

            // P or Escape toggles pause only while a round is running, and respects the pause
            // button's interactable state when the managers are active.
            if (started)
            {
                // If either escape or the P button is pressed, pause the game
                if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
                {
                    if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
                        if (GameBase.Instance.IsPauseButtonInteractable()) {
                            TogglePause();
                        }
                    } else {
                        TogglePause();
                    }
                }
            }

            if (MCP.isDebug)
            {
                UpdateDebugGUI();
            }

            UpdateGUI();
		}

        /// <summary>
        /// E.g. maxLives 3 and lives 1 gives lifeSprite in slot 0 and lifeFadedSprite in slots 1
        /// and 2; slots from index 3 up are never set.
        /// </summary>
        void UpdateLivesGUI() {

            for (int i = 0; i < maxLives; i ++) {
                if (i >= 3) break;
                
                if (i < lives) {
                    //Set Life Boxes
                    livesImages[i].sprite = lifeSprite;
                } else {
                    livesImages[i].sprite = lifeFadedSprite;
                }
                
            }
        }

        /// <summary>
        /// Divides by 1000 per suffix step while the value is 10000 or more. E.g. 1,234,567 becomes
        /// 1234 K, and 25,000,000 becomes 25000 K then 25 M; values under 10000 show as they are.
        /// Past " T" the suffix stops changing but division continues.
        /// </summary>
        void UpdateScoreGUI() {
            int _scoreValue = pickupScoreVanity;
            string _suffix = string.Empty;
            while (_scoreValue >= 10000) {
                switch (_suffix) {
                    case "":
                        _suffix = " K";
                        break;
                    case " K":
                        _suffix = " M";
                        break;
                    case " M":
                        _suffix = " B";
                        break;
                    case " B":
                        _suffix = " T";
                        break;
                    default:
                        break;
                }
                

                _scoreValue = _scoreValue / 1000;
            }

            scoreText.text = _scoreValue + _suffix;
        }

        private void UpdateGUI()
        {
            UpdateLivesGUI();
            UpdateScoreGUI();
        }

        /// <summary>
        /// Auto-pauses on losing focus only in a built player, during Gameplay state, when not
        /// already paused and when the pause button is interactable.
        /// </summary>
        void OnApplicationFocus(bool focus) {

            if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() &&
                !focus &&
                !paused &&
                !Application.isEditor &&
                GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay &&
                GameBase.Instance.IsPauseButtonInteractable()) {
                TogglePause();
            }
        }

        /// <summary>
        /// E.g. 12,600 pixels gives 126 metres, times 4 gives 504.
        /// </summary>
        public float DistToVanity(float dist) {
            //First divide by 100 (because 100 pixels is 1 metre, so we can convert)
            //Then multiply by the vanity multiplier to increase the distance achieved
            return (dist / 100) * distToVanityMultiplier;
        }

        /// <summary>
        /// Looks objects up by name each frame in debug mode, so the scene needs objects named
        /// DistText and SpeedText.
        /// </summary>
        public void UpdateDebugGUI() {

            int _vanityDist = (int)DistToVanity(genLevel.distanceTravelled);
            GameObject.Find("DistText").GetComponent<TextMeshProUGUI>().text = "Dist: " + _vanityDist;
            GameObject.Find("SpeedText").GetComponent<TextMeshProUGUI>().text = "Speed: " + genLevel.moveSpeed.ToString("f2");
        }


        /// <summary>
        /// Used as a function pointer passed to Objectives
        /// </summary>
        /// <param name="objIndex"></param>
        private void ReachedDistance(int objIndex) {
            // An index past the end, or no list at all, logs an error and returns without changing
            // anything.
            if (objectives == null || objIndex > objectives.Count - 1) {
                Debug.LogError("Invalid objective called");
                return;
            }

            if (!objectives[objIndex].complete) {
                // Completes only when the shown distance strictly exceeds the goal, e.g. objective
                // 0 (500) at 12,600 pixels gives 504 and completes; a completed objective is never
                // rechecked.
                if (DistToVanity(genLevel.distanceTravelled) > objectives[objIndex].value) {
                    Objective x = objectives[objIndex];
                    x.complete = true;
                    objectives[objIndex] = x;

                    Debug.LogWarning("Completed Distance Objective");
                }
            }




        }

        /// <summary>
        /// Plays the clip loaded in Start.
        /// </summary>
        public void PlayDistanceReachedSound() {
            SoundManager.Instance.PlaySFX(reachedDistanceSound);
        }

        #region Interface Implementations
        /// <summary>
        /// Returns the immediate pickup total, not the delayed shown value and not distance.
        /// </summary>
        public int GetScore() {
            return pickupScore;
        }

        /// <summary>
        /// The static flags outlive this object, so they are reset here to stop them carrying into
        /// the next scene.
        /// </summary>
        void OnDestroy() {
            started = false;
            PlayerController.isInit = false;
            ScrollTexture.pauseScrolling = false;

            // SoundManager may already be gone during teardown, hence the null check.
            if (SoundManager.Instance != null) {
                SoundManager.Instance.ResetSFX();
            }
        }

        /// <summary>
        /// Removing Memory Not Implemented
        /// </summary>
        public void CleanUp() {
        }
        #endregion 
    }
}
