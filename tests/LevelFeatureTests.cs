/*
 * Exercises level features beyond the basic orders: skills paid in cola, crafting, the
 * investigation quest, the workshop, the well, the tutorial's hints, dialogs and monologues. Each
 * test starts a level through LevelTests.Level, which gets past the opening dialog. It then drives
 * the scene with Do command strings and advances it with Host.Step or LevelTests.Until. Results
 * are read off named scene objects and profile properties. The path constants are prefixes joined
 * to child names, so renaming a scene object breaks the lookups built on them.
 */
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.LevelTests;
using static Tests.TestGame;

namespace Tests
{
	public class LevelFeatureTests
	{
		/// <summary>
		/// Prefix of the skill buttons; a test appends FAST_SPEED, MORE_RES, PLUS_WORKER or FREEZE
		/// to reach one.
		/// </summary>
		const string Skills = "LevelCanvas/Skills/BUTTON_E_SKILL_";
		/// <summary>
		/// Path into the first crafting recipe row; "(Clone)" is the name Unity gives an
		/// instantiated copy, so the row exists only once the panel has built it.
		/// </summary>
		const string Recipe = "LevelCanvas/CraftPanel/buttons_holder/craftButton(Clone)/";
		const string Investigation = "LevelCanvas/InvestigationPanel/";

		/// <summary>
		/// Builds a one-entry ResourceList keyed by the level sprite of the named resource, for
		/// adding, spending or checking a single amount.
		/// </summary>
		static ResourceList Some(string resource, int count)
		{
			ResourceList list = new ResourceList();
			list.AddResource(Scenes.LevelSprite(resource), count);
			return list;
		}

		/// <summary>
		/// True when the named hint's background is itself active; activeSelf ignores whether its
		/// parents are active.
		/// </summary>
		static bool Shown(string hint) => Program.Find("Tutorial/" + hint + "/background").activeSelf;

		[Fact]
		public void ASkillTakesColaWorksForItsTimeAndCostsMoreAfter()
		{
			// The skill buttons sit one unit apart in this order, starting at x = 0.
			Level();
			Assert.Equal(new[] { 0f, 1f, 2f, 3f }, new[] { "FAST_SPEED", "MORE_RES", "PLUS_WORKER", "FREEZE" }
				.Select(s => Program.Find(Skills + s).transform.localPosition.x));
			Assert.Equal("skills_4", Get<Image>("LevelCanvas/Skills/SkillCount").sprite.name);
			Button button = Get<Button>(Skills + "FAST_SPEED");
			GameObject fast = Worker(0).transform.Find("fast_particle").gameObject;
			Assert.False(fast.activeSelf);
			Do("hover " + Skills + "FAST_SPEED");
			Assert.Equal("Faster workers", Get<Text>("LevelCanvas/Bubble/Title").text);
			Do("leave " + Skills + "FAST_SPEED");

			// Pressing the skill spends cola, raises worker 0's speed to 3.5 and greys the button
			// while the skill runs; the first use also sets the profile flags bonus_ready and
			// ach_bonus to 1.
			Do("press " + Skills + "FAST_SPEED");
			Assert.Equal(20, Count("cola"));
			Assert.Equal(3.5f, Worker(0).speed);
			Assert.True(fast.activeSelf);
			Assert.False(button.interactable);
			Assert.Equal(1, CProfileManager.getProperty("bonus_ready"));
			Assert.Equal(1, CProfileManager.getProperty("ach_bonus"));
			Host.Step(300);
			// After 300 steps the gold ring around the button is about half filled, showing how
			// far the run has gone.
			Assert.InRange(Get<Image>(Skills + "FAST_SPEED/GoldRing").fillAmount, 0.4f, 0.6f);
			Host.Step(310);
			Assert.False(button.interactable); // the price is 25 now
			Assert.Equal(3.5f, Worker(0).speed); // 10 s and 20% more
			// Between 610 and 730 steps the effect ends and the speed falls back to 2.
			Host.Step(120);
			Assert.Equal(2f, Worker(0).speed);
			// Worked numbers: the press left 20 cola and the next use costs 25, so adding 5 cola
			// makes the button usable again at exactly the price.
			CLevelController.Instance.AddResource(Some("cola", 5));
			Assert.True(button.interactable);
		}

