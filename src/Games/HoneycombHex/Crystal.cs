/*
 * Drives one hexagonal crystal piece that falls under Unity 2D physics, snaps to a hex grid and
 * reacts to player input. Collisions fill a six-slot neighbour array, which IsTouching,
 * IsConnectedToTheGround and Settle read to decide whether the piece is supported. FixedUpdate
 * calls Settle every physics step to round the position onto the grid and to keep the manager's
 * unsnapped count up to date. Rock layers, dark runes and the mono and rock-on effects change the
 * sprite and colour through CoverByRock. Pointer handlers build a selection chain in the shared
 * game manager, and AlterScale coroutines animate it and, by phase number, start a Swap, unfreeze
 * the board or trigger auto-crush.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.HoneycombHex
{
    public class Crystal : MonoBehaviour
    {
    	public bool printOut;
    	/// <summary>
    	/// Adjacent crystals by slot, as OnCollisionEnter2D and IsTouching use them: 1 directly
    	/// below, 0 lower-left, 2 lower-right, and their opposites 4 above, 5 upper-right and 3
    	/// upper-left. Slot i on one piece pairs with slot 5 - i on the other.
    	/// </summary>
    	[HideInInspector]
    	public Crystal[] neighbours = new Crystal[6];

    	/// <summary>
    	/// Zero for playing pieces. Any positive value marks a boundary piece, which ignores
    	/// collisions, sleeps every physics step, counts as ground and cannot be selected.
    	/// </summary>
    	public int boundaryType=0;
    	public Color color;

    	/// <summary>
    	/// Grid cell produced by the manager's TransformToHexCoord. DistanceToCrystal treats it as
    	/// three components and halves the sum of their absolute differences.
    	/// </summary>
    	[HideInInspector]
    	public Vector3 hexPosition;
    	/// <summary>
    	/// Layers of rock on the piece, clamped to 0..maxRockLevel by CoverByRock. Above zero the
    	/// piece shows a rock sprite, cannot be selected, and Crush only peels one layer.
    	/// </summary>
    	[HideInInspector]
    	public int rockLevel=0;
    	/// <summary>
    	/// Dark-rune kind carried by the piece. It fires once the rock reaches zero and is then
    	/// reset to normal.
    	/// </summary>
    	[HideInInspector]
    	public Type type;
    	/// <summary>
    	/// Counter of running animations. Forced AlterScale calls and Swap raise it, input handlers
    	/// ignore the piece while it is above zero, and new AlterScale calls wait for it to drop
    	/// back to zero.
    	/// </summary>
    	[HideInInspector]
    	public int isActive=0;
        /// <summary>
        /// Only pieces with this flag set start chain reactions when they snap into a new cell.
        /// </summary>
        [HideInInspector]
        public bool isPartOfActiveCrystals = false;
    	/// <summary>
    	/// Cell held at the end of the previous Settle. Comparing it with hexPosition shows whether
    	/// a snap moved the piece sideways or down.
    	/// </summary>
    	[HideInInspector]
    	public Vector3 lastHexPosition;
    	/// <summary>
    	/// True while the piece rests on a grid cell. Changes of this flag are paired with changes
    	/// to manager.numberOfUnsnapped.
    	/// </summary>
    	[HideInInspector]
    	public bool snapped=false;
    	/// <summary>
    	/// Position change since the previous Settle divided by Time.deltaTime, kept apart from the
    	/// Rigidbody2D velocity.
    	/// </summary>
    	[HideInInspector]
    	public Vector2 velocity;
    	/// <summary>
    	/// Limits the left-to-right push in Settle to once per snap. It is reset when the piece
    	/// snaps again.
    	/// </summary>
    	bool adjusted=false;
    	Vector2 lastPos;
    	[HideInInspector]
    	public bool colorDrained=false;
    	/// <summary>
    	/// Rock-on activation time already applied to this piece, so FixedUpdate applies each
    	/// activation only once.
    	/// </summary>
    	[HideInInspector]
    	public float timeOfLastRockOn=0;
    	/// <summary>
    	/// Set when the current rock-on activation added a layer here. RockOn(false) then removes
    	/// that layer, and RemoveRockLevel skips bomb rewards and effect cancelling for it.
    	/// </summary>
    	[HideInInspector]
        public bool rockAdded=false;
    	/// <summary>
    	/// Non-normal while this piece is the source of a dark-rune effect. FixedUpdate pulses its
    	/// colour and ends the glow once the manager's activation time changes.
    	/// </summary>
    	Type glowing=0;
    	float glowingStartTime;
    	[HideInInspector]
    	public bool causedGameOver=false;
    	[HideInInspector]
        public List<Vector3> chainRoots;
    	/// <summary>
    	/// Lets a piece trigger chain reactions before its first snap in the play area.
    	/// </summary>
    	[HideInInspector]
        public bool crushingFromBeginning=false;
        /// <summary>
        /// Set once by Crush. Most methods return early on it, because the GameObject lives five
        /// more seconds in the Destroy coroutine.
        /// </summary>
        [HideInInspector]
        public bool destroyed = false;
        /// <summary>
        /// Ice overlay child, created while the manager's freeze is on and destroyed when it ends.
        /// </summary>
        GameObject iceCover;
    	/// <summary>
    	/// While true, FixedUpdate caps the piece's speed, keeps it inside the board columns and
    	/// moves hexPosition down with it.
    	/// </summary>
    	[HideInInspector]
    	public bool fallingDown=false;

        public enum Type
        {
            normal,
            darkMono,
            darkRockOn
        }


        /// <summary>
        /// Partner in a pending swap. It is set on both pieces and cleared at the end of Swap, and
        /// a non-null value blocks new selection.
        /// </summary>
        Crystal crystalToSwap;
    	/// <summary>
    	/// Frame of the latest forced AlterScale. Older scaling loops stop once this moves past the
    	/// frame they captured.
    	/// </summary>
    	int lastCoroutineTime;
        HoneycombHexGameManager manager;
        /// <summary>
        /// Becomes true the first time the piece snaps at a cell whose y - z is 21 or less. Chain
        /// reactions and the end of a fall wait for it.
        /// </summary>
        bool snappedFirstTime=false;

        public int hexSpriteIndex;
    	public SpriteRenderer spriteRenderer;

        /// <summary>
        /// Updates neighbour links from a collision with a crystal at or below this one. A piece
        /// within one long radius horizontally becomes slot 1, one further left becomes slot 0, one
        /// further right becomes slot 2, and the other crystal gets the opposite slot pointing
        /// back. Before a slot is overwritten, its old occupant is moved to an adjacent slot if
        /// IsTouching shows it now sits there.
        /// </summary>
        void OnCollisionEnter2D(Collision2D coll)
        {
            // Boundary pieces keep their links unchanged.
            if (boundaryType > 0)
				return;

			if (coll.gameObject.GetComponent<Crystal>() == null)
				return;

			float epsilon=0.15f;

			//the higher boundary gravity scale is causing problems because crystals cant change their neighbours
			//so it will be adjusted every time that it goes apart from crystals, even if it is not touching the ground
			if (this.GetComponent<Rigidbody2D>().gravityScale != manager.normalGravityScale) {
				// An empty lower slot means the piece is not fully supported, so a non-normal
				// gravity scale is reset here.
				if(neighbours[1] == null || neighbours[0] == null || neighbours[2] == null)
					this.GetComponent<Rigidbody2D>().gravityScale = manager.normalGravityScale;
			}
			
            if(coll.gameObject.transform.localPosition.y <= transform.localPosition.y)
            {
            	// The other piece counts as directly below when the horizontal gap is at most one
            	// long radius.
            	if(Mathf.Abs(coll.gameObject.transform.localPosition.x-transform.localPosition.x)<=manager.longestHexagonRadius)	//apparently Unity didn't add up the rigidbody and collider transforms together
                {
                	// The old below neighbour moves to lower-left or lower-right if it touches
                	// there, so it is not lost when slot 1 is replaced.
                	if (neighbours[1] != null && IsTouching(neighbours[1], 0, epsilon)) {
                		neighbours[0] = neighbours[1];
        				neighbours[0].neighbours[5] = this;
                	}
                	else if(neighbours[1] != null && IsTouching(neighbours[1], 2, epsilon)){
                        neighbours[2] = neighbours[1];
        				neighbours[2].neighbours[3] = this;
                	}

                    neighbours[1] = coll.gameObject.GetComponent<Crystal>();
                    coll.gameObject.GetComponent<Crystal>().neighbours[4] = this;
                }
                else if(coll.gameObject.transform.localPosition.x < transform.localPosition.x - manager.longestHexagonRadius)
                {
                	// Same shift for the old lower-left neighbour: it moves to upper-left or
                	// directly below if it touches there.
                	if (neighbours[0] != null && IsTouching(neighbours[0], 3, epsilon)) {
                		neighbours[3] = neighbours[0];
                		neighbours[3].neighbours[2] = this;
                	}
                	else if(neighbours[0] != null && IsTouching(neighbours[0], 1, epsilon)){
                        neighbours[1] = neighbours[0];
        				neighbours[1].neighbours[4] = this;
                	}

                    neighbours[0] = coll.gameObject.GetComponent<Crystal>();
                    coll.gameObject.GetComponent<Crystal>().neighbours[5] = this;
                }
                else if(coll.gameObject.transform.localPosition.x > transform.localPosition.x + manager.longestHexagonRadius)
                {
                	// Mirror case on the right: the old lower-right neighbour moves to below or to
                	// upper-right.
                	if (neighbours[2] != null && IsTouching(neighbours[2], 1, epsilon)) {
                		neighbours[1] = neighbours[2];
                		neighbours[1].neighbours[4] = this;
                	}
                	else if(neighbours[2] != null && IsTouching(neighbours[2], 5, epsilon)){
                        neighbours[5] = neighbours[2];
        				neighbours[5].neighbours[0] = this;
                	}
                	
                    neighbours[2] = coll.gameObject.GetComponent<Crystal>();
                    coll.gameObject.GetComponent<Crystal>().neighbours[3] = this;
                }
            }


            // Impacts above a relative speed of 25 play a clink sound. Random.Range with int
            // bounds picks index 0, 1 or 2.
            if(coll.relativeVelocity.magnitude>25f)
            {
                manager.PlayCrystalClinkSound(Random.Range(0,3));
            }
        }

        /// <summary>
        /// Tests whether c sits in the given slot of this piece. For slot 1, c must be lower, at
        /// most one long radius plus epsilon aside and at most two short radii plus epsilon below.
        /// Slots 0 and 2 reuse that test after rotating both positions by +60 or -60 degrees about
        /// the origin.
        /// </summary>
        public bool IsTouching(Crystal c, int index, float epsilon){

			// Destroyed pieces touch nothing, which also cuts them out of the ground recursion.
			if (destroyed || c.destroyed)
				return false;

			// Slots 3 to 5 ask c the mirrored question with slot 5 - index; for example, slot 4
			// becomes c.IsTouching(this, 1).
			if (index > 2) {
				return c.IsTouching (this, 5 - index, epsilon);
			}
			else if (index == 1) {
				if (transform.localPosition.y - c.transform.localPosition.y > 0 && 
					Mathf.Abs (transform.localPosition.x - c.transform.localPosition.x) <= manager.longestHexagonRadius+epsilon &&
					Mathf.Abs (transform.localPosition.y - c.transform.localPosition.y) <= manager.shortestHexagonRadius*2+epsilon)
					return true;
				else
					return false;
			}
			//relatively left side is negative in 2D coordinate system
			else if(index == 0){
				Vector2 rotatedOne = (Quaternion.Euler (0, 0, 60) * transform.localPosition);
				Vector2 RotatedOther = (Quaternion.Euler (0, 0, 60) * c.transform.localPosition);
				if(rotatedOne.y - RotatedOther.y > 0 &&
					Mathf.Abs (rotatedOne.x - RotatedOther.x) <= manager.longestHexagonRadius+epsilon &&
					Mathf.Abs (rotatedOne.y - RotatedOther.y) <= manager.shortestHexagonRadius*2+epsilon)
					return true;
				else
					return false;
			}
			else if(index == 2){
				Vector2 rotatedOne = (Quaternion.Euler (0, 0, -60) * transform.localPosition);
				Vector2 RotatedOther = (Quaternion.Euler (0, 0, -60) * c.transform.localPosition);
				if(rotatedOne.y - RotatedOther.y > 0 &&
					Mathf.Abs (rotatedOne.x - RotatedOther.x) <= manager.longestHexagonRadius+epsilon &&
					Mathf.Abs (rotatedOne.y - RotatedOther.y) <= manager.shortestHexagonRadius*2+epsilon)
					return true;
				else
					return false;
			}

			return false;
        }

		/// <summary>
		/// Walks down the neighbour links recursively. A boundary piece, or a piece whose cell maps
		/// below y 0, is grounded. A piece resting on its slot-1 neighbour takes that neighbour's
		/// answer, and a piece held only by its two lower diagonals needs both of them grounded. A
		/// single diagonal support returns false.
		/// </summary>
		public bool IsConnectedToTheGround(){
			
			// Unity's overloaded equality makes this == null true for a destroyed component.
			if (this == null || destroyed)
				return false;

			if (boundaryType > 0)
				return true;
			else if (manager.TransformFromHexCoord (hexPosition).y < 0)
				return true;
			else if (neighbours[1] != null && IsTouching (neighbours[1], 1,0.14f)) {
				return neighbours[1].IsConnectedToTheGround ();
			}
			else if (neighbours[0] != null && neighbours[2] != null &&
				     IsTouching (neighbours[0], 0,0.14f) && IsTouching (neighbours[2], 2,0.14f)) {
				return neighbours [0].IsConnectedToTheGround () && neighbours [2].IsConnectedToTheGround ();
			}
			else
				return false;

		}

        /// <summary>
        /// Runs every physics step. It stops motion on game over, keeps boundaries asleep, sleeps
        /// pieces once the board has stayed settled, updates ice, the glow and falling limits, then
        /// calls Settle and applies the mono and rock-on effects.
        /// </summary>
        void FixedUpdate()
        {
            if (destroyed)
                return;

            var rigidbody = gameObject.GetComponent<Rigidbody2D>();

	    	if(manager.gameOver)
	    	{
				rigidbody.velocity = Vector2.zero;
	    		return;
	    	}

	    	if(boundaryType>0)
	    	{
	    		if (! rigidbody.IsSleeping()) {
					rigidbody.Sleep();
	    		}
				return;
	    	}

            // Pieces sleep only when the manager reports all snapped and more than five fixed
            // steps have passed since the last change. With a 0.02 s step, that is 0.1 s after
            // timeOfLastChange.
            if (manager.allSnapped && Time.time > manager.timeOfLastChange + Time.fixedDeltaTime * 5) {
                if (!rigidbody.IsSleeping ()) {
                    rigidbody.Sleep ();
                }
            } else if (!rigidbody.IsAwake ()) {
                rigidbody.WakeUp ();
            }

			// Ice follows the manager's freeze flag while the piece is visible. It is parented to
			// the piece so it moves and scales with it.
			if (spriteRenderer.enabled) {
				// adding ice
				if (iceCover == null && !manager.gameOver && !manager.gamePaused && manager.freezeON) {
					iceCover = Object.Instantiate (manager.icePrefab);
					iceCover.transform.SetParent (this.transform);
					iceCover.transform.localPosition = new Vector3 (0, 0, -0.1f);
				} else if (iceCover != null && !manager.gameOver && !manager.gamePaused && !manager.freezeON) {
					Destroy (iceCover);
				}
			}


    		// abs(round(t) - t) * 2 rises and falls between 0 and 1 once per unit of scaled time,
    		// so the colour swings between (0.7, 0, 1) and (0.2, 0, 0.5). At t = 0.25 it is (0.45,
    		// 0, 0.75).
    		if(glowing != Type.normal)
            	spriteRenderer.color = new Color(0.7f,0,1)-new Color(0.5f,0,0.5f,0)*Mathf.Abs(Mathf.Round(Time.time*Time.timeScale)-Time.time*Time.timeScale)*2;
    	
    		if(fallingDown)
			{
				// Above row 25, a speed over 50 × cGravityMagnitude is reduced to 50 ×
				// cGravityMagnitude × Time.timeScale.
				if(transform.localPosition.y > manager.TransformToRealPosition(new Vector2(0,25)).y)
				{
					if(rigidbody.velocity.magnitude > manager.cGravityMagnitude*50)
					{
						rigidbody.velocity/=rigidbody.velocity.magnitude;
						rigidbody.velocity*=manager.cGravityMagnitude*Time.timeScale*50;
					}
				}
			}

			if(fallingDown)
			{
				// The fall ends below row 19. For a piece that has already snapped once, it also
				// ends 1.5 s after the last dynamite use. Collisions with the Finish-tagged
				// collider are then restored.
				if(transform.localPosition.y < manager.TransformToRealPosition(new Vector2(0,19)).y || (snappedFirstTime && Time.time > manager.dynamiteUsedTime + 1.5f))
				{
					fallingDown=false;
					Physics2D.IgnoreCollision(GameObject.FindGameObjectWithTag("Finish").GetComponent<Collider2D>(),this.GetComponent<Collider2D>(),false);
				}
			}

			if(fallingDown)
			{
				// When the body is more than two short radii from its recorded cell, hexPosition
				// steps down two rows so it follows the drop.
				if (((Vector2)manager.TransformToRealPosition (manager.TransformFromHexCoord (hexPosition)) - (Vector2)transform.position).magnitude > manager.shortestHexagonRadius * 2) {
					hexPosition = manager.TransformToHexCoord (manager.TransformFromHexCoord (hexPosition) + new Vector2 (0, -2));
				}
				// Falling pieces are kept between the x of grid columns 0 and 10, and lose
				// horizontal speed at the edge.
				if (rigidbody.position.x < manager.TransformToRealPosition (new Vector2(0,0)).x) {
					rigidbody.position = new Vector2 (manager.TransformToRealPosition (new Vector2 (0, 0)).x, rigidbody.position.y);
					rigidbody.velocity = new Vector2 (0, rigidbody.velocity.y);
				} else if (rigidbody.position.x > manager.TransformToRealPosition (new Vector2 (10, 0)).x) {
					rigidbody.position = new Vector2 (manager.TransformToRealPosition (new Vector2 (10, 0)).x, rigidbody.position.y);
					rigidbody.velocity = new Vector2 (0, rigidbody.velocity.y);
				}
			}


			// Settling is skipped while freeze-causing actions are pending and for kinematic
			// bodies, such as pieces sliding in a swap.
			if(manager.actionsCausingFreeze==0 && !rigidbody.isKinematic)
				Settle();

    		if(!manager.gameOver && !manager.gamePaused)
    		{
	    		// Colours drain between activation and activation plus monoDuration, and are
	    		// restored outside that window.
	    		if(manager.monoTimeActivated>0 && Time.time > manager.monoTimeActivated && Time.time < manager.monoTimeActivated + manager.monoDuration)
	    		{
	    		    if(!colorDrained)
	        			DrainColor(true);
	        	}
	        	else
	        	{
	        		if(colorDrained)
	        			DrainColor(false);
	        	}
	    		// Each new rock-on activation is applied once per piece, tracked by
	    		// timeOfLastRockOn. The added layer is taken off after rockOnDuration.
	    		if(manager.rockOnTimeActivated>0 && Time.time > manager.rockOnTimeActivated && timeOfLastRockOn != manager.rockOnTimeActivated)
				{
					RockOn(true);
				}
	        	else if(rockAdded && Time.time > manager.rockOnTimeActivated + manager.rockOnDuration)
				{
					RockOn(false);
				}
				// A glowing rune piece stops glowing once the manager starts a different
				// activation of its effect.
				if(glowing == Type.darkMono && glowingStartTime != manager.monoTimeActivated)
				{
					glowing = Type.normal;
        			spriteRenderer.color = Color.white;
				}
				if(glowing == Type.darkRockOn && glowingStartTime != manager.rockOnTimeActivated)
				{
					glowing = Type.normal;
        			spriteRenderer.color = Color.white;
				}
			}
        }

        void Awake()
        {
            // The manager lives on the main camera and the visible sprite on a child named
            // SpriteChild. Both are cached before Start uses them.
            manager = Camera.main.GetComponent<HoneycombHexGameManager>();
    	    spriteRenderer = transform.Find("SpriteChild").gameObject.GetComponent<SpriteRenderer>();
        }

        void Start()
		{
			// Boundary pieces take the camera background colour and the boundary sprite.
			if (boundaryType > 0) {
				color = manager.GetComponent<Camera> ().backgroundColor;
				spriteRenderer.color = color;
				spriteRenderer.sprite=manager.boundarySprite;
			}

            // Every piece other than the searchBasic boundary kind is settled once at start.
            if(boundaryType!=BoundaryType.searchBasic) {
				Settle ();
			}
		}

    	/// <summary>
    	/// With drain true, the piece turns monoColor once the ripple from monoSource reaches it,
    	/// after distance / shortestHexagonRadius × darkRunePulseDelay. For example, at 4 short
    	/// radii with a 0.1 s delay it changes after 0.4 s. Rocked pieces keep their colour but are
    	/// still flagged as drained. With drain false, white is restored and a mono glow ends.
    	/// </summary>
    	void DrainColor(bool drain)
    	{
			if(drain)
			{
				//apply color to only those that are affected by mono light
	        	if(spriteRenderer.color != manager.monoColor && Time.time > Vector3.Distance(manager.monoSource.transform.localPosition,transform.localPosition)/manager.shortestHexagonRadius*manager.darkRunePulseDelay + manager.monoTimeActivated)
		        {
	        		if(rockLevel == 0)
						spriteRenderer.color = manager.monoColor;
	        		colorDrained=true;
	        	}
    		}
    		else
    		{
				if(glowing == Type.darkMono)
				{
					glowing = Type.normal;
        			spriteRenderer.color = Color.white;
				}
        		if(rockLevel == 0)
					spriteRenderer.color = Color.white;
        		colorDrained=false;
    		}
    	}

    	/// <summary>
    	/// With rock true, the same ripple delay is measured from rockOnSource, then the manager
    	/// rolls a level. A positive level on a piece below the maximum marks it rockAdded.
    	/// AddRockLevel still runs for a zero level, and timeOfLastRockOn records the activation.
    	/// </summary>
    	public void RockOn(bool rock)
    	{
			if(rock)
			{
	        	if(Time.time > Vector3.Distance(manager.rockOnSource.transform.localPosition,transform.localPosition)/manager.shortestHexagonRadius*manager.darkRunePulseDelay + manager.rockOnTimeActivated)
	        	{	
					int rockType = manager.RockOnRockLevelProbability();
	                if (rockType > 0 && rockLevel < manager.maxRockLevel) {
	                    rockAdded = true;
	                    //if the crystal was generated in this level
	                    if (hexPosition.y - hexPosition.z >= 0) {
	                        manager.newRocks++;
	                        if (manager.newRocks == 1 + 6 * manager.dynamiteRadius) {
	                            manager.newRocks = 0;
	                            manager.AddNewSmartBombToSlot(HoneycombHexGameManager.SmartBombType.Dynamite, transform.position);
	                        }
	                    }
	                } else {
	                    rockAdded = false;
	                }
					AddRockLevel(rockType);
					timeOfLastRockOn=manager.rockOnTimeActivated;
				}
	    	}
	    	else
	    	{
				if(rockAdded)
	    		{
					// For the rune piece itself, a layer is added before one is removed. Because
					// rockAdded is still true, the net level stays the same unless the maximum
					// clamps the addition.
					if(glowing == Type.darkRockOn)
					{
						glowing = Type.normal;
        				spriteRenderer.color = Color.white;
        				AddRockLevel(1);
					}
		        	if(rockLevel > 0)
		    			RemoveRockLevel(1);
		    		rockAdded=false;
	    		}
			}
    	}

    	//this function is to make sure that crystals are always rounded
    	//unity physics isn't always correct
    	//it was difficult to find a reliable and relatively cheap (according to performance) way to do this, since making sure
    	//that everything is snapped to the good value every time something changes, is also very expensive
		public void BruteForceSettle()
		{
			// Unlike Settle, this ignores speed and distance and always puts the piece on its
			// nearest cell and stops it.
			if (boundaryType > 0 || destroyed) {
				return;
			}

			// Columns are spaced 1.5 long radii apart.
			float x = Mathf.Round (transform.position.x/(manager.longestHexagonRadius*1.5f));
			// The row, in short-radius units, is rounded to an even number and shifted by one on
			// odd columns. With short radius 1, column 1 and y 2.9: (1 + 2.9) / 2 = 1.95 → 2, then
			// × 2 - 1 gives row 3.
			Vector2 newPos = new Vector2 (x, Mathf.Round (((x%2) * manager.shortestHexagonRadius + transform.position.y) / (manager.shortestHexagonRadius*2)) * 2 - x%2) ;
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			transform.position = new Vector2 (newPos.x*manager.longestHexagonRadius*1.5f, newPos.y*manager.shortestHexagonRadius);
			// The unsnapped count drops only when the state actually changes.
			if (!snapped) {
				manager.numberOfUnsnapped--;
			}
			snapped = true;

			hexPosition = manager.TransformToHexCoord (newPos);
			lastHexPosition = hexPosition;
		}

		/// <summary>
		/// Called from Start and every FixedUpdate. It marks the piece unsnapped, then snaps it to
		/// the nearest cell if it is slow and close enough, possibly starting a chain reaction.
		/// Otherwise it nudges a nearly stopped piece so it keeps sliding into a cell.
		/// </summary>
		public void Settle()
		{
			if (destroyed)
				return;

			float x = Mathf.Round (transform.position.x/(manager.longestHexagonRadius*1.5f));
			float epsilon = 0.3f;
			// When the horizontal test passes, a piece resting on its slot-1 neighbour or on both
			// lower diagonals loses its vertical speed, using a wider epsilon of 0.3.
			if (Mathf.Abs (transform.position.x - x) < manager.longestHexagonRadius * 0.5f) {
				if ((neighbours [1] != null && neighbours [1].IsTouching(this, 1, epsilon) )|| 
					(neighbours [0] != null && neighbours [2] != null && neighbours [0].IsTouching(this, 0, epsilon) && neighbours [2].IsTouching(this, 2, epsilon))) {
					GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 0);
				}
			}

			// The snapped flag is cleared on every call and set again below if the piece still
			// qualifies. The count is adjusted on both sides, so it nets out for pieces that stay
			// put.
			if (snapped && boundaryType == BoundaryType.main) {
				manager.numberOfUnsnapped++;
			}
			snapped = false;
			bool snappedNow = false;

			velocity = ((Vector2)transform.position - lastPos) / Time.deltaTime;

			// A snap is tried when the speed is under cVelocityTreshold × timeScale, or when the
			// piece drops straight down slower than cGravityMagnitude × timeScale × gravityScale ×
			// 0.066666.
			if (GetComponent<Rigidbody2D> ().velocity.magnitude < manager.cVelocityTreshold * Time.timeScale || 
				(GetComponent<Rigidbody2D> ().velocity.y != 0 && GetComponent<Rigidbody2D> ().velocity.x == 0 && GetComponent<Rigidbody2D> ().velocity.y > (-manager.cGravityMagnitude * Time.timeScale * (GetComponent<Rigidbody2D> ().gravityScale * 0.066666f) ) && GetComponent<Rigidbody2D> ().velocity.y < 0 )) {
				Vector2 modX = new Vector2 (x, Mathf.Round (((x % 2) * manager.shortestHexagonRadius + transform.position.y) / (manager.shortestHexagonRadius * 2f)) * 2f - (x % 2));
				Vector2 rounded = new Vector2 (modX.x * manager.longestHexagonRadius * 1.5f, modX.y * manager.shortestHexagonRadius);
				// The rounded cell must lie within cSnapTreshold. While the manager is generating
				// a line, only boundary pieces may snap.
				snappedNow = ((Vector3)rounded - transform.position).magnitude < manager.cSnapTreshold && (!manager.lineGenerationInProgress || boundaryType > 0);
				if (snappedNow) {

					GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
					Vector3 newHexPosition = manager.TransformToHexCoord (modX);
					// The transform is moved onto the cell only if the piece was unsnapped and its
					// cell changed. Otherwise it just stops.
					if(!snapped && hexPosition != newHexPosition)
						transform.position = new Vector2 (modX.x*manager.longestHexagonRadius*1.5f, modX.y*manager.shortestHexagonRadius);
					if (!snapped) {
						if (boundaryType == BoundaryType.main) {
							manager.numberOfUnsnapped -= 1;
						}
					}
					snapped = true;
					adjusted = false;
					hexPosition = newHexPosition;

					// A chain reaction is started when the manager allows it, the piece is an
					// active bare crystal, and it moved to another column or a lower y since the
					// last Settle. No chain starts while lastHexPosition is the zero vector.
					if (manager.chainReactions && isPartOfActiveCrystals && !manager.freezeON && manager.gameReady && rockLevel == 0) {
						if ((hexPosition - lastHexPosition).x != 0 || (hexPosition - lastHexPosition).y < 0)
						{
							if(lastHexPosition != new Vector3(0,0,0)){
								if (snappedFirstTime || crushingFromBeginning)
									manager.CrushChain (manager.FindChain(this,hexPosition), hexPosition, true);
							}
						}
					}

					// Marks the first snap at a cell with y - z of 21 or less.
					if (!snappedFirstTime && hexPosition.y - hexPosition.z <= 21) {
						snappedFirstTime = true;
					}
				}
			}


			// A piece that did not snap, is not rising and is slower than cMinMagnitude gets its
			// speed topped up, unless the game is paused or a line is being generated.
			if (!snappedNow && GetComponent<Rigidbody2D> ().velocity.y <= 0) {
				if (GetComponent<Rigidbody2D> ().velocity.magnitude < manager.cMinMagnitude) {
					if (!manager.gamePaused && !manager.lineGenerationInProgress) {
						if (GetComponent<Rigidbody2D> ().velocity.magnitude > 0) {
							
							// Horizontal speed is set so the total equals cMinMagnitude, keeping
							// its sign. With cMinMagnitude 1 and vy -0.6, |vx| becomes sqrt(1 -
							// 0.36) = 0.8. If vx was 0, the sign factor 0/1 keeps it at 0.
							if (!manager.lineGenerationInProgress) {								
								//makes shure that crystals will not stop falling because of 0 velocity and bad luck causing them to be off track
	    						GetComponent<Rigidbody2D>().velocity=new Vector2((Mathf.Sqrt(manager.cMinMagnitude*manager.cMinMagnitude - GetComponent<Rigidbody2D>().velocity.y * GetComponent<Rigidbody2D>().velocity.y)) * (GetComponent<Rigidbody2D>().velocity.x / ((Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x))!=0 ? Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) : 1)),GetComponent<Rigidbody2D>().velocity.y);
								// A piece resting on its below neighbour and moving left is sent
								// right with no vertical speed, once per snap.
								if (neighbours[1] != null && IsTouching(neighbours[1],1,0.2f) && !adjusted){
									if (GetComponent<Rigidbody2D> ().velocity.x < 0) {
										GetComponent<Rigidbody2D> ().velocity = new Vector2 (-GetComponent<Rigidbody2D> ().velocity.x, 0);
										adjusted = true;
									}
								}
							}
						} else if (GetComponent<Rigidbody2D> ().velocity.magnitude == 0 && !snapped) {
							// A completely still, unsnapped piece is pushed right at
							// cMinMagnitude.
							GetComponent<Rigidbody2D> ().velocity = new Vector2 (manager.cMinMagnitude, 0);
						}
					}
				}
			}

			// Both records are refreshed here, so the next call measures movement and cell change
			// from this point.
			lastHexPosition = hexPosition;

			lastPos = transform.position;
		}

		/// <summary>
		/// Fires the dark rune once the rock is gone. It spawns the rune effect, covers the piece
		/// with one rock layer, marks it glowing and registers a timer. The mono kind drains
		/// colours through the manager. The rock-on kind starts the manager's rock-on and records
		/// that activation, so RockOn(true) skips this piece and RockOn(false) can later take the
		/// layer off.
		/// </summary>
		void ActivateDarkRune()
		{
			GameObject darkRune = Object.Instantiate(manager.darkRunePrefab);
			darkRune.transform.position = new Vector3(transform.position.x,transform.position.y,darkRune.transform.position.z);
			if(type == Type.darkMono)
			{
				AddRockLevel(1);
				glowing = Type.darkMono;
				type = Type.normal;
				manager.DrainColors(this);
				manager.containsMono=false;
				manager.AddTimer(manager.monoDuration,new Color(0.5f,0.5f,0.5f),manager.darkRunePrefab.GetComponent<SpriteRenderer>().sprite,Timer.Type.Mono);
				//set the drain color
				colorDrained=true;
				glowingStartTime=manager.monoTimeActivated;
			}
			else if(type == Type.darkRockOn)
			{
				AddRockLevel(1);
				glowing = Type.darkRockOn;
				type = Type.normal;
				manager.RockOn(this);
				manager.containsRockOn=false;
				manager.AddTimer(manager.rockOnDuration,new Color(0.7f,0.3f,0.3f),manager.darkRunePrefab.GetComponent<SpriteRenderer>().sprite,Timer.Type.RockOn);
				timeOfLastRockOn=manager.rockOnTimeActivated;
				rockAdded=true;
				glowingStartTime=manager.rockOnTimeActivated;
			}
		}

		public void AddRockLevel(int level)
		{
			CoverByRock(rockLevel+level);
		}

		/// <summary>
		/// Peeling a layer that rock-on did not add may award a smart bomb of the kind the manager
		/// rolls. The roll is one above the enum value, so 0 means none. This also ends a glowing
		/// rune's effect early: mono by clearing its time and zeroing its timer, rock-on by
		/// reverting every piece that received a layer in the current activation.
		/// </summary>
		public void RemoveRockLevel(int level)
		{
            int smartBombProbabilityEnum = manager.SmartBombOccurenceProbability();
            if (rockLevel > 0 && !rockAdded && smartBombProbabilityEnum != 0){ 
                manager.AddNewSmartBombToSlot((HoneycombHexGameManager.SmartBombType)(smartBombProbabilityEnum - 1), transform.position);
            }
            if (!rockAdded)
			{
				if(glowing == Type.darkMono)
				{
					manager.monoTimeActivated=0;
					if(manager.timers.Find(x=> x.type==Timer.Type.Mono) != null)
						manager.timers.Find(x=> x.type==Timer.Type.Mono).SetCountDown(0);
				}
				else if(glowing == Type.darkRockOn)
				{
					foreach(Crystal c in manager.activeCrystals.FindAll(x=>x.timeOfLastRockOn==manager.rockOnTimeActivated && x.rockAdded==true))
					{
						if(c == null || c.destroyed)
							continue;
						c.RockOn(false);
					}
					manager.rockOnTimeActivated=0;
					if(manager.timers.Find(x=> x.type==Timer.Type.RockOn) != null)
						manager.timers.Find(x=> x.type==Timer.Type.RockOn).SetCountDown(0);
				}
				glowing = Type.normal;
			}

			CoverByRock(rockLevel-level);
		}

		/// <summary>
		/// Sets the rock level, clamped to 0..maxRockLevel, and updates the look. A bare piece gets
		/// its hex sprite in white or mono colour, and a rocked piece gets rockSprites[level].
		/// Reaching zero fires a dark rune, whose own AddRockLevel call sets the level back to 1.
		/// </summary>
		public void CoverByRock(int i)
		{
			if(i > manager.maxRockLevel)
				i = manager.maxRockLevel;
			if (i <0)
				i=0;

			rockLevel = i;
			if (rockLevel == 0) {
				if(type == Type.darkMono || type == Type.darkRockOn)
				{
					ActivateDarkRune();
				}
				if(colorDrained)
					spriteRenderer.color = manager.monoColor;
				else
					spriteRenderer.color=Color.white;

				spriteRenderer.sprite = manager.hexSprites[hexSpriteIndex];

			} else {
				spriteRenderer.sprite = manager.rockSprites[rockLevel];
				if(glowing == Type.normal)
					spriteRenderer.color=Color.white;
			}
		}


		/// <summary>
		/// A rocked piece loses one layer and survives; rockAdded is cleared first so the loss
		/// counts as earned. A bare piece is marked destroyed once, removed from the active list
		/// and from any switch or bomb-drag target, then hidden and removed by the Destroy
		/// coroutine. In puzzle mode, an emptied board ends the game.
		/// </summary>
		public void Crush()
		{
			manager.timeOfLastChange=Time.time;
			if(rockLevel > 0)
			{
				rockAdded = false;
				RemoveRockLevel(1);
			}
			else
			{
				if(destroyed)
					return;
				destroyed = true;
				if(!snapped)
					manager.numberOfUnsnapped--;
				// If this was the last switch selection, the pending switch is cancelled, and the
				// board is unfrozen when waitToRest is set.
				if (manager.switchControlInProgress && manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1] == this) {
					manager.switchControlInProgress = false;
					manager.switchControlFirstSelected.Remove (this);
					if (manager.waitToRest) {
						manager.FreezeCrystals (false);
					}

				}

				if (manager.smartBombDraggingInProgress && manager.smartBombDragTarget == this) {
					manager.smartBombDragTarget = null;
				}
				manager.activeCrystals.Remove (this);
				if (manager.puzzleModeEnabled && manager.activeCrystals.Count == 0) {
					manager.GameOver ();
				}

	            StartCoroutine(Destroy());
	        }
        }

    	/// <summary>
    	/// Mouse events are forwarded to the pointer handlers, so both input paths share one code
    	/// path.
    	/// </summary>
    	public void OnMouseDown () {
    		OnPointerDown();
      	}

		public void OnMouseUp () {
    		OnPointerUp();
      	}

      	public void OnMouseExit()
      	{
      		OnPointerExit();
      	}

    	public void OnMouseEnter()
      	{
      		OnPointerEnter();
    	}

    	/// <summary>
    	/// Starts a selection. Unsnapped pieces trigger a brute-force settle first. The press is
    	/// then ignored for pieces that are moving, animating, rocked, in a swap or blocked by a
    	/// pending switch. Otherwise the piece shrinks to the miniature size for the current mode,
    	/// the board freezes when waitToRest is set, and the piece becomes the first entry of
    	/// controlChainSelected.
    	/// </summary>
    	public void OnPointerDown()
    	{
    		//when it isnt yet dropped we check that player cant select a crystal
			if(manager.gameOver || manager.gamePaused)
				return;
			if(boundaryType>0)
    			return;
    		if (!snapped || (!manager.allSnapped && manager.waitToRest)) {
    			manager.TryBruteForceSettle();
    		}
    		if(manager.waitToRest && !manager.allSnapped)
	    		return;
    		if(!snapped || isActive>0)
    			return;
    		if(rockLevel>0)
    			return;
    		if(manager.drawControlInProgress)
    			return;
    		if(crystalToSwap != null)
    			return;
    		if (manager.waitToRest && manager.switchControlFirstSelected.Count > 0 && !manager.switchControlInProgress)
    			return;
			//do lift-up animation
    		if(manager.controlMode == HoneycombHexGameManager.ControlMode.drawAndSwitch || manager.controlMode == HoneycombHexGameManager.ControlMode.switchMode)
			{
				StartCoroutine(AlterScale(manager.cSwitchMiniatureFactor,0,true));
			}
			else if(manager.controlMode == HoneycombHexGameManager.ControlMode.drawMode)
			{
				StartCoroutine(AlterScale(manager.cDrawMiniatureFactor,0,true));
			}
    		//lock it here
    		if(manager.waitToRest)
    			manager.FreezeCrystals(true);
    		manager.drawControlInProgress = true;
    		manager.controlChainSelected.Add(this);
    	}

    	/// <summary>
    	/// A chain of one is a tap. In switch modes the first tap stores the piece. A second tap on
    	/// an adjacent piece of another colour links both through crystalToSwap and starts the swap
    	/// via AlterScale phase 1. Any other second tap restores the first piece with phase 2 and,
    	/// if it is a different piece, makes this one the new first selection. The chain list is
    	/// cleared at the end.
    	/// </summary>
    	public void OnPointerUp()
    	{
			if(manager.gameOver || manager.gamePaused)
				return;
			manager.ActionAfterUserInput();
    		if(manager.controlChainSelected.Count==1 && !destroyed)
    		{
				if(manager.controlMode == HoneycombHexGameManager.ControlMode.drawAndSwitch || manager.controlMode == HoneycombHexGameManager.ControlMode.switchMode)
				{
					if(!manager.switchControlInProgress)
					{
			    		if(manager.waitToRest)
			    			manager.FreezeCrystals(true);
						manager.switchControlInProgress = true;
						manager.switchControlFirstSelected.Add(this);
						if(manager.controlMode == HoneycombHexGameManager.ControlMode.switchMode)
						{
							StartCoroutine(AlterScale(manager.cSwitchMiniatureFactor,0,true));
						}
					}
					else
					{
						manager.switchControlInProgress = false;
						if(manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1].DistanceToCrystal(this) == 1 
							&& manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1].color != this.color && crystalToSwap == null)
						{
							crystalToSwap = manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1];
							manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1].crystalToSwap = this;
							StartCoroutine(AlterScale(manager.cSwitchMiniatureFactor,1,true));
						}
						else
						{
							StartCoroutine(manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1].AlterScale(1,2,true));

							if(manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1].DistanceToCrystal(this) != 0)
							{
					    		if(manager.waitToRest)
					    			manager.FreezeCrystals(true);
								manager.switchControlInProgress = true;
								manager.switchControlFirstSelected.Add(this);
							}
						}
					}
				}
				else
				{
		    		if(manager.waitToRest)
		    			manager.FreezeCrystals(true);
					StartCoroutine(AlterScale(1,3,false));
				}
			}	
    		// In switch modes, a drag across two adjacent pieces of different colours becomes a
    		// swap. An invalid or same-colour two-piece drag is shrunk back, with phase 3 on the
    		// first piece to unfreeze the board.
    		if(manager.drawControlInProgress)
    		{
    			if(manager.controlMode == HoneycombHexGameManager.ControlMode.drawAndSwitch || manager.controlMode == HoneycombHexGameManager.ControlMode.switchMode)
				{
	    			if(manager.controlChainSelected.Count == 2 && manager.controlChainSelected[0].color != manager.controlChainSelected[1].color)
	    			{
		    			if(!manager.controlChainSelected[0].destroyed && 
		    				!manager.controlChainSelected[1].destroyed && 
		    				manager.controlChainSelected[0].DistanceToCrystal(manager.controlChainSelected[1]) == 1 &&
		    				manager.AreTheyRealNeighboursByPosition(manager.controlChainSelected[0],manager.controlChainSelected[1]))
		    			{
				    		if(manager.waitToRest)
				    			manager.FreezeCrystals(true);
		    				manager.switchControlFirstSelected.Add(manager.controlChainSelected[0]);
		    				manager.controlChainSelected[0].crystalToSwap = manager.controlChainSelected[1];
							manager.controlChainSelected[1].crystalToSwap = manager.controlChainSelected[0];
							StartCoroutine(manager.controlChainSelected[1].AlterScale(manager.cSwitchMiniatureFactor,1,true));
				    	}
				    	else
				    	{
				    		if(manager.waitToRest)
				    			manager.FreezeCrystals(true);
			    			StartCoroutine(manager.controlChainSelected[0].AlterScale(1,3,false));
							StartCoroutine(manager.controlChainSelected[1].AlterScale(1,0,false));
				    	}
				    }
				}
    			if((manager.controlChainSelected.Count == 2 && manager.controlChainSelected[0].color == manager.controlChainSelected[1].color) || manager.controlMode == HoneycombHexGameManager.ControlMode.drawMode)
    			{
    				if(manager.controlChainSelected.Count == 2)
    				{
			    		if(manager.waitToRest)
			    			manager.FreezeCrystals(true);
    					StartCoroutine(manager.controlChainSelected[0].AlterScale(1,3,false));
    					StartCoroutine(manager.controlChainSelected[1].AlterScale(1,0,false));
    				}
    			}
    			// A chain of three or more is crushed only if every consecutive pair are real
    			// neighbours by position and no member is destroyed. The manager is informed
    			// first, with true marking a player-triggered crush.
    			if(manager.controlChainSelected.Count > 2)
    			{
    				bool allGood=true;
    				for(int i=0;i<manager.controlChainSelected.Count-1;i++)
    				{
    					if(!manager.AreTheyRealNeighboursByPosition(manager.controlChainSelected[i],manager.controlChainSelected[i+1]) || manager.controlChainSelected[i].destroyed)
    					{
    						allGood=false;
    						break;
    					}
    				}
		    		if(manager.controlChainSelected[manager.controlChainSelected.Count-1].destroyed)
		    			allGood=false;
    				if(allGood)
    				{
						//this bool means that the crush is triggered by the player
						manager.ActionAfterCrushingSeveralCrystals(manager.controlChainSelected, true);	

	    				foreach(Crystal c in manager.controlChainSelected)
						{
							c.Crush();
						}
    				}
    				else
    				{
			    		if(manager.waitToRest)
			    			manager.FreezeCrystals(true);
    					StartCoroutine(manager.controlChainSelected[0].AlterScale(1,3,false));
    					foreach(Crystal c in manager.controlChainSelected.GetRange(1,manager.controlChainSelected.Count-1))
						{
							StartCoroutine(c.AlterScale(1,0,false));
						}
    				}
    			}	
	    		// Draw control ends here whatever the outcome.
	    		if(manager.waitToRest)
	    			manager.FreezeCrystals(false);
    			manager.drawControlInProgress = false;
    		}
    		manager.controlChainSelected.Clear();
    	}

    	/// <summary>
    	/// Leaving a piece drops it as the smart-bomb drag target.
    	/// </summary>
    	public void OnPointerExit()
    	{
			if(manager.gameOver || manager.gamePaused)
				return;
			if(manager.smartBombDraggingInProgress && manager.smartBombDragTarget == this)
				manager.smartBombDragTarget = null;
    	}

    	/// <summary>
    	/// Extends or trims the dragged chain. Entering a piece already in the chain cuts off
    	/// everything after it and shrinks those pieces back. Entering any piece cancels a pending
    	/// tap-switch.
    	/// </summary>
    	public void OnPointerEnter()
    	{
			if(manager.gameOver || manager.gamePaused)
				return;
			if(boundaryType>0)
    			return;
    		if(rockLevel>0)
    			return;
    		int foundIndex = manager.controlChainSelected.FindIndex(x=> x==this);
    			//we dont want to check to see if pointerenter works if the crystal isnt already there anyways
    		if(isActive>0 && foundIndex == -1)
    			return;
    		if(manager.drawControlInProgress)
    		{
    			if(manager.switchControlInProgress)
    			{
    				manager.switchControlInProgress = false;
			    	StartCoroutine(manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count-1].AlterScale(1,2,false));
    			}
    			if(foundIndex != -1)
    			{
	    			foreach(Crystal c in manager.controlChainSelected.GetRange(foundIndex+1,manager.controlChainSelected.Count-foundIndex-1))
					{
				    	StartCoroutine(c.AlterScale(1,0,false));
					}
    				manager.controlChainSelected.RemoveRange(foundIndex+1,manager.controlChainSelected.Count-foundIndex-1);
    			}
    			if(manager.controlChainSelected[manager.controlChainSelected.Count-1].DistanceToCrystal(this) == 1)
    			{
					if (crystalToSwap != null)
	    				return;
    				// An adjacent new piece is appended only if it matches the colour rules. With
    				// two or more pieces it must match both the first and second; in draw mode it
    				// must match the first; switch mode allows at most two pieces.
    				if(manager.controlChainSelected.Count>1)
						if(this.color != manager.controlChainSelected[0].color || this.color != manager.controlChainSelected[1].color)
							return;
					if(manager.controlMode == HoneycombHexGameManager.ControlMode.drawMode)
						if(this.color != manager.controlChainSelected[0].color)
							return;
					if(manager.controlMode == HoneycombHexGameManager.ControlMode.switchMode)
						if(manager.controlChainSelected.Count == 2)
							return;
    				manager.controlChainSelected.Add(this);
    				manager.PlayPathLinkSound();
    			}
    			// One piece, or two of different colours, may still become a switch, so switch
    			// modes use the switch miniature size. Longer or same-colour chains use the draw
    			// size.
    			if((manager.controlChainSelected.Count == 2 && manager.controlChainSelected[0].color != manager.controlChainSelected[1].color) || manager.controlChainSelected.Count==1)
    			{
	    			if(manager.controlMode == HoneycombHexGameManager.ControlMode.switchMode || manager.controlMode == HoneycombHexGameManager.ControlMode.drawAndSwitch)
	    			{
	    				foreach(Crystal c in manager.controlChainSelected)
						{
					    	StartCoroutine(c.AlterScale(manager.cSwitchMiniatureFactor,0,true));
						}
	    			}
	    			else
	    			{
		    			foreach(Crystal c in manager.controlChainSelected)
						{
					    	StartCoroutine(c.AlterScale(manager.cDrawMiniatureFactor,0,true));
						}
					}
    			}
    			else
    			{
	    			foreach(Crystal c in manager.controlChainSelected)
					{
				    	StartCoroutine(c.AlterScale(manager.cDrawMiniatureFactor,0,true));
					}
    			}
    		}
    	}

    	//this functions are same, but i preferred to use two, one for the neighbours and one for finding the connected chains
    	public int DistanceToCrystal(Crystal c)
    	{
			// From (0,0,0) to (1,-1,0) this gives (1 + 1 + 0) / 2 = 1, the adjacency value the
			// input handlers check.
			return (int)((Mathf.Abs (c.hexPosition.x-hexPosition.x)+Mathf.Abs (c.hexPosition.y-hexPosition.y)+Mathf.Abs (c.hexPosition.z-hexPosition.z))/2);
    	}

    	public int DistanceToCrystal(Vector3 v)
    	{
			return (int)((Mathf.Abs (v.x-hexPosition.x)+Mathf.Abs (v.y-hexPosition.y)+Mathf.Abs (v.z-hexPosition.z))/2);
    	}

    	/// <summary>
    	/// Rebuilds the polygon collider as a regular hexagon of circumradius a × k with flat top
    	/// and bottom. Its vertices are (±a k, 0) and (±a k / 2, ±a k √3 / 2).
    	/// </summary>
    	public void FixCollider()
    	{
    		float a=manager.cColliderA;
    		float k=manager.cColliderThreshold;//to stop the crystals jump because of reaching the line between their sprites interupting the circle
			PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
			Vector2[] points=new Vector2[6];
			float h=a*0.5f;
			float q=Mathf.Sqrt(3);
			float epsilon=q*k;
			points[0]=new Vector2(h*k,h*epsilon);
			points[1]=new Vector2(a*k,0f*k);
			points[2]=new Vector2(h*k,-h*epsilon);
			points[3]=new Vector2(-h*k,-h*epsilon);
			points[4]=new Vector2(-a*k,0f*k);
			points[5]=new Vector2(-h*k,+h*epsilon);
			collider.points=points;
    	}

    	/// <summary>
    	/// x is multiplied by long radius × √3/2 × √3, which is 1.5 long radii, the column spacing
    	/// used by Settle. y is multiplied by long radius × √3/2, the apothem of a regular hexagon.
    	/// </summary>
    	public void SetPosition(int x,int y)
    	{
    		HoneycombHexGameManager manager = Camera.main.GetComponent<HoneycombHexGameManager>();
    		float z=Mathf.Sqrt(3);

			transform.position = new Vector2(x*(manager.longestHexagonRadius*0.5f*z)*z,y*(manager.longestHexagonRadius*0.5f*z));
    	}

    	/// <summary>
    	/// Hides and disables the piece at once, then destroys the GameObject after five seconds.
    	/// If a draw chain still starts with this piece at that point, draw control is cancelled.
    	/// </summary>
    	IEnumerator Destroy()
    	{
			if (iceCover != null) {
				Destroy (iceCover);
			}
    		spriteRenderer.enabled = false;
    		GetComponent<Collider2D>().enabled=false;
			GetComponent<Rigidbody2D>().Sleep();
    		GetComponent<Rigidbody2D>().isKinematic=true;
			yield return new WaitForSeconds(5);

			//now this below code is to tidy up some things that the crystal has to do after it's destroyed
			//it knows that it is the first crystal of the chain
			//it will stop draw control
			if(manager.drawControlInProgress && manager.controlChainSelected[0] == this)
			{
				manager.drawControlInProgress=false;
				manager.controlChainSelected.Clear();
			}

    		Destroy(this.gameObject);
    	}

    	//alterScale functions gets called on every drag so far and to do that we should make sure that the crystal that called the
    	//coroutine is still alive and it's not causing an error
    	public IEnumerator AlterScale(float requiredScale,int phase,bool force)
    	{
    		// Only the scaling depends on the piece being alive. The phase actions after this
    		// block run in every case.
    		if(this != null && !destroyed)
    		{
				//this variable is so that when multiple functions are called on the crystal, we only take the result of the last
				//function and we wont interpolate several of them and make it weird
				//the reason that were using frame count is to make it not lag so far
	    		if(force)
	    			lastCoroutineTime = Time.frameCount;
	    		int frameCount = lastCoroutineTime;


	    		// Waits while other animations hold the piece. A forced call raises isActive
	    		// itself, so later calls queue behind it.
	    		while(isActive>0)
	    			yield return null;

	    		float defaultScale = 1;
	    		float speed = 3f;
	    		// Scaling starts from the current SpriteChild scale and moves 3 units per second
	    		// toward requiredScale. Under slow motion the step is divided by
	    		// slowMotionTimeScale. At normal speed, going from 1 to 0.8 takes about 0.067 s.
	    		float initialScale = gameObject.transform.Find("SpriteChild").transform.localScale.x/defaultScale;
	    		float currentScale = initialScale;
	    		if(force)
	    			isActive++;

				// The loop ends when the target is reached, when no change is needed, or when a
				// newer forced call has started.
				while(Mathf.Abs(currentScale-initialScale)<Mathf.Abs(requiredScale-initialScale) && requiredScale-initialScale!=0 && lastCoroutineTime <= frameCount){
					
					float offset = speed*Time.deltaTime;
					if(manager.slowMotionON)
						offset/=manager.slowMotionTimeScale;
					
					currentScale += offset*((requiredScale-initialScale)/Mathf.Abs(requiredScale-initialScale));
					
					if(Mathf.Abs(currentScale-initialScale)>Mathf.Abs(requiredScale-initialScale))
						currentScale=requiredScale;
					
					gameObject.transform.Find("SpriteChild").transform.localScale = new Vector3(currentScale*defaultScale, currentScale*defaultScale, 1);
					if(iceCover!=null)
						iceCover.transform.localScale = new Vector3(currentScale*defaultScale, currentScale*defaultScale, 1);
					yield return null;
					if(destroyed)
						break;
				}
				if(force)
	    			isActive--;
			}

			// Phase 1 starts the swap with crystalToSwap and holds isActive until Swap ends. Phase
			// 2 drops the oldest switch selection and unfreezes; phase 3 only unfreezes. Phases 4
			// and 5 run after a swap and auto-crush at the new cell, and phase 4 also drops the
			// switch selection.
			if(phase == 1)
			{
				isActive++;
				StartCoroutine(Swap(this,crystalToSwap));
			}
			else if(phase == 2)
			{
				manager.switchControlFirstSelected.RemoveAt(0);

	    		if(manager.waitToRest)
	    			manager.FreezeCrystals(false);
			}
			else if(phase == 3)
			{
	    		if(manager.waitToRest)
	    			manager.FreezeCrystals(false);
			}
			else if(phase == 4)
			{
				manager.switchControlFirstSelected.RemoveAt(0);

	    		if(manager.waitToRest)
	    			manager.FreezeCrystals(false);

				if(manager.autoCrush && !manager.freezeON && !destroyed)
				{
					manager.CrushChain(manager.FindChain(this.GetComponent<Crystal>(),hexPosition), hexPosition, true);
				}
			}
			else if(phase == 5)
			{
				if(manager.autoCrush && !manager.freezeON && !destroyed)
				{
					manager.CrushChain(manager.FindChain(this.GetComponent<Crystal>(),hexPosition), hexPosition, true);
				}
			}
    	}

    	/// <summary>
    	/// Moves two pieces into each other's places. Invisible placeholder crystals with
    	/// colliders, marked snapped, stay at both starting points and are listed in
    	/// invisibleSwappingCrystals. The real pieces go kinematic with colliders off and slide
    	/// toward each other at 40 units per second, with the last step clamped to the remaining
    	/// distance.
    	/// </summary>
    	IEnumerator Swap(Crystal c1,Crystal c2)
    	{
			manager.PlaySwapSound();
    		Vector2 v1 = c1.GetComponent<Rigidbody2D>().velocity;
    		Vector2 v2 = c2.GetComponent<Rigidbody2D>().velocity;
    		GameObject inv1 = Object.Instantiate(manager.crystalPrefab);
    		inv1.transform.position = c1.transform.position;
    		inv1.GetComponent<Crystal>().FixCollider();
			inv1.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().enabled = false;
    		inv1.GetComponent<Crystal>().isActive=1;
    		inv1.GetComponent<Crystal>().snapped=true;
    		GameObject inv2= Object.Instantiate(manager.crystalPrefab);
    		inv2.transform.position = c2.transform.position;
    		inv2.GetComponent<Crystal>().FixCollider();
    		inv2.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().enabled = false;
    		inv2.GetComponent<Crystal>().isActive=1;
    		inv2.GetComponent<Crystal>().snapped=true;
    		manager.invisibleSwappingCrystals.Add(inv1);
    		manager.invisibleSwappingCrystals.Add(inv2);
    		c1.isActive++;
    		c2.isActive++;
    		c1.GetComponent<Collider2D>().enabled=false;
    		c2.GetComponent<Collider2D>().enabled=false;
    		c1.GetComponent<Rigidbody2D>().isKinematic=true;
    		c2.GetComponent<Rigidbody2D>().isKinematic=true;
    		float speed = 40f;
    		Vector3 d1 = (c2.gameObject.transform.position-c1.gameObject.transform.position).normalized;
    		Vector3 d2 = (c1.gameObject.transform.position-c2.gameObject.transform.position).normalized;
    		float restDist = (c1.gameObject.transform.position-c2.gameObject.transform.position).magnitude;
    		while(restDist>0)
    		{
				float offset = speed*Time.deltaTime;
				if(manager.slowMotionON)
					offset/=manager.slowMotionTimeScale;
				if(restDist > offset)
				{
					restDist-=offset;
				}
				else
				{
					offset=restDist;
					restDist=0;
				}
    			c1.gameObject.transform.position+= d1*offset;
    			c2.gameObject.transform.position+= d2*offset;
				yield return null;
    		}
    		//exchange positions
    		c1.hexPosition+=c2.hexPosition;
    		// With cells a and b, c1 now holds a + b; c2 becomes (a + b) - b = a and c1 becomes (a
    		// + b) - a = b. lastHexPosition is set equal to the new cell, so the next Settle sees
    		// no move.
    		c2.hexPosition=c1.hexPosition-c2.hexPosition;
    		c2.lastHexPosition=c2.hexPosition;
    		c1.hexPosition=c1.hexPosition-c2.hexPosition;
    		c1.lastHexPosition=c1.hexPosition;

			c1.GetComponent<Rigidbody2D>().isKinematic=false;
    		c2.GetComponent<Rigidbody2D>().isKinematic=false;
    		// Velocities are exchanged along with the cells.
    		c1.GetComponent<Rigidbody2D>().velocity = v2;
    		c2.GetComponent<Rigidbody2D>().velocity = v1;
    		if(!c1.destroyed){
    			c1.GetComponent<Collider2D>().enabled=true;
    		}
    		if(!c2.destroyed){
    			c2.GetComponent<Collider2D>().enabled=true;
    		}

			// c1 is released twice, matching the increment from AlterScale phase 1 and the one at
			// the start of Swap; c2 only had the latter.
			c1.isActive--;
    		c1.isActive--;
    		c2.isActive--;
    		manager.invisibleSwappingCrystals.Remove(inv1);
    		manager.invisibleSwappingCrystals.Remove(inv2);
    		// If a placeholder's own settling marked it unsnapped, the manager's count is
    		// corrected before the placeholder is destroyed.
    		if(!inv1.GetComponent<Crystal>().snapped)
    			manager.numberOfUnsnapped-=1;
    		if(!inv2.GetComponent<Crystal>().snapped)
    			manager.numberOfUnsnapped-=1;
    		Object.Destroy(inv1);
    		Object.Destroy(inv2);

    		// The neighbour arrays are exchanged by reference, so each piece takes over the
    		// other's links.
    		Crystal[] tempArray = c1.neighbours;
    		c1.neighbours = c2.neighbours;
    		c2.neighbours = tempArray;

    		c1.crystalToSwap = null;
    		c2.crystalToSwap = null;

    		//autocrush
			StartCoroutine(c1.AlterScale(1,4,false));
    		// Together with the call above, the pair runs phases 4 and 5, which auto-crush at
    		// their new cells.
    		StartCoroutine(c2.AlterScale(1,5,false));
    	}
    }
}
