using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;
/*
 * GAME CLASS
 */
public class DoodleJumpGame : MonoBehaviour, IGame 
{
	/**
	 * Gameplay variables
	 */
	private float scoreOffset = 0f;

	public const float JUMP_FORCE = 150f;
	public const float SPRING_MULTIPLIER = 2.2f;
	public const float SCORE_DIVIDER = 4f;
	public const float STARTING_PLATFORM_MOVING_MULTIPLIER = 50f;
	public const float MAX_PLATFORM_MOVING_MULTIPLIER = 200f;
	public const float ROCKET_FORCE = 500f;
	public const float ROCKET_FINISH_FORCE = 5000f;
	public const float MAX_SPEED_WITH_ROCKET = 425f;
	public const float BULLET_SPEED = 1000f;
	public const float ROCKET_USAGE_TIME = 7f;
	public const float SHIELD_USAGE_TIME = 10f;
	public const float EXPLODE_PLATFORM_DELAY = 1.25f;
	public const float EXPLODE_PLATFORM_DETONATE_DISTANCE = 150f;

	public const float CLAMPED_TILT_X_VALUE = 0.4f;
	
	private float sideMovementForceDesktop = 6f;
	private float sideMovementForceMobile = 450f;
	private float accelerometerDeadZone = 0.015f;
	private int movementMobileLogic = 1;
	private int minNumberPlatformsInSegment = 8;
	private int maxNumberPlatformsInSegment = 10;
	private int minNumberOfAdditionalBrokenInSegment = 3;
	private int maxNumberOfAdditionalBrokenInSegment = 5;

	//Pool spawning stuff
	private int latestSegmentSpawned = 0;

	//Platform moving multiplier
	private float platformMovingMultiplier = DoodleJumpGame.STARTING_PLATFORM_MOVING_MULTIPLIER;

	//Scoring stuff
	private int numberOfPlatformsUsed = 0;
	private int numberOfBulletsUsed = 0;
	private int numberOfEnemiesUsed = 0;

	//Background bird
	private int lastBirdHeightScore = 0;

	//Death stuffs
	private bool deathTriggered = false;
	private bool deathWaitTimerTriggered = false;

	//Play Area
	private float playAreaWidth;
	private float playAreaHeight;

	//Score field
	private float highestScoreInPlaySession;

	/**
	 * Game state variables
	 */
	public bool paused;
	public bool started;

	/**
	 * Global object variables
	 */
	public Canvas gameCanvas;
	public Transform gameOverPanel;
	public Transform pausePanel;
	public Camera gameCamera;
	public Transform playArea;
	public Transform background;
	public Transform[] sides;
	public Transform mountain;
	public Transform platformDestroyer;
	public Transform scoreArea;
	public Transform startSpotForPlayer;
	public Transform[] monsterArrows;
	public TextMeshProUGUI scoreNumber;

	/**
	 * Prefab references
	 */
	public Transform platformPrefab;
	public Transform bulletPrefab;
	public Transform springPrefab;
	public Transform rocketPrefab;
	public Transform shieldPrefab;
	public Transform enemyPrefab;
	public Transform brokenParticlesPrefab;
	public Transform backgroundBird;

	/**
	 * Game systems references
	 */
	public DoodleJumpPlayer player;
	public DoodleJumpPlatformSegmentSystem platformSegmentSpawnSystem;
	public DoodleJumpTutorialSystem tutorialSystem;
	public DoodleJumpDebug debugSystem;

	/**
	 * Audio
	 */
	public AudioClip enemyHitSound;
	public AudioClip enemyDeathSound;
	public AudioClip explodeSound;
	public AudioClip[] shootSound;
	public AudioClip jumpSound;
	public AudioClip springSound;
	public AudioClip enemyJumpDeathSound;
	public AudioClip rocketSound;
	public AudioClip[] brokenPlatformBreakSound;
	public AudioClip fallSound;
	public AudioClip shieldSound;

	public AudioSource warningSource;
	private float neededWarningMusicVolume;
	private float cachedNeededWarningMusicVolumeForPause;
	private float deathWaitTimer = 0f;

	//Pools
	private List<Transform> platformPool;
	private List<Transform> bulletPool;
	private List<Transform> enemiesPool;
	private List<Transform> particleEffects;
	private List<Transform> birds;

	//Pause physics utility
	private Vector2 rigidbodyVelocityForPause = Vector3.zero;
   
	//Start function
	void Start() 
	{
		playAreaWidth = playArea.GetComponent<RectTransform>().rect.width;
		playAreaHeight = playArea.GetComponent<RectTransform>().rect.height;

		//Platform pool spawning
		platformPool = new List<Transform>();
		// All platforms, bullets and enemies are created once here and reused. Getters return null
		// when every item is active, so callers must handle an exhausted pool.
		for(var i = 0; i < 400; i++)
		{
			Transform newPlatform = Instantiate(platformPrefab);
			newPlatform.SetParent( gameCanvas.transform.Find("PlatformPool") );
			// Platforms are placed just before the player in sibling order, so the player draws on
			// top of them.
			newPlatform.SetSiblingIndex( player.transform.GetSiblingIndex() - 1 );
			newPlatform.name = "Platform-Unused";
			newPlatform.localPosition = Vector3.zero;
			newPlatform.localScale = Vector3.one;
			newPlatform.gameObject.SetActive(false);
			platformPool.Add(newPlatform);
		}

		//Bullet pool spawning
		bulletPool = new List<Transform>();
		for(var i = 0; i < 15; i++)
		{
			Transform newBullet = Instantiate(bulletPrefab);
			newBullet.SetParent( gameCanvas.transform.Find("BulletPool") );
			newBullet.name = "Bullet-Unused";
			newBullet.localPosition = Vector3.zero;
			newBullet.localScale = Vector3.one;
			newBullet.gameObject.SetActive(false);
			bulletPool.Add(newBullet);
		}

		//Enemy pool spawning
		enemiesPool = new List<Transform>();
		for(var i = 0; i < 15; i++)
		{
			Transform newEnemy = Instantiate(enemyPrefab);
			newEnemy.SetParent( gameCanvas.transform.Find("EnemyPool") );
			newEnemy.name = "Enemy-Unused";
			newEnemy.localPosition = Vector3.zero;
			newEnemy.localScale = Vector3.one;
			newEnemy.gameObject.SetActive(false);
			enemiesPool.Add(newEnemy);
		}

		particleEffects = new List<Transform>();
		birds = new List<Transform>();

		if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
		{
			StartCoroutine(SetupBase());
			// When the shared base is running it provides its own event system, so the local one
			// is turned off.
			GameObject.Find("GameEventSystem").SetActive(false);
		}
		else
		{
			StartMountBounceGameSession();
		}

		//Turn off global main camera audio listener
		//PC accelerometer controls would trigger this
		//because of the mouse movement input
        Camera.main.GetComponent<AudioListener>().enabled = false;
	}