		[Fact]
		public void TheOtherSkills()
		{
			Level();
			// FREEZE sets the level timer back by 10 seconds; the frame that passes during the
			// press adds Time.FrameTime, and the comparison keeps 3 decimal places.
			float time = CLevelTiming.Instance.CurentTime;
			Do("press " + Skills + "FREEZE");
			Assert.Equal(time - 10 + Time.FrameTime, CLevelTiming.Instance.CurentTime, 3);

			// PLUS_WORKER brings out worker 5, who is otherwise inactive. MORE_RES doubles wood
			// income from 10 to 20 while cola income stays at 10.
			Do("press " + Skills + "PLUS_WORKER");
			Assert.False(Worker(5).isInactiv);
			Do("press " + Skills + "MORE_RES");
			Assert.Equal(20, CLevelController.Instance.UseAllIncomeResourcesBonus(Scenes.LevelSprite("wood"), 10));
			Assert.Equal(10, CLevelController.Instance.UseAllIncomeResourcesBonus(Scenes.LevelSprite("cola"), 10));
			// After 610 steps the wood bonus is gone, but worker 5 is still out; by 730 steps it
			// is inactive again.
			Host.Step(610);
			Assert.Equal(10, CLevelController.Instance.UseAllIncomeResourcesBonus(Scenes.LevelSprite("wood"), 10));
			Assert.False(Worker(5).isInactiv); // the hero's 20% more
			Host.Step(120);
			Assert.True(Worker(5).isInactiv);
		}

		[Fact]
		public void CraftingStopsTimeAndTurnsItemsIntoAnother()
		{
			Level();
			// Spends 8 of the starting 10 food, leaving 2, so the rope's food row reads 2/5 in red
			// and its craft button is disabled.
			CLevelController.Instance.EnoughAndConsiderPrice(Some("food", 8));
			// Opening the craft panel pauses the game by setting Time.timeScale to 0; closing it
			// restores 1.
			Do("press LevelCanvas/Craft_button");
			Assert.Equal(0, Time.timeScale);
			Assert.Equal("Rope", Get<Text>(Recipe + "CraftName").text);
			Assert.Equal("5/5", Get<Text>(Recipe + "Count0").text);
			Assert.Equal("2/5", Get<Text>(Recipe + "Count1").text);
			Assert.Equal(Color.red, Get<Text>(Recipe + "Count1").color);
			Assert.False(Get<Button>(Recipe + "craft_button_rope").interactable);
			Do("press LevelCanvas/CraftPanel/Close_button");
			Assert.Equal(1, Time.timeScale);

			// Food is back to 10. Crafting the rope takes 5 food and 5 wood, leaving 5 of 10 and
			// 15 of 20. It also sets craft_ready and puts the rope in the first inventory slot.
			CLevelController.Instance.AddResource(Some("food", 8));
			Do("press LevelCanvas/Craft_button");
			Do("press " + Recipe + "craft_button_rope");
			Assert.Equal(1, Count("rope"));
			Assert.Equal(15, Count("wood"));
			Assert.Equal(5, Count("food"));
			Assert.Equal(1, CProfileManager.getProperty("craft_ready"));
			Assert.Equal("rope", Get<Image>("LevelCanvas/Inventory/Slots/slot0/icon").sprite.name);
		}

		[Fact]
		public void TheInvestigationOpensWithItsItemsAndGivesItsReward()
		{
			Level();
			// The quest counter shows the keys held against the keys needed.
			Assert.Equal("0/1", Get<Text>("LevelCanvas/QuestHolder/QuestImage/QuestText").text);
			Do("press LevelCanvas/QuestHolder/QuestImage");
			Assert.Equal(0, Time.timeScale);
			Assert.Equal("The old map", Get<Text>(Investigation + "Name").text);
			Assert.Equal("Keys: 0/1", Get<Text>(Investigation + "ResNameAndCount").text);
			Assert.False(Get<Button>(Investigation + "Investigate_button").interactable);
			Do("press " + Investigation + "Close_button");
			Assert.Equal(1, Time.timeScale);

			// Receiving the needed key opens the investigation panel without a press and pauses
			// time; one step later the quest holder plays its brightAndNormal animation.
			CLevelController.Instance.AddResource(Some("key", 1));
			Assert.True(Program.Find("LevelCanvas/InvestigationPanel").activeSelf); // by itself, once
			Assert.Equal(0, Time.timeScale);
			Host.Step();
			Assert.True(Get<Animator>("LevelCanvas/QuestHolder").GetCurrentAnimatorStateInfo(0).IsName("brightAndNormal"));
			// Investigating takes the key and 5 wood, 20 down to 15. It gives a map piece, shows
			// the final text and hides the quest holder. Clicking the name then closes the panel
			// and unpauses the game.
			Do("press " + Investigation + "Investigate_button");
			Assert.Equal(1, Count("map_piece"));
			Assert.Equal(0, Count("key"));
			Assert.Equal(15, Count("wood"));
			Assert.True(Program.Find(Investigation + "FinalText").activeSelf);
			Assert.False(Program.Find("LevelCanvas/QuestHolder").activeSelf);
			Do("click " + Investigation + "Name");
			Assert.False(Program.Find("LevelCanvas/InvestigationPanel").activeSelf);
			Assert.Equal(1, Time.timeScale);
		}

