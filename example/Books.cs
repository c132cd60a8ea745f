// The scenes' data, continued: the awards panel, the map's diary and NPC book, and the guide.
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Hooks one pointer event to a callback with no arguments and drops the event data. An
		/// object that already has an EventTrigger keeps it, so the enter and exit entries added
		/// for the same object collect in one trigger list.
		/// </summary>
		static void OnPointer(GameObject g, EventTriggerType type, UnityEngine.Events.UnityAction call)
		{
			EventTrigger trigger = g.GetComponent<EventTrigger>() ?? g.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddListener(data => call());
			trigger.triggers.Add(entry);
		}

		/// The awards: each award's object is named as its counter in the profile; the first lights
		/// when all the others are gold.
		static Panel AwardsPanel(Transform canvas, Panel main)
		{
			Panel panel = Panel("AwardsPanel", canvas, main);
			AwardsControl control = panel.gameObject.AddComponent<AwardsControl>();
			// The award levels are kept on a separate AwardLevels object, with one entry per award
			// added in the same order as the images.
			CAwardLevelsHolder holder = Obj("AwardLevels").AddComponent<CAwardLevelsHolder>();
			GameObject group = UI("Awards", panel.transform, 0, 0);
			string[] names = { "first", "workers_ready", "enemy_kill", "craft_ready", "bonus_ready" };
			for (int i = 0; i < names.Length; i++)
			{
				// x is i - 2, so the five awards sit at -2, -1, 0, 1 and 2 around the group's
				// centre.
				Image image = UI(names[i], group.transform, i - 2, 0, typeof(Image)).GetComponent<Image>();
				Award award = image.gameObject.AddComponent<Award>();
				// The first award gets a single sprite called first. Each other award gets three:
				// its name plus a suffix, so index 2 gives enemy_kill_bronze, enemy_kill_silver
				// and enemy_kill_gold. ToArray runs the Select at once, so the captured loop index
				// still holds this iteration's value.
				award.Sprites = (i == 0 ? new[] { "first" } : new[] { "_bronze", "_silver", "_gold" }.Select(m => names[i] + m).ToArray()).Select(n => MakeSprite(n)).ToList();
				image.sprite = award.Sprites[0];
				// image is declared inside the loop, so each enter lambda captures its own award's
				// image and not the last one made.
				OnPointer(image.gameObject, EventTriggerType.PointerEnter, () => control.OnMouseOverImage(image));
				OnPointer(image.gameObject, EventTriggerType.PointerExit, control.OnMouseExitImage);
				// Levels pair with sprites by count: three thresholds, 1, 5 and 10, go with the
				// three medal sprites, and a single 1 goes with the first award's single sprite.
				holder.Awards.Add(new CAwardLevelsHolder.AwardLevels { ShortName = names[i], Levels = i == 0 ? new List<int> { 1 } : new List<int> { 1, 5, 10 } });
			}
			GameObject tip = UI("Tip", panel.transform, 0, -2);
			// The tip holds three empty labels, Name, Text and Result, all placed at the tip's
			// origin.
			foreach (string line in new[] { "Name", "Text", "Result" }) Label(line, tip.transform, 0, 0, string.Empty);
			Button("Back_button", panel.transform, 0, -3, "%Back%", panel.Close);
			return panel;
		}

		/// <summary>
		/// Makes the book, with a close button inside it and an opening button on the canvas. The
		/// added script is the return value, and the book object comes back through panel so that
		/// callers can hang their widgets on it.
		/// </summary>
		static T Book<T>(string name, Transform canvas, out GameObject panel) where T : MonoBehaviour
		{
			GameObject book = UI(name, canvas, 0, 0, typeof(Image));
			panel = book;
			T script = book.AddComponent<T>();
			Button(name + "_close", book.transform, 3, -3, "%Close%", () => book.SetActive(false));
			// The opening button's x grows by 0.1 for each child the canvas has at the time of the
			// call, so books made later sit further right. With 7 children, x is -4 + 0.7 = -3.3.
			Button(name + "_button", canvas, -4 + canvas.childCount * 0.1f, -3.5f, "%" + name + "%", () => book.SetActive(true));
			return script;
		}

		static void MapBooks(Transform canvas)
		{
			// the diary: a page a level, some of them investigations
			MapDiary diary = Book<MapDiary>("Diary", canvas, out GameObject diaryPanel);
			diary.Level = Label("Level", diaryPanel.transform, 0, 3, string.Empty);
			diary.Name = Label("Name", diaryPanel.transform, 0, 2.5f, string.Empty);
			diary.Photo = UI("Photo", diaryPanel.transform, -2, 1, typeof(Image)).GetComponent<Image>();
			diary.IncomImage = UI("IncomImage", diaryPanel.transform, 2, 1, typeof(Image)).GetComponent<Image>();
			diary.MainText = Label("MainText", diaryPanel.transform, 0, 0, string.Empty);
			diary.IncomText = Label("IncomText", diaryPanel.transform, 0, -1, string.Empty);
			diary.FinalText = Label("FinalText", diaryPanel.transform, 0, -1.5f, string.Empty);
			diary.LeftButton = Button("Left_button", diaryPanel.transform, -2, -2.5f, "<", diary.openPrivPage);
			diary.RightButton = Button("Right_button", diaryPanel.transform, 2, -2.5f, ">", diary.openNextPage);
			diary.BookClip = Clip("page", 0.5f);
			GameObject pages = Obj("DiaryPages");
			// Local helper that makes a page under DiaryPages. All of its text keys and sprites
			// come from the level number: level 2 gives diary2_name, diary2_text and the sprites
			// diary2 and diary2_extra.
			DiaryPage Page(int level)
			{
				DiaryPage page = Obj("page" + level, pages.transform).AddComponent<DiaryPage>();
				page.Name = "diary" + level + "_name";
				page.MainText = "diary" + level + "_text";
				page.Photo = MakeSprite("diary" + level);
				page.ExtraImage = MakeSprite("diary" + level + "_extra");
				return page;
			}
			CInvestigation investigation = Obj("investigation3", pages.transform).AddComponent<CInvestigation>();
			investigation.Name = "inv_name";
			investigation.MainText = "inv_text";
			investigation.BrightIncomText = "inv_bright";
			investigation.FinalText = "inv_final";
			investigation.Photo = MakeSprite("photo");
			investigation.IncomImage = MakeSprite("map_piece");
			// The two lists run in parallel by index. Slots 1 and 2 hold diary pages, slot 3 holds
			// the object called investigation3, and slot 0 is null in both, so no index holds both
			// a page and an investigation.
			diary.DiaryPages = new List<DiaryPage> { null, Page(1), Page(2), null };
			diary.Investigations = new List<CInvestigation> { null, null, null, investigation };
			// The diary stays hidden until its opening button on the canvas is pressed.
			diaryPanel.SetActive(false);

			// the NPC book
			NpcPanel npc = Book<NpcPanel>("Npc", canvas, out GameObject npcPanel);
			// Portrait sprites in the order mayor, farmer, witch.
			npc.NpcImages = new[] { "npc_mayor", "npc_farmer", "npc_witch" }.Select(n => MakeSprite(n)).ToList();
			npc.Photo = UI("Photo", npcPanel.transform, -2, 1, typeof(Image)).GetComponent<Image>();
			npc.Name = Label("Name", npcPanel.transform, 0, 2.5f, string.Empty);
			npc.MainText = Label("MainText", npcPanel.transform, 0, 1, string.Empty);
			npc.DescriptionText = Label("DescriptionText", npcPanel.transform, 0, 0, string.Empty);
			npc.LeftButton = Button("Left_button", npcPanel.transform, -2, -2.5f, "<", npc.openPrivPage);
			npc.RightButton = Button("Right_button", npcPanel.transform, 2, -2.5f, ">", npc.openNextPage);
			// The NPC book reuses the diary's page clip object instead of making a second one.
			npc.BookClip = diary.BookClip;
			npcPanel.SetActive(false);

			// The guide is built last on the same canvas, so its opening button comes after those
			// of Diary and Npc.
			Guide(canvas);
		}

		/// The guide: a list of levels in groups of twelve, the chosen level's screenshot and texts.
		static void Guide(Transform canvas)
		{
			GuidePanelController guide = Book<GuidePanelController>("Guide", canvas, out GameObject panel);
			guide.BookClip = Clip("page", 0.5f);
			Label("CurentLevel", panel.transform, 0, 3, string.Empty);
			UI("ScreenImage", panel.transform, 2, 1, typeof(Image));
			// Strings is the parent of the two text labels below, task_body and strategy_body.
			guide.Strings = UI("Strings", panel.transform, 2, -1).transform;
			Label("task_body", guide.Strings, 0, 0, string.Empty);
			Label("strategy_body", guide.Strings, 0, -0.5f, string.Empty);
			GameObject levels = UI("Levels", panel.transform, -3, 0);
			for (int i = 0; i < 12; i++)
			{
				// A for loop's variable is one variable for all iterations, so a lambda that
				// captured i directly would see 12 after the loop. The copy gives each button its
				// own row number, 0 to 11.
				int index = i;
				// Rows start at y 2.2 and step down by 0.4, so row 11 is at -2.2, between the up
				// and down buttons at 2.8 and -2.8.
				Label("Level" + i, levels.transform, 0, 2.2f - i * 0.4f, string.Empty).gameObject.AddComponent<Button>()
					.onClick.AddListener(() => guide.SetActivIndexByCurentGroup(index));
			}
			UI("Pointer", levels.transform, -0.5f, 0, typeof(Image));
			// moveGroup receives -1 from the up button and 1 from the down button.
			UI("ButtonUP", levels.transform, 0, 2.8f, typeof(Image)).AddComponent<Button>().onClick.AddListener(() => guide.moveGroup(-1));
			UI("ButtonDown", levels.transform, 0, -2.8f, typeof(Image)).AddComponent<Button>().onClick.AddListener(() => guide.moveGroup(1));
			ScrollRect scroll = UI("Scroll", panel.transform, 3, 0).AddComponent<ScrollRect>();
			scroll.verticalScrollbar = UI("Scrollbar", scroll.transform, 0, 0).AddComponent<Scrollbar>();
			// Registers one screenshot sprite for each listed level, keyed by the level number as
			// a string ("1", "2", "1001") and made from screen_1, screen_2 and screen_1001.
			foreach (int level in new[] { 1, 2, 1001 }) Host.AddResource(level.ToString(), MakeSprite("screen_" + level));
			panel.SetActive(false);
		}
	}
}
