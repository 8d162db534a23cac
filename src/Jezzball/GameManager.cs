using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZingUpplus;

namespace Jezzball {
	public class GameManager : MonoBehaviour, IGame {

		// reference to the game's instance of these game objects
		public TextAsset levelFile;			// file storing the level data
		public Canvas localCanvas;			// the game's background canvas
		Canvas gameBaseGameplayCanvas;		// the TPG's background canvas
		public WallController wallController;
		public GameObject livesObj;
		public GameObject wallSpeedObj;		// wall speed value UI asset (debug only)
		public GameObject ballSizeObj;		// ball size value UI asset (debug only)
		public GameObject ballSpeedObj;		// ball speed value UI asset (debug only)
		public GameObject noOfBallsObj;		// number of balls UI asset (debug only)
		public GameObject ballParent;		// the parent GameObject for all ball objects
		GameObject ballPrefab;				// prefab object for balls
		public List<GameObject> balls;	// object references for all current balls
		public Image targetTensObj;			// target percent tens object
		public Image targetOnesObj;			// target percent ones object
		public Image percentTensObj;		// current percent tens object
		public Image percentOnesObj;		// current percent ones object
		public Image areaClearedTensObj;	// tens percent cleared (total) level object
		public Image areaClearedOnesObj;	// ones percent cleared (total) level object
		public Image levelTensObj;			// level tens count object
		public Image levelOnesObj;			// level ones count object
		public Image livesOnesObj;			// lives ones object
		public Toggle invincibleToggle;		// button object (debug only)
		public GameObject fullPitchObj;	// full pitch object (debug only)
		public Image pitchLinesImage;		// image component of the pitch's surface (goal lines, etc.)
		public Color ingamePitchLinesCol;	// the light colour for the goal lines etc.
		public Color endgamePitchLinesCol;	// the darker colour for the goal lines etc.

		// other UI assets
		[HideInInspector] public bool debugIsInvincible;	// debugging setting for infinite lives
		public List<Sprite> numberSprites;			// array of sprites for number UI (tens and ones)

		// states
		public bool paused;		// player has paused the game
		public bool started;	// level has started

		// constants
		const int maxBallsPerRow = 6;
		const int maxRows = 5;
		const int maxLives = 3;

		// Sounds
		AudioClip booSound;
		AudioClip[] cheerSounds;
		AudioClip whistleShortSound;
		AudioClip ambience;
		AudioClip[] ballBounceSound;
		AudioClip finalWhistleSound;
		float		ballBounceSoundTimer;

		// game data
		float winPercent = 70;
		int currentLevel = 1;
		int noOfBalls = 1;
		int currentLives = maxLives;

		void Start () {

			// Sound arrays are only filled when not already assigned.
			if( ballBounceSound == null ) {
				ballBounceSound = new AudioClip[3];
				ballBounceSound[0] = Resources.Load ("Games/Jezzball/Audio/FootballKick1") as AudioClip;
				ballBounceSound[1] = Resources.Load ("Games/Jezzball/Audio/FootballKick2") as AudioClip;
				ballBounceSound[2] = Resources.Load ("Games/Jezzball/Audio/FootballKick3") as AudioClip;
			}

			booSound = Resources.Load ("Audio/GamesShared/boo") as AudioClip;
			ambience = Resources.Load ("Audio/GamesShared/BaseballAmbience1") as AudioClip;

			if( cheerSounds == null ) {
				cheerSounds = new AudioClip[4];
				cheerSounds[0] = Resources.Load ("Audio/GamesShared/BaseballPositive0") as AudioClip;
				cheerSounds[1] = Resources.Load ("Audio/GamesShared/BaseballPositive1") as AudioClip;
				cheerSounds[2] = Resources.Load ("Audio/GamesShared/BaseballPositive2") as AudioClip;
				cheerSounds[3] = Resources.Load ("Audio/GamesShared/BaseballPositive3") as AudioClip;
			}
			whistleShortSound = Resources.Load ("Audio/GamesShared/Whistle") as AudioClip;
			finalWhistleSound = Resources.Load ("Games/Jezzball/Audio/FinalWhistle") as AudioClip;

			if( balls == null ) {
				balls = new List<GameObject>();
			}

			// The asset of an async request is read at once, so it may still be null if loading
			// has not finished.
			ballPrefab = (GameObject)Resources.LoadAsync("Games/JezzBall/Ball").asset;
			localCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			wallController.manager = this;

			if( GameBase.Instance != null ) {
				StartCoroutine( SetupBase() );
			}

			// DEBUG: sets initial UI values for wall speed, ball size and ball speed
			OnBallSizeValChanged();
			OnBallSpeedValChanged();
			OnWallSpeedValChanged();
		}

