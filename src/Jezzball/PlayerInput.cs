/*
 * Turns a press-and-drag into at most one wall request per press. A press records the start point.
 * While the press is held, the first drag beyond 20 units along x or y calls
 * WallController.TakeInput with that direction and the start point. Release re-arms it for the
 * next drag. Input is read from the first touch when any touch exists, otherwise from the left
 * mouse button.
 */
using UnityEngine;

namespace Jezzball {
	public class PlayerInput : MonoBehaviour {

		public GameObject startPosObj;
		bool wallCreated = false;
		GameManager manager;
		WallController wallController;
		Vector2 startPos = Vector2.zero;
		const float swipeOffset = 20.0f;

		/// <summary>
		/// Must be called before walls can be made, since Update skips the swipe check while
		/// wallController is null.
		/// </summary>
		public void Init( GameManager _manager, WallController _wallController ) {
			manager = _manager;
			wallController = _wallController;
		}

		public void Reset() {
			wallCreated = false;
			startPos = Vector2.zero;
		}

		void ShowDragAreaImage() {
			startPosObj.SetActive(true);
			startPosObj.GetComponent<RectTransform>().position = startPos;
		}

		bool GetInputDown() {

			if( Input.touches != null && Input.touches.Length > 0 ) {
				return Input.touches[0].phase == TouchPhase.Began;
			}
			return Input.GetMouseButtonDown(0);
		
		}

		bool GetInputHeld() {

			if( Input.touches != null && Input.touches.Length > 0)
			{
				bool result = Input.touches[0].phase == TouchPhase.Began || Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary;
				return result;
			}
			
			return Input.GetMouseButton(0);
		}

		bool GetInputUp() {
			if( Input.touches != null && Input.touches.Length > 0) {
				return Input.touches[0].phase == TouchPhase.Ended;
			}
			return Input.GetMouseButtonUp(0);
		}

		Vector3 GetInputPos() {
			if( Input.touches.Length > 0 ) {
				return Input.touches[0].position;
			}
			return Input.mousePosition;
		}

		// Update is called once per frame
		void Update () {

			if( manager != null ) {
				// Only gates when a manager is set; with no manager, swipes are read even before
				// the game starts.
				if( !manager.started || manager.paused ) {
					if(startPosObj.activeInHierarchy) {
						startPosObj.SetActive(false);
					}
					return;
				}
			}

			if( GetInputDown() ) {
				startPos = GetInputPos();
			}

			// wallCreated keeps a long drag from firing repeatedly; only a release clears it.
			if( GetInputHeld() && !wallCreated && wallController != null ) {
				// Horizontal is tested before vertical, so a diagonal drag past both limits picks
				// left or right. Example: start (100,100), now (75,60) gives 25 > 20, so Left.
				if( startPos.x - GetInputPos().x > swipeOffset ) {
					wallController.TakeInput( WallController.Direction.Left, startPos );
					wallCreated = true;
				} else if( startPos.x - GetInputPos().x < -swipeOffset ) {
					wallController.TakeInput( WallController.Direction.Right, startPos );
					wallCreated = true;
				} else if( startPos.y - GetInputPos().y > swipeOffset ) {
					wallController.TakeInput( WallController.Direction.Down, startPos );
					wallCreated = true;
				} else if( startPos.y - GetInputPos().y < -swipeOffset ) {
					wallController.TakeInput( WallController.Direction.Up, startPos );
					wallCreated = true;
				}
			}
			
			// Release clears the flag so the next press can build another wall.
			if( GetInputUp() ) {
				wallCreated = false;
				startPosObj.SetActive(false);
			}

		}
	}
}
