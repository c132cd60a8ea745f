/*
 * Hosts the tutorial hints under one canvas and wires the skip menu's yes and no buttons. Both
 * buttons hide the menu, and yes also calls OffTutorial. OffTutorial saves isShowHint as 0 and
 * turns off every child hint. Each frame, Update raises or lowers the canvas sorting order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CTutorialControl : MonoBehaviour
	{
		GameObject skipTutorialMenu;
		public bool isPanelTutorial { get; set; }
		Canvas _canvas;
		void Start()
		{
			skipTutorialMenu = transform.Find("Skip_tutorial").gameObject;
			Transform panel = skipTutorialMenu.transform.GetChild(0);
			Button yesButton = panel.Find("yes_button").GetComponent<Button>();
			Button noButton = panel.Find("no_button").GetComponent<Button>();
			yesButton.onClick.AddListener(() =>
			{
				skipTutorialMenu.SetActive(false);
			});
			yesButton.onClick.AddListener(OffTutorial);
			noButton.onClick.AddListener(() =>
			{
				skipTutorialMenu.SetActive(false);
			});
			_canvas = gameObject.GetComponent<Canvas>();
		}

		public void ShowSkipMenu()
		{
			skipTutorialMenu.transform.SetAsLastSibling();
			skipTutorialMenu.SetActive(true);
		}

		public void OffTutorial()
		{
			CProfileManager.setCommonProperty("isShowHint", 0);
			allHintOff();
		}

		void allHintOff()
		{
			// Passing true includes inactive children, so hints that are still hidden and waiting
			// are turned off as well.
			CTutorialHint[] hints = gameObject.GetComponentsInChildren<CTutorialHint>(true);
			foreach (CTutorialHint h in hints)
			{
				h.HintOff();
			}
		}
		void Update()
		{
			// isPanelTutorial is set by whichever hint last showed. It picks which panel check
			// decides the order: 19 while that panel is visible, 21 otherwise.
			bool visible = isPanelTutorial ? CLevelController.Instance.isBaseUIPanelVisible() : CLevelController.Instance.isUIPanelVisible();
			_canvas.sortingOrder = visible ? 19 : 21;
		}
	}
}
