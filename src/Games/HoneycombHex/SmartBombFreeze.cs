/*
 * Clickable bomb that, when tapped, starts the manager's freeze, shows a blue freeze timer for
 * freezeDuration with this bomb's sprite, counts the use, removes itself from its slot and
 * schedules its own removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Games.HoneycombHex
{
	public class SmartBombFreeze : SmartBombBase, IClickable
	{
		//---Unity Lifecycle---
		public override void Start()
		{
			base.Start();
			GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[4];
		}

		//---Main methods---
		public override void ClickAction()
		{
			manager.StartFreezeAction(true);
			manager.AddTimer(manager.freezeDuration, new Color(0.3f, 0.4f, 1), GetComponent<SpriteRenderer>().sprite, Timer.Type.Freeze);
			manager.freezeUsed++;
			manager.inventory[slot].Remove(this);
			StartCoroutine(Destroy());
		}
	}
}
