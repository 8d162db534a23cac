/*
 * Watches crystals touching the top boundary outside puzzle mode. A crystal connected to the
 * ground triggers game over once and is blackened. It also spawns a black dark rune at its
 * position.
 */
namespace Games.HoneycombHex
{
	using UnityEngine;

	public class TopBoundary : MonoBehaviour
	{
		HoneycombHexGameManager manager;
	
		// Use this for initialization
		void Start()
		{
			// enable top trigger collider immediately
			GetComponent<Collider2D>().enabled = true;
		}
	
		void Awake()
		{
			// find manager object
			manager = Camera.main.GetComponent<HoneycombHexGameManager>();
		}

		/// <summary>
		/// Enter and Stay both run the check, so a crystal resting against the boundary is tested
		/// every physics step, not only on first contact.
		/// </summary>
		void OnCollisionEnter2D(Collision2D collision)
		{
			Check(collision);
		}

		void OnCollisionStay2D(Collision2D collision)
		{
			Check(collision);
		}

		void Check(Collision2D collision)
		{
			// only check for collision if NOT in puzzle mode
			if (manager.puzzleModeEnabled)
			{
				return;
			}

			// The causedGameOver flag makes each crystal trigger this block at most once, even
			// though Stay keeps firing.
			if (collision.gameObject.GetComponent<Crystal>().IsConnectedToTheGround() && collision.gameObject.GetComponent<Crystal>().causedGameOver == false)
			{
				if (manager.gameOver == false)
				{
					// GameOver runs only for the first offending crystal; later ones are still
					// blackened and each gets its own rune.
					manager.GameOver();
					
					// Only on that first game over, the boundary moves up by four shortest hexagon
					// radii.
					transform.localPosition = transform.localPosition + new Vector3(0.0f, manager.shortestHexagonRadius * 4.0f);
				}
				
				// turn black
				collision.gameObject.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().color = Color.black;
				collision.gameObject.GetComponent<Crystal>().color = Color.black;

				// set caused game over
				collision.gameObject.GetComponent<Crystal>().causedGameOver = true;

				GameObject darkRune = (GameObject)GameObject.Instantiate(manager.darkRunePrefab);
				// The rune takes the crystal's x and y but keeps the prefab's own z.
				darkRune.transform.position = new Vector3(collision.gameObject.transform.position.x, collision.gameObject.transform.position.y, darkRune.transform.position.z);
				darkRune.GetComponent<DarkRune>().speed = 5.0f;
				darkRune.GetComponent<SpriteRenderer>().color = Color.black;
			}
		}
	}
}
