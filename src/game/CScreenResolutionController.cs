using UnityEngine;

namespace game
{
	// full screen or windowed; windowed fails where the display is no larger than the game's window
	public class CScreenResolutionController : MonoBehaviour
	{
		public static CScreenResolutionController Instance { get; private set; }

		[SerializeField] int windowedWidth = 1024;
		[SerializeField] int windowedHeight = 768;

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

		public bool IsFullScreen
		{
			get { return Screen.fullScreen; }
			set { Screen.fullScreen = value; }
		}

		public bool IsFailWindowed
		{
			get { return Screen.currentResolution.width <= windowedWidth || Screen.currentResolution.height <= windowedHeight; }
		}
	}
}
