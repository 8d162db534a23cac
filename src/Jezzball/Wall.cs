/*
 * Grows a wall rectangle along its local up axis every unpaused frame by the shared static speed.
 * Each frame it casts two short rays ahead from the wall's side edges. On hitting any collider
 * other than itself, its sibling or a ball, it snaps its length to the obstacle, stops growing and
 * takes the finished colour. A wall longer than the screen width is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jezzball {
	public class Wall : MonoBehaviour {

		/// <summary>
		/// Static, so one value drives every wall. GameManager overwrites it per level and from the
		/// debug slider.
		/// </summary>
		public static float speed = 250f;
		public bool animComplete = false;
		public GameManager manager;
		const float wallWidth = 20.0f;

		// colours for the wall graphic
		public Color movingCol;
		public Color finishedCol;

		// references to other objects
		public Collider2D siblingCol = null;	// the wall on the other side of the ball (if any)
		BoxCollider2D boxCol;
		Image image;
		RectTransform rectTransform;
		float currentSize;

		void Start () {
			boxCol = GetComponent<BoxCollider2D>();
			image = GetComponent<Image>();
			rectTransform = GetComponent<RectTransform>();
			currentSize = rectTransform.sizeDelta.y;
			image.color = movingCol;
		}

		void Update () {
			if( manager != null && !manager.paused ) {
				if( !animComplete ) {
					ProcessWallGrowth();
				}
			}
		}

		void ProcessWallGrowth() {
		
			// Length grows by speed per second. Example: 300 × 0.016 s adds 4.8 units a frame.
			currentSize += Time.deltaTime * speed;
			ResizeWall(currentSize);
			if( HasHitWall() ) {
				animComplete = true;
				image.color = finishedCol;
			}
			
			if( currentSize > Screen.width ) {
				Destroy(gameObject);
			}
		}

		void ResizeWall( float newHeight ) {
			rectTransform.sizeDelta = new Vector2(wallWidth,(int)newHeight);
			// The collider is one unit shorter than the drawn wall and offset by half its height
			// along local up.
			boxCol.size = new Vector2(rectTransform.rect.width,rectTransform.rect.height-1);
			boxCol.offset = new Vector2(0,rectTransform.rect.height*0.5f);
		}

		bool HasHitWall() {

			float posX = rectTransform.position.x;
			float posY = rectTransform.position.y;

			var dir = Vector2.up;	// the raycast direction

			// Converts the local length into world units so the rays start at the growing tip. The
			// minimum of 2 keeps the origin off the wall's own base.
			float elongation = Mathf.Ceil(rectTransform.rect.height*manager.localCanvas.transform.localScale.x);
			if( elongation < 2 ) {
				elongation = 2;
			}

			// determine the direction and origin of the collision raycast depending on the wall's orientation
			switch( (int)Mathf.Round(rectTransform.localEulerAngles.z) ) {
				case 0:
				posY += elongation;
				dir = Vector2.up;
				break;
				case 90:
				posX -= elongation;
				dir = Vector2.left;
				break;
				case 180:
				posY -= elongation;
				dir = Vector2.down;
				break;
				case 270:
				posX += elongation;
				dir = Vector2.right;
				break;
			}

			var origin = new Vector2(Mathf.Round(posX),Mathf.Round(posY));
			float offset = rectTransform.rect.width * 0.5f;
			// (dir.y, dir.x) is perpendicular to dir. The two rays sit half the 20-unit width to
			// each side, so a hit on either edge stops the wall.
			if( ProcessRaycast( origin - offset * (new Vector2(dir.y,dir.x)), dir ) ) {
				return true;
			}

			if( ProcessRaycast( origin + offset * (new Vector2(dir.y,dir.x)), dir ) ) {
				return true;
			}

			return false;

		}

		bool ProcessRaycast( Vector2 pos, Vector2 dir ) {

			// Looks ahead twice this frame's growth, in world units, so an obstacle is not skipped
			// between frames.
			float distance = speed*Time.deltaTime*2;
			distance *= manager.localCanvas.transform.localScale.x;

			// do a raycast
			RaycastHit2D hit = Physics2D.Raycast(pos,dir,distance);
			if( hit.collider != null && hit.collider != GetComponent<Collider2D>() && hit.collider != siblingCol && hit.collider.GetComponent<Ball>() == null ) {
				// Extends the wall by the hit distance, converted back to local units, plus 2, so
				// it visibly meets the obstacle.
				ResizeWall( Mathf.Ceil(rectTransform.sizeDelta.y) + Mathf.Ceil(hit.distance/manager.localCanvas.transform.localScale.x) + 2 );
				return true;
			}
			
			return false;
		}
	}
}
