/*
 * Draggable bomb that crushes every crystal within a radius of the target crystal and pushes the
 * crystals above the target outward. During a drag, UpdateSelection adds crystals to or drops them
 * from the manager's smartBombSelectedCrystals by their distance from the target. Release crushes
 * the selection, gives each non-falling active crystal above the target an outward push that grows
 * as it gets nearer, records the explosion time and stops generation, then plays the sound and
 * camera shake. With no valid target the bomb returns to its slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Games.HoneycombHex
{
	public class SmartBombDynamite : SmartBombBase, IDraggable
	{
		//---Unity Lifecycle---
		public override void Start()
		{
			base.Start();
			GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[0];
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
			// Only boundary crystals are rejected, so unlike the colour bombs a rock can be the
			// target.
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
			UpdateSelection();
			//This actually helps with the "glitch" when FastForwarding with Dynamite dragging, trying to release the bomb e.g in the center sometimes the 
			//6 crystals around around stay highlighted
			if (manager.smartBombDragTarget != null && manager.smartBombSelectedCrystals.Count > 0 && !manager.gameOver && !manager.gamePaused)
			{
				manager.hasBombUsed = true;
				manager.inventory[slot].Remove(this);
				manager.ActionAfterUserInput();

				Crystal t = manager.smartBombDragTarget;
				foreach (Crystal c in manager.smartBombSelectedCrystals)
				{
					if (c == null || c.destroyed)
						continue;
					// Rocked crystals inside the blast are crushed too, after their scale is
					// restored.
					if (c.rockLevel > 0)
					{
						StartCoroutine(c.AlterScale(1, 0, true));
					}
					c.Crush();
				}
				manager.ActionAfterCrushingSeveralCrystals(manager.smartBombSelectedCrystals, false);
				//Detonation--
				List<Crystal> crystalsAffected = manager.activeCrystals.FindAll(x => !x.fallingDown);
				foreach (Crystal c in crystalsAffected)
				{
					if (c == null || c.destroyed)
						continue;
					// Only crystals higher than the centre in local y get pushed.
					if (c.transform.localPosition.y > t.transform.localPosition.y)
					{
						Vector2 dif = c.transform.localPosition - t.transform.localPosition;
						float maxDistance = (manager.shortestHexagonRadius * (6 + manager.dynamiteRadius));
						float ratio = 4;
						float maxVelocity = manager.shortestHexagonRadius * 4;
						if (dif.magnitude < maxDistance)
						{
							// The push is (maxVelocity + maxDistance - distance) * 4 along the
							// direction away from the centre; with shortestHexagonRadius 1 and
							// dynamiteRadius 1, maxDistance is 7 and maxVelocity 4, so a crystal 2
							// units away gains 36 and one 6 units away gains 20.
							c.GetComponent<Rigidbody2D>().velocity += dif.normalized * (maxVelocity + maxDistance - dif.magnitude) * ratio;
						}
					}
					// Written inside the loop, so these fields are set once per listed crystal and
					// stay untouched if the list is empty.
					manager.dynamiteUsedTime = Time.time;
					manager.freezeGenerationAfterExplosion = true;
				}
				manager.smartBombSelectedCrystals.Clear();
				StartCoroutine(Destroy());
				manager.PlayExplosionSound(true);
				manager.StartCameraShake(2, 0.75f);
			}
			else
			{
				StartCoroutine(Return());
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
					if (c == null || c.destroyed)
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
			return (c.boundaryType > 0);
		}

		private bool ConditionsToAddToSelections(Crystal c)
		{
			// Local-space distance test against dynamiteRadius * 2 * shortestHexagonRadius plus a
			// 0.05 tolerance; with radius 1 and hexagon radius 0.5, crystals within 1.05 units are
			// chosen.
			return ((manager.smartBombDragTarget.transform.localPosition - c.transform.localPosition).magnitude <= manager.dynamiteRadius * manager.shortestHexagonRadius * 2 + 0.05f);
		}

		private bool ConditionsToRemoveFromSelections(Crystal c)
		{
			// The exact complement, so each active crystal is either added or removed as the
			// target moves.
			return !ConditionsToAddToSelections(c);
		}
	}
}
