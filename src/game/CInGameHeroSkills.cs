using UnityEngine;

namespace game
{
	public class CInGameHeroSkills : MonoBehaviour
	{
		public static CInGameHeroSkills Instance { get; private set; }

		// how much longer the skills work, in percent
		public float skill_bonus_time_percent;

		void Awake()
		{
			Instance = this;
		}
	}
}