	private IEnumerator SetupBase()
	{
		yield return StartCoroutine(GameBase.Instance.Init(this));
		GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);
	}

	//Start the game session when the starting process is over
	private void StartMountBounceGameSession()
	{
		SoundManager.Instance.CrossFadeMusic("BlueCreekTrailLoop", 2.5f, 1f, false);

		started = true;

		// Segments 0 and 1 are spawned up front, leaving latestSegmentSpawned at 2 to match the
		// threshold check in Update.
		for(var i = 0; i < 2; i++)
		{
			//First segment is the starting segment
			platformSegmentSpawnSystem.SpawnScreenSegment(this.minNumberPlatformsInSegment, this.maxNumberPlatformsInSegment, i, GetPlayAreaRect());

			//Signify which segment has been spawned
			latestSegmentSpawned++;
		}

		//Put player to starting location for the player
		if(startSpotForPlayer != null)
			player.transform.localPosition = new Vector3(
				startSpotForPlayer.transform.localPosition.x, 
				startSpotForPlayer.transform.localPosition.y + 100, 
				startSpotForPlayer.transform.localPosition.z
			);

		//Keep the player upright after start settings
		player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;

		//Show tutorial at the start
		tutorialSystem.SetupTutorialSigns(true);
	}

	//Updates
	void Update() 
	{
		//Control base instance when no game session is on-going
		if( deathTriggered || !started )
		{
			if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
			{
				if( GameBase.GetCurrentInstance() != null )
				{
					GameBase.Instance.SetPauseButtonInteractable(false);
				}
			}
		}
		else //Setup pausing during gameplay in the base instance
		{
			if( started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() && GameBase.GetCurrentInstance() != null )
			{
				GameBase.Instance.SetPauseButtonInteractable(true);
			}
		}

		//Update the score area
		if(started == true)
		{
			scoreArea.gameObject.SetActive( !this.deathTriggered );

			// press "p" or "esc" key to pause game
			if(Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
			{
				if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
				{
					if( GameBase.Instance.IsPauseButtonInteractable() )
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
			scoreArea.gameObject.SetActive(false);
		}

		//Do the whole function when the game isnt paused
		if(!paused && started == true)
		{
			//Death wait timer
			if(deathWaitTimerTriggered)
			{
				// The countdown runs only while unpaused, and game over fires on the first frame
				// the timer is at or below 0.
				if(deathWaitTimer > 0f)
				{
					deathWaitTimer -= Time.smoothDeltaTime;
				}
				else
				{
					deathWaitTimerTriggered = false;
					player.SetDeath(true);

					//Switch on game over panel
					if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
					{
						GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
					}
					else
					{
						gameOverPanel.gameObject.SetActive(true);
					}

					RemoveMonsterArrows();
					started = false;
				}
			}

			//Running score
			UpdateScore();

			//Remove tutorial at this hight
			if(tutorialSystem.IsTutorialOffTriggered() == false && GetPoints() > 750)
				tutorialSystem.RemoveSigns(true);

			//Make platform speed faster when past this height
			if(!this.player.IsDead())
			{
				// Platform speed grows by 0.0015 per point. For example, at 60000 points it is 50
				// + 90 = 140, and it reaches the 200 cap at 100000 points.
				platformMovingMultiplier = DoodleJumpGame.STARTING_PLATFORM_MOVING_MULTIPLIER + (GetPoints() * 0.0015f);
				if(platformMovingMultiplier > DoodleJumpGame.MAX_PLATFORM_MOVING_MULTIPLIER)
				{
					platformMovingMultiplier = DoodleJumpGame.MAX_PLATFORM_MOVING_MULTIPLIER;
				}
			}

			//CAMERA RATIO HORIZONTAL BLACK BARS PROCESS
			//NTFS - Different formula because of new image sets for background elements (huge background images)
			float targetCameraZValue = -10f;
			// The camera depth is chosen per aspect ratio so the larger background art fills the
			// view. Any ratio not listed keeps -10.
			if(Mathf.Approximately(gameCamera.aspect, 1.6f)) //16:10 Ratio
			{
				targetCameraZValue = -21.03f;
			}
			else if(Mathf.Approximately(gameCamera.aspect, 4f / 3f))
			{
				targetCameraZValue = -43.3f;
			}
			else if(Mathf.Approximately(gameCamera.aspect, 1.5f))
			{
				targetCameraZValue = -28.4f;
			}
			else if (Mathf.Approximately(gameCamera.aspect, 16f/9f)) 
			{
				targetCameraZValue = -10f;
			}

			//Update the camera if player is still alive
			if(!this.player.IsDead())
			{
				//Camera following player
				this.gameCamera.transform.position = new Vector3(
					0f, 
					Mathf.Clamp(this.player.transform.position.y, 0f, float.MaxValue), 
					targetCameraZValue
				);

				//Change to match camera
				this.background.position = new Vector3(
					this.background.position.x, 
					this.gameCamera.transform.position.y, 
					this.background.position.z
				);

				//Change to match camera
				this.background.GetComponent<Image>().material.SetTextureOffset("_MainTex", new Vector2(
					0f, 
					( Mathf.Clamp(this.player.transform.position.y, 0f, float.MaxValue) / (this.playAreaHeight / 2f) ) * 360 / 2000
				));

				//Sides update - for border design elements
				foreach(Transform side in this.sides)
				{
					//Change to match camera
					side.position = new Vector3(
						side.position.x, 
						this.gameCamera.transform.position.y - 120, 
						side.position.z
					);

					//Change to match camera
					side.GetComponent<Image>().material.SetTextureOffset("_MainTex", new Vector2(
						0f, 
						( Mathf.Clamp(this.player.transform.position.y, 0f, float.MaxValue) / (this.playAreaHeight / 2f) ) * 360 / 500
					));
				}

				//Platform destroyer to destroy platforms
				platformDestroyer.position = new Vector3(
					background.position.x, 
					this.gameCamera.transform.position.y - 190, 
					background.position.z
				);
			}

			//Platform pool display and offscreen activation logics
			if( this.platformPool != null && this.platformPool.Count > 0 && !player.IsDead() )
			{
				// Colliders are toggled each frame so platforms are solid only once the player's
				// bottom edge is above their top edge, letting the player pass up through them and
				// land on the way down.
				foreach(Transform platform in this.platformPool)
				{
					if(platform.gameObject.activeInHierarchy)
					{
						//Platform collider activation when below
						if(this.player.transform.localPosition.y - (this.player.GetPlayerSpriteRect().width / 2f) > (platform.transform.localPosition.y + (platform.GetComponent<RectTransform>().rect.height / 2f)) )

							platform.GetComponentInChildren<BoxCollider2D>().enabled = true;
						else
							platform.GetComponentInChildren<BoxCollider2D>().enabled = false;

						//Spring logic
						if(this.player.transform.localPosition.y - (this.player.GetPlayerSpriteRect().width / 2f) > (platform.transform.localPosition.y + (platform.GetComponent<RectTransform>().rect.height / 2f)) + 20)
						{
							if(platform.Find("Spring") != null)
								platform.Find("Spring").GetComponentInChildren<BoxCollider2D>().enabled = true;
						}
						else
						{
							if(platform.Find("Spring") != null)
								platform.Find("Spring").GetComponentInChildren<BoxCollider2D>().enabled = false;
						}

						//Rocket logic
						if(this.player.transform.localPosition.y - (this.player.GetPlayerSpriteRect().width / 2f) > (platform.transform.localPosition.y + (platform.GetComponent<RectTransform>().rect.height / 2f)) + 30)
						{
							if(platform.Find("Rocket") != null)
								platform.Find("Rocket").GetComponentInChildren<BoxCollider2D>().enabled = true;
						}
						else
						{
							if(platform.Find("Rocket") != null)
								platform.Find("Rocket").GetComponentInChildren<BoxCollider2D>().enabled = false;
						}
					}
				}
			}

			//Enemy pool display and offscreen activation logics
			if(this.enemiesPool != null && this.enemiesPool.Count > 0 && !player.IsDead())
			{
				foreach(Transform enemy in this.enemiesPool)
				{
					if(enemy.gameObject.activeInHierarchy && enemy.GetComponent<RectTransform>() != null)
					{
						//Enemy jump activation when below
						if(this.player.transform.localPosition.y - (this.player.GetPlayerSpriteRect().height / 2f) > (enemy.transform.localPosition.y + (enemy.GetComponent<BoxCollider2D>().size.y / 2f + enemy.GetComponent<BoxCollider2D>().offset.y)))
						{
							if(enemy.GetComponent<DoodleJumpEnemy>() != null)
							{
								if(enemy.GetComponent<DoodleJumpEnemy>().GetHP() > 0)
								{
									enemy.GetComponent<BoxCollider2D>().enabled = true;
									Physics2D.IgnoreCollision( this.player.GetComponent<BoxCollider2D>(), enemy.GetComponent<BoxCollider2D>(), false );
									enemy.GetComponent<DoodleJumpEnemy>().SetApplyJumpOnCollision(true);
								}
								else
								{
									enemy.GetComponent<BoxCollider2D>().enabled = false;
									Physics2D.IgnoreCollision( this.player.GetComponent<BoxCollider2D>(), enemy.GetComponent<BoxCollider2D>(), false );
									enemy.GetComponent<DoodleJumpEnemy>().SetApplyJumpOnCollision(false);
								}
							}
						}
						else
						{
							if(enemy.GetComponent<DoodleJumpEnemy>() != null)
							{
								if(enemy.GetComponent<DoodleJumpEnemy>().GetHP() > 0)
								{
									enemy.GetComponent<BoxCollider2D>().enabled = true;
									Physics2D.IgnoreCollision( this.player.GetComponent<BoxCollider2D>(), enemy.GetComponent<BoxCollider2D>(), player.IsShieldApplied() );
								}
								else
								{
									enemy.GetComponent<BoxCollider2D>().enabled = false;
									Physics2D.IgnoreCollision( this.player.GetComponent<BoxCollider2D>(), enemy.GetComponent<BoxCollider2D>(), false );
								}

								enemy.GetComponent<DoodleJumpEnemy>().SetApplyJumpOnCollision(false);
							}
						}
					}
				}
			}

			//Level spawning
			if(!deathTriggered)
			{
				//Platform spawning inside the camera
				if((this.player.transform.localPosition.y + (this.playAreaHeight / 2f)) / this.playAreaHeight >= latestSegmentSpawned - 1)
				{
					platformSegmentSpawnSystem.SpawnScreenSegment(this.minNumberPlatformsInSegment, this.maxNumberPlatformsInSegment, latestSegmentSpawned, GetPlayAreaRect());
					latestSegmentSpawned++;

					//Additional platform to lessen the space between the segments
					platformSegmentSpawnSystem.SpawnScreenSegment(this.minNumberPlatformsInSegment, this.maxNumberPlatformsInSegment, latestSegmentSpawned, GetPlayAreaRect());
					latestSegmentSpawned++;
				}
			}

			//Background bird
			//On the left (-x) and right (x) of the background
			//Moving vertically
			if(!player.IsDead() && !deathTriggered && GetPoints() > 500)
			{
				// A lastBirdHeightScore of 0 means no flock has spawned yet, so the first flock
				// appears once the score passes 500, then one more after every further 750 points.
				if(this.GetPoints() - this.lastBirdHeightScore > 750 || this.lastBirdHeightScore == 0)
				{
					//Update height score
					this.lastBirdHeightScore = this.GetPoints();

					// Range(2, 5) is evaluated again on every loop check, so the number of birds
					// is not a single draw.
					for(var i = 0; i < UnityEngine.Random.Range(2, 5); i++)
					{
						Transform spawnedBird = Instantiate(backgroundBird);
						spawnedBird.name = "BackgroundBird";
						spawnedBird.SetParent( background.parent );
						spawnedBird.SetSiblingIndex(1);
						backgroundBird.localScale = Vector3.one;

						if(SolriVioUtility.SimpleRandomChance( DoodleJumpGame.STARTING_PLATFORM_MOVING_MULTIPLIER ))
						{
							spawnedBird.localPosition = new Vector3(
								UnityEngine.Random.Range(-300f, -600f), 
								UnityEngine.Random.Range(-100f, DoodleJumpGame.ROCKET_FORCE) + ( (latestSegmentSpawned - 1) * this.GetPlayAreaRect().height),
								-1
							);
						
							spawnedBird.GetComponent<DoodleJumpBird>().Setup(1, this, this.background, 30f);
						}
						else
						{
							spawnedBird.localPosition = new Vector3(
								UnityEngine.Random.Range(300f, 600f), 
								UnityEngine.Random.Range(-100f, DoodleJumpGame.ROCKET_FORCE) + ( (latestSegmentSpawned - 1) * this.GetPlayAreaRect().height),
								-1
							);

							spawnedBird.GetComponent<DoodleJumpBird>().Setup(-1, this, this.background, 30f);
						}

						spawnedBird.localScale = Vector3.one;
						AddBird(spawnedBird);
					}
				}
			}

			//Death trigger
			//Dead when no active platform is near the player
			if(!player.IsDead() && !deathTriggered && this.latestSegmentSpawned > 0 && this.numberOfPlatformsUsed > 0)
			{
				//Loop thru each active platform
				//if no platform found within reach,
				//then its time
				bool platformFound = false;
				foreach(Transform platform in this.platformPool)
				{
					if(platform.gameObject.activeInHierarchy)
					{
						// If no active platform is within 900 local units, the player is treated
						// as out of reach and death starts after a 0.5 s wait.
						if( Vector3.Distance(platform.localPosition, player.transform.localPosition) < 900 )
						{
							platformFound = true;
						}
					}
				}

				if( platformFound == false )
				{
					//DEAD
					//Trigger death
					DeathTriggered(0.5f);
					// Disabling the player's collider stops any further landings once death has
					// started.
					player.transform.GetComponent<BoxCollider2D>().enabled = false;
				}
			}

			//Parent values for sound are overriden when game is paused - reset them back
			if(cachedNeededWarningMusicVolumeForPause != 0 && !paused)
			{
				this.neededWarningMusicVolume = cachedNeededWarningMusicVolumeForPause;
				this.warningSource.volume = neededWarningMusicVolume;
				this.cachedNeededWarningMusicVolumeForPause = 0;
			}

			//Warning musics for enemies in the screen
			//Sound level is mapped depending on the distance of the player and the closest enemy
			//Figure it out using this graph
			//https://www.desmos.com/calculator/gqrn5t8dxv
			if(this.warningSource != null)
			{
				if(!deathTriggered && this.latestSegmentSpawned > 0 && this.numberOfPlatformsUsed > 0)
				{
					float minDist = float.MaxValue;
					foreach(Transform enemy in GetAliveEnemies())
					{
						if(Vector2.Distance(player.transform.position, enemy.transform.position) < minDist)
						{
							minDist = Vector2.Distance(player.transform.position, enemy.transform.position);
						}
					}

					//Clamps the usage of pow formula via changing the range of values
					this.neededWarningMusicVolume = Mathf.Clamp(Mathf.Pow(2500 / minDist, 0.5f) - 1, 0f, 1f);
				}

				// The volume moves toward the target at 2 units per second and is always capped at
				// 0.5, so a target above 0.5 is never reached.
				if(this.warningSource.volume < this.neededWarningMusicVolume)
				{
					this.warningSource.volume += Time.smoothDeltaTime * 2;
				}
				else
				{
					this.warningSource.volume -= Time.smoothDeltaTime * 2;
				}

				//Clamp the max volume to this amount
				this.warningSource.volume = Mathf.Clamp( this.warningSource.volume, 0, 0.5f );
			}

			//Portion on the left and right of the screen which shows the arrows of the nearby enemies
			//which are higher than 50% of the play area height near the player
			UpdateMonsterArrows();
		}
	}

	public void UpdateMonsterArrows()
	{
		Transform[] aliveEnemies = GetAliveEnemies(true);

		this.RemoveMonsterArrows();

		// Arrows are cleared first every frame, so on death or with no qualifying enemies they all
		// stay hidden.
		if(this.player.dead || this.deathTriggered == true)
			return;

		if(aliveEnemies.Length == 0)
			return;

		// There is at most one arrow per enemy. Only the x position follows the enemy, and y stays
		// at the arrow's own slot.
		for(var i = 0; i < Mathf.Min(aliveEnemies.Length, this.monsterArrows.Length); i++)
		{
			this.monsterArrows[i].localPosition = new Vector3(
				aliveEnemies[i].localPosition.x,
				this.monsterArrows[i].localPosition.y,
				this.monsterArrows[i].localPosition.z
			);

			this.monsterArrows[i].gameObject.SetActive(true);
		}

		for(var i = aliveEnemies.Length; i < this.monsterArrows.Length; i++)
		{
			this.monsterArrows[i].gameObject.SetActive(false);
		}
	}

	public void RemoveMonsterArrows()
	{
		foreach(Transform ma in this.monsterArrows)
		{
			if(ma.gameObject.activeInHierarchy)
			{
				ma.gameObject.SetActive(false);
			}
		}
	}

	void OnDestroy()
	{
		// The materials are shared assets, so the offsets are zeroed to keep the scrolled state
		// from carrying into later loads.
		if( background != null )
			background.GetComponent<Image>().material.SetTextureOffset("_MainTex", new Vector2(
				0f, 
				0f
			));

		foreach(Transform side in sides)
		{
			if( side != null )
				side.GetComponent<Image>().material.SetTextureOffset("_MainTex", new Vector2(
					0f, 
					0f
				));
		}
	}

	void OnApplicationFocus(bool focus)
	{
		if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
		{
			if(!focus)
			{
				// Losing focus during gameplay auto-pauses outside the editor, but only when the
				// base would allow a manual pause.
				if(!this.paused && !Application.isEditor && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay && GameBase.Instance.IsPauseButtonInteractable() )
				{
					TogglePause();
				}
			}
		}
	}

	//Helper functions BEGIN
	public void UpdateScore()
	{
		if( scoreArea.gameObject.activeInHierarchy )
		{
			//Get height and divide for score
			float scoreDecrease = Mathf.Clamp(player.transform.localPosition.y / DoodleJumpGame.SCORE_DIVIDER, 0f, float.MaxValue);

			//Set highest score in play session
			if(scoreDecrease > highestScoreInPlaySession)
			{
				highestScoreInPlaySession = scoreDecrease;
			}

			//Display on score panel when higher than last recorded score
			if(scoreNumber.text != ((int)(highestScoreInPlaySession + scoreOffset)).ToString())
			{
				scoreNumber.text = ((int)(highestScoreInPlaySession + scoreOffset)).ToString();
			}
		}
	}

	/**
	 * Death functions
	 */
	public void DeathTriggered(float deathWait)
	{
		Debug.Log("DEAD");

		this.deathTriggered = true;
		player.DeathTriggeredState();
		this.scoreArea.gameObject.SetActive(false);
		tutorialSystem.RemoveSigns(false);
		StopWarningMusic();

		DeathAfterWait(deathWait);
	}

	private void DeathAfterWait(float wait = 0f)
	{
		//Modify game over panel values
		gameOverPanel.Find("GameOverPanel").Find("Score").GetComponent<TextMeshProUGUI>().text = "SCORE: " + ((int)highestScoreInPlaySession).ToString();

		deathWaitTimerTriggered = true;
		deathWaitTimer = wait;
	}

	/// <summary>
	/// With resetAndQuit, everything is cleared but no new session starts; otherwise pause is
	/// lifted first so the new session runs unpaused.
	/// </summary>
	public void GameReset(bool resetAndQuit = false)
	{
		SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

		//Reset pool spawning
		latestSegmentSpawned = 0;

		//Reset moving multiplier
		platformMovingMultiplier = DoodleJumpGame.STARTING_PLATFORM_MOVING_MULTIPLIER;

		//Platform segment system reset
		platformSegmentSpawnSystem.ResetPlatformSegmentSystem();

		//Tutorial system reset
			tutorialSystem.ResetTutorialSystem();

		//Debug reset points offset
		debugSystem.ResetPointsOffset();

		//Reset the monster arrows
		RemoveMonsterArrows();

		//Reset platforms
		foreach(Transform platform in platformPool)
		{
			if(platform.gameObject.activeInHierarchy)
			{
				ResetPlatform(platform);
			}
		}
		numberOfPlatformsUsed = 0;

		//Reset bullets
		foreach(Transform bullet in bulletPool)
		{
			if(bullet.gameObject.activeInHierarchy)
			{
				ResetBullet(bullet);
			}
		}
		numberOfBulletsUsed = 0;

		//Reset enemies
		foreach(Transform enemy in enemiesPool)
		{
			if(enemy.gameObject.activeInHierarchy)
			{
				ResetEnemy(enemy);
			}
		}
		numberOfEnemiesUsed = 0;

		//Destroy particles
		foreach(Transform particleEffect in particleEffects)
		{
			// Particles and birds are instances, not pooled, so they are destroyed rather than
			// reset.
			Destroy(particleEffect.gameObject);
		}
		particleEffects.Clear();

		//Destroy birds
		foreach(Transform bird in birds)
		{
			Destroy(bird.gameObject);
		}
		birds.Clear();

		//Reset bird calc variable
		lastBirdHeightScore = 0;

		//Reset player
		player.ResetPlayer();

		//Reset velocity
		rigidbodyVelocityForPause = Vector3.zero;

		//Remove scoring status of old session
		highestScoreInPlaySession = 0f;

		//Remove gameover panel
		gameOverPanel.gameObject.SetActive(false);

		//Score area
		scoreArea.gameObject.SetActive(true);
		scoreNumber.text = "0";

		//Remove wait death timer
		deathWaitTimer = 0f;

		//Revert death trigger state
		deathTriggered = false;
		deathWaitTimerTriggered = false;

		//Stop sounds
		StopRocketFightSound();
		StopFallSound();
		StopWarningMusic();
		neededWarningMusicVolume = 0;
		cachedNeededWarningMusicVolumeForPause = 0;

		if(!resetAndQuit)
		{
			//If on pause, revert pause as base page is going to get loaded when the function is called again
			if(paused)
				TogglePause();

			StartMountBounceGameSession();
		}
	}
  
	public void TogglePause()
	{
		SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

		// The flag is flipped before the base is told, and the base receives TogglePause as its
		// own callback for unpausing.
		paused = !paused;
		if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
		{
			GameBase.Instance.ToggleGamePause(paused, TogglePause);
		}
		else
		{
			pausePanel.gameObject.SetActive(paused);
		}
		
		if(paused)
		{
			//Save physic parameters when game is to be paused
			rigidbodyVelocityForPause = player.GetComponent<Rigidbody2D>().velocity;

			//Freeze velocity
			player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

			//Freeze particles
			foreach(Transform pe in particleEffects)
			{
				pe.GetComponent<ParticleSystem>().Pause();
			}

			//Stop rocket flight sound for rocket
			if(player.IsRocketApplied())
			{
				player.RocketCorrectionForPause();
				StopRocketFightSound();
			}

			//Stop warning music
			cachedNeededWarningMusicVolumeForPause = neededWarningMusicVolume;
			StopWarningMusic();
		}
		else
		{
			//Save physic parameters when game is to be unpaused, and restore appropriately
			player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
			player.GetComponent<Rigidbody2D>().velocity = rigidbodyVelocityForPause;

			//Unpause particles
			foreach(Transform pe in particleEffects)
			{
				pe.GetComponent<ParticleSystem>().Play();
			}

			//Play flight sound when up
			if(player.IsRocketApplied())
			{
				PlayRocketFlightSound();
			}
		}
	}

	/// <summary>
	/// This toggles freezing and particles only; it does not save velocity, change panels, notify
	/// the base or handle sounds.
	/// </summary>
	public void TogglePauseDebug()
	{
		SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

		paused = !paused;
		
		if(paused)
		{
			//Freeze velocity
			player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

			//Freeze particles
			foreach(Transform pe in particleEffects)
			{
				pe.GetComponent<ParticleSystem>().Pause();
			}
		}
		else
		{
			//Restore physic parameters when game is to be unpaused
			player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;

			//Unpause particles
			foreach(Transform pe in particleEffects)
			{
				pe.GetComponent<ParticleSystem>().Play();
			}
		}
	}
	//Helper functions END
	//Interface functions BEGIN
	public void QuitGame()
	{
		if( SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() )
		{
			GoToMenu();
		}
	}
	
	//Pool functions
	public Transform GetPlatformFromPool()
	{
		Transform platformToBeUsed = null;
		foreach(Transform platform in platformPool)
		{
			if(!platform.gameObject.activeInHierarchy)
			{
				platformToBeUsed = platform;
				break;
			}
		}

		if(platformToBeUsed != null)
		{
			numberOfPlatformsUsed++;
		}

		return platformToBeUsed;
	}

	public Transform GetBulletFromPool()
	{
		Transform bulletToBeUsed = null;
		foreach(Transform bullet in bulletPool)
		{
			if(!bullet.gameObject.activeInHierarchy)
			{
				bulletToBeUsed = bullet;
				break;
			}
		}

		if(bulletToBeUsed != null)
		{
			numberOfBulletsUsed++;
		}

		return bulletToBeUsed;
	}

	public Transform GetEnemyFromPool()
	{
		Transform enemyToBeUsed = null;
		foreach(Transform enemy in enemiesPool)
		{
			if(!enemy.gameObject.activeInHierarchy)
			{
				enemyToBeUsed = enemy;
				break;
			}
		}

		if(enemyToBeUsed != null)
		{
			numberOfEnemiesUsed++;
		}

		return enemyToBeUsed;
	}

	//Reset functions
	public void ResetPlatform(Transform platformToBeReset)
	{
		// The type reference keyed by the current name is removed before the name is changed to
		// Platform-Unused.
		platformSegmentSpawnSystem.RemovePlatformTypeReference(platformToBeReset.name);

		platformToBeReset.gameObject.SetActive(false);
		platformToBeReset.SetParent( gameCanvas.transform.Find("PlatformPool") );
		platformToBeReset.localPosition = Vector3.zero;
		platformToBeReset.name = "Platform-Unused";
		platformToBeReset.GetComponent<Image>().color = Color.white;

		//Reset sprites
		platformSegmentSpawnSystem.ResetPlatformSprite(platformToBeReset);

		//Remove possibles spring object
		if(platformToBeReset.Find("Spring") != null)
		{
			GameObject.Destroy(platformToBeReset.Find("Spring").gameObject);
		}

		//Remove possibles rocket object
		if(platformToBeReset.Find("Rocket") != null)
		{
			GameObject.Destroy(platformToBeReset.Find("Rocket").gameObject);
		}

		//Remove possibles shield object
		if(platformToBeReset.Find("Shield") != null)
		{
			GameObject.Destroy(platformToBeReset.Find("Shield").gameObject);
		}

		//Remove possibles enemy object and send to pool
		if(platformToBeReset.Find("NormalEnemy") != null)
		{
			// A child enemy is returned to the enemy pool instead of destroyed, because the
			// enemies are pooled.
			ResetEnemy( platformToBeReset.Find("NormalEnemy") );
		}

		//Remove left right components if any of the platforms
		if( platformToBeReset.GetComponent<DoodleJumpPlatformMover>() != null )
		{
			GameObject.Destroy( platformToBeReset.GetComponent<DoodleJumpPlatformMover>() );
		}

		//Remove exploder component if any of the platforms
		if( platformToBeReset.GetComponent<DoodleJumpPlatformExploder>() != null )
		{
			GameObject.Destroy( platformToBeReset.GetComponent<DoodleJumpPlatformExploder>() );
		}

		//Reset child collider
		platformToBeReset.GetComponentInChildren<BoxCollider2D>(true).enabled = true;
	}

	public void ResetBullet(Transform bulletToBeReset)
	{
		bulletToBeReset.gameObject.SetActive(false);
		bulletToBeReset.SetParent( gameCanvas.transform.Find("BulletPool") );
		bulletToBeReset.localPosition = Vector3.zero;
		bulletToBeReset.name = "Bullet-Unused";
	}

	public void ResetEnemy(Transform enemyToBeReset)
	{
		enemyToBeReset.gameObject.SetActive(false);
		enemyToBeReset.SetParent( gameCanvas.transform.Find("EnemyPool") );
		enemyToBeReset.transform.localPosition = Vector3.zero;
		enemyToBeReset.name = "Enemy-Unused";

		enemyToBeReset.GetComponent<DoodleJumpEnemy>().Reset();
	}

	/**
	 * Particles
	 */
	public void AddParticleEffect(Transform particleEffect)
	{
		particleEffects.Add(particleEffect);
	}

	public void RemoveParticleEffect(Transform particleEffect)
	{
		particleEffects.Remove(particleEffect);
	}

	/**
	 * Background birds
	 */
	public void AddBird(Transform bird)
	{
		birds.Add(bird);
	}

	public void RemoveBird(Transform bird)
	{
		birds.Remove(bird);
	}

	/**
	 * Generic sound functions
	 */
	public void PlayPlayerShootSound()
	{
		SoundManager.Instance.PlaySFX(shootSound[UnityEngine.Random.Range(0, shootSound.Length)], UnityEngine.Random.Range(.9f, 1f), UnityEngine.Random.Range(.95f, 1.05f));
	}

	public void PlayRocketFlightSound()
	{
		if( !SoundManager.Instance.IsSoundPlaying(rocketSound) ) 
		{
			SoundManager.Instance.PlaySFX(rocketSound, 1f, 1f, 0f, false, true);
		}
	}

	public void PlayPlayerEnemyHitSound()
	{
		SoundManager.Instance.PlaySFX(enemyHitSound);
	}

	public void PlayEnemyDeathLaserBlastSound()
	{
		SoundManager.Instance.PlaySFX(enemyDeathSound);
	}

	public void PlayEnemyJumpDeathSound()
	{
		SoundManager.Instance.PlaySFX(enemyJumpDeathSound);
	}

	public void PlayPlatformJumpSound()
	{
		SoundManager.Instance.PlaySFX(jumpSound);
	}

	public void PlaySpringSound()
	{
		SoundManager.Instance.PlaySFX(springSound);
	}

	public void PlayBrokenPlatformSound()
	{
		SoundManager.Instance.PlaySFX(brokenPlatformBreakSound[UnityEngine.Random.Range(0, brokenPlatformBreakSound.Length)], 1f, UnityEngine.Random.Range(.95f, 1.05f));
	}

	public void PlayPlatformExplodeSound()
	{
		SoundManager.Instance.PlaySFX(explodeSound);
	}

	public void PlayFallSound()
	{
		SoundManager.Instance.PlaySFX(fallSound);
	}

	public void PlayShieldSound()
	{
		SoundManager.Instance.PlaySFX(shieldSound);
	}

	public void StopRocketFightSound()
	{
		if( SoundManager.Instance.IsSoundPlaying(rocketSound) ) 
		{
			SoundManager.Instance.StopSound(rocketSound);
		}
	}

	public void StopFallSound()
	{
		if( SoundManager.Instance.IsSoundPlaying(fallSound) )
		{
			SoundManager.Instance.StopSound(fallSound);
		}
	}

	public void StopWarningMusic()
	{
		//Reset
		this.neededWarningMusicVolume = 0f;

		//Turn off
		if(warningSource != null && warningSource.volume > 0)
		{
			this.warningSource.volume = 0;
		}
	}

	/**
	 * Boost logic functions
	 */
	//Get the platform near above player for mountain boost
	public Transform GetPlatformNearAbovePlayerWithDistance(DoodleJumpPlatformSegmentSystem.PlatformType[] platformsAvailable, float minDistance)
	{
		Transform retVal = null;
		float minDist = float.MaxValue;

		foreach(Transform platform in platformPool)
		{
			if(platform.gameObject.activeInHierarchy)
			{
				if(platform.localPosition.y > player.transform.localPosition.y)
				{
					if(platformsAvailable != null)
					{
						bool isTypeValid = false;
						foreach(DoodleJumpPlatformSegmentSystem.PlatformType platformType in platformsAvailable)
						{
							if(platformSegmentSpawnSystem.GetPlatformTypeWithNameReference(platform.name) == platformType)
							{
								isTypeValid = true;
							}
						}

						//Skip if invalid
						if(isTypeValid == false)
							continue;
					}

					float dist = Vector2.Distance(player.transform.localPosition, platform.localPosition);
					// Platforms closer than minDistance are skipped, and of the rest the nearest
					// one above the player wins. A null type list accepts any type; null is
					// returned when nothing matches.
					if(dist < minDist && dist > minDistance) //platform has to be at least this distance
					{
						minDist = dist;
						retVal = platform;
					}
				}
			}
		}

		return retVal;
	}
	//Interface functions END
	//Getters and Setters BEGIN
	public Rect GetPlayAreaRect()
	{
		return new Rect( 0f, 0f, this.playAreaWidth, this.playAreaHeight );
	}

	//Gets all active enemies, if heightAFactor is on, only return
	//the enemies 50% height higher than the player
	private Transform[] GetAliveEnemies(bool heightAFactor = false)
	{
		List<Transform> aliveEnemyList = new List<Transform>();
		foreach(Transform enemy in enemiesPool)
		{
			if( enemy.gameObject.activeInHierarchy && enemy.GetComponent<DoodleJumpEnemy>().GetHP() > 0 )
			{
				//height lookup
				if(heightAFactor)
				{
					if( enemy.transform.localPosition.y > player.transform.localPosition.y )
					{
						// Only enemies more than half a play-area height above the player count
						// here, since those are the ones given edge arrows.
						if( (enemy.transform.localPosition.y - player.transform.localPosition.y ) > GetPlayAreaRect().height / 2f )
						{
							aliveEnemyList.Add(enemy);
						}
					}
				}

				if(!heightAFactor)
					aliveEnemyList.Add(enemy);
			}
		}

		return aliveEnemyList.ToArray();
	}

	public List<Transform> GetUsedPlatforms()
	{
		List<Transform> activePlatforms = new List<Transform>();
		foreach(Transform platform in platformPool)
		{
			if(platform.gameObject.activeInHierarchy)
			{
				activePlatforms.Add(platform);
			}
		}

		return activePlatforms;
	}

	/**
	 * Platform functions
	 */
	public float GetPlatformMovingMultiplier()
	{
		return this.platformMovingMultiplier;
	}
		
	//Scoring functions
	public int GetPoints()
	{
		// The score is read back from the displayed text, so the shown text must always stay a
		// plain integer. It includes the score offset and changes whenever UpdateScore does.
		return int.Parse(scoreNumber.text);
	}

	public bool GameDeathTriggered()
	{
		return this.deathTriggered;
	}

	/**
	 * Debug functions
	 */
	public float GetSideMovementForceDesktop()
	{
		return this.sideMovementForceDesktop;
	}

	public void SetSideMovementForceDesktop(float val)
	{
		this.sideMovementForceDesktop = val;
	}

	public float GetSideMovementForceMobile()
	{
		return this.sideMovementForceMobile;
	}

	public void SetSideMovementForceMobile(float val)
	{
		this.sideMovementForceMobile = val;
	}

	public float GetAccelerometerDeadZone()
	{
		return this.accelerometerDeadZone;
	}

	public void SetAccelerometerDeadZone(float val)
	{
		this.accelerometerDeadZone = val;
	}

	public float GetScoreOffset()
	{
		return this.scoreOffset;
	}

	public void SetScoreOffset(float val)
	{
		this.scoreOffset = val;
	}

	public int GetMobileMovementLogicType()
	{
		return this.movementMobileLogic;
	}

	public void SetMobileMovementLogicType(int val)
	{
		this.movementMobileLogic = val;
	}

	public int GetMinNumberPlatformsInSegment()
	{
		return this.minNumberPlatformsInSegment;
	}

	public void SetMinNumberPlatformsInSegment(int val)
	{
		this.minNumberPlatformsInSegment = val;
	}

	public int GetMaxNumberPlatformsInSegment()
	{
		return this.maxNumberPlatformsInSegment;
	}

	public void SetMaxNumberPlatformsInSegment(int val)
	{
		this.maxNumberPlatformsInSegment = val;
	}

	public int GetMinNumberAdditionalBrokenPlatformsInSegment()
	{
		return this.minNumberOfAdditionalBrokenInSegment;
	}

	public void SetMinNumberAdditionalBrokenPlatformsInSegment(int val)
	{
		this.minNumberOfAdditionalBrokenInSegment = val;
	}

	public int GetMaxNumberAdditionalBrokenPlatformsInSegment()
	{
		return this.maxNumberOfAdditionalBrokenInSegment;
	}

	public void SetMaxNumberAdditionalBrokenPlatformsInSegment(int val)
	{
		this.maxNumberOfAdditionalBrokenInSegment = val;
	}
	//Getters and Setters END
	//IGame interface functions BEGIN
	public void ChangeDifficulty(int difficulty) {}

	public void ChangeLevel(int level)
	{
	}
    
	public void GoToMenu()
	{
		// Reset runs only if a session is active, and started is forced false afterwards so Update
		// stops the gameplay logic.
		if(this.started)
			GameReset(true);

		this.started = false;

		StopWarningMusic();
		StopRocketFightSound();
		StopFallSound();
		
		GameBase.Instance.GoToInstructions();
	}

	public void StartGame()
	{
		// A paused session being restarted is reset; a fresh start just starts a new session;
		// after death a full reset starts a new session.
		if(!player.IsDead())
		{
			GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);

			//Reset when the game is paused
			if(paused)
			{
				GameReset(false);
			}
			else
			{
				//Game Start drom scratch
				StartMountBounceGameSession();
			}
		}
		else
		{
			GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);

			GameReset();
		}
	}

	public void LevelComplete() { }

	public void NextLevel() { }

	public string GetGameTitle()
	{
		return MCP.Text("games_title_game06_maintitle01");
	}

	public string GetGameDatabase()
	{
		return "mountbounce";
	}

	public string GetGameInstruction()
	{
		return MCP.Text("games_title_game06_bodytext01");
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
		return this.GetNumberOfLevels();
	}

	public void Restart()
	{
		GameReset();
	}
	//IGame interface functions END
	public int GetScore()
	{
		//Called when the user closes the instructions of this game
		return GetPoints();
	}

	public void CleanUp() { }
}