		System.Collections.IEnumerator SetupBase(){

			yield return StartCoroutine (GameBase.Instance.Init (this));

			// The base must finish Init before level and pause hooks are set up, hence the yield
			// above.
			ChangeDifficulty (0);

			ChangeLevel (0);

			GameBase.Instance.SetGameBaseInGamePauseAction (TogglePause);

			gameBaseGameplayCanvas = GameBase.Instance.gameplayCanvas.GetComponent<Canvas> ();
			gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		}

		public void RemoveLife(int _value) {

			if( debugIsInvincible ) {
				return;
			}

			// A life is still lost after reaching zero, so the boo plays even on the final life.
			currentLives -= _value;

			// Clamping to zero keeps the lives sprite lookup in range.
			if( currentLives <= 0 ) {
				currentLives = 0;
				// End game
				StartCoroutine(GameOverAnim());
			}

			PlayBooSound();
		}

		void Update () {					

			// While no level is running and the shared base is active, its pause button is
			// disabled so pausing cannot happen outside play.
			if( !started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() ) {
				if( GameBase.GetCurrentInstance() != null ) {
					GameBase.Instance.SetPauseButtonInteractable(false);
				}
			} else if( GameBase.GetCurrentInstance() != null ) {
				GameBase.Instance.SetPauseButtonInteractable(true);
			}

			UpdateGUI();

			ballBounceSoundTimer += Time.deltaTime;

			// Keyboard pause only works once a level has started, and respects the base pause
			// button's interactable state when the base is active.
			if( Input.GetKeyDown( KeyCode.P ) || Input.GetKeyDown(KeyCode.Escape) )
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
		}

		void TogglePause(){
			paused = !paused;
			SoundManager.Instance.PauseSound(ambience, paused);
		
			if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
				GameBase.Instance.ToggleGamePause (paused, TogglePause);
			} 

			// Pausing switches both canvases to camera space, and resuming switches them back to
			// overlay, matching the in-play mode set in StartGame.
			if (paused) {
				localCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			} else {
				localCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
				gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			}

			// toggle spinner animations
			for( int i = 0; i < balls.Count; i++ ) {
				// Each ball's first child must carry a RotateSpinner, or this loop throws.
				balls[i].transform.GetChild(0).GetComponent<RotateSpinner>().TogglePause(paused);
			}
		}

		void UpdateGUI() {

			// numberSprites is indexed by digit, so currentLives must stay within 0..9; RemoveLife
			// clamps it at 0.
			livesOnesObj.sprite = numberSprites[currentLives];

			// Digits of the target, e.g. winPercent 64 gives tens 6 and ones 4. A target of 100 or
			// more would index past the digit sprites.
			int targetTens = (int)(winPercent / 10);
			int targetOnes = (int)(winPercent % 10);
			targetTensObj.sprite = numberSprites[targetTens];
			targetOnesObj.sprite = numberSprites[targetOnes];

			// Shown one-based: currentLevel 0 displays as 01, currentLevel 9 as 10.
			int levelTens = (currentLevel+1) / 10;
			int levelOnes = (currentLevel+1) % 10;
			levelTensObj.sprite = numberSprites[levelTens];
			levelOnesObj.sprite = numberSprites[levelOnes];

			UpdateDebugGUI();
		}

		void UpdateDebugGUI() {
			wallSpeedObj.transform.GetChild(0).GetComponent<Text>().text = "WALL SPEED: "+Wall.speed.ToString("f2");
			ballSizeObj.transform.GetChild(0).GetComponent<Text>().text = "BALL SIZE: "+Ball.size.ToString("f2");
			ballSpeedObj.transform.GetChild(0).GetComponent<Text>().text = "BALL SPEED: "+Ball.speed.ToString("f2");
			noOfBallsObj.GetComponent<Text>().text = "BALLS: "+noOfBalls.ToString();
		}

