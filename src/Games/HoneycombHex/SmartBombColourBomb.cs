/*
 * Draggable bomb that, when released over a crystal, crushes every active crystal of that
 * crystal's colour. During a drag, Update calls UpdateSelection each frame to fill the manager's
 * shared smartBombSelectedCrystals with same-coloured crystals that have no rock, scaling them to
 * the miniature factor and scaling dropped ones back to 1. Release refreshes the selection, then
 * either spends the bomb (crushing the selection and notifying the manager) or starts Return.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Games.HoneycombHex
{
	public class SmartBombColourBomb : SmartBombBase, IDraggable
	{
		//---Unity Lifecycle---
		public override void Start()
		{
			base.Start();
			GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[1];
		}

		private void Update()
		{
			if (manager.smartBombDraggingInProgress && isDragged)
			{

				UpdateSelection();

			}
		}
		//---Main Methods---

		public override void PickUp()
		{
		}

		public override void Drag(Crystal c)
		{
			// Rocks and boundary crystals cannot be targets; hovering one clears the target, and
			// UpdateSelection turns that into an empty selection.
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
			//This actually helps with the "glitch" when FastForwarding with Colour Bomb dragging, trying to release the bomb e.g in the center sometimes the 
			//6 crystals around around stay highlighted
			UpdateSelection();
			// All four conditions must hold to spend the bomb; otherwise it flies back to its slot
			// untouched.
			if (manager.smartBombDragTarget != null && manager.smartBombSelectedCrystals.Count > 0 && !manager.gameOver && !manager.gamePaused)
			{
				manager.hasColourBombUsed = true;
				manager.inventory[slot].Remove(this);
				manager.ActionAfterUserInput();

				foreach (Crystal c in manager.smartBombSelectedCrystals)
				{
					if (c == null)
						continue;
					if (c.rockLevel > 0)
					{
						StartCoroutine(c.AlterScale(1, 0, true));
					}
					c.Crush();
				}
				manager.ActionAfterCrushingSeveralCrystals(manager.smartBombSelectedCrystals, false);
				manager.smartBombSelectedCrystals.Clear();
				manager.PlayColorBombSound();
				StartCoroutine(Destroy());
				
			}

			else
			{
				StartCoroutine(Return());

			}
		}

		private void UpdateSelection()
		{
			// Game over or pause cancels the drag: the bomb returns, the shared flags reset, and
			// clearing the target makes the next block unselect everything.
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
				// k is the crystal's index in the selection, or -1, so a crystal is never added
				// twice or removed when absent.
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
			return (c.rockLevel > 0 || c.boundaryType > 0);
		}

		private bool ConditionsToAddToSelections(Crystal c)
		{
			// The target itself passes this test, since Drag rejects rocked targets, so a set
			// target gives a non-empty selection.
			return (c.color == manager.smartBombDragTarget.color) && (c.rockLevel == 0);
		}

		private bool ConditionsToRemoveFromSelections(Crystal c)
		{
			return (c.color != manager.smartBombDragTarget.color || c.rockLevel > 0);
		}
	}
}
