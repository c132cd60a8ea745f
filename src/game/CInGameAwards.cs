using UnityEngine;

namespace game
{
	// the awards' progress, kept in the profile's properties
	public class CInGameAwards : MonoBehaviour
	{
		public static CInGameAwards Instance { get; private set; }

		void Awake()
		{
			Instance = this;
		}

		public void addProgress(string name, int count = 1)
		{
			CProfileManager.setCommonProperty(name, CProfileManager.getProperty(name) + count);
		}
	}
}
