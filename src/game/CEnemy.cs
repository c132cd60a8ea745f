/*
 * Drives one enemy unit: it walks back and forth along a list of waypoint indices, scares workers
 * inside its radar collider, fights and takes hits until its HP reaches zero, then hides and hands
 * itself back to CEnemyController for reuse. setMovePositions must run before activateEnemy, which
 * resets HP and places the unit on waypoint 0. Arrived and problemOnRoad share moveIndex and step
 * to pick each next target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace game
{
public class CEnemy : CPeople 
{
	#region Static

	/// <summary>
	/// Names are hashed once so animator calls pass ints instead of strings.
	/// </summary>
	protected static int trigerStop = Animator.StringToHash("Stop");
	protected static int trigerGo = Animator.StringToHash("Move");
	protected static int trigerFight = Animator.StringToHash("Attack");
	protected static int trigerStopFight = Animator.StringToHash("LosingFight");

	protected static int trigerDead = Animator.StringToHash("LosingFight");

	protected static int stateDie = Animator.StringToHash("Base.Die"); 
	protected static int stateInHome = Animator.StringToHash("Base.InHome"); 

	#endregion Static

	#region pain variable
	private List<int> movePositions;
	/// <summary>
	/// moveIndex is the index of the current target in movePositions; step is +1 or -1 for the
	/// walking direction.
	/// </summary>
	private int moveIndex = -1;
	private int step = 1;
	[SerializeField]
	private float stopTime = 0;
	
	private int indexNextPosition = 0;
	public float max_HP = 10.0f;
	private float current_HP;
	private bool need_show_tip = true; // показывать тултип ?

	private Collider radar_zone;
	public bool is_mouse_enter = false;

	private bool fight_enable = false;

	public AudioClip create_enemy;
	public AudioClip kill_enemy;
	public AudioClip hit_enemy;
	public AudioClip hill_enemy;

	public E_ENEMY_TYPES enemy_type;
	#endregion

	#region init variable
	protected Animator StateMashine;
	private AudioSource audioSource;

#endregion Varibles

	void Start () 
	{
		current_HP = max_HP;
		audioSource = gameObject.GetComponent<AudioSource>();
		StateMashine = CommonIncludes.getChildGameObject(gameObject, "image").GetComponent<Animator>();
		radar_zone = CommonIncludes.getChildGameObject(gameObject, "radar_zone").GetComponent<Collider>();
		base.Start();
		// Stays hidden until the spawner calls activateEnemy.
		setVisible(false);
	}

	public void setMovePositions(List<int> path)
	{
		if (path == null) return;
		// The path is copied, so later changes to the caller's list do not affect this enemy.
		movePositions = new List<int>(path);
		moveIndex = 1;
	}

	public void activateEnemy()
	{
		if (movePositions == null)
			return;

		current_HP = max_HP;
		moveIndex = 1;
		step = 1;
		transform.position = CWaypoins.Instance.getPoint (movePositions[0]).position;
		if (movePositions.Count > 0) {
			StateMashine.SetTrigger (trigerGo);						
			// Walks from waypoint 0 toward waypoint 1; for example, path [5, 8, 2] starts at point
			// 5 and heads to point 8.
			moveFromTo (movePositions [moveIndex - 1], movePositions [moveIndex]);
		}
		setVisible(true);
	}

	void Update()
	{
		base.Update();

		// While fighting or dead, the unit no longer scares workers.
		if (fight_enable || !isAlive())
			return;

		foreach (CWorker worker in CUnitController.Instance.getWorkersInZone(radar_zone.bounds, false))
		{
			worker.ScareMe(this);
		}
	}

	public bool isAlive()
	{
		return current_HP > 0;
	}

	protected override void Arrived()
	{
		// Ping-pong walk: with 4 waypoints, arriving at index 3 gives 4, which becomes 2 with step
		// -1; coming back, 0 gives -1, which becomes 1 with step +1.
		moveIndex += step;
		if (moveIndex < 0)
		{
			moveIndex = 1;
			step = -step;
		}
		else
			if (moveIndex >= movePositions.Count)
			{
				moveIndex = movePositions.Count - 2;
				step = -step;
			}
		moveTo(movePositions[moveIndex]);
	}

	protected override void problemOnRoad(CUniversalObject problem)
	{
		// A blocked road reverses direction toward the waypoint just passed; heading to index 2
		// with step 1 turns to index 1.
		step = -step;
		moveIndex += step;
		moveTo(movePositions[moveIndex]);
	}

	IEnumerator waitStopTime()
	{
		pauseMove(true);
		yield return new WaitForSeconds (stopTime);
		pauseMove (false);
	}

	public void startFight(CWorker warrior)
	{
		fight_enable = true;
		pauseMove(true);
		nextDirection(warrior.transform.position, false);
		StateMashine.SetTrigger (trigerFight);
	}

	/// <summary>
	/// Вызывается из анимации
	/// </summary>
	public void HitEnemy(float damage = 1.0f)
	{
		// These checks keep a dying enemy from being rewarded and destroyed twice; with max_HP 10
		// and the default damage, ten hits kill it.
		if (StateMashine.GetCurrentAnimatorStateInfo(0).fullPathHash == stateDie || current_HP <= 0) 
			return;

		current_HP -= damage;
		if (current_HP > 0) 
			return;

		fight_enable = false;
		pauseMove(true);
		StateMashine.SetTrigger (trigerDead);
        CInGameAwards.Instance.addProgress("enemy_kill");
		CSoundManager.StartSound(this, audioSource, kill_enemy);

		StartCoroutine(destroyEnemy());
	}

	protected virtual IEnumerator destroyEnemy()
	{
		// Waits for the length of the animator state that is current when the coroutine starts,
		// then hides the unit.
		float dieTime = StateMashine.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(dieTime);

		StateMashine.SetTrigger (trigerStop);
		setVisible(false);
		CEnemyController.Instance.destroyEnemy(this);
	}

	IEnumerator destroyUniversalEnemy()
	{
		CUniversalObject universalObject = gameObject.GetComponent<CUniversalObject>();
		float time = universalObject.config.getCurrentStage().WorkTime;
		universalObject.startWorking();
		yield return new WaitForSeconds(time);
		universalObject.finishWorking();
		yield return new WaitForSeconds(0.5f);
	}


	void OnMouseEnter()
	{
		if (CLevelController.Instance.isUIPanelVisible()) return;

		is_mouse_enter = true;
		StartCoroutine(showArrow());
	}

	IEnumerator showArrow()
	{
		// need_show_tip keeps overlapping hovers from restarting the three-second tip.
		if (!need_show_tip) yield break;
		
		need_show_tip = false;

		GameObject _tip = CommonIncludes.getChildGameObject(gameObject, "tip");
		if (!_tip) yield break;

		_tip.SetActive(true);
		yield return new WaitForSeconds(3.0f);
		_tip.SetActive(false);
		need_show_tip = true;

		yield break;
	}

	void OnMouseExit()
	{
		is_mouse_enter = false;
	}

	void OnMouseUp()
	{
		if (isAlive())
		{
			CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO).GetComponent<FightingWeapon>().addTargetEnemy(this);
		}
	}
}
}
