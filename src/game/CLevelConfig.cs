/*
 * Holds the per-level settings edited in the inspector and exposes them through a static Instance
 * that is set in Awake. These settings cover upgrade limits, starting resources, objectives, skill
 * costs, music, dialog setup and the next cartoon. Gold_time reads the target time from
 * CLevelsConfig using the current level number and profile difficulty. GetUpgradeCountByType and
 * SetUpgradeCountByType map an E_UPGRADE_TYPE to its count field.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace game
{
/// <summary>
/// Chooses which music set plays on the level; LEVEL_COMMON is the default.
/// </summary>
public enum LEVEL_MUSIC_TYPE
{
	NONE,
	LEVEL_COMMON,
	LEVEL_TIME_COUNTING,
	LEVEL_COLLECT,
};
public class CLevelConfig : MonoBehaviour {

	#region Upgrade
	[Header("Upgrade")]
	//------ From game menu ----------//
	public int food_upgrade_count;
	public int mater_upgrade_count;
	public int pump_upgrade_count;
	
	//------ From INGAME -- Stickers ---------//
	public int gold_upgrade_count;
	public int cola_upgrade_count;
	public int tools_upgrade_count;
	public int storage_upgrade_count;

	#endregion Upgrade

	#region Resource
	[Header("Resource")]
	public ResourceList start_resorce;
	#endregion Resource

	#region Objective
	[Header("Objectives")]
	public List<CObective> objectives;
	[HideInInspector]
	public List<CCraftConfig> craft_objects;	
	#endregion Objective

	#region Skill
	[Header("Skills")]
	public List<Skill> skills;

	[Serializable]
	public class Skill
	{
		public E_SKILL_TYPE skill;
		/// <summary>
		/// Cost of the skill in cola; 40 unless set in the inspector.
		/// </summary>
		public int need_colla = 40; // обновления за коллу //aka "cola_cost"
		public Skill(){}
		public Skill(E_SKILL_TYPE _skill, int _need_colla) { skill = _skill; need_colla = _need_colla; }
		
	}
	#endregion Skill

	#region Other----------------------------------------------
	
	#region Music
	[Header("MUSIC")]

	public LEVEL_MUSIC_TYPE music = LEVEL_MUSIC_TYPE.LEVEL_COMMON;
	#endregion Music

	#region Dialog

	[Header("Dialog")]
	public Sprite[] DialogSprites;
	public List<string> dialog_names;
	public string dialog_left_name;//aka "dialog_left_character"
	public string dialog_right_name;//aka "dialog_right_character"
	public string dialog_key;//aka "dialog_start_translation" - локаль для диалога при переходе
										//на следующий уровень.
	#endregion Dialog

	#region TIMEING
	
	[Header("Level Timing")]
	private float gold_time = 180.0f;
	public float Gold_time 
	{
		get 
		{
			// Without a CLevelsConfig in the scene, the getter falls back to a fixed 550.
			if (!CLevelsConfig.Instance)
				return 550;
			
			DIFFICULTY_NAMES  difficulty = CProfileManager.CurrentProfileDifficulty;
			// The value depends on the active profile's difficulty, so it can differ between
			// profiles on the same level.
			return CLevelsConfig.Instance.getGoldTime(GameController.Current_level_number, difficulty);
		}
	}
	#endregion TIMEING

	#region CARTOON
	[Header("CARTOON")]
	/// <summary>
	/// Next cartoon to play after the level
	/// </summary>
	public string next_cartoon = string.Empty; // КАРТИНКА ИЗ ИГРЫ // aka "after_music", "after_segment"

	#endregion CARTOON

	#region DIALOG 2
	/// <summary>
	/// Positioning the dialog
	/// </summary>
	public bool dialog_left_first = true;

	#endregion DIALOG2

	#region Worker Counting
	[Header("Worker count")]
	public int max_worker_count = 2;

	#endregion Worker Counting
	#endregion Other
	
	public static CLevelConfig Instance{get;private set;}
	void Awake()
	{
		// The last CLevelConfig to wake becomes the instance, so one per scene is expected.
		Instance = this;
	}

	#region Events
	[Header("End Level")]

    public UnityEngine.Events.UnityEvent EndLevelEvent; //aka "after_match"
	#endregion Events

	#region Utilities
	/// <summary>
	/// Returns how many upgrades of the given type the level allows; types without a case return 0.
	/// </summary>
	public int GetUpgradeCountByType(E_UPGRADE_TYPE type)
	{
		switch (type)
		{
			case E_UPGRADE_TYPE.E_FOOD_UPGRADE:		return food_upgrade_count;
			case E_UPGRADE_TYPE.E_MATER_UPGRADE:	return mater_upgrade_count;
			case E_UPGRADE_TYPE.E_PUMP_UPGRADE:		return pump_upgrade_count;	
			case E_UPGRADE_TYPE.E_GOLD_UPGRADE:		return gold_upgrade_count;
			case E_UPGRADE_TYPE.E_COLA_UPGRADE:		return cola_upgrade_count;
			case E_UPGRADE_TYPE.E_TOOLS_UPGRADE:	return tools_upgrade_count;
			case E_UPGRADE_TYPE.E_STORAGE_UPGRADE:	return storage_upgrade_count;
			// Worker upgrades are derived: one worker is there from the start, so max_worker_count
			// 2 allows 1 upgrade.
			case E_UPGRADE_TYPE.E_WORKER_UPGRADE:	return max_worker_count - 1;
			default:	return 0;
		}
	}
	
	/// <summary>
	/// Only the seven stored counts can be set; E_WORKER_UPGRADE and any other type have no case,
	/// so the call leaves everything unchanged.
	/// </summary>
	public void SetUpgradeCountByType(E_UPGRADE_TYPE type, int value)
	{
		switch (type)
		{
			case E_UPGRADE_TYPE.E_FOOD_UPGRADE:		food_upgrade_count = value; break;
			case E_UPGRADE_TYPE.E_MATER_UPGRADE:	mater_upgrade_count = value; break;
			case E_UPGRADE_TYPE.E_PUMP_UPGRADE:		pump_upgrade_count = value; break;	
			case E_UPGRADE_TYPE.E_GOLD_UPGRADE:		gold_upgrade_count = value; break;
			case E_UPGRADE_TYPE.E_COLA_UPGRADE:		cola_upgrade_count = value; break;
			case E_UPGRADE_TYPE.E_TOOLS_UPGRADE:	tools_upgrade_count = value; break;
			case E_UPGRADE_TYPE.E_STORAGE_UPGRADE:	storage_upgrade_count = value; break;
		}
	}
	#endregion Utilities	
}
}
