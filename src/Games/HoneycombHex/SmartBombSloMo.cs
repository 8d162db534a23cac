/*
 * Smart bomb that, when clicked, starts slow motion with its sound, adds a SloMo timer showing its
 * own sprite, marks time warp as used, then leaves its inventory slot and destroys itself.
 */
using UnityEngine;
using System;

namespace Games.HoneycombHex
{
	public class SmartBombSloMo : SmartBombBase, IClickable
	{
		public override void Start()
		{
			base.Start();

			// set the smart bomb sprite
			GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[2];
		}

		public override void ClickAction()
		{
			manager.StartSlowMotion(true);
			manager.PlaySlowMoSound(true);
			// The timer length is the product of the two settings, e.g. a duration of 4 and time
			// scale 0.5 gives 2.
			manager.AddTimer(manager.slowMotionDuration * manager.slowMotionTimeScale, new Color(0.5f, 1f, 0.5f), GetComponent<SpriteRenderer>().sprite, Timer.Type.SloMo);

			manager.hasTimeWarpUsed = true;

			manager.inventory[slot].Remove(this);
			StartCoroutine(Destroy());
		}
	}
}
