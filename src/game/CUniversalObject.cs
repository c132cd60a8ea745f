using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CustomEvents;
namespace game
{

// отвечает за состояние объектов берез пней и кирпичей
// запускает и завершает работу на них
// обновляет вывода прогресса работы чезез иконки	

public class CUniversalObject : MonoBehaviour
{
	public int NextStage { get; set; }

	// номер клетки на путевых точках
	public int place_pos { get; private set; }

	// имя объекта и его серверное имя
	public string Name;
	[SerializeField] string nameTitle;

	// этажи не являются целями для работников
	public bool isBuildings = false;

	// стадии объектов с информацией через перетасканную конфигурацию объекта
	public CObjectConfig config;

	// отображающий цвет орбарзца объект
	private Renderer rend;

	// информация для поиска пути
	private List <Renderer> V_Markers = new List<Renderer>(1);
	private List <Vector3> Offsets = new List<Vector3>(1);
	private int current_V_marker_visible;
	private int worker_offset_point_number;

	// массив прибывших к объекту рабочих нужного типа
	// позиции рабочих вычисляются по этому массиву
	private CWorker[] arrivedWorkers = new CWorker[5];

	// время работы с объектом (определяется пирвым прибывшем к нему рабочим)
	private float current_work_time = 0;

	// источник звуков объекта
	private AudioSource stage_sound;
	private HitImage main_image;
	private int current_workers = 0;   // сколько рабочих работает над объектом
	private int endWorkCount = 0;   // сколько рабочих должно закончить работу, что происходил переход на следующий этап
	private Transform ReachableMarkTransform;
	private StageChanger childUpdater;
	Slider timing_slider;
	bool isRednesOn=false;
	Coroutine curentColorEnum=null;
	bool isWhitenOn=false;

	public string NameTitle{
		set{
			nameTitle = TextReplaceController.getTextByKey(value);
		}
		get{
			return nameTitle;
		}
	}

	public int getVMarkerState()
	{
		return current_V_marker_visible;
	}

	public void LevelStart()
	{
		// если объект потерял настройку отзеркаливания по горизонтали
		ReachableMarkTransform = transform.Find("reachable_mark");
		if (ReachableMarkTransform)
		{
			// When a parent mirrors the object, the reachable mark would show flipped. Negating
			// its local x position and x scale puts it back on the same side, facing the normal
			// way.
			if (ReachableMarkTransform.lossyScale.x< 0)
			{
				Vector3 pos = ReachableMarkTransform.localPosition;
				pos.x= -pos.x;
				ReachableMarkTransform.localPosition = pos;

				pos = ReachableMarkTransform.localScale;
				pos.x= -pos.x;
				ReachableMarkTransform.localScale = pos;
			}
		}

		// цвет для обратной связи
		rend = GetComponent<Renderer>();

		// источник звука на объекте
		stage_sound = gameObject.AddComponent<AudioSource>();

		main_image = gameObject.GetComponentInChildren<HitImage>(true);

		// путевая точка до объекта
		Vector3 position= transform.position;
		// An "offset_point" child, if present, picks the nearest waypoint in place of the object's
		// own position.
		if (CommonIncludes.getChildGameObject(gameObject, "offset_point") != null)
			position = CommonIncludes.getChildGameObject(gameObject, "offset_point").transform.position;
		place_pos = CWaypoins.Instance.getNearPoint(position);

		if (CommonIncludes.getChildGameObject(gameObject, "timing") != null)
		{
			timing_slider = CommonIncludes.getChildGameObject(gameObject, "timing").GetComponent<Slider>();
			timing_slider.gameObject.SetActive(false);
		}

		// V маркеры с точками посещения
		int vmark_marker_counter = 1;
		// Markers are found as "marker_V", "marker_V1", "marker_V2"... The search stops at the
		// first missing name, so any marker after a gap is never collected.
		GameObject ch = CommonIncludes.getChildGameObject(gameObject, "marker_V");
		while (ch != null)
		{
			V_Markers.Add(ch.GetComponent<Renderer>());
			ch.GetComponent<SpriteRenderer>().flipX = (ch.transform.lossyScale.x < 0);
			ch = CommonIncludes.getChildGameObject(gameObject, "marker_V" + vmark_marker_counter);
			vmark_marker_counter++;
		}

		// точки около объекта, куда бежит рабочий
		vmark_marker_counter = 1;
		ch = CommonIncludes.getChildGameObject(gameObject, "offset");
		while (ch != null)
		{
			Offsets.Add(ch.transform.position);
			ch = CommonIncludes.getChildGameObject(gameObject, "offset" + vmark_marker_counter);
			vmark_marker_counter++;
		}
		// Offsets is never empty after this. The click code relies on that when it indexes
		// Offsets[Mathf.Min(i, Offsets.Count - 1)].
		if (Offsets.Count == 0) // если маркеров нет, добавить одну точку посещения
			Offsets.Add(CWaypoins.Instance.getPoint(place_pos).position);



		// A timed first stage starts here. If its WorkTime is 0 or less, it finishes before the
		// level starts.
		startIfTimingWork();


		// The reachable mark is refreshed on every resource change, so it stays dim or bright to
		// match affordability.
		CLevelController.Instance.OnResourceCountChange.AddListener(SetReachableMarkBright);
		if (isBuildings)
			childUpdater = gameObject.GetComponentInChildren<StageChanger>();

		config.DefaultInteraction.Invoke();

	}

