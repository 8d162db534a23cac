/*
 * Keeps a stack of bought smart bombs of one type in a UI slot, with a count label, a buy button
 * and a shrinking cooldown bar. Awake caches the manager from the main camera and the child
 * objects, and Start then locks or unlocks the slot according to the manager's inventory flag. Buy
 * checks Available, spawns a bomb through the manager's NewSmartBomb and Add, then runs
 * ShaderLoading, which keeps the plus button disabled for disableDuration seconds. Bombs call
 * Remove on their own slot when they are spent, and every Add or Remove refreshes the count, the
 * stacked renderers and the button state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Games.HoneycombHex
{
	public class InventorySlot : MonoBehaviour
	{
		/// <summary>
		/// Seconds the plus button stays disabled after each purchase; it also divides the elapsed
		/// time when sizing the cooldown bar.
		/// </summary>
		public float disableDuration;
		public int maxItems;
		public int price;
		/// <summary>
		/// Cast to int to index manager.smartBombSprites and passed to NewSmartBomb, so the enum
		/// order has to match that sprite array.
		/// </summary>
		public HoneycombHexGameManager.SmartBombType type;

		[HideInInspector]
		public List<SmartBombBase> items;
		/// <summary>
		/// Copied into each spawned bomb's slot field, which bombs use to reach
		/// manager.inventory[slot], so it has to equal this slot's position in that list.
		/// </summary>
		public int number;
		public bool unlocked;


		[HideInInspector]
		public int pickedColorNumber;
		private Button plusButton;
		private HoneycombHexGameManager manager;
		private Text numberOfItemsText;
		private RawImage shaderRawImage;
		/// <summary>
		/// False while the cooldown coroutine runs; UpdateButtonDisability keeps the plus button
		/// non-interactable until it is true again.
		/// </summary>
		private bool shaderLoadingFinished = true;

		//---Unity Lifecycle---
		private void Awake()
		{
			manager = Camera.main.GetComponent<HoneycombHexGameManager>();

			numberOfItemsText = transform.Find("NumberOfItemsText").GetComponent<Text>();
			plusButton = transform.Find("PlusButton").GetComponent<Button>();
			shaderRawImage = transform.Find("ShaderQuad").GetComponent<RawImage>();

			// Applies the serialized unlocked flag early; Start applies it again once the
			// manager's inventory flag has been checked.
			Lock(!unlocked);

			GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.3f, 0.3f);

		}

		private void Lock(bool locked)
		{
			if (locked)
			{
				GetComponent<SpriteRenderer>().sprite = manager.lockedInventorySlotSprite;
				numberOfItemsText.gameObject.SetActive(false);
				plusButton.gameObject.SetActive(false);
				shaderRawImage.gameObject.SetActive(false);
				transform.Find("PriceText").gameObject.SetActive(false);
			}
			else
			{
				GetComponent<SpriteRenderer>().sprite = manager.smartBombSprites[(int)type];
				numberOfItemsText.gameObject.SetActive(true);
				plusButton.gameObject.SetActive(true);
				shaderRawImage.gameObject.SetActive(true);
				transform.Find("PriceText").gameObject.SetActive(true);
				transform.Find("PriceText").GetComponent<Text>().text = price.ToString();
			}
		}
		public void Start()
		{
			if (manager == null)
			{
				Debug.Log("NULL:Type: " + type.ToString());
				return;
			}
			// With inventory disabled the slot is forced locked and hidden whatever unlocked says.
			if (!manager.inventoryEnabled)
			{
				Lock(true);
				GetComponent<Renderer>().enabled = false;
			}
			else
			{
				if (unlocked)
				{
					Lock(false);
				}
				GetComponent<Renderer>().enabled = true;
			}
		}

		public void Buy()
		{
			if (!Available())
				return;
			AddSmartBomb();
			// Only Buy starts the cooldown; calling AddSmartBomb directly adds a bomb without one.
			StartCoroutine(ShaderLoading());
		}

		public void AddSmartBomb()
		{
			if (!manager.inventoryEnabled)
			{
				return;
			}
			if (Available())
			{
				GameObject o = Instantiate(manager.smartBombPrefab);
				SmartBombBase s = manager.NewSmartBomb(o, type);
				// Each new bomb sits a little nearer the camera than the last: with 0 items z is
				// -1 from the slot, with 3 items -1.003, so the newest draws on top.
				s.transform.position = transform.position + new Vector3(0, 0, -1 - 0.001f * items.Count);
				s.slot = number;
				Add(s);
			}
		}

		public bool Available()
		{
            if(MCP.userInfo != null)
            {
                // With no user info the price check is skipped and only unlocked and capacity
                // decide.
                int zingBits = int.Parse(MCP.userInfo.zingBits);
                if (zingBits < price)
                {
                    return false;
                }
            }
			return unlocked && items.Count < maxItems;
		}

		public void Add(SmartBombBase item)
		{
			items.Add(item);

			numberOfItemsText.text = items.Count.ToString();

			UpdateRenderers();

			UpdateButtonDisability();

			SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0, false, false);
		}

		public void Remove(SmartBombBase item)
		{
			items.Remove(item);

			numberOfItemsText.text = items.Count.ToString();

			UpdateRenderers();

			UpdateButtonDisability();
		}

		public void UpdateRenderers()
		{
			foreach (SmartBombBase s in items)
			{
				s.GetComponent<Renderer>().enabled = true;
			}
			// Bombs still at the slot's x and y are hidden except the last two in the list; with 5
			// items, indices 0 to 2 can be hidden while 3 and 4 stay visible. A bomb dragged away
			// keeps its renderer on.
			for (int i = 0; i < items.Count - 2; i++)
			{
				if (items[i].transform.position.x == transform.position.x && items[i].transform.position.y == transform.position.y)
				{
					items[i].GetComponent<Renderer>().enabled = false;
				}
			}
		}

		public void UpdateButtonDisability()
		{
			if (!unlocked)
				return;
			// The button disables at exactly maxItems items, during a cooldown, and on game over
			// or pause.
			if (!shaderLoadingFinished || items.Count == maxItems || manager.gameOver || manager.gamePaused)
			{
				plusButton.interactable = false;
			}
			else
			{
				plusButton.interactable = true;
			}
		}

		public void Reset()
		{
			items.Clear();
			pickedColorNumber = 0;
			shaderRawImage = transform.Find("ShaderQuad").GetComponent<RawImage>();
			// Height zero collapses the cooldown bar.
			shaderRawImage.rectTransform.sizeDelta = new Vector2(100, 0);
			shaderLoadingFinished = true;
			UpdateButtonDisability();
		}

		IEnumerator ShaderLoading()
		{
			shaderLoadingFinished = false;
			UpdateButtonDisability();
			float offset = 0;
			// Game over ends the cooldown early.
			while (offset < disableDuration && !manager.gameOver)
			{
				//while game is paused, wait until resumed
				while (manager.gamePaused)
					yield return null;
				// Dividing by timeScale counts real seconds: at timeScale 2 each frame's doubled
				// delta is halved back.
				offset += Time.deltaTime / Time.timeScale;
				// The bar height falls linearly from 100 to 0; in a 4-second cooldown, offset 2
				// gives (4 - 2) / 4 * 100 = 50.
				shaderRawImage.rectTransform.sizeDelta = new Vector2(100, (disableDuration - offset) / disableDuration * 100);
				yield return null;
			}
			shaderRawImage.rectTransform.sizeDelta = new Vector2(100, 0);
			shaderLoadingFinished = true;
			UpdateButtonDisability();
		}
	}
}
