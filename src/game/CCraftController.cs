/*
 * Builds one craft-panel button per craft config listed in CLevelConfig and crafts items when one
 * is clicked. LevelControlAwake must run first: it sets Instance, creates the buttons in config
 * order, and leaves the panel inactive. Enabling the panel pauses the game with timeScale 0 and
 * refreshes every button's have/need counts; disabling it restores timeScale 1. A successful click
 * spends the recipe through CLevelController and adds CraftCount of the crafted sprite as a
 * resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	[Serializable]
	public class CCraftConfig : MonoBehaviour
	{
		public ResourceList NeedObject;
		public string CraftTitle;
		public Sprite Sprite;
		public int MaxCraftCount;
		public int CraftCount = 1;
	}
	public class CCraftController : MonoBehaviour
	{
		public CraftButton craft_button_prefrab;
		public static CCraftController Instance { get; private set; }

		List<CCraftConfig> craft_objects;
		List<CraftButton> buttons;

		public bool panel_visible
		{
			get
			{
				// Reads the static Instance, not this object.
				return Instance.gameObject.activeSelf;
			}
		}

		Vector3 offset = new Vector3(-1.7f, -0.7f);
		public void LevelControlAwake()
		{
			Instance = this;
			craft_objects = FindObjectOfType<CLevelConfig>().craft_objects;
			buttons = new List<CraftButton>();
			Transform holder = gameObject.transform.Find("buttons_holder");
			for (int i = 0; i < craft_objects.Count; i++)
			{
				CCraftConfig craftObject = craft_objects[i];
				CraftButton button = Instantiate(craft_button_prefrab);
				buttons.Add(button);
				button.GetComponentInChildren<Button>().gameObject.name = "craft_button_" + craftObject.CraftTitle;
				button.transform.SetParent(holder);
				button.transform.localScale = new Vector3(1f, 1f, 1f);
				button.transform.localPosition = Vector3.zero;
				button.CraftImage.sprite = craftObject.Sprite;
				// Each new button moves to the front, so the holder shows buttons in reverse
				// config order.
				button.transform.SetAsFirstSibling();

				button.CraftName.text = TextReplaceController.getTextByKey(craftObject.CraftTitle);
				Text text = button.Self.GetComponentInChildren<Text>();
				text.text = TextReplaceController.getText(text.text);
				int count = 0;
				// Slot order follows NeedObject enumeration, which calculateCraftObject repeats
				// for the texts; a recipe with more needs than ResImages would index past the
				// array.
				foreach (var n in craftObject.NeedObject)
				{
					button.ResImages[count].sprite = n.Key;
					count++;
				}
				for (; count < button.ResImages.Length; count++)
				{
					button.ResImages[count].gameObject.SetActive(false);
					button.ResTexts[count].gameObject.SetActive(false);
				}
				// Copies i so each listener captures its own index instead of the shared loop
				// variable.
				int tmp = i;
				button.Self.onClick.AddListener(() =>
				{
					pressCreateObjectButton(tmp);
				});
			}
			calculateAllCraftObjects();
			// Deactivating fires OnDisable, so the panel starts hidden with timeScale back at 1.
			gameObject.SetActive(false);
		}

		void OnDisable()
		{
			Time.timeScale = 1f;
		}

		void OnEnable()
		{
			Time.timeScale = 0f;
			calculateAllCraftObjects();
		}
		void calculateAllCraftObjects()
		{
			for (int i = 0; i < craft_objects.Count; i++)
			{
				calculateCraftObject(i);
			}
		}
		void calculateCraftObject(int index)
		{
			CCraftConfig c = craft_objects[index];
			CraftButton cb = buttons[index];
			int count = 0;
			foreach (var need in c.NeedObject)
			{
				int needCount = need.Value;
				int inventoryCount = CLevelController.Instance.getInventoryObjectCount(need.Key);
				// Clamped so the label never exceeds the need: have 7, need 5 shows "5/5" in
				// black; have 2 shows "2/5" in red.
				inventoryCount = Mathf.Min(inventoryCount, needCount);

				cb.ResTexts[count].color = inventoryCount < needCount ? Color.red : Color.black;
				cb.ResTexts[count].text = inventoryCount.ToString() + '/' + needCount.ToString();
				count++;
			}

			// The button is clickable only if the whole recipe can be paid.
			cb.Self.interactable = CLevelController.Instance.EnoughResources(c.NeedObject);
		}

		public void pressCreateObjectButton(int index)
		{
			if (index < 0 || index >= craft_objects.Count)
				return;
			CCraftConfig temp_craft_object = craft_objects[index];
			// Crafting proceeds only when this check passes; otherwise nothing changes.
			if (!CLevelController.Instance.EnoughAndConsiderPrice(temp_craft_object.NeedObject))
				return;
			CInGameAwards.Instance.addProgress("craft_ready", 1);
			ResourceList inventoryGetObject = new ResourceList();
			inventoryGetObject.Add(temp_craft_object.Sprite, temp_craft_object.CraftCount);
			CLevelController.Instance.AddResource(inventoryGetObject);

			// Every button is refreshed because paying for one recipe can change the counts shown
			// on the others.
			calculateAllCraftObjects();
		}
	}
}
