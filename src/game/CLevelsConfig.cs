/*
 * Scene-persistent singleton that answers gold-time lookups by level and difficulty. Awake keeps
 * the first instance and destroys any later copy. It then refills the two hard-mode level and
 * collector tables in code, which replaces their inspector values; the other four lists come only
 * from serialized data. getGoldTime picks a table from the difficulty and the level's range and
 * reads it at the level number modulo 100.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
public class CLevelsConfig : MonoBehaviour 
{
	public static CLevelsConfig Instance = null;
	
	public List<float> LevelsGoldTime;
	public List<float> ExtraLevelsGoldTime;
	public List<float> CollectorGoldTime;

	public List<float> HardLevelsGoldTime;
	public List<float> HardExtraLevelsGoldTime;
	public List<float> HardCollectorGoldTime;

	void Awake()
	{
		if(Instance != null && Instance != this)
		{
			Destroy(gameObject);
			// The return stops a duplicate from overwriting Instance or refilling the shared
			// lists.
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		addAll();
	}

	void addAll()
	{
		// Clearing first drops any inspector entries, so index 0 holds 0 and level 1 reads index
		// 1.
		HardLevelsGoldTime.Clear();
		HardLevelsGoldTime.Add(0);
		HardLevelsGoldTime.Add(240);
		HardLevelsGoldTime.Add(180);
		HardLevelsGoldTime.Add(180);
		HardLevelsGoldTime.Add(160);
		HardLevelsGoldTime.Add(220);
		HardLevelsGoldTime.Add(245);
		HardLevelsGoldTime.Add(240);
		HardLevelsGoldTime.Add(295);
		HardLevelsGoldTime.Add(295);
		HardLevelsGoldTime.Add(255);
		HardLevelsGoldTime.Add(270);
		HardLevelsGoldTime.Add(315);
		HardLevelsGoldTime.Add(325);
		HardLevelsGoldTime.Add(355);
		HardLevelsGoldTime.Add(390);
		HardLevelsGoldTime.Add(375);
		HardLevelsGoldTime.Add(320);
		HardLevelsGoldTime.Add(360);
		HardLevelsGoldTime.Add(360);
		HardLevelsGoldTime.Add(410);
		HardLevelsGoldTime.Add(400);
		HardLevelsGoldTime.Add(405);
		HardLevelsGoldTime.Add(320);
		HardLevelsGoldTime.Add(305);
		HardLevelsGoldTime.Add(380);
		HardLevelsGoldTime.Add(355);
		HardLevelsGoldTime.Add(380);
		HardLevelsGoldTime.Add(370);
		HardLevelsGoldTime.Add(375);
		HardLevelsGoldTime.Add(375);
		HardLevelsGoldTime.Add(345);
		HardLevelsGoldTime.Add(430);
		HardLevelsGoldTime.Add(380);
		HardLevelsGoldTime.Add(435);
		HardLevelsGoldTime.Add(355);
		HardLevelsGoldTime.Add(355);
		HardLevelsGoldTime.Add(330);
		HardLevelsGoldTime.Add(360);
		HardLevelsGoldTime.Add(220);
		HardLevelsGoldTime.Add(365);
		HardLevelsGoldTime.Add(380);
		HardLevelsGoldTime.Add(385);
		HardLevelsGoldTime.Add(385);
		HardLevelsGoldTime.Add(310);
		HardLevelsGoldTime.Add(390);
		HardLevelsGoldTime.Add(340);
		HardLevelsGoldTime.Add(395);
		HardLevelsGoldTime.Add(460);

		HardCollectorGoldTime.Clear();
		HardCollectorGoldTime.Add(0);
		HardCollectorGoldTime.Add(230);
		HardCollectorGoldTime.Add(335);
		HardCollectorGoldTime.Add(340);
		HardCollectorGoldTime.Add(330);
		HardCollectorGoldTime.Add(275);
		HardCollectorGoldTime.Add(350);
		HardCollectorGoldTime.Add(440);
		HardCollectorGoldTime.Add(320);
		HardCollectorGoldTime.Add(240);
		HardCollectorGoldTime.Add(370);
		HardCollectorGoldTime.Add(330);
		HardCollectorGoldTime.Add(200);
	}
	
	public float getGoldTime(int level, DIFFICULTY_NAMES difficulty)
	{
		// For example, level 48 reads index 48 of the standard table, 105 reads index 5 of the
		// extra table, and 1005 reads index 5 of the collector table.
		int levelIndex = level % 100;
		// Every difficulty other than HARD uses the three normal tables.
		if (difficulty != DIFFICULTY_NAMES.HARD)
		{
			if (level < 100)
				return getElementByIndex(LevelsGoldTime, levelIndex);
			if (level < 1000)
				return getElementByIndex(ExtraLevelsGoldTime, levelIndex);

			return getElementByIndex(CollectorGoldTime, levelIndex);
		}
		
		if (level < 100)
			return getElementByIndex(HardLevelsGoldTime, levelIndex);
		if (level < 1000)
			return getElementByIndex(HardExtraLevelsGoldTime, levelIndex);

		return getElementByIndex(HardCollectorGoldTime, levelIndex);
	}
  
	private float getElementByIndex(List<float> list, int i)
	{
		if (i >= list.Count)
		{
			// A table that is too short yields 0, as HardExtraLevelsGoldTime does when the
			// inspector leaves it empty, since addAll never fills it.
			return 0;
		}
		else
		{
			return list[i];
		}
	}
}
}
