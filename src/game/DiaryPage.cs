/*
 * Holds one diary page's title, text and two images, set in the inspector.
 */
using UnityEngine;

namespace game
{
	public class DiaryPage : MonoBehaviour
	{
		public string Name;
		public string MainText;
		public Sprite Photo;
		public Sprite ExtraImage;
	}
}