	void OnMouseOver()
	{
		if (config.current_stage == -1)
			return;
		if (Input.GetMouseButtonUp(1))
		if (current_V_marker_visible>current_workers) {
				CLevelController.Instance.Bubble.NeedResourcesSound() ;
				bool needStop = !config.getCurrentStage().isPapallelWorks;
				CUnitController.Instance.removeWorkerTarget(this, needStop);
			return;
		}
	}

	void OnMouseEnter()
	{
		if (CLevelController.Instance.isUIPanelVisible()) return;
		if (config.current_stage == -1)
			return;
		GameController.setCursor(CURSOR_TYPE.HIT_CURSOR);
		if (main_image)
		{
			Color color=CommonIncludes.ConvertColor(150, 150, 150, 128);
			this.main_image.SetBaseColor(color);
		}

		Stage current = config.getCurrentStage();
		// The bubble shows the worker type for the next unmarked slot. Once every slot is marked,
		// a time-only bubble with afterCount 0 is shown instead.
		if (current != null && current.Workers.Length>current_V_marker_visible)
		{
			BubbleInfo info = new BubbleInfo(nameTitle, transform.position, current.Need.Resources, current.Incom.Resources, current.Workers[current_V_marker_visible].workerType, current.Need.NeedShow);
			if (isBuildings)
				info = childUpdater.AddBubbleInfo(info);
			CLevelController.Instance.Bubble.ShowBubble(info);
		}
		else
		{
			BubbleInfo info = new BubbleInfo(nameTitle, transform.position, null,null, E_PEOPLE_TYPE.E_TIME, null);
			if (isBuildings)
				info = childUpdater.AddBubbleInfo(info);
			info.afterCount = 0;
			CLevelController.Instance.Bubble.ShowBubble(info);
		}
	}

	void OnMouseExit()
	{
		CLevelController.Instance.Bubble.hideBubble();
		if (main_image)
		{
			Color nonHitColor= CommonIncludes.ConvertColor(128, 128, 128, 128);
			this.main_image.SetBaseColor(nonHitColor);
		}
	}

