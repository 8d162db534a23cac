/*
 * Draggable bomb that recolours every crystal matching a target crystal's colour to the picker's
 * chosen colour; a quick tap cycles that colour instead. Start reads the slot's pickedColorNumber
 * for pickedIndex and pickedColor, so all pickers in a slot share one choice. Update rebuilds the
 * manager's smartBombSelectedCrystals from the active crystals of the target's colour. Release
 * either applies the new colour and sprite to each selected crystal and spends the picker, or
 * returns it and, if released within 0.3 s of pickup, advances the colour for every picker in the
 * slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Games.HoneycombHex
{
	public class SmartBombColourPicker : SmartBombBase, IDraggable
	{
		public Color pickedColor;
		public int pickedIndex;
		/// <summary>
		/// Time.time at pickup, compared in Release to tell a tap from a drag.
		/// </summary>
		private float timeOfPickUp;
		public override void Start()
		{
			base.Start();
			GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[3];
			pickedIndex = manager.inventory[slot].pickedColorNumber;
			// pickedIndex indexes both selectedColorOptions and hexSprites, so those arrays need
			// the same order.
			pickedColor = manager.selectedColorOptions[pickedIndex];
			GetComponent<SpriteRenderer>().color = Color.white;
		}


		private void Update()
		{
			if (manager.smartBombDraggingInProgress && isDragged)
			{

				UpdateSelection();

			}
		}

		public override void PickUp()
		{
			timeOfPickUp = Time.time;
		}

		public override void Drag(Crystal c)
		{
			if (c != null && !DragTargetRestrictions(c))
			{
				manager.smartBombDragTarget = c;
			}
			else
			{
				manager.smartBombDragTarget = null;
			}
		}

		public override void Release()
		{
			//This actually helps with the "glitch" when FastForwarding with Colour Picker dragging, trying to release the picker e.g in the center sometimes the 
			//6 crystals around around stay highlighted
			UpdateSelection();
			if (manager.smartBombDragTarget != null && manager.smartBombSelectedCrystals.Count > 0 && !manager.gameOver && !manager.gamePaused)
			{
				manager.hasHexPickerUsed = true;
				manager.inventory[slot].Remove(this);
				manager.ActionAfterUserInput();

				foreach (Crystal c in manager.smartBombSelectedCrystals)
				{
					if (c == null)
						continue;
					c.color = pickedColor;
					c.hexSpriteIndex = pickedIndex;
					// The visible hexagon is the SpriteChild child's sprite, picked by the new
					// colour index.
					c.gameObject.transform.Find("SpriteChild").GetComponent<SpriteRenderer>().sprite = manager.hexSprites[c.hexSpriteIndex];
					StartCoroutine(c.AlterScale(1, 0, true));
				}
				manager.PlaySwapSound();
				manager.smartBombSelectedCrystals.Clear();
				StartCoroutine(Destroy());
			}

			else
			{
				StartCoroutine(Return());
				//if smartbomb released withing 0.3 seconds, return to inventory and spin the color!
				if (Time.time < timeOfPickUp + 0.3f * Time.timeScale)
				{
					// Wraps at nbOfColours: with 4 colours, index 3 goes to 0.
					manager.inventory[slot].pickedColorNumber = (manager.inventory[slot].pickedColorNumber + 1) % manager.nbOfColours;
					// The foreach casts each item to SmartBombColourPicker, so this slot must hold
					// only pickers.
					foreach (SmartBombColourPicker s in manager.inventory[slot].items)
					{
						s.pickedIndex = manager.inventory[slot].pickedColorNumber;
						s.pickedColor = manager.selectedColorOptions[s.pickedIndex];
						s.GetComponent<SpriteRenderer>().color = Color.white;
						s.GetComponent<SpriteRenderer>().sprite = manager.hexSprites[s.pickedIndex];
					}
				}
			}
		}
		private void UpdateSelection()
		{
			if (manager.gameOver || manager.gamePaused)
			{
				if (manager.smartBombDraggingInProgress && isDragged)
				{
					StartCoroutine(Return());
					manager.smartBombDraggingInProgress = false;
					isDragged = false;
				}
				manager.smartBombDragTarget = null;
			}
			if (manager.smartBombDragTarget == null)
			{
				foreach (Crystal c in manager.smartBombSelectedCrystals)
				{
					if (c == null)
						continue;
					StartCoroutine(c.AlterScale(1, 0, true));
				}

				manager.smartBombSelectedCrystals.Clear();
				return;
			}

			foreach (Crystal c in manager.activeCrystals)
			{
				if (c == null || c.destroyed)
					continue;
				int k = manager.smartBombSelectedCrystals.FindIndex(x => x == c);
				if (ConditionsToAddToSelections(c) && k == -1)
				{
					manager.smartBombSelectedCrystals.Add(c);
					c.StartCoroutine(c.AlterScale(manager.cDrawMiniatureFactor, 0, true));
				}
				else if (ConditionsToRemoveFromSelections(c) && k != -1)
				{
					manager.smartBombSelectedCrystals.Remove(c);
					StartCoroutine(c.AlterScale(1, 0, true));
				}
			}
		}


		private bool DragTargetRestrictions(Crystal c)
		{
			// Besides rocks and boundaries, a target already in the picked colour is rejected, so
			// a target always differs from the new colour.
			return (c.rockLevel > 0 || c.boundaryType > 0 || c.color == pickedColor);
		}

		private bool ConditionsToAddToSelections(Crystal c)
		{
			return (c.color == manager.smartBombDragTarget.color) && (c.rockLevel == 0);
		}

		private bool ConditionsToRemoveFromSelections(Crystal c)
		{
			return (c.color != manager.smartBombDragTarget.color || c.rockLevel > 0);
		}
	}
}
