/*
 * Holds the game's shared enums and the SkillDelegate type. READ_PROFILE_RESULT's order matters,
 * because CProfileManager.checkProfile returns it cast to int.
 */
namespace game
{
	public enum E_PEOPLE_TYPE
	{
		E_WORKER,
		E_HERO,
		E_TIME, // no worker: the timer works
	};

	public enum E_SKILL_TYPE
	{
		E_SKILL_FAST_SPEED,
		E_SKILL_FREEZE,
		E_SKILL_RANDOM_RES,
		E_SKILL_PLUS_WORKER,
		E_SKILL_MORE_RES,
	};

	public enum E_UPGRADE_TYPE
	{
		E_FOOD_UPGRADE,
		E_MATER_UPGRADE,
		E_PUMP_UPGRADE,
		E_GOLD_UPGRADE,
		E_COLA_UPGRADE,
		E_TOOLS_UPGRADE,
		E_STORAGE_UPGRADE,
		E_WORKER_UPGRADE,
	};

	public enum E_ENEMY_TYPES
	{
		E_ENEMY,
	};

	public enum DIFFICULTY_NAMES
	{
		NORMAL,
		HARD,
	};

	public enum CURSOR_TYPE
	{
		/// <summary>
		/// GameController.setCursor loads a texture by this name, so renaming a member breaks it.
		/// </summary>
		HIT_CURSOR,
	};

	public enum READ_PROFILE_RESULT
	{
		SUCCESS,
		FILE_NOT_FOUND,
		HASH_DOES_NOT_MATCH,
	};

	public delegate void SkillDelegate(string f_name);
}