	public void OnMouseUp()
	{
		if (!isActiv())
			return;
		// Stage 0 is the end stage, and a click on it does nothing. Stage -1 is already rejected
		// by isActiv.
		if (config.current_stage == 0) { // конечный этап
			return;// ничего не делать
		}	
		Stage st = config.getCurrentStage();

		// A click is refused with a red flash when NeedShow is set or the stage's price can't be
		// paid. In that case nothing is charged.
		if ((st.Need.NeedShow)||
			(!CLevelController.Instance.EnoughResources(st.Need.Resources) )) {
			CLevelController.Instance.Bubble.NeedResourcesSound() ;
			startColorEnum(redness());
			return;
		}

		//случай если этап очень быстрый
		if (st.Workers.Length<=0)
		{
			finishWorking(null);
			return;
		}

		// Stages led by E_TIME run on their own timer, so clicks on them are ignored.
		if ((st.Workers [0].workerType == E_PEOPLE_TYPE.E_TIME))
			return;

		// звуковой эффект при щелчке на цель
		foreach (StageNeedWorker w in st.Workers) 
			if (!CUnitController.Instance.HeroCanCame(w.workerType, place_pos)) { //если рабочие даже теоретически не добегут( не в силах герои этого увидеть)
				//ничего не случится, и будет сообщено об этом
				CLevelController.Instance.Bubble.BadClickSound();
				startColorEnum(redness());
				return;
			}

		// The number of marked slots is the index of the next worker slot to book.
		int freeMarker = current_V_marker_visible;
		// Two worker types are booked as one target that carries both types, and only when no slot
		// is marked yet.
		if (st.isTwoWorkerTypes)
		{
			if(freeMarker > 0)return;
			E_PEOPLE_TYPE firstType= st.Workers[0].workerType;
			E_PEOPLE_TYPE secondType= st.Workers[1].workerType;
			CUnitController.Instance.addWorkerTarget(this,firstType ,Offsets[freeMarker], secondType);
		}
		else if (st.isPapallelWorks) 
		{// если объект нуждается в многих работниках
			// In a parallel stage each click books one more worker, until every slot in Workers is
			// booked.
			if(freeMarker >= st.Workers.Length)return;
			// ярлык прихода к работе
			CUnitController.Instance.addWorkerTarget(this, st.Workers [freeMarker].workerType,Offsets[Mathf.Min(freeMarker, Offsets.Count - 1)], E_PEOPLE_TYPE.E_TIME);
		}
		else
		{ 
			// A stage that waits for all its workers books all of them on the first click.
			if(freeMarker > 0)return;
			//выделим все нужные для цели ярлыки
			for (int i = 0; i < st.Workers.Length; i++)
			{
				StageNeedWorker need_worker = st.Workers [i];
				CUnitController.Instance.addWorkerTarget(this, need_worker.workerType,Offsets[Mathf.Min(i, Offsets.Count - 1)] , E_PEOPLE_TYPE.E_TIME);
			}
		}
			// Only one V marker is turned on per click, even when several workers were booked
			// above.
			this.showMarker_V(true);
			StartCoroutine(mainImageJump());
			// The price is taken only after the targets are booked. giveBackPrice refunds this
			// same amount if the object is reset.
			CLevelController.Instance.EnoughAndConsiderPrice(config.getCurrentStage().Need.Resources);
			// OnMouseExit hides the bubble and resets the tint. The cursor is then set back
			// because the pointer is still over the object.
			OnMouseExit();
			GameController.setCursor(CURSOR_TYPE.HIT_CURSOR);
			CLevelController.Instance.Bubble.ClickSound();
	}

	/// <summary>
	/// This gives two full wobbles over 0.5 s (sin(8πt) for t from -0.5 to 0), with the scale
	/// moving about 1.8% either way. Afterwards the scale is set back to the starting value.
	/// </summary>
	IEnumerator mainImageJump() {
				var jumpAmplitude=-0.018189136F;
              Vector3 startLocalScale = main_image.transform.localScale;
              float t = -0.5f;
              while (t<0) {
                      t += Time.deltaTime;
                      var scale=1.0f + jumpAmplitude * Mathf.Sin(8 * Mathf.PI * t);
                      main_image.transform.localScale = startLocalScale*scale;
                      yield return null;
              }
              main_image.transform.localScale = startLocalScale;
      }


	// если объект активен для действий пользователя
	bool isActiv() {
		if (CLevelController.Instance.isUIPanelVisible())
			return false;
		// Only stages 0 through arr_stage.Length, inclusive, accept clicks.
		if (config.current_stage < 0 || config.current_stage > config.arr_stage.Length)
			return false;
			
		return true;
	}

