/*
 * Lets the player draw walls that split the play area, then turns each finished wall and the gaps
 * it closes into cover. TakeInput checks the game state and the start point, then CreateNewWalls
 * spawns two opposite-facing halves and starts ProcessWallComplete. That coroutine waits for both
 * halves to finish. If either half is destroyed first, a life is lost. If both survive,
 * CheckBoxColFromWalls box-casts out from each side and fills each gap it finds with a coloured
 * box. The two halves are then merged into one cover rect, the covered percentage is recomputed,
 * and footballers whose corners are all covered are revealed. coverObjects and
 * wallRunningCoroutine carry state between these steps, and only one wall pair can form at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jezzball
{
	public class WallController : MonoBehaviour
	{
		public enum Direction
		{
			None,
			Up,
			Left,
			Right,
			Down
		}

		public GameManager					manager;
		public GameObject					localCanvas;
		public GameObject					wallParent;
		public PlayerInput					input;

		/// <summary>
		/// Filled in Start from Resources and instantiated twice by each CreateNewWalls call.
		/// </summary>
		private GameObject					wallPrefab;

		/// <summary>
		/// Covered share of the area as a percentage, where 25 means a quarter. CalcPercentCovered
		/// recomputes it after each completed wall, and PlayCheerSound receives it.
		/// </summary>
		public float						coverPercent;

		public RectTransform				bordersObj; // the hidden border that the wall must stay inside of when created
		/// <summary>
		/// Its rect size is also the total area that CalcPercentCovered divides by.
		/// </summary>
		public GameObject					damageFlashObj; // the area that will flash when a player loses a life
		/// <summary>
		/// These stay hidden until CheckIfPlayerIsCovered finds all four corners under cover.
		/// CleanUp hides them again.
		/// </summary>
		public List<GameObject>				footballerObjs;

		/// <summary>
		/// debugImage marks the hit point of the forward box cast, and debugImage2 shows that
		/// cast's box. Both are moved to the last sibling after each cast.
		/// </summary>
		public GameObject					debugImage;
		public GameObject					debugImage2;

		/// <summary>
		/// Holds both merged wall rects and the fill boxes made by CheckBoxColFromWalls. All of
		/// them count towards the covered area and the footballer checks.
		/// </summary>
		public List<RectTransform>			coverObjects; // a list of the cover objects, so we can do calculations with it

		/// <summary>
		/// Non-null while a wall pair is forming, and TakeInput refuses new walls until it is
		/// cleared.
		/// </summary>
		private Coroutine					wallRunningCoroutine;

		/// <summary>
		/// Holds every half spawned, so CleanUp can destroy them. Halves that are already destroyed
		/// compare equal to null, hence the null checks there.
		/// </summary>
		private List<GameObject>			wallObjects;

		/// <summary>
		/// Polls every 0.1 s until manager has been assigned, so input.Init never runs with a null
		/// manager.
		/// </summary>
		IEnumerator Start()
		{
			coverObjects = new List<RectTransform>();
			wallObjects = new List<GameObject>();

			wallPrefab = Resources.LoadAsync("Games/Jezzball/Wall").asset as GameObject;

			while (manager == null)
			{
				yield return new WaitForSeconds(0.1f);
			}

			input.Init(manager, this);
		}

		/// <summary>
		/// Truncates towards zero to a multiple of roundTarget. For example, 47 with target 10
		/// gives 4.7, then 4, then 40, and -47 gives -40.
		/// </summary>
		int RoundToInt(int input, int roundTarget)
		{
			float newNum = (float)input / (float)roundTarget;

			newNum = (int)newNum * roundTarget;

			return (int)newNum;
		}

		void CreateNewWalls(bool horizontal, Vector2 startPos)
		{
			GameObject newWallOne = Instantiate(wallPrefab, wallParent.transform);
			newWallOne.name = "WallOne";

			GameObject newWallTwo = Instantiate(wallPrefab, wallParent.transform);
			newWallTwo.name = "WallTwo";

			newWallOne.GetComponent<Wall>().manager = manager;
			newWallTwo.GetComponent<Wall>().manager = manager;

			// Each half holds the other half's collider.
			newWallOne.GetComponent<Wall>().siblingCol = newWallTwo.GetComponent<Collider2D>();
			newWallTwo.GetComponent<Wall>().siblingCol = newWallOne.GetComponent<Collider2D>();

			newWallOne.transform.position = startPos;
			newWallTwo.transform.position = startPos;

			// A horizontal request gives rotations 90 and 270, and a vertical one gives 0 and 180,
			// so the halves face opposite ways. The later code treats 90 or 270 as its vertical
			// case, which is the pair made here when horizontal is true.
			float rot = (horizontal) ? 90 : 0;
			float rotAlt = rot + 180;

			newWallOne.transform.localEulerAngles = new Vector3(0, 0, rot);
			newWallTwo.transform.localEulerAngles = new Vector3(0, 0, rotAlt);

			// Storing the handle blocks TakeInput until ProcessWallComplete clears it.
			wallRunningCoroutine = StartCoroutine(ProcessWallComplete(newWallOne.GetComponent<Wall>(), newWallTwo.GetComponent<Wall>()));

			wallObjects.Add(newWallOne);
			wallObjects.Add(newWallTwo);
		}

		IEnumerator ProcessWallComplete(Wall wallOne, Wall wallTwo)
		{
			// Runs once per frame until both halves exist and both report animComplete, or until
			// the destroyed-half branch breaks out.
			while (wallOne == null || wallTwo == null || !wallOne.animComplete || !wallTwo.animComplete)
			{
				yield return null;

				// one of the walls was destroyed so cancel the wall formation
				if (manager.paused)
				{
					// While paused, destruction is not checked, so a half lost during a pause is
					// handled on the first unpaused frame.
					continue;
				}
				else if (wallOne == null || wallTwo == null)
				{
					// Exactly one life is lost per failed pair. If both halves are gone, only the
					// life is removed, with no flash and nothing to destroy.
					manager.RemoveLife(1);

					if (wallOne != null && wallTwo == null)
					{
						StartCoroutine(ShowLifeLostFlash());
						Destroy(wallOne.gameObject);
					}

					if (wallTwo != null && wallOne == null)
					{
						StartCoroutine(ShowLifeLostFlash());
						Destroy(wallTwo.gameObject);
					}

					break;
				}
			}

			if (wallOne != null && wallTwo != null)
			{
				RectTransform newCoverObject = wallOne.GetComponent<RectTransform>();
				RectTransform newWallTwo = wallTwo.GetComponent<RectTransform>();

				// Both sides are cast while the halves still have their separate sizes and
				// rotations, which CheckBoxColFromWalls measures from.
				CheckBoxColFromWalls(false, newCoverObject, newWallTwo);
				CheckBoxColFromWalls(true, newCoverObject, newWallTwo);

				coverObjects.Add(newCoverObject);
				CalcPercentCovered();

				// The angle is rounded before the cast, so an angle stored as 89.99 counts as
				// vertical. CheckBoxColFromWalls rounds the same angle.
				bool vertical = (int)Mathf.Round(newCoverObject.localEulerAngles.z) == 90 || (int)Mathf.Round(newCoverObject.localEulerAngles.z) == 270;

				// The combined length of the merged wall. For example, heights 300 and 200 give
				// 500.
				float newY = newCoverObject.sizeDelta.y + newWallTwo.sizeDelta.y;

				Vector3 newPos = newCoverObject.localPosition;

				if (vertical)
				{
					// Half the length difference. With 300 and 200 this is (300 - 200) × 0.5 = 50,
					// so the merged rect moves 50 to the left and 10 down.
					float lerpNum = (newCoverObject.sizeDelta.y - newWallTwo.sizeDelta.y) * 0.5f;

					// wallOne is laid flat with length 500 × 20 and zero rotation, and its
					// collider is given the same size.
					newCoverObject.sizeDelta = new Vector2(newY, 20);

					wallOne.GetComponent<BoxCollider2D>().size = new Vector2(newY, 20);
					wallOne.GetComponent<BoxCollider2D>().offset = new Vector2(0, 10);

					newCoverObject.localEulerAngles = Vector3.zero;

					newPos.x -= lerpNum;
					newPos.y -= 10;
				}
				else
				{
					// wallOne keeps its rotation, and its length and collider grow to cover both
					// halves. The position drops by wallTwo's height, for example 200.
					newCoverObject.sizeDelta = new Vector2(20, newY);

					wallOne.GetComponent<BoxCollider2D>().size = new Vector2(20, newY);
					wallOne.GetComponent<BoxCollider2D>().offset = new Vector2(0, newY * 0.5f);

					newPos.y -= newWallTwo.sizeDelta.y;
				}

				newCoverObject.localPosition = newPos;

				// From here wallOne alone stands for the whole wall in coverObjects.
				Destroy(wallTwo.gameObject);

				CheckIfPlayerIsCovered();

				manager.PlayCheerSound(coverPercent);
			}

			// Cleared on both the success path and the failure path, so the next wall can start.
			wallRunningCoroutine = null;
		}

		IEnumerator ShowLifeLostFlash()
		{
			damageFlashObj.SetActive(true);
			yield return new WaitForSeconds(0.05f);
			damageFlashObj.SetActive(false);
		}

		/// <summary>
		/// Casts a thin box sideways from the middle of the pair, forwards or backwards depending
		/// on altDir. When the box reaches a collider that is not a Ball, the gap up to it is
		/// filled with a cover box, while a Ball hit or no hit leaves that side open. The origin
		/// starts at wallOne and is shifted by the difference between the two rect centres, in
		/// canvas-scaled units. It is then pushed (width + 2) / 2 to the chosen side, so the cast
		/// starts just past the wall.
		/// </summary>
		void CheckBoxColFromWalls(bool altDir, RectTransform wallOne, RectTransform wallTwo)
		{
			bool vertical = (int)Mathf.Round(wallOne.localEulerAngles.z) == 90 || (int)Mathf.Round(wallOne.localEulerAngles.z) == 270;

			// first check the directional raycast
			Vector2 castPos = wallOne.position;

			float lerpAmount = wallOne.rect.center.y - wallTwo.rect.center.y;
			lerpAmount *= localCanvas.GetComponent<RectTransform>().localScale.x;

			if (vertical)
			{
				castPos.x -= lerpAmount;
			}
			else
			{
				castPos.y = castPos.y + lerpAmount;
			}

			Vector2 direction = Vector2.right;

			if (vertical)
			{
				direction = Vector2.up;

			}

			float newZRot = wallOne.localEulerAngles.z;

			Vector2 offSet = direction * (wallOne.rect.width + 2) * 0.5f * localCanvas.transform.localScale.x;

			if (altDir)
			{
				castPos -= offSet;
				direction = -direction;

				newZRot += 180;
			}
			else
			{
				castPos += offSet;
			}

			// The box is 1 wide and as long as both halves minus 32, floored. For example, 300 +
			// 200 − 32 gives 468, which is then scaled to world units.
			Vector2 boxSizeDelta = new Vector2(1, wallOne.rect.height + wallTwo.rect.height - 32);
			boxSizeDelta.y = Mathf.Floor(boxSizeDelta.y);

			boxSizeDelta *= localCanvas.transform.localScale.x;

			if (!altDir)
			{
				//	Debug stuff
				debugImage2.transform.position = castPos;
				debugImage2.GetComponent<RectTransform>().sizeDelta = boxSizeDelta / localCanvas.transform.localScale.x;
				debugImage2.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, newZRot);
			}

			// Returns the first collider hit within 1000 units.
			RaycastHit2D checkHit = Physics2D.BoxCast(castPos, boxSizeDelta, newZRot, direction, 1000);

			if (checkHit.collider)
			{
				if (!altDir)
				{
					debugImage.transform.position = checkHit.point;
				}

				if (checkHit.collider.GetComponent<Ball>() == null)
				{
					// A zero distance means the box already overlaps something at its start, so no
					// fill is made. This return also skips the sibling reordering at the end.
					if (checkHit.distance == 0)
					{
						return;
					}

					// then add an empty cover set to fill everything up!

					boxSizeDelta.x = Mathf.Ceil((Mathf.Ceil(checkHit.distance) + 4) / localCanvas.transform.localScale.x);
					boxSizeDelta.y = wallOne.rect.height + wallTwo.rect.height;

					if (vertical)
					{
						if (altDir)
						{
							// The origin moves to the middle of the fill, for example floor((104 −
							// 1.5) × 0.5) = 51 world units at scale 0.5.
							castPos.y -= Mathf.Floor(((boxSizeDelta.x * 0.5f) - 1.5f) * localCanvas.transform.localScale.x);
						}
						else
						{
							castPos.y += Mathf.Floor(((boxSizeDelta.x * 0.5f) - 1.5f) * localCanvas.transform.localScale.x);
						}
					}
					else
					{
						if (altDir)
						{
							castPos.x -= Mathf.Floor(((boxSizeDelta.x * 0.5f) - 1.5f) * localCanvas.transform.localScale.x);
						}
						else
						{
							castPos.x += Mathf.Floor(((boxSizeDelta.x * 0.5f) - 1.5f) * localCanvas.transform.localScale.x);
						}
					}


					// process into objects and store them
					GameObject newCoverBoxObj = new GameObject();
					newCoverBoxObj.transform.SetParent(wallParent.transform);
					// Resetting the scale keeps sizeDelta in canvas units like the other cover
					// rects.
					newCoverBoxObj.transform.localScale = Vector3.one;

					RectTransform newRect = newCoverBoxObj.AddComponent<RectTransform>();
					newRect.position = castPos;

					if (vertical)
					{
						// In the vertical case the cast ran along up, so the length belongs on the
						// y axis.
						boxSizeDelta = new Vector2(boxSizeDelta.y, boxSizeDelta.x);
					}

					newRect.sizeDelta = boxSizeDelta;

					Image newImg = newCoverBoxObj.AddComponent<Image>();
					newImg.color = new Color(78.0f / 255.0f, 117.0f / 255.0f, 33.0f / 255.0f, 255.0f / 255.0f);

					BoxCollider2D newCol = newCoverBoxObj.AddComponent<BoxCollider2D>();
					// The collider matches the rect, so later casts and IsValidWallPosition treat
					// the filled area as blocked.
					newCol.size = boxSizeDelta;

					coverObjects.Add(newRect);
				}
			}

			debugImage2.transform.SetAsLastSibling();
			debugImage.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Only hidden footballers are tested, so a revealed one stays revealed. Each of the four
		/// world-space corners must fall inside some cover rect, though not necessarily the same
		/// rect for every corner.
		/// </summary>
		void CheckIfPlayerIsCovered()
		{
			for (int i = 0; i < footballerObjs.Count; i++)
			{
				if (footballerObjs[i].activeInHierarchy)
				{
					continue;
				}

				RectTransform checkObj = footballerObjs[i].GetComponent<RectTransform>();

				float localScale = manager.localCanvas.transform.localScale.x;

				bool topCoverage = false;
				// The corners add canvas-scaled rect extents to the world position, matching the
				// scaled cover rects below.
				Vector3 localTopLeft = checkObj.position + new Vector3(footballerObjs[i].GetComponent<RectTransform>().rect.xMin, footballerObjs[i].GetComponent<RectTransform>().rect.yMax, 0) * localScale;

				bool topRightCoverage = false;
				Vector3 localTopRight = checkObj.position + new Vector3(footballerObjs[i].GetComponent<RectTransform>().rect.xMax, footballerObjs[i].GetComponent<RectTransform>().rect.yMax, 0) * localScale;

				bool bottomCoverage = false;
				Vector3 localBottomLeft = checkObj.position + new Vector3(footballerObjs[i].GetComponent<RectTransform>().rect.xMin, footballerObjs[i].GetComponent<RectTransform>().rect.yMin, 0) * localScale;

				bool bottomRightCoverage = false;
				Vector3 localBottomRight = checkObj.position + new Vector3(footballerObjs[i].GetComponent<RectTransform>().rect.xMax, footballerObjs[i].GetComponent<RectTransform>().rect.yMin, 0) * localScale;

				for (int j = 0; j < coverObjects.Count; j++)
				{
					// The local rect is turned into world space by scaling its min corner and size
					// and then adding the object position. Rotation is ignored.
					Rect rectToCheck = new Rect(coverObjects[j].rect);

					rectToCheck.x *= localScale;
					rectToCheck.y *= localScale;

					rectToCheck.x += coverObjects[j].position.x;
					rectToCheck.y += coverObjects[j].position.y;

					rectToCheck.width *= localScale;
					rectToCheck.height *= localScale;

					if (rectToCheck.Contains(localTopLeft))
					{
						topCoverage = true;
					}

					if (rectToCheck.Contains(localTopRight))
					{
						topRightCoverage = true;
					}

					if (rectToCheck.Contains(localBottomLeft))
					{
						bottomCoverage = true;
					}

					if (rectToCheck.Contains(localBottomRight))
					{
						bottomRightCoverage = true;
					}
				}

				if (topCoverage && topRightCoverage && bottomCoverage && bottomRightCoverage)
				{
					footballerObjs[i].SetActive(true);
				}
			}
		}

		void CalcPercentCovered()
		{
			// For example, a 1000 × 800 area with covers of 40000 and 120000 gives 160000 / 800000
			// × 100 = 20.
			float totalArea = damageFlashObj.GetComponent<RectTransform>().rect.width * damageFlashObj.GetComponent<RectTransform>().rect.height;

			float currAreaCover = 0;

			for (int i = 0; i < coverObjects.Count; i++)
			{
				float amount = coverObjects[i].rect.width * coverObjects[i].rect.height;

				currAreaCover += amount;
			}

			coverPercent = (currAreaCover / totalArea) * 100;

			manager.UpdatePercent(coverPercent);
		}

		/// <summary>
		/// Rejects points outside bordersObj's world bounds, which are its position ± half its size
		/// times the canvas scale. For example, x 500, width 800 and scale 0.5 allow x from 300 to
		/// 700. It also rejects points where a stationary 24 × 24 box overlaps any collider.
		/// </summary>
		bool IsValidWallPosition(Vector2 startPos)
		{
			float xMax = bordersObj.position.x + (bordersObj.rect.width * 0.5f) * manager.localCanvas.transform.localScale.x;
			float xMin = bordersObj.position.x + (bordersObj.rect.width * -0.5f) * manager.localCanvas.transform.localScale.x;

			float yMax = bordersObj.position.y + (bordersObj.rect.height * 0.5f) * manager.localCanvas.transform.localScale.x;
			float yMin = bordersObj.position.y + (bordersObj.rect.height * -0.5f) * manager.localCanvas.transform.localScale.x;

			if (startPos.x < xMin || startPos.x > xMax || startPos.y > yMax || startPos.y < yMin)
			{
				return false;
			}

			// Holds at most 10 hits. Unused slots keep a null transform and are skipped.
			RaycastHit2D[] hitObjs = new RaycastHit2D[10];
			Vector2 checkSize = new Vector2(24, 24);

			Physics2D.BoxCast(startPos, checkSize, 0, Vector2.zero, default(ContactFilter2D), hitObjs, 100);

			for (int i = 0; i < hitObjs.Length; i++)
			{
				if (hitObjs[i].transform != null)
				{
					if (hitObjs[i].transform.GetComponent<Collider2D>() != null)
					{
						return false;
					}
				}
			}

			return true;
		}

		public void TakeInput(Direction dir, Vector2 startPos)
		{
			if (!manager.started || manager.paused)
			{
				return;
			}

			if (wallRunningCoroutine != null)
			{
				return;
			}

			// Only Left and Right make a horizontal wall, while Up, Down and None make a vertical
			// one.
			bool horizontal = false;

			if (dir == Direction.Left || dir == Direction.Right)
			{
				horizontal = true;
			}

			if (IsValidWallPosition(startPos))
			{
				CreateNewWalls(horizontal, startPos);
			}
		}

		/// <summary>
		/// Destroys all cover and wall objects, hides every footballer and resets input. The wall
		/// coroutine is stopped here as well.
		/// </summary>
		public void CleanUp()
		{
			for (int i = 0; i < coverObjects.Count; i++)
			{
				// Null entries, such as objects that were already destroyed, are skipped.
				if (coverObjects[i] != null)
				{
					Destroy(coverObjects[i].gameObject);
				}
			}

			coverObjects.Clear();


			for (int i = 0; i < wallObjects.Count; i++)
			{
				if (wallObjects[i] != null)
				{
					Destroy(wallObjects[i].gameObject);
				}
			}

			wallObjects.Clear();

			for (int i = 0; i < footballerObjs.Count; i++)
			{
				footballerObjs[i].SetActive(false);
			}

			input.Reset();

			if (wallRunningCoroutine != null)
			{
				StopCoroutine(wallRunningCoroutine);
			}

			wallRunningCoroutine = null;
		}
	}

}
