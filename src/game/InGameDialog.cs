using UnityEngine;

namespace game
{
	// на основе этого кода - вывод диалогов в игровой процесс
	public class InGameDialog : MonoBehaviour 
	{
		public Sprite[]DialogSprites;
		public string DialogKey;
		private bool isDelaedStart=false;

		public void StartInGameDialog() 
		{
			CLevelConfig.Instance.DialogSprites = DialogSprites;
			CLevelConfig.Instance.dialog_key = DialogKey;
			CLevelConfig.Instance.dialog_left_first = true;

			if (Time.timeScale == 0.0f)
				isDelaedStart = true;
			else
				FindObjectOfType<CDialog>().Start();        
		}

		void Update()
		{
			// запускаем отложенно, если время остановилось 
			// нужно для инструкции, где время остановлено
			// но при этом запущен диалог
			if(!isDelaedStart)return;
			if (Time.timeScale == 0.0f)return;
			
			isDelaedStart = false;
			FindObjectOfType<CDialog>().Start();        			
		}
	}
}
