/*
 * Runs a level's workers: LevelStart spawns a fixed pool of them and switches on the first few,
 * and purchases or outside workers fill later slots. Jobs queue as WorkerTarget entries, and each
 * frame Update gives every job a free worker of the wanted type. When several workers are free,
 * the one with the smallest waypoint search value from the job's place is picked. The same loop
 * updates the row of icons for workers at home, and the upgrade button is enabled only while the
 * level's resources cover the current stage price. LevelStart must run before any job is matched,
 * because it creates the pool and the scratch list the matching uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	/// <summary>
	/// A queued job: the object to work on, the worker type to try first, a fallback type, and an
	/// offset handed to the worker.
	/// </summary>
	struct WorkerTarget
	{		
		public CUniversalObject	target;
		public E_PEOPLE_TYPE		firstWorkerType;
		public E_PEOPLE_TYPE		secondWorkerType;
		public Vector3			offset;

		public WorkerTarget (CUniversalObject _t, E_PEOPLE_TYPE _w, Vector3 _o, E_PEOPLE_TYPE _sw)
		{ 
			target = _t; firstWorkerType = _w; offset = _o; secondWorkerType = _sw;
		}

		/// <summary>
		/// This is a struct, so this call changes only the copy it is made on; an element read from
		/// a List must be stored back to keep the change.
		/// </summary>
		public void setSecondWorkerType(E_PEOPLE_TYPE _sw)
		{
			secondWorkerType = _sw;
		}
	}

	public class CUnitController : MonoBehaviour
	{

		/// <summary>
		/// Set in OnEnable, so the controller enabled last becomes the instance.
		/// </summary>
		public static CUnitController Instance { get; private set; }

		public Vector3 door_position  { get; private set;}
		/// <summary>
		/// Index of the waypoint nearest the door, set by LevelStart.
		/// </summary>
		public int place_pos = 0;

		[SerializeField] private CWorker WorkerPrefrab;
		[SerializeField] private bool IsSadEnd;
		private List<WorkerTarget> worker_targets;


		private List<ResourceList> upgrade_price;
		[SerializeField] private List<WorkerPrice> worker_prices = new List<WorkerPrice>();
		/// <summary>
		/// One entry per upgrade stage; LevelStart wraps each base_resources array into a
		/// ResourceList.
		/// </summary>
		[System.Serializable] public class WorkerPrice { public int[] base_resources; }

		/// <summary>
		/// After instantiateWorkers, slots 0 to inGameMaxWorkers hold the pool; AddHero appends
		/// further entries after them.
		/// </summary>
		private List<CWorker> workers = new List<CWorker>(10);
	
		/// <summary>
		/// The number of leading active slots, which is also the index of the next slot to switch
		/// on.
		/// </summary>
		[SerializeField] private int workersCount = 1;
		[SerializeField] private int inGameMaxWorkers = 5;	

		private int upgrade_stage = 0;
		private UnityEngine.UI.Button upgrade_button;

		public float default_speed = 0.04f;
		public float slow_speed = 0.02f;
		public AudioClip add_worker_sound;
		public AudioClip scary_sound;
		public AudioClip fairy_sound;
		public float debug_default_speed = 0.08f;
		private AudioSource audio;

		private List<CImageHolder> workerIcons;

		private int max_worker_count = 1;
		private int start_worker_count = 1;

		private void OnEnable()
		{
			Instance = this;
		}

		void Awake()
		{
			worker_targets = new List<WorkerTarget>(10);

			GameObject workersObject = CommonIncludes.getChildGameObject(gameObject, "workers");
			workerIcons = new List<CImageHolder>();
			GameObject grandWorkerObject = CommonIncludes.getChildGameObject(workersObject, "1");

			// Icons are found by the child names "1", "2" and so on until the first name is
			// missing, so the numbering must be continuous.
			int i = 2;
			while (grandWorkerObject != null)
			{
				workerIcons.Add(grandWorkerObject.GetComponent<CImageHolder>());
				grandWorkerObject = CommonIncludes.getChildGameObject(workersObject, i.ToString());
				i++;
			}

			audio = gameObject.AddComponent<AudioSource>();
			audio.loop = false;

			audio.clip = add_worker_sound;
		}

		public void LevelStart()
		{			
			upgrade_price = new List<ResourceList>();		
			foreach (WorkerPrice price in worker_prices)
				upgrade_price.Add(new ResourceList(price.base_resources));
			Vector3 pos = transform.position;
			GameObject go = CommonIncludes.getChildGameObject(gameObject, "waypoint");
			if (go)
				pos = go.transform.position;
		
			door_position = pos;
			place_pos = CWaypoins.Instance.getNearPoint(pos);

			instantiateWorkers();
			if (CLevelConfig.Instance)
			{
				max_worker_count = CLevelConfig.Instance.max_worker_count;
			}

			// When no profile exists, workers use debug_default_speed.
			if (!CProfileManager.isExist()) {
				default_speed = debug_default_speed;
			}
			foreach(CWorker w in workers)
			{
				w.speed =default_speed;
			}

			// The button's state is checked again whenever the resource count changes.
			CLevelController.Instance.OnResourceCountChange.AddListener(updateButtonState);
			GameObject canvas = CommonIncludes.getChildGameObject(gameObject, "ControllerCanvas");
			if (canvas)
			{
				canvas.SetActive(true);
				upgrade_button = CommonIncludes.getChildGameObject(gameObject, "upgrade_button").GetComponent<UnityEngine.UI.Button>();
				// The canvas stays visible only when more workers can be bought; for example, a
				// maximum of 3 against a start of 1 keeps it shown.
				canvas.SetActive(max_worker_count > start_worker_count);
			}
			updateButtonState();
		}

		private void instantiateWorkers()
		{
			Vector3 pos = transform.position;
			
			// The loop uses <=, so inGameMaxWorkers 5 creates six workers: slots 0 to 4 are
			// ordinary and slot 5 is the special one.
			for (int i=0; i <= inGameMaxWorkers; ++i)
			{
				// Each worker takes the position of the child "worker{i}_pos", or the controller's
				// own position if that child is missing.
				pos = getCastleWorkerOffset(i);
				
				CWorker worker = Instantiate(WorkerPrefrab);
				worker.transform.position = pos;
				worker.setHomePoint(pos);
				worker.setCurrentPosition(pos);

				worker.starActive = false;

				workers.Add(worker);
			}

			// Only the first workersCount slots are switched on here; the others keep the prefab's
			// isInactiv value.
			for (int i = 0; i < workersCount; i++) 
			{
				workers[i].isInactiv = false;
			}

			workers[inGameMaxWorkers].starActive = true;

			// A scratch list that getFreeHero reuses, so matching does not allocate a new list
			// each frame.
			tempWorkes = new List<CWorker>(workers.Count);
		}

		public void AddArtefactWorker()
		{
			CSoundManager.StartSound(this, audio, add_worker_sound);
			// Switches on the next unused slot, then advances the count.
			workers[workersCount].isInactiv = false;
			workersCount++;
		}

		public void MagickWorkerSetActiv(bool activ)
		{
			workers[inGameMaxWorkers].isInactiv = !activ;
		}
		
		public IList<CWorker> getWorkers()
		{
			return workers.AsReadOnly();
		}

		public void AddWorker()
		{
			// Returns early when the current stage's price cannot be met.
			if (!CLevelController.Instance.EnoughAndConsiderPrice (upgrade_price [upgrade_stage]))
				return;

			CInGameAwards.Instance.addProgress ("workers_ready", 1);
			
			GameObject castle = CommonIncludes.getChildGameObject(gameObject, "castle");
			if (castle)
			{
				castle.GetComponentInChildren<CImageHolder>().NextSprite();
			}

			AddArtefactWorker();			

			// With a start of 1 and a maximum of 3: the first purchase checks 3 <= 2, so the stage
			// advances; the second checks 3 <= 3, so the button is hidden.
			if (max_worker_count <= (upgrade_stage + start_worker_count + 1))
			{
				upgrade_button.gameObject.SetActive(false);
				mouseExitButton();
			}
			else
			{
				// Once the price list runs out, the stage stays on its last entry and later
				// purchases reuse that price.
				if (upgrade_stage < upgrade_price.Count - 1)
				{
					upgrade_stage++;
				}
				updateButtonState();
				mouseEnterUpgradeButton();
			}

			CSoundManager.StartSound(this, audio, add_worker_sound);
		}


		private void updateButtonState()
		{
			if (!upgrade_button)
				return;
			
			upgrade_button.interactable = CLevelController.Instance.EnoughResources(upgrade_price [upgrade_stage]);
		}

		/// <summary>
		/// Puts an outside worker into the next slot, replacing the pooled worker there; the
		/// replaced instance is not destroyed here.
		/// </summary>
		public void AddWorker(CWorker _road_worker)
		{
			CInGameAwards.Instance.addProgress("workers_ready", 1);

			Vector3 pos = getCastleWorkerOffset(workersCount);
			_road_worker.setHomePoint(pos);

			workers[workersCount] = _road_worker;

			workersCount++;
		}

		public void speedUp(float delta_speed)
		{
			foreach (var item in workers)
			{
				item.setEffectByName("fast_particle", delta_speed > 0);
				item.setSpeed(item.speed + delta_speed);
			}
		}

		public void speedUpByPercent(int percent)
		{
			// For example, a default of 0.04 at 50 percent adds 0.02 to every worker's current
			// speed.
			float speed = default_speed * (percent / 100f);
			foreach (CWorker worker in workers)
			{
				worker.setSpeed(worker.speed + speed);
			}
		}

		public Vector3 getCastleWorkerOffset(int workerIndex = -1)
		{
			// The default -1 points one past the count: with workersCount 2 it looks up
			// "worker3_pos".
			if (workerIndex < 0) {
				workerIndex = workersCount + 1;
			}

			Vector3 pos = transform.position;

			GameObject go = CommonIncludes.getChildGameObject(gameObject, "worker" + workerIndex + "_pos");
			if (go)
				pos = go.transform.position;

			return pos;
		}

		public void mouseEnterUpgradeButton()
		{
			Vector3 pos = CommonIncludes.getChildGameObject(gameObject, "ControllerCanvas").transform.position;
			CLevelController.Instance.Bubble.ShowBubble (new BubbleInfo ("worker_inc_building", pos, upgrade_price[upgrade_stage]));
		}

		public void mouseExitButton()
		{
			CLevelController.Instance.Bubble.hideBubble ();
		}

		private void Update()
		{
			if (worker_targets == null)
				return;

			for (int i = 0; i < worker_targets.Count; i++) {
				int pos = worker_targets [i].target.place_pos;
				// The fallback type is tried only when no worker of the first type is free.
				CWorker worker = getFreeHero (worker_targets[i].firstWorkerType, pos);
				if (worker == null)
					worker = getFreeHero (worker_targets[i].secondWorkerType, pos);
				if (worker == null)
					continue;
				
				worker.addTarget (worker_targets [i].target, worker_targets [i].offset);
				// After a removal, i is decremented so the element that shifted into this index is
				// not skipped; jobs with no free worker stay queued and are tried again next
				// frame.
				worker_targets.RemoveAt (i);
				i--;
			}

			refreshWorkerIcons();
		}


		private CWorker getFreeHero(E_PEOPLE_TYPE type, int targetIndex)
		{
			tempWorkes.Clear();
			
			foreach (CWorker worker in workers) {
				if (worker.isFreeState() && type == worker.hero_type) {
					tempWorkes.Add(worker);			
				}
			}

			if (tempWorkes.Count <= 0) 
				return null;

			// A single candidate is returned without a path search.
			if (tempWorkes.Count == 1)
				return tempWorkes[0];

			// This marks each waypoint's search_type relative to the target; the smallest
			// non-negative value wins, and a worker whose last road point is negative is never
			// chosen, so the result can be null even with candidates.
			CWaypoins.Instance.MarkAllReachablePointFrom(targetIndex);

			CWorker res = null;
			int min = int.MaxValue;

			foreach (CWorker worker in tempWorkes)
			{
				int value = CWaypoins.Instance.points[worker.getLastRoadPoint()].search_type;
				if (value >= 0 && value < min)
				{
					min =value;
					res = worker;
				}
			}
			return res;
		}


		private void refreshWorkerIcons()
		{
			int countFreeHeroes = 0;

			// The special slot is counted on its own because it sits past the first workersCount
			// slots.
			if (workers[inGameMaxWorkers].isInHome() && !workers[inGameMaxWorkers].isInactiv) 
				countFreeHeroes++;
				
			for (int i = 0; i < workersCount; i++) 
			{
				if (workers[i].isInHome() && !workers[i].isInactiv) 
					countFreeHeroes++;
			}

			int j = 0;

			// The first countFreeHeroes icons show sprite 1 and the rest show sprite 0.
			for (; j < countFreeHeroes; j++) 
			{
				workerIcons[j].SetSpriteByIndex(1);
			}

			for (; j < workerIcons.Count; j++) 
			{
				workerIcons[j].SetSpriteByIndex(0);
			}
		}

		/// <summary>
		/// The default fallback E_TIME is a type that HeroExist and HeroCanCame always accept.
		/// </summary>
		public void addWorkerTarget(CUniversalObject _target, E_PEOPLE_TYPE type, Vector3 offset, E_PEOPLE_TYPE secondType = E_PEOPLE_TYPE.E_TIME)
		{
			Debug.Log ("addWorkerTarget " + _target);
			worker_targets.Add(new WorkerTarget(_target, type, offset,secondType));
		}

		public void removeWorkerTarget(CUniversalObject _target, bool all_targets = false)
		{
			if (_target ==  null)
				return;

			// The object is reset before the search, whether or not any job or worker still refers
			// to it.
			_target.resetObject(all_targets);
			// The loop runs backwards so RemoveAt does not shift entries not yet visited; without
			// all_targets, a queued match returns before the workers are checked.
			for (int i = worker_targets.Count-1; i >= 0; i--)
			{
				if (worker_targets [i].target == _target) 
				{
					worker_targets.RemoveAt (i);
					if (!all_targets)
						return;
				}
			}

			for (int i = 0; i < workers.Count; i++)
			{
				if (workers[i].getTarget() == _target) {
					workers [i].removeTarget (_target);
					if (!all_targets)
						return;
				}
			}
		}

		public void slowUnit(CPeople unit, bool b)
		{
			unit.speed = b ? slow_speed : default_speed;
		}


		List<CWorker> tempWorkes;

		/// <summary>
		/// Clearing the queue stops new jobs from being assigned; workers dance unless IsSadEnd is
		/// set, and the return value tells the caller which ending applies.
		/// </summary>
		public bool endLevelDance()
		{
			worker_targets.Clear ();

			foreach (CWorker worker in workers) {
				worker.setDanceState(!IsSadEnd);
			}

			Debug.Log ("dance");
			
			return IsSadEnd;
		}


		/// <summary>
		/// Returns the first worker of that type in slot order, active or not.
		/// </summary>
		public CWorker getWorkerByType(E_PEOPLE_TYPE type)
		{
			for (int i = 0; i < workers.Count; i++)
			{
				if (workers[i].hero_type == type)
					return workers[i];
			}
			
			return null;
		}

		public bool HeroExist(E_PEOPLE_TYPE type)
		{
			if (type == E_PEOPLE_TYPE.E_TIME) 
			{
				return true;
			}

			CWorker worker = getWorkerByType(type);
			if (worker != null)
			{
				return !worker.isInactiv;
			}
			return false;
		}

		public bool HeroCanCame(E_PEOPLE_TYPE type, int to)
		{
			if (type == E_PEOPLE_TYPE.E_TIME) {
				return true;
			}

			CWorker worker = getWorkerByType(type);
			if (worker == null)
				return false;

			// A negative result means the road is safe; the value is passed to showDanger in every
			// case.
			int roadStateDanger = CWaypoins.Instance.isRoadDanger(worker.home_point, to);

			CLevelController.Instance.showDanger(roadStateDanger);

			return roadStateDanger < 0;
		}


		public void AddHero(CWorker hero)
		{
			workers.Add(hero);
		}

		public void ScareAllWorkers ()
		{			
		}

		public List<CWorker> getWorkersInZone(Bounds zone, bool only_workers = true)
		{
			List<CWorker> result = new List<CWorker>();

			foreach (CWorker worker in workers)
			{
				Vector3 pos = worker.gameObject.transform.position;
				// The z coordinate is set to the zone's center, so only x and y decide whether a
				// worker is inside.
				pos.z = zone.center.z;
				if (zone.Contains(pos) && worker.isVisible())
				{					
					result.Add(worker);
				}
			}

			if (only_workers)
			{
				result.RemoveAll(delegate(CWorker item) 
				                 {
					return item.hero_type != E_PEOPLE_TYPE.E_WORKER;
				}
				);
			}

			return result;
		}

	}
}