		public void UpdatePercent( float percent ) {

			int ones = (int)(percent % 10);
			int tens = (int)(percent / 10);
			// Anything above 99 is shown as 99 because only two digit sprites exist.
			if( percent > 99 ) {
				percentOnesObj.sprite = numberSprites[9];
				percentTensObj.sprite = numberSprites[9];
			} else {
				percentOnesObj.sprite = numberSprites[ones];
				percentTensObj.sprite = numberSprites[tens];
			}

			// The level ends only when percent strictly exceeds the target, so exactly 70 at a 70
			// target is not enough. Each further call above the target starts another
			// LevelCompleteAnim.
			if( percent > winPercent ) {
				StartCoroutine( LevelCompleteAnim() );
			}
		}

		public void ChangeDifficulty( int _value ) {
		}

		// apply level data from level data table
		void ApplyLevelData() {
			// Balls grow by one every two levels, e.g. level 0 and 1 have one ball, level 9 has
			// five.
			noOfBalls = (currentLevel / 2) + 1;
			// Even levels run at 50 and odd levels at 100.
			Ball.speed = currentLevel % 2 == 0 ? 50f : 100f;
			Ball.size = 20;
			// The target drops by three quarters of a point per level, truncated: level 10 gives
			// 70 - 7 = 63, level 79 gives 70 - 59 = 11.
			winPercent = 70 - (int)( currentLevel * 0.75f );
			Wall.speed = 300f;
		}

		public void ChangeLevel( int _value ) {
			currentLevel = _value;

			ApplyLevelData();
		}

		public void CleanUp() {
			fullPitchObj.SetActive(false);
			wallController.CleanUp();
			CleanUpBalls();
		}

		void CleanUpBalls() {
			for( int i = 0; i < balls.Count; i++ ) {
				Destroy(balls[i]);
			}
			balls.Clear();
		}

		// from IGame
		public int GetDifficulty() {
			return -1;
		}
		
		public List<string> GetDifficultyLabels() {
			List<string> difficultyLabels = new List<string>();
			difficultyLabels.Add("LEVELS");
			return difficultyLabels;
		}
		
		public string GetGameDatabase() {
			return "spikeball";
		}
		
		public string GetGameInstruction() {
			return MCP.Text("games_title_game11_bodytext01");
		}
		
		public string GetGameTitle() {
			return MCP.Text("games_title_game11_maintitle01");
		}

		public int GetLevelNumber() {
			return currentLevel;
		}

		public int GetNumberOfLevels() {
			return 80;
		}

		public int GetNumberOfLevels(int _difficulty) {
			return GetNumberOfLevels();
		}

		public int GetScore() {
			return 0;
		}

		public void GoToMenu() {
			// this function is called when the player clicks the exit button
			localCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceCamera;

			if (GameBase.Instance.debug) {
				GameBase.Instance.debug = false;
				GameBase.Instance.GoToLevelSelect();
			} else {
				GameBase.Instance.GoToInstructions();
			}
			CleanUp();
		}

		void ShowFullPitch() {
			// removes all wall/line elements (except for the goals etc.) from the pitch
			fullPitchObj.SetActive(true);
			
			// show the footballer animations
			for( int i = 0; i < wallController.footballerObjs.Count; i++ ) {
				wallController.footballerObjs[i].SetActive(true);
			}
			// remove the wall covers
			for( int i = 0; i < wallController.coverObjects.Count; i++ ) {
				wallController.coverObjects[i].gameObject.SetActive(false);
			}

			// remove the balls
			for( int i = 0; i < balls.Count; i++ ) {
				balls[i].SetActive(false);
			}
			
			pitchLinesImage.color = endgamePitchLinesCol;
		}

		/// <summary>
		/// started is cleared first so input and the pause key stop before the delay.
		/// </summary>
		System.Collections.IEnumerator GameOverAnim() {
			started = false;

			// clean up the balls
			CleanUpBalls();

			localCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceCamera;

			yield return new WaitForSeconds(0.5f);

			// go to the game over screen
			GameOver();
		}