	// выключить/включить маркер "V" - где должен работать обзначенный работник 
	public void showMarker_V(bool b) {
		// Showing uses the slot at the current count, and hiding uses the slot just below it. An
		// index outside V_Markers changes neither the marker nor the count, so the count never
		// goes past V_Markers.Count.
		int place = b? current_V_marker_visible : current_V_marker_visible-1;
		if (place < 0 || place>= V_Markers.Count)
		{
			return;
		}
		V_Markers[place].enabled = b;
			if (b)
				current_V_marker_visible++;// записать выделение
			else
				current_V_marker_visible--;

		if (current_V_marker_visible < 0)
			current_V_marker_visible = 0;
	}

	// выключить/включить маркер "X" - где в данный момент работает над объектом рабочий
	public void showMarker_X(bool b) {
		// No X marker is shown once every worker slot of the stage is marked.
		if (current_V_marker_visible >= config.getCurrentStage().Workers.Length)
			return;
		// найти объект маркера X
		GameObject obj = CommonIncludes.getChildGameObject(gameObject, "marker_X");
		if (obj) {
			Renderer r = obj.GetComponent<Renderer>();
			// изменить вилимость
			r.enabled = b;
		}
	}

	// сбросить объект по не доставлению в цель одного или несколльких рабочих к нему
	// вернуть деньги и сколько угодно раз включить/включить звук работы
	public void resetObject(bool _all_targets = false) {
		Stage st = config.getCurrentStage();
		//если объект ждёт сразу нескольких рабочих
		if(_all_targets || !st.isPapallelWorks)
			while (current_V_marker_visible > 0)
				showMarker_V(false);
		else
			showMarker_V(false);
		// This also stops the jump, the color flash and every pending endWorkAfterTime timer.
		StopAllCoroutines(); // остановить таймер выполнения стадии
		// сбросить информацию о прибывших рабочих
		resetArrivedWorkers();
		// дать назад деньги на промежуточный объект
		giveBackPrice();
		// звук
		resetSound();
	}

	//объект начали обрабатывать
	//аргамент - прибыл уже рабочий для работы с объектом.
	public void startWorking(CWorker _worker = null) {
		// сохранить прибывшего рабочего в массив
		Stage current_stage = config.getCurrentStage();
		// The arriving worker is stored in the first empty slot of its type. _worker must not be
		// null, and Workers.Length must not exceed the 5 slots in arrivedWorkers.
		NextStage = config.current_stage + 1;
		current_workers ++;
		for (int i = 0; i < current_stage.Workers.Length; i++) {
			if (arrivedWorkers[i] == null) {

				if (current_stage.Workers[i].workerType == _worker.hero_type) {
					arrivedWorkers[i] = _worker;
					//задать анимацию
					if (current_stage.isPapallelWorks) {
						_worker.SetWorkAnimation(current_stage.Workers[i].Animation, current_stage.WorkTime);
					}
					break;
				}
			}
		}
		//если не нужно ждать всех рабочих
		if (!current_stage.isPapallelWorks && current_workers < current_stage.Workers.Length)
			return;
		//далее случай, когда уже нужно начать работу

		current_work_time = current_stage.WorkTime; // результат ожидания прихода всех рабочих к объекту
		//случай, когда объект пооткладу работает Паралельно

	
		current_stage.interaction.StartInteraction.Invoke(current_work_time);
		//если все рабочие выполняют одно и то же действие
		if (!current_stage.isPapallelWorks) {
			for(int i = 0; i < current_stage.Workers.Length; i++) {
				if(arrivedWorkers[i] != null)
					arrivedWorkers[i].SetWorkAnimation(current_stage.Workers[i].Animation, current_stage.WorkTime);

			}
		}
		//ждать...
		StartCoroutine(endWorkAfterTime(_worker, current_stage.WorkTime));
	}

	IEnumerator endWorkAfterTime(CWorker worker, float workTime) {
		yield return new WaitForSeconds(workTime);
		finishWorking(worker);
	}


