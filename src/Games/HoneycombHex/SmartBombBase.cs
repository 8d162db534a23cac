/*
 * Shared base for smart bombs that turns mouse events into click or drag actions; subclasses mark
 * themselves IClickable or IDraggable and override ClickAction, PickUp, Drag and Release.
 * OnPointerDown records the start position, sets the manager's smartBombDraggingInProgress and
 * disables the collider. OnMouseDrag then, each frame, raycasts for a Crystal under the pointer,
 * passes it to Drag and moves the bomb. OnPointerUp calls Release and clears the shared drag
 * state. The Destroy and Return coroutines serve subclasses: Destroy hides and later removes a
 * spent bomb, and Return slides an unspent one back to where it was picked up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Games.HoneycombHex
{
	public class SmartBombBase : MonoBehaviour
	{
		//---Attributes---------------------=
		[HideInInspector]
		public int slot;

		protected HoneycombHexGameManager manager;
		protected bool isDragged;
		protected Vector3 originalPosition;

		//---Methods--------------------------
		void OnGUI()
		{

		}

		public virtual void Awake()
		{
			manager = Camera.main.GetComponent<HoneycombHexGameManager>();
			
		}
		public virtual void Start()
		{

		}

		/// <summary>
		/// A bomb disabled mid-drag snaps back and gets its collider back, so it is not left
		/// stranded with the collider off.
		/// </summary>
		public void OnDisable()
		{
			if (isDragged)
			{
				transform.position = originalPosition;
				GetComponent<BoxCollider2D>().enabled = true;
			}
		}

		public void OnMouseUpAsButton()
		{
			OnPointerUpAsButton();
		}

		public void OnMouseDown()
		{
			OnPointerDown();
		}

		public void OnMouseUp()
		{
			OnPointerUp();
		}

		public void OnMouseDrag()
		{
			// Only draggable bombs follow the pointer, and only after OnPointerDown has started a
			// drag.
			if (this is IDraggable)
			{
				if (!manager.smartBombDraggingInProgress)
					return;
				// Convert from Mouse Position to World Position then send a raycast
				Vector3 pos = Camera.main.ScreenToWorldPoint(PointerPosition());
				// A zero-direction ray works as a point query. The bomb's own collider was
				// disabled on pickup, so the hit cannot be the bomb itself.
				RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

				// If that ray hit something
				if (hit && hit.transform.gameObject.GetComponent<Crystal>() != null)
				{
					Drag(hit.transform.gameObject.GetComponent<Crystal>());
				}
				else
				{
					Drag(null);
				}

				//MOVE BOMB
				MoveBomb();

			}
		}

		private void MoveBomb()
		{
			transform.position = Camera.main.ScreenToWorldPoint(PointerPosition());
			// Two units nearer the camera than the slot, less 0.001 per remaining item; a slot at
			// z 0 with 2 items gives -2 + 0.001 - 0.002 = -2.001.
			transform.position = new Vector3(transform.position.x, transform.position.y,
				manager.inventory[slot].transform.position.z - 2 + 0.001f - 0.001f * manager.inventory[slot].items.Count);
		}

		public void OnPointerUpAsButton()
		{
			if (manager.gameOver || manager.gamePaused)
				return;
			// While the manager waits for crystals to settle, input is ignored until all have
			// snapped.
			if (manager.waitToRest && !manager.allSnapped)
				return;
			if (this is IClickable)
			{
				ClickAction();
			}
		}

		public virtual void ClickAction()
		{

		}

		public void OnPointerDown()
		{

			if (manager.gameOver || manager.gamePaused)
				return;
			if (manager.waitToRest && !manager.allSnapped)
				return;
			if (this is IDraggable)
			{
				originalPosition = transform.position;
				manager.smartBombDraggingInProgress = true;
				isDragged = true;
				GetComponent<BoxCollider2D>().enabled = false;
				// Crystals are frozen only in the settling state, and OnPointerUp unfreezes them
				// under the same condition.
				if (manager.waitToRest)
				{
					manager.FreezeCrystals(true);
				}
				PickUp();
			}

			//This means if user switches control of another direction first, then picks up other smart bomb, cancel the direction change command
			if (manager.switchControlInProgress == true)
			{
				manager.switchControlInProgress = false;
				StartCoroutine(manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count - 1].AlterScale(1, 3, true));
				manager.switchControlFirstSelected.Remove(manager.switchControlFirstSelected[manager.switchControlFirstSelected.Count - 1]);
			}
		}

		public virtual void PickUp()
		{

		}

		protected Vector3 PointerPosition()
		{
			return Input.mousePosition;
		}

		public virtual void Drag(Crystal c)
		{

		}



		public void OnPointerUp()
		{
			if (this is IDraggable)
			{
				if (!manager.smartBombDraggingInProgress)
					return;
				Release();
				manager.smartBombDragTarget = null;
				manager.smartBombDraggingInProgress = false;
				isDragged = false;
				if (manager.waitToRest)
				{
					manager.FreezeCrystals(false);
				}
			}
		}


		public virtual void Release()
		{

		}

		protected IEnumerator Destroy()
		{
			GetComponent<Renderer>().enabled = false;
			GetComponent<BoxCollider2D>().enabled = false;
			// The bomb is hidden at once but lives five seconds longer, which keeps the crystal
			// scale coroutines started on it running; the usage count rises only then.
			yield return new WaitForSeconds(5);
			manager.numberOfBombsUsed++;
			Destroy(gameObject);
		}

		protected IEnumerator Return()
		{
			float offset;
			Vector3 toTravel;
			// Dividing by timeScale keeps the return at 500 units per real second.
			float speed = 500 / Time.timeScale;
			Vector3 rest = originalPosition - transform.position;
			while (rest.magnitude > 0)
			{
				toTravel = speed * Time.deltaTime * (originalPosition - transform.position).normalized;
				// The last step is clamped to the remaining distance, so the bomb lands exactly on
				// originalPosition instead of overshooting it.
				if (rest.magnitude > toTravel.magnitude)
				{
					rest = originalPosition - (transform.position + toTravel);
					offset = toTravel.magnitude;
				}
				else
				{
					offset = rest.magnitude;
					rest = Vector3.zero;
				}
				transform.position += offset * (originalPosition - transform.position).normalized;
				yield return null;
			}
			// The collider returns only on arrival, so the bomb cannot be grabbed in flight.
			GetComponent<BoxCollider2D>().enabled = true;
			yield break;
		}
	}



}
