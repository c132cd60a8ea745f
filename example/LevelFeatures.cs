// The level scene's data, continued: skills, craft, investigation, the Yankee workshop, the young tree,
// the tutorial, the monologue and the dialogs.
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds a controller with one state per name, each added as AddState(state, 1), and no
		/// triggers; used where only state names are needed.
		/// </summary>
		static RuntimeAnimatorController States(params string[] states)
		{
			RuntimeAnimatorController c = new RuntimeAnimatorController();
			foreach (string state in states) c.AddState(state, 1);
			return c;
		}

		/// <summary>
		/// Takes objects and UI that LevelScene has already built, so it has to run after them. The
		/// tutorial points at tree and hire, the monologue listens to bush and tree, and the well
		/// drives the young tree and its dialog. end becomes one of the level's UI panels.
		/// </summary>
		static void LevelFeatures(CLevelController level, CLevelConfig config, Transform canvas, CUniversalObject tree, CUniversalObject bush, CUniversalObject well, Button hire, GameObject end)
		{
			// the skills, priced in cola
			Obj("HeroSkills").AddComponent<CInGameHeroSkills>().skill_bonus_time_percent = 20;
			// Four skills are added to the config, each with a price of 10.
			foreach (E_SKILL_TYPE skill in new[] { E_SKILL_TYPE.E_SKILL_FAST_SPEED, E_SKILL_TYPE.E_SKILL_FREEZE, E_SKILL_TYPE.E_SKILL_PLUS_WORKER, E_SKILL_TYPE.E_SKILL_MORE_RES })
				config.skills.Add(new CLevelConfig.Skill(skill, 10));
			GameObject skillsObject = UI("Skills", canvas, -4, 3.5f);
			CSkillController skills = skillsObject.AddComponent<CSkillController>();
			skills.distance = 1;
			// The five names, the two sprite lists built from them and SkillActiveTime line up by
			// index. skill_speed, skill_worker and skill_more get 10, and skill_freeze and
			// skill_random get 0.
			string[] skillNames = { "skill_speed", "skill_freeze", "skill_random", "skill_worker", "skill_more" };
			skills.activeSkillSprites = skillNames.Select(LevelSprite).ToList();
			// An inactive sprite is the active name plus _off, for example skill_freeze_off.
			skills.inactiveSkillSprites = skillNames.Select(n => LevelSprite(n + "_off")).ToList();
			skills.SkillActiveTime = new List<float> { 10, 0, 0, 10, 10 };
			skills.skillButtonPrefrab = Host.Prefab("skillButton", root =>
			{
				root.AddComponent<RectTransform>();
				root.AddComponent<Image>();
				root.AddComponent<Button>();
				root.AddComponent<BoxCollider2D>(); // for the mouse's enter and exit
				CSkillButton button = root.AddComponent<CSkillButton>();
				button.skill_press_clip = Clip("skill_press", 0.5f);
				button.skill_stop_clip = Clip("skill_stop", 0.5f);
				foreach (string part in new[] { "LightBG", "SkillImage", "Star", "GoldRing" }) UI(part, root.transform, 0, 0, typeof(Image));
				// Find works because the loop above made SkillImage a direct child of root. Its
				// image starts gray.
				root.transform.Find("SkillImage").GetComponent<Image>().color = Color.gray;
				Obj("particle", root.transform).AddComponent<ParticleSystem>();
			}).GetComponent<CSkillButton>();
			// Five sprites for the skill count, skills_0 to skills_4.
			UI("SkillCount", skillsObject.transform, 0, -0.5f, typeof(Image)).AddComponent<CImageHolder>().Sprites =
				Enumerable.Range(0, 5).Select(i => LevelSprite("skills_" + i)).ToList();

			// the craft panel and its recipe
			GameObject craftPanel = UI("CraftPanel", canvas, 0, 0, typeof(Image));
			CCraftController craft = craftPanel.AddComponent<CCraftController>();
			UI("buttons_holder", craftPanel.transform, 0, 0);
			Button("Close_button", craftPanel.transform, 2, -2, "%Close%", () => craftPanel.SetActive(false));
			craft.craft_button_prefrab = Host.Prefab("craftButton", root =>
			{
				root.AddComponent<RectTransform>();
				CraftButton button = root.AddComponent<CraftButton>();
				button.CraftImage = UI("CraftImage", root.transform, -1, 0, typeof(Image)).GetComponent<Image>();
				button.CraftName = Label("CraftName", root.transform, 0, 0.3f, string.Empty);
				button.Self = Button("Self", root.transform, 1, 0, "%Craft%");
				// Three resource slots spaced 0.5 apart along x, each with its image at y -0.3
				// above its count label at -0.5.
				button.ResImages = Enumerable.Range(0, 3).Select(i => UI("Res" + i, root.transform, i * 0.5f, -0.3f, typeof(Image)).GetComponent<Image>()).ToArray();
				button.ResTexts = Enumerable.Range(0, 3).Select(i => Label("Count" + i, root.transform, i * 0.5f, -0.5f, string.Empty)).ToArray();
			}).GetComponent<CraftButton>();
			CCraftConfig rope = Obj("rope_recipe").AddComponent<CCraftConfig>();
			// Res goes through LevelSprite, so these wood and food sprites are the same objects as
			// the wood and food used anywhere else in this level.
			rope.NeedObject = Res(("wood", 5), ("food", 5));
			rope.CraftTitle = "rope";
			rope.Sprite = LevelSprite("rope");
			rope.MaxCraftCount = 3;
			Button("Craft_button", canvas, 5, 3.5f, "%Craft%", () => craftPanel.SetActive(true));

			// the investigation: its panel, and the quest holder that counts its items
			GameObject questHolder = UI("QuestHolder", canvas, 4, 2.5f);
			questHolder.AddComponent<Animator>().runtimeAnimatorController = States("empty", "brightAndNormal");
			GameObject questImage = UI("QuestImage", questHolder.transform, 0, 0, typeof(Image));
			GameObject panel = UI("InvestigationPanel", canvas, 0, 0, typeof(Image));
			panel.AddComponent<BoxCollider2D>().size = new Vector2(8, 6);
			CInvestigationPanel investigation = panel.AddComponent<CInvestigationPanel>();
			// Clicking the quest image shows the investigation panel.
			questImage.AddComponent<Button>().onClick.AddListener(() => panel.SetActive(true));
			investigation.questResHolder = Label("QuestText", questImage.transform, 0, 0, string.Empty);
			investigation.Name = Label("Name", panel.transform, 0, 2, string.Empty);
			investigation.Photo = UI("Photo", panel.transform, -2, 1, typeof(Image)).GetComponent<Image>();
			investigation.MainText = Label("MainText", panel.transform, 0, 1, string.Empty);
			investigation.ResNameAndCount = Label("ResNameAndCount", panel.transform, 0, 0.5f, string.Empty);
			investigation.IncomText = Label("IncomText", panel.transform, 0, 0, string.Empty);
			investigation.IncomImage = UI("IncomImage", panel.transform, 1, 0, typeof(Image)).GetComponent<Image>();
			// The income image starts gray.
			investigation.IncomImage.color = Color.gray;
			investigation.QuestionMark = UI("QuestionMark", panel.transform, 1, 0, typeof(Image)).GetComponent<Image>();
			investigation.FinalText = Label("FinalText", panel.transform, 0, -0.5f, string.Empty);
			investigation.BaseResImages = Enumerable.Range(0, 2).Select(i => UI("BaseRes" + i, panel.transform, i, -1, typeof(Image)).GetComponent<Image>()).ToArray();
			investigation.BaseResTexts = Enumerable.Range(0, 2).Select(i => Label("BaseCount" + i, panel.transform, i + 0.3f, -1, string.Empty)).ToArray();
			investigation.NotBaseResImages = Enumerable.Range(0, 3).Select(i => UI("Item" + i, panel.transform, i, -1.5f, typeof(Image)).GetComponent<Image>()).ToArray();
			investigation.InvestigateButton = Button("Investigate_button", panel.transform, -1, -2, "%Investigate%", investigation.InvestigateClick);
			// The close button is given two actions: investigation.OnClose and hiding the panel.
			Button("Close_button", panel.transform, 1, -2, "%Close%", investigation.OnClose, () => panel.SetActive(false));
			investigation.Rame = UI("Rame", panel.transform, -2, 1, typeof(Image));
			investigation.OpenClip = Clip("book_open", 0.5f);
			investigation.InvistigationComplite = Clip("investigated", 1);
			investigation.PrefrabInvestigation = Host.Prefab("investigation", root =>
			{
				CInvestigation i = root.AddComponent<CInvestigation>();
				i.Name = "inv_name";
				i.MainText = "inv_text";
				// The key that the investigation needs is yielded only by the well's stage (food 5
				// and key 1 in LevelScene).
				i.NeedRes = Res(("key", 1), ("wood", 5));
				i.NeedNotBaseResName = "inv_need";
				i.Incom = LevelSprite("map_piece");
				i.IncomImage = LevelSprite("map_piece");
				i.Photo = LevelSprite("photo");
				i.DarkIncomText = "inv_dark";
				i.BrightIncomText = "inv_bright";
				i.FinalText = "inv_final";
			}).GetComponent<CInvestigation>();
			// Three panels go to the level: the craft panel, the investigation panel and the
			// level's end panel.
			Host.Set(level, "UIPanels", new[] { craftPanel, panel, end });

			// the Yankee workshop: a worker stays inside, and the bags of wood brought to its door are worked
			CUniversalObject door = LevelObject("workshop_door", 12, 0.3f, 0, 1, Stage("unload", 0.5f, null, null, Pick));
			// The building stage needs 5 wood. The second stage, worked with the build animation,
			// has a work time of 10000.
			CUniversalObject workshop = LevelObject("workshop", 11, 0.3f, -0.3f, 1,
				Stage("building", 1, Res(("wood", 5)), null, Build),
				Stage("workshop", 10000, null, null, (E_PEOPLE_TYPE.E_WORKER, "build")));
			YankeeBuilding yankee = workshop.gameObject.AddComponent<YankeeBuilding>();
			yankee.resource = LevelSprite("wood");
			yankee.helper_object = door;
			GameObject saw = Picture("saw", workshop.transform, 0.3f, 0.3f, LevelSprite("saw"));
			saw.AddComponent<Animator>().runtimeAnimatorController = States("stop", "active");
			yankee.work_animations = new List<Animator> { saw.GetComponent<Animator>() };
			UI("queue_timing", workshop.transform, 0, 0.8f).AddComponent<Slider>();
			Transform buttons = UI("Canvas", workshop.transform, 0, 1, typeof(Canvas)).transform;
			Button work = Button("work_button", buttons, 0, 0, "%Work%", yankee.buttonPress);
			yankee.button_image = work.GetComponent<Image>();
			yankee.button_marker = UI("marker", work.transform, 0.3f, 0.3f, typeof(Image)).GetComponent<Image>();
			yankee.button_marker.enabled = false;
			// arr_stage indexes follow the order of the Stage arguments. Starting the door's
			// unload queues a product in the workshop, and ending it sets door.NextStage to 1. The
			// end of the workshop's second stage sets its NextStage to 2.
			door.config.arr_stage[0].interaction.StartInteraction.AddListener(time => yankee.addProductToQueue());
			door.config.arr_stage[0].interaction.EndInteraction.AddListener(() => door.NextStage = 1);
			workshop.config.arr_stage[1].interaction.EndInteraction.AddListener(() => workshop.NextStage = 2);

			// the young tree grows when the well is dug
			CUniversalObject young = LevelObject("youngtree", 13, 0.3f, 0.3f, 1,
				Stage("inactive", 600, null, null, Timer),
				Stage("tree", 2, null, Res(("wood", 10)), Chop));
			// Name is overwritten from youngtree to tree after LevelObject set it; the nameTitle
			// given there keeps youngtree.
			young.Name = "tree";
			GrowUpTree grow = Obj("Grow").AddComponent<GrowUpTree>();
			// The end of the well's only stage calls grow. The well dialog is added to the same
			// event further down, so grow is added first.
			well.config.arr_stage[0].interaction.EndInteraction.AddListener(grow.grow);

			// the tutorial: a chain of hints with arrows
			GameObject tutorial = UI("Tutorial", null, 0, 0, typeof(Canvas));
			tutorial.AddComponent<CTutorialControl>();
			GameObject skip = UI("Skip_tutorial", tutorial.transform, 0, 0);
			GameObject skipPanel = UI("panel", skip.transform, 0, 0, typeof(Image));
			Label("Question", skipPanel.transform, 0, 0.5f, "%SkipQuestion%");
			Button("yes_button", skipPanel.transform, -1, -0.5f, "%Yes%");
			Button("no_button", skipPanel.transform, 1, -0.5f, "%No%");
			skip.SetActive(false);
			CTutorialArrow arrow = Host.Prefab("arrow", root =>
			{
				root.AddComponent<RectTransform>();
				root.AddComponent<CTutorialArrow>();
				UI("arrow", root.transform, 0, 0, typeof(Image));
			}).GetComponent<CTutorialArrow>();
			// Local helper that makes a hint at the top of the tutorial canvas, with its text on
			// an image background. A null needToStart becomes an empty list, and every hint gets
			// the same arrow prefab.
			CTutorialHint Hint(string name, string text, ResourceList needToStart, float timeToEnd, params TutorialArrowConfig[] arrows)
			{
				GameObject g = UI(name, tutorial.transform, 0, 3);
				CTutorialHint hint = g.AddComponent<CTutorialHint>();
				Label("Text", UI("background", g.transform, 0, 0, typeof(Image)).transform, 0, 0, text);
				Button("Skip_button", g.transform, 2, 0, "%Skip%", hint.SkipTutorial);
				hint.needToStart = needToStart ?? new ResourceList();
				hint.timeToEnd = timeToEnd;
				hint.TutorialArrowConfigs = arrows;
				hint.TutorialArrowPrefrab = arrow;
				return hint;
			}
			CTutorialHint first = Hint("hint_tree", "%hint_tree%", null, 0, new TutorialArrowConfig { universalObject = tree });
			// The second hint needs 30 wood. The level starts with 20 wood and the tree's first
			// stage yields 10, so 20 + 10 = 30 once the tree is chopped.
			CTutorialHint second = Hint("hint_hire", "%hint_hire%", Res(("wood", 30)), 0, new TutorialArrowConfig { tipButton = hire });
			// The third hint has no arrows (params gives an empty array), has no need and a
			// timeToEnd of 5.
			CTutorialHint third = Hint("hint_craft", "%hint_craft%", null, 5);
			third.isPanelTutorial = true;
			first.nextHint = second;
			// The hints form a chain, first to second to third; third's nextHint is never set.
			second.nextHint = third;

			// the monologue, the level's dialog, and the dialog at the well
			CMonologPanel monolog = UI("Monolog", canvas, 0, -2.5f, typeof(Image)).AddComponent<CMonologPanel>();
			Label("Text", monolog.transform, 0, 0, string.Empty);
			bush.config.DefaultInteraction.AddListener(monolog.ShowNextMonologCycle); // at the start, while the panel is up: it finds its text
			// Stage 1 of the bush is its ripe stage and stage 0 of the tree is the standing tree,
			// so the monologue moves on when each of these ends.
			bush.config.arr_stage[1].interaction.EndInteraction.AddListener(monolog.ShowNextMonologCycle);
			tree.config.arr_stage[0].interaction.EndInteraction.AddListener(monolog.ShowNextMonologCycle);
			config.dialog_key = "level1_";
			config.dialog_left_name = "hero_name";
			config.dialog_right_name = "mayor_name";
			// The two sprites go with the two names: the hero on the left and the mayor on the
			// right. The well's dialog pairs the hero with the farmer.
			config.DialogSprites = new[] { LevelSprite("hero"), LevelSprite("mayor") };
			InGameDialog wellDialog = Obj("WellDialog").AddComponent<InGameDialog>();
			wellDialog.DialogKey = "level1_well_";
			wellDialog.DialogSprites = new[] { LevelSprite("hero"), LevelSprite("farmer") };
			well.config.arr_stage[0].interaction.EndInteraction.AddListener(wellDialog.StartInGameDialog);
			// The level canvas gets its own guide, made by the same helper that MapBooks uses.
			Guide(canvas);
		}
	}
}
