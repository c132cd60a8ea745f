using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	// sprites shown one at a time on the object's Image (or SpriteRenderer)
	public class CImageHolder : MonoBehaviour
	{
		public List<Sprite> Sprites = new List<Sprite>();
		int index = 0;

		public void SetSpriteByIndex(int i)
		{
			index = i;
			Image image = GetComponent<Image>();
			if (image)
				image.sprite = Sprites[i];
			else
				GetComponent<SpriteRenderer>().sprite = Sprites[i];
		}

		public void NextSprite()
		{
			SetSpriteByIndex(Mathf.Min(index + 1, Sprites.Count - 1));
		}
	}
}
