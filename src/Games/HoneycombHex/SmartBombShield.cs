using UnityEngine;
using System;

namespace Games.HoneycombHex
{
	/// <summary>
	/// Smart bomb shield.
	/// </summary>
	public class SmartBombShield : SmartBombBase, IClickable
	{
		/// <summary>
		/// Runs the base setup first, so the manager is available before its sprite table is read.
		/// </summary>
		public override void Start()
		{
			base.Start();
			
			// Set the smart bomb sprite
			GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[5];
		}

		/// <summary>
		/// Shield the rockon when pressed.
		/// </summary>
		public override void ClickAction()
		{
			// Lazy rockOn code from Honeycomb Hex
			// No need to relocate inventory slots
			if (manager.monoTimeActivated > manager.rockOnTimeActivated)
			{
				// Reset mono rock on time
				manager.monoTimeActivated = 0.0f;

				// Whichever effect started more recently is cancelled, because activation times
				// compare as timestamps and zero marks an effect as off. Zeroing the bar makes it
				// remove and destroy itself on its next counting Update.
				var monoTimer = manager.timers.Find(x => x.type == Timer.Type.Mono);
				if (monoTimer != null)
				{
					// Explode timer
					monoTimer.SetCountDown(0.0f);
				}
			}
			else
			{
				// Turn rock offs
				foreach (var crystal in manager.activeCrystals.FindAll(x => x.timeOfLastRockOn == manager.rockOnTimeActivated && x.rockAdded == true))
				{
					// The Unity null check also skips crystals whose object is already gone.
					if (!crystal || crystal.destroyed)
					{
						continue;
					}

					crystal.RockOn(false);
				}

				// Reset rockOn time
				manager.rockOnTimeActivated = 0.0f;

				var rockOnTimer = manager.timers.Find(x => x.type == Timer.Type.RockOn);
				if (rockOnTimer != null)
				{
					// Explode the timer
					rockOnTimer.SetCountDown(0.0f);
				}
			}

			// The slot stops holding this bomb before the destroy coroutine starts.
			manager.inventory[slot].Remove(this);
			StartCoroutine(Destroy());
		}
	}
}
