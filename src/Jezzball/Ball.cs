/*
 * Moves a UI ball in a straight line on each physics step while the manager is started and not
 * paused. It bounces by casting short rays from the four corners of its rect, up, down, left and
 * right. An up or down hit sets the vertical sign from which side of the hit object the ball is
 * on, and a left or right hit does the same for the horizontal sign. The direction is forced away
 * from the object rather than negated, so repeated contacts cannot flip it back and forth.
 * Touching a ball plays a sound, and touching a Wall whose animComplete is false destroys that
 * wall.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jezzball
{	
	public class Ball : MonoBehaviour
	{
		/// <summary>
		/// This value is shared by every ball and scales the per-second movement in UpdatePosition.
		/// </summary>
		public static float speed = 1f;
		/// <summary>
		/// This value is shared by every ball, and each fixed step resizes the rect and collider to
		/// match it.
		/// </summary>
		public static float size = 35;
		public GameManager manager;

		/// <summary>
		/// These are the component magnitudes of the start direction. Bounces only change signs, so
		/// each axis keeps its speed.
		/// </summary>
		public Vector3 absDir;
		public Vector3 currentDir;

		public List<GameObject> debugImages;

		RectTransform rectTransform;
		

		float physCheckTimer = 0;
		float physCheckInterval = 0.1f;

		void Start ()
		{
			rectTransform = GetComponent<RectTransform>();
			CreateStartDirection();

			if(manager == null)
			{
				manager = Camera.main.gameObject.GetComponent<GameManager>();
			}

			float spinspeed = Random.Range(50f, 100f);
			// Random.Range with integers excludes the upper bound, so this is a 50/50 choice of
			// spin direction.
			bool dec = Random.Range(0, 2) == 0;
			if(!dec)
				spinspeed = -spinspeed;

			// This requires the first child to carry a RotateSpinner.
			transform.GetChild(0).GetComponent<RotateSpinner>().rotSpeed = spinspeed;
		}
		
		void CreateStartDirection () 
		{
			int angle = Random.Range(0, 360);

			float x = Mathf.Sin(angle);
			float y = Mathf.Cos(angle);

			// The vector has unit length because sin² + cos² = 1.
			currentDir = new Vector3(x, y, 0);

			absDir = new Vector3(Mathf.Abs(currentDir.x), Mathf.Abs(currentDir.y), 0);

		}

		void UpdatePosition()
		{
			// For example, with speed 1 and direction (0.6, 0.8), the ball moves 0.6 and 0.8 units
			// per second.
			transform.localPosition += currentDir * speed * Time.deltaTime;
		}

		void SwapVert(float otherYPos)
		{
			// Above the hit object, y is made positive, and below it, y is made negative. A sign
			// that is already correct is left alone.
			if(rectTransform.position.y > otherYPos)
			{
				if(currentDir.y > 0)
				{

				}
				else
					currentDir.y = absDir.y;
			}
			else
			{
				if(currentDir.y < 0)
				{
					
				}
				else
					currentDir.y = -absDir.y;
			}
				


		}
		void SwapHori(float otherXPos)
		{
		
			// This works the same way as SwapVert: right of the object forces x positive, and left
			// of it forces x negative.
			if(rectTransform.position.x > otherXPos)
			{
				if(currentDir.x > 0)
				{
					
				}
				else
					currentDir.x = absDir.x;
			}
			else
			{
				if(currentDir.x < 0)
				{
					
				}
				else
					currentDir.x = -absDir.x;
			}
				
		}

		void CheckCol(RaycastHit2D hit, bool horizontal, int debug = 0)
		{
			if(hit.collider != null)
			{
				if(hit.collider.name.Contains("Ball"))
				{
					manager.PlayBallBounceSound();
				}

				if(horizontal)
					SwapHori(hit.collider.transform.position.x);
				else
					SwapVert(hit.collider.transform.position.y);

				Wall w = hit.collider.GetComponent<Wall>();
				if(w != null)
				{
					// Only a wall whose animation has not completed is removed. A completed wall
					// stays and just deflects the ball.
					if(!w.animComplete)
					Destroy(w.gameObject);
				}
			}
		}

		void FixedUpdate()
		{

			if(manager != null)
			{
				if(manager.started && !manager.paused)
				{
					UpdatePosition();

					physCheckTimer += Time.deltaTime;
					if(physCheckTimer > physCheckInterval)
					{
						physCheckTimer = 0;
					}

					Vector2 pos = new Vector2(transform.position.x, transform.position.y);

			
					//ray needs to be beyond the edge of the ball (in direction we're going)
					float lim = speed * Time.deltaTime;

					// Ray origins sit 45% of the size plus 2 from the centre, scaled by the canvas
					// x scale on both axes. For example, a width of 35 at scale 1 gives 17.75,
					// just past the 17.5 half-width.
					float xlim = ((rectTransform.rect.width * 0.45f)+2) * manager.localCanvas.transform.localScale.x;
					float ylim = ((rectTransform.rect.height * 0.45f)+2) * manager.localCanvas.transform.localScale.x;

					float uu = pos.y + ylim;
					float dd = pos.y - ylim;

					float ll = pos.x - xlim;
					float rr = pos.x + xlim;

					// Each ray is only as long as this step's movement, so only contacts the ball
					// would reach this step are counted.
					RaycastHit2D upLeft = Physics2D.Raycast(new Vector2(ll,uu), Vector2.up, lim);
					RaycastHit2D upRight = Physics2D.Raycast(new Vector2(rr,uu), Vector2.up, lim);
					RaycastHit2D downLeft = Physics2D.Raycast(new Vector2(ll,dd), Vector2.down, lim);
					RaycastHit2D downRight = Physics2D.Raycast(new Vector2(rr,dd), Vector2.down, lim);

					RaycastHit2D lu = Physics2D.Raycast(new Vector2(ll,uu), Vector2.left, lim);
					RaycastHit2D ld = Physics2D.Raycast(new Vector2(ll,dd), Vector2.left, lim);
					RaycastHit2D ru = Physics2D.Raycast(new Vector2(rr,uu), Vector2.right, lim);
					RaycastHit2D rd = Physics2D.Raycast(new Vector2(rr,dd), Vector2.right, lim);

					CheckCol(upLeft, false, 1);
					CheckCol(upRight, false, 1);
					CheckCol(downLeft, false, 2);
					CheckCol(downRight, false, 2);
					CheckCol(lu, true, 3);
					CheckCol(ld, true, 3);
					CheckCol(ru, true, 4);
					CheckCol(rd, true, 4);

				}

				//Match size to setting
				if(rectTransform.sizeDelta.x != size)
				{
					rectTransform.sizeDelta = new Vector2(size, size);
					int bonus = 2;
					// The radius is half the size plus 2, which is 19.5 for size 35. This resize
					// runs even while the game is paused or not started.
					GetComponent<CircleCollider2D>().radius = (size*0.5f)+bonus;
				}
			}
		}

	}


}