		[Fact]
		public void TheWorkshopWorksTheBagsBroughtToItsDoor()
		{
			Level();
			// One click builds the workshop; once its builder is home, the work button puts worker
			// 0 inside, where it is not visible.
			CUniversalObject workshop = Thing("workshop");
			Do("click workshop");
			Until(() => workshop.config.current_stage == 2);
			Until(() => In(Worker(0), "InHome"));
			Do("press workshop/Canvas/work_button");
			Until(() => workshop.getFirstWorker() == Worker(0));
			Host.Step();
			Assert.False(Worker(0).isVisible()); // inside

			// Hiring a second worker leaves 10 wood. Worker 1 fetches the tree while worker 0 sits
			// in the workshop, and the count reaches 10 + 15 = 25.
			Do("press UnitController/ControllerCanvas/upgrade_button");
			Assert.Equal(10, Count("wood"));
			Do("click tree");
			Until(() => Count("wood") == 25, 4000); // the bag of 10, worked 1.5 times
			Until(() => In(Worker(1), "InHome"));
			Assert.Equal(25, Count("wood"));

			// Pressing work again lets worker 0 out and leaves the workshop empty.
			Do("press workshop/Canvas/work_button");
			Assert.True(Worker(0).isVisible());
			Assert.Null(workshop.getFirstWorker());
			Do("press workshop/Canvas/work_button"); // back in: the workshop works the next bag
			Until(() => workshop.getFirstWorker() != null);
			// Worked numbers: 2 wood times 1.5 adds 3, so the count goes from 25 to 28.
			Do("click tree"); // the stump's 2 wood
			Until(() => Count("wood") == 28, 4000);
		}

		[Fact]
		public void TheWellMakesTheYoungTreeGrow()
		{
			Level();
			// The young tree stays at its inactive stage until the well is used. 3 stone pays for
			// the well, after which the young tree reaches stage 2, named tree.
			CUniversalObject young = Thing("youngtree");
			Assert.Equal("inactive", young.config.getCurrentStage().StageName);
			CLevelController.Instance.AddResource(Some("stone", 3));
			Do("click well");
			Until(() => young.config.current_stage == 2);
			Assert.Equal("tree", young.config.getCurrentStage().StageName);
		}

		[Fact]
		public void TheTutorialLeadsHintByHintAndCanBeSkipped()
		{
			Level();
			// Three steps are enough for the first hint and its arrow to appear.
			Host.Step(3);
			Assert.True(Shown("hint_tree"));
			Assert.True(Program.Find("Tutorial/arrow(Clone)/arrow").GetComponent<Image>().enabled);
			Do("click tree");
			Until(() => !Program.Find("Tutorial/hint_tree").activeSelf);
			Assert.False(Shown("hint_hire")); // it waits for 30 wood
			Until(() => Shown("hint_hire"));
			// Hiring brings up the craft hint, and the tutorial canvas then sorts at 21.
			Do("press UnitController/ControllerCanvas/upgrade_button");
			Host.Step(3);
			Assert.True(Shown("hint_craft"));
			Assert.Equal(21, Get<Canvas>("Tutorial").sortingOrder);
			Do("press LevelCanvas/Craft_button");
			Assert.Equal(21, Get<Canvas>("Tutorial").sortingOrder); // a panel's hint stays over the panel
			Do("press LevelCanvas/CraftPanel/Close_button");
			// Skipping asks for confirmation. Yes hides the current hint and stores isShowHint = 0
			// in the common profile settings.
			Do("press Tutorial/hint_craft/Skip_button");
			Do("press Tutorial/Skip_tutorial/panel/yes_button");
			Assert.False(Program.Find("Tutorial/hint_craft").activeSelf);
			Assert.Equal(0, CProfileManager.getCommonProperty("isShowHint"));
		}

