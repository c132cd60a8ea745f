using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
	// kept across scenes; moves the game to another scene
	public class CSceneManager : MonoBehaviour
	{
		public static CSceneManager Instance { get; private set; }

		void Awake()
		{
			if (Instance && Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void moveToScene(string name)
		{
			SceneManager.LoadScene(name);
		}
	}
}
