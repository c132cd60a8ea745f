using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	// the level's dialog: the texts of dialog_key + 1, 2, ... spoken in turn by the two speakers
	public class CDialog : MonoBehaviour
	{
		public GameObject dialog_panel;
		public Image leftImage;
		public Image rightImage;
		public Text nameText;
		public Text phraseText;

		List<string> phrases = new List<string>();
		int index;
		// the level's own speakers, named by the level's config; an in-game dialog's are named by their sprites
		Sprite[] levelSprites;

		public void Start()
		{
			CLevelConfig config = CLevelConfig.Instance;
			if (levelSprites == null && config)
				levelSprites = config.DialogSprites;
			phrases.Clear();
			for (int i = 1; config && !string.IsNullOrEmpty(config.dialog_key); i++)
			{
				string key = config.dialog_key + i;
				string text = TextReplaceController.getTextByKey(key);
				if (text == key)
					break;
				phrases.Add(text);
			}
			index = 0;
			dialog_panel.SetActive(phrases.Count > 0);
			if (phrases.Count > 0)
				showPhrase();
		}

		// a click on the panel
		public void NextPhrase()
		{
			index++;
			if (index >= phrases.Count)
			{
				dialog_panel.SetActive(false);
				return;
			}
			showPhrase();
		}

		void showPhrase()
		{
			CLevelConfig config = CLevelConfig.Instance;
			bool isLeft = (index % 2 == 0) == config.dialog_left_first;
			Sprite[] sprites = config.DialogSprites;
			leftImage.gameObject.SetActive(isLeft);
			rightImage.gameObject.SetActive(!isLeft);
			if (sprites != null && sprites.Length > 1)
			{
				leftImage.sprite = sprites[0];
				rightImage.sprite = sprites[1];
			}
			string speaker = isLeft ? config.dialog_left_name : config.dialog_right_name;
			if (sprites != levelSprites && sprites != null && sprites.Length > 1)
				speaker = sprites[isLeft ? 0 : 1].name + "_name";
			nameText.text = TextReplaceController.getTextByKey(speaker);
			phraseText.text = phrases[index];
		}
	}
}
