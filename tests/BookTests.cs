/*
 * Drives the game's books and panels through TestGame's Do commands and reads back what their
 * Text, Image and Button components show. The awards tests set counters with
 * CProfileManager.setCommonProperty and only then open the panel. The diary, NPC and guide tests
 * start on the map through Map, turn pages with the panels' buttons, and check the texts, the
 * sprites and which arrows stay interactable. The last test also loads the level scene to see the
 * guide opened there.
 */
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class BookTests
	{
		/// <summary>
		/// Prefix shared by every award; appending an award's name gives the path of its Image.
		/// </summary>
		const string Awards = "Canvas/AwardsPanel/Awards/";

		/// <summary>
		/// Common start of the map tests: a first player, the map scene loaded by command, then one
		/// Host.Step before anything is pressed.
		/// </summary>
		static void Map()
		{
			FirstPlayer();
			Do("load " + Scenes.Map);
			Host.Step();
		}

		/// <summary>
		/// Reads the text of the UI Text component at a scene path.
		/// </summary>
		static string Text(string path) => Get<Text>(path).text;

		[Fact]
		public void AwardsShowTheirLevelAndTheirTip()
		{
			FirstPlayer();
			// A count of 6 gives the silver sprite and a tip reading 6/10; the next test shows
			// that 10 gives gold.
			CProfileManager.setCommonProperty("workers_ready", 6);
			Do("press Canvas/MainMenu/Achivments_button");
			Image award = Get<Image>(Awards + "workers_ready");
			Assert.Equal("workers_ready_silver", award.sprite.name);
			Assert.Equal(Color.white, award.color);

			Do("hover " + Awards + "workers_ready");
			Assert.True(Program.Find("Canvas/AwardsPanel/Tip").activeSelf);
			Assert.Equal("     Employer     ", Text("Canvas/AwardsPanel/Tip/Name"));
			Assert.Equal("Hire workers.", Text("Canvas/AwardsPanel/Tip/Text"));
			Assert.Equal("Collected: 6/10", Text("Canvas/AwardsPanel/Tip/Result"));
			// Hovering grows an award to 1.05 of its size, and leaving puts it back to exactly 1.
			Assert.Equal(1.05f, award.transform.localScale.x);
			Do("leave " + Awards + "workers_ready");
			Assert.False(Program.Find("Canvas/AwardsPanel/Tip").activeSelf);
			Assert.Equal(1f, award.transform.localScale.x);

			// enemy_kill was never set; hovering this award lowers its alpha, and leaving restores
			// the very same color.
			Image none = Get<Image>(Awards + "enemy_kill");
			Color shadow = none.color;
			Do("hover " + Awards + "enemy_kill");
			Assert.True(none.color.a < shadow.a);
			Do("leave " + Awards + "enemy_kill");
			Assert.Equal(shadow, none.color);
		}

		[Fact]
		public void TheFirstAwardLightsWhenAllTheOthersAreGold()
		{
			FirstPlayer();
			// Three awards at 10 and bonus_ready at 9: the first award stays tinted until this
			// last one also reaches 10.
			foreach (string name in new[] { "workers_ready", "enemy_kill", "craft_ready" }) CProfileManager.setCommonProperty(name, 10);
			CProfileManager.setCommonProperty("bonus_ready", 9);
			Do("press Canvas/MainMenu/Achivments_button");
			Assert.NotEqual(Color.white, Get<Image>(Awards + "first").color);
			Do("hover " + Awards + "bonus_ready");
			Assert.Equal("Collected: 9/10", Text("Canvas/AwardsPanel/Tip/Result"));
			// The panel is closed and opened again, so that it shows the raised count.
			Do("press Canvas/AwardsPanel/Back_button");

			CProfileManager.setCommonProperty("bonus_ready", 10);
			Do("press Canvas/MainMenu/Achivments_button");
			Assert.Equal(Color.white, Get<Image>(Awards + "first").color);
			Do("hover " + Awards + "bonus_ready");
			Assert.Equal(string.Empty, Text("Canvas/AwardsPanel/Tip/Result")); // gold: nothing more to collect
			Assert.Equal("bonus_ready_gold", Get<Image>(Awards + "bonus_ready").sprite.name);
		}

		[Fact]
		public void TheDiaryTurnsItsPages()
		{
			Map();
			// Removing the fourth page leaves fewer pages than there are investigations; the diary
			// must still open at its last page.
			Get<MapDiary>("Canvas/Diary").DiaryPages.RemoveAt(3); // fewer pages than investigations
			Do("press Canvas/Diary_button"); // map cheats: every page is open
			// The diary opens at Level 3, with no page to its right.
			Assert.Equal("Level 3", Text("Canvas/Diary/Level"));
			Assert.Equal("The old map", Text("Canvas/Diary/Name"));
			Assert.Equal("A piece of the map!", Text("Canvas/Diary/IncomText"));
			Assert.Equal("map_piece", Get<Image>("Canvas/Diary/IncomImage").sprite.name);
			Assert.False(Get<Button>("Canvas/Diary/Right_button").interactable);
			Assert.Equal("page", Get<AudioSource>("Canvas/Diary").clip.name);

			// Two presses to the left go from Level 3 to Level 1, where only the right arrow is
			// left.
			Do("press Canvas/Diary/Left_button");
			Assert.Equal("The second day", Text("Canvas/Diary/Name"));
			Assert.Equal(string.Empty, Text("Canvas/Diary/FinalText"));
			Assert.Equal("diary2", Get<Image>("Canvas/Diary/Photo").sprite.name);
			Do("press Canvas/Diary/Left_button");
			Assert.Equal("Level 1", Text("Canvas/Diary/Level"));
			Assert.False(Get<Button>("Canvas/Diary/Left_button").interactable);
			Assert.True(Get<Button>("Canvas/Diary/Right_button").interactable);
		}

		[Fact]
		public void TheNpcBookShowsEachPerson()
		{
			Map();
			// The book opens at the first person with the left arrow off; two presses to the right
			// reach the witch, the last one.
			Do("press Canvas/Npc_button");
			Assert.Equal("The mayor", Text("Canvas/Npc/Name"));
			Assert.Equal("He keeps the village's gold.", Text("Canvas/Npc/MainText"));
			Assert.Equal("Likes: order.", Text("Canvas/Npc/DescriptionText"));
			Assert.False(Get<Button>("Canvas/Npc/Left_button").interactable);
			Do("press Canvas/Npc/Right_button");
			Do("press Canvas/Npc/Right_button");
			Assert.Equal("The witch", Text("Canvas/Npc/Name"));
			Assert.Equal("npc_witch", Get<Image>("Canvas/Npc/Photo").sprite.name);
			Assert.False(Get<Button>("Canvas/Npc/Right_button").interactable);
		}

		[Fact]
		public void TheGuideShowsALevelsScreenAndTexts()
		{
			Map();
			Do("press Canvas/Guide_button");
			Assert.Equal("Level 1", Text("Canvas/Guide/CurentLevel"));
			Assert.Equal("screen_1", Get<Image>("Canvas/Guide/ScreenImage").sprite.name);
			Assert.Equal("Build the house.", Text("Canvas/Guide/Strings/task_body"));

			// Pressing the button named Level1 shows Level 2, and the pointer moves onto that
			// button.
			Do("press Canvas/Guide/Levels/Level1");
			Assert.Equal("Level 2", Text("Canvas/Guide/CurentLevel"));
			Assert.Equal("Clear the road.", Text("Canvas/Guide/Strings/task_body"));
			Assert.Equal("The stone blocks the sawmill.", Text("Canvas/Guide/Strings/strategy_body"));
			Assert.Equal(Get<RectTransform>("Canvas/Guide/Levels/Level1").anchoredPosition, Get<RectTransform>("Canvas/Guide/Levels/Pointer").anchoredPosition);
		}

		[Fact]
		public void TheGuideNumbersItsGroupsAndOpensAtTheLevelBeingPlayed()
		{
			Map();
			Do("press Canvas/Guide_button");
			// One step down puts Level 13 in the first slot; three more reach the group with Level
			// B1, the last, where the down arrow turns off.
			Do("press Canvas/Guide/Levels/ButtonDown");
			Assert.Equal("Level 13", Text("Canvas/Guide/Levels/Level0"));
			Assert.True(Get<Button>("Canvas/Guide/Levels/ButtonUP").interactable);
			for (int i = 0; i < 3; i++) Do("press Canvas/Guide/Levels/ButtonDown");
			Assert.Equal("Level B1", Text("Canvas/Guide/Levels/Level0"));
			Assert.False(Get<Button>("Canvas/Guide/Levels/ButtonDown").interactable);

			// Level number 1001 is shown as B1 and uses the screen_1001 sprite.
			GameController.Current_level_number = 1001;
			Do("load " + Scenes.Level);
			// Two steps after the load, then one more once the guide is switched on, before its
			// texts are read.
			Host.Step(2);
			Program.Find("LevelCanvas/Guide").SetActive(true);
			Host.Step();
			Assert.Equal("Level B1", Text("LevelCanvas/Guide/CurentLevel"));
			Assert.Equal("screen_1001", Get<Image>("LevelCanvas/Guide/ScreenImage").sprite.name);
			// The level list stays hidden when the guide is opened inside a level.
			Assert.False(Program.Find("LevelCanvas/Guide/Levels").activeSelf);
		}
	}
}
