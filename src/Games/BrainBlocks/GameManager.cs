/*
 * Runs the block-memory game. It reads levels through BrainBlockLevels, builds one GameGrid per
 * board of the current level, and exposes callbacks that report tile scores, completed boards and
 * failures. Play begins once GameBase has initialised, and StartGame then loads the current level.
 * A failure shows the solution, flips tiles back and reloads the same level, while finishing every
 * board runs a rocket-launch animation, tallies the score and hands over to GameBase. Pausing
 * passes from TogglePause to GameBase and the grids, and gameState gates both the pause handlers
 * and the waits in NextLevelCo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.BrainBlocks
{
  public class GameManager : MonoBehaviour, IGame
  {
    /// <summary>
    /// Camera on this same object, used only for orthographic sizing; it is null when the object
    /// has none.
    /// </summary>
    private Camera cam = null;
    public GameObject gridHolder;

    /// <summary>
    /// Boards of the current level, in the same order as grids.
    /// </summary>
    private List< BrainBlocksLevel > boards;

    public GameObject CubeCorrect;
    public GameObject CubeIncorrect;
    public GameObject thrusterPrefab;
    private List< GameObject > thrusterInstances;
    private List< ParticleSystemRenderer > thrusterRenderers;

    public bool paused;
    public bool started;

    AudioClip[] positive;
    AudioClip negative;
    AudioClip rotateBoard;
    AudioClip rotateBoardFinished;
    AudioClip blastOff;
    AudioClip complete;
    AudioClip hideSolution;
    AudioClip showSolution;

    /// <summary>
    /// GameGrid components, index-aligned with boards and rebuilt on each LoadLevel.
    /// </summary>
    private System.Collections.ArrayList grids;
    public int difficulty = 0;
    private BrainBlockLevels levels;

    /// <summary>
    /// The level counts as done when grid_completes equals grids_currently.
    /// </summary>
    int grid_completes = 0;
    int grids_currently = 0;

    int attempts_now = 0;
    /// <summary>
    /// Failures since the last completed level; each one lowers the completion score.
    /// </summary>
    public int lost_in_row = 0;

    int current_level = 0;

    public GS gameState = GS.GamePlay;

    int scores = 0;

    float gridCompleteAnimTimer;
    float gridCompleteAnimDuration = 3.5f;
    Vector3 cameraPositionCache = Vector3.zero;

    /// <summary>
    /// level_score gathers tile points for the current attempt, while level_multiplier and
    /// bonus_from_size are set in LoadLevel and scale it on completion.
    /// </summary>
    int level_score = 0;
    int level_multiplier = 0;
    int bonus_from_size = 0;

    private const int MAX_DIFF = 2;

    void Start()
    {
      levels = new BrainBlockLevels();
      grids = new System.Collections.ArrayList();

      difficulty = 0;

      gameObject.name = "CurrentGame";

      cam = gameObject.GetComponent< Camera >();

      int num_positive_clips = 6;
      positive = new AudioClip[num_positive_clips];
      for (int i = 0; i < num_positive_clips; i++)
        positive[i] = Resources.LoadAsync("Games/Brain-Blocks/Correct" + (i+1)).asset as AudioClip;

      negative = Resources.LoadAsync("Games/Brain-Blocks/Incorrect").asset as AudioClip;
      rotateBoard = Resources.LoadAsync("Audio/GamesShared/WheelSpin").asset as AudioClip;
      rotateBoardFinished = Resources.LoadAsync("Audio/GamesShared/ClockTick").asset as AudioClip;
      blastOff = Resources.LoadAsync("Games/Brain-Blocks/BlastOff").asset as AudioClip;
      complete = Resources.LoadAsync("Games/Brain-Blocks/SynthAnnounce").asset as AudioClip;
      hideSolution = Resources.LoadAsync("Games/Brain-Blocks/HideSolution").asset as AudioClip;
      showSolution = Resources.LoadAsync("Games/Brain-Blocks/ShowSolution").asset as AudioClip;

      // Without GameBase the setup coroutine never starts, so nothing here loads a level.
      if (GameBase.Instance != null)
      {
        StartCoroutine(SetupBase());
      }
    }

    void Update()
    {
           // The pause button stays disabled until a level has started.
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

      if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
      {
        // The else belongs to the inner if. When started and GameBase is absent, the key toggles
        // pause directly; with GameBase it does so only while the pause button is enabled.
        if (started)
          if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
          {
                        if (GameBase.Instance.IsPauseButtonInteractable())
                        {
                          this.TogglePause();
                        }
          }
          else
          {
            this.TogglePause();
          }
      }

    }

    void OnApplicationFocus(bool focus)
        {
                // Losing focus outside the editor pauses only during GameBase's gameplay state,
                // and only when the player could have paused by hand.
                if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()
                       && !focus
                       && !paused
                       && !Application.isEditor
                       && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay
                       && GameBase.Instance.IsPauseButtonInteractable()
                       )
               {
                  this.TogglePause();
               }
        }

    IEnumerator SetupBase()
    {
      // Waits for GameBase to finish initialising before resetting to difficulty 0 and level 0 and
      // registering the in-game pause action.
      yield return StartCoroutine(GameBase.Instance.Init(this));
      ChangeDifficulty(0);
      ChangeLevel(0);
            GameBase.Instance.SetGameBaseInGamePauseAction(() =>
            {
                  TogglePause();
            });
    }

    public void ChangeDifficulty(int _value)
    {
      difficulty = _value;
      // Changing difficulty restarts from level index 0.
      this.ChangeLevel(0);
    }
    public void ChangeLevel(int _value)
    {
      current_level = _value;
    }

    public void LoadLevel(int number, bool initialLoad = true)
    {
      current_level = number;
      Debug.Log("Getting level " + number + " from difficulty list " + difficulty);
      // Difficulty plays no part in this lookup; only the level index selects boards.
      boards = levels.GetLevels(number);

      // Stopping coroutines first keeps a pending NextLevelCo or launch animation from touching
      // grids that are about to be destroyed.
      HideAndDisableAll();
      UpdateGridCount(boards.Count);

      grids_currently = boards.Count;
      grid_completes = 0;
      level_multiplier = 0;
      level_score = 0;

      BrainBlocksLevel bbLevel = null;

      Debug.LogWarning("Grids currently :" + grids_currently);
      // level_multiplier gains one point per board here.
      for (int i = 0; i < grids_currently; ++i)
      {
        GameGrid g = grids[i] as GameGrid;
        bbLevel = boards[i];
        g.UpdateGrid(bbLevel, CubeCorrect, CubeIncorrect, i, grids_currently, initialLoad);
        level_multiplier++;
      }

      // Only the last board's rotation steps count, at three points each; e.g. two boards whose
      // last has two steps give 2 + 6 = 8.
      if (bbLevel != null)
      {
            if (bbLevel.rotation_steps != null && bbLevel.rotation_steps.Length > 0)
            {
                  for (int i = 0; i < bbLevel.rotation_steps.Length; ++i)
                  {
                    level_multiplier += 3;
                  }
            }
      }

      // The size bonus is the last board's tile count divided by 10 and rounded up: 5x4 gives 2,
      // 5x5 gives 3.
      float fSize = bbLevel.width * bbLevel.height;
      bonus_from_size = (int) Mathf.Ceil(fSize / 10f);

      Debug.Log("bonus from size :" + bonus_from_size);
      Debug.Log("total multiplier :" + level_multiplier);
    }

    void SetOrthographicCameraSize(int boards, int size)
    {
      // Four is kept for any board count or size not listed below.
      float fCameraSize = 4.0f;
      if (boards == 1)
      {
        // Size is matched against 2 to 7; a single board of size 5, for instance, gets 2.75.
        switch (size)
        {
          case 2: fCameraSize = 2.0f; break;
          case 3: fCameraSize = 2.0f; break;
          case 4: fCameraSize = 2.2f; break;
          case 5: fCameraSize = 2.75f; break;
          case 6: fCameraSize = 3.0f; break;
          case 7: fCameraSize = 3.75f; break;
        }
      }
      else if (boards == 2)
      {
        switch (size)
        {
          case 2: fCameraSize = 2.0f; break;
          case 3: fCameraSize = 2.5f; break;
          case 4: fCameraSize = 3.0f; break;
          case 5: fCameraSize = 3.75f; break;
          case 6: fCameraSize = 4.0f; break;
          case 7: fCameraSize = 4.0f; break;
        }
      }

      if (cam)
      {
        cam.transform.position = new Vector3(0.225f, -0.4f, -10.0f);
        cam.orthographicSize = fCameraSize;
      }
    }

    private void GridFactory()
    {
      GameObject holder = new GameObject();
      holder.name = "gridHolder";
      holder.transform.SetParent(gridHolder.transform);

      GameObject gridGS = new GameObject();
      gridGS.name = "gridComponent";
      var gs = gridGS.AddComponent< GameGrid >();
      // Ids are taken before the add, so they run 0, 1, 2 in creation order and match the index in
      // grids.
      gs.id = grids.Count;
      gs.myGM = this;
      gs.gridHolder = holder;

      gridGS.transform.parent = holder.transform;

      grids.Add(gs);
    }

    /// <summary>
    /// Updates amount of gridGSs for our status
    /// </summary>
    private void UpdateGridCount(int needed) //called on new level. Prepares amount of gridGSs needed
    {
      // Thrusters left from a previous launch are removed before the grids are rebuilt.
      if (thrusterInstances != null)
      {
        foreach (GameObject thruster in thrusterInstances)
        {
          Object.Destroy(thruster);
        }
        thrusterInstances.Clear();
      }
      if (thrusterRenderers != null)
      {
        thrusterRenderers.Clear();
      }

      // Destroying each holder also removes its grid component, which is parented under it.
      for (var i = 0; i < grids.Count; i++)
      {
        GameGrid gS = grids[i] as GameGrid;
        UnityEngine.Object.Destroy(gS.gridHolder.gameObject);
      }
      grids.Clear();

      for (var i = 0; i < needed; i++)
      {
        GridFactory();
      }
    }

    private void PrintLevel(System.Collections.ArrayList level)
    {
      foreach (BrainBlocksLevel bbL in level)
      {
        Debug.Log(bbL);
      }
    }

    public void HideAndDisableAll()
    {
      StopAllCoroutines();
      // Grids are hidden and terminated but not destroyed; UpdateGridCount does that.
      foreach (GameGrid gS in grids)
      {
        gS.HideAndDisable();
        gS.Terminate();
      }
    }
    private string PrettyScores(int scores)
    {
      string s = scores.ToString();
      // Pads with leading zeros to six digits, e.g. 42 becomes "000042"; longer numbers make
      // padding negative and pass through unchanged.
      int padding = 6 - s.Length;
      //potentially solve this more smart. works fine
      for (var i = 0; i < padding; i++, s = "0" + s) ;

      return s;
    }
    public void GoToMenu()
    {
      Debug.LogWarning("Going to menu");
      started = false;
      HideAndDisableAll();
      // The debug flag is cleared, so only one return goes to level select.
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

        public void StartGame()
        {
                // The effect levels set here are turned off again in OnDestroy.
                SoundManager.Instance.ResetSFX();
          SoundManager.Instance.SetDelayReverbLevel(0.5f);
          SoundManager.Instance.SetSFXDelayLevel(0.125f);
          SoundManager.Instance.SetSFXReverbLevel(0.25f);

          if (thrusterInstances != null)
          {
            foreach (GameObject thruster in thrusterInstances)
            {
              Object.Destroy(thruster);
            }
            thrusterInstances.Clear();
          }
          if (thrusterRenderers != null)
          {
            thrusterRenderers.Clear();
          }

	    	    SoundManager.Instance.CrossFadeMusic("SpaceChatterCircular", 2.5f, 0.94f, false);
            // A leftover pause is cleared through TogglePause, so GameBase and the grids resume
            // together.
            if (paused) this.TogglePause();
                gameState = GS.GamePlay;
                GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
                this.LoadLevel(current_level);
      // started is set only after the level has loaded, which also re-enables the pause button in
      // Update.
      started = true;
    }

    private void StartGame(int difficulty)
    {
      gameState = GS.GamePlay;
      // This overload begins at level index 1, not 0.
      current_level = 1;
      this.difficulty = difficulty;
      Debug.Log("Starting game with level " + current_level);
      this.LoadLevel(current_level);
    }

    public void StartGame(int difficulty, int gameLevel)
    {
      Debug.Log("Staring game with difficulty " + difficulty + " and level " + gameLevel);
      gameState = GS.GamePlay;
      current_level = gameLevel;
      this.difficulty = difficulty;
      this.LoadLevel(current_level);
    }

        public void LevelComplete()
        {
            HideAndDisableAll();
            // In debug mode a finished level returns to the menu instead of entering GameBase's
            // game-over state.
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
            SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1);
      // The callback handed to GameBase toggles again, so closing its pause screen resumes here.
      // Pause and Resume check gameState, so a call that finds the game already in that state does
      // nothing.
      paused = !paused;
            if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
            {
                  GameBase.Instance.ToggleGamePause(paused, () =>
                  {
                        TogglePause();
                  });
            }
            if (paused)
                    Pause();
            else
                    Resume();
    }

    public void NextLevel()
    {
      // Clearing started makes Update disable the pause button while the next level loads.
      started = false;
      current_level = current_level + 1;
      // Once current_level reaches the count, it has passed the last valid index and wraps.
      int levels_to_pass = levels.levels.gridContainers.Count;
      if (current_level >= levels_to_pass)
      {
        // Running past the last level moves to the next difficulty, and past MAX_DIFF back to the
        // menu. With five containers, index 4 becomes 5 and wraps to 0, and difficulty 2 becomes
        // 3, which ends the run.
        difficulty++;

        current_level = 0;
        if (difficulty > MAX_DIFF)
        {
          this.GoToMenu();
          return;
        }
      }
      this.StartGame();
    }

    public void OnDestroy()
    {
      if (SoundManager.Instance != null)
        SoundManager.Instance.TurnOffEffects();
    }

    IEnumerator GridCompleteAnimation()
    {
      SoundManager.Instance.PlaySFX(complete, 0.5f);
      yield return new WaitForSeconds(0.5f);
      SoundManager.Instance.PlaySFX(blastOff, 1.0f);

            GameBase.Instance.TogglePauseTimer(true, true);

      if (thrusterInstances == null)
        thrusterInstances = new List< GameObject >();
      if (thrusterRenderers == null)
        thrusterRenderers = new List< ParticleSystemRenderer >();
      thrusterInstances.Clear();
      thrusterRenderers.Clear();
      for (int i = 0; i < grids.Count; i++)
      {
        GameGrid currentGrid = grids[i] as GameGrid;

        // Create new rocket thrusters
        var thruster = Instantiate(thrusterPrefab) as GameObject;
        Vector3 holderPos = currentGrid.gridHolder.transform.position;
        // Thrusters sit one unit behind the board.
        holderPos.z += 1.0f;
        GameObject quad = currentGrid.gridHolder.transform.Find("Quad").gameObject;
        if (quad != null)
          holderPos.y -= (quad.transform.localScale.y * 0.5f) * 0.8f; // bottom of grid
        thruster.transform.position = holderPos;
        thrusterInstances.Add(thruster);
              thrusterRenderers.Add(thruster.GetComponent< ParticleSystemRenderer >());
      }

      while (true)
      {
        yield return null;

        if (!paused)
        {
          // Animate rocket thrusters
          float linearT = ((Time.time - gridCompleteAnimTimer) / gridCompleteAnimDuration);
          // Smoothstep eases speed and shake in. At 1.75 seconds linearT is 0.5, giving a rise of
          // 3 units per second and a shake of up to 0.0625.
          float t = Mathf.SmoothStep(0f, 1f, linearT);

          bool canStop = true;

          for (int i = 0; i < grids.Count; i++)
          {
            GameGrid currentGrid = grids[i] as GameGrid;

            // Thruster camera shake
            float maxShakeDelta = (1.0f / 8.0f) * t;

            // Move rocket upwards and follow it with camera
            Vector3 delta = Vector3.up * (Time.deltaTime * (6.0f * t));
            currentGrid.gridHolder.transform.position += delta;
            thrusterInstances[i].transform.position += delta;
            // Shake is applied around the cached position, so the camera never drifts away from
            // it.
            Camera.main.transform.position = cameraPositionCache + new Vector3(Random.Range(-maxShakeDelta, maxShakeDelta), Random.Range(-maxShakeDelta, maxShakeDelta), 0f);

            if (thrusterRenderers[i].isVisible)
              canStop = false;
          }

          // The launch ends after 3.5 seconds, or once no thruster is visible to any camera.
          if (linearT > 1f || canStop)
            break;
        }
      }

      // The camera is restored before the thrusters are destroyed.
      Camera.main.transform.position = cameraPositionCache;

      foreach (GameObject thruster in thrusterInstances)
      {
        Object.Destroy(thruster);
      }
      thrusterInstances.Clear();
      thrusterRenderers.Clear();
    }

    public IEnumerator GridComplete()
    {
      Debug.LogWarning("grid complete");
      float rotTime = 0.5f;
      yield return new WaitForSeconds(rotTime);

            GameBase.Instance.TogglePauseTimer(true, true);

      grid_completes++;

      if (grid_completes == grids_currently)
      {
        started = false;
        // The start time and camera position must be recorded before the animation, which reads
        // both.
        gridCompleteAnimTimer = Time.time;
        cameraPositionCache = Camera.main.transform.position;
        yield return StartCoroutine(GridCompleteAnimation());

        attempts_now++;

        foreach (GameGrid gS in grids)
        {
          if (gS.gameObject.activeInHierarchy)
          {
            gS.DisableGrid();
            gS.HideAndDisable();
          }
        }

        // Tile points are scaled by the multiplier and the size bonus is added; 40 points with
        // multiplier 8 and bonus 3 give 323.
        int bonus_score = level_score * level_multiplier + bonus_from_size;

        scores += bonus_score;

        // Each earlier failure costs 100 / (multiplier + size bonus) with integer division.
        // Multiplier 8 and bonus 3 cost 9 per failure, so two failures give 82, clamped to no
        // lower than 0.
        int final_score = 100 - lost_in_row * (100 / (level_multiplier + bonus_from_size));

        if (final_score < 0)
        {
          final_score = 0;
        }
        lost_in_row = 0;

        Debug.Log("Completed level using " + attempts_now + " moves");

        this.LevelComplete();
      }


    }

    public void GridFail()
    {
      Debug.LogWarning("Level Failed");

      // Show all the correct highlights for a brief peroid
      foreach (GameGrid gS in grids)
      {
        if (gS.gameObject.activeInHierarchy)
        {
          gS.DisableGridAndShowAllCorrect();
        }
      }

      // The level index is left unchanged, so StartNextLevel reloads the same level.
      lost_in_row++;
      this.StartNextLevel();
    }

    private IEnumerator PreLevelStartCoroutine()
    {
      yield return null;
    }

    private IEnumerator PostLevelCompleteCoroutine()
    {
      yield return null;
    }

    public void StartNextLevel()
    {
      Debug.LogWarning("Starting Next Level");
      StartCoroutine(NextLevelCo());
    }

    public IEnumerator NextLevelCo()
    {
      // Pauses are only polled, every 0.25 seconds, at these checkpoints; the timed waits between
      // them run on regardless.
      while (gameState == GS.Pause)
      {
        yield return new WaitForSeconds(0.25f);
      }
      yield return new WaitForSeconds(1.5f);

      // Show wrong answers for a brief peroid
      while (gameState == GS.Pause)
      {
        yield return new WaitForSeconds(0.25f);
      }

      foreach (GameGrid gS in grids)
      {
        if (gS.gameObject.activeInHierarchy)
        {
          gS.FlipBackAllFlipped();
        }
      }

      yield return new WaitForSeconds(1.0f);

      while (gameState == GS.Pause)
      {
        yield return new WaitForSeconds(0.25f);
      }

      // The reload passes false for initialLoad, unlike the load made by StartGame.
      this.LoadLevel(current_level, false);
    }

    public void AddScore()
    {
      // Ten points per call go to both the running total and the current attempt.
      scores += Constants.LEVEL_TILE_SCORE;
      level_score += Constants.LEVEL_TILE_SCORE;
    }

    public void StartRotateBoardSound()
    {
      // The guard keeps repeated calls from stacking copies of the rotate sound.
      if (!SoundManager.Instance.IsSoundPlaying(rotateBoard))
      {
        SoundManager.Instance.PlaySFXReverb(rotateBoard, 1.0f, 1.0f, 0.0f, false, true);
      }
    }
    public void StopRotateBoardSound()
    {
      // The closing tick plays only when a rotate sound was actually stopped.
      if (SoundManager.Instance.IsSoundPlaying(rotateBoard))
      {
        SoundManager.Instance.StopSound(rotateBoard);
        SoundManager.Instance.PlaySFXReverb(rotateBoardFinished, 1.0f, 0.75f, 0.0f, false, false);
      }
    }

        // This is used to keep track of the last correct sound played so the next correct sound will be different.
	private int lastCorrectSound;
        public void SoundSuccess(int scalestep)
        {
	      int selectCorrectSound = 0;
	      // Both values start at 0, so the first success never picks clip 0, and each later pick
	      // is rerolled until it differs from the last one played.
	      while (selectCorrectSound == lastCorrectSound)
	      selectCorrectSound = UnityEngine.Random.Range(0, positive.Length);
          SoundManager.Instance.PlaySFXDelay(positive[selectCorrectSound], 1.0f, UnityEngine.Random.Range(0.92f, 1.1f), 0.0f, false, false);
          lastCorrectSound = selectCorrectSound;
        }

  public void SoundRotate()
  {
  }
  public void SoundNegative()
  {
    SoundManager.Instance.PlaySFX(negative);
  }

  public void SoundHideSolution()
  {
    SoundManager.Instance.PlaySFXReverb(hideSolution, 0.55f, UnityEngine.Random.Range(0.85f, 0.95f));
  }

  public void SoundShowSolution()
  {
    SoundManager.Instance.PlaySFXReverb(showSolution, 0.75f, 1.04f);
  }

    public void Resume()
    {
      // Only a paused game resumes, and only active grids are told to resume.
      if (gameState != GS.Pause)
      {
        return;
      }

      gameState = GS.GamePlay;

      // resume the board rotation
      foreach (GameGrid gS in grids)
      {
        if (gS.gameObject.activeInHierarchy)
        {
          gS.Resume();
        }
      }

      if (thrusterRenderers != null && thrusterRenderers.Count > 0)
      {
        foreach (ParticleSystemRenderer psr in thrusterRenderers)
        {
          // Thruster particles continue along with the blast-off sound.
          psr.GetComponent< ParticleSystem >().Play();
        }
      }

      SoundManager.Instance.PauseSound (blastOff, false);
    }

    public void Pause()
    {
      // Only gameplay can be paused.
      if (gameState != GS.GamePlay)
      {
        return;
      }

      gameState = GS.Pause;

      // pause the board rotation
      foreach (GameGrid gS in grids)
      {
        if (gS.gameObject.activeInHierarchy)
        {
          gS.Pause();
        }
      }

      if (thrusterRenderers != null && thrusterRenderers.Count > 0)
      {
        foreach (ParticleSystemRenderer psr in thrusterRenderers)
        {
          psr.GetComponent<ParticleSystem>().Pause();
        }
      }

      SoundManager.Instance.PauseSound (blastOff, true);

      // Stopping the rotate sound here also plays its closing tick if it was running.
      this.StopRotateBoardSound();
    }

    public void Restart()
    {
      this.StartGame();
    }

    public string GetGameTitle()
    {
      return MCP.Text("games_title_game04_maintitle01");
    }

    public string GetGameDatabase()
    {
      return "brainblocks";
    }

    public string GetGameInstruction()
        {
              return MCP.Text("games_title_game04_bodytext01");
        }

    public int GetDifficulty()
    {
      return this.difficulty;
    }

    public List< string > GetDifficultyLabels()
    {
      List< string > labels = new List< string >();
      labels.Add("LEVELS");
      return labels;
    }

    public int GetLevelNumber()
    {
      return this.current_level;
    }
    public int GetNumberOfLevels()
    {
      return (levels.levels.gridContainers.Count);
    }

    /// <summary>
    /// The difficulty argument is not used, so every difficulty reports the same count.
    /// </summary>
    public int GetNumberOfLevels(int _difficulty)
    {
      return (levels.levels.gridContainers.Count);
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
