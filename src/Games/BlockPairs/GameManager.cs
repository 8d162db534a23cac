/*
 * Runs one Brain-Pairs session as the IGame that GameBase drives. Start loads sounds and levels,
 * then a coroutine waits for GameBase.Init before it registers the pause callback. StartGame loads
 * the current level's boards into a growing pool of GameGrid objects. Each grid reports back
 * through GridScore and GridComplete, and the level ends once every active grid has reported.
 * Pause state is kept both in the paused flag and in gameState. TogglePause drives both, and the
 * level stopwatch stops while paused so that the time bonus counts only time spent playing. The
 * same class also spawns and pops background bubbles and shows or pauses the fish sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Games.BlockPairs
{
    public class GameManager : MonoBehaviour, IGame
    {
        /// <summary>
        /// Flipped only by TogglePause; the bubble spawning in Update and the focus-loss check both
        /// read it.
        /// </summary>
        public bool paused;
        /// <summary>
        /// True only between the end of StartGame and level completion, a grid completion or a move
        /// to the next level; pause keys are ignored while it is false.
        /// </summary>
        public bool started;

        public GameObject gameMasterParent;
        public GameObject[] staticFish;

        public GameObject bubblePrefab;
        private List<Bubble> bubbles;
        /// <summary>
        /// Random spawn interval between 5 and 10 seconds. bubbleGenerationClock counts up to it
        /// and is reset on each spawn.
        /// </summary>
        private float bubbleGenerationTimer;
        private float bubbleGenerationClock;

        private List<BlockPairsLevel> boards;

        public GameObject[] Cubes;

        public List<Material> normalImages;

        private AudioClip[] rotate;
        private AudioClip underwater;
        private AudioClip success;
        private AudioClip failure;
        private AudioClip lastRotateSound;

        /// <summary>
        /// Pool of GameGrid components. Index i drives board i of the loaded level, and extra grids
        /// beyond the board count stay hidden.
        /// </summary>
        private ArrayList grids;

        private int difficulty;
        public BlockPairsLevels levels;

        /// <summary>
        /// Counts grids finished in the current level; the level is complete when it equals
        /// grids_currently.
        /// </summary>
        private int grid_completes;
        private int grids_currently;

        private int attempts_now;

        private int current_level;
        public GS gameState;

        private int scores;

        /// <summary>
        /// Set from board size in LoadLevel and used by LevelHints to scale the time bonus;
        /// max_time is always five times min_time.
        /// </summary>
        private int min_time;
        private int max_time;

        private List<Material> materials;

        private List<CubeType> cube_types;

        private bool spriteEffectsVisible = true;

        /// <summary>
        /// Highest difficulty index. NextLevel returns to the menu when difficulty goes past it.
        /// </summary>
        const int MAX_DIFF = 2;

        
        public void Awake()
        {
            // Created in Awake, before Start runs, because ShowEffectSprites in Start iterates
            // this list.
            bubbles = new List<Bubble>();
        }
        
        private void Start()
        {
            // Fish and bubbles stay hidden until StartGame shows them.
            ShowEffectSprites(false);

            bubbleGenerationClock = 0.0f;
            bubbleGenerationTimer = 0.0f;

            levels = new BlockPairsLevels();
            grids = new ArrayList();

            materials = normalImages;

            cube_types = new List<CubeType>
            {
            CubeType.BADMINTON,
            CubeType.BAT,
            CubeType.BICYCLE,
            CubeType.BOWLINGPIN,
            CubeType.BOXING,
            CubeType.CRICKET,
            CubeType.FOOTBALL,
            CubeType.GOLF,
            CubeType.HELMET,
            CubeType.RUGBY,
            CubeType.RUNNING,
            CubeType.SPORTSHIRT,
            CubeType.STOPWATCH,
            CubeType.TENNIS,
            CubeType.TRAINER,
            CubeType.TROPHY,
            CubeType.EIGHTBALL,
            CubeType.BASKETBALL
            };

            difficulty = 0;

            gameObject.name = "CurrentGame";

            rotate = new AudioClip[2];
            rotate[0] = Resources.LoadAsync ("Audio/GamesShared/Creak1").asset as AudioClip;
            rotate[1] = Resources.LoadAsync ("Audio/GamesShared/Creak2").asset as AudioClip;
            success = Resources.LoadAsync ("Audio/GamesShared/Win1").asset as AudioClip;
            failure = Resources.LoadAsync ("Games/Brain-Pairs/RockSplash").asset as AudioClip;
            underwater = Resources.LoadAsync ("Audio/GamesShared/UnderwaterLoop").asset as AudioClip;

            // Setup that needs GameBase continues in the coroutine, after GameBase.Init has
            // finished.
            StartCoroutine(SetupBase());
        }

        private void GenerateBubble()
        {
            bubbleGenerationClock = 0f;
            // The next bubble appears 5 to 10 seconds after this one.
            bubbleGenerationTimer = UnityEngine.Random.Range(5.0f, 10.0f);

            GameObject bubbleObj = Instantiate(bubblePrefab) as GameObject;
            Bubble b = bubbleObj.GetComponent<Bubble>();
            bubbles.Add(b);
            b.SetManager(this);

            float z = Camera.main.transform.position.z;
            // Spawns just below the bottom edge of the screen at a random horizontal position, at
            // a depth taken from the camera's z plus 106.
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(new Vector3(UnityEngine.Random.Range(0f, Screen.width), -10.0f, z + 106f));

            float size = UnityEngine.Random.Range(0.75f, 1.25f);
            b.Activate(size, targetPos, true);
        }

        public void DestroyBubble(Bubble bubble)
        {
            // Removed from the list before it is destroyed, so the list in Update holds no
            // destroyed bubble.
            bubbles.Remove(bubble);
            Destroy(bubble.gameObject);
        }

        private void PopBubble(Bubble bubble)
        {
            // Integer Range excludes the upper bound, so a pop makes 2 or 3 pieces.
            int bubbleCount = UnityEngine.Random.Range(2, 4);
            // Piece size shares out the parent's scale: a bubble scaled 1 by 1 gives 1.5 / 2 =
            // 0.75 per piece for two pieces, or 0.5 for three.
            float scale = ((bubble.gameObject.transform.localScale.x + bubble.gameObject.transform.localScale.y) * 0.75f) / (float)bubbleCount;

            Vector3 pieceNudge = Vector3.zero;
            for (int i = 0; i < bubbleCount; i++)
            {
                pieceNudge = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.5f, 0.25f), 0f);
                Vector3 pos = bubble.transform.position + pieceNudge;
                GameObject _newBubbleObj = Instantiate (bubblePrefab) as GameObject;
                // Pieces smaller than 0.5 lose their MeshCollider.
                if (scale < 0.5)
                {
                    MeshCollider coll = _newBubbleObj.GetComponent<MeshCollider>();
                    Destroy(coll);
                }
                Bubble _subBubble = _newBubbleObj.GetComponent<Bubble>();
                _subBubble.SetManager(this);
                _subBubble.Activate(scale, pos, false);
                bubbles.Add(_subBubble);
            }

            DestroyBubble(bubble);
        }

        private void Update()
        {
            if (spriteEffectsVisible)
            {
                if (bubbles != null)
                {
                    for (int i = 0; i < bubbles.Count; i++)
                    {
                        // Bubbles mark themselves as clicked, and this loop pops them on the next
                        // frame.
                        if (bubbles[i].clicked)
                        {
                            PopBubble(bubbles[i]);
                        }
                    }
                }
            }

            // Bubbles spawn only while the game is unpaused and GameBase reports the Gameplay
            // state.
            if (paused == false && GameBase.Instance != null && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay)
            {
                bubbleGenerationClock += Time.deltaTime;
                if (bubbleGenerationClock > bubbleGenerationTimer)
                {
                    GenerateBubble();
                }
            }

            // This runs every frame. It keeps GameBase's pause button disabled until started is
            // set, and enables it afterwards.
            if (started == false && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() == true)
            {
                if (GameBase.GetCurrentInstance() != null)
                {
                    GameBase.Instance.SetPauseButtonInteractable(false); //Disable pause button while intro (go to game button, timer, etc.) animates out.
                }
            }
            else
            {
                if (GameBase.GetCurrentInstance() != null)
                {
                    GameBase.Instance.SetPauseButtonInteractable(true); //Re-enable GameBase pause button after intro animation, so toggle during gameplay is possible.
                }
            }

            if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
            {
                if (started == true)
                {
                    // When GameBase is active, the keyboard follows the same rule as its pause
                    // button. Without it, the key toggles directly.
                    if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() == true)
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
        }
        
        void OnApplicationFocus(bool focus)
        {
            // Losing focus during gameplay pauses the game, but only in a player build and only
            // when the pause button could be used.
            if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && focus == false && paused == false && !Application.isEditor && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay && GameBase.Instance.IsPauseButtonInteractable())
            {
                TogglePause();
            }
        }

        IEnumerator SetupBase()
        {
            // Waits for GameBase to finish Init before levels are reset and TogglePause is handed
            // over as its in-game pause action.
            yield return StartCoroutine(GameBase.Instance.Init(this));

            ChangeDifficulty(0);
            ChangeLevel(0);
            GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);
        }

        public void ChangeDifficulty(int _value)
        {
            difficulty = _value;
            // Every difficulty change restarts at level 0.
            ChangeLevel(0);
        }

        public void ChangeLevel(int _value)
        {
            current_level = _value;
        }

        /// <summary>
        /// Matches on tag, not on object name, and returns the first match in
        /// GetComponentsInChildren order, which includes the object itself. It returns null if
        /// nothing matches.
        /// </summary>
        public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
        {
            Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>();
            
            foreach (Transform t in ts) 
            {
                if (t.gameObject.tag == withName)
                {
                    return t.gameObject;
                }

            }

            return null;
        }

        public void LoadLevel(int number)
        {
            current_level = number;
            // Boards come from the level index alone; difficulty plays no part in choosing them.
            boards = levels.GetLevel(number);
            
            // All grids are cleared first, so grids left over from a larger earlier level stay
            // hidden.
            HideAndDisableAll();

            // Grows the pool before the loop indexes grids[i]; the pool never shrinks.
            UpdateGridCount(boards.Count);

            grids_currently = boards.Count;
            grid_completes = 0;

            BlockPairsLevel board = null;

            for (int i = 0; i < grids_currently; i++)
            {
                GameGrid grid = (grids[i]) as GameGrid;
                board = boards[i];

                grid.UpdateGrid (board, i, grids_currently);

                // Each pass overwrites min_time and max_time, so both end up based on the last
                // board in the list.
                min_time = Mathf.FloorToInt(board.width * board.height * Constants.MIN_BLOCK_MATCH_TIME);
                max_time = min_time * 5;
            }

            Debug.Log("timers min/max :" + min_time + " / " + max_time);
            // Reset before Start, so the timer measures only this level.
            levels.timer.Reset();
            levels.timer.Start();

            foreach (GameGrid _grid in grids)
            {
                if (_grid.gameObject.activeInHierarchy)
                {
                    _grid.ResetAllFlipped();
                }

            }
        }

        private void GridFactory()
        {
            GameObject oneGridObject;
            oneGridObject = new GameObject ();
            oneGridObject.name = "gridComponent";
            // Each grid gets this manager as its callback target, the shared parent, and the first
            // Cubes entry as its cube prefab.
            GameGrid grid = oneGridObject.AddComponent<GameGrid> ();
            grid.myGM = this;
            grid.gridHolder = gameMasterParent;
            oneGridObject.transform.parent = gameMasterParent.transform;
            grid.setMaterials (materials, cube_types, Cubes [0]);
            grids.Add (grid);
        }

        private void UpdateGridCount(int needed)
        {
            // Only grows the pool: a level needing 2 grids after one needing 3 keeps all 3 in the
            // pool.
            if (needed > grids.Count)
            {
                // Add more grids
                int toAdd = needed - grids.Count;
                for (int i = 0; i < toAdd; i++)
                {
                    GridFactory();
                }
            }
        }

        public void HideAndDisableAll()
        {
            foreach (GameGrid _grid in grids)
            {
                _grid.HideAndDisable();
                _grid.Terminate();
            }
        }

        private string PrettyScores(int scores)
        {
            string str = scores.ToString();
            // Left-pads with zeros to six characters, so 42 becomes "000042"; longer numbers are
            // left unchanged.
            str = str.Length >= 6 ? str : new String('0', 6 - str.Length) + str;

            return str;
        }

        public void GoToMenu()
        {
            SoundManager.Instance.StopSound(underwater);
            started = false;
            HideAndDisableAll();
            ShowEffectSprites(false);
            
            // In debug mode, leaving goes to level select and clears the flag. Otherwise it goes
            // to the instructions screen.
            if (GameBase.Instance.debug)
            {
                GameBase.Instance.debug = false;
                GameBase.Instance.GoToLevelSelect();
            }
            else
            {
                GameBase.Instance.GoToInstructions();
            }
        }
        
        void ShowEffectSprites(bool show)
        {
            foreach (GameObject fish in staticFish)
            {
                YellowFish f = fish.GetComponent<YellowFish>();
                f.Show(show);
            }

            foreach (Bubble bubblePS in bubbles)
            {
                bubblePS.Show(show);
            }
        }
        void PauseEffectSprites(bool pause)
        {
            foreach (GameObject fish in staticFish)
            {
                YellowFish f = fish.GetComponent<YellowFish>();
                f.Pause(pause);
            }

            foreach (Bubble bubblePS in bubbles)
            {
                bubblePS.Pause(pause);
            }
        }

        public void StartGame()
        {
            ShowEffectSprites(true);
            PauseEffectSprites(false);
            SoundManager.Instance.CrossFadeMusic("RetreatCircular", 2.5f, 1f);
            SoundManager.Instance.PlaySFX(underwater, 0.5f, 1f, 0f, true, true);

            // A leftover pause is undone through TogglePause, so sprites, sound and grids resume
            // together.
            if (paused)
            {
                TogglePause();
            }

            gameState = GS.GamePlay;
            GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);

            // Loads the level before started is set, so pause keys stay ignored while the grids
            // are built.
            LoadLevel(current_level);
            GameBase.Instance.StartTimer();

            started = true;
        }

        private void StartGame(int difficulty)
        {
            gameState = GS.GamePlay;
            current_level = 0; 
            this.difficulty = difficulty;
            LoadLevel(current_level);
        }

        public void StartGame(int difficulty, int gameLevel)
        {
            gameState = GS.GamePlay;
            // gameLevel is 1-based: passing 3 loads level index 2.
            current_level = gameLevel - 1; 
            this.difficulty = difficulty;
            LoadLevel(current_level);
        }

        public void LevelComplete()
        {
            ShowEffectSprites(false);

            HideAndDisableAll();

            // A debug session returns to the menu, while a normal session hands the game-over flow
            // to GameBase.
            if (GameBase.Instance.debug)
            {
                GoToMenu();
            }
            else
            {
                GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
            }
        }

        public void TogglePause()
        {
            SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);
            // Only this flag flips here. Pause and Resume below update gameState, and their guards
            // make repeated calls do nothing.
            paused = !paused;
            PauseEffectSprites(paused);
            Debug.LogWarning("Toggling pause for underwater sound: " + paused);
            SoundManager.Instance.PauseSound(underwater, paused);
            if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
            {
                // GameBase gets this method back as its callback, so its own pause UI can toggle
                // the pause again.
                GameBase.Instance.ToggleGamePause(paused, TogglePause);
            }

            if (paused)
            {
                Pause();
            }
            else
            {
                Resume();
            }

        }

        public void NextLevel()
        {
            started = false;
            current_level ++;

            // Every difficulty uses the same level count, because levels are picked only by index.
            int levelCount = levels.levels.gridContainers.Count;

            // Past the last level, play wraps to level 0 of the next difficulty. With 5 levels,
            // going on from level 4 at difficulty 2 raises difficulty to 3, which is above
            // MAX_DIFF, so the game returns to the menu.
            if (current_level >= levelCount)
            {
                difficulty++;

                current_level = 0;

                if (difficulty > MAX_DIFF)
                {
                    GoToMenu();
                    return;
                }
            }
            
            StartGame();
        }
        
        public void GridScore(int s)
        {
            scores += s;
        }

        public void GridComplete(int percentage)
        {
            grid_completes++;
            // The first grid to finish stops the shared timer, and each completion adds a time
            // bonus through LevelHints.
            levels.timer.Stop();
            started = false;
            LevelHints(percentage);
            // Elapsed.Seconds is only the seconds part of the timespan, not the total.
            Debug.Log(levels.timer.Elapsed.Seconds);

            if (grid_completes == grids_currently)
            {
                attempts_now ++;
                LevelComplete();
            }
        }

        private string LevelHints(float perc)
        {
            string str = string.Empty;

            // Whole seconds, taken from TotalSeconds.
            int seconds_to_complete = (int)levels.timer.Elapsed.TotalSeconds;
            Debug.Log(" seconds to complete :" + seconds_to_complete);

            int max = min_time * 10;

            // The divisor is max_time - min_time, which is 4 * min_time. With min_time 20, a
            // 30-second finish gives 1 - 30/80 = 0.625.
            float time_scale = 1 - (float)seconds_to_complete / (max_time - min_time);

            if (time_scale > 1.0f)
            {
                time_scale = 1.0f;
            }

            if (time_scale < 0.0f)
            {
                time_scale = 0.0f;
            }

            // scale to max
            int bonus = Mathf.FloorToInt(max * time_scale);

            // Rounds the bonus down to a multiple of 10. Continuing the example, max = 200, 200 *
            // 0.625 = 125, and the bonus becomes 120.
            bonus = bonus / 10;
            bonus = bonus * 10;
            scores += bonus;


            // The caller ignores this string; this method matters only for the score it adds.
            str += "Total :" + perc;

            return str;
        }

        public void SoundRotate(float pan = 0.0f)
        {
            // Picks one of the two creaks at random and keeps it so StopRotateSound can stop that
            // same clip.
            lastRotateSound = rotate[UnityEngine.Random.Range(0, rotate.Length)];
            SoundManager.Instance.PlaySFX(lastRotateSound, UnityEngine.Random.Range(0.5f, 0.75f), UnityEngine.Random.Range(0.75f, 1.0f), pan * 1.5f);
        }
        public void StopRotateSound()
        {
            SoundManager.Instance.StopSound(lastRotateSound);
        }

        public void SoundSuccess(int soundstep)
        {
            // The step wraps every 12 semitones, so step 13 plays like step 1.
            SoundManager.Instance.PlaySFXScale(success, (soundstep % 12), SoundManager.ScaleMode.Chromatic);
        }

        public void SoundFailure()
        {
            SoundManager.Instance.PlaySFX(failure, 1f, UnityEngine.Random.Range(0.85f, 1.1f));
        }

        public void Resume()
        {
            // Acts only from the Pause state, so a Resume without an earlier Pause does nothing.
            if (this.gameState != GS.Pause)
            {
                return;
            }

            // The stopwatch restarts, so time spent paused never counts against the bonus.
            levels.timer.Start();

            foreach (GameGrid _grid in grids)
            { 
                if (_grid.gameObject.activeInHierarchy)
                {
                    _grid.Resume();
                }

            }

            this.gameState = GS.GamePlay;
        }
        
        public void Pause()
        {
            // Acts only during GamePlay, so a repeated Pause does nothing.
            if (this.gameState != GS.GamePlay)
            {
                return;
            }

            levels.timer.Stop();

            // pause all 
            foreach (GameGrid _grid in grids)
            { 
                if (_grid.gameObject.activeInHierarchy)
                {
                    _grid.Pause();
                }
            }

            this.gameState = GS.Pause;
        }

        public void Restart()
        {
            StartGame();
        }

        public string GetGameTitle()
        {
            return MCP.Text("games_title_game03_maintitle01");
        }
        
        public string GetGameDatabase()
        {
            return "blockpairs";
        }
        
        public string GetGameInstruction()
        {
            return MCP.Text("games_title_game03_bodytext01");
        }
        
        public int GetDifficulty()
        {
            return difficulty;
        }
        
        public List<string> GetDifficultyLabels()
        {
            List<string> _list = new List<string>();
            _list.Add("LEVELS");
            return _list;
        }
        
        public int GetLevelNumber()
        {
            return current_level;
        }
        
        public int GetNumberOfLevels()
        {
            return levels.levels.gridContainers.Count;
        }
        
        public int GetNumberOfLevels(int _difficulty)
        {
            // Returns the same count whatever difficulty is passed.
            return levels.levels.gridContainers.Count;
        }
        
        public int GetScore()
        {
            return -1;
        }

        public void CleanUp()
        {
        }
    }
}