		public void GameOver() {

			// toggle spinner animations
			for( int i = 0; i < balls.Count; i++ ) {
				balls[i].transform.Find("BallImage").GetComponent<RotateSpinner>().TogglePause(true);
				balls[i].transform.Find("BallImage").GetComponent<SpriteAnim>().paused = true;
			}

			GameBase.Instance.levelFailed = true;

			if (GameBase.Instance.debug) {
				GoToMenu();
			} else {
				GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
			}
			SoundManager.Instance.PauseSound(ambience, true);
			SoundManager.Instance.FadeOutMusic (1.5f, false);
		}

		System.Collections.IEnumerator LevelCompleteAnim() {
			started = false;

			// clean up the balls
			CleanUpBalls();

			localCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			
			// show the full pitch
			ShowFullPitch();

			yield return new WaitForSeconds(0.25f);
			PlayFinalWhistleSound();

			yield return new WaitForSeconds(2);

			LevelComplete();
		}

		public void LevelComplete() {

			// toggle spinner animations
			for( int i = 0; i < balls.Count; i++ ) {
				balls[i].transform.Find("BallImage").GetComponent<RotateSpinner>().TogglePause(true);
				balls[i].transform.Find("BallImage").GetComponent<SpriteAnim>().paused = true;
			}

			GameBase.Instance.levelFailed = false;

			if (GameBase.Instance.debug) {
				GoToMenu();
			} else {
				GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
			}
		}

		public void NextLevel() {
			currentLevel++;
			// currentLevel is zero-based, so the reset happens once it reaches 80, just past
			// the last of GetNumberOfLevels levels.
			if (currentLevel >= GetNumberOfLevels()) {
				currentLevel = 0; //reset to first level
				GoToMenu();

			} else {
				ChangeLevel(currentLevel);
				StartGame();
			}
		}

		public void Restart() {
			StartGame();
		}

		void CreateBalls() {
			float xOffset = 100;
			float yOffset = -50;
			// Rows are centred vertically: one ball gives 100 + (-50 * 5 * 0.5) = -25.
			float startY = 100 + (yOffset*(maxRows-(noOfBalls/maxBallsPerRow))*0.5f);
			float startX = -200;

			// Fewer than a full row are centred horizontally: three balls start at -200 + 100 * 3
			// * 0.5 = -50.
			if( noOfBalls < maxBallsPerRow ) {
				startX += xOffset * (maxBallsPerRow-noOfBalls) * 0.5f;
			}

			for( int i = 0; i < noOfBalls; i++ ) {
				float x = startX + (xOffset * (i%maxBallsPerRow));
				float y = startY + (yOffset * (i/maxBallsPerRow));

				GameObject ball = Instantiate(ballPrefab, ballParent.transform);
				ball.GetComponent<RectTransform>().localPosition = new Vector3(x,y,0);
				ball.GetComponent<Ball>().manager = this;
				balls.Add(ball);
			}
		}

		public void StartGame() {

			if (!SoundManager.Instance.IsSoundPlaying(ambience)) {
				SoundManager.Instance.PlaySFX (ambience, 1f, 1f, 0, false, true);		
			}

			SoundManager.Instance.CrossFadeMusic("NimbusLoop",1.0f,1,false);

			// clean up
			CleanUp();

			if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {			
				GameBase.Instance.levelFailed = false;
			}
			
			// generate balls
			CreateBalls();

			// toggle the UI visibility
			localCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			gameBaseGameplayCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

			GameBase.Instance.ChangeState (GameBase.InternalState.Gameplay);
			GameBase.Instance.StartTimer (false);

			currentLives = maxLives;
			UpdatePercent(0);
			pitchLinesImage.color = ingamePitchLinesCol;

			// A level always starts unpaused.
			if( paused ) {
				TogglePause();
			}

			started = true;
		}

		System.Collections.IEnumerator BooCoroutine() {
			SoundManager.Instance.PlaySFX(whistleShortSound, 1f, 1f, 0, false, false);

			yield return new WaitForSeconds(0.25f);

			SoundManager.Instance.PlaySFX(booSound, 1f, Random.Range(0.95f,1.05f), 0, false, false);
		}

		public void PlayBooSound() {
			StartCoroutine(BooCoroutine());
		}

