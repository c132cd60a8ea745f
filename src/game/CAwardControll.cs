/*
 * Shows achievement medals whose sprite and tint follow a profile value measured against per-award
 * level thresholds. AwardsControl collects the Award children on Awake. Each time the panel is
 * enabled, it calls parentStart on every award before setReachedValue, because parentStart
 * rebuilds the Image reference and the Levels list that the other methods read. The string from
 * setReachedValue becomes the progress line of the award's three-part tooltip, which mouse-over
 * copies into the panel's tip texts.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

namespace game
{
	public class Award : MonoBehaviour

	{
		public int lastValue;
		public List<Sprite> Sprites;
		List<int> Levels;
		public string[] TipText;
		Image self;

		Color startAlphaColor = new Color (0.0f, 0.0f, 0.0f, 40f / 255f);
		Color shadowColor = new Color (0.0f, 0.0f, 0.0f, 114f / 255f);

		public void parentStart ()
		{
			self = gameObject.GetComponent<Image> ();
			self.color = shadowColor;

			TipText = new string[3] ;
			Levels = new List<int> ();
			Levels.AddRange (CAwardLevelsHolder.Instance.getLevelsByShortName (name));
			// Drops levels from the end until there are no more levels than sprites; for example,
			// 5 levels and 3 sprites keep the first 3.
			for (int i = Levels.Count; i > Sprites.Count; i--) {
				Levels.RemoveAt (i - 1);
			}

		}

		public bool isGoldMedal ()
		{
			return Levels [Levels.Count - 1] <= this.lastValue;
		}

		public string setReachedValue (int value)
		{
			this.lastValue = value;

			if (Levels.Count == 1) {
				if (Levels [0] <= value) {
					this.self.color = Color.white;
				}
				return string.Empty;
			}

			// Scans from the highest level down, and the first level reached picks the sprite.
			// Example: Levels {10, 50, 100} with value 60 select sprite 1 and return "60/100".
			for (int i = Levels.Count - 1; i >= 0; i--) {
				if (value >= Levels [i]) {
					this.self.sprite = Sprites [i];
					this.self.color = Color.white;
					if (i == Levels.Count - 1) {
						return string.Empty;
					} else {
						return lastValue + "/" + Levels [i + 1];
					}

				}
			}
			return lastValue + "/" + Levels [0];

		}

		internal void setFullTipText (string tipName, string tipText, string tipResult)
		{
			this.TipText [0] = tipName;
			this.TipText [1] = tipText;
			this.TipText [2] = tipResult;
		}

		public void MouseOver ()
		{
			// Reached awards stay white; only unreached ones switch between the two shadow tints.
			if (this.self.color == Color.white) {
				return;
			}
			this.self.color = startAlphaColor;
		}

		public void MouseExit ()
		{
			if (this.self.color == Color.white) {
				return;
			}
			this.self.color = shadowColor;
		}
	}

	public class AwardsControl : ItemsPanel
	{
		List<Award> Awards = new List<Award> (30);
		public AwardsControl ()
		{

		}

		void Awake ()
		{
			AddGroup ("Awards", new List<Image> ());
			PanelAwake ();

			Awards.AddRange (this.gameObject.GetComponentsInChildren<Award> ());
		}

		internal override void PanelOnEnable ()
		{
			setAwardsValue ();
		}

		public void setAwardsValue ()
		{
			int goldMedalsCount = 0;
			foreach (var item in Awards) {
				item.parentStart ();
				string awardName = item.gameObject.name;
				int value = CProfileManager.getProperty (awardName);
				string curValue = item.setReachedValue (value);
				if (item.isGoldMedal ()) {
					goldMedalsCount++;
				}
				string resultText = TextReplaceController.getText ("%" + awardName + "_text%");
				string tipName = "     " + TextReplaceController.getText ("%" + awardName + "_name%") + "     ";
				string tipResult = (curValue == string.Empty) ? curValue : TextReplaceController.getTextWithParameter ("Collected", curValue);
				item.setFullTipText (tipName, resultText, tipResult);
			}

			// When at most one award lacks its top level, the first award is marked reached with
			// value 1.
			if (goldMedalsCount >= Awards.Count - 1) {
				Awards [0].setReachedValue (1);
			}
		}

		Vector3 normalSize = new Vector3 (1, 1, 1);
		Vector3 bigSise = new Vector3 (1.05f, 1.05f, 1.05f);


		internal override void PanelOnMouseOver (int index)
		{
			for (int i = 0; i < TipTexts.Count; i++) {
				TipTexts [i].text = Awards [index].TipText [i];
			}
			Awards [index].transform.localScale = bigSise;
			Awards [index].MouseOver ();
		}

		internal override void PanelOnMouseExit ()
		{
			foreach (var item in Awards) {
				item.transform.localScale = normalSize;
				item.MouseExit ();
			}
		}
	}
}
