/*
 * Runs the player character of a side-scrolling runner drawn as a UI Image. Once the GameManager
 * reports started, Update reads the Rigidbody2D vertical velocity each frame to switch between
 * jump, fall, landing and run sprite animations, and turns physics on or off to follow pause.
 * While the static isInit flag is set, it then runs jumping, collision and catch-up, in that
 * order. Ground contact comes from testing a child feet collider against GenerateLevel's ground
 * and platform lists, and that contact ends a jump and clears the double jump. Every sprite
 * animation shares the single playAnim coroutine handle, which is stopped before a new one starts.
 */
namespace JungleFrenzy
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class PlayerController : MonoBehaviour
	{
		/// <summary>
		/// NonSerialized, so scene data never overrides this initializer. It is the impulse per
		/// unit mass in AddJumpForce and also the cap on upward velocity after that impulse.
		/// </summary>
		[System.NonSerialized]
		public float jumpStrength = 120f;
		
		[System.NonSerialized]	
		public float catchUpSpeed = 1f;

		/// <summary>
		/// Percentage of screen width from the left edge. ProcessCatchUp turns it into a local x of
		/// Screen.width * (0.33 - 0.5); for example, 1920 wide gives -326.4.
		/// </summary>
		[System.NonSerialized]
		public float catchUpXPos = 33f;

		[System.NonSerialized]
		public float rayDist = 1f;

		[System.NonSerialized]
		public int pickupScore = 50;
		
		public GameManager manager;

		public GameObject doubleJumpHighlightObj;
	
		public Sprite deadSprite;

		/// <summary>
		/// Set when the jump animation ends. CanJump clears it on touchdown and stops the current
		/// animation.
		/// </summary>
		private bool fallingFromJump = false;

		/// <summary>
		/// Lets ProcessJumping accept input with no ground contact. EnableDoubleJump sets it after
		/// a delay, and each grounded CanJump check clears it.
		/// </summary>
		private bool canDoubleJump = false;

		/// <summary>
		/// Used by Update to detect when a fall starts and ends. AddJumpForce sets it, so the next
		/// frame with a non-negative velocity is handled as a landing.
		/// </summary>
		private bool isFalling = false;
		public bool isJumping = false;

		private bool isDying = false;

		private bool isInvincible = false;
		
		/// <summary>
		/// Stops CanJump from starting a second TurnOffInvincible while one is still fading.
		/// </summary>
		private bool resettingInvincible = false;

		private bool forceSimOff = false;

		public bool debugForceInvincible = false;

		private RectTransform rectTransform;

		private Image image;

		private Collider2D collider2D;

		private Rigidbody2D rigidbody2D;

		private GenerateLevel genLevel;

		private SpriteAnim spriteAnim;

		private List<Sprite> jumpSprites;
		
		private List<Sprite> landingSprites;
		
		private List<Sprite> runSprites;

		private Coroutine playAnim;
		
		private AudioClip jumpSound;

		private AudioClip runningSound;

		private AudioClip landingSound;

		private AudioClip pickupSound;

		private AudioClip damageSound;

		private AudioClip diedSound;

		private float landingSoundTimer = 0f;

		private float landingSoundInterval = 1f;

		/// <summary>
		/// Static, so every PlayerController shares it. Update only processes jumping, collisions
		/// and catch-up while it is true, and KillPlayer clears it before game over.
		/// </summary>
		public static bool isInit = false;

		

		private void Start()
		{
			jumpSound = Resources.Load("Audio/GamesShared/Jump1") as AudioClip;
			runningSound = Resources.Load("Audio/GamesShared/Galloping") as AudioClip;
			landingSound = Resources.Load("Audio/GamesShared/Landing") as AudioClip;
			pickupSound = Resources.Load("Audio/GamesShared/Pickup1") as AudioClip;
			damageSound = Resources.Load("Games/JungleFrenzy/Audio/TigerGrowl") as AudioClip;
			diedSound = Resources.Load("Audio/GamesShared/GenericGameOver") as AudioClip;

			rectTransform = GetComponent<RectTransform>();
			image = GetComponent<Image>();
			collider2D = GetComponent<Collider2D>();
			rigidbody2D = GetComponent<Rigidbody2D>();

			genLevel = Camera.main.GetComponent<GenerateLevel>();

			spriteAnim = GetComponent<SpriteAnim>();
			jumpSprites = new List<Sprite>();
			landingSprites = new List<Sprite>();
			runSprites = new List<Sprite>();
			
			// Frame names are 1-based and padded to four digits: i = 0 loads TigerJump0001 and i =
			// 9 loads TigerJump0010. Each sprite covers the whole texture with a centred pivot.
			for (int i = 0; i < 10; i++)
			{
				string path = "Games/JungleFrenzy/TigerSprites/Jump/";
				path += "TigerJump" + (i + 1).ToString("d4");
				Texture2D tex = (Texture2D)Resources.LoadAsync(path).asset;

				Sprite sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				jumpSprites.Add(sprite);
			}
			
			for (int i = 0; i < 10; i++)
			{
				string path = "Games/JungleFrenzy/TigerSprites/Land/";
				path += "TigerLanding" + (i + 1).ToString("d4");
				Texture2D tex = (Texture2D)Resources.LoadAsync(path).asset;

				Sprite sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				landingSprites.Add(sprite);
			}
			
			for (int i = 0; i < 13; i++)
			{
				string path = "Games/JungleFrenzy/TigerSprites/Run/";
				path += "TigerRun" + (i + 1).ToString("d4");
				Texture2D tex = (Texture2D)Resources.LoadAsync(path).asset;

				Sprite sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				runSprites.Add(sprite);
			}

			// Called after the sprite lists are filled, so the countdown pose can use
			// runSprites[2].
			Reset();

			SoundManager.Instance.SetSFXReverbLevel(1f);
		}

		/// <summary>
		/// The null checks let this work before Start has cached the components. It turns the
		/// collider back on as solid and refreezes rotation, undoing what a fatal KillPlayer
		/// changed, and resets the position and tilt.
		/// </summary>
		public void Reset()
		{
			if (collider2D == null)
				collider2D = GetComponent<Collider2D>();

			if (rigidbody2D == null)
				rigidbody2D = GetComponent<Rigidbody2D>();

			if (rectTransform == null)
				rectTransform = GetComponent<RectTransform>();

			collider2D.enabled = true;
			collider2D.isTrigger = false;
			rigidbody2D.freezeRotation = true;
			isDying = false;

			rectTransform.localPosition = new Vector3(250f, -125f, 0f);
			rectTransform.localEulerAngles = Vector3.zero;

			StartCoroutine(StartRunAfterCountdown());
		}

		/// <summary>
		/// Every frame until the game starts, this stops any animation and holds run frame 2 at
		/// full alpha with invincibility cleared. A restart therefore begins from a still,
		/// vulnerable pose. The looping run cycle starts after that.
		/// </summary>
		private IEnumerator StartRunAfterCountdown()
		{
			do
			{
				if (playAnim != null)
				{
					StopCoroutine(playAnim);
					spriteAnim.ForceStopCBChildAnim();
					playAnim = null;
				}
				if (runSprites != null)
				{
					image.sprite = runSprites[2];

					Color color = image.color;
					color.a = 1f;
					image.color = color;

					isInvincible = false;
					resettingInvincible = false;
				}

				yield return null;
			} while (manager.started == false);

			StartRunSprite();
		}

		/// <summary>
		/// Also passed as the completion callback of the pain and landing animations, so both
		/// return to the run cycle.
		/// </summary>
		private void StartRunSprite()
		{
			if (playAnim != null)
			{
				StopCoroutine(playAnim);
				spriteAnim.ForceStopCBChildAnim();
				playAnim = null;
			}
			if (runSprites != null)
			{
				playAnim = StartCoroutine(spriteAnim.PlayAnim(runSprites, 45f, true));
			}
		}

		/// <summary>
		/// Completion callback of the jump animation. It holds the last jump frame, and that frame
		/// is the pose Update compares against to decide whether to play the landing animation.
		/// </summary>
		private void SetFallingSprite()
		{
			if (playAnim != null)
			{
				StopCoroutine(playAnim);
				spriteAnim.ForceStopCBChildAnim();
				playAnim = null;
			}
			fallingFromJump = true;
			image.sprite = jumpSprites[jumpSprites.Count - 1];
		}

		/// <summary>
		/// Holds deadSprite for 15 frames as a one-shot animation, then hands back to the run
		/// cycle.
		/// </summary>
		private void SetPainSprite()
		{
			int frames = 15;
			List<Sprite> sprites = new List<Sprite>();
			for (int i = 0; i < frames; i++)
			{
				sprites.Add(deadSprite);
			}

			if (playAnim != null)
			{
				StopCoroutine(playAnim);
				spriteAnim.ForceStopCBChildAnim();
				playAnim = null;
			}

			playAnim = StartCoroutine(spriteAnim.PlayAnim(sprites, () => StartRunSprite(), 60f, false));
		}

		/// <summary>
		/// Alternates alpha over five equal steps. With 1 second, each step lasts 0.2 seconds and
		/// alpha goes 1, 0.5, 1, 0.5, 1, so the sprite ends opaque before both flags are cleared.
		/// </summary>
		private IEnumerator TurnOffInvincible(float _timeToWait)
		{
			resettingInvincible = true;

			int numberOfFlashes = 5;
			float fadeInterval = _timeToWait / (float)numberOfFlashes;

			Color newCol = image.color;
			for (int i = 0; i < numberOfFlashes; i++)
			{
				if (i % 2 == 0)
				{
					newCol.a = 1f;
				}
				else
				{
					newCol.a = 0.5f;
				}
				image.color = newCol;

				yield return new WaitForSeconds(fadeInterval);
			}

			isInvincible = false;
			resettingInvincible = false;
		}

		/// <summary>
		/// Returns false while rising faster than 0.1. Otherwise it tests the feet collider against
		/// ground objects, then platforms, and the first contact counts as grounded. Contact also
		/// starts the invincibility fade after a hit, ends the jump state and clears the double
		/// jump. Only the platform branch plays the landing sound.
		/// </summary>
		private bool CanJump()
		{
			Vector2 velocity = rigidbody2D.velocity;
			if (velocity.y > 0.1f)
			{
				return false;
			}

			// The feet collider is taken from child 0.
			Collider2D feetCollider = transform.GetChild(0).GetComponent<Collider2D>();
			for (int i = 0; i < genLevel.groundObjects.Count; i++)
			{
				Collider2D collider = genLevel.groundObjects[i].GetComponent<Collider2D>();
				if (collider != null)
				{
					if (feetCollider.IsTouching(collider))
					{
						if (isInvincible == true && resettingInvincible == false)
						{
							StartCoroutine(TurnOffInvincible(1f));
						}

						if (fallingFromJump == true)
						{
							fallingFromJump = false;
							if (playAnim != null)
							{
								StopCoroutine(playAnim);
								spriteAnim.ForceStopCBChildAnim();
								playAnim = null;
							}
							isJumping = false;
							
						}
						canDoubleJump = false;
						return true;
					}
				}
			}

            for (int i = 0; i < genLevel.platformObjects.Count; i++)
            {
                Collider2D collider = genLevel.platformObjects[i].GetComponent<Collider2D>();
                if (collider != null)
                {
                    if (feetCollider.IsTouching(collider))
                    {
						if (isInvincible == true && resettingInvincible == false)
						{
							StartCoroutine(TurnOffInvincible(1f));
						}

						if (fallingFromJump == true)
                        {
                            fallingFromJump = false;
                            if (playAnim != null)
                            {
                                StopCoroutine(playAnim);
                                spriteAnim.ForceStopCBChildAnim();
                                playAnim = null;
                            }
                            isJumping = false;
							PlayLandingSound();
						}
                        canDoubleJump = false;
                        return true;
                    }
                }
            }
            return false;
		}

		/// <summary>
		/// Downward velocity is zeroed first so a mid-air jump gets full lift. The impulse of mass
		/// * jumpStrength adds jumpStrength to velocity, and the result is capped at jumpStrength.
		/// For example, vy -30 becomes 0 and then 120, while vy 50 becomes 170 and is capped at
		/// 120.
		/// </summary>
		private void AddJumpForce()
		{
			Vector2 velocity = rigidbody2D.velocity;
			if (velocity.y < 0f)
			{
				velocity.y = 0f;
			}
			rigidbody2D.velocity = velocity;

			rigidbody2D.AddForce(rigidbody2D.mass * Vector2.up * jumpStrength, ForceMode2D.Impulse);

			float jumpMaxSpeed = jumpStrength;

			velocity = rigidbody2D.velocity;
			if (velocity.y > jumpMaxSpeed)
			{
				velocity.y = jumpMaxSpeed;
			}
			rigidbody2D.velocity = velocity;

			isFalling = true;
		}

		/// <summary>
		/// Mouse position is measured from the bottom, so clicks in the top tenth of the screen do
		/// not count as a jump. Nothing counts while dying.
		/// </summary>
		private bool JumpInput()
		{
			if (isDying == true)
			{
				return false;
			}

			if (Input.GetKeyDown(KeyCode.Space))
			{
				return true;
			}

			if (Input.GetMouseButtonDown(0))
			{
				if (Input.mousePosition.y < Screen.height * 0.9f)
				{
					return true;
				}
			}

			return false;
		}

		private IEnumerator EnableDoubleJump(float _time)
		{
			yield return new WaitForSeconds(_time);

			canDoubleJump = true;
		}

		/// <summary>
		/// The collider is a trigger while rising so the body passes up through platforms, and it
		/// turns solid again once vertical velocity goes negative. CanJump runs first every frame,
		/// so its landing side effects happen even with no input. A ground jump arms a double jump
		/// after 0.2 seconds, and a double jump uses it up.
		/// </summary>
		private void ProcessJumping()
		{
			if (collider2D.isTrigger)
			{
				if (rigidbody2D.velocity.y < 0f)
				{
					collider2D.isTrigger = false;
				}
			}

			if (CanJump() || canDoubleJump)
			{
				if (JumpInput())
				{
					isJumping = true;

					if (canDoubleJump)
					{
						canDoubleJump = false;
					}
					else
					{
						StartCoroutine(EnableDoubleJump(0.2f));
					}

					SoundManager.Instance.PlaySFX(jumpSound, 1f, Random.Range(0.98f, 1.05f));

					collider2D.isTrigger = true;

					if (playAnim != null)
					{
						StopCoroutine(playAnim);
						spriteAnim.ForceStopCBChildAnim();
						playAnim = null;
					}
					// The jump animation ends by calling SetFallingSprite. It is started before
					// the force is applied.
					playAnim = StartCoroutine(spriteAnim.PlayAnim(jumpSprites, () => SetFallingSprite(), 60f));
					AddJumpForce();
				}
			}
		}

		/// <summary>
		/// Types 1 and 2 add score through GameManager and play different pickup sounds, type 3
		/// adds lives, and any other type is ignored.
		/// </summary>
		private void ProcessPickup(int _pickupType, int _pickupValue)
		{
			switch (_pickupType)
			{
				case 1:
					GameManager.Instance.AddScore(_pickupType, _pickupValue, 0.4f);
					SoundManager.Instance.PlaySFX(pickupSound, 0.35f, 1f, 0f, true);
					break;
				case 2:
					GameManager.Instance.AddScore(_pickupType, _pickupValue, 0.4f);
					SoundManager.Instance.PlaySFXReverb(pickupSound, 0.45f, 0.9f);
					break;
				case 3:	// Extra life
					GameManager.Instance.AddLives(_pickupValue);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Collectables touching the body are moved to the first sibling slot, which draws them
		/// behind their siblings. They are then animated toward the score icon at scale 0.6 for
		/// type 1, 0.55 for type 2 and 1 otherwise, scored, and removed from the list. Any obstacle
		/// contact starts KillPlayer.
		/// </summary>
		private void ProcessCollision()
		{
			if (isDying == true)
			{
				return;
			}

			for (int i = 0; i < genLevel.collectableObjects.Count; i++)
			{
				Collider2D collider = genLevel.collectableObjects[i].GetComponent<Collider2D>();
				if (collider != null)
				{
					if (rigidbody2D.IsTouching(collider))
					{
						Vector3 popupScreenPos = manager.scoreIcon.position;
						Vector3 popupScale = Vector3.one;
						if (genLevel.collectableObjects[i].GetComponent<Collectable>().pickupType == 1)
						{
							popupScale = Vector3.one * 0.6f;
						}
						if (genLevel.collectableObjects[i].GetComponent<Collectable>().pickupType == 2)
						{
							popupScale = Vector3.one * 0.55f;
						}

						genLevel.collectableObjects[i].transform.SetAsFirstSibling();
						Collectable foundObject = genLevel.collectableObjects[i].GetComponent<Collectable>();
						foundObject.StopIdleAnim(0);
						foundObject.StartAnim(popupScreenPos, popupScale);

						int pickupType = foundObject.pickupType;
						int pickupValue = foundObject.value;

						ProcessPickup(pickupType, pickupValue);

						genLevel.collectableObjects.RemoveAt(i);
					}
				}
			}

			for (int i = 0; i < genLevel.obstacleObjects.Count; i++)
			{
				Collider2D collider = genLevel.obstacleObjects[i].GetComponent<Collider2D>();
				if (collider != null)
				{
					if (rigidbody2D.IsTouching(collider))
					{
						StartCoroutine(KillPlayer());
					}
				}
			}

			// Lives go to 0 before KillPlayer decrements them to -1. That still meets lives <= 0,
			// so leaving these bounds ends the run. The left bound is skipped while invincible;
			// the bottom bound is not.
			if (rectTransform.localPosition.x < Screen.width * -0.55f)
			{
				Debug.LogWarning("KILL LEFT");
				GameManager.Instance.lives = 0;	// Hack to skip losing a life on kill bounds.
				StartCoroutine(KillPlayer());
			}

			if (rectTransform.localPosition.y < -Screen.height)
			{
				Debug.LogWarning("KILL BOTTOM");
				isInvincible = false;
				GameManager.Instance.lives = 0; // Hack to skip losing a life on kill bounds.
				StartCoroutine(KillPlayer());
			}
		}

		/// <summary>
		/// Disables the bob and move components on every obstacle so the scene stops after death.
		/// </summary>
		private void StopAllObstacleMovement()
		{
			for (int i = 0; i < genLevel.obstacleObjects.Count; i++)
			{
				BobUIElement bob = genLevel.obstacleObjects[i].GetComponent<BobUIElement>();
				if (bob != null)
				{
					bob.enabled = false;
				}
				MoveObject move = genLevel.obstacleObjects[i].GetComponent<MoveObject>();
				if (move != null)
				{
					move.enabled = false;
				}
			}
		}

		/// <summary>
		/// Does nothing while invincible or forced invincible. Otherwise it takes a life, shows the
		/// pain pose, bounces the body up, arms a double jump and turns the collider off. At zero
		/// lives or fewer, it spins the body and waits 1 second, then freezes obstacles and starts
		/// GameManager's game over. Otherwise it sets half alpha and invincibility and restores the
		/// collider after 0.5 seconds; invincibility lasts until the fade after the next landing.
		/// </summary>
		private IEnumerator KillPlayer()
		{
			if (isInvincible == true || debugForceInvincible == true)
			{
				yield break;
			}

			SoundManager.Instance.PlaySFX(damageSound);
			GameManager.Instance.lives--;
			if (GameManager.Instance.lives <= 0)
			{
				isDying = true;
			}

			SetPainSprite();
			AddJumpForce();

			StartCoroutine(EnableDoubleJump(0.2f));

			GetComponent<Collider2D>().enabled = false;

			if (isDying == true)
			{
				if (playAnim != null)
				{
					StopCoroutine(playAnim);
					spriteAnim.ForceStopCBChildAnim();
					playAnim = null;
				}
				rigidbody2D.freezeRotation = false;
				rigidbody2D.AddTorque(4f, ForceMode2D.Impulse);
				SoundManager.Instance.PlaySFX(damageSound, 1f, 0.85f);
				SoundManager.Instance.PlaySFX(diedSound);

				yield return new WaitForSeconds(1f);

				StopAllObstacleMovement();

				isInit = false;
				StartCoroutine(GameManager.Instance.GameOver());
			}
			else
			{
				isInvincible = true;

				Color newCol = image.color;
				newCol.a = 0.5f;
				image.color = newCol;

				yield return new WaitForSeconds(0.5f);

				GetComponent<Collider2D>().enabled = true;
			}
		}

		/// <summary>
		/// A dying player is never blocked. The ray starts 1 unit past pos.x + xOffset and points
		/// right, and any hit without IgnoreRunCast counts as a wall.
		/// </summary>
		private bool CanRun(Vector2 pos, float xOffset)
		{
			if (isDying == true)
			{
				return true;
			}

			pos.x += xOffset + 1f;

			RaycastHit2D raycast = Physics2D.Raycast(pos, Vector2.right, rayDist);
			if (raycast.collider != null && raycast.collider.GetComponent<IgnoreRunCast>() == null)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// When the way ahead is blocked, the player is pushed left by moveSpeed * timeScale for
		/// the frame. Otherwise x moves toward the target by catchUpSpeed percent of the gap. For
		/// example, at target -326.4 and x -526.4 the gap is 200, so x moves by 2. Within 0.1 of
		/// the target both branches apply and cancel out.
		/// </summary>
		private void ProcessCatchUp()
		{
			if (manager.started == false)
			{
				return;
			}

			if (rigidbody2D.simulated == true)
			{
				if (!CanRun(rectTransform.position, rectTransform.rect.width * 0.1f))
				{
					Vector3 pos1 = rectTransform.localPosition;
					pos1.x -= genLevel.moveSpeed * Time.timeScale;
					rectTransform.localPosition = pos1;

					return;
				}
			}

			// Correction if the character is stuck at the left of the screen:
			Vector3 pos2 = rectTransform.localPosition;
			float screenXPos = Screen.width * (catchUpXPos / 100f - 0.5f);
			float offset = Mathf.Abs(pos2.x - screenXPos);
			if (pos2.x < screenXPos + 0.1f)
			{
				pos2.x += catchUpSpeed * offset / 100f;
			}
			if (pos2.x > screenXPos - 0.1f)
			{
				pos2.x -= catchUpSpeed * offset / 100f;
			}
			rectTransform.localPosition = pos2;
		}

		/// <summary>
		/// Places the highlight 32 units above the player and shows it only while a double jump is
		/// available.
		/// </summary>
		private void ProcessDoubleJumpHighlight()
		{
			Vector3 pos = rectTransform.localPosition;
			pos.y += 32f;

			doubleJumpHighlightObj.GetComponent<RectTransform>().localPosition = pos;
			doubleJumpHighlightObj.SetActive(canDoubleJump);
		}


		/// <summary>
		/// Draws the same ray CanRun casts, from the same start offset.
		/// </summary>
		private void DrawDebugRay()
		{
			Vector3 pos = rectTransform.position;
			pos.x += rectTransform.rect.width * 0.1f + 1;

			Debug.DrawRay(pos, Vector3.right * rayDist, Color.red);
		}

		/// <summary>
		/// Plays at most once per landingSoundInterval, using the timer that Update advances.
		/// </summary>
		private void PlayLandingSound()
		{
			if (landingSoundTimer > landingSoundInterval)
			{
				SoundManager.Instance.PlaySFX(landingSound, 0.5f, Random.Range(0.94f, 1.04f));
				landingSoundTimer = 0f;
			}
		}

		/// <summary>
		/// Nothing runs before the game starts, not even the debug keys.
		/// </summary>
		private void Update()
		{
			if (manager.started == false)
			{
				return;
			}

			if (landingSoundTimer <= landingSoundInterval)
			{
				landingSoundTimer += Time.deltaTime;
			}

			// A fall starts below -0.01 and ends at -0.1 or above, so small jitter does not toggle
			// it. Walking off an edge without jumping arms a double jump after 0.01 seconds.
			if (isFalling == false)
			{
				if (rigidbody2D.velocity.y < -0.01f)
				{
					isFalling = true;
					SoundManager.Instance.StopSound(runningSound);

					if (isJumping == false)
                    {
                        StartCoroutine(EnableDoubleJump(0.01f));
                    }
				}
			}
			else
			{
				// On landing, if the last jump frame is still showing, the landing animation plays
				// and then hands over to the run cycle.
				if (rigidbody2D.velocity.y >= -0.1f)
				{
					isFalling = false;

					if (CanJump())
					{
						PlayLandingSound();
					}
					if (image.sprite == jumpSprites[jumpSprites.Count - 1])
					{
						if (playAnim != null)
						{
							StopCoroutine(playAnim);
							spriteAnim.ForceStopCBChildAnim();
							playAnim = null;
						}
						playAnim = StartCoroutine(spriteAnim.PlayAnim(landingSprites, () => StartRunSprite(), 60f));
					}
				}
				else
				{
					// While still falling, any other animation, including the pain pose, is
					// replaced by the last jump frame.
					if (image.sprite != jumpSprites[jumpSprites.Count - 1])
					{
						if (playAnim != null)
						{
							StopCoroutine(playAnim);
							spriteAnim.ForceStopCBChildAnim();
							playAnim = null;
						}
						image.sprite = jumpSprites[jumpSprites.Count - 1];
					}
				}
			}

			// While paused, simulation is turned off and the rest of the frame is skipped. When
			// not paused, simulation follows the forceSimOff debug toggle.
			if (genLevel.manager.paused == true)
			{
				if (rigidbody2D.simulated == true)
				{
					rigidbody2D.simulated = false;
				}
				return;
			}			
			else
			{
				if (forceSimOff == true)
                {
					if (rigidbody2D.simulated == true)
					{
						rigidbody2D.simulated = false;
					}
				}
				else
                {
					if (rigidbody2D.simulated == false)
					{
						rigidbody2D.simulated = true;
					}
				}
			}

			if (isInit)
			{
				ProcessJumping();
				ProcessCollision();
				ProcessCatchUp();
			}

			DebugOptions();
			
			DrawDebugRay();
		}

		/// <summary>
		/// Covers the damage, jump, landing and pickup clips only.
		/// </summary>
		public void ToggleAudio(bool paused)
        {
			SoundManager.Instance.PauseSound(damageSound, paused);
			SoundManager.Instance.PauseSound(jumpSound, paused);
			SoundManager.Instance.PauseSound(landingSound, paused);
			SoundManager.Instance.PauseSound(pickupSound, paused);
		}

		/// <summary>
		/// D runs KillPlayer and F toggles forceSimOff, which freezes the body's physics.
		/// </summary>
		void DebugOptions()
        {
			if (Input.GetKeyDown(KeyCode.D))
				StartCoroutine(KillPlayer());
			if (Input.GetKeyDown(KeyCode.F))
				forceSimOff = !forceSimOff;
        }

	}
}
