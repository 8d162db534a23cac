/*
 * Drives the player character of a vertical jumping game. Each frame it reads input, pushes a
 * Rigidbody2D with impulses, clamps and wraps horizontal motion, and picks a sprite from the state
 * enum. Collisions decide bounces off springs, platforms and enemies, while trigger contacts
 * attach a rocket or shield pickup. Pickup countdowns run in Update and rocket thrust runs in
 * FixedUpdate. Both are gated by the game manager's paused and started flags. Each place that
 * starts the turn coroutine first stops the one held in playerAnimationCo, and ResetPlayer returns
 * the fields to their starting values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DoodleJumpPlayer : MonoBehaviour {
	/// <summary>
	/// Left and Right both show the side sprite; which way it faces comes from localScale.x, which
	/// MovePlayerRound sets. DuringTurn and Forward are the in-between frames of a turn.
	/// </summary>
	public enum PlayerState { Left, Right, DuringTurn, Forward, Dead };

	/// <summary>
	/// Shared controller: its paused and started flags gate the per-frame work, and it supplies
	/// movement forces, pooled bullets, sounds, particles and platform resets.
	/// </summary>
	public DoodleJumpGame gameManager;

	public Sprite sideSpirte;
	public Sprite forwardSprite;
	public Sprite inbetweenSprite;
	public Sprite deadSprite;

	/// <summary>
	/// When true, shooting, platform bounces and enemy checks are skipped; IsDead and SetDeath read
	/// and write it.
	/// </summary>
	public bool dead;
	/// <summary>
	/// True only while rocket thrust is active; it also blocks shooting, bounces and enemy checks.
	/// </summary>
	public bool rocketApplied;
	public bool shieldApplied;

	/// <summary>
	/// Cached once in Start from the RectTransform. The height places bullets at the top edge and
	/// decides whether a contact lies below the player's top.
	/// </summary>
	private float playerSpriteWidth;
	private float playerSpriteHeight;

	private PlayerState state = PlayerState.Right;

	/// <summary>
	/// Seconds left on each pickup, counted down by Time.smoothDeltaTime only while the matching
	/// Triggered flag is set. The last frame can leave them slightly below zero.
	/// </summary>
	private float rocketTimer;
	private float shieldTimer;

	/// <summary>
	/// Set by the first touch shot; while it is true, MobileShootCheck fires no further bullets.
	/// </summary>
	private bool detectTouch;
	private bool rocketTimerTriggered;
	private bool shieldTimerTriggered;

	/// <summary>
	/// Pickup transforms taken over in OnTriggerEnter2D. A non-null value means a pickup is still
	/// attached, which blocks taking another one.
	/// </summary>
	private Transform rocket;
	private Transform shield;

	/// <summary>
	/// Handle to the running MovePlayerRound, kept so it can be stopped before a new turn, on
	/// pickup, on death or on reset.
	/// </summary>
	private Coroutine playerAnimationCo;

	// Use this for initialization
	void Start () {
		this.playerSpriteWidth = this.GetComponent<RectTransform> ().rect.width;
		this.playerSpriteHeight = this.GetComponent<RectTransform> ().rect.height;
	}
	
	/// <summary>
	/// Restores the starting state: destroys any attached pickups, faces right with unflipped
	/// scale, and stops the turn animation. It also re-enables the collider that death and rocket
	/// flight turn off, and zeroes velocity and timers.
	/// </summary>
	public void ResetPlayer() {
		this.dead = false;
		this.rocketApplied = false;
		this.shieldApplied = false;

		if (this.rocket != null) {
			GameObject.Destroy (this.rocket.gameObject);
		}
		this.rocket = null;

		if (this.shield != null) {
			GameObject.Destroy (this.shield.gameObject);
		}
		this.shield = null;

		this.state = PlayerState.Right;
		// Vector3.one undoes the negative x scale that a turn may have left, so Right is drawn
		// facing right again.
		this.transform.localScale = Vector3.one;

		if (this.playerAnimationCo != null) {
			StopCoroutine (this.playerAnimationCo);
			this.playerAnimationCo = null;
		}

		this.transform.GetComponent<BoxCollider2D> ().enabled = true;

		this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (0.0f, 0.0f);

		this.rocketTimer = 0.0f;
		this.shieldTimer = 0.0f;

		this.rocketTimerTriggered = false;
		this.shieldTimerTriggered = false;
	}

	// Update is called once per frame
	void Update () {
		// While paused, everything here is skipped, so pickup timers freeze as well.
		if (!this.gameManager.paused) {
			
			if (this.gameManager.started) {
				this.DesktopShootCheck ();
			}

			if (this.rocketTimerTriggered) {
				if (this.rocketTimer > 0.0f) {
					this.rocketTimer -= Time.smoothDeltaTime;
				}
				else {
					// The timer has run out, so the rocket is detached. It is given a one-second
					// destroy-after-wait component, made dynamic with gravity and torque so it
					// tumbles away, and the reference is cleared so a new pickup can be taken.
					this.rocketTimerTriggered = false;
					this.rocket.Find ("Flame").gameObject.SetActive (false);
					this.gameManager.StopRocketFightSound ();
					this.rocketApplied = false;
					DoodleJumpDestroyAfterWait destroyAfterWait = this.rocket.gameObject.AddComponent<DoodleJumpDestroyAfterWait> ();
					destroyAfterWait.waitTime = 1.0f;
					this.rocket.GetComponent<Rigidbody2D> ().isKinematic = false;
					this.rocket.GetComponent<Rigidbody2D> ().gravityScale = 12.5f;
					this.rocket.GetComponent<Rigidbody2D> ().AddTorque (350.0f, ForceMode2D.Force);
					this.rocket = null;
					// Switches straight to Left without the turn coroutine and leaves localScale
					// unchanged.
					this.state = PlayerState.Left;
					// The collider was switched off at rocket pickup, so the player can land on
					// platforms again from here on.
					this.transform.GetComponent<BoxCollider2D> ().enabled = true;
				}
			}

			if (this.shieldTimerTriggered) {
				if (this.shieldTimer > 0.0f) {
					this.shieldTimer -= Time.smoothDeltaTime;
				}
				else {
					this.shieldTimerTriggered = false;
					this.shieldApplied = false;
					// The shield was scaled to 2 at pickup, so at speed 2 it shrinks to zero in
					// about one second of unpaused time.
					StartCoroutine (this.ShieldDisappear (2.0f));
				}
			}

			/* Limits the max horizontal velocity of the player. Dir works. */
			if (this.transform.GetComponent<Rigidbody2D> ().velocity.x > 0.0f) {
				// Clamps keep the sign of the velocity, so it is never flipped: for example, 200
				// becomes 175 and -90 stays -90.
				this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (Mathf.Clamp (this.transform.GetComponent<Rigidbody2D> ().velocity.x, 0.0f, 175.0f), this.transform.GetComponent<Rigidbody2D> ().velocity.y);
			} 
			else {
				this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (Mathf.Clamp (this.transform.GetComponent<Rigidbody2D> ().velocity.x, -175.0f, 0.0f), this.transform.GetComponent<Rigidbody2D> ().velocity.y);
			}

			// Screen wrap: past ±645 and still moving outward, x is mirrored, e.g. 650 becomes
			// -650. The velocity test stops it from bouncing straight back, because after the
			// mirror the velocity points inward.
			if ((this.transform.localPosition.x > 645.0f && this.GetComponent<Rigidbody2D> ().velocity.x > 0.0f) || (this.transform.localPosition.x < -645.0f && this.GetComponent<Rigidbody2D> ().velocity.x < 0.0f)) {
				this.transform.localPosition = new Vector3 (-this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
			}

			switch (this.state)
			{
			case PlayerState.Left:
				this.GetComponent<Image>().sprite = this.sideSpirte;
				break;
			case PlayerState.Right:
				this.GetComponent<Image>().sprite = this.sideSpirte;
				break;
			case PlayerState.DuringTurn:
				this.GetComponent<Image>().sprite = this.inbetweenSprite;
				break;
			case PlayerState.Forward:
				this.GetComponent<Image>().sprite = this.forwardSprite;
				break;
			case PlayerState.Dead:
				this.GetComponent<Image>().sprite = this.deadSprite;
				break;
			}

			// The rocket follows 5 units below the player and is drawn just behind it, one sibling
			// index lower. Upward speed is capped because FixedUpdate keeps adding thrust.
			if (this.rocketApplied && this.rocket != null) {
				this.rocket.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y - 5.0f, this.transform.localPosition.z);
				this.rocket.SetSiblingIndex (this.transform.GetSiblingIndex () - 1);

				if (this.transform.GetComponent<Rigidbody2D> ().velocity.y > DoodleJumpGame.MAX_SPEED_WITH_ROCKET) {
					this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (this.transform.GetComponent<Rigidbody2D> ().velocity.x, DoodleJumpGame.MAX_SPEED_WITH_ROCKET);
				}

				Debug.Log ((DoodleJumpGame.ROCKET_USAGE_TIME - this.rocketTimer) / DoodleJumpGame.ROCKET_USAGE_TIME);
			}

			// This runs even after shieldApplied is cleared, so the shrinking shield keeps
			// tracking the player and is drawn in front of it until it is destroyed.
			if (this.shield != null) {
				this.shield.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y - 5.0f, this.transform.localPosition.z);
				this.shield.SetSiblingIndex (this.transform.GetSiblingIndex () + 1);
			}
		}
	}

	/// <summary>
	/// Forces are applied at the physics rate: keyboard impulses, rocket thrust, and a downward
	/// brake near the end of the rocket.
	/// </summary>
	void FixedUpdate() {
		if (!this.gameManager.paused) {
			
			if (this.gameManager.started) {
				this.DesktopMovementCheck ();
			}

			// In the final 0.02 s of rocket time, or below zero before Update releases it, a
			// downward force slows the climb before the rocket drops away.
			if (this.rocketTimerTriggered && this.rocketTimer < 0.02f) {
				this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * -DoodleJumpGame.ROCKET_FINISH_FORCE, ForceMode2D.Force);
			}

			if (this.rocketApplied && this.rocket != null) {
				this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * DoodleJumpGame.ROCKET_FORCE, ForceMode2D.Force);
			}
		}
	}

	/*
		Inputs: A, LEFT and D, RIGHT keys for mobility.
	*/
	private void DesktopMovementCheck() {
		// Both directions can fire in the same step if both keys are held. The debug display then
		// shows only the rightward force.
		if (this.state != PlayerState.Dead) {
			Vector2 appliedMovementForce = Vector2.zero;

			if (Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftArrow)) {
				/* Adding resistance to the current movement speed / velocity and applying new movement force. */
				if (this.transform.GetComponent<Rigidbody2D> ().velocity.x > 0.0f) {
					// Pressing left while moving right first divides the speed by 1.6, e.g. 80
					// becomes 50.
					this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (this.transform.GetComponent<Rigidbody2D> ().velocity.x / 1.6f, this.transform.GetComponent<Rigidbody2D> ().velocity.y);
				}
				// If the player is still moving right, the impulse is boosted by 1 + 0.03·|vx|,
				// which is read after the division: with vx = 50 the factor is 2.5, so reversing
				// is faster than starting from rest.
				appliedMovementForce = Vector2.left * this.gameManager.GetSideMovementForceDesktop () * (this.transform.GetComponent<Rigidbody2D> ().velocity.x > 0.0f ? (1.0f + 0.03f * Mathf.Abs(this.transform.GetComponent<Rigidbody2D>().velocity.x)) : 1.0f);
				this.transform.GetComponent<Rigidbody2D> ().AddForce (appliedMovementForce, ForceMode2D.Impulse);

				// Moving side by side, so, if the character didn't turned to the left, then we turn it
				if(this.state == PlayerState.Right)
				{
					if (this.playerAnimationCo != null) {
						StopCoroutine (this.playerAnimationCo);
						this.playerAnimationCo = null;
					}
					// Passes the current Right state, so the coroutine ends in Left. During a turn
					// the state is DuringTurn or Forward, so holding the key doesn't restart it.
					this.playerAnimationCo = StartCoroutine (this.MovePlayerRound (state, 0.1f));
				}
			}
			if (Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightArrow)) {
				/* Adding resistance to the current movement speed / velocity and applying new movement force. */
				if (this.transform.GetComponent<Rigidbody2D> ().velocity.x < 0.0f) {
					this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (this.transform.GetComponent<Rigidbody2D> ().velocity.x / 1.6f, this.transform.GetComponent<Rigidbody2D> ().velocity.y);
				}
				appliedMovementForce = Vector2.right * this.gameManager.GetSideMovementForceDesktop () * (this.transform.GetComponent<Rigidbody2D> ().velocity.x < 0.0f ? (1.0f + 0.03f * Mathf.Abs(this.transform.GetComponent<Rigidbody2D>().velocity.x)) : 1.0f);
				this.transform.GetComponent<Rigidbody2D> ().AddForce (appliedMovementForce, ForceMode2D.Impulse);

				// Moving side by side, so, if the character didn't turned to the right, then we turn it
				if(this.state == PlayerState.Left)
				{
					if (this.playerAnimationCo != null) {
						StopCoroutine (this.playerAnimationCo);
						this.playerAnimationCo = null;
					}
					this.playerAnimationCo = StartCoroutine (this.MovePlayerRound (state, 0.1f));
				}
			}

			if (MCP.isDebug) {
				this.gameManager.debugSystem.SetPlayerVelocityText (this.GetComponent<Rigidbody2D> ().velocity);
				this.gameManager.debugSystem.SetMovementForceAppliedText (appliedMovementForce);
			}
		}
	}

	/*
		Inputs: Accelerometer tilt for mobility.
	*/
	private void MobileMovementCheck() {
		// Two tilt schemes, chosen by GetMobileMovementLogicType. Type 0 adds impulses scaled by
		// the clamped tilt, with a 2.75 brake and a 0.06·|vx| reversal boost. Type 1 sets
		// horizontal velocity directly to tilt × force. Tilt inside the dead zone leaves velocity
		// untouched.
		if (SystemInfo.supportsAccelerometer && this.state != PlayerState.Dead) {
			if (this.gameManager.GetMobileMovementLogicType () == 0) {
				float tilt = Input.acceleration.x;
				
				/* Constraining the max tilt. */
				if (tilt > 0.165f) {
					tilt = 0.165f;
				}
				else if (tilt < -0.165f) {
					tilt = -0.165f;
				}

				if (MCP.isDebug) {
					this.gameManager.debugSystem.SetTiltText (tilt);
				}

				Vector2 appliedMovementForce = Vector2.zero;

				if (tilt < -this.gameManager.GetAccelerometerDeadZone()) {
					/* Adding resistance to the current movement speed / velocity and applying new movement force. */
					if (this.transform.GetComponent<Rigidbody2D> ().velocity.x > 0.0f) {
						this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (this.transform.GetComponent<Rigidbody2D> ().velocity.x / 2.75f, this.transform.GetComponent<Rigidbody2D> ().velocity.y);
					}
					// For example, tilt -0.1 while moving right at vx = 10 after braking gives
					// force × 0.1 × 1.6 to the left.
					appliedMovementForce = Vector2.left * this.gameManager.GetSideMovementForceMobile () * Mathf.Abs(tilt) * (this.transform.GetComponent<Rigidbody2D> ().velocity.x > 0.0f ? (1.0f + 0.06f * Mathf.Abs(this.transform.GetComponent<Rigidbody2D>().velocity.x)) : 1.0f);
					this.transform.GetComponent<Rigidbody2D> ().AddForce (appliedMovementForce, ForceMode2D.Impulse);

					// Moving side by side, so, if the character didn't turned to the left, then we turn it
					if(this.state == PlayerState.Right)
					{
						if (this.playerAnimationCo != null) {
							StopCoroutine (this.playerAnimationCo);
							this.playerAnimationCo = null;
						}
						this.playerAnimationCo = StartCoroutine (this.MovePlayerRound (state, 0.1f));
					}
				} 
				else if (tilt > this.gameManager.GetAccelerometerDeadZone()) {
					/* Adding resistance to the current movement speed / velocity and applying new movement force. */
					if (this.transform.GetComponent<Rigidbody2D> ().velocity.x < 0.0f) {
						this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (this.transform.GetComponent<Rigidbody2D> ().velocity.x / 2.75f, this.transform.GetComponent<Rigidbody2D> ().velocity.y);
					}
					appliedMovementForce = Vector2.right * this.gameManager.GetSideMovementForceMobile () * Mathf.Abs(tilt) * (this.transform.GetComponent<Rigidbody2D> ().velocity.x < 0.0f ? (1.0f + 0.06f * Mathf.Abs(this.transform.GetComponent<Rigidbody2D>().velocity.x)) : 1.0f);
					this.transform.GetComponent<Rigidbody2D> ().AddForce (appliedMovementForce, ForceMode2D.Impulse);

					// Moving side by side, so, if the character didn't turned to the right, then we turn it
					if(this.state == PlayerState.Left)
					{
						if (this.playerAnimationCo != null) {
							StopCoroutine (this.playerAnimationCo);
							this.playerAnimationCo = null;
						}
						this.playerAnimationCo = StartCoroutine (this.MovePlayerRound (state, 0.1f));
					}
				}

				if (MCP.isDebug) {
					this.gameManager.debugSystem.SetPlayerVelocityText (this.GetComponent<Rigidbody2D> ().velocity);
					this.gameManager.debugSystem.SetMovementForceAppliedText (appliedMovementForce);
				}
			} 
			else if (this.gameManager.GetMobileMovementLogicType () == 1) {
				float tilt = Input.acceleration.x;

				/* Constraining the max tilt. */
				if (tilt > DoodleJumpGame.CLAMPED_TILT_X_VALUE) {
					tilt = DoodleJumpGame.CLAMPED_TILT_X_VALUE;
				} else if (tilt < -DoodleJumpGame.CLAMPED_TILT_X_VALUE) {
					tilt = -DoodleJumpGame.CLAMPED_TILT_X_VALUE;
				}

				if (MCP.isDebug) {
					this.gameManager.debugSystem.SetTiltText (tilt);
				}

				// Because velocity is replaced rather than added to, any tilt past the dead zone
				// gives an instant speed proportional to the tilt, with no momentum carried over.
				if (tilt < -this.gameManager.GetAccelerometerDeadZone()) {
					/* Multiplying the tilt by the movement force to set the horizontal velocity directly. */
					this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (tilt * this.gameManager.GetSideMovementForceMobile(), this.GetComponent<Rigidbody2D>().velocity.y);

					// Moving side by side, so, if the character didn't turned to the left, then we turn it
					if(this.state == PlayerState.Right)
					{
						if (this.playerAnimationCo != null) {
							StopCoroutine (this.playerAnimationCo);
							this.playerAnimationCo = null;
						}
						this.playerAnimationCo = StartCoroutine (this.MovePlayerRound (state, 0.1f));
					}
				} 
				else if (tilt > this.gameManager.GetAccelerometerDeadZone()) {
					/* Multiplying the tilt by the movement force to set the horizontal velocity directly. */
					this.transform.GetComponent<Rigidbody2D> ().velocity = new Vector2 (tilt * this.gameManager.GetSideMovementForceMobile(), this.GetComponent<Rigidbody2D>().velocity.y);

					// Moving side by side, so, if the character didn't turned to the right, then we turn it
					if(this.state == PlayerState.Left)
					{
						if (this.playerAnimationCo != null) {
							StopCoroutine (this.playerAnimationCo);
							this.playerAnimationCo = null;
						}
						this.playerAnimationCo = StartCoroutine (this.MovePlayerRound (state, 0.1f));
					}
				}

				if (MCP.isDebug) {
					this.gameManager.debugSystem.SetPlayerVelocityText (this.GetComponent<Rigidbody2D> ().velocity);
				}
			}
		}
	}

	/* Co-routine to make the player character move around [left --> front --> right]. */
	private IEnumerator MovePlayerRound(PlayerState previousTurnState, float wait) {
		// Makes the character take the turn position.
		this.state = PlayerState.DuringTurn;
		// Each of the three stages waits `wait` seconds, so with 0.1 a full turn takes 0.3 s.
		yield return new WaitForSeconds (wait);

		// Makes the character take the frontal position.
		this.state = PlayerState.Forward;
		yield return new WaitForSeconds (wait);
		// The flip happens while the forward sprite is shown. Coming from Left gives scale 1, and
		// any other state gives -1.
		this.transform.localScale = new Vector3 ((previousTurnState == PlayerState.Left ? 1 : -1), 1, 1);

		// Makes the character take the turn position.
		this.state = PlayerState.DuringTurn;
		yield return new WaitForSeconds (wait);

		// Makes the character take the opposite of the previous position in terms of turn.
		if (previousTurnState == PlayerState.Left) {
			this.state = PlayerState.Right;
		} else {
			this.state = PlayerState.Left;
		}
	}

	/*
		Input: Mouse Left Button or Spacebar Key.
	*/
	private void DesktopShootCheck() {
		// Clicks within 64 px of the top-left or top-right corner don't shoot; mouse y starts at
		// the bottom, so y > height - 64 is the top strip. Space always shoots, unless the player
		// is dead or on a rocket.
		bool shouldShoot = false;

		if (Input.GetMouseButtonDown (0)) {
			Vector2 mousePosition = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			if ((mousePosition.x < 64 && mousePosition.y > Screen.height - 64) || (mousePosition.x > Screen.width - 64 && mousePosition.y > Screen.height - 64)) {
				shouldShoot = false;
			} else {
				shouldShoot = true;
			}
		}

		if (Input.GetKeyDown (KeyCode.Space) || shouldShoot) {
			if (!this.dead && !this.rocketApplied) {
				this.ShootBulletInDirection (Vector2.up);
			}
		}
	}

	/*
		Input: Touchscreen input. If pressed on the screen, will shoot the bullet upwards.
	*/
	private void MobileShootCheck() {
		// Only the first touch is read, with the same corner exclusion as the mouse.
		bool shouldShoot = false;

		if (Input.touchCount > 0) {
			Vector2 mousePosition = Input.touches[0].position;
			if ((mousePosition.x < 64 && mousePosition.y > Screen.height - 64) || (mousePosition.x > Screen.width - 64 && mousePosition.y > Screen.height - 64)) {
				shouldShoot = false;
			} else {
				shouldShoot = true;
			}
		}

		if (shouldShoot && !this.dead && !this.rocketApplied && !this.detectTouch) {
			this.detectTouch = true;
			this.ShootBulletInDirection (Vector2.up);
		}
	}

	/// <summary>
	/// The bullet comes from the manager's pool; if none is returned, nothing is fired. It is moved
	/// under the player's parent and placed at the top centre, half the sprite height above the
	/// player's position, before Setup and activation.
	/// </summary>
	private void ShootBulletInDirection(Vector2 direction) {
		Debug.LogWarning ("Shoot bullet called");
		Transform bullet = gameManager.GetBulletFromPool ();
		if (bullet != null) {
			this.gameManager.PlayPlayerShootSound ();
			bullet.SetParent (this.transform.parent);
			bullet.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y + (this.playerSpriteHeight / 2.0f), 0);
			bullet.localScale = Vector3.one;
			bullet.name = "Bullet";
			bullet.GetComponent<DoodleJumpBullet> ().Setup (direction, gameManager);
			bullet.gameObject.SetActive (true);
		} else {
			Debug.LogError ("CAN'T SELECT BULLET FROM POOL");
		}
	}

	/*
		Input: Duration of the perk in seconds.
	*/
	private void RocketUsageTrigger(float duration) {
		// Requires this.rocket to be set already, as OnTriggerEnter2D does first; Update later
		// releases the rocket when the timer runs out.
		this.gameManager.PlayRocketFlightSound ();
		this.rocket.Find ("Flame").gameObject.SetActive (true);
		rocketTimerTriggered = true;
		rocketTimer = duration;
	}

	/// <summary>
	/// Arms the shield countdown; when it ends, Update clears shieldApplied and starts
	/// ShieldDisappear.
	/// </summary>
	private void ShieldUsageTrigger(float duration) {
		this.gameManager.PlayShieldSound ();
		shieldTimerTriggered = true;
		shieldTimer = duration;
	}
		
	/// <summary>
	/// Update's follow step doesn't run while paused; this repeats only the positioning of the
	/// rocket 5 units below the player.
	/// </summary>
	public void RocketCorrectionForPause() {
		if (this.rocketApplied && this.rocket != null) {
			this.rocket.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y - 5.0f, this.transform.localPosition.z);
		}
	}

	/// <summary>
	/// The enemy check and the landing check are independent, so both can act on one contact.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision) {
		// Only a live enemy counts, and only while the player is alive and not on a rocket.
		if (collision.transform.name.Contains ("Enemy") && !this.dead && !this.rocketApplied && collision.transform.GetComponent<DoodleJumpEnemy> () != null && collision.transform.GetComponent<DoodleJumpEnemy> ().GetHP() > 0) {
			// A stomp bounces the player and kills the enemy. Otherwise death is triggered, and
			// the collider is disabled so the player falls through everything.
			if (collision.transform.GetComponent<DoodleJumpEnemy> ().ShouldApplyJumpOnCollision ()) {
				this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * DoodleJumpGame.JUMP_FORCE, ForceMode2D.Impulse);
				this.gameManager.PlayEnemyJumpDeathSound ();
				collision.transform.GetComponent<DoodleJumpEnemy> ().DieTrigger (true);
			} else {
				this.gameManager.DeathTriggered (1.0f);
				this.transform.GetComponent<BoxCollider2D> ().enabled = false;
				this.gameManager.PlayPlayerEnemyHitSound ();
			}
		}

		// Only the first contact point is tested against the player's top. Together with vy ≤ 0
		// below, this means platforms touched while rising give no bounce.
		if (this.transform.position.y + (this.playerSpriteHeight / 2.0f) > collision.contacts [0].point.y) {
			if (this.transform.GetComponent<Rigidbody2D> ().velocity.y <= 0.0f && !this.dead && !this.rocketApplied) {
				Transform body = collision.transform;

				// Springs match by their own exact name and give JUMP_FORCE × SPRING_MULTIPLIER.
				// The other branches match the parent's name, and checks run in order, so a name
				// with both Broken and Disappear takes the Disappear branch.
				if (body.name == "Spring") {
					this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * DoodleJumpGame.JUMP_FORCE * DoodleJumpGame.SPRING_MULTIPLIER, ForceMode2D.Impulse);
					this.gameManager.PlaySpringSound ();
				} else if (body.parent.name.Contains ("Platform") && !body.parent.name.Contains ("Broken") && !body.parent.name.Contains ("Disappear")) {
					this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * DoodleJumpGame.JUMP_FORCE, ForceMode2D.Impulse);
					this.gameManager.PlayPlatformJumpSound ();
				} else if (body.parent.name.Contains ("Broken") && !body.parent.name.Contains ("Disappear")) {
					// Broken platforms give a particle burst at the platform's position under the
					// same parent, tinted with the platform colour, then are reset. No jump
					// impulse is added here.
					Transform brokenParticle = GameObject.Instantiate (this.gameManager.brokenParticlesPrefab) as Transform;
					brokenParticle.name = "BrokenParticles:" + this.transform.name;
					brokenParticle.SetParent (this.transform.parent);
					brokenParticle.localPosition = body.parent.localPosition;
					brokenParticle.localScale = Vector3.one;

					var main = brokenParticle.GetComponent<ParticleSystem> ().main;
					main.startColor = this.transform.GetComponent<Image> ().color;
					main.startColor = body.parent.GetComponent<Image> ().color;

					this.gameManager.AddParticleEffect (brokenParticle);
					this.gameManager.ResetPlatform (body.parent);
					this.gameManager.PlayBrokenPlatformSound ();
					this.gameManager.PlayPlatformJumpSound ();
				} else if (body.parent.name.Contains ("Disappear")) {
					// Disappearing platforms show the same burst and reset, but also give a normal
					// jump.
					Transform brokenParticle = GameObject.Instantiate (this.gameManager.brokenParticlesPrefab) as Transform;
					brokenParticle.name = "BrokenParticles:" + this.transform.name;
					brokenParticle.SetParent (this.transform.parent);
					brokenParticle.localPosition = body.parent.localPosition;
					brokenParticle.localScale = Vector3.one;

					var main = brokenParticle.GetComponent<ParticleSystem> ().main;
					main.startColor = this.transform.GetComponent<Image> ().color;
					main.startColor = body.parent.GetComponent<Image> ().color;

					this.gameManager.AddParticleEffect (brokenParticle);
					this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * DoodleJumpGame.JUMP_FORCE, ForceMode2D.Impulse);
					this.gameManager.ResetPlatform (body.parent);
					this.gameManager.PlayBrokenPlatformSound ();
					this.gameManager.PlayPlatformJumpSound ();
				}
			}
		}
	}

	/// <summary>
	/// Only one pickup at a time: nothing happens while either is active or still attached,
	/// including a shield that is still shrinking.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collision) {
		if (!this.rocketApplied && !this.shieldApplied && this.rocket == null && this.shield == null) {
			if (collision.transform.name == "Rocket") {
				if (this.playerAnimationCo != null) {
					StopCoroutine (this.playerAnimationCo);
				}

				this.playerAnimationCo = null;
				// Stops any turn and shows the forward sprite for the flight.
				this.state = PlayerState.Forward;
				this.rocketApplied = true;
				this.rocket = collision.transform;
				this.rocket.SetParent (this.transform.parent);
				this.rocket.GetComponent<BoxCollider2D> ().enabled = false;
				// With both colliders off, the player passes through everything while flying. It
				// is placed 10 above here, and the next Update moves it to 5 below.
				this.transform.GetComponent<BoxCollider2D> ().enabled = false;
				this.rocket.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y + 10.0f, this.transform.localPosition.z);
				this.rocket.SetSiblingIndex (this.transform.GetSiblingIndex () - 1);
				this.RocketUsageTrigger (DoodleJumpGame.ROCKET_USAGE_TIME);
			} else if(collision.transform.name == "Shield") {
				this.shieldApplied = true;
				this.shield = collision.transform;
				this.shield.SetParent (this.transform.parent);
				this.shield.GetComponent<BoxCollider2D> ().enabled = false;
				this.shield.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y + 10.0f, this.transform.localPosition.z);
				// Scale 2 is the starting size that ShieldDisappear later shrinks from. The
				// player's own collider stays enabled.
				this.shield.localScale = new Vector3(2.0f, 2.0f, 1.0f);
				this.shield.SetSiblingIndex (this.transform.GetSiblingIndex () + 1);
				this.ShieldUsageTrigger (DoodleJumpGame.SHIELD_USAGE_TIME);
			}
		}
	}

	public bool IsDead() {
		return this.dead;
	}

	public void SetDeath(bool death) {
		this.dead = death;
	}

	/// <summary>
	/// Stops the turn animation so it can't overwrite the Dead sprite later. The dead flag itself
	/// is set separately through SetDeath.
	/// </summary>
	public void DeathTriggeredState() {
		this.state = PlayerState.Dead;

		if (this.playerAnimationCo != null) {
			StopCoroutine (this.playerAnimationCo);
			this.playerAnimationCo = null;
		}

		this.gameManager.PlayFallSound ();
	}

	/// <summary>
	/// Shrinks x and y by Time.smoothDeltaTime × speed each frame until both are ≤ 0, then destroys
	/// the shield and sets Left. If the game is paused mid-loop, the loop ends and the shield is
	/// removed at once.
	/// </summary>
	private IEnumerator ShieldDisappear(float speed = 1.0f) {
		bool isNear = Mathf.Approximately (this.shield.localScale.x, 0.0f) && Mathf.Approximately (this.shield.localScale.y, 0.0f);

		while (!isNear && !this.gameManager.paused) {
			this.shield.localScale = new Vector3 (this.shield.localScale.x - Time.smoothDeltaTime * speed, this.shield.localScale.y - Time.smoothDeltaTime * speed, this.shield.localScale.z);
			isNear = this.shield.localScale.x <= 0.0f && this.shield.localScale.y <= 0.0f;

			yield return null;
		}
			
		GameObject.Destroy (this.shield.gameObject);
		this.shield = null;
		this.state = PlayerState.Left;
	}

	public bool IsRocketApplied() {
		return this.rocketApplied;
	}

	public bool IsShieldApplied() {
		return this.shieldApplied;
	}

	/// <summary>
	/// 0 at pickup, rising toward 1 as the timer runs down: with a quarter of the time left it
	/// returns 0.75. After ResetPlayer zeroes the timer it returns 1.
	/// </summary>
	public float GetRocketTimerProgressValue() {
		return  (DoodleJumpGame.ROCKET_USAGE_TIME - this.rocketTimer) / DoodleJumpGame.ROCKET_USAGE_TIME;
	}

	/// <summary>
	/// Returns the cached size with a zero origin.
	/// </summary>
	public Rect GetPlayerSpriteRect() {
		Rect rect = new Rect ();
		rect.x = 0;
		rect.y = 0;
		rect.width = this.playerSpriteWidth;
		rect.height = this.playerSpriteHeight;
		return rect;
	}
}
