// The level scene's data: its roads, objects, workers, panels and settings, as a Unity scene file
// would hold them, and nothing of the game's logic.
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
		/// The level's roads: the castle's door (0); the junctions 1 and 4 joined by an upper road (2,
		/// where the stone lies, with the sawmill's leaf 10 behind it) and a lower road (3, with the
		/// bush's leaf 8); the tree's leaf (5), the house's (9), the well's (6) behind point 7, and the
		/// workshop's (11), its door's (12) and the young tree's (13); south of the door, the wolves' road
		/// from the mushrooms' leaf (16) through 14 to 15, and the skeletons' from 15 to the den (17).
		public static readonly Vector3[] LevelPoints =
		{
			new Vector3(-4, 0), new Vector3(-2, 0), new Vector3(0, 1), new Vector3(0, -1), new Vector3(2, 0), new Vector3(4, 0),
			new Vector3(-2, 3), new Vector3(-2, 1.5f), new Vector3(0, -2.5f), new Vector3(2, -2), new Vector3(0, 2.5f),
			new Vector3(4, -2), new Vector3(5, -1), new Vector3(5, 1),
			new Vector3(-4, -2.5f), new Vector3(-4, -4.5f), new Vector3(-6, -2.5f), new Vector3(-6, -4.5f),
		};
		/// <summary>
		/// Each edge joins two indexes of LevelPoints. There are eighteen edges over eighteen
		/// points, and Edge(0, 14) links the castle's door to the enemies' roads.
		/// </summary>
		public static readonly Edge[] LevelEdges =
		{
			new Edge(0, 1), new Edge(1, 2), new Edge(2, 4), new Edge(1, 3), new Edge(3, 4), new Edge(4, 5),
			new Edge(1, 7), new Edge(7, 6), new Edge(3, 8), new Edge(4, 9), new Edge(2, 10),
			new Edge(4, 11), new Edge(4, 12), new Edge(4, 13),
			new Edge(0, 14), new Edge(14, 15), new Edge(14, 16), new Edge(15, 17),
		};

		/// <summary>
		/// Set anew by each LevelScene call. Until then it is null, so a LevelSprite call made
		/// earlier throws NullReferenceException.
		/// </summary>
		static Dictionary<string, Sprite> levelSprites;
		/// <summary>
		/// Created in LevelScene and shared by every level object's main image and by the tree's
		/// crown.
		/// </summary>
		static Material hitMaterial;

		/// A sprite of the last level built, by its name.
		public static Sprite LevelSprite(string name)
		{
			// A sprite is made only on the first request for its name; later calls return the same
			// instance.
			if (!levelSprites.TryGetValue(name, out Sprite s)) levelSprites[name] = s = MakeSprite(name);
			return s;
		}

		/// <summary>
		/// With no items, the result is an empty list.
		/// </summary>
		static ResourceList Res(params (string name, int count)[] items)
		{
			ResourceList list = new ResourceList();
			foreach ((string name, int count) in items) list.AddResource(LevelSprite(name), count);
			return list;
		}

		/// <summary>
		/// A null need or income becomes an empty ResourceList. Passing no workers gives an empty
		/// Workers array, as for the slope stage and the sawmill's second stage.
		/// </summary>
		static Stage Stage(string name, float workTime, ResourceList need, ResourceList income, params (E_PEOPLE_TYPE type, string animation)[] workers) =>
			new Stage
			{
				StageName = name, WorkTime = workTime, interaction = new Interaction(),
				Need = new StageNeed { Resources = need ?? new ResourceList() }, Incom = new StageIncom { Resources = income ?? new ResourceList() },
				Workers = workers.Select(w => new StageNeedWorker { workerType = w.type, Animation = w.animation }).ToArray(),
			};

		/// <summary>
		/// The animation strings are the names of states on WorkerAnimator's Work layer. Timer
		/// pairs E_TIME with an empty animation, which has no state there.
		/// </summary>
		static readonly (E_PEOPLE_TYPE, string) Chop = (E_PEOPLE_TYPE.E_WORKER, "chop"), Dig = (E_PEOPLE_TYPE.E_WORKER, "dig"),
			Build = (E_PEOPLE_TYPE.E_WORKER, "build"), Pick = (E_PEOPLE_TYPE.E_WORKER, "pick"), Timer = (E_PEOPLE_TYPE.E_TIME, string.Empty);

		/// An object at a point of the roads: its picture (tinted through the hit material), markers,
		/// the places where its workers stand, its reachable mark, its timing and its collider.
		static CUniversalObject LevelObject(string name, int point, float dx, float dy, int workers, params Stage[] stages)
		{
			// A point outside LevelPoints throws IndexOutOfRangeException.
			Vector3 p = LevelPoints[point];
			// The object stands at its road point plus (dx, dy). The tree, at point 5 (4, 0) with
			// (0.4, 0.3), stands at (4.4, 0.3).
			GameObject g = Obj(name, null, p.x + dx, p.y + dy);
			g.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
			GameObject image = Picture("main_image", g.transform, 0, 0, LevelSprite(name));
			image.GetComponent<SpriteRenderer>().sharedMaterial = hitMaterial;
			image.AddComponent<HitImage>();
			for (int i = 0; i < workers; i++)
			{
				// The first marker and offset get bare names and later ones get a numeric suffix,
				// as in marker_V1 and offset1. Markers are 0.3 apart and start hidden.
				Picture(i == 0 ? "marker_V" : "marker_V" + i, g.transform, -0.3f + 0.3f * i, 0.6f, LevelSprite("marker_V")).GetComponent<SpriteRenderer>().enabled = false;
				// The offsets are local and cancel dx and dy, so offset i lands at the road point
				// plus (-0.2 + 0.4i, -0.2). The tree's offset is at (3.8, -0.2), and the house's
				// two are at point 9 (2, -2) plus (-0.2, -0.2) and (0.2, -0.2).
				Obj(i == 0 ? "offset" : "offset" + i, g.transform, -dx - 0.2f + 0.4f * i, -dy - 0.2f);
			}
			GameObject mark = Obj("reachable_mark", g.transform, 0, -0.6f);
			Picture("unreachable", mark.transform, 0, 0, LevelSprite("mark_dark"));
			Picture("reachable", mark.transform, 0, 0, LevelSprite("mark_bright"));
			UI("timing", g.transform, 0, 0.5f).AddComponent<Slider>();
			CUniversalObject u = g.AddComponent<CUniversalObject>();
			u.Name = name;
			Host.Set(u, "nameTitle", name);
			// The stages are kept in argument order, so arr_stage[0] is the first Stage passed;
			// the listeners added by index elsewhere depend on this.
			u.config.arr_stage = stages;
			return u;
		}

		/// The worker's states: at home, going to work, working, going back (with a bag or not), and what
		/// enemies and the level's end do to it; layer 1 plays the work.
		static RuntimeAnimatorController WorkerAnimator()
		{
			RuntimeAnimatorController c = new RuntimeAnimatorController();
			foreach (string state in new[] { "InHome", "GoTo", "Work", "GoBack", "GoBackWithBag", "Scared", "Sleep", "Dance", "SadDance", "Fight", "Die" })
				c.AddState(state, 1);
			// Only Arived and EnemyFree name a source state, GoTo and Scared.
			c.AddTrigger(null, "GoTo", "GoToWork");
			c.AddTrigger("GoTo", "Work", "Arived");
			c.AddTrigger(null, "GoBack", "FinishWork");
			c.AddTrigger(null, "GoBackWithBag", "FinishWorkWithBag");
			// FinishWork and ResetTask both lead to GoBack.
			c.AddTrigger(null, "GoBack", "ResetTask");
			c.AddTrigger(null, "InHome", "ArivedHome");
			c.AddTrigger(null, "Scared", "EnemyHit");
			c.AddTrigger("Scared", "GoBack", "EnemyFree");
			c.AddTrigger(null, "Sleep", "EnemyMagick");
			c.AddTrigger(null, "Dance", "Win");
			c.AddTrigger(null, "SadDance", "SadWin");
			c.AddTrigger(null, "Fight", "Fight");
			c.AddTrigger(null, "Die", "Kill");
			c.AddLayer("Work");
			// The states on layer 1 are None plus the four animation names used by Chop, Dig,
			// Build and Pick.
			foreach (string work in new[] { "None", "chop", "dig", "build", "pick" }) c.AddState(work, 1, 1);
			return c;
		}

		static GameObject WorkerPrefab() => Host.Prefab("worker", root =>
		{
			CWorker worker = root.AddComponent<CWorker>();
			// 1f passes a float, not an int.
			Host.Set(worker, "walk_speed", 1f);
			GameObject image = Picture("image", root.transform, 0, 0, LevelSprite("worker"));
			// Each call to WorkerAnimator makes a new controller, so the worker prefab and the
			// hero each have their own.
			image.AddComponent<Animator>().runtimeAnimatorController = WorkerAnimator();
			image.AddComponent<ToolsActivator>();
			Picture("axe", image.transform, 0.2f, 0, LevelSprite("axe"));
			UI("timing", root.transform, 0, 0.5f).AddComponent<Slider>();
			Picture("star", root.transform, 0, 0.6f, LevelSprite("star"));
			Obj("fast_particle", root.transform).AddComponent<ParticleSystem>().gameObject.SetActive(false);
			Obj("scary_particle", root.transform).AddComponent<ParticleSystem>().gameObject.SetActive(false);
		});

		/// <summary>
		/// A row has a label at x -1, then pairs of an image at x i and a count label at i + 0.3,
		/// with every count label in the given color.
		/// </summary>
		static Transform Row(string name, Transform parent, float y, string label, int pairs, Color color)
		{
			Transform row = UI(name, parent, 0, y).transform;
			Label("Label", row, -1, 0, label);
			for (int i = 0; i < pairs; i++)
			{
				UI("Image" + i, row, i, 0, typeof(Image));
				Label("Count" + i, row, i + 0.3f, 0, string.Empty).color = color;
			}
			return row;
		}

		public static void LevelScene()
		{
			// Resets the sprite cache, so this level's sprites are made afresh. It must come
			// before any LevelSprite call below, including those inside Res and LevelObject.
			levelSprites = new Dictionary<string, Sprite>();
			hitMaterial = new Material(Shader.Find("Particles/Additive")) { name = "hit_material" };
			// trees_cut goes into the cache through MakeSprite with extra arguments. The tree's
			// later Res(("trees_cut", 1)) then finds this sprite instead of one made by
			// LevelSprite's plain call.
			foreach (string hidden in new[] { "trees_cut" }) levelSprites[hidden] = MakeSprite(hidden, 1, 1);
			Camera();

			// the level's controller, bubble and dialog
			GameObject controller = Obj("LevelController");
			CLevelController level = controller.AddComponent<CLevelController>();
			// BaseResources are set in the order food, cola, wood, stone, gold.
			Host.Set(level, "BaseResources", new[] { "food", "cola", "wood", "stone", "gold" }.Select(LevelSprite).ToArray());
			CBubble bubble = controller.AddComponent<CBubble>();
			CDialog dialog = controller.AddComponent<CDialog>();

			CLevelConfig config = Obj("LevelConfig").AddComponent<CLevelConfig>();
			config.music = LEVEL_MUSIC_TYPE.NONE;
			config.start_resorce = Res(("food", 10), ("cola", 30), ("wood", 20));
			// The one objective is 5 gold, which matches the income of the house's single stage.
			config.objectives.Add(new CObective { Resource = LevelSprite("gold"), Count = 5 });
			config.max_worker_count = 4;
			config.mater_upgrade_count = 2;
			Obj("LevelsConfig").AddComponent<CLevelsConfig>().LevelsGoldTime = new List<float> { 0, 60 };
			Obj("LevelTiming").AddComponent<CLevelTiming>();
			Obj("Awards").AddComponent<CInGameAwards>();

			GameObject waypoints = Obj("waypoints");
			Graf graf = waypoints.AddComponent<Graf>();
			graf.points = new List<Vector3>(LevelPoints);
			graf.edges = new List<Edge>(LevelEdges);
			waypoints.AddComponent<CWaypoins>();

			// the castle, its workers and the hiring button
			GameObject castle = Obj("UnitController", null, -5, 0);
			CUnitController units = castle.AddComponent<CUnitController>();
			Host.Set(units, "WorkerPrefrab", WorkerPrefab().GetComponent<CWorker>());
			// Each price has five entries, as many as BaseResources. Only the third, which is wood
			// in that order, is non-zero, and it rises through the three prices: 5, 10, 15.
			Host.Set(units, "worker_prices", new List<CUnitController.WorkerPrice>
			{
				new CUnitController.WorkerPrice { base_resources = new[] { 0, 0, 5, 0, 0 } },
				new CUnitController.WorkerPrice { base_resources = new[] { 0, 0, 10, 0, 0 } },
				new CUnitController.WorkerPrice { base_resources = new[] { 0, 0, 15, 0, 0 } },
			});
			units.default_speed = 2;
			units.debug_default_speed = 2;
			units.add_worker_sound = Clip("add_worker", 1);
			GameObject icons = Obj("workers", castle.transform, 0, -1);
			for (int i = 1; i <= 5; i++)
			{
				// Icons are named 1 to 5 and placed at x 0.3 to 1.5. Each has two sprites,
				// worker_busy and worker_free.
				CImageHolder icon = UI(i.ToString(), icons.transform, i * 0.3f, 0, typeof(Image)).AddComponent<CImageHolder>();
				icon.Sprites = new List<Sprite> { LevelSprite("worker_busy"), LevelSprite("worker_free") };
			}
			GameObject castleImage = Picture("castle", castle.transform, 0, 0, LevelSprite("castle_1"));
			castleImage.AddComponent<CImageHolder>().Sprites = new[] { "castle_1", "castle_2", "castle_3", "castle_4" }.Select(LevelSprite).ToList();
			Obj("waypoint", castle.transform, 1, 0);
			// Six spots, worker0_pos to worker5_pos, from y 0.3 down to -0.45 in steps of 0.15.
			for (int i = 0; i <= 5; i++) Obj("worker" + i + "_pos", castle.transform, 0.5f, 0.3f - 0.15f * i);
			GameObject hire = UI("ControllerCanvas", castle.transform, 0, 1, typeof(Canvas));
			Button hireButton = Button("upgrade_button", hire.transform, 0, 0, "%Hire%", units.AddWorker);
			OnPointer(hireButton.gameObject, EventTriggerType.PointerEnter, units.mouseEnterUpgradeButton);
			OnPointer(hireButton.gameObject, EventTriggerType.PointerExit, units.mouseExitButton);

			// the objects
			CUniversalObject tree = LevelObject("tree", 5, 0.4f, 0.3f, 1,
				Stage("tree", 2, null, Res(("wood", 10), ("trees_cut", 1)), Chop),
				Stage("stump", 1, null, Res(("wood", 2)), Dig));
			// Find depends on LevelObject naming the picture main_image. The crown is placed under
			// it and shares the hit material.
			Picture("crown", tree.transform.Find("main_image"), 0, 0.5f, LevelSprite("crown")).GetComponent<SpriteRenderer>().sharedMaterial = hitMaterial;
			AudioClip leaves = Clip("leaves", 3);
			// The default interaction plays the leaves clip from time 0.
			tree.config.DefaultInteraction.AddListener(() => tree.StartSound(leaves, 0));

			// the stone blocks the upper road; once it is dug, the slope above holds until the sawmill's
			// work shakes it, and its rubble falls on the road
			CUniversalObject stone = LevelObject("stone", 2, 0, 0.3f, 1,
				Stage("stone", 3, Res(("food", 5)), Res(("stone", 10)), Dig),
				Stage("slope", 0, null, null),
				Stage("rubble", 2, null, Res(("stone", 5)), Dig));
			// Stage 1, the slope, has no work time and no workers; its need shows the rubble
			// sprite.
			stone.config.arr_stage[1].Need.NeedShow = LevelSprite("rubble");
			// Ending stage 0 turns the stone's danger off and ending stage 1 turns it on. Stage 1
			// is moved on by the sawmill below, not by a worker.
			stone.config.arr_stage[0].interaction.EndInteraction.AddListener(() => stone.setCurentDanger(false));
			stone.config.arr_stage[1].interaction.EndInteraction.AddListener(() => stone.setCurentDanger(true));

			CUniversalObject bush = LevelObject("bush", 8, 0.3f, -0.3f, 1,
				Stage("growing", 4, null, Res(("food", 2)), Timer),
				Stage("ripe", 2, null, Res(("food", 8)), Pick));
			AudioClip grow = Clip("grow", 1);
			// The bush's growing stage passes the time it receives at StartInteraction on to
			// StartSound.
			bush.config.arr_stage[0].interaction.StartInteraction.AddListener(time => bush.StartSound(grow, time));
			// When growth ends, AddAllIncom is called on the bush.
			bush.config.arr_stage[0].interaction.EndInteraction.AddListener(bush.AddAllIncom);

			CUniversalObject house = LevelObject("house", 9, 0.3f, -0.3f, 2,
				Stage("house", 3, Res(("wood", 10)), Res(("gold", 5)), Build, Build));
			// Two builders, with isPapallelWorks set to false.
			house.config.arr_stage[0].isPapallelWorks = false;

			// The well needs 3 stone. Digging the stone yields 10, which covers it.
			CUniversalObject well = LevelObject("well", 6, 0, 0.3f, 1, Stage("well", 2, Res(("stone", 3)), Res(("food", 5), ("key", 1)), Dig));

			CUniversalObject sawmill = LevelObject("sawmill", 10, 0, 0.3f, 1,
				Stage("ruin", 3, Res(("wood", 10)), null, Build),
				Stage("sawmill", 0, Res(("wood", 5)), Res(("wood", 15))));
			sawmill.isBuildings = true;
			sawmill.config.arr_stage[1].Need.NeedShow = LevelSprite("upgrade"); // upgraded by its button, not by a click
			// Starting work on the ruin moves the stone on to its next stage.
			sawmill.config.arr_stage[0].interaction.StartInteraction.AddListener(time => stone.GoToNextStage());
			StageChanger changer = sawmill.gameObject.AddComponent<StageChanger>();
			// The changer targets stage index 2 with an extra list of 5 wood, and it runs when the
			// sawmill's second stage ends.
			changer.StageIndex = 2;
			changer.AddResource = new[] { Res(("wood", 5)) };
			ResourseProfitChanger profit = sawmill.gameObject.AddComponent<ResourseProfitChanger>();
			profit.Resourse = LevelSprite("wood");
			// Finishing the ruin adds a bonus resource of 2; finishing the second stage adds a
			// bonus of 50 percent.
			sawmill.config.arr_stage[0].interaction.EndInteraction.AddListener(() => profit.AddBonusIncomeResource(2));
			sawmill.config.arr_stage[1].interaction.EndInteraction.AddListener(changer.ChangeStage);
			sawmill.config.arr_stage[1].interaction.EndInteraction.AddListener(() => profit.AddBonusIncomePercent(50));
			CObjectBuildLikeUpgrade upgrade = sawmill.gameObject.AddComponent<CObjectBuildLikeUpgrade>();
			// This upgrade's type sits beside config.mater_upgrade_count, which is set to 2 above.
			upgrade.upgradeType = E_UPGRADE_TYPE.E_MATER_UPGRADE;
			upgrade.UpgradeButton = Button("upgrade", UI("Canvas", sawmill.transform, 0, 1, typeof(Canvas)).transform, 0, 0, "%Upgrade%", upgrade.Uprgade);
			OnPointer(upgrade.UpgradeButton.gameObject, EventTriggerType.PointerEnter, upgrade.mouseEnterUpgradeButton);
			OnPointer(upgrade.UpgradeButton.gameObject, EventTriggerType.PointerExit, upgrade.mouseExitButton);
			Host.AddResource("Restore_building", Clip("Restore_building", 1));

			// the level's canvas: the bubble, the inventory, the dialog and the level's end
			Transform canvas = UI("LevelCanvas", null, 0, 0, typeof(Canvas)).transform;
			((RectTransform)canvas).sizeDelta = new Vector2(12, 8);
			GameObject bubbleObject = UI("Bubble", canvas, 0, 0);
			((RectTransform)bubbleObject.transform).sizeDelta = new Vector2(3, 2);
			bubble.bubble = bubbleObject;
			bubble.Title = Label("Title", bubbleObject.transform, 0, 0.8f, string.Empty);
			// The rows step down from y 0.4 to -0.8 by 0.4. Need and Income have three pairs, Now
			// and After one each, and only Need's counts are red.
			bubble.NeedRow = Row("NeedRow", bubbleObject.transform, 0.4f, "%Need%", 3, Color.red).gameObject;
			bubble.IncomeRow = Row("IncomeRow", bubbleObject.transform, 0, "%Income%", 3, Color.black).gameObject;
			bubble.NowRow = Row("NowRow", bubbleObject.transform, -0.4f, "%Now%", 1, Color.black).gameObject;
			bubble.AfterRow = Row("AfterRow", bubbleObject.transform, -0.8f, "%After%", 1, Color.black).gameObject;
			bubble.HeroImage = UI("HeroImage", bubbleObject.transform, 1.2f, 0.8f, typeof(Image)).GetComponent<Image>();
			bubble.Picture = UI("Picture", bubbleObject.transform, 1.2f, 0, typeof(Image)).GetComponent<Image>();
			bubble.PeopleTypeToSprite = new[] { LevelSprite("worker"), LevelSprite("hero"), LevelSprite("clock") };
			bubble.BubleStartSound = Clip("bubble", 0.3f);
			bubble.BubleClickSound = Clip("order", 0.3f);
			bubble.BubleBadClickSound = Clip("bad_click", 0.3f);
			bubble.BubleNeedResourcesSound = Clip("need", 0.3f);

			CUIinventory inventory = UI("Inventory", canvas, 0, -3.5f).AddComponent<CUIinventory>();
			inventory.inventory_panel = UI("Slots", inventory.transform, 0, 0);
			for (int i = 0; i < 4; i++)
			{
				// Each of the four slots has an icon, a count label and a flash particle.
				GameObject slot = UI("slot" + i, inventory.inventory_panel.transform, i, 0, typeof(Image));
				UI("icon", slot.transform, 0, 0, typeof(Image));
				Label("count", slot.transform, 0.3f, -0.3f, string.Empty);
				Obj("flash", slot.transform).AddComponent<ParticleSystem>();
			}
			// frame and background are added after the slots.
			UI("frame", inventory.inventory_panel.transform, 0, 0);
			UI("background", inventory.inventory_panel.transform, 0, 0);

			dialog.dialog_panel = UI("DialogPanel", canvas, 0, 2, typeof(Image));
			dialog.leftImage = UI("Left", dialog.dialog_panel.transform, -2, 0, typeof(Image)).GetComponent<Image>();
			dialog.rightImage = UI("Right", dialog.dialog_panel.transform, 2, 0, typeof(Image)).GetComponent<Image>();
			dialog.nameText = Label("Name", dialog.dialog_panel.transform, 0, 0.5f, string.Empty);
			dialog.phraseText = Label("Phrase", dialog.dialog_panel.transform, 0, 0, string.Empty);
			Button("Next_button", dialog.dialog_panel.transform, 0, -0.5f, "%Next%", dialog.NextPhrase);

			Host.Set(level, "IncomeTextPrefab", Host.Prefab("income", root =>
			{
				root.AddComponent<RectTransform>();
				Label("Text", root.transform, 0, 0, string.Empty);
				UI("Image", root.transform, 0.3f, 0, typeof(Image));
			}));
			GameObject end = UI("LevelEnd", canvas, 0, 0, typeof(Image));
			Label("Text", end.transform, 0, 0, "%LevelComplete%");
			// The button moves to the scene built by Map through CSceneManager.Instance.
			Button("Map_button", end.transform, 0, -1, "%Map%", () => CSceneManager.Instance.moveToScene(Map));
			// Hidden until the config's EndLevelEvent shows it.
			end.SetActive(false);
			config.EndLevelEvent.AddListener(() => end.SetActive(true));

			// LevelFeatures needs the tree, bush, well, hire button and end panel built above.
			// LevelEnemies comes last and uses LevelObject, so levelSprites and hitMaterial must
			// already be set.
			LevelFeatures(level, config, canvas, tree, bush, well, hireButton, end);
			LevelEnemies(canvas);
		}
	}
}
