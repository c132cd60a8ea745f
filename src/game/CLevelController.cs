/*
 * Runs a level's economy and its end: Awake publishes the instance, copies the scene's base
 * sprites into ResourceList.BaseResources and readies the craft panel, and Start seeds the
 * resources from the level config and starts the units and objects. Every change to a count passes
 * through changeResource, and each public change then calls resourcesChanged once, which raises
 * OnResourceCountChange and tests the objectives, so any gain can end the level. Income bonuses
 * sit in two lists and only affect incomes passed through UseAllIncomeResourcesBonus. Reachability
 * is recomputed for every object from the unit controller's place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
	// the level: its resources and income bonuses, its objects and roads, its panels and its end
	public class CLevelController : MonoBehaviour
	{
		public static CLevelController Instance { get; private set; }

		// the five base resources of the level
		[SerializeField] Sprite[] BaseResources = new Sprite[5];
		// the short-lived "+n" text
		[SerializeField] GameObject IncomeTextPrefab;
		// panels over the level; the base ones are the menus
		[SerializeField] GameObject[] UIPanels;
		[SerializeField] GameObject[] BaseUIPanels;

		public UnityEvent OnResourceCountChange = new UnityEvent();
		public CBubble Bubble { get; private set; }
		public List<CUniversalObject> objects_list { get; private set; }

		ResourceList resources = new ResourceList();
		ResourceList bonusIncome = new ResourceList();
		ResourceList bonusIncomePercent = new ResourceList();
		bool isLevelEnd = false;

		void Awake()
		{
			Instance = this;
			// At most five entries are copied, fewer when either array is shorter; Program.Show
			// reads this shared array for its counters.
			for (int i = 0; i < BaseResources.Length && i < ResourceList.BaseResources.Length; i++)
				ResourceList.BaseResources[i] = BaseResources[i];
			Bubble = GetComponent<CBubble>();

			// the craft panel is made before it wakes, and hidden
			FindObjectOfType<CLevelConfig>().craft_objects = new List<CCraftConfig>(FindObjectsOfType<CCraftConfig>());
			CCraftController craft = FindObjectOfType<CCraftController>();
			if (craft)
				craft.LevelControlAwake();
		}

		void Start()
		{
			CLevelConfig config = CLevelConfig.Instance;
			// The list is taken once here, so objects created later are not in it.
			objects_list = new List<CUniversalObject>(FindObjectsOfType<CUniversalObject>());

			resources = new ResourceList();
			// The start resources go through AddResource, so OnResourceCountChange and the
			// objective check already run here.
			AddResource(config.start_resorce);

			// The unit controller starts before any object.
			CUnitController.Instance.LevelStart();
			foreach (CUniversalObject obj in objects_list)
				obj.LevelStart();

			// objects standing on a road block it
			foreach (CUniversalObject obj in objects_list)
				if (obj.config.current_stage > 0 && !CWaypoins.Instance.IsLeaf(obj.place_pos))
					obj.setCurentDanger(true);
			// Runs once, after every blocking object has been marked.
			ChangeDanger(-1);
		}

		#region Resources
		void changeResource(Sprite sprite, int count)
		{
			resources.AddResource(sprite, count);
			// A non-base resource that is shown also goes to the inventory display with the same
			// change, gain or loss.
			if (!ResourceList.isBase(sprite) && ResourceList.isNeedShow(sprite))
				CUIinventory.ChangeInventoryObject(sprite, count);
		}

		void resourcesChanged()
		{
			OnResourceCountChange.Invoke();
			checkObjectives();
		}

		public void AddResource(ResourceList list)
		{
			if (list == null)
				return;
			// A null list returns before the event fires; a list fires it once, not once per
			// entry.
			foreach (var pair in list)
				changeResource(pair.Key, pair.Value);
			resourcesChanged();
		}

		public void AddResource(ResourceList list, Vector3 position)
		{
			AddResource(list);
			// The null test is repeated because AddResource(list) returns silently on null; only
			// positive, shown amounts get a "+n" text.
			if (list == null)
				return;
			foreach (var pair in list)
				if (pair.Value > 0 && ResourceList.isNeedShow(pair.Key))
					showIncomeText(pair.Key, pair.Value, position, true);
		}

		public void AddHidenResources(ResourceList list)
		{
			if (list == null)
				return;
			// Shown resources in the list are skipped; the event fires even when nothing was
			// applied.
			foreach (var pair in list)
				if (!ResourceList.isNeedShow(pair.Key))
					changeResource(pair.Key, pair.Value);
			resourcesChanged();
		}

		public bool EnoughResource(Sprite sprite, int count)
		{
			return resources[sprite] >= count;
		}

		public bool EnoughResources(ResourceList list)
		{
			// A null price counts as affordable; the whole list is compared with ResourceList's >=
			// operator.
			return list == null || resources >= list;
		}

		// takes the price when it is enough
		public bool EnoughAndConsiderPrice(ResourceList price)
		{
			// The whole price is checked before anything is taken, so a short price takes nothing;
			// a null price returns true without raising the event.
			if (!EnoughResources(price))
				return false;
			if (price == null)
				return true;
			foreach (var pair in price)
				changeResource(pair.Key, -pair.Value);
			resourcesChanged();
			return true;
		}

		public int getInventoryObjectCount(Sprite sprite)
		{
			return resources[sprite];
		}

		public void addBonusIncomeResource(Sprite sprite, int count)
		{
			bonusIncome.AddResource(sprite, count);
		}

		public void addBonusIncomeResourcePercent(Sprite sprite, int percent)
		{
			bonusIncomePercent.AddResource(sprite, percent);
		}

		// each positive income plus its bonus, then times (100 + its percent) / 100
		public int UseAllIncomeResourcesBonus(Sprite sprite, int count)
		{
			// Costs and zero pass through unchanged, with no bonus.
			if (count <= 0)
				return count;
			// Integer arithmetic: count 10, bonus 2, percent 50 gives 12 * 150 / 100 = 18; count
			// 1, bonus 0, percent 50 gives 150 / 100 = 1.
			return (count + bonusIncome[sprite]) * (100 + bonusIncomePercent[sprite]) / 100;
		}

		public ResourceList UseAllIncomeResourcesBonus(ResourceList list)
		{
			if (list == null)
				return null;
			// Builds a new list and leaves the level's resources alone; the caller must still add
			// the result.
			ResourceList result = new ResourceList();
			foreach (var pair in list)
				result.AddResource(pair.Key, UseAllIncomeResourcesBonus(pair.Key, pair.Value));
			return result;
		}

		// a short-lived "+n" at the position; with the resource's picture when withImage
		public void showIncomeText(Sprite sprite, int count, Vector3 position, bool withImage)
		{
			if (!IncomeTextPrefab)
				return;
			GameObject income = Instantiate(IncomeTextPrefab);
			income.transform.position = position;
			income.GetComponentInChildren<Text>().text = "+" + count;
			Image image = income.GetComponentInChildren<Image>();
			if (image)
			{
				image.sprite = sprite;
				// The sprite is set even when the picture stays hidden.
				image.gameObject.SetActive(withImage);
			}
			// The coroutine runs on this controller, so it stops if the controller's object is
			// deactivated or destroyed first.
			StartCoroutine(destroyAfter(income, 1f));
		}

		IEnumerator destroyAfter(GameObject obj, float time)
		{
			yield return new WaitForSeconds(time);
			Destroy(obj);
		}

		// a random base resource, as much as SKILL_MORE_RES adds
		public void AddRandomRes(Vector3 position)
		{
			ResourceList random = new ResourceList();
			// Random.Range with ints excludes its maximum, so any base index can come up;
			// AddResource with a position also shows "+10", and no income bonus is applied.
			random.AddResource(ResourceList.BaseResources[Random.Range(0, ResourceList.BaseResources.Length)], 10);
			AddResource(random, position);
		}
		#endregion Resources

		#region Roads
		public CUniversalObject getObjectByPlacePos(int point)
		{
			// The first object at that point, or null when none stands there.
			return objects_list.Find(obj => obj.place_pos == point);
		}

		// can the workers' door reach each object without danger
		public void ChangeDanger(int point)
		{
			foreach (CUniversalObject obj in objects_list)
				obj.SetReachableMarkActiv(CWaypoins.Instance.isRoadDanger(CUnitController.Instance.place_pos, obj.place_pos) < 0);
		}

		public void changeStage(CUniversalObject obj)
		{
			// Every object's mark is recomputed, not only the changed one's.
			ChangeDanger(obj.place_pos);
		}

		// the object blocking at that point flashes
		public void showDanger(int point)
		{
			if (point < 0)
				return;
			CUniversalObject obj = getObjectByPlacePos(point);
			// The point may hold no object, so the result is tested before the alarm.
			if (obj)
				obj.StartAlarm();
		}
		#endregion Roads

		#region Panels
		public bool isBaseUIPanelVisible()
		{
			// Null entries are skipped; activeInHierarchy counts a panel under an inactive parent
			// as hidden.
			foreach (GameObject panel in BaseUIPanels)
				if (panel && panel.activeInHierarchy)
					return true;
			return false;
		}

		public bool isUIPanelVisible()
		{
			foreach (GameObject panel in UIPanels)
				if (panel && panel.activeInHierarchy)
					return true;
			CDialog dialog = GetComponent<CDialog>();
			// The dialog is looked for on this same object; the base panels count as UI panels
			// too.
			return isBaseUIPanelVisible() || (dialog && dialog.dialog_panel.activeInHierarchy);
		}
		#endregion Panels

		// the level ends once, when the resources reach every objective
		void checkObjectives()
		{
			// isLevelEnd makes the end happen once; a level with no config or no objectives never
			// ends here.
			if (isLevelEnd || CLevelConfig.Instance == null || CLevelConfig.Instance.objectives.Count == 0)
				return;
			foreach (CObective objective in CLevelConfig.Instance.objectives)
				if (resources[objective.Resource] < objective.Count)
					return;
			isLevelEnd = true;
			CLevelTiming.Instance.StopTiming();
			string medalKey = "level" + GameController.Current_level_number + "_medal";
			// Gold (2) when the time is at most Gold_time, otherwise 1; Max keeps the best earlier
			// medal, so a stored 2 stays 2 after a slower finish. For level 3 the key is
			// "level3_medal".
			int medal = CLevelTiming.Instance.CurentTime <= CLevelConfig.Instance.Gold_time ? 2 : 1;
			CProfileManager.setCommonProperty(medalKey, Mathf.Max(medal, CProfileManager.getProperty(medalKey)));
			CUnitController.Instance.endLevelDance();
			// The end event runs before the profile is saved.
			CLevelConfig.Instance.EndLevelEvent.Invoke();
			CProfileManager.saveProfile();
		}
	}
}
