using UnityEngine;

namespace game
{
	// the level's time, in scaled time from the level's start until its end
	public class CLevelTiming : MonoBehaviour
	{
		public static CLevelTiming Instance { get; private set; }

		public float CurentTime { get; private set; }
		bool isStopped = false;

		void Awake()
		{
			Instance = this;
		}

		void Update()
		{
			if (!isStopped)
				CurentTime += Time.deltaTime;
		}

		public void ChangeCurentTimer(float seconds)
		{
			CurentTime += seconds;
		}

		public void StopTiming()
		{
			isStopped = true;
		}
	}
}
