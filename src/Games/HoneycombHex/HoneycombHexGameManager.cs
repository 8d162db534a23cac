/*
 * Runs a hexagonal crystal-matching game in a Unity scene and connects it to a host GameBase
 * through the IGame members. Start loads sounds, score texts and one level's settings from a JSON
 * levels file, then waits on GameBase.Init. StartGame colours the crystals already in the scene,
 * raises the first rows from below through the GenerateNewLine coroutine and switches GameBase to
 * gameplay. Each frame Update releases queued drops from the top, ends slow motion and freeze when
 * their time is up, drives the five generation indicators, starts a new bottom line when one is
 * due and ends with SetAllSnapped, which tracks whether every crystal is at rest. Crushed chains
 * add score through AddScoreOfChain and UpdateScore, GameOver and HideAndDisableAll clear the
 * board, and a debug-only OnGUI editor changes the same fields and writes levels back to the file.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Games.HoneycombHex
{
    /// <summary>
    /// Holds both level settings, which ReadLevel loads and WriteLevel saves, and per-run state
    /// such as counters, timers and score, which HideAndDisableAll clears between runs. Most of
    /// this state is kept in public or HideInInspector fields rather than passed between methods.
    /// </summary>
    public class HoneycombHexGameManager : MonoBehaviour, IGame
    {
        #region Levels

        /// <summary>
        /// Update and OnGUI do work only in the game state; in the menu state both return at once.
        /// The field starts as menu, its zero value, until StartGame switches it to game.
        /// </summary>
        public enum InternalState
        {
            menu = 0,
            game = 1
        }

        /// <summary>
        /// Information about each level.
        /// </summary>
        public class Level
        {
            /// <summary>
            /// One flag per entry of colorOptions, matched by index; ReadLevel builds
            /// selectedColorOptions from the entries whose flag is true.
            /// </summary>
            public bool[] boolSelectedColours;
            /// <summary>
            /// controlMode is stored as the integer value of the ControlMode enum; WriteLevel casts
            /// it to int and ReadLevel casts it back.
            /// </summary>
            public int numberOfLinesInitially, controlMode;
            public bool targetScoreEnabled, autoCrush, chainReactions, inventoryEnabled,
                rocksEnabled;
            public int initialRockLevel1Probability, initialRockLevel2Probability, initialRockLevel3Probability;
            /// <summary>
            /// Percent chances, one per SmartBombType, in the enum's declaration order.
            /// </summary>
            public int[] smartBombOccurences;
            /// <summary>
            /// Index 0 enables the Mono rune and index 1 the RockOn rune, as
            /// DarkRuneOccurenceProbability reads them.
            /// </summary>
            public bool[] darkRunesEnabled;
            public int monoOccurence, rockOnOccurence, rockOnProbability;
            public bool scoreEnabled, fallFromTheTopEnabled;
            public int minCrystalFallProbability, maxCrystalFallProbability;
            public bool manualBottomUpGenerationEnabled, automaticBottomUpGenerationEnabled;
            /// <summary>
            /// These are doubles here while the matching fields on the manager are floats;
            /// ReadLevel casts each one down when it copies a level in.
            /// </summary>
            public double minGeneratePeriod, generatePeriod, generatePeriodDecreasement, generatePeriodDecreasementPeriod;
            public bool puzzleModeEnabled;
            public bool showFPS;
        }

        #endregion

        #region Enums

        /// <summary>
        /// Index into levels of the level now loaded; ReadLevel, WriteLevel and DeleteLevel update
        /// it.
        /// </summary>
        public int currentLevelNumber = 0;
        /// <summary>
        /// Set in Start: a copy under the persistent data path on a device, or the file inside the
        /// project's Resources folder when running in the editor.
        /// </summary>
        private string pathToLevelsFile = string.Empty;
        /// <summary>
        /// Cleared and refilled from the file on every ReadLevel and WriteLevel call, so it mirrors
        /// the file as it was at the last read.
        /// </summary>
        private List<Level> levels = new List<Level>();
        public TextAsset levelsFile;

        //this should be one of the public methods called when playing actually starts:
        public void StartGame()
        {

            // The string form of StartCoroutine is used, so the FPS loop keeps updating
            // framesPerSec every half second until StopAllCoroutines runs in CloseGame.
            if (showFPS)
            {
                StartCoroutine("calculateFPS");
            }

            // The score and crystal counters restart from zero for each run; numberOfUnsnapped is
            // raised when a crystal starts falling and lowered when crystals are forced to snap,
            // and SetAllSnapped treats zero as rest.
            realTotalScore = 0;
            shownTotalScore = 0;
            numberOfUnsnapped = 0;
            numberOfAwaken = 0;

            // The total-score text and its shadow are shown only when the loaded level has scoring
            // enabled.
            totalScoreText.enabled = scoreEnabled;
            totalScoreTextShadow.enabled = scoreEnabled;

            // The generation indicators are shown only when lines rise from below automatically;
            // code throughout this class expects the indicators array to hold at least five
            // entries.
            if (!automaticBottomUpGenerationEnabled)
            {
                for (int i = 0; i < 5; i++)
                {
                    indicators[i].GetComponent<SpriteRenderer>().enabled = false;
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    indicators[i].GetComponent<SpriteRenderer>().enabled = true;
                }
            }

            //move camera, depending if inventory or not
            if (inventoryEnabled)
            {
                // Only the camera's x position changes; y and z are kept as they are.
                Camera.main.transform.position = new Vector3(53, Camera.main.transform.position.y, Camera.main.transform.position.z);
            }
            else
            {
                Camera.main.transform.position = new Vector3(38, Camera.main.transform.position.y, Camera.main.transform.position.z);
            }

            //puzzle mode
            if (puzzleModeEnabled)
            {
                // The same three flags also switch off the puzzle-mode toggle in the editor, so a
                // saved level cannot start with a conflicting mix.
                if (fallFromTheTopEnabled || automaticBottomUpGenerationEnabled || rocksEnabled)
                {
                    print("Puzzle mode cannot be enabled because at least one of the following is enabled: rocksEnabled, fallFromTheTopEnabled or automaticBottomUpGenerationEnabled");
                    puzzleModeEnabled = false;
                }
            }

            //finds crystals already in the scene and activates them
            foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player"))
            {
                // Only crystals on the main board join activeCrystals; crystals with any other
                // boundary type, such as the line-generation row, are left out of every loop over
                // that list.
                if (obj.GetComponent<Crystal>() != null)
                {
                    if (obj.GetComponent<Crystal>().boundaryType == BoundaryType.main)
                    {
                        activeCrystals.Add(obj.GetComponent<Crystal>());
                        obj.GetComponent<Crystal>().isPartOfActiveCrystals = true;
                    }
                }
            }

            foreach (Crystal crystal in activeCrystals)
            {

                // Entries can be destroyed crystals; a destroyed Unity object compares equal to
                // null, so both checks skip it.
                if (crystal == null || crystal.destroyed)
                {
                    continue;
                }

                //give a random color to the crystal
                crystal.hexSpriteIndex = Random.Range(0, nbOfColours);
                // The integer form of Random.Range excludes its upper bound, so the index lies
                // between 0 and nbOfColours - 1 and always fits selectedColorOptions.
                crystal.color = selectedColorOptions[crystal.hexSpriteIndex];
                //this shouldn't matter of crystal is in kinematci stage
                int startRockLevel = InitialRockLevelProbability();
                // A rock level is rolled for every crystal, but the kinematic check comes first,
                // so a kinematic crystal never takes the rolled level; its sprite is instead
                // tinted with the background colour of the Camera component on this object, not
                // Camera.main.
                if (crystal.GetComponent<Rigidbody2D>().isKinematic)
                {
                    crystal.gameObject.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().color = GetComponent<Camera>().backgroundColor;
                }
                else if (startRockLevel > 0)
                {
                    // A dark-rune type is drawn only when the crystal actually ended up with a
                    // rock level above zero; in this branch the sprite colour is left unchanged.
                    crystal.AddRockLevel(startRockLevel);
                    if (crystal.rockLevel > 0)
                    {
                        crystal.type = (Crystal.Type)DarkRuneOccurenceProbability();
                    }
                }
                else
                {
                    crystal.gameObject.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().color = crystal.color;
                }
            }

            // InitialSettlement waits 0.3 s, then retries TryBruteForceSettle every 0.1 s until
            // allSnapped is true, and only then sets gameReady.
            StartCoroutine(InitialSettlement());

            gameBoardContainer.SetActive(true);

            // Every run starts from the level's initial period; Update then shortens
            // currentGeneratePeriod step by step.
            currentGeneratePeriod = generatePeriod;

            gamePaused = false;

            // InitialConfiguration is invoked after 0.1 s and raises numberOfLinesInitially lines
            // in one GenerateNewLine coroutine.
            Invoke("InitialConfiguration", 0.1f);

            gameOverCanvas.gameObject.SetActive(false);

            // The canvas stays hidden, but each of its children is switched back on so the next
            // game over shows all of them.
            for( int i = 0; i < gameOverCanvas.gameObject.transform.childCount; i++ )
            {
                gameOverCanvas.gameObject.transform.GetChild(i).gameObject.SetActive(true);
            }


            // Each inventory slot's Start is called directly on every run, not left to Unity's
            // one-time call.
            for (int i = 0; i < inventory.Length; i++)
            {
                inventory[i].Start();
            }

            if (inventoryEnabled)
                LoadInventory();

            // The state switches to game only after setup, so Update's gameplay branch starts with
            // the board already prepared.
            internalState = InternalState.game;
            GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
        }
        /// <summary>
        /// Called when players clears the map
        /// </summary>
        public void LevelComplete()
        {
            // The board is cleared before the state changes; in debug builds GoToMenu is called
            // instead of the game-over state, and internalState is set back to menu in both cases.
            HideAndDisableAll();
            if (GameBase.Instance.debug)
            {
                GoToMenu();
            }
            else
            {
                GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
            }
            internalState = InternalState.menu;
        }
        /// <summary>
        /// Called by the GameOverState
        /// </summary>
        public void NextLevel()
        {

        }

        /// <summary>
        /// Returns the title of the game.
        /// </summary>
        public string GetGameTitle()
        {
            return "!HONEYCOMB HEX";
        }

        /// <summary>
        /// Returns the game's database.
        /// Do not use base_blah as it will be added by the GameBase
        /// </summary>
        public string GetGameDatabase()
        {
            return "honeycombhex";
        }


        /// <summary>
        /// Returns the in-game instructions for the game.
        /// </summary>
        public string GetGameInstruction()
        {
            return "!HONEYCOMB HEX";
        }

        /// <summary>
        /// Called by 'GameOverState' in order to know if it should display
        /// "Next Level" or "Change difficulty" button
        /// </summary>
        public int GetDifficulty()
        {
            // Returns 0 for any game, matching the single label from GetDifficultyLabels.
            return 0;
        }

        /// <summary>
        /// Lists the labels of the available difficulty levels. eg:
        /// ["Beginner","Intermediate","Advanced"]
        /// The number of levels is equal to the number of difficulty levels
        /// provided. Therefore, GetDifficulty is expected to return an 
        /// integer in the [0,len-1] range where 'len' is the number of labels
        /// returned here.
        /// </summary>
        public List<string> GetDifficultyLabels()
        {
            List<string> stringList = new List<string>();
            stringList.Add("Levels");
            return stringList;
        }

        /// <summary>
        /// Called by 'GameOverState' in order to know if it should display
        /// "Next Level" (return anything but 0) or 
        /// "Change difficulty" button (return 0).
        /// 'level' contains the current level number being played.
        /// </summary>
        public int GetLevelNumber()
        {
            // Returns 0 for every game, so by the contract above the game-over screen offers the
            // difficulty button instead of Next Level.
            return 0;
        }

        /// <summary>
        /// Called by 'GameOverState' when 'GetLevelNumber' return 0.
        /// Returns the max number of levels. [0-based]
        /// </summary>
        public int GetNumberOfLevels()
        {
            // Returns 1 whatever level data is loaded.
            return 1;
        }



        /// <summary>
        /// Called by 'GameOverState' when 'GetLevelNumber' return 0.
        /// Returns the number of levels for the specific difficulty given
        /// as parameter.
        /// </summary>
        public int GetNumberOfLevels(int _difficulty)
        {
            // The _difficulty argument is ignored and 1 is returned.
            return 1;
        }


        /// <summary>
        /// Called by 'GameOverState' when the user hits the
        /// 'NEXT LEVEL' button.
        /// </summary>
        public void Restart()
        {
            // Clears the board and restores normal time but does not call StartGame, so the board
            // stays hidden until StartGame runs again.
            HideAndDisableAll();
            Reset();
        }

        /// <summary>
        /// Called by 'GameOverState' in order to get the player's score.
        /// </summary>
        public int GetScore()
        {
            // Reads realTotalScore, which gains each batch of points when UpdateScore commits it,
            // ahead of the animated shown score.
            return realTotalScore;
        }

        /// <summary>
        /// Called by 'GameOverState' when the state exits to tell the game
        /// that it should clean up. For example sprites the player might have
        /// make persistent in the game should be removed.
        /// </summary>
        public void CleanUp()
        {
        }
        
        #endregion

        #region Game Tweaks

        /// <summary>
        /// Starts as true, which keeps Update from starting a bottom line and makes
        /// TryBruteForceSettle give up until GenerateNewLine or HideAndDisableAll sets it to false.
        /// </summary>
        [HideInInspector]
        public bool lineGenerationInProgress = true;
        /// <summary>
        /// GenerateNewLine sets gravity to zero on the crystals it lifts and restores this value
        /// once the lift ends.
        /// </summary>
        public float normalGravityScale = 20;

        #endregion

        #region Settings
        /// <summary>
        /// actionCausedByUser is set when you clic on inventory, choose fruit. but not when crystal teleport
        /// </summary>
        [HideInInspector]
        public bool actionCausedByUser = false;

        public float longestHexagonRadius; //always vertical
        /// <summary>
        /// Start sets it from longestHexagonRadius; for example, a longest radius of 2 gives a
        /// shortest radius of 2 / 2 * sqrt(3) ≈ 1.732, and both radii feed the grid maths in
        /// TryBruteForceSettle and TransformToRealPosition.
        /// </summary>
        [HideInInspector]
        public float shortestHexagonRadius; // r = w*sqrt(3)/2

        /// <summary>
        /// Chance that a crystal falls from the top
        /// </summary>
        public int minCrystalFallProbability; // %
        /// <summary>
        /// CrystalFallProbability rolls a whole percent between these two bounds for each crushed
        /// chain.
        /// </summary>
        public int maxCrystalFallProbability; // %

        /// <summary>
        /// Percent chances out of 100 for a new crystal starting with rock level 1, 2 or 3, tested
        /// cumulatively by InitialRockLevelProbability.
        /// </summary>
        public int initialRockLevel1Probability, initialRockLevel2Probability, initialRockLevel3Probability;
        /// <summary>
        /// Percent chance that RockOnRockLevelProbability returns 1.
        /// </summary>
        public int rockOnProbability; //%
        public int[] smartBombOccurences;
        /// <summary>
        /// Percent bands that DarkRuneOccurenceProbability tests in order: Mono first, RockOn
        /// directly after it.
        /// </summary>
        public int monoOccurence, rockOnOccurence; //%

        //FPS
        int framesPerSec;
        public bool showFPS = false;
        #region Old

        // color clinkTimer
        private float clinkTimer = 0.0f;


        /// <summary>
        /// number of colours
        /// </summary>
        [HideInInspector]
        public int nbOfColours;
        /// <summary>
        /// The full palette that the editor offers; selectedColorOptions holds the subset picked
        /// for the current level, in palette order.
        /// </summary>
        public Color[] colorOptions;
        [HideInInspector]
        public Color[] selectedColorOptions;

        /// <summary>
        /// Holds the earliest time at which AddScoreOfChain plays the points sound again, so the
        /// sound plays at most once per 0.125 s.
        /// </summary>
        private float pointSoundtimer;
        #endregion
        #endregion

        #region Achievements/Signals
        /// <summary>
        /// Set by SetAllSnapped when the board stops being at rest; TryBruteForceSettle does
        /// nothing until a full second has passed since then.
        /// </summary>
        private float lastTimeAllSnappedChangedToFalse = 0.0f; //check every second time that every crystal was snapped
        /// <summary>
        /// Passed to PlayPointsSound as a scale step and advanced after each use, so successive
        /// point sounds climb the chromatic scale.
        /// </summary>
        public int pointAddStep;
        /// <summary>
        /// Set when GenerateNewLine finishes its last line.
        /// </summary>
        public float timeOfLastChange;

        /// <summary>
        /// True while numberOfUnsnapped was zero at the last SetAllSnapped call; generation waits
        /// on it when waitToRest is on.
        /// </summary>
        [HideInInspector]
        public bool allSnapped;
        /// <summary>
        /// numberOfUnsnapped counts crystals that have not yet snapped to the grid; it rises in
        /// GenerateOneFromTheTop and falls in GameOver and GenerateNewLine when they force crystals
        /// to snap.
        /// </summary>
        public int numberOfUnsnapped, numberOfAwaken;
        /// <summary>
        /// Records that SetAllSnapped has already brute-force placed every crystal once in the
        /// current rest period; it is cleared when rest is lost.
        /// </summary>
        [HideInInspector]
        public bool allSnappedPositions;


        /// <summary>
        /// Reference count for FreezeCrystals: crystals stay kinematic while it is non-zero.
        /// </summary>
        [HideInInspector]
        public int actionsCausingFreeze = 0;
        /// <summary>
        /// May hold destroyed entries; every loop over it skips null or destroyed crystals instead
        /// of removing them.
        /// </summary>
        [HideInInspector]
        public List<Crystal> activeCrystals;
        #endregion

        #region Private data

        /// <summary>
        /// Starts at menu, its zero value, until StartGame switches it to game.
        /// </summary>
        private HoneycombHexGameManager.InternalState internalState;

        /// <summary>
        /// velocity decides the accuracy rate of the soothing
        /// set to default 8
        /// </summary>
        private int velocityIterations;
        /// <summary>
        /// similar to velocity, but for rotation (twisting) 
        /// set to default 3
        /// </summary>
        private int positionIterations;
        /// <summary>
        /// how much of the positional error is corrected during the call to solving position.
        /// should be as fast as possible
        /// set to default 0.2
        /// </summary>
        private float baumgarteScale;
        #endregion

        #region Control and Switch

        #region Control
        /// <summary>
        /// The order matters: OnGUI draws the modes in this order as a selection grid and uses the
        /// selected index as the value, and Level stores the value as an int.
        /// </summary>
        public enum ControlMode { drawMode, switchMode, drawAndSwitch };
        /// <summary>
        /// The order matters: smartBombOccurences is indexed by it, SmartBombOccurenceProbability
        /// returns position + 1, and the editor lists the types in this order.
        /// </summary>
        public enum SmartBombType { Dynamite, ColourBomb, SloMo, ColourPicker, Freeze };
        public ControlMode controlMode = ControlMode.drawMode;
        public bool autoCrush;
        public bool chainReactions;
        /// <summary>
        /// This and the other control flags are cleared by HideAndDisableAll so no half-finished
        /// gesture carries over into a new run.
        /// </summary>
        [HideInInspector]
        public bool switchControlInProgress = false;

        [HideInInspector]
        public List<Crystal> switchControlFirstSelected;

        [HideInInspector]
        public bool drawControlInProgress = false;
        [HideInInspector]
        public List<Crystal> controlChainSelected; //touch.positions selected while touching, cleared at every new touch.positions
        #endregion

        //When you switch in mini displays of crystals in inventory,
        [HideInInspector]
        public List<GameObject> invisibleSwappingCrystals = new List<GameObject>();

        //for position
        public float cSwitchMiniatureFactor = 0.6f;
        public float cDrawMiniatureFactor = 0.8f;
        #endregion

        #region Gameplay

        public GameObject crystalPrefab;
        public GameObject localScorePrefab;
        public GameObject scoreToBeAddedPrefab;
        public GameObject smartBombPrefab;
        public GameObject icePrefab;
        public GameObject timerPrefab;
        /// <summary>
        /// Five generation indicators are expected; StartGame and Update index entries 0 to 4.
        /// </summary>
        public GameObject[] indicators;
        /// <summary>
        /// When true, the generation countdown stops until allSnapped, and GenerateNewLine freezes
        /// all crystals while a line rises; the debug key 'w' toggles it.
        /// </summary>
        public bool waitToRest;
        public bool automaticBottomUpGenerationEnabled;
        public bool manualBottomUpGenerationEnabled;
        public bool fallFromTheTopEnabled;
        public bool rocksEnabled;
        public int maxRockLevel;
        public bool scoreEnabled;
        public bool puzzleModeEnabled;

        #region Sounds

        /// <summary>
        /// Loaded from Resources in Start together with the other clips.
        /// </summary>
        private AudioClip explosion, implosion, swap;

        #endregion

        #endregion

        #region Inventory/Smart Bombs

        #region Inventory

        /// <summary>
        /// AddNewSmartBombToSlot picks the first unlocked slot whose type matches the bomb;
        /// HideAndDisableAll resets every slot.
        /// </summary>
        public InventorySlot[] inventory;
        public Sprite boundarySprite;
        public Sprite lockedInventorySlotSprite;
        public bool inventoryEnabled = false;
        /// <summary>
        /// Index 0 is Mono and index 1 is RockOn; DarkRuneOccurenceProbability and the editor read
        /// these two entries.
        /// </summary>
        public bool[] darkRunesEnabled;

        #endregion
        #region Sprites

        public List<Sprite> rockSprites;
        public List<Sprite> hexSprites;
        public List<Sprite> smartBombSprites;

        #endregion

        #region Timers

        /// <summary>
        /// Holds at most one timer per Timer.Type through AddTimer; HideAndDisableAll destroys and
        /// clears them all.
        /// </summary>
        [HideInInspector]
        public List<Timer> timers = new List<Timer>();

        #endregion

        #region Bombs
        #region Dynamite

        public int dynamiteRadius;
        #endregion

        #region Time actions

        /// <summary>
        /// Seconds added to Time.time when a freeze starts; Update ends the freeze once Time.time
        /// passes that point.
        /// </summary>
        public float freezeDuration;
        public float slowMotionDuration;
        /// <summary>
        /// The Time.timeScale used during slow motion; StartSlowMotion and PauseGame apply it and
        /// scale fixedDeltaTime with it.
        /// </summary>
        public float slowMotionTimeScale;

        private float freezeFinishTime;
        private float slowMotionFinishTime;

        #endregion

        [HideInInspector]
        public float dynamiteUsedTime = 0.0f;

        /// <summary>
        /// While true, Update shows the indicators in frozen colours and stops the generation
        /// countdown; SetAllSnapped, ActionAfterUserInput and HideAndDisableAll clear it.
        /// </summary>
        [HideInInspector]
        public bool freezeGenerationAfterExplosion; //temporary interruption of generation after a cascade
        #endregion

        #region Actions
        [HideInInspector]
        public bool slowMotionON = false;
        [HideInInspector]
        public bool freezeON = false;

        #region Achievements settings

        /// <summary>
        /// These four flags survive only while a freeze is on, because Update clears them in every
        /// frame without one; freezeMultiBombAchFinished is set when all four are true during one
        /// freeze.
        /// </summary>
        [HideInInspector]
        public bool hasColourBombUsed;
        [HideInInspector]
        public bool hasHexPickerUsed;
        [HideInInspector]
        public bool hasBombUsed;
        [HideInInspector]
        public bool hasTimeWarpUsed;
        [HideInInspector]
        public bool freezeMultiBombAchFinished;

        /// <summary>
        /// Update sets freezeUsedThreeTimes once this count reaches three or more.
        /// </summary>
        [HideInInspector]
        public int freezeUsed = 0;
        [HideInInspector]
        public bool freezeUsedThreeTimes;

        #endregion

        #region Bottom up generation

        /// <summary>
        /// Seconds between automatic bottom lines at the start of a run; Update lowers the current
        /// period by generatePeriodDecreasement every generatePeriodDecreasementPeriod seconds
        /// while it is above minGeneratePeriod.
        /// </summary>
        public float generatePeriod;
        public float generatePeriodDecreasement;
        public float generatePeriodDecreasementPeriod;
        public float minGeneratePeriod;
        /// <summary>
        /// Number of lines raised at the start; the editor label shows twice this as the row count.
        /// </summary>
        public int numberOfLinesInitially;
        private float currentGeneratePeriod;
        /// <summary>
        /// Scaled seconds of unfrozen time since the last line; Update compares it with
        /// currentGeneratePeriod and GenerateNewLine resets it to zero.
        /// </summary>
        private float timeForGeneration = 0.0f;
        /// <summary>
        /// Earliest Time.time at which Update may release the next queued drop from the top.
        /// </summary>
        private float generateFromTopDelay;
        /// <summary>
        /// Drops requested by GenerateOneFromTheTop() that Update has not yet released.
        /// </summary>
        private int generateFromTopPending;

        #region Borders and Crystals Par Row

        /// <summary>
        /// Index of the next pair in leftTop and rightTop that GenerateNewLine moves down; it wraps
        /// back to 0 past the end of leftTop.
        /// </summary>
        private int currentBorderIndex = 0;
        public GameObject[] leftTop;
        public GameObject[] rightTop;

        #endregion

        /// <summary>
        /// Lets Update play the tick sound only on frames where the number of lit indicators
        /// changes.
        /// </summary>
        private int indicatorsActiveLastFrame;
        #endregion

        #region Smartbomb

        /// <summary>
        /// HideAndDisableAll clears this drag state together with the target.
        /// </summary>
        [HideInInspector]
        public bool smartBombDraggingInProgress = false;
        [HideInInspector]
        public Crystal smartBombDragTarget;
        [HideInInspector]
        public List<Crystal> smartBombSelectedCrystals;
        #endregion

        #endregion

        #region Score

        public bool targetScoreEnabled = false;
        public int targetScore = 0;

        /// <summary>
        /// realTotalScore changes when a batch is committed; shownTotalScore changes only through
        /// AddToShownScore and is what the total-score texts display.
        /// </summary>
        private int realTotalScore, shownTotalScore;
        /// <summary>
        /// Points from chains crushed since the last commit, before the multiplier; UpdateScore
        /// multiplies, commits and clears them.
        /// </summary>
        private int scoreBaseToMultiply;
        /// <summary>
        /// Derived from scoreNbOfChains by ScoreMultiplier; it returns to 1 after each commit.
        /// </summary>
        private int scoreMultiplier = 1;
        private int scoreNbOfChains;
        /// <summary>
        /// Time of the first chain in the current batch; SetAllSnapped waits 0.2 s past it before
        /// marking the batch for commit.
        /// </summary>
        private float scoreTimeOfLastAction;
        /// <summary>
        /// When SetAllSnapped marked the batch for commit; Update commits it 2 s later.
        /// </summary>
        private float timeOfLastAllSnapped;

        /// <summary>
        /// Set by SetAllSnapped when a batch waits to be committed and cleared by UpdateScore.
        /// </summary>
        private bool scoreToBeUpdated;
        private Text totalScoreText, totalScoreTextShadow;
        private Text currentScoreText, currentMultiplierText;

        [HideInInspector]
        public int newRocks = 0; //counter to place a darkrune in puzzle mode
        #endregion

        #region Colour dark runes

        public float darkRunePulseDelay;

        /// <summary>
        /// The crystal passed to DrainColors, with the time it happened in monoTimeActivated.
        /// </summary>
        [HideInInspector]
        public Crystal monoSource;
        [HideInInspector]
        public float monoTimeActivated;
        public float monoDuration;
        public float rockOnDuration;
        public Color monoColor;

        [HideInInspector]
        public Crystal rockOnSource;
        [HideInInspector]
        public float rockOnTimeActivated;
        /// <summary>
        /// Set when DarkRuneOccurenceProbability hands out a Mono or RockOn rune, so at most one of
        /// each is handed out until HideAndDisableAll clears the flags.
        /// </summary>
        [HideInInspector]
        public bool containsMono;
        [HideInInspector]
        public bool containsRockOn;

        #endregion

        #region Screens

        public Image gameOverPanel;
        public Text gameOverText;
        public Text gameOverScoreText;

        /// <summary>
        /// False until InitialSettlement sees the board at rest; while false, GenerateNewLine lifts
        /// every crystal with the rising line.
        /// </summary>
        [HideInInspector]
        public bool gameReady = false;
        /// <summary>
        /// Makes GameOver run its body only once per run; HideAndDisableAll clears it.
        /// </summary>
        [HideInInspector]
        public bool gameOver;
        [HideInInspector]
        public bool gamePaused;

        public Canvas gameOverCanvas;
        public Canvas worldCanvas;

        public GameObject gameOverContainer;
        public GameObject gameBoardContainer;

        #endregion

        #region Tweaks settings

        //collider
        public float cColliderA; //width = cColliderA*a
        public float cColliderThreshold; //when should slide push
        //snapping
        public float cSnapTreshold;
        public float cVelocityTreshold;       // set awake to false when speed is lower than threshold
        public float cMinMagnitude;
        public float cAdjustTreshold;          // Adjust a crystal before it hits the borders
        public float cGravityMagnitude;        // acceleration due to gravity when crystal is falling down
        #endregion

        public GameObject darkRunePrefab;

        #region Aiding Achievements
        /// <summary>
        /// Adds the length of every scored chain.
        /// </summary>
        private int numberOfHexesDestroyed = 0;
        public int numberOfBombsUsed = 0;
        #endregion

        #endregion

        #region Editor
        private bool editorOn = false;
        /// <summary>
        /// Shared by ReadLevel and the editor's colour toggles; ReadLevel indexes colorOptions with
        /// it, so it must not be longer than colorOptions.
        /// </summary>
        private bool[] boolSelectedColours;
        /// <summary>
        /// The camera background saved when the editor opens and restored when it closes.
        /// </summary>
        private Color bgColor;
        #endregion

        #region Start
        /// <summary>
        /// This is used by the GUI.Button "Restart"
        /// </summary>
        public void HideAndDisableAll()
        {

            // Every inventory slot is reset before the rest of the run state.
            foreach (InventorySlot slot in inventory)
                slot.Reset();

            //Need to reset slow motion
            StartSlowMotion(false);

            containsMono = false;
            containsRockOn = false;

            // Pausing here stops Update from committing score and advancing generation while the
            // board is torn down.
            gamePaused = true;

            scoreMultiplier = 1;
            scoreBaseToMultiply = 0;
            scoreNbOfChains = 0;
            scoreToBeUpdated = false;

            smartBombDragTarget = null;

            // The texts show shownTotalScore, which is not zeroed here; StartGame zeroes it for
            // the next run.
            totalScoreText.text = shownTotalScore.ToString();
            totalScoreTextShadow.text = shownTotalScore.ToString();
            currentScoreText.enabled = false;
            currentMultiplierText.enabled = false;

            freezeGenerationAfterExplosion = false; //stop freeze if any

            smartBombDraggingInProgress = false;
            switchControlInProgress = false;
            drawControlInProgress = false;

            // Cleared so Update can start a new line in the next run.
            lineGenerationInProgress = false;

            dynamiteUsedTime = 0.0f;
            rockOnTimeActivated = 0.0f;
            monoTimeActivated = 0.0f;
            slowMotionFinishTime = 0.0f;
            freezeFinishTime = 0.0f;
            timeOfLastAllSnapped = 0.0f;
            lastTimeAllSnappedChangedToFalse = 0.0f;
            timeOfLastAllSnapped = 0.0f;
            scoreTimeOfLastAction = 0.0f;

            timeForGeneration = 0.0f;

            gameReady = false;

            // The list is emptied before the crystals are destroyed below.
            activeCrystals.Clear();

            // remove any timer
            foreach (Timer timer in timers)
            {
                // Each timer's GameObject is destroyed before the list is cleared.
                Destroy(timer.gameObject);
            }
            timers.Clear();

            slowMotionON = false;
            freezeON = false;
            slowMotionON = false;

            // After game over the top boundary was raised by four short radii (by TopBoundary, or
            // by GameOver in puzzle mode), and it is lowered again here.
            if (gameOver)
            {
                GameObject.Find("TopBoundary").transform.localPosition -= new Vector3(0, shortestHexagonRadius * 4f);
            }
            // Cleared only after the top-boundary check above reads it.
            gameOver = false;

            // The snapshot is taken before the crystals are destroyed; Unity destroys objects at
            // the end of the frame, so the loops below still see them.
            GameObject[] allObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));

            foreach (GameObject obj1 in GameObject.FindGameObjectsWithTag("Player"))
            {

                Crystal crystal = obj1.GetComponent<Crystal>();
                if (crystal != null)
                {
                    if (crystal.boundaryType == BoundaryType.main)
                    {
                        // Only main-board crystals are destroyed; border pieces and
                        // line-generation crystals tagged the same way are left in place.
                        Destroy(obj1);
                    }
                }
            }

            // Stop and destroy every smartbomb
            foreach (GameObject gameObject in allObjects)
            {
                // Smart bombs are found by name, either the plain name or the name Unity gives a
                // prefab instance.
                if (gameObject.name == "SmartBomb" || gameObject.name == "SmartBomb(Clone)")
                {
                    Destroy(gameObject);
                }
            }


            // Both the game-over and board containers are hidden until StartGame shows the board
            // again.
            gameOverContainer.SetActive(false);
            gameBoardContainer.SetActive(false);
        }

        #endregion

        #region Achievements
        private void ProcessAchievements()
        {

        }
        #endregion

        #region Quit

        /// <summary>
        /// Called just before the user gets the "Are u sure you want to quit" popup
        /// And exit the game. It should be used to retrieve all Physics2D parameters to default
        /// </summary>
        public void CloseGame()
        {

            // Stops every coroutine on this object, including the FPS loop, any rising line and
            // any pending game-over delay.
            StopAllCoroutines();
            Time.timeScale = 1f;
            // fixedDeltaTime is scaled with timeScale here as everywhere else in the class, giving
            // 0.02 s at normal speed.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            // Puts back the Physics2D values that Awake recorded.
            Physics2D.velocityIterations = velocityIterations;
            Physics2D.positionIterations = positionIterations;
            Physics2D.baumgarteScale = baumgarteScale;
            StopLineMoveSoundLooping(); // watch the stop sound
        }

        #endregion

        #region GameOver
        public void GameOver()
        {
            // The gameOver flag makes repeated calls in the same run do nothing.
            if (!gameOver)
            {
                StopLineMoveSoundLooping();
                StartCameraShake(0.5f, 3f);
                PlayExplosionSound();

                gameOver = true;
                foreach (Crystal crystal in activeCrystals)
                {
                    if (crystal == null || crystal.destroyed)
                    {
                        continue;
                    }

                    // Each unsnapped main crystal lowers numberOfUnsnapped as it is forced to
                    // snap, keeping the counter in step with the snapped flags.
                    if (!crystal.snapped && crystal.boundaryType == BoundaryType.main)
                    {
                        numberOfUnsnapped--;
                    }

                    crystal.snapped = true;
                    crystal.Settle();
                }

                // Every tagged object with a Rigidbody2D, border pieces included, becomes
                // kinematic so nothing moves after game over.
                foreach (GameObject gameObject in GameObject.FindGameObjectsWithTag("Player"))
                {
                    if (gameObject.gameObject.GetComponent<Rigidbody2D>() != null)
                    {
                        gameObject.gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                    }
                }

                // Stop all timers
                foreach (Timer timer in timers)
                {
                    // Timers are paused, not removed; HideAndDisableAll destroys them later.
                    timer.PauseCountDown(true);
                }

                // Stop all inventory slots
                foreach (InventorySlot slot in inventory)
                {
                    // Lets each slot refresh its button state now that the game is over.
                    slot.UpdateButtonDisability();
                }

                // Commits any pending batch before the final score text is built.
                UpdateScore();

                // Slow motion is ended first, so the 2 s wait in GameOverBaseAfterTime runs at
                // normal speed.
                StartSlowMotion(false);

                // The board stays visible for 2 s before it is cleared and the host switches to
                // its game-over state.
                StartCoroutine(GameOverBaseAfterTime());

                realTotalScore += scoreBaseToMultiply * scoreMultiplier;
                if (scoreEnabled)
                {
                    // The final-score text is filled only when the level uses scoring, and blanked
                    // otherwise.
                    gameOverScoreText.text = "Final score: " + (realTotalScore).ToString();
                }
                else
                {
                    gameOverScoreText.text = string.Empty;
                }

                if (puzzleModeEnabled)
                {
                    GameObject.Find("TopBoundary").transform.localPosition += new Vector3(0, shortestHexagonRadius * 4f);
                }
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so the delay lengthens if timeScale changes during
        /// it.
        /// </summary>
        private IEnumerator GameOverBaseAfterTime()
        {
            yield return new WaitForSeconds(2f);

            HideAndDisableAll();

            GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);

        }
        #endregion

        #region Misc

        #region TryBruteForceSettel
        /// <summary>
        /// Places crystals exactly on the grid only when every unsnapped crystal is already close
        /// to a grid slot and no line is rising; otherwise it leaves the board as it is.
        /// </summary>
        public void TryBruteForceSettle()
        {
            //check first whether all crystals are in snap position and that there is no pending action
            if (allSnapped || lastTimeAllSnappedChangedToFalse + 1.0f > Time.time)
            {
                // Nothing is done while the board is at rest, or within one second of it losing
                // rest.
                return;
            }
            foreach (Crystal crystal in activeCrystals)
            {
                if (crystal == null || crystal.destroyed)
                {
                    continue;
                }

                if (!crystal.snapped)
                {
                    //compute W2D position of crystal
                    float rc = Mathf.Round((crystal.transform.position.x) / (longestHexagonRadius / 2f * 3f));
                    // Maps the crystal to the nearest column rc, then to the nearest row of
                    // matching parity (even columns even rows, odd columns odd rows). For example,
                    // with longest radius 2 and shortest radius 1.732, a crystal at (3.1, 1.8)
                    // gives rc = round(3.1 / 3) = 1 and row = round((1.732 + 1.8) / 3.464) * 2 - 1
                    // = 1.
                    Vector2 after = new Vector2(rc, Mathf.Round((rc % 2f * shortestHexagonRadius + crystal.transform.position.y) / (shortestHexagonRadius * 2f)) * 2f - rc % 2f);
                    // The slot's world position is column * 1.5 * longestHexagonRadius across and
                    // row * shortestHexagonRadius up, the same result as TransformToRealPosition.
                    // In the example above this gives (3, 1.732), about 0.12 from the crystal.
                    Vector2 snapPosition = new Vector2(after.x * longestHexagonRadius / 2 * 3, after.y * shortestHexagonRadius);

                    // One crystal beyond cSnapTreshold, or a line still rising, cancels the whole
                    // pass, so crystals are settled all together or not at all.
                    if (((Vector3)snapPosition - crystal.transform.position).magnitude > cSnapTreshold || lineGenerationInProgress)
                        return;
                }
            }
            //place all crystals at their exact location and freeze them
            print("BruteForceSettle applied");
            // Only crystals still unsnapped are placed; snapped ones are left alone.
            foreach (Crystal crystal in activeCrystals)
            {
                if (crystal == null || crystal.destroyed)
                {
                    continue;
                }

                if (!crystal.snapped)
                {
                    crystal.BruteForceSettle();
                }
            }
            // With waitToRest on, the snapped state is recomputed at once so generation can resume
            // without waiting for the next Update.
            if (waitToRest)
            {
                SetAllSnapped();
            }
        }
        #endregion

        #region On destroy
        /// <summary>
        /// Puts global time and physics settings back even when the object is destroyed without
        /// CloseGame being called.
        /// </summary>
        void OnDestroy()
        {
            CloseGame();
        }
        #endregion

        #region Camera Shake
        private float cameraShakeDuration = 1f;
        private float cameraShakeMagnitude = 1f;
        /// <summary>
        /// The parameters are kept in fields that the coroutine reads on every frame, so a second
        /// shake started before the first ends changes the first shake's magnitude and duration
        /// too.
        /// </summary>
        public void StartCameraShake(float magnitude, float duration)
        {
            cameraShakeDuration = duration;
            cameraShakeMagnitude = magnitude;
            StartCoroutine(CameraShake());
        }

        IEnumerator CameraShake()
        {
            float elapsed = 0.0f;

            // The start position is captured once and restored at the end; anything else that
            // moves the camera during a shake is undone when the shake ends.
            Vector3 originalCamPos = Camera.main.transform.position;

            while (elapsed < cameraShakeDuration)
            {

                elapsed += Time.deltaTime;

                float percentComplete = elapsed / cameraShakeDuration;
                // The damper stays at 1 for the first 75% of the shake, then falls in a straight
                // line to 0. For example, at 87.5% it is 1 - clamp(4 * 0.875 - 3) = 0.5.
                float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

                float x = Random.Range(-1f, 1f);
                float y = Random.Range(-1f, 1f);

                x *= cameraShakeMagnitude * damper;
                y *= cameraShakeMagnitude * damper;

                // Only x and y are jittered; z is kept so the camera's depth does not change.
                Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

                yield return null;
            }

            Camera.main.transform.position = originalCamPos;
        }
        #endregion

        #endregion

        #region Update

        void Update()
        {
            // Runs before the state switch, so it also works in the menu state; it releases at
            // most one queued drop per frame, spaced 0.5 to 1 s apart, and the counter goes down
            // even when GenerateOneFromTheTop declines to spawn after game over.
            if (generateFromTopPending > 0 && Time.time > generateFromTopDelay)
            {
                int colourIndex = Random.Range(0, nbOfColours);
                GenerateOneFromTheTop(colourIndex, InitialRockLevelProbability());
                generateFromTopPending--;
                generateFromTopDelay = Time.time + Random.Range(0.5f, 1f);
            }

            switch (internalState)
            {
                case InternalState.menu:
                    {
                        break;
                    }
                case InternalState.game:
                    {
                        // A batch that SetAllSnapped marked is committed 2 s after it was marked,
                        // unless AddScoreOfChain or another caller commits it sooner.
                        if (timeOfLastAllSnapped + 2f < Time.time && scoreToBeUpdated && !gamePaused)
                        {
                            UpdateScore();
                        }

                        // Slow motion ends once Time.time passes its finish time, and the speed-up
                        // sound plays.
                        if (slowMotionON && !gamePaused && Time.time > slowMotionFinishTime)
                        {
                            StartSlowMotion(false);
                            PlaySlowMoSound(false);
                        }

                        if (freezeON && !gamePaused && Time.time > freezeFinishTime)
                        {
                            StartFreezeAction(false);
                        }

                        // The four bomb flags count toward the achievement only while a freeze is
                        // running; Update clears them in every frame without one.
                        if (freezeON)
                        {
                            if (hasBombUsed && hasColourBombUsed && hasHexPickerUsed && hasTimeWarpUsed)
                            {
                                freezeMultiBombAchFinished = true;
                            }
                        }
                        else
                        {
                            hasBombUsed = false;
                            hasColourBombUsed = false;
                            hasHexPickerUsed = false;
                            hasTimeWarpUsed = false;
                        }

                        if (freezeUsed >= 3)
                        {
                            freezeUsedThreeTimes = true;
                        }

                        //indicator colours
                        Color activeColor = Color.white;
                        Color inactiveColor = new Color(0.235f, 0.235f, 0.235f);
                        Color frozenActiveColor = new Color(0f, 0.7f, 1f);
                        Color frozenInactiveColor = new Color(0.235f, 0.235f, 0.6f);
                        Color alertColor = Color.red;
                        Color onColor, offColor, blinkColor;

                        // && binds tighter than ||, so this reads (waitToRest && !allSnapped) ||
                        // explosion freeze || freeze || paused; in any of these the countdown
                        // stops and the indicators take frozen colours that do not blink.
                        if (waitToRest && !allSnapped || freezeGenerationAfterExplosion || freezeON || gamePaused)
                        {
                            onColor = frozenActiveColor;
                            offColor = frozenInactiveColor;
                            blinkColor = onColor;
                        }
                        else
                        {
                            // timeForGeneration uses scaled deltaTime, so slow motion stretches
                            // the countdown in real time.
                            timeForGeneration += Time.deltaTime;
                            onColor = activeColor;
                            offColor = inactiveColor;
                            blinkColor = offColor;

                            // lastDecreaseTime is the latest whole multiple of the decrease
                            // period, and the test passes only in the frame whose time step
                            // crosses it. For example, with a period of 10, a time of 30.01 and
                            // deltaTime 0.02 it passes, and one frame later, at 30.03, it does
                            // not; Time.time counts from launch, not from StartGame.
                            float lastDecreaseTime = Mathf.Floor(Time.time / generatePeriodDecreasementPeriod) * generatePeriodDecreasementPeriod;
                            if (automaticBottomUpGenerationEnabled && !gameOver && !gamePaused && lastDecreaseTime < Time.time && lastDecreaseTime > Time.time - Time.deltaTime && currentGeneratePeriod > minGeneratePeriod)
                            {
                                currentGeneratePeriod -= generatePeriodDecreasement;
                            }
                        }

                        if (automaticBottomUpGenerationEnabled && !gameOver && !gamePaused)
                        {
                            // 0 + deltaTime equals deltaTime exactly, so this is true only in the
                            // first counted frame after GenerateNewLine resets the timer, and it
                            // sets every indicator back to the off colour.
                            if (timeForGeneration == Time.deltaTime)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    indicators[i].GetComponent<SpriteRenderer>().color = offColor;
                                }
                            }

                            int activeIndicators = 0;
                            // Lights indicator i when the timer passes i sixths of the period,
                            // counting down from 5 to find the highest one. For example, with a
                            // period of 12 and a timer of 5 s, the thresholds are about 2, 4, 6, 8
                            // and 10, so 2 indicators light.
                            for (int i = 5; i > 0; i--)
                            {
                                if (timeForGeneration > currentGeneratePeriod * (0.1666f * i))
                                {
                                    activeIndicators = i;
                                    break;
                                }
                            }

                            // The tick sounds only when the lit count changes and at least one
                            // indicator is lit.
                            if (activeIndicators != indicatorsActiveLastFrame && activeIndicators > 0)
                            {
                                PlayClockTickSound();
                            }
                            indicatorsActiveLastFrame = activeIndicators;

                            for (int i = 0; i < activeIndicators; i++)
                            {
                                indicators[i].GetComponent<SpriteRenderer>().color = onColor;
                            }

                            //blink before a new line arrives
                            if (timeForGeneration > currentGeneratePeriod - 0.4f)
                            {
                                // In the last 0.4 s the checks below alternate blinkColor and
                                // onColor every 0.1 s, each later check overriding the earlier
                                // ones in the same frame; in the frozen state blinkColor equals
                                // onColor, so nothing visibly blinks.
                                for (int i = 0; i < 5; i++)
                                {
                                    indicators[i].GetComponent<SpriteRenderer>().color = blinkColor;
                                }
                            }
                            if (timeForGeneration > currentGeneratePeriod - 0.3f)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    indicators[i].GetComponent<SpriteRenderer>().color = onColor;
                                }
                            }
                            if (timeForGeneration > currentGeneratePeriod - 0.2f)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    indicators[i].GetComponent<SpriteRenderer>().color = blinkColor;
                                }
                            }
                            if (timeForGeneration > currentGeneratePeriod - 0.1f)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    indicators[i].GetComponent<SpriteRenderer>().color = onColor;
                                }
                            }
                            // Once the period is used up, the indicators turn red and stay red
                            // until GenerateNewLine resets the timer; lineGenerationInProgress
                            // keeps a second line from starting while one is rising.
                            if (timeForGeneration > currentGeneratePeriod)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    indicators[i].GetComponent<SpriteRenderer>().color = alertColor;
                                }
                                if (!lineGenerationInProgress)
                                {
                                    StartCoroutine(GenerateNewLine(false, 1));
                                }
                            }
                        }

                        // Outside the debug block, so 'q' brute-force settles every live crystal,
                        // snapped or not, in any build.
                        if (Input.GetKeyDown("q"))
                        {
                            print("BruteForceSettle applied");
                            foreach (Crystal crystal in activeCrystals)
                            {
                                if (crystal == null || crystal.destroyed)
                                {
                                    continue;
                                }
                                crystal.BruteForceSettle();
                            }
                        }

                        // The keys below restart, start or clear the board, spawn drops and bombs,
                        // and toggle gameplay flags, and are read only when MCP.isDebug is set.
                        if (MCP.isDebug)
                        {
                            if (Input.GetKeyDown("m"))
                            {
                                Restart();
                            }
                            if (Input.GetKeyDown("p"))
                            {
                                gamePaused = !gamePaused;
                                Pause();
                            }
                            if (Input.GetKeyDown("x"))
                            {
                                StartGame();
                            }
                            if (Input.GetKeyDown("z"))
                            {
                                HideAndDisableAll();
                            }
                            if (!gameOver && !gamePaused)
                            {
                                if (Input.GetKeyDown("h"))
                                {
                                    GenerateOneFromTheTop();
                                }
                                if (Input.GetKeyDown("r"))
                                {
                                    AddNewSmartBombToSlot(SmartBombType.Dynamite);
                                }
                                if (Input.GetKeyDown("t"))
                                {
                                    AddNewSmartBombToSlot(SmartBombType.SloMo);
                                }
                                if (Input.GetKeyDown("w"))
                                {
                                    waitToRest = !waitToRest;
                                }
                                if (Input.GetKeyDown("a"))
                                {
                                    autoCrush = !autoCrush;
                                }
                                if (Input.GetKeyDown("c"))
                                {
                                    chainReactions = !chainReactions;
                                }
                            }
                        }

                        // Runs every frame in the game state, after the other checks, so the next
                        // frame sees the new allSnapped value.
                        SetAllSnapped();
                        break;
                    }
            }
        }

        /// <summary>
        /// Updates the unsnapped variable and each time it is true for two seconds,
        /// applies brute force crystals placement
        /// </summary>
        public void SetAllSnapped()
        {
            // Zero unsnapped crystals counts as rest; anything else counts as movement.
            if (numberOfUnsnapped == 0)
            {
                // A pending batch is marked for commit only when it has points, at least 0.2 s
                // have passed since its first chain and it is not marked yet; marking also lifts
                // the pause in generation that follows an explosion.
                if (scoreBaseToMultiply > 0 && Time.time - 0.2f > scoreTimeOfLastAction && !scoreToBeUpdated)
                {
                    timeOfLastAllSnapped = Time.time;
                    scoreToBeUpdated = true;
                    freezeGenerationAfterExplosion = false;
                }

                // The scan over every GameObject runs only until one pass succeeds in a rest
                // period, because allSnappedPositions then stays true until rest is lost.
                if (!allSnappedPositions)
                {
                    bool all = true;
                    GameObject[] allObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
                    foreach (GameObject obj in allObjects)
                    {
                        Crystal cr = obj.GetComponent<Crystal>();

                        // Any awake Rigidbody2D on a live main-board crystal means physics is
                        // still settling, so the brute-force pass is postponed.
                        if (cr != null && cr.boundaryType == BoundaryType.main && !cr.destroyed && obj.GetComponent<Rigidbody2D>().IsAwake())
                        {
                            all = false;
                            break;
                        }
                    }
                    // When every main crystal's body is asleep, each live crystal is placed
                    // exactly once and the flag stops further passes.
                    if (all)
                    {
                        foreach (Crystal cr in activeCrystals)
                        {
                            if (cr == null || cr.destroyed)
                            {
                                continue;
                            }

                            cr.BruteForceSettle();
                        }
                        allSnappedPositions = true;
                    }
                }
                allSnapped = true;
            }
            else if (allSnapped)
            {
                lastTimeAllSnappedChangedToFalse = Time.time;
                allSnapped = false;
                allSnappedPositions = false;
            }
        }
        #endregion

        #region Crystal actions
        #region After actions
        /// <summary>
        /// Scores the chain first, then, when falling crystals are on and no freeze is running,
        /// queues some drops from the top in proportion to the chain's length.
        /// </summary>
        public void ActionAfterCrushingSeveralCrystals(List<Crystal> list, bool generate)
        {
            AddScoreOfChain(list);

            // The loop bound calls CrystalFallProbability again on every pass, so it is rerolled
            // on each iteration rather than fixed once before the loop.
            if (fallFromTheTopEnabled && generate && !freezeON)
                for (int i = 0; i < CrystalFallProbability(list.Count); i++)
                {
                    GenerateOneFromTheTop();
                }
        }


        /// <summary>Generates without delay, but up to 5 in a quick succession, due to 
        /// delay set in update that takes counter value into consideration
        /// </summary>
        public void GenerateOneFromTheTop()
        {
            // Only queues the request; Update releases queued drops one by one, 0.5 to 1 s apart.
            generateFromTopPending++;
        }

        /// <summary>
        /// Generates a crystal immediately
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rockLvl"></param>
        public void GenerateOneFromTheTop(int index, int rockLvl)
        {

            // Returns without spawning after game over or whenever the host is not in its gameplay
            // state.
            if (gameOver || GameBase.Instance.GetCurrentState() != GameBase.InternalState.Gameplay)
            {
                return;
            }

            // The default spawn row, used unless the tallest chosen column is already near it.
            int height = 22;
            // One entry per column, 11 in all, starting just below the bottom row, even columns at
            // -2 and odd at -1, the same rows GenerateNewLine fills.
            int[] minHeights = new int[11];
            for (int i = 0; i < 11; i++)
                minHeights[i] = i % 2 == 0 ? -2 : -1;

            // The two outer columns get a height that no real column reaches, so they are never
            // chosen as lowest.
            minHeights[0] = 100;
            minHeights[10] = 100;

            //find which top column is the lowest
            foreach (Crystal crystal in activeCrystals)
            {
                if (crystal == null || crystal.destroyed)
                {
                    continue;
                }

                // For a crystal, hex y minus z equals its row, so each entry ends as the row of
                // the column's highest crystal. For example, column 3, row 5 becomes hex (3, 1,
                // -4) and 1 - (-4) = 5.
                if (Mathf.RoundToInt(crystal.hexPosition.y) - Mathf.RoundToInt(crystal.hexPosition.z) > minHeights[Mathf.RoundToInt(crystal.hexPosition.x)])
                {
                    minHeights[Mathf.RoundToInt(crystal.hexPosition.x)] = Mathf.RoundToInt(crystal.hexPosition.y) - Mathf.RoundToInt(crystal.hexPosition.z);
                }
            }
            //flatten, preferring a lower column to the right
            int index2 = 0;
            // Only columns 1 to 9 are compared. A column more than two rows below both of its
            // neighbours counts as one row below the lower neighbour: neighbours at 8 and 10 lift
            // a column at 2 to 7, so narrow pits are not chosen.
            for (int i = 1; i < 10; i++)
            {
                if (minHeights[i - 1] > minHeights[i] + 2 && minHeights[i + 1] > minHeights[i] + 2)
                {
                    minHeights[i] = Mathf.Min(minHeights[i - 1], minHeights[i + 1]) - 1;
                }
                if (minHeights[index2] > minHeights[i])
                {
                    index2 = i;
                }
                else if (minHeights[index2] == minHeights[i] && Random.Range(0, 2) == 1)
                {
                    index2 = i;
                }
            }

            GameObject g = Instantiate(crystalPrefab);
            g.GetComponent<Rigidbody2D>().isKinematic = true; // Set this back to false after crystal snap
            // When the chosen column's top has reached row 21 or more, the crystal appears two
            // rows above it. For example, a top at 22 gives row 24.
            if (minHeights[index2] >= height - 1)
            {
                height = minHeights[index2] + 2;
            }
            // Even columns need even rows and odd columns odd rows. For example, column 3 with row
            // 22 moves up to row 23.
            if (index2 % 2 == 0 && height % 2 == 1)
            {
                height--;
            }
            else if (index2 % 2 == 1 && height % 2 == 0)
            {
                height++;
            }
            Crystal crystal1 = g.GetComponent<Crystal>();

            crystal1.SetPosition(index2, height);
            // hexPosition must match the unit position, since chain search, height scans and
            // GenerateNewLine all work from it.
            crystal1.hexPosition = TransformToHexCoord(new Vector2(index2, height));
            crystal1.FixCollider();
            // isActive is 1 while the crystal is set up and goes back to 0 below, before the
            // crystal starts to fall.
            crystal1.isActive = 1;
            crystal1.color = selectedColorOptions[index];
            crystal1.timeOfLastRockOn = 0.0f;
            crystal1.hexSpriteIndex = index;
            crystal1.AddRockLevel(rockLvl);
            g.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().color = Color.white;

            if (crystal1.rockLevel > 0)
            {
                crystal1.type = (Crystal.Type)DarkRuneOccurenceProbability();
            }

            // The body goes from kinematic to dynamic within this call, so the crystal falls under
            // gravity from the next physics step.
            crystal1.GetComponent<Rigidbody2D>().isKinematic = false;

            crystal1.isActive = 0;
            crystal1.fallingDown = true;
            crystal1.snapped = false;

            // The crystal is lifted one unit, and its collider ignores the collider of the object
            // tagged Finish so it can fall past it.
            g.transform.localPosition += Vector3.up;
            Physics2D.IgnoreCollision(GameObject.FindGameObjectWithTag("Finish").GetComponent<Collider2D>(), g.GetComponent<Collider2D>());

            // The new crystal counts as unsnapped, so the next SetAllSnapped sees the board as
            // moving.
            numberOfUnsnapped++;
            crystal1.crushingFromBeginning = true;
            activeCrystals.Add(crystal1);
            crystal1.isPartOfActiveCrystals = true;

            PlayFallSound();
        }
        #endregion

        #region Probabilities
        /// <summary>
        /// Returns how many drops to queue for a chain of nb crystals. The integer Random.Range
        /// excludes the max, so with the +1 the percent lies between min + 1 and max; for example,
        /// a roll of 29 gives 30%, and 7 crystals give round(2.1) = 2 drops.
        /// </summary>
        private int CrystalFallProbability(int nb)
        {
            int probability = Random.Range(minCrystalFallProbability, maxCrystalFallProbability) + 1;
            return Mathf.RoundToInt(nb * probability / 100f);
        }
        /// <summary>
        /// Rolls a whole number from 1 to 100 and compares it with the three percentages in order,
        /// returning 0 at once when rocks are off.
        /// </summary>
        private int InitialRockLevelProbability()
        {
            if (!rocksEnabled) return 0;
            int result = Random.Range(0, 100) + 1;
            // With chances 10, 5 and 5, rolls 1 to 10 give level 1, 11 to 15 give level 2, 16 to
            // 20 give level 3, and 21 to 100 give 0.
            if (result <= initialRockLevel1Probability)
            {
                return 1;
            }
            else if (result <= initialRockLevel1Probability + initialRockLevel2Probability)
            {
                return 2;
            }
            else if (result <= initialRockLevel1Probability + initialRockLevel2Probability + initialRockLevel3Probability)
            {
                return 3;
            }
            else
                return 0;
        }
        /// <summary>
        /// Returns 1 with rockOnProbability percent chance, otherwise 0.
        /// </summary>
        public int RockOnRockLevelProbability()
        {
            int result = Random.Range(0, 100) + 1;
            if (result <= rockOnProbability)
            {
                return 1;
            }
            else
                return 0;
        }
        /// <summary>
        /// Walks the per-type percentages as adjacent bands on a 1 to 100 roll and returns the
        /// position of the type plus 1, or 0 when the roll lands past every band.
        /// smartBombOccurences must hold an entry for every SmartBombType.
        /// </summary>
        public int SmartBombOccurenceProbability()
        {
            int result = Random.Range(0, 100) + 1;
            int tempcounter = 0;
            for (int i = 0; i < System.Enum.GetValues(typeof(SmartBombType)).Length; i++)
            {
                // For example, with chances [10, 5, 0, 0, 5] a roll of 12 misses the first band (1
                // to 10) and hits the second (11 to 15), returning 2 for ColourBomb.
                if (result > tempcounter && result <= tempcounter + smartBombOccurences[i])
                {
                    return i + 1;
                }
                tempcounter += smartBombOccurences[i];
            }
            return 0;
        }
        /// <summary>
        /// Returns 1 for Mono, 2 for RockOn or 0 for none; callers cast it to Crystal.Type. Each
        /// rune is handed out only while none of that kind exists yet, and a disabled rune returns
        /// 0 without setting its flag.
        /// </summary>
        public int DarkRuneOccurenceProbability()
        {
            int result = Random.Range(0, 100) + 1;
            // A roll in the Mono band while a Mono already exists falls through to the RockOn
            // test, which needs result > monoOccurence, so it returns 0.
            if (result <= monoOccurence && !containsMono)
            {
                if (!darkRunesEnabled[0]) return 0;
                containsMono = true;
                return 1;
            }
            else if (result > monoOccurence && result <= rockOnOccurence + monoOccurence && !containsRockOn)
            {
                if (!darkRunesEnabled[1]) return 0;
                containsRockOn = true;
                return 2;
            }
            else return 0;
        }
        #endregion

        #region Freeze/Unfreeze
        /// <summary>
        /// Calls must come in pairs: each freeze(true) raises the count and each freeze(false)
        /// lowers it. Crystals turn dynamic again only when the count is back at exactly 0; for
        /// example, two overlapping freezes go 1, 2, 1, 0.
        /// </summary>
        public void FreezeCrystals(bool freeze)
        {
            if (freeze)
            {
                actionsCausingFreeze++;
            }
            else
            {
                actionsCausingFreeze--;
            }
            if (actionsCausingFreeze == 0)
            {
                foreach (Crystal cr in activeCrystals)
                {
                    if (cr == null || cr.destroyed)
                    {
                        continue;
                    }
                    cr.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
                }
            }
            else
            {
                foreach (Crystal cr in activeCrystals)
                {
                    if (cr == null || cr.destroyed)
                    {
                        continue;
                    }
                    cr.gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                }
            }
        }
        #endregion

        #region Find Chain/CrushChain/Scoring
        /// <summary>
        /// A depth-first flood fill from c over touching neighbours that have c's colour and no
        /// rock; it returns c followed by every crystal reached. The start crystal itself is
        /// accepted whatever its rock level.
        /// </summary>
        public List<Crystal> FindChain(Crystal c, Vector3 root)
        {
            List<Crystal> global;

            List<Crystal> tmp = new List<Crystal>();
            tmp.Add(c);
            global = tmp;
            // c is marked with this root before its neighbours are visited, so cycles in the grid
            // cannot visit a crystal twice in one search. Roots from other searches do not block
            // this one, and CrushChain removes the root again from chains too short to crush.
            c.chainRoots.Add(root);

            foreach (Crystal crystal in c.neighbours)//search total neighbourhood list, not necessarily actual neighbours
            {
                // neighbours may hold crystals that are no longer adjacent, so
                // AreTheyRealNeighbours also checks that the two are touching in that direction.
                if (crystal != null && crystal.color == c.color && crystal.rockLevel == 0 && AreTheyRealNeighbours(c, crystal))//more precise actualization
                {
                    if (crystal.chainRoots.FindIndex(y => y == root) == -1)//if neighbour crystal has not be scVisited 
                    {
                        global.AddRange(FindChain(crystal, root));
                    }
                }
            }
            return global;
        }

        /// <summary>
        /// To add points for a certain colour chain, when the chains are crossing.
        /// </summary>
        /// <param name="list"></param>
        public void AddScoreOfChain(List<Crystal> list)
        {
            // With scoring off or after game over, no points are collected and no batch starts.
            if (!scoreEnabled || gameOver) return;

            /// 
            /// If chains follow each other very shortly
            /// the score of the preceding one is added
            if (scoreToBeUpdated)
                UpdateScore();

            // The points sound is throttled to once per 0.125 s, and each time it plays its scale
            // step rises by one.
            if (Time.time > pointSoundtimer)
            {
                PlayPointsSound(pointAddStep++);
                pointSoundtimer = Time.time + 0.125f;
            }

            // Points depend only on the chain's length; see PointsForSingleChain.
            int pointsForChain = PointsForSingleChain(list.Count);
            Vector2 pos = new Vector2();
            foreach (Crystal c in list)
            {
                pos += (Vector2)c.transform.localPosition;
            }
            // The score label sits at the mean local position of the chain's crystals; CrushChain
            // passes only lists of three or more, so Count is not zero on that path.
            pos /= list.Count;
            GameObject g = Instantiate(localScorePrefab);
            g.transform.SetParent(worldCanvas.transform);
            g.GetComponent<LocalScore>().Initialize(pos, Color.white, pointsForChain);

            // Points collect in the batch until UpdateScore commits them.
            scoreBaseToMultiply += pointsForChain;
            // The first chain of a batch stamps the time that SetAllSnapped's 0.2 s wait is
            // measured from.
            if (scoreNbOfChains == 0)
            {
                scoreTimeOfLastAction = Time.time;
            }
            // A chain counts toward the multiplier once the batch holds any points. For example,
            // chains of 3 and 4 give 50 + 100 = 150 at x2, committed as 300.
            if (scoreBaseToMultiply > 0)
            {
                scoreNbOfChains++;
            }
            scoreMultiplier = ScoreMultiplier(scoreNbOfChains);
            numberOfHexesDestroyed += list.Count;

            PrintCurrentScore();
        }
        /// <summary>
        /// Shows the pending batch and multiplier; the multiplier text is only ever switched on
        /// here, and UpdateScore or HideAndDisableAll hide it again.
        /// </summary>
        private void PrintCurrentScore()
        {
            currentScoreText.text = scoreBaseToMultiply.ToString();
            currentMultiplierText.text = "x" + scoreMultiplier.ToString();
            // The multiplier label grows 1.5 units in height per multiplier step; for example, x4
            // gives a height of 18.
            currentMultiplierText.rectTransform.sizeDelta = new Vector2(160, 12 + 1.5f * scoreMultiplier);
            currentScoreText.enabled = true;
            if (scoreMultiplier > 1)
            {
                currentMultiplierText.enabled = true;
                // Higher multipliers draw more opaque text: x2 at 0.25 alpha, x4 at 0.5, x8 at
                // 0.75, x12 fully opaque.
                if (scoreMultiplier > 8) currentMultiplierText.color = Color.white;
                else if (scoreMultiplier > 4) currentMultiplierText.color = new Color(1, 1, 1, 0.75f);
                else if (scoreMultiplier > 2) currentMultiplierText.color = new Color(1, 1, 1, 0.50f);
                else currentMultiplierText.color = new Color(1, 1, 1, 0.25f);
            }
        }
        /// <summary>
        /// Chains of three or more are scored, may trigger drops, and have every member crushed;
        /// shorter chains only lose this search's root marker so later searches can visit them
        /// again.
        /// </summary>
        public void CrushChain(List<Crystal> cList, Vector3 root, bool generate)
        {
            if (cList.Count > 2)
            {
                ActionAfterCrushingSeveralCrystals(cList, generate);

                foreach (Crystal crystal in cList)
                {
                    crystal.Crush();
                }
            }
            else
            {
                foreach (Crystal crystal in cList)
                {
                    crystal.chainRoots.Remove(root);
                }
            }
        }
        /// <summary>
        /// Maps the number of chains in a batch to a multiplier: 0 or 1 gives 1, then 2, 4, 8, and
        /// 12 for five or more; the default case also covers any count above five.
        /// </summary>
        private int ScoreMultiplier(int nbOfChains)
        {
            switch (nbOfChains)
            {
                default: return 12;
                case 5: return 12;
                case 4: return 8;
                case 3: return 4;
                case 2: return 2;
                case 1: return 1;
                case 0: return 1;
            }
        }

        /// <summary>
        /// Points for one chain by length: nothing below three, then 50, 100, 150, 250, 400, and
        /// 500 for eight or more, which the default case covers.
        /// </summary>
        private int PointsForSingleChain(int length)
        {
            switch (length)
            {
                default: return 500;
                case 8: return 500;
                case 7: return 400;
                case 6: return 250;
                case 5: return 150;
                case 4: return 100;
                case 3: return 50;
                case 2: return 0;
                case 1: return 0;
                case 0: return 0;
            }
        }
        #endregion

        #region Neighbours
        /// <summary>
        /// True when a touches b within the 0.3 tolerance in any of the six directions, without
        /// checking a's neighbours array.
        /// </summary>
        public bool AreTheyRealNeighboursByPosition(Crystal a, Crystal b)
        {
            float t = 0.3f; //to be tuned
            return a.IsTouching(b, 0, t) || a.IsTouching(b, 1, t) || a.IsTouching(b, 2, t) || a.IsTouching(b, 3, t) || a.IsTouching(b, 4, t) || a.IsTouching(b, 5, t);
        }

        /// <summary>
        /// Looks if the crystals are touching inside the a*(thousandth of a) sub-hexagon.
        /// </summary>
        public bool AreTheyRealNeighbours(Crystal a, Crystal b)
        {
            // b must both be the neighbour stored in direction i and be touching a in that same
            // direction; a.neighbours must hold six entries.
            float t = 0.30f; //to be tuned //I'm surprised I have to put it so low
            return a.neighbours[0] != null && a.neighbours[0] == b && a.IsTouching(b, 0, t)
                || a.neighbours[1] != null && a.neighbours[1] == b && a.IsTouching(b, 1, t)
                || a.neighbours[2] != null && a.neighbours[2] == b && a.IsTouching(b, 2, t)
                || a.neighbours[3] != null && a.neighbours[3] == b && a.IsTouching(b, 3, t)
                || a.neighbours[4] != null && a.neighbours[4] == b && a.IsTouching(b, 4, t)
                || a.neighbours[5] != null && a.neighbours[5] == b && a.IsTouching(b, 5, t);
        }
        #endregion

        #region Positions
        //Create a Vector3 object to  transform from the "unit" coordinate to the "r3" coordinate
        public Vector3 TransformToHexCoord(Vector2 pos)
        {
            // Converts column x and row y to cube coordinates with x + y + z = 0. For example, (3,
            // 5) gives (3, 1, -4); the division truncates toward zero.
            int x = (int)pos.x;
            int y = ((int)pos.y - (int)pos.x) / 2;
            int z = -(x + y);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// The inverse of TransformToHexCoord; z is ignored. For example, (3, 1, -4) gives (3, 3 +
        /// 2) = (3, 5).
        /// </summary>
        public Vector2 TransformFromHexCoord(Vector3 pos)
        {
            int x = (int)pos.x;
            int y = (int)pos.x + (int)pos.y * 2;
            return new Vector2(x, y);
        }

        /// <summary>
        /// input: unitcoord
        /// output: snap to exact hex grid world position
        /// </summary>
        public Vector3 TransformToRealPosition(Vector2 unitPosition) //the inputs uses integer array positions system, assuming height is sqrt 3
        {
            // x * (L * 0.5 * sqrt3) * sqrt3 equals 1.5 * L per column and y * L * sqrt3 / 2 equals
            // shortestHexagonRadius per row. For example, with L = 2, (3, 5) maps to (9, 8.66).
            float sqrt3 = Mathf.Sqrt(3);
            return new Vector3(unitPosition.x * ((longestHexagonRadius * 0.5f * sqrt3) * sqrt3), unitPosition.y * ((longestHexagonRadius) * sqrt3 * 0.5f), 0f);
        }
        #endregion

        #endregion

        #region Coroutines
        /// <summary>
        /// Invoked by StartGame after a 0.1 s delay.
        /// </summary>
        private void InitialConfiguration()
        {
            StartCoroutine(GenerateNewLine(false, numberOfLinesInitially));
        }
        /// <summary>
        /// Puts time back to normal speed and drops any queued drops from the top.
        /// </summary>
        public void Reset()
        {
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            generateFromTopPending = 0;
        }

        /// <summary>
        /// Moves the bomb to the slot's x and y at 500 units per second, keeping the bomb's own z,
        /// then switches its collider back on.
        /// </summary>
        private IEnumerator PlaceNewBomb(InventorySlot slot, SmartBombBase bomb)
        {
            float speed = 500.0f;

            var targetPosition = new Vector3(slot.transform.position.x, slot.transform.position.y, bomb.transform.position.z);
            var rest = targetPosition - bomb.transform.position;

            while (rest.magnitude > 0f)
            {
                // Dividing by timeScale cancels slow motion, so the bomb moves at the same real
                // speed; the direction is taken again from the current position each frame.
                var offset = speed * Time.deltaTime / Time.timeScale * (targetPosition - bomb.transform.position).normalized;
                if (rest.magnitude > offset.magnitude)
                {
                    rest = targetPosition - (bomb.transform.position + offset);
                }
                else
                {
                    // The final step moves exactly the remaining distance, so the bomb ends on the
                    // target. For example, 10 units at 5 per frame take two frames.
                    offset = rest;
                    rest = Vector3.zero;
                }

                bomb.transform.position = bomb.transform.position + offset;

                yield return null;
            }

            bomb.GetComponent<BoxCollider2D>().enabled = true;
        }

        /// <summary>
        /// Sets gameReady only after the first time the whole board comes to rest.
        /// </summary>
        private IEnumerator InitialSettlement()
        {
            yield return new WaitForSeconds(0.3f);
            while (!allSnapped)
            {
                yield return new WaitForSeconds(0.1f);
                TryBruteForceSettle();
            }
            gameReady = true;
        }

        /// <summary>
        /// For each requested line, 11 new crystals are built below the board, everything eligible
        /// is lifted one row over several frames, hex coordinates are shifted up one row, a pair of
        /// border pieces moves to the bottom, and the new crystals join the board.
        /// </summary>
        private IEnumerator GenerateNewLine(bool manual, int nbOfLines)
        {
            // The looping move sound starts only if it is not already playing.
            StartLineMoveSoundLooped();
            lineGenerationInProgress = true;
            // The post-decrement runs the body exactly nbOfLines times; a count of 0 runs no line
            // but still sets and clears the in-progress flag and sounds.
            while (nbOfLines-- > 0)
            {
                float speed = 20.0f;

                List<Crystal> newCrystals = new List<Crystal>();

                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player"))
                {
                    // Crystals in the line-generation row are settled before each new line is
                    // built.
                    if (obj.GetComponent<Crystal>() != null && obj.GetComponent<Crystal>().boundaryType == BoundaryType.lineGeneration)
                    {
                        obj.GetComponent<Crystal>().Settle();
                    }
                }
                for (int i = 0; i < 11; i++)
                {
                    GameObject g = Instantiate(crystalPrefab);
                    g.GetComponent<Rigidbody2D>().isKinematic = true;                         // Set this back to false after crystal snap

                    Crystal crystal1 = g.GetComponent<Crystal>();
                    // Even columns start at row -2 and odd columns at row -1, keeping the rule
                    // that a column's rows share its parity.
                    crystal1.SetPosition(i, ((i % 2) - 2));
                    crystal1.hexPosition = TransformToHexCoord(new Vector2(i, (i % 2) - 2));
                    crystal1.FixCollider();
                    crystal1.isActive = 1; // new crystals must not go anywhere. 
                    crystal1.hexSpriteIndex = Random.Range(0, nbOfColours);
                    // The colour is taken from the index just rolled, so hexSpriteIndex and color
                    // always agree.
                    crystal1.color = selectedColorOptions[g.GetComponent<Crystal>().hexSpriteIndex];
                    crystal1.snapped = true; // Manually says that it is snapped.  we know it is.

                    crystal1.timeOfLastRockOn = 0.0f;
                    crystal1.AddRockLevel(InitialRockLevelProbability());
                    g.gameObject.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().color = Color.white;

                    // A dark-rune type is drawn only for crystals that ended up with a rock level.
                    if (crystal1.rockLevel > 0)
                    {
                        crystal1.type = (Crystal.Type)DarkRuneOccurenceProbability();
                    }

                    newCrystals.Add(crystal1);
                }

                //freeze crysals to prevent them to bump into each other while moving down
                if (waitToRest)
                    FreezeCrystals(true);


                // One full row for a column is two short radii; for example, 2 * 1.732 = 3.464
                // units at 20 units per second, about 0.17 s of lifting.
                float rest = (shortestHexagonRadius) * 2f;
                float epsilon = 1f;
                while (rest > 0f)
                {
                    // Paused frames use up none of the remaining distance.
                    while (gamePaused)
                    {
                        yield return null;
                    }
                    // Scaled deltaTime is used, so slow motion slows the lift too.
                    float offset = speed * Time.deltaTime;
                    if (rest > offset)
                    {
                        rest -= offset;
                    }
                    else
                    {
                        offset = rest;
                        rest = 0f;
                    }

                    foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player"))
                    {
                        Crystal crystal = obj.GetComponent<Crystal>();
                        if (crystal != null)
                        {
                            // Lifted are crystals whose boundary type is below searchBasic and
                            // that are not falling, and that are either on a board not yet ready,
                            // in the line-generation row, active, or touching a neighbour in
                            // directions 0 to 2 within tolerance 1. Everything else keeps gravity
                            // and falls behind; the rule relies on the order of BoundaryType's
                            // values.
                            if (crystal.boundaryType < BoundaryType.searchBasic && !crystal.fallingDown && (!gameReady || crystal.boundaryType == BoundaryType.lineGeneration || crystal.isActive != 0 ||
                                (crystal.neighbours[0] != null && crystal.IsTouching(crystal.neighbours[0], 0, epsilon)) ||
                                (crystal.neighbours[1] != null && crystal.IsTouching(crystal.neighbours[1], 1, epsilon)) ||
                                (crystal.neighbours[2] != null && crystal.IsTouching(crystal.neighbours[2], 2, epsilon))))
                            {
                                if (obj.GetComponent<Rigidbody2D>().gravityScale > 0)
                                {
                                    obj.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
                                }
                                obj.transform.position += new Vector3(0f, offset);
                                continue;
                            }
                            // A crystal not lifted this frame gets its normal gravity back, so it
                            // can fall into place as the board rises.
                            if (obj.GetComponent<Rigidbody2D>().gravityScale == 0)
                                obj.GetComponent<Rigidbody2D>().gravityScale = normalGravityScale;
                        }
                    }
                    // Crystals shown while a swap is in progress move with the board so they stay
                    // in line with it.
                    foreach (GameObject obj in invisibleSwappingCrystals)
                    {
                        obj.transform.position += new Vector3(0f, offset);
                    }
                    yield return null;
                    // On game over the lift stops at once; the waitToRest freeze is undone by
                    // lowering the count alone, because GameOver has already made every body
                    // kinematic.
                    if (gameOver)
                    {
                        if (waitToRest)
                            actionsCausingFreeze--;
                        yield break;
                    }
                }

                //reset gravity
                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player"))
                {
                    // Every eligible crystal has normal gravity again once the line has finished
                    // rising.
                    if (obj.GetComponent<Crystal>() != null && obj.GetComponent<Crystal>().boundaryType < BoundaryType.searchBasic)
                    {
                        obj.GetComponent<Rigidbody2D>().gravityScale = normalGravityScale;
                    }
                }

                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player"))
                {
                    Crystal cr = obj.GetComponent<Crystal>();
                    if (cr != null && cr.boundaryType < BoundaryType.searchBasic)
                    {
                        // Adding (0, 1, -1) keeps x + y + z = 0 and raises y - z by 2, one row
                        // step within the column; for example, (3, 1, -4), row 5, becomes (3, 2,
                        // -5), row 7.
                        cr.hexPosition += new Vector3(0, 1, -1);
                        cr.lastHexPosition += new Vector3(0, 1, -1);
                    }
                }
                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player"))
                {
                    Crystal cr = obj.GetComponent<Crystal>();
                    if (cr != null && cr.boundaryType < BoundaryType.searchBasic)
                    {
                        // Each crystal is settled at its new position once the coordinates are
                        // updated.
                        cr.Settle();
                    }
                }
                // Ends the freeze that this line started when waitToRest is on.
                if (waitToRest)
                    FreezeCrystals(false);

                //translate border of current index here to the bottom....
                Crystal leftTopCrystal = leftTop[currentBorderIndex].GetComponent<Crystal>();
                // The next border pair moves to the bottom: hex y drops by 14, which is 28 rows by
                // the row = x + 2y relation, and the piece is placed at row -3.
                leftTopCrystal.hexPosition.y -= 14;
                leftTopCrystal.SetPosition((int)leftTopCrystal.hexPosition.x, -3);

                Crystal rightTopCrystal = rightTop[currentBorderIndex].GetComponent<Crystal>();
                rightTopCrystal.hexPosition.y -= 14;
                rightTopCrystal.SetPosition((int)rightTopCrystal.hexPosition.x, -3);

                // The index wraps by the length of leftTop, which the code takes as also the
                // length of rightTop.
                currentBorderIndex++;
                if (currentBorderIndex >= leftTop.Length)
                {
                    currentBorderIndex -= leftTop.Length;
                }

                foreach (Crystal crystal in newCrystals)
                {
                    // The new crystals start to fall only now, and they join activeCrystals only
                    // now, so earlier loops in this line never saw them.
                    crystal.GetComponent<Rigidbody2D>().isKinematic = false;

                    crystal.isActive = 0;
                    crystal.isPartOfActiveCrystals = true;
                }
                activeCrystals.AddRange(newCrystals);

                // Restarts the generation countdown after every line.
                timeForGeneration = 0.0f;
                // If other freezes still hold the crystals, each one is forced to snap and
                // numberOfUnsnapped is lowered for those that were not yet snapped, so the counter
                // stays consistent.
                if (waitToRest && actionsCausingFreeze > 0)
                {
                    foreach (Crystal crystal in activeCrystals)
                    {
                        if (crystal == null || crystal.destroyed)
                        {
                            continue;
                        }
                        if (!crystal.snapped)
                        {
                            numberOfUnsnapped--;
                        }
                        crystal.snapped = true;
                        crystal.Settle();
                    }
                }
            }

            // Clearing the flag lets Update start another line and TryBruteForceSettle run again.
            lineGenerationInProgress = false;
            timeOfLastChange = Time.time;
            StopLineMoveSoundLooping(); // watch the stop sound
            PlayLineStopSound();
        }
        #endregion

        #region Update/Daemons(FPS)
        void Awake()
        {
            // Awake records the current Physics2D values for CloseGame; a value that already
            // equals 70, 25 or 0.8 is not recorded, and that field keeps its previous value.
            if (Physics2D.velocityIterations != 70)
            {
                velocityIterations = Physics2D.velocityIterations;
            }
            if (Physics2D.positionIterations != 25)
            {
                positionIterations = Physics2D.positionIterations;
            }
            if (Physics2D.baumgarteScale != 0.8f)
            {
                baumgarteScale = Physics2D.baumgarteScale;
            }
        }

        public void Start()
        {

            //check the json text file exists in 'persistentDataPath' folder
            if (!Application.isEditor)
            {
                if (!File.Exists(Application.persistentDataPath + "/CrystalCrushLevels.txt"))
                {
                    Debug.Log("Found Crystal Crush Levels file!");
                    TextAsset textAsset = (TextAsset)Resources.Load("CrystalCrushLevels");
                    File.WriteAllText(Application.persistentDataPath + "/CrystalCrushLevels.txt", textAsset.text);
                }

                pathToLevelsFile = Application.persistentDataPath + "/CrystalCrushLevels.txt";
            }
            else
            {
                // In the editor, dataPath points at the project's Assets folder, so saves change
                // the levels file inside Resources directly.
                pathToLevelsFile = Application.dataPath + "/Resources/Games/CrystalCrush/CrystalCrushLevels.txt";
            }

            lineMove = Resources.Load("Audio/GamesShared/StoneDragLoop") as AudioClip;
            lineStop = Resources.Load("Audio/GamesShared/Thud1") as AudioClip;

            explosion = Resources.Load("Audio/GamesShared/Explosion") as AudioClip;
            implosion = Resources.Load("Audio/GamesShared/Implosion") as AudioClip;
            swap = Resources.Load("Audio/GamesShared/Swish1") as AudioClip;
            // Exactly three clink clips, so PlayCrystalClinkSound accepts indexes 0 to 2.
            clink = new AudioClip[3];
            clink[0] = Resources.Load("Audio/GamesShared/Clink0") as AudioClip;
            clink[1] = Resources.Load("Audio/GamesShared/Clink1") as AudioClip;
            clink[2] = Resources.Load("Audio/GamesShared/Clink2") as AudioClip;
            points = Resources.Load("Audio/Ding_C4") as AudioClip;
            pointsAdd = Resources.Load("Audio/GamesShared/Win1") as AudioClip;
            bees = Resources.Load("Audio/GamesShared/Bees") as AudioClip;
            fall = Resources.Load("Audio/GamesShared/Fall") as AudioClip;
            tick = Resources.Load("Audio/GamesShared/ClockTick") as AudioClip;
            freeze = Resources.Load("Audio/GamesShared/Freeze") as AudioClip;
            speedDown = Resources.Load("Audio/GamesShared/SpeedDown") as AudioClip;
            speedUp = Resources.Load("Audio/GamesShared/SpeedUp") as AudioClip;
            link = Resources.Load("Audio/GamesShared/Lock") as AudioClip;

            alarm = Resources.Load("Audio/GamesShared/Alarm") as AudioClip;

            // Starts with the whole palette; ReadLevel below replaces it with the level's chosen
            // colours.
            selectedColorOptions = colorOptions;
            nbOfColours = selectedColorOptions.Length;

            totalScoreText = worldCanvas.transform.Find("TotalScore").GetComponent<Text>();
            totalScoreTextShadow = worldCanvas.transform.Find("TotalScoreShadow").GetComponent<Text>();
            currentScoreText = worldCanvas.transform.Find("CurrentScore").GetComponent<Text>();
            currentMultiplierText = worldCanvas.transform.Find("CurrentMultiplier").GetComponent<Text>();

            totalScoreText.enabled = scoreEnabled;
            totalScoreTextShadow.enabled = scoreEnabled;
            currentScoreText.enabled = false;
            currentMultiplierText.enabled = false;

            // Derived here, not set in the inspector; see the example on the field.
            shortestHexagonRadius = (longestHexagonRadius / 2) * Mathf.Sqrt(3);

            // The game stays paused until StartGame runs.
            gamePaused = true;

            gameOverContainer.SetActive(false);
            gameBoardContainer.SetActive(false);
            // ReadLevel needs pathToLevelsFile from above, and on this first call the index must
            // exist in the file, because boolSelectedColours is not set before it.
            ReadLevel(currentLevelNumber);

            StartCoroutine(SetupBase());

        }        

        //Register main callbacks with the GameBase
        private IEnumerator SetupBase()
        {
            // Waits for the host to finish registering this game before choosing the level.
            yield return StartCoroutine(GameBase.Instance.Init(this));
            ChangeLevel(0);
        }

        /// <summary>
        /// This is called whenever the users changes the difficulty of the game 
        /// in the difficulty screen. The game is expected to behave accordingly
        /// for the next playing session.
        /// </summary>
        public void ChangeDifficulty(int _value)
        {

        }

        /// <summary>
        /// This is called whenever the users changes the level of the game 
        /// in the difficulty screen. The game is expected to behave accordingly
        /// for the next playing session.
        /// </summary>
        public void ChangeLevel(int _value)
        {

        }

        /// <summary>
        /// Called when user hits the 'Menu' (home) button
        /// </summary>
        public void GoToMenu()
        {

        }

        #endregion

        #region Inventory
        public void LoadInventory()
        {
        }
        #endregion

        #region Smartbomb

        #region New Smart Bomb
        /// <summary>
        /// Adds the MonoBehaviour that matches the type to g and returns it; an unknown type gets
        /// the Dynamite behaviour.
        /// </summary>
        public SmartBombBase NewSmartBomb(GameObject g, SmartBombType type)
        {
            SmartBombBase b;
            switch (type)
            {
                case SmartBombType.Dynamite:
                    {
                        b = g.gameObject.AddComponent<SmartBombDynamite>();
                        break;
                    }
                case SmartBombType.ColourBomb:
                    {
                        b = g.gameObject.AddComponent<SmartBombColourBomb>();
                        break;
                    }
                case SmartBombType.SloMo:
                    {
                        b = g.gameObject.AddComponent<SmartBombSloMo>();
                        break;
                    }
                case SmartBombType.ColourPicker:
                    {
                        b = g.gameObject.AddComponent<SmartBombColourPicker>();
                        break;
                    }
                case SmartBombType.Freeze:
                    {
                        b = g.gameObject.AddComponent<SmartBombFreeze>();
                        break;
                    }

                default:
                    {
                        b = g.gameObject.AddComponent<SmartBombDynamite>();
                        break;
                    }
            }

            return b;
        }
        #endregion

        #region Add New Smart Bomb to Slot

        public void AddNewSmartBombToSlot(SmartBombType type)
        {
            // The point (-100, -100, -100) stands for "no start position", which places the bomb
            // directly in its slot.
            AddNewSmartBombToSlot(type, new Vector3(-100, -100, -100));
        }

        public void AddNewSmartBombToSlot(SmartBombType type, Vector3 position)
        {
            if (!inventoryEnabled) return;
            InventorySlot unlockedInventorySlot = null;

            // The first unlocked slot of the matching type receives the bomb; with no such slot
            // nothing is created.
            foreach (InventorySlot inventorySlot in inventory)
            {
                if (inventorySlot.type == type && inventorySlot.unlocked)
                {
                    unlockedInventorySlot = inventorySlot;
                    break;
                }

            }

            if (unlockedInventorySlot == null)
            {
                Debug.Log("inventory slot not defined or locked");
                return;
            }
            // A full slot also means no bomb is created.
            if (!unlockedInventorySlot.Available())
            {
                Debug.Log("inventory slot full");
                return;
            }

            GameObject g = Instantiate(smartBombPrefab);


            SmartBombBase bomb = NewSmartBomb(g, type);
            // The bomb keeps the number of the slot it belongs to.
            bomb.slot = unlockedInventorySlot.number;

            if (position == new Vector3(-100, -100, -100))
            {
                // Each new bomb sits 0.001 further toward the camera than the items already in the
                // slot; for example, with 3 items and slot z 0 it gets z -1.003.
                bomb.transform.position = new Vector3(unlockedInventorySlot.transform.position.x, unlockedInventorySlot.transform.position.y, unlockedInventorySlot.transform.position.z - 1 - 0.001f * unlockedInventorySlot.items.Count);
            }
            else
            {
                bomb.transform.position = new Vector3(position.x, position.y, unlockedInventorySlot.transform.position.z - 1 - 0.001f * unlockedInventorySlot.items.Count);
                // A bomb arriving from elsewhere has its collider off while PlaceNewBomb flies it
                // to the slot.
                bomb.GetComponent<BoxCollider2D>().enabled = false;
                StartCoroutine(PlaceNewBomb(unlockedInventorySlot, bomb));
            }

            // The bomb is added after its z is computed from the slot's previous item count.
            unlockedInventorySlot.Add(bomb);
        }
        #endregion

        #region Luciole

        /// <summary>
        /// Records the source crystal and the time of activation.
        /// </summary>
        public void DrainColors(Crystal c)
        {
            monoSource = c;
            monoTimeActivated = Time.time;
        }

        /// <summary>
        /// Records the source crystal and the time of activation.
        /// </summary>
        public void RockOn(Crystal c)
        {
            rockOnSource = c;
            rockOnTimeActivated = Time.time;
        }
        #endregion

        #endregion

        #region GUI

        /// <summary>
        /// Shorthand for the full overload with starting column 1, whose widgets begin 190 pixels
        /// from the left.
        /// </summary>
        private Rect EditorRect(ref int currRow, int x, int width, int height, int blockHeight)
        {
            return EditorRect(ref currRow, 1, x, width, height, blockHeight);
        }

        /// <summary>
        /// Lays widgets out in columns 170 pixels apart, wrapping to the top of the next column
        /// when a block would pass the screen's height; the integer division picks the column.
        /// </summary>
        private Rect EditorRect(ref int currRow, int startingCol, int x, int width, int height, int blockHeight)
        {
            if (currRow - Screen.height * ((currRow + blockHeight) / Screen.height) < 0)
            {
                // Example: with a screen height of 720, currRow 700 and a block of 44, (700 + 44)
                // / 720 = 1, so the offset is 700 - 720 = -20. currRow becomes 720, and the block
                // starts at y 0 in the next column.
                currRow -= currRow - Screen.height * ((currRow + blockHeight) / Screen.height);
            }
            Rect r = new Rect(startingCol * 180 + 10 + x + 170 * ((currRow + blockHeight) / Screen.height),
                currRow - Screen.height * ((currRow + blockHeight) / Screen.height),
                width, height);
            // currRow advances by the widget's own height, not the block height; the block height
            // only decides the wrapping.
            currRow += height;
            return r;
        }

        /// <summary>
        /// Draws the debug level editor, only in the game state and only when MCP.isDebug is set.
        /// </summary>
        public void OnGUI()
        {

            switch (internalState)
            {
                case InternalState.menu:
                    {
                        break;
                    }
                case InternalState.game:
                    {
                        if (MCP.isDebug)
                        {
                            // Save and load controls use updateRow in column 0, starting below the
                            // exit button; settings use settingsRow through the shorter
                            // EditorRect, which puts them in column 1.
                            int updateRow = 40;
                            int settingsRow = 0;
                            int fontSize = 22;

                            if (!editorOn)
                            {
                                if (showFPS)
                                {
                                    GUI.Label(new Rect(0, 40, 100, 40), framesPerSec.ToString());
                                }

                                // Opening the editor reloads the level from the file, darkens the
                                // background, clears the board and rebuilds the colour toggles
                                // from the current selection.
                                if (GUI.Button(new Rect(0, 256, 100, 40), "Enter Editor"))
                                {
                                    //load current level here
                                    ReadLevel(currentLevelNumber);

                                    bgColor = Camera.main.backgroundColor;
                                    Camera.main.backgroundColor = new Color(0.1f, 0.1f, 0.1f);
                                    editorOn = true;

                                    HideAndDisableAll();

                                    boolSelectedColours = new bool[colorOptions.Length];
                                    for (int i = 0; i < colorOptions.Length; i++)
                                    {
                                        foreach (Color c in selectedColorOptions)
                                        {
                                            // Colours are matched by equality, so each palette
                                            // entry whose value appears in the selection is
                                            // ticked.
                                            if (colorOptions[i] == c) boolSelectedColours[i] = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                GUIStyle toggleStyle = new GUIStyle(GUI.skin.toggle);
                                GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
                                labelStyle.normal.textColor = new Color(0.55f, 0.55f, 0.55f);
                                string currentString;

                                // Closing the editor reloads the level from the file, which drops
                                // any edits not saved, then starts a new run.
                                if (GUI.Button(new Rect(0, 0, 100, 40), "Exit Editor"))
                                {
                                    Camera.main.backgroundColor = bgColor;
                                    editorOn = false;
                                    ReadLevel(currentLevelNumber);
                                    StartGame();
                                }

                                updateRow += fontSize;
                                GUI.Label(EditorRect(ref updateRow, 0, 0, 160, fontSize, fontSize * 5), "Save level:");
                                // Replacing is offered only when the file holds at least one
                                // level.
                                if (levels.Count > 0 && GUI.Button(EditorRect(ref updateRow, 0, 5, 155, fontSize * 2, fontSize * 2), "Replace this level (#" + currentLevelNumber + ")"))
                                {
                                    WriteLevel(currentLevelNumber);
                                }
                                updateRow += fontSize;

                                // Saving at index levels.Count appends, because WriteLevel adds
                                // any index past the end of the list it has just reread.
                                if (GUI.Button(EditorRect(ref updateRow, 0, 5, 155, fontSize, fontSize), "Save as new level (#" + levels.Count + ")"))
                                {
                                    WriteLevel(levels.Count);
                                }
                                updateRow += fontSize;

                                if (levels.Count > 0)
                                {
                                    GUI.Label(EditorRect(ref updateRow, 0, 0, 160, fontSize, fontSize * 5), "Delete level:");
                                    if (GUI.Button(EditorRect(ref updateRow, 0, 5, 155, fontSize * 2, fontSize * 2), "Delete level #" + currentLevelNumber))
                                    {
                                        DeleteLevel(currentLevelNumber);
                                    }
                                }

                                if (levels.Count > 0)
                                {
                                    updateRow += fontSize;

                                    GUI.Label(EditorRect(ref updateRow, 0, 0, 160, fontSize, fontSize * 3), "Load level:");
                                    toggleStyle = new GUIStyle(GUI.skin.label);
                                    toggleStyle.normal.textColor = Color.red;
                                    GUI.Label(EditorRect(ref updateRow, 0, 5, 155, fontSize, fontSize), "(all changes will be lost)", toggleStyle);

                                    for (int i = 0; i < levels.Count; i++)
                                    {
                                        // Five level buttons share a row: each index that is not a
                                        // multiple of 5 steps back one row and moves 30 pixels
                                        // right; for example, level 7 is the third button of the
                                        // second row.
                                        if (i % 5 > 0) updateRow -= fontSize;

                                        if (i == currentLevelNumber)
                                        {
                                            toggleStyle = new GUIStyle(GUI.skin.label);
                                            toggleStyle.alignment = TextAnchor.MiddleCenter;
                                            toggleStyle.fontStyle = FontStyle.Bold;
                                            toggleStyle.normal.textColor = Color.red;
                                            // The current level is shown as a red label instead of
                                            // a button.
                                            GUI.Label(EditorRect(ref updateRow, 0, 5 + (i % 5) * 30, 30, fontSize, fontSize), string.Empty + i, toggleStyle);
                                        }
                                        else if (GUI.Button(EditorRect(ref updateRow, 0, 5 + (i % 5) * 30, 30, fontSize, fontSize), string.Empty + i))
                                            ReadLevel(i);
                                    }
                                }

                                GUI.Label(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize * 2), "Colours");
                                for (int i = 0; i < colorOptions.Length; i++)
                                {
                                    toggleStyle = new GUIStyle(GUI.skin.toggle);
                                    toggleStyle.onNormal.textColor = colorOptions[i];
                                    toggleStyle.hover.textColor = colorOptions[i];
                                    // Two colour toggles share a row: each odd index steps back
                                    // one row and moves 80 pixels right.
                                    if (i % 2 == 1)
                                    {
                                        settingsRow -= fontSize;
                                    }
                                    // The toggle's text is the colour as #RRGGBB, built from its
                                    // channels scaled to 0 to 255 and written as two hex digits.
                                    boolSelectedColours[i] = GUI.Toggle(EditorRect(ref settingsRow, (i % 2) * 80, 80, fontSize, fontSize), boolSelectedColours[i],
                                               string.Format("#{0}{1}{2}",
                                                   ((int)(colorOptions[i].r * 255)).ToString("X2"),
                                                   ((int)(colorOptions[i].g * 255)).ToString("X2"),
                                                   ((int)(colorOptions[i].b * 255)).ToString("X2")
                                           ), toggleStyle);
                                }

                                // The label shows twice the line count as rows; the slider runs
                                // from 0 to 10 lines.
                                GUI.Label(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize + 15), "Initial number of Rows: " + numberOfLinesInitially * 2);
                                numberOfLinesInitially = (int)GUI.HorizontalSlider(EditorRect(ref settingsRow, 0, 160, 15, 15), numberOfLinesInitially, 0, 10);
                                GUI.Label(EditorRect(ref settingsRow, 0, 160, fontSize, 60 + fontSize), "Control Mode:");
                                string[] n = new string[] {
                            ControlMode.drawMode.ToString(),
                            ControlMode.switchMode.ToString(),
                            ControlMode.drawAndSwitch.ToString()
                        };
                                // The grid index becomes the ControlMode directly, which depends
                                // on the names array following the enum's order.
                                controlMode = (ControlMode)GUI.SelectionGrid(EditorRect(ref settingsRow, 0, 160, 60, 60), (int)controlMode, n, 1);

                                GUI.Label(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize * 2), "Gameplay Settings:");
                                // The text field for the target is drawn on the toggle's row by
                                // stepping settingsRow back; an unparsable value stores 0.
                                targetScoreEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 100, fontSize, fontSize), targetScoreEnabled, targetScoreEnabled ? "Target Score:" : "Target Score");
                                if (targetScoreEnabled)
                                {
                                    settingsRow -= fontSize;
                                    currentString = GUI.TextField(EditorRect(ref settingsRow, 100, 60, fontSize, fontSize), targetScore.ToString());
                                    int.TryParse(currentString, out targetScore);
                                }

                                showFPS = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), showFPS, "Show FPS");
                                autoCrush = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), autoCrush, "Auto Crush");
                                chainReactions = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), chainReactions, "Chain Reactions");
                                inventoryEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), inventoryEnabled, "Inventory");
                                rocksEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), rocksEnabled, "Rocks");
                                if (rocksEnabled)
                                {
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2), "Rock Lvl Probabilities:", labelStyle);
                                    GUI.Label(EditorRect(ref settingsRow, 10, 10, fontSize, fontSize), "1", labelStyle);
                                    settingsRow -= fontSize;
                                    // Percent fields show a trailing %; an empty field becomes "%"
                                    // so the last-character check has a character to read.
                                    currentString = GUI.TextField(EditorRect(ref settingsRow, 20, 40, fontSize, fontSize), initialRockLevel1Probability.ToString() + "%");
                                    if (currentString == string.Empty) currentString = "%";
                                    // A trailing % is stripped before parsing; "15%" stores 15,
                                    // and text that does not parse stores 0.
                                    int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out initialRockLevel1Probability);

                                    settingsRow -= fontSize;

                                    GUI.Label(EditorRect(ref settingsRow, 60, 10, fontSize, fontSize), "2", labelStyle);
                                    settingsRow -= fontSize;
                                    currentString = GUI.TextField(EditorRect(ref settingsRow, 70, 40, fontSize, fontSize), initialRockLevel2Probability.ToString() + "%");
                                    if (currentString == string.Empty) currentString = "%";
                                    int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out initialRockLevel2Probability);

                                    settingsRow -= fontSize;

                                    GUI.Label(EditorRect(ref settingsRow, 110, 10, fontSize, fontSize), "3", labelStyle);
                                    settingsRow -= fontSize;
                                    currentString = GUI.TextField(EditorRect(ref settingsRow, 120, 40, fontSize, fontSize), initialRockLevel3Probability.ToString() + "%");
                                    if (currentString == string.Empty) currentString = "%";
                                    int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out initialRockLevel3Probability);


                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2), "SmartBomb Occurence:", labelStyle);
                                    // Pads the percentage array with zeros up to the number of
                                    // bomb types, which SmartBombOccurenceProbability and the
                                    // fields below index.
                                    if (smartBombOccurences.Length < System.Enum.GetValues(typeof(SmartBombType)).Length)
                                    {
                                        List<int> x = new List<int>();
                                        x.AddRange(smartBombOccurences);
                                        for (int i = 0; i < System.Enum.GetValues(typeof(SmartBombType)).Length - smartBombOccurences.Length; i++)
                                        {
                                            x.Add(0);
                                        }
                                        smartBombOccurences = x.ToArray();
                                    }
                                    int counter = 0;
                                    // Shows one field per bomb type, in enum order, matching the
                                    // array's indexes.
                                    foreach (SmartBombType type in System.Enum.GetValues(typeof(SmartBombType)))
                                    {
                                        GUI.Label(EditorRect(ref settingsRow, 10, 100, fontSize, fontSize), type.ToString(), labelStyle);
                                        settingsRow -= fontSize;
                                        currentString = GUI.TextField(EditorRect(ref settingsRow, 110, 50, fontSize, fontSize), smartBombOccurences[counter].ToString() + "%");
                                        if (currentString == string.Empty) currentString = "%";
                                        int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out smartBombOccurences[counter]);
                                        counter++;
                                    }

                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2), "Dark Runes:", labelStyle);
                                    // The Mono and RockOn toggles share one row.
                                    darkRunesEnabled[0] = GUI.Toggle(EditorRect(ref settingsRow, 10, 75, fontSize, fontSize), darkRunesEnabled[0], "Mono");
                                    settingsRow -= fontSize;
                                    darkRunesEnabled[1] = GUI.Toggle(EditorRect(ref settingsRow, 85, 75, fontSize, fontSize), darkRunesEnabled[1], "RockOn");
                                    if (darkRunesEnabled[0])
                                    {
                                        GUI.Label(EditorRect(ref settingsRow, 10, 100, fontSize, fontSize), "Mono Occ.:", labelStyle);
                                        settingsRow -= fontSize;
                                        currentString = GUI.TextField(EditorRect(ref settingsRow, 110, 50, fontSize, fontSize), monoOccurence.ToString() + "%");
                                        if (currentString == string.Empty) currentString = "%";
                                        int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out monoOccurence);
                                    }
                                    else
                                    {
                                        // Advances settingsRow without drawing anything, in place
                                        // of the hidden field.
                                        EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                    }
                                    if (darkRunesEnabled[1])
                                    {
                                        GUI.Label(EditorRect(ref settingsRow, 10, 100, fontSize, fontSize), "RockOn Occ.:", labelStyle);
                                        settingsRow -= fontSize;
                                        currentString = GUI.TextField(EditorRect(ref settingsRow, 110, 50, fontSize, fontSize), rockOnOccurence.ToString() + "%");
                                        if (currentString == string.Empty) currentString = "%";
                                        int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out rockOnOccurence);

                                        GUI.Label(EditorRect(ref settingsRow, 10, 100, fontSize, fontSize), "RockOn Probab.:", labelStyle);
                                        settingsRow -= fontSize;
                                        currentString = GUI.TextField(EditorRect(ref settingsRow, 110, 50, fontSize, fontSize), rockOnProbability.ToString() + "%");
                                        if (currentString == string.Empty) currentString = "%";
                                        int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out rockOnProbability);
                                    }
                                    else
                                    {
                                        EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                        EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                    }
                                }
                                else
                                {
                                    // These calls draw nothing and only advance settingsRow in
                                    // place of the rock section's hidden controls.
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2);
                                    EditorRect(ref settingsRow, 120, 40, fontSize, fontSize);
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2);
                                    for (int i = 0; i < System.Enum.GetValues(typeof(SmartBombType)).Length; i++)
                                    {
                                        EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                    }
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2);
                                    EditorRect(ref settingsRow, 85, 75, fontSize, fontSize);
                                    EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                    EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                    EditorRect(ref settingsRow, 110, 50, fontSize, fontSize);
                                }

                                scoreEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), scoreEnabled, "Score");
                                fallFromTheTopEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), fallFromTheTopEnabled, "Falling Crystals");
                                if (fallFromTheTopEnabled)
                                {
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2), "Crystal Fall Probability:", labelStyle);
                                    GUI.Label(EditorRect(ref settingsRow, 10, 30, fontSize, fontSize), "from", labelStyle);
                                    settingsRow -= fontSize;
                                    // The fall range is entered as two percent fields on one row,
                                    // using the same % stripping as above.
                                    currentString = GUI.TextField(EditorRect(ref settingsRow, 40, 45, fontSize, fontSize), minCrystalFallProbability.ToString() + "%");
                                    if (currentString == string.Empty) currentString = "%";
                                    int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out minCrystalFallProbability);
                                    settingsRow -= fontSize;
                                    GUI.Label(EditorRect(ref settingsRow, 85, 30, fontSize, fontSize), "to", labelStyle);
                                    settingsRow -= fontSize;
                                    currentString = GUI.TextField(EditorRect(ref settingsRow, 115, 45, fontSize, fontSize), maxCrystalFallProbability.ToString() + "%");
                                    if (currentString == string.Empty) currentString = "%";
                                    int.TryParse(currentString.Substring(0, currentString[currentString.Length - 1] == '%' ? currentString.Length - 1 : currentString.Length), out maxCrystalFallProbability);

                                }
                                else
                                {
                                    // Advances settingsRow without drawing, in place of the hidden
                                    // fall-range controls.
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2);
                                    EditorRect(ref settingsRow, 40, 45, fontSize, fontSize);
                                }

                                manualBottomUpGenerationEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), manualBottomUpGenerationEnabled, "Man. Bot-Up Generation");
                                automaticBottomUpGenerationEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), automaticBottomUpGenerationEnabled, "Auto Bot-Up Generation");
                                if (automaticBottomUpGenerationEnabled)
                                {
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize * 2 + 15), "Bot-Up Genarate Periods:", labelStyle);
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15), "Min. gen. period: " + minGeneratePeriod.ToString("F2"), labelStyle);
                                    // The slider limits are tied together: the initial period
                                    // cannot be dragged below the minimum, and the decrease cannot
                                    // be dragged above the initial period.
                                    minGeneratePeriod = GUI.HorizontalSlider(EditorRect(ref settingsRow, 10, 150, 15, 15), minGeneratePeriod, 1f, 30f);
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15), "Initial gen. period: " + generatePeriod.ToString("F2"), labelStyle);
                                    generatePeriod = GUI.HorizontalSlider(EditorRect(ref settingsRow, 10, 150, 15, 15), generatePeriod, minGeneratePeriod, 60f);
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15), "Decrease: " + generatePeriodDecreasement.ToString("F2"), labelStyle);
                                    generatePeriodDecreasement = GUI.HorizontalSlider(EditorRect(ref settingsRow, 10, 150, 15, 15), generatePeriodDecreasement, 0f, generatePeriod);
                                    GUI.Label(EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15), "Decrease period: " + generatePeriodDecreasementPeriod.ToString("F2"), labelStyle);
                                    generatePeriodDecreasementPeriod = GUI.HorizontalSlider(EditorRect(ref settingsRow, 10, 150, 15, 15), generatePeriodDecreasementPeriod, 1f, 60f);
                                }
                                else
                                {
                                    // Advances settingsRow without drawing, in place of the nine
                                    // hidden generation controls.
                                    EditorRect(ref settingsRow, 0, 160, fontSize, fontSize * 2 + 15);
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15);
                                    EditorRect(ref settingsRow, 10, 150, 15, 15);
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15);
                                    EditorRect(ref settingsRow, 10, 150, 15, 15);
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15);
                                    EditorRect(ref settingsRow, 10, 150, 15, 15);
                                    EditorRect(ref settingsRow, 10, 150, fontSize, fontSize + 15);
                                    EditorRect(ref settingsRow, 10, 150, 15, 15);
                                }

                                toggleStyle = new GUIStyle(GUI.skin.toggle);
                                // The label turns red on hover and press and says it is
                                // conditioned when any flag that rules out puzzle mode is on.
                                if (automaticBottomUpGenerationEnabled || fallFromTheTopEnabled || rocksEnabled)
                                {
                                    toggleStyle.hover.textColor = Color.red;
                                    toggleStyle.active.textColor = Color.red;
                                    currentString = "PuzzleMode (condit.-ed)";
                                }
                                else
                                {
                                    currentString = "PuzzleMode";
                                }
                                // The toggle shows and stores false whenever bottom-up generation,
                                // falling crystals or rocks are on, the same rule StartGame
                                // applies.
                                puzzleModeEnabled = GUI.Toggle(EditorRect(ref settingsRow, 0, 160, fontSize, fontSize), puzzleModeEnabled && !automaticBottomUpGenerationEnabled && !fallFromTheTopEnabled && !rocksEnabled, currentString, toggleStyle);
                            }
                        }
                        break;
                    }
            }
        }

        #endregion

        #region Sounds
        public void PlayAlarmSound()
        {
            SoundManager.Instance.PlaySFX(alarm, 1.0f, 1.0f, 0.0f, false, false);
        }

        public void PlayPathLinkSound()
        {
            SoundManager.Instance.PlaySFX(link, 1.0f, 1.0f, 0.0f, false, false);
        }

        public void PlayFreezeSound()
        {
            // While slow motion is on, 0.5 is passed instead of 1 as the third argument.
            if (!slowMotionON)
                SoundManager.Instance.PlaySFX(freeze, 1f, 1f, 0.0f, false, false);
            else
                SoundManager.Instance.PlaySFX(freeze, 1f, 0.5f, 0.0f, false, false);
        }

        public void PlayClockTickSound()
        {
            // While slow motion is on, 0.5 is passed instead of 1 as the third argument.
            if (!slowMotionON)
                SoundManager.Instance.PlaySFX(tick, 1f, 1f, 0.0f, false, false);
            else
                SoundManager.Instance.PlaySFX(tick, 1f, 0.5f, 0.0f, false, false);
        }

        /// <summary>
        /// Filled in Start with three clips.
        /// </summary>
        private AudioClip[] clink;

        private AudioClip fall;

        public void PlayFallSound()
        {
            // Each fall uses a random value between 0.95 and 1.25 so repeated falls vary.
            SoundManager.Instance.PlaySFX(fall, 1f, Random.Range(0.95f, 1.25f), 0.0f, false, false);
        }

        /// <summary>
        /// The random range is halved under slow motion; the bees clip plays alongside only when
        /// withbees is true.
        /// </summary>
        public void PlayExplosionSound(bool withbees = false)
        {
            float f = 0.95f; float g = 1.15f;
            if (slowMotionON)
            { f *= 0.5f; g *= 0.5f; }
            SoundManager.Instance.PlaySFX(explosion, 1.0f, Random.Range(f, g), 0.0f, false, false);
            if (withbees)
                SoundManager.Instance.PlaySFX(bees, 1.0f, Random.Range(f, g), 0.0f, false, false);
        }

        AudioClip points, pointsAdd, lineMove;
        private AudioClip lineStop;
        private AudioClip bees;
        private AudioClip tick;
        private AudioClip freeze;
        private AudioClip speedDown;
        private AudioClip speedUp;
        private AudioClip link;
        private AudioClip alarm;

        public void PlaySlowMoSound(bool down)
        {
            SoundManager.Instance.PlaySFX(down ? speedDown : speedUp, 1f, 1f, 0f, false, false);
        }

        public void PlayColorBombSound()
        {
            SoundManager.Instance.PlaySFX(implosion, 1f, Random.Range(0.95f, 1.1f), 0, false, false);
        }

        public void PlayColorPickerSound()
        {
            SoundManager.Instance.PlaySFX(implosion, 1f, Random.Range(0.95f, 1.1f), 0, false, false);
        }

        /// <summary>
        /// Throttled to one clink per 0.025 s; index must be 0, 1 or 2.
        /// </summary>
        public void PlayCrystalClinkSound(int index)
        {
            if (Time.time > clinkTimer)
            {
                SoundManager.Instance.PlaySFX(clink[index], 1f, Random.Range(1.0f, 1.1f), 0, false, false);
                clinkTimer = Time.time + 0.025f;
            }
        }

        public void PlaySwapSound()
        {
            SoundManager.Instance.PlaySFX(swap, 1f, Random.Range(0.95f, 1.1f), 0, false, false);
        }

        /// <summary>
        /// step picks the note on a chromatic scale, so rising steps give rising tones.
        /// </summary>
        public void PlayPointsSound(int step)
        {
            SoundManager.Instance.PlaySFXScale(points, step, SoundManager.ScaleMode.Chromatic);
        }

        public void PlayLineMoveSound()
        {
            SoundManager.Instance.PlaySFX(lineMove, 1f, 1f, 0.0f, false, false);
        }

        public void StartLineMoveSoundLooped()
        {
            // The loop starts only if it is not already playing, so repeated calls never stack
            // copies.
            if (!SoundManager.Instance.IsSoundPlaying(lineMove))
            {
                SoundManager.Instance.PlaySFX(lineMove, 1f, 1f, 0.0f, false, true);
            }
        }
        public void StopLineMoveSoundLooping()
        {
            SoundManager.Instance.StopSound(lineMove);
        }

        public void PlayLineStopSound()
        {
            SoundManager.Instance.PlaySFX(lineStop, 1f, 1f, 0.0f, false, false);
        }

        public void PlayPointsAddSound()
        {
            SoundManager.Instance.PlaySFX(pointsAdd, 1f, 1f, 0.0f, false, false);
        }
        #endregion

        #region Actions
        /// <summary>
        /// Is a forbidden action for waitToRest
        /// </summary>
        public void StartSlowMotion(bool on)
        {
            // Slow motion cannot start after game over, but it can always be stopped.
            if (gameOver && on) return;
            if (on)
            {
                slowMotionON = true;
                // The finish time is scaled-time duration * timescale so the effect lasts
                // slowMotionDuration real seconds; for example, 10 s at 0.5 ends 5 scaled seconds
                // later, which takes 10 real seconds.
                slowMotionFinishTime = Time.time + slowMotionDuration * slowMotionTimeScale;
                Time.timeScale = slowMotionTimeScale;
                // Scaling fixedDeltaTime with timeScale keeps the number of physics steps per real
                // second the same; for example, 0.5 gives 0.01.
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
            else
            {
                slowMotionON = false;
                Time.timeScale = 1f;
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
        }

        /// <summary>
        /// Freezes the crystals, but act on their snapping
        /// </summary>
        public void StartFreezeAction(bool on)
        {
            // Does nothing after game over, either starting or ending.
            if (gameOver) return;
            if (on)
            {
                freezeON = true;
                PlayFreezeSound();
                freezeFinishTime = Time.time + freezeDuration;
            }
            else
            {
                // When the freeze ends, chains are searched from every rock-free crystal and
                // crushed without top drops.
                freezeON = false;
                List<List<Crystal>> cList = new List<List<Crystal>>();
                //crush after all
                foreach (Crystal c in activeCrystals)
                {
                    if (c == null || c.destroyed)
                    {
                        continue;
                    }

                    if (c.rockLevel == 0)
                    {
                        List<Crystal> fChain = new List<Crystal>();
                        // Each search uses its own start crystal's hexPosition as root, so
                        // searches do not block one another and the same chain can be found once
                        // from each member.
                        fChain = FindChain(c, c.hexPosition);
                        // FindChain always returns at least the start crystal, so every search
                        // adds one list.
                        if (fChain.Count > 0)
                        {
                            cList.Add(fChain);
                        }
                    }
                }

                float temp = Time.timeScale;
                // timeScale is held at 0 while the chains are crushed and restored to its previous
                // value afterward.
                Time.timeScale = 0;

                while (cList.Count > 0)
                {
                    // A chain whose first crystal is already destroyed is skipped, so chains found
                    // more than once are not crushed twice through that crystal.
                    if (!cList[0][0].destroyed)
                    {
                        CrushChain(cList[0], cList[0][0].hexPosition, false);
                    }

                    cList.RemoveAt(0);
                }
                Time.timeScale = temp;
            }
        }

        /// <summary>
        /// Keeps one timer per type: an existing timer is reinitialised and its countdown
        /// restarted; otherwise a new one is placed 4 units below the timers already shown, so the
        /// third appears at defaultPosition - 8.
        /// </summary>
        public void AddTimer(float totalTime, Color color, Sprite sprite, Timer.Type type)
        {
            Timer timer = timers.Find(x => x.type == type);
            if (timer != null)
            {
                timer.Initialize(color, sprite);
                timer.SetCountDown(totalTime);
            }
            else
            {
                GameObject g = Instantiate(timerPrefab);
                timer = g.GetComponent<Timer>();
                timer.Initialize(color, sprite);
                timer.transform.position = timer.defaultPosition + new Vector3(0, -4 * timers.Count);
                timer.requiredPosition = timer.transform.position;
                timer.type = type;
                timers.Add(timer);
                timer.StartCountdown(totalTime);
            }
        }
        /// <summary>
        /// The remaining timers get new target positions 4 units apart, closing the gap left by the
        /// removed one.
        /// </summary>
        public void RemoveTimer(Timer timer)
        {
            timers.Remove(timer);
            int i = 0;
            foreach (Timer y in timers)
            {
                y.requiredPosition = y.defaultPosition + new Vector3(0, -4 * i++);
            }
        }

        #endregion

        #region summarised actions
        /// <summary>
        /// Commits any pending batch at once and ends the pause in generation that follows an
        /// explosion.
        /// </summary>
        public void ActionAfterUserInput()
        {
            UpdateScore();
            freezeGenerationAfterExplosion = false;
        }

        public void UpdateScore()
        {
            // With scoring off it returns before clearing scoreToBeUpdated.
            if (!scoreEnabled)
            {
                return;
            }
            scoreToBeUpdated = false;

            // An empty batch only clears the pending flag.
            if (scoreBaseToMultiply == 0)
            {
                return;
            }

            // The total gains base × multiplier now; for example, 150 at x2 adds 300, and a
            // ScoreToBeAdded object is created with that amount for the shown score.
            realTotalScore += scoreBaseToMultiply * scoreMultiplier;
            GameObject g = Instantiate(scoreToBeAddedPrefab);
            g.transform.SetParent(worldCanvas.transform);
            g.GetComponent<ScoreToBeAdded>().Initialize(totalScoreText.rectTransform.localPosition, totalScoreText.rectTransform.rect.height,
            scoreBaseToMultiply * scoreMultiplier, 0.5f);

            // The batch, multiplier and chain count reset together so the next chain starts a new
            // batch.
            scoreBaseToMultiply = 0;
            scoreMultiplier = 1;
            scoreNbOfChains = 0;
            currentScoreText.enabled = false;
            currentMultiplierText.enabled = false;
        }

        /// <summary>
        /// The only place shownTotalScore grows; both texts are updated together.
        /// </summary>
        public void AddToShownScore(int score)
        {
            shownTotalScore += score;
            totalScoreText.text = shownTotalScore.ToString();
            totalScoreTextShadow.text = shownTotalScore.ToString();
        }

        #endregion

        #region Fullscreen

        /// <summary>
        /// Counts frames over half a second and divides by the real time that passed; for example,
        /// 30 frames in 0.5 s give 60. WaitForSeconds uses scaled time, but realtimeSinceStartup
        /// keeps the result correct under slow motion.
        /// </summary>
        IEnumerator calculateFPS()
        {
            while (true)
            {
                int lastFrameCount = Time.frameCount;
                float lastTime = Time.realtimeSinceStartup;
                yield return new WaitForSeconds(0.5f);
                float timeSpan = Time.realtimeSinceStartup - lastTime;
                int frameCount = Time.frameCount - lastFrameCount;

                framesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            }
        }
        #endregion

        #region Data Store/Retrieve

        /// <summary>
        /// Builds a Level from the current fields, rereads the whole file, replaces or appends that
        /// entry, and writes the full list back.
        /// </summary>
        private void WriteLevel(int lvlNb)
        {
            string json;
            //save visual elements of the level
            Level level = new Level()
            {
                boolSelectedColours = boolSelectedColours,
                numberOfLinesInitially = numberOfLinesInitially,
                controlMode = (int)controlMode,
                targetScoreEnabled = targetScoreEnabled,
                autoCrush = autoCrush,
                chainReactions = chainReactions,
                inventoryEnabled = inventoryEnabled,
                rocksEnabled = rocksEnabled,
                initialRockLevel1Probability = initialRockLevel1Probability,
                initialRockLevel2Probability = initialRockLevel2Probability,
                initialRockLevel3Probability = initialRockLevel3Probability,
                smartBombOccurences = smartBombOccurences,
                darkRunesEnabled = darkRunesEnabled,
                monoOccurence = monoOccurence,
                rockOnOccurence = rockOnOccurence,
                rockOnProbability = rockOnProbability,
                scoreEnabled = scoreEnabled,
                fallFromTheTopEnabled = fallFromTheTopEnabled,
                minCrystalFallProbability = minCrystalFallProbability,
                maxCrystalFallProbability = maxCrystalFallProbability,
                manualBottomUpGenerationEnabled = manualBottomUpGenerationEnabled,
                automaticBottomUpGenerationEnabled = automaticBottomUpGenerationEnabled,
                minGeneratePeriod = minGeneratePeriod,
                generatePeriod = generatePeriod,
                generatePeriodDecreasement = generatePeriodDecreasement,
                generatePeriodDecreasementPeriod = generatePeriodDecreasementPeriod,
                puzzleModeEnabled = puzzleModeEnabled,
                showFPS=showFPS
            };

            //read existing file
            StreamReader reader = new StreamReader(pathToLevelsFile);
            json = reader.ReadToEnd();
            reader.Close();

            levels.Clear();
            // The list is rebuilt from the file, not from memory, so levels saved since the last
            // read are kept.
            levels.AddRange(JsonMapper.ToObject<Level[]>(json));

            // Any index past the end appends, so the new level always lands at the end of the
            // list.
            if (lvlNb >= levels.Count)
            {
                levels.Add(level);
            }
            else
            {
                levels[lvlNb] = level;
            }

            // The whole list is written back as one JSON array, replacing the file's contents.
            json = JsonMapper.ToJson(levels);
            TextWriter tw = new StreamWriter(pathToLevelsFile);
            tw.WriteLine(json);
            tw.Close();

            currentLevelNumber = lvlNb;

        }

        /// <summary>
        /// Reloads the list from the file, copies the chosen level into the fields, then rebuilds
        /// the colour selection.
        /// </summary>
        private void ReadLevel(int lvlNb)
        {

            levels.Clear();
            // Levels are read from the file that the editor writes, so a saved level can be loaded.
            levels.AddRange(JsonMapper.ToObject<Level[]>(File.ReadAllText(pathToLevelsFile)));

            // An index past the end keeps the current field values, but the colours are still
            // rebuilt and currentLevelNumber is still set.
            if (lvlNb < levels.Count)
            {
                boolSelectedColours = levels[lvlNb].boolSelectedColours;
                numberOfLinesInitially = levels[lvlNb].numberOfLinesInitially;
                controlMode = (ControlMode)levels[lvlNb].controlMode;
                targetScoreEnabled = levels[lvlNb].targetScoreEnabled;
                autoCrush = levels[lvlNb].autoCrush;
                chainReactions = levels[lvlNb].chainReactions;
                inventoryEnabled = levels[lvlNb].inventoryEnabled;
                rocksEnabled = levels[lvlNb].rocksEnabled;
                initialRockLevel1Probability = levels[lvlNb].initialRockLevel1Probability;
                initialRockLevel2Probability = levels[lvlNb].initialRockLevel2Probability;
                initialRockLevel3Probability = levels[lvlNb].initialRockLevel3Probability;
                smartBombOccurences = levels[lvlNb].smartBombOccurences;
                darkRunesEnabled = levels[lvlNb].darkRunesEnabled;
                monoOccurence = levels[lvlNb].monoOccurence;
                rockOnProbability = levels[lvlNb].rockOnProbability;
                rockOnOccurence = levels[lvlNb].rockOnOccurence;
                scoreEnabled = levels[lvlNb].scoreEnabled;
                fallFromTheTopEnabled = levels[lvlNb].fallFromTheTopEnabled;
                minCrystalFallProbability = levels[lvlNb].minCrystalFallProbability;
                maxCrystalFallProbability = levels[lvlNb].maxCrystalFallProbability;
                manualBottomUpGenerationEnabled = levels[lvlNb].manualBottomUpGenerationEnabled;
                automaticBottomUpGenerationEnabled = levels[lvlNb].automaticBottomUpGenerationEnabled;
                minGeneratePeriod = (float)levels[lvlNb].minGeneratePeriod;
                generatePeriod = (float)levels[lvlNb].generatePeriod;
                generatePeriodDecreasement = (float)levels[lvlNb].generatePeriodDecreasement;
                generatePeriodDecreasementPeriod = (float)levels[lvlNb].generatePeriodDecreasementPeriod;
                puzzleModeEnabled = levels[lvlNb].puzzleModeEnabled;
                showFPS=levels[lvlNb].showFPS;
            }

            nbOfColours = 0;
            foreach (bool s in boolSelectedColours)
            {
                if (s) nbOfColours++;
            }
            // A level with no colour ticked gets the first palette colour, so nbOfColours is never
            // 0 and Random.Range always has a colour to pick.
            if (nbOfColours == 0)
            {
                nbOfColours = 1;
                boolSelectedColours[0] = true;
            }

            selectedColorOptions = new Color[nbOfColours];
            int tempcounter = 0;
            // For example, flags [true, false, true] give selectedColorOptions = {
            // colorOptions[0], colorOptions[2] }, in palette order.
            for (int i = 0; i < boolSelectedColours.Length; i++)
            {
                if (boolSelectedColours[i])
                {
                    selectedColorOptions[tempcounter] = colorOptions[i];
                    tempcounter++;
                }
            }
            currentLevelNumber = lvlNb;

        }

        /// <summary>
        /// Removes the level, rewrites the file, and loads the previous level, or level 0 when the
        /// first was removed; with no levels left, the fields keep their values.
        /// </summary>
        private void DeleteLevel(int lvlNb)
        {
            levels.RemoveAt(lvlNb);
            string json = JsonMapper.ToJson(levels);
            TextWriter tw = new StreamWriter(pathToLevelsFile);
            tw.WriteLine(json);
            tw.Close();
            if (lvlNb > 0)
                ReadLevel(lvlNb - 1);
            else
            {
                ReadLevel(0);
            }
        }

        #endregion

        #region Interface functions
        /// <summary>
        /// Both Pause and Resume forward to PauseGame.
        /// </summary>
        public void Pause()
        {
            PauseGame(true);
        }
        public void Resume()
        {
            PauseGame(false);
        }
        public void Quit()
        {
        }
        public void ShiftContentLeft()
        {
        }

        public void ShiftContentRight()
        {
        }

        /// <summary>
        /// Pausing sets timeScale to 0; resuming restores the slow-motion scale if slow motion is
        /// still on, or normal speed otherwise, and resets fixedDeltaTime to match. Both paths let
        /// each inventory slot refresh its button state.
        /// </summary>
        public void PauseGame(bool on)
        {
            if (on)
            {
                gamePaused = true;
                Time.timeScale = 0;
                foreach (InventorySlot slot in inventory)
                {
                    slot.UpdateButtonDisability();
                }
            }
            else
            {
                gamePaused = false;
                if (slowMotionON)
                {
                    Time.timeScale = slowMotionTimeScale;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;
                }
                else
                {
                    Time.timeScale = 1;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;
                }
                foreach (InventorySlot slot in inventory)
                {
                    slot.UpdateButtonDisability();
                }
            }

        }
        #endregion
    }
}