	/// <summary>
	/// Over 0.5 s, r = (1 - t²) * 0.3 rises to 0.3 at t = 0 and falls back, so the tint reaches at
	/// most 30% red. For example, t = 0.5 gives r = 0.225. Color.Lerp clamps the small negative r
	/// on the last step.
	/// </summary>
	IEnumerator redness() {
		isRednesOn= true;
		float t=-1;
		Color normal_color=CommonIncludes.ConvertColor(128, 128, 128, 128);
		while (t<=1) {
			t += Time.deltaTime *4;
			float r = (1-t*t)*0.3f;
			Color hit_color= Color.Lerp(normal_color, Color.red,r );
			main_image.SetTempColor(hit_color);
			yield return null;
		}
		isRednesOn=false;
		main_image.ResetTempColor();
    }

	public void StartAlarm()
	{
		startColorEnum(whiten());
	}

	/// <summary>
	/// Only one color effect runs at a time. A new flash replaces the running one.
	/// </summary>
	void startColorEnum(IEnumerator routine)
	{
		if (curentColorEnum != null)
			StopCoroutine(curentColorEnum);
		curentColorEnum = StartCoroutine(routine);
	}

	/// <summary>
	/// This gives three white pulses of about 1/3 s each, about 1 s in total.
	/// </summary>
	IEnumerator whiten() {
		isWhitenOn= true;
		Color normal_color=CommonIncludes.ConvertColor(128, 128, 128, 128);
		for (int i=0;i<3;i++)
		{
			float t=-1;
			while (t<=1) {
				t += Time.deltaTime *6;
				float r = (1-t*t)*0.3f;
				Color hit_color= Color.Lerp(normal_color, Color.white,r );
				main_image.SetTempColor(hit_color);
				yield return null;
			}
		}
		isWhitenOn=false;
		main_image.ResetTempColor();
    }

	public void GoToNextStage()
	{
		// This forces the stage to advance with no worker, in the same way as a stage that needs
		// no workers.
		NextStage = config.current_stage+1;
		finishWorking(null);
	}
	// закончить работу над обектом
	public void finishWorking(CWorker worker = null) {
		if (config.current_stage < 0)
			return;//если нет работы
		// получить теккущий этап
		Stage current_stage = config.getCurrentStage();
		Debug.Log("Object \"" + this.name + "\" has fineshed stage \"" + current_stage.StageName + "\" №" + config.current_stage);
		if (current_workers > 0) current_workers--;
		//если от нас жадали, чтобы кто то закончил работу
		if (!current_stage.isPapallelWorks) {
			for (int i = 0; i < current_stage.Workers.Length; i++)
				if (arrivedWorkers[i] != null)
					arrivedWorkers[i].StopWorking(this);
			// A non-parallel stage finishes all its workers at once. Setting the count to
			// Workers.Length, then adding one, always passes the check below.
			endWorkCount = current_stage.Workers.Length;
		}
		//если нужно что бы дело сделал один или если нужно что бы два человека сделали дело последовательно
		else  if (worker != null) {
			worker.StopWorking(this);
		}
		// In a parallel stage each finished worker adds one, and the stage advances only when all
		// of them are done. A two-type stage advances on the first finish.
		endWorkCount++;
		showMarker_V(false); //отключить маркер занятости работника
		current_work_time = 0; // обнулить время работы
		
		current_stage.interaction.EndInteraction.Invoke();

		if (!current_stage.isTwoWorkerTypes && endWorkCount < current_stage.Workers.Length)
			return;

		
		// определим сведующий этап работы с объектом. при этом учитывается,что следующие этапы могут деалться паралельно


		// проверка - вдруг работа закончена
		if (NextStage > config.arr_stage.Length) {
			// если готовая работа больше не нуждается в обработке
			NextStage = -1;
			//объект сразу перестанет быть активным
			if (GetComponent<Collider2D>()) {
				GetComponent<Collider2D>().enabled = false;
			}
		}

		// следующий этап
		config.current_stage = NextStage;

		endWorkCount = 0;

		// Both the end stage (0) and the finished state (-1) clear the danger on the waypoint and
		// hide the reachable mark.
		if (NextStage <= 0)
		{
			setCurentDanger(false);
			SetReachableMarkActiv(false);
		}

		// по таймеру начать работу
		// запускаем следующий этап если он последовательный и по таймеру
		startIfTimingWork();


		// сбросить массив рабочих
		resetArrivedWorkers();

		CLevelController.Instance.changeStage(this);
		SetReachableMarkBright();
	}

