/*
 * Covers the core level loop: orders given by clicking objects, workers walking out and back,
 * stage changes, prices, incomes and their bonuses, hiring, upgrades, the hover bubble, the
 * inventory and the level's end. It also supplies the helpers the other level tests import
 * statically. Level starts a level past its opening dialog, and Count, Thing, Worker and In read
 * state by name. Until advances the game until a condition holds. The expected amounts rest on the
 * level's starting stock as these tests see it, 20 wood and 10 food, so changing the level's data
 * shifts many expected numbers.
 */
using System;
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class LevelTests
	{
		/// The level, started from the main menu with a player.
		public static CLevelController Level()
		{
			// Three Next presses close the opening dialog, which otherwise keeps clicks from
			// reaching the level.
			FirstPlayer();
			Do("load " + Scenes.Level);
			Host.Step(2);
			for (int i = 0; i < 3; i++) Do("press LevelCanvas/DialogPanel/Next_button");
			return CLevelController.Instance;
		}

		/// <summary>
		/// Counts are read through the resource's level sprite, so hidden counters such as
		/// trees_cut are read the same way as wood or food.
		/// </summary>
		public static int Count(string resource) => CLevelController.Instance.getInventoryObjectCount(Scenes.LevelSprite(resource));
		public static CUniversalObject Thing(string name) => Get<CUniversalObject>(name);
		/// <summary>
		/// Indexes the unit controller's worker list, which includes inactive workers; that is why
		/// indices beyond the hired count, such as 4 and 5, still resolve.
		/// </summary>
		public static CWorker Worker(int i) => CUnitController.Instance.getWorkers()[i];
		/// <summary>
		/// Compares the worker's current animator state with a state name such as Work,
		/// GoBackWithBag, InHome or Dance.
		/// </summary>
		public static bool In(CWorker worker, string state) => worker.getCurrentStateInfo().IsName(state);
		/// <summary>
		/// Reads the _TintColor of the object's main image material, which the tests use to see
		/// refusal and highlight colours.
		/// </summary>
		static Color Tint(string name) => Get<SpriteRenderer>(name + "/main_image").material.GetColor(Shader.PropertyToID("_TintColor"));

		/// <summary>
		/// Steps at most frames times, stopping as soon as done holds, then asserts done once more.
		/// With the default of 3000, a condition that is never met fails after 3000 steps. done can
		/// run twice at the end, so it should have no side effects.
		/// </summary>
		public static void Until(Func<bool> done, int frames = 3000)
		{
			for (int i = 0; i < frames && !done(); i++) Host.Step();
			Assert.True(done());
		}

		[Fact]
		public void AWorkerFetchesTheTreesWood()
		{
			CLevelController level = Level();
			// Counts OnResourceCountChange calls; the count is reset before the trip home to prove
			// that the delivery itself raises the event.
			int changes = 0;
			level.OnResourceCountChange.AddListener(() => changes++);
			CUniversalObject tree = Thing("tree");
			Do("click tree");
			CWorker worker = Worker(0);
			Assert.Same(tree, worker.getTarget());
			Assert.True(Get<SpriteRenderer>("tree/marker_V").enabled);

			Until(() => In(worker, "Work"));
			Assert.True(worker.transform.Find("timing").gameObject.activeSelf);
			Until(() => Count("trees_cut") == 1); // the hidden counter, when the work ends
			// The tree's 10 wood is not counted when its work ends; it arrives with the bag,
			// taking wood from 20 to 30.
			Assert.Equal(20, Count("wood"));
			Assert.True(In(worker, "GoBackWithBag"));
			Assert.Equal(2, tree.config.current_stage);
			changes = 0;
			Until(() => In(worker, "InHome"));
			Assert.Equal(30, Count("wood"));
			Assert.True(changes > 0);
		}

		[Fact]
		public void AllAtOnceStagesSendEveryWorkerAtOneClickAndWaitForAll()
		{
			Level();
			// Hires a second worker so the house's all-at-once stage can send both workers.
			Do("press UnitController/ControllerCanvas/upgrade_button");
			CUniversalObject house = Thing("house");
			Do("click house");
			Assert.Same(house, Worker(0).getTarget());
			Assert.Same(house, Worker(1).getTarget());
			// Slowing worker 1 makes worker 0 arrive first, so the wait at stage 1 can be
			// observed.
			Worker(1).speed = 1;
			Until(() => house.getFirstWorker() != null);
			Host.Step(200); // the first waits for the second
			Assert.Equal(1, house.config.current_stage);
			// When the house is finished, its stage number becomes -1.
			Until(() => house.config.current_stage == -1);
		}

		[Fact]
		public void ParallelStagesTakeAClickAWorker()
		{
			Level();
			Do("press UnitController/ControllerCanvas/upgrade_button");
			CUniversalObject house = Thing("house");
			// Making the first stage parallel means each click sends one worker and charges once.
			house.config.arr_stage[0].isPapallelWorks = true;
			Do("click house");
			Assert.Same(house, Worker(0).getTarget());
			Assert.Null(Worker(1).getTarget());
			Assert.Equal(5, Count("wood")); // 20 - 5 for the worker, - 10 for the first
			Do("click house");
			Assert.Null(Worker(1).getTarget()); // each click pays
			// Adds 10 at the third position of the array, which these tests use for wood, so the
			// next click can pay.
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 10, 0, 0 }));
			Do("click house");
			Assert.Same(house, Worker(1).getTarget());
		}

		[Fact]
		public void ATwoTypeStageTakesOneWorkerOfEitherType()
		{
			Level();
			CUniversalObject house = Thing("house");
			Stage stage = house.config.arr_stage[0];
			// In a two-type parallel stage whose first worker slot is the hero, the click sends
			// the hero instead of a worker.
			stage.isTwoWorkerTypes = true;
			stage.isPapallelWorks = true;
			stage.Workers[0].workerType = E_PEOPLE_TYPE.E_HERO;
			Do("click house");
			Assert.Same(house, Get<CHero>("hero").getTarget());
			Assert.Null(Worker(0).getTarget());
			Do("click house"); // one order at a time
			Assert.Null(Worker(0).getTarget());
			Until(() => house.config.current_stage == -1);
		}

		[Fact]
		public void RefusalsAndACancelledOrder()
		{
			Level();
			// Refusal for lack of stone: no target, no marker, a red-leaning tint and the need
			// sound.
			Do("click well"); // no stone
			Host.Step();
			Assert.Null(Worker(0).getTarget());
			Assert.False(Get<SpriteRenderer>("well/marker_V").enabled);
			Assert.True(Tint("well").r > Tint("well").g);
			AudioSource bubble = Get<AudioSource>("LevelController");
			Assert.Equal("need", bubble.clip.name);

			// The sawmill lies behind the stone. The click is refused with bad_click, and the
			// stone gets a green-leaning tint.
			Do("click sawmill"); // behind the stone
			Host.Step();
			Assert.Null(Worker(0).getTarget());
			Assert.Equal("bad_click", bubble.clip.name);
			Assert.True(Tint("stone").g > 0.55f);

			// The stone's order costs 5 food, 10 down to 5. A right click 30 steps later cancels
			// it, refunds the food, clears the marker and sends the worker home.
			Do("click stone");
			Assert.Equal(5, Count("food"));
			Host.Step(30);
			Do("rclick stone");
			Assert.Equal(10, Count("food"));
			Assert.Null(Worker(0).getTarget());
			Assert.False(Get<SpriteRenderer>("stone/marker_V").enabled);
			Until(() => In(Worker(0), "InHome"));
		}

		[Fact]
		public void ATimedStageRunsByItselfWithItsEvents()
		{
			Level();
			// The bush's first stage runs on a timer without any worker.
			CUniversalObject bush = Thing("bush");
			Assert.Equal("leaves", Get<AudioSource>("tree").clip.name); // the tree's DefaultInteraction
			AudioSource sound = Get<AudioSource>("bush");
			Assert.Equal("grow", sound.clip.name); // StartInteraction with the work's time
			Assert.True(sound.loop);
			Assert.Equal(1, bush.config.current_stage);
			// After 245 steps the bush reaches stage 2, and its end adds 2 food to the starting
			// 10, shown in a +2 popup.
			Host.Step(245);
			Assert.Equal(2, bush.config.current_stage);
			Assert.Equal(12, Count("food")); // EndInteraction: AddAllIncom
			Assert.Equal("+2", Program.Find("income(Clone)").GetComponentInChildren<Text>().text);
		}

		[Fact]
		public void StagesAreChosenByNameByChanceOrInTurn()
		{
			Level();
			CUniversalObject tree = Thing("tree");
			tree.GoToNextStage();
			Assert.Equal(2, tree.config.current_stage);
			tree.config.setStageByName("%99tree");
			Assert.Equal(1, tree.config.current_stage);
			// Seeding Unity's random generator makes the chance draws below repeat the same way on
			// every run.
			UnityEngine.Random.InitState(3);
			tree.config.setStageByName("%00tree"); // a chance of 0: the next stage
			Assert.Equal(2, tree.config.current_stage);
			tree.config.setStageByName("next");
			Assert.Equal(2, tree.config.current_stage);
		}

		[Fact]
		public void TheStoneBlocksItsRoadUntilItIsCleared()
		{
			Level();
			CWaypoins roads = CWaypoins.Instance;
			// Point 2 is marked dangerous while the stone stands, so the path from 0 to 5 leaves
			// it out and the sawmill shows as unreachable.
			Assert.True(roads.getPoint(2).isDanger());
			Assert.Equal(new[] { 0, 1, 3, 4, 5 }, roads.getPath(0, 5));
			Assert.False(Program.Find("sawmill/reachable_mark").activeSelf);

			CUniversalObject stone = Thing("stone");
			Do("click stone");
			Until(() => stone.config.current_stage == 2); // the slope above the road holds
			Assert.False(roads.getPoint(2).isDanger());
			Assert.True(Program.Find("sawmill/reachable_mark").activeSelf);
			Until(() => In(Worker(0), "InHome"));

			// the sawmill's work brings the rubble down on the road: its builder, going home, runs scared
			Do("click sawmill");
			Until(() => stone.config.current_stage == 3);
			Assert.True(roads.getPoint(2).isDanger());
			Until(() => Worker(0).transform.Find("scary_particle").gameObject.activeSelf);
			Until(() => In(Worker(0), "InHome"));
			Do("click stone"); // the rubble is dug
			Until(() => stone.config.current_stage == -1);
			Assert.False(roads.getPoint(2).isDanger());
			Until(() => In(Worker(0), "InHome"));

			// rubble that falls on the road of a worker with an order stops it and cancels the order
			Do("click tree");
			Until(() => Worker(0).transform.position.x > -1);
			// Forces the rubble state directly, with stage 3, the collider on and danger set,
			// while worker 0 is on its way to the tree past x = -1.
			stone.config.current_stage = 3;
			stone.GetComponent<Collider2D>().enabled = true;
			stone.setCurentDanger(true);
			// The worker's order must be dropped within 200 steps.
			Until(() => Worker(0).getTarget() == null, 200);
			Until(() => In(Worker(0), "InHome"));
		}

		[Fact]
		public void HiringWorkers()
		{
			Level();
			// Hires cost 5, then 10, then 15 wood: 20 becomes 15, then 5. The bubble's need row
			// follows the next price.
			Button hire = Get<Button>("UnitController/ControllerCanvas/upgrade_button");
			Assert.True(hire.interactable);
			Do("hover UnitController/ControllerCanvas/upgrade_button");
			Assert.Equal("5", Get<Text>("LevelCanvas/Bubble/NeedRow/Count0").text);
			Do("leave UnitController/ControllerCanvas/upgrade_button");
			Do("press UnitController/ControllerCanvas/upgrade_button");
			Assert.Equal(15, Count("wood"));
			Assert.False(Worker(1).isInactiv);
			Assert.Equal("castle_2", Get<SpriteRenderer>("UnitController/castle").sprite.name);
			Assert.Equal(1, CProfileManager.getProperty("workers_ready"));
			Assert.Equal("worker_free", Get<Image>("UnitController/workers/2").sprite.name);
			Assert.Equal("Hire a worker", Get<Text>("LevelCanvas/Bubble/Title").text);
			Assert.Equal("10", Get<Text>("LevelCanvas/Bubble/NeedRow/Count0").text);

			Do("press UnitController/ControllerCanvas/upgrade_button");
			Assert.Equal(5, Count("wood"));
			Assert.False(hire.interactable); // 15 wood now
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 10, 0, 0 }));
			Assert.True(hire.interactable);
			Do("press UnitController/ControllerCanvas/upgrade_button");
			Assert.False(hire.gameObject.activeSelf); // max_worker_count
			// Three hires make four active workers, indices 0 to 3; worker 4 stays inactive.
			Assert.False(Worker(3).isInactiv);
			Assert.True(Worker(4).isInactiv);
		}

		[Fact]
		public void UpgradesAndIncomeChangers()
		{
			Level();
			// Moving the stone on a stage frees the sawmill to be ordered.
			Thing("stone").GoToNextStage();
			Do("hover sawmill");
			// The bubble appears only after a delay; 40 steps are enough here.
			Host.Step(40);
			Assert.False(Program.Find("LevelCanvas/Bubble/NowRow").activeSelf);
			Assert.Equal("15", Get<Text>("LevelCanvas/Bubble/AfterRow/Count0").text); // what the building will give
			Do("leave sawmill");
			Do("click sawmill");
			Until(() => Thing("sawmill").config.current_stage == 2);
			Button upgrade = Get<Button>("sawmill/Canvas/upgrade");
			Until(() => upgrade.gameObject.activeSelf, 5);
			Until(() => In(Worker(0), "InHome"));
			Assert.Equal(10, Count("wood"));
			Do("click sawmill"); // built, it is upgraded by its button only
			Assert.Equal(10, Count("wood"));
			Assert.Equal(2, Thing("sawmill").config.current_stage);

			Do("hover sawmill");
			Host.Step(40);
			Assert.Equal("17", Get<Text>("LevelCanvas/Bubble/NowRow/Count0").text); // 15 and the flat bonus of 2
			Assert.False(Program.Find("LevelCanvas/Bubble/AfterRow").activeSelf);
			Do("leave sawmill");

			Do("hover sawmill/Canvas/upgrade");
			Assert.Equal("Upgrade", Get<Text>("LevelCanvas/Bubble/Title").text);
			Do("leave sawmill/Canvas/upgrade");
			Do("press sawmill/Canvas/upgrade");
			Assert.Equal(22, Count("wood")); // 10 - 5 + 17
			// The upgrade raised the built stage's wood income to 20.
			Assert.Equal(20, Thing("sawmill").config.arr_stage[1].Incom.Resources[Scenes.LevelSprite("wood")]);
			Assert.Equal(18, CLevelController.Instance.UseAllIncomeResourcesBonus(Scenes.LevelSprite("wood"), 10)); // (10 + 2) * 150%
			Do("press sawmill/Canvas/upgrade");
			Assert.False(upgrade.gameObject.activeSelf); // the level allows two
		}

		[Fact]
		public void TheBubbleShowsAfterItsDelayAndFollowsTheResources()
		{
			Level();
			Transform bubble = Program.Find("LevelCanvas/Bubble").transform;
			Do("hover tree");
			// The hit cursor is set at once, but the bubble stays at z 100 until its delay passes.
			// Once shown it is at z -25, and after leave it is at z -100.
			Assert.Equal("HIT_CURSOR", Cursor.current.name);
			Assert.Equal(100, bubble.position.z);
			Host.Step(40);
			Assert.Equal(-25, bubble.position.z);
			Assert.Equal("Tree", Get<Text>("LevelCanvas/Bubble/Title").text);
			Assert.Equal("10", Get<Text>("LevelCanvas/Bubble/IncomeRow/Count0").text);
			Assert.False(Program.Find("LevelCanvas/Bubble/IncomeRow/Count1").activeSelf); // the hidden counter
			Assert.Equal("worker", Get<Image>("LevelCanvas/Bubble/HeroImage").sprite.name);
			Do("leave tree");
			Assert.Equal(-100, bubble.position.z);

			// The need count is red while stone is short; adding 3 stone turns it black without
			// hovering again.
			Do("hover well");
			Text need = Get<Text>("LevelCanvas/Bubble/NeedRow/Count0");
			Assert.Equal(Color.red, need.color);
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 0, 3, 0 }));
			Assert.Equal(Color.black, need.color);
		}

		[Fact]
		public void AnItemThatIsNotBaseShowsInTheInventory()
		{
			Level();
			// 3 stone pays for the well, whose work yields the key.
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 0, 3, 0 }));
			Do("click well");
			Until(() => Count("key") == 1);
			Assert.True(Program.Find("LevelCanvas/Inventory/Slots/slot0").activeSelf);
			Assert.Equal("key", Get<Image>("LevelCanvas/Inventory/Slots/slot0/icon").sprite.name);
			Assert.Equal("1", Get<Text>("LevelCanvas/Inventory/Slots/slot0/count").text);
			ResourceList key = new ResourceList();
			key.AddResource(Scenes.LevelSprite("key"), 1);
			// Spending the only key empties its slot, which hides the slot.
			Assert.True(CLevelController.Instance.EnoughAndConsiderPrice(key));
			Assert.False(Program.Find("LevelCanvas/Inventory/Slots/slot0").activeSelf);
		}

		[Fact]
		public void TheLevelEndsWithADanceAndAMedal()
		{
			Level();
			Do("press UnitController/ControllerCanvas/upgrade_button");
			// With two workers the house is finished, and the level ends with 5 gold.
			Do("click house");
			Until(() => Program.Find("LevelCanvas/LevelEnd").activeSelf);
			Assert.Equal(5, Count("gold"));
			Host.Step(3);
			Assert.True(In(Worker(0), "Dance") || In(Worker(1), "Dance"));
			// Finishing within the gold time gives medal 2.
			Assert.Equal(2, CProfileManager.getProperty("level1_medal"));
			Do("click stone"); // under the end's panel
			// 12 food is the starting 10 plus the bush's 2, unchanged by the click.
			Assert.Equal(12, Count("food"));
			Do("press LevelCanvas/LevelEnd/Map_button");
			Assert.Equal(Scenes.Map, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			// After a restart, the medal and workers_ready still hold their values, so they were
			// saved with the profile.
			Restart();
			Assert.Equal(2, CProfileManager.getProperty("level1_medal"));
			Assert.Equal(1, CProfileManager.getProperty("workers_ready"));
		}

		[Fact]
		public void TheMedalIsOneOutsideTheGoldTimeAndNeverLower()
		{
			Level();
			// With the timer set to 61 and 5 gold added at the fifth position, the stored medal is
			// 1.
			CLevelTiming.Instance.ChangeCurentTimer(61);
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 0, 0, 5 }));
			Assert.Equal(1, CProfileManager.getProperty("level1_medal"));

			// A stored medal of 2 stays at 2 after a later finish on hard.
			CProfileManager.setCommonProperty("level1_medal", 2);
			CProfileManager.saveProfile();
			Do("load " + Scenes.Level);
			Host.Step(2);
			CProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.HARD; // 240 s for level 1
			CLevelTiming.Instance.ChangeCurentTimer(200);
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 0, 0, 5 }));
			Assert.Equal(2, CProfileManager.getProperty("level1_medal"));
		}

		[Fact]
		public void ResourcesPricesAndBonuses()
		{
			CLevelController level = Level();
			ResourceList price = new ResourceList(new[] { 11, 0, 0, 0, 0 });
			// A price above the stock is refused and nothing is taken, so 10 food stays. An
			// affordable price is taken at once: 10 - 4 = 6.
			Assert.False(level.EnoughAndConsiderPrice(price));
			Assert.Equal(10, Count("food"));
			price = new ResourceList(new[] { 4, 0, 0, 0, 0 });
			Assert.True(level.EnoughAndConsiderPrice(price));
			Assert.Equal(6, Count("food"));

			ResourceList income = new ResourceList();
			income.AddResource(Scenes.LevelSprite("food"), 10);
			income.AddResource(Scenes.LevelSprite("trees_cut"), 1);
			// Hidden resources go to the counters without touching food: food stays at 6 and
			// trees_cut becomes 1.
			level.AddHidenResources(income);
			Assert.Equal(6, Count("food"));
			Assert.Equal(1, Count("trees_cut"));

			level.addBonusIncomeResource(Scenes.LevelSprite("food"), 5);
			level.addBonusIncomeResourcePercent(Scenes.LevelSprite("food"), 20);
			ResourceList bonused = level.UseAllIncomeResourcesBonus(income);
			Assert.Equal(18, bonused[Scenes.LevelSprite("food")]); // (10 + 5) * 120%
			Assert.Equal(1, bonused[Scenes.LevelSprite("trees_cut")]);
			// A negative amount passes through the bonus unchanged.
			Assert.Equal(-3, level.UseAllIncomeResourcesBonus(Scenes.LevelSprite("food"), -3));
		}
	}
}
