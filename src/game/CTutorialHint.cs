/*
 * Runs one step of a chained tutorial. Arrows are spawned from the configs and shown once the
 * needToStart resources are met. The step ends when its timer runs out or every arrow has reported
 * ArowDeactiv; it then waits for the needToEnd resources and starts nextHint. Only hints that no
 * other hint points at start themselves in Start. A stored isShowHint of 0 switches the whole
 * chain off instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CTutorialHint : MonoBehaviour
	{
		public ResourceList needToStart;
		public float timeToEnd;
		public CTutorialHint nextHint;
		public ResourceList needToEnd;
		public TutorialArrowConfig[] TutorialArrowConfigs;
		public CTutorialArrow TutorialArrowPrefrab;
		public bool isPanelTutorial;
		CTutorialArrow[] TutorialArrows;
		bool isTimeActiv;
		int ActivateArowCount;
		/// <summary>
		/// Counts the hints whose nextHint is this one; each raises it in Awake. chainStart must be
		/// called that many times before this hint shows.
		/// </summary>
		int isChainStart = 0;
		bool isChainEnd;
		bool isStartWate;

		void Awake()
		{
			if (nextHint)
			{
				nextHint.isChainStart++;
			}
		}

		void Start()
		{
			// A zero or negative timeToEnd disables the timer, so only arrows can end the hint.
			isTimeActiv = timeToEnd > 0;
			ActivateArowCount = TutorialArrowConfigs.Length;
			TutorialArrows = new CTutorialArrow[ActivateArowCount];
			for (int i = ActivateArowCount, j = 0; j < i; j++)
			{
				TutorialArrows[j] = Instantiate(TutorialArrowPrefrab);
				TutorialArrows[j].transform.SetParent(transform.parent);
				TutorialArrows[j].InitializeByParent(this, TutorialArrowConfigs[j]);
			}

			selfShow(false);
			isStartWate = true;
			if (isChainStart <= 0)
			{
				isChainEnd = CProfileManager.getCommonProperty("isShowHint") == 0;
				if (isChainEnd)
				{
					chainOff();
				}
				else
				{
					StartCoroutine(WaitResAndDo(needToStart, () =>
					{
						chainStart();
					}));
				}
			}
		}

		void chainStart()
		{
			isChainStart--;
			if (isChainStart > 0)
				return;
			if (!CLevelController.Instance.EnoughResources(needToStart))
			{
				StartCoroutine(WaitResAndDo(needToStart, () =>
				{
					chainStart();
				}));
				return;
			}
			// Set when this hint already ended before being released. The call then passes
			// straight on, so the chain is not broken.
			if (isChainEnd)
			{
				if (nextHint)
				{
					nextHint.chainStart();
				}
				return;
			}
			foreach (var TutorialArrow in TutorialArrows)
			{
				TutorialArrow.Show();
			}
			selfShow(true);
			isStartWate = false;

			// Tells the parent control which panel check now decides the canvas order.
			transform.parent.GetComponent<CTutorialControl>().isPanelTutorial = isPanelTutorial;
		}

		void Update()
		{
			if (!isTimeActiv)
				return;
			if (isStartWate)
				return;
			timeToEnd -= Time.deltaTime;
			if (timeToEnd < 0)
			{
				GoNextHint();
			}
		}
		void selfShow(bool isOn)
		{
			foreach (Image i in transform.GetComponentsInChildren<Image>(true))
			{
				i.gameObject.SetActive(isOn);
			}
		}
		public void hideHint()
		{
			selfShow(false);
			// With no arrows left, zeroing the timer lets GoNextHint pass its guard.
			if (ActivateArowCount <= 0)
			{
				timeToEnd = 0;
			}
		}

		public void SkipTutorial()
		{
			transform.parent.GetComponent<CTutorialControl>().ShowSkipMenu();
		}

		public void ArowDeactiv()
		{
			ActivateArowCount--;
			if (ActivateArowCount <= 0)
			{
				GoNextHint();
			}
		}
		void GoNextHint()
		{
			// If arrows finish early on a timed hint, it waits for the timer. For example, with
			// timeToEnd 3 and all arrows done at 1 s, Update moves on at about 3 s.
			if (timeToEnd > 0)
			{
				return;
			}
			if (!CLevelController.Instance.EnoughResources(needToEnd))
			{
				StartCoroutine(WaitResAndDo(needToEnd, () =>
				{
					GoNextHint();
				}));
				return;
			}
			foreach (var TutorialArrow in TutorialArrows)
			{
				Destroy(TutorialArrow.gameObject);
			}
			gameObject.SetActive(false);
			if (isChainStart <= 0)
			{
				if (nextHint)
				{
					nextHint.chainStart();
				}
			}
			else
			{
				// The hint finished before its predecessors released it. Marking it ended makes
				// their later chainStart skip straight to nextHint.
				isChainEnd = true;
			}
		}

		IEnumerator WaitResAndDo(ResourceList need, simpleDeligate p)
		{
			// Waits until the dialog panel closes, then at least one more frame, and then until
			// the resources are available.
			while (CLevelController.Instance.GetComponent<CDialog>().dialog_panel.activeSelf)
			{
				yield return null;
			}
			do
			{
				yield return null;
			} while (!CLevelController.Instance.EnoughResources(need));
			p();
		}

		void chainOff()
		{
			HintOff();
			if (nextHint)
			{
				nextHint.chainOff();
			}
		}

		public void HintOff()
		{
			selfShow(false);
			if (TutorialArrows == null)
				return;
			foreach (var TutorialArrow in TutorialArrows)
			{
				if (TutorialArrow)
				{
					Destroy(TutorialArrow.gameObject);
				}
			}
			// An empty array makes later loops over the arrows do nothing.
			TutorialArrows = new CTutorialArrow[0];
			gameObject.SetActive(false);
		}
		delegate void simpleDeligate();
	}
}
