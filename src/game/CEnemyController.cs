/*
 * Spawns enemies from pooled bases: each EnemyBase turns a named Graf path into waypoint indices,
 * clones MaxCount enemies once, and then activates them one by one on a timer in a coroutine
 * running on the controller. When an enemy dies, destroyEnemy finds its base and moves it out of
 * the active part of the pool so it can be spawned again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
[System.Serializable]
public class EnemyBase
{
	public bool Enable;
	public string path_name;
	private List<int> PathPoints;

	public CEnemy enemyPrefrab;
	[SerializeField]
	private GameObject RespawnObject;
	[SerializeField]
	private int MaxCount = 1;
	[SerializeField]
	private float Timer = 30.0f;
	[SerializeField]
	private float StartTimer = 10.0f;
	private int currentCount;

	public List<CEnemy> enemies;

	public EnemyBase()
	{
		Enable = false;
		// MaxCount here is still its field initializer value, so this is only an initial capacity.
		enemies = new List<CEnemy>(MaxCount);
		PathPoints = new List<int>();
	}

	public void enableBase(List<Vector3> path)
	{
		if(path == null || RespawnObject == null)
			return;

		Enable = true;
		
		PathPoints.Clear();
		foreach (Vector3 point in path)
		{
			// Each path point is snapped to the index of its nearest waypoint.
			PathPoints.Add(CWaypoins.Instance.getNearPoint(point));
		}

		if (enemies.Count == 0)
		{
			// Clones are created only for an empty pool, so enabling the base again reuses the
			// same enemies.
			for (int i = 0; i < MaxCount;++i) createNewEnemy(false);
		}
		
		CEnemyController.Instance.StartCoroutine(moveNextEnemy());
	}

	public void disableBase()
	{
		Enable = false;
		CEnemyController.Instance.StopCoroutine(moveNextEnemy());
	}

	private void createNewEnemy(bool isActive)
	{
		CEnemy clone = GameObject.Instantiate(enemyPrefrab);
	
		clone.setMovePositions(PathPoints);
		enemies.Add(clone);
	}

	public IEnumerator moveNextEnemy()
	{
		while (Enable)
		{
			if (!RespawnObject.activeSelf)
			{
				disableBase();
				yield break;
			}

			if (RespawnObject.GetComponent<CUniversalObject>() && RespawnObject.GetComponent<CUniversalObject>().config.current_stage<0)
			{
				disableBase();
				yield break;
			}

			// StartTimer delays only the first spawn: with Timer 30 and StartTimer 10, the first
			// enemy appears after 40 seconds and each later one after 30.
			yield return new WaitForSeconds(Timer + StartTimer);
			StartTimer = 0.0f;
			if (currentCount < MaxCount)
			{
				enemies[currentCount].activateEnemy();
				Debug.Log("GOGOGO enemy");
				currentCount++;
			}
		}
	}

	public bool removeEnemy(CEnemy _enemy)
	{
		// Indices below currentCount are the active enemies.
		int ind = enemies.FindIndex(e => e.Equals(_enemy));
		bool isOK = ind >= 0;

		if (isOK)
		{
			// Swapping the removed enemy into the last active slot keeps all active enemies at the
			// front. For example, with 3 active, removing index 0 leaves 2 active and puts the
			// dead one at index 2, where the next activation reuses it.
			--currentCount;
			CEnemy swap = enemies[ind];
			enemies[ind] = enemies[currentCount];
			enemies[currentCount] = swap;
		}
		
		return isOK;
	}
}

public class CEnemyController : MonoBehaviour 
{

	public List<EnemyBase> enemies_base;

	public static CEnemyController Instance{get;private set;}

	void OnEnable()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		foreach (EnemyBase _base in enemies_base)
		{
			// If no Graf has a matching name, getPathByName returns null and the base stays
			// disabled.
			_base.enableBase(getPathByName(_base.path_name));
		}
	}

	private List<Vector3> getPathByName(string name)
	{
		Graf[]  grafs = GetComponents<Graf>();
		foreach (Graf graf in grafs)
		{
			if (graf.graph_name == name)
				return graf.points;
		}
		
		return null;
	}

	public void destroyEnemy(CEnemy _enemy)
	{
		foreach (EnemyBase _base in enemies_base)
		{
			if (_base.removeEnemy(_enemy))
				break;
		}
	}

	public List<CEnemy> getEnemiesInZone(Bounds zone)
	{
		List<CEnemy> value = new List<CEnemy>();
		foreach (EnemyBase _base in enemies_base)
		foreach (CEnemy enemy in _base.enemies)
		{
			Vector3 pos = enemy.gameObject.transform.position;
			// Setting z to the zone centre means only x and y are tested.
			pos.z = zone.center.z;
			if (zone.Contains(pos) && enemy.isVisible() && enemy.isAlive()) 
				value.Add(enemy);
		}
		return value;
	}
}
}