	void startIfTimingWork()
	{
		Stage curent = config.getCurrentStage();
		if (curent == null)
			return;
		if (curent.Workers.Length <= 0)
			return;
		// The timer runs only when the stage's first worker slot is E_TIME.
		if (curent.Workers[0].workerType != E_PEOPLE_TYPE.E_TIME)
			return;
		NextStage = config.current_stage + 1;

		// по таймеру начать работу
		if (curent.WorkTime <= 0)
		{
			finishWorking(null);
		}
		else
		{
			curent.interaction.StartInteraction.Invoke(curent.WorkTime);
			StartCoroutine(endWorkAfterTime(null, curent.WorkTime));
		}
	}

	void resetArrivedWorkers() {
		for (int i = 0; i < arrivedWorkers.Length; i++)
			arrivedWorkers[i] = null;
	}

	// получить первого- любого
	public CWorker getFirstWorker() {
		foreach (CWorker worker in arrivedWorkers) {
			if (worker != null)
				return worker;
		}
		return null;
	}

	// запустить перещёт дорог, объявить облако о опасности на своей позиции
	public void setCurentDanger(bool isDanger)
	{
		CWaypoins.Instance.getPoint(place_pos).setDanger(isDanger);
		CLevelController.Instance.ChangeDanger(place_pos);
	}

	public void SetReachableMarkActiv(bool isActiv)
	{
		//если не нужно отображать
		if (!ReachableMarkTransform)
			return;
		// или это конечный этап объекта
		isActiv &= config.current_stage > 0;
		//но если нужро включить, просто включить
		ReachableMarkTransform.gameObject.SetActive(isActiv);
		if (isActiv)
			SetReachableMarkBright();
	}

	public void SetReachableMarkBright()
	{
		//если не нужно отображать
		if (!ReachableMarkTransform)
			return;
		Stage st = config.getCurrentStage();
		if (st == null)
			return;
		bool isBright= CLevelController.Instance.EnoughResources(st.Need.Resources);
		// Child 0 is the dim mark, shown when the price can't be paid, and child 1 is the bright
		// one. The mark needs at least two children.
		ReachableMarkTransform.GetChild(0).gameObject.SetActive(!isBright);
		ReachableMarkTransform.GetChild(1).gameObject.SetActive(isBright);
	}

	public int getPlacePos() {
		return place_pos;
	}
	//запрос на возварат предоплаты за нерассмотренный запрос
	private void giveBackPrice() {
		// This refunds the current stage's price, so it has to run before the stage changes.
		CLevelController.Instance.AddResource(
			config.getCurrentStage().Need.Resources
		);
	}

	public void AddAllIncom ()
	{
		ResourceList arrResources = config.getCurrentStage ().Incom.Resources;
		arrResources = CLevelController.Instance.UseAllIncomeResourcesBonus(arrResources);
		CLevelController.Instance.AddResource (
			arrResources,
			transform.position);
	}

	// обнулить количество назначенных на объект рабочих, выключить звук работы
	public void resetSound() {
		// This also sets the count of working workers to zero, not just the sound.
		current_workers = 0;  
		if (stage_sound.isPlaying)
			stage_sound.Stop();
	}

	// запустить звук занятости объекта
	public void StartSound(AudioClip clip, float time)
	{
		CSoundManager.StartSound(this, stage_sound, clip, time);
	}

	// запустить звук занятости объекта c таймингом, совпадающим с процессом работы
	public void StartSound(AudioClip clip)
	{
		StartSound(clip, current_work_time);
	}

	public bool pointInObjectColliderZone(Vector3 pos)
	{
		Collider2D coll = GetComponent<Collider2D>();
		if (!coll)
			return false;
		if (!coll.enabled)
			return false;
		Bounds bb = coll.bounds;
		// Setting pos.z to the bounds' z makes the containment test consider only x and y.
		pos.z = bb.center.z;
		if( bb.Contains(pos))
			return true;
		return false;
	}
}
}