		public void PlayFinalWhistleSound() {
			SoundManager.Instance.PlaySFX(finalWhistleSound, 0.5f, 1f, 0, false, false);
		}

		void PlayCheerComponent( int level, float volume = 1f, float pitch = 1f, float pan = 0f ) {
			// Each cheer clip is skipped while it is already playing, so repeated calls do not
			// stack.
			if (!SoundManager.Instance.IsSoundPlaying(cheerSounds[level])) {
				SoundManager.Instance.PlaySFX( cheerSounds[level], volume, pitch, 0, false, false );		
			}
		}

		public void PlayCheerSound(float percent) {
			// Progress towards the target is mapped to eight steps: half the target gives (0.5 *
			// 7) = 3, and past the target is clamped to 7.
			int cheerSoundIndex = (int)((percent/winPercent)*7.0f);
			cheerSoundIndex = Mathf.Clamp(cheerSoundIndex, 0, 7);
			float pitch1 = Random.Range( 0.9f, 1.1f );
			float pitch2 = Random.Range( 0.9f, 1.1f );

			switch( cheerSoundIndex ) {
				case 0:
				PlayCheerComponent(0,0.85f,pitch1);
				break;
				case 1:
				PlayCheerComponent(0,1,0.94f*pitch1,0.25f);
				PlayCheerComponent(1,1,1.04f*pitch2,0.75f);
				break;
				case 2:
				PlayCheerComponent(1,0.85f,pitch1);
				PlayCheerComponent(2,0.85f,pitch2);
				break;
				case 3:
				PlayCheerComponent(0,1,0.94f*pitch1,0.25f);
				PlayCheerComponent(3,1,1.04f*pitch2,0.75f);
				break;
				case 4:
				PlayCheerComponent(1,1,pitch1);
				PlayCheerComponent(3,1,pitch2);
				break;
				case 5:
				PlayCheerComponent(0,1,0.94f*pitch1,0.25f);
				PlayCheerComponent(1,1,0.94f*pitch1,0.25f);
				PlayCheerComponent(2,1,1.04f*pitch2,0.75f);
				break;
				case 6:
				PlayCheerComponent(2,0.85f,pitch1);
				PlayCheerComponent(3,0.85f,pitch2);
				break;
				case 7:
				PlayCheerComponent(0,1,0.94f*pitch1,0.25f);
				PlayCheerComponent(1,1,1.04f*pitch2,0.75f);
				PlayCheerComponent(2,1);
				PlayCheerComponent(3,1);
				break;
			}

		}

		public void PlayBallBounceSound() {
			// Bounce sounds are limited to one per quarter second.
			if( ballBounceSoundTimer > 0.25f ) {
				SoundManager.Instance.PlaySFX(ballBounceSound[Random.Range(0,ballBounceSound.Length)],Random.Range(0.4f,0.6f),Random.Range(0.975f,1.0125f),0,false,false);
				ballBounceSoundTimer = 0;
			}
		}

		public void ChangeNumberOfBalls( int _value ) {

			// The debug ball count stays between 1 and 30.
			noOfBalls = Mathf.Clamp(noOfBalls+_value,1,30);
		}

		public void OnWallSpeedValChanged() {
			// set the wall speed variable to that of the slider object's current value
			float maxSpeed = 10f;
			// Slider values are scaled, e.g. a slider at 0.5 gives a wall speed of 5.
			Wall.speed = wallSpeedObj.transform.GetChild(1).GetComponent<Slider>().value * maxSpeed;
		}

		public void OnBallSizeValChanged() {
			// set the ball size variable to that of the slider object's current value
			float maxSpeed = 5f;
			Ball.size = ballSizeObj.transform.GetChild(1).GetComponent<Slider>().value * maxSpeed;
		}

		public void OnBallSpeedValChanged() {
			// set the ball speed variable to that of the slider object's current value
			float maxSpeed = 10f;
			Ball.speed = ballSpeedObj.transform.GetChild(1).GetComponent<Slider>().value * maxSpeed;
		}

		public void ToggleInvincible() {
			// sets the ball invincibility variable to that of the toggle object's isOn value
			debugIsInvincible = invincibleToggle.isOn;
		}
	}
}
