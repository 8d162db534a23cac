/*
 * Animates a block that turns about its vertical axis between rest (0°) and turned (180°), with a
 * separate shadow object under it. Clicks, Flip and FlipBack only set a direction and a flag, and
 * Update advances the turn each frame while neither the grid nor its game manager is paused.
 * Clicks also hand the block to the grid's pair check.
 */
using UnityEngine;

namespace Games.BlockPairs
{
	public class GameBlock : MonoBehaviour
	{
		private bool isRotating;
		private int rotationType;
		private const int ROTATE_FORWARD = 1;
		private const int ROTATE_BACKWARD = 2;
		private const int SPEED_FORWARD = 548;
		private const int SPEED_BACK = 548;
		public int blockType;
		public GameGrid myGrid;
		public bool flipped;
		public bool can_click;
		public bool paired;
		public int grid_x;
		public int grid_y;
		public int clicks;
		public CubeType cube_type;
		
		public GameObject shadow;

		/// <summary>
		/// Reparented to the grid rather than the block, so the shadow does not turn with it.
		/// </summary>
		public void ResetShadow ()
		{
			if (shadow) {
				Vector3 temp = transform.position;
				shadow.transform.position = new Vector3(temp.x, temp.y - .05f, 0);
				shadow.GetComponent<Renderer>().material.color = new Color(50f/255f, 50f/255f, 50f/255f);
				if (myGrid)
					shadow.transform.parent = myGrid.transform;
				shadow.gameObject.SetActive(true);
			}
		}

		void WhiteShadow()
		{
			if (shadow) {
				Vector3 temp = transform.position;
				// Pushed to z -0.1, in front of the dark shadow's z 0.
				shadow.transform.position = new Vector3(temp.x, temp.y - .05f, 0 - 0.1f);
				shadow.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
				if (myGrid)
					shadow.transform.parent = myGrid.transform;
				shadow.gameObject.SetActive(true);
			}
		}

		public override string ToString() {
			return string.Format("[GameBlock] " + cube_type);
		}

		private void Update()
		{
			if (isRotating && !myGrid.myGM.paused && !myGrid.paused)
			{
				switch (rotationType)
				{
					case ROTATE_BACKWARD:
						transform.Rotate(Vector3.up, SPEED_BACK * Time.deltaTime);	
						// Quaternion y of a turn θ about up is sin(θ/2). From 180° (y = 1) the
						// block keeps turning the same way, and y drops below 0 just past 360°,
						// where the angle snaps to zero.
						if (transform.localRotation.y < 0)
						{
							isRotating = false;
							transform.localEulerAngles = new Vector3(0,0,0);
							ResetShadow ();
						}				
					break;
				case ROTATE_FORWARD:
					transform.Rotate(Vector3.up, SPEED_FORWARD * Time.deltaTime);
						// y reaches 0.99 near 164°, roughly 0.3 s at 548°/s. The angle then snaps
						// to exactly 180.
						if (transform.localRotation.y >= 0.99)
						{
							isRotating = false;
							transform.localEulerAngles = new Vector3(0,180,0);

							WhiteShadow();
						}
					break;
				}
			}
		}

		private void OnMouseDown ()
		{
			if (myGrid.paused) return;
			if (!can_click || paired || myGrid.paused || myGrid.myGM.paused || !myGrid.myGM.started) return;
			
			if (!isRotating)
			{
				isRotating = true;
				// rotationType starts at 0, so the first click turns forward and later clicks
				// alternate.
				if (rotationType == ROTATE_FORWARD)
					rotationType = ROTATE_BACKWARD;
				else
					rotationType = ROTATE_FORWARD;
				myGrid.StartPairCheck(this);
                flipped = true;
                can_click = false;
			}
			clicks ++;
		}

		public void Flip ()
		{
			if (shadow)
				shadow.gameObject.SetActive(false);
			
			isRotating = true;
			rotationType = ROTATE_FORWARD;
			flipped = true;
		}

		public void FlipBack ()
		{
			if (shadow)
				shadow.gameObject.SetActive(false);

			isRotating = true;
			rotationType = ROTATE_BACKWARD;
			flipped = false;
		}

		public void Reset ()
		{
			// Zero, so the next click turns forward.
			rotationType = 0;
			isRotating = false;
			flipped = false;
			transform.localEulerAngles = Vector3.zero;
			transform.localScale = new Vector3(1, 1, 0.05f);
			if (shadow)
				shadow.gameObject.SetActive (false);
		}

		public void SetActive(bool b)
		{
			gameObject.SetActive(b);
			if (shadow != null)
				shadow.gameObject.SetActive(b);
		}
	}
}