		[Fact]
		public void HintsOffInTheProfileStartNoHint()
		{
			Level();
			// With isShowHint set to 0 before the level loads, no tree hint appears, and the
			// tutorial canvas keeps sorting order 19 when the craft panel opens.
			CProfileManager.setCommonProperty("isShowHint", 0);
			// The level is reloaded so the setting is read at start; the three Next presses pass
			// the opening dialog, as LevelTests.Level does.
			Do("load " + Scenes.Level);
			Host.Step(2);
			for (int i = 0; i < 3; i++) Do("press LevelCanvas/DialogPanel/Next_button");
			Host.Step(5);
			Assert.False(Program.Find("Tutorial/hint_tree").activeSelf);
			Do("press LevelCanvas/Craft_button");
			Assert.Equal(19, Get<Canvas>("Tutorial").sortingOrder);
		}

		[Fact]
		public void TheLevelsDialogThenMonologuesAndTheWellsDialog()
		{
			// Loads the level without LevelTests.Level so the opening dialog can be checked line
			// by line: three lines, with the third Next press closing the panel.
			FirstPlayer();
			Do("load " + Scenes.Level);
			Host.Step(30);
			Assert.Equal("John! The village needs gold.", Get<Text>("LevelCanvas/DialogPanel/Phrase").text);
			Assert.Equal("John", Get<Text>("LevelCanvas/DialogPanel/Name").text);
			Assert.True(Program.Find("LevelCanvas/DialogPanel/Left").activeSelf);
			Assert.False(Shown("hint_tree")); // the tutorial waits for the dialog
			Do("click tree");
			Assert.Null(Worker(0).getTarget()); // the dialog is over the level
			Do("press LevelCanvas/DialogPanel/Next_button");
			Assert.Equal("The mayor", Get<Text>("LevelCanvas/DialogPanel/Name").text);
			Assert.True(Program.Find("LevelCanvas/DialogPanel/Right").activeSelf);
			Do("press LevelCanvas/DialogPanel/Next_button");
			Do("press LevelCanvas/DialogPanel/Next_button");
			Assert.False(Program.Find("LevelCanvas/DialogPanel").activeSelf);

			// Once the dialog is closed, the first finished tree work shows a monologue that is
			// gone after 301 steps; picking the bush shows the next one.
			Do("click tree");
			Until(() => Program.Find("LevelCanvas/Monolog").activeSelf);
			Assert.Equal("Good wood!", Get<Text>("LevelCanvas/Monolog/Text").text);
			Host.Step(301);
			Assert.False(Program.Find("LevelCanvas/Monolog").activeSelf);
			Do("click bush"); // ripe, picked
			Until(() => Program.Find("LevelCanvas/Monolog").activeSelf);
			Assert.Equal("More trees, more wood.", Get<Text>("LevelCanvas/Monolog/Text").text);

			// Using the well starts its own dialog, with the farmer shown on the right.
			CLevelController.Instance.AddResource(Some("stone", 3));
			Do("click well");
			Until(() => Program.Find("LevelCanvas/DialogPanel").activeSelf);
			Assert.Equal("There was a key in the well!", Get<Text>("LevelCanvas/DialogPanel/Phrase").text);
			Assert.Equal("farmer", Get<Image>("LevelCanvas/DialogPanel/Right").sprite.name);
			Do("press LevelCanvas/DialogPanel/Next_button");
			Assert.Equal("The farmer", Get<Text>("LevelCanvas/DialogPanel/Name").text);
		}

		[Fact]
		public void MonologuesGoRoundAndDialogsWaitForTime()
		{
			Level();
			CMonologPanel monolog = Get<CMonologPanel>("LevelCanvas/Monolog");
			Text text = Get<Text>("LevelCanvas/Monolog/Text");
			// Each call steps through the monologue list; the 301 steps let each shown monologue
			// close before the next call.
			monolog.ShowNextMonologCycle();
			Assert.Equal("Good wood!", text.text);
			Host.Step(301);
			monolog.ShowNextMonologCycle();
			Assert.Equal("More trees, more wood.", text.text);
			Host.Step(301);
			monolog.ShowNextMonologCycle(); // no third: round to the start, which shows nothing
			Assert.False(monolog.gameObject.activeSelf);
			monolog.ShowNextMonologCycle();
			Assert.Equal("Good wood!", text.text);

			// While time is paused, a started in-game dialog waits; it opens on the first step
			// after timeScale is back to 1.
			Time.timeScale = 0;
			Get<InGameDialog>("WellDialog").StartInGameDialog();
			Host.Step();
			Assert.False(Program.Find("LevelCanvas/DialogPanel").activeSelf);
			Time.timeScale = 1;
			Host.Step();
			Assert.True(Program.Find("LevelCanvas/DialogPanel").activeSelf);
		}
	}
}
