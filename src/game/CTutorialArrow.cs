/*
 * Points a bobbing arrow at a tutorial target and notifies its CTutorialHint parent when the step
 * is done. InitializeByParent resolves the target: the given button, or else a button found by
 * name under CLevelController, plus an optional universal object whose main_image child, if
 * present, becomes the target. stopCount drops by one on each click of that button and each stage
 * change of the universal object; at zero, the parent's ArowDeactiv is called and the arrow hides
 * itself. The image stays hidden until Show, and afterwards appears only while the target is
 * active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CTutorialArrow : MonoBehaviour
	{
		bool isShow;
		Button tipButton;
		string tipObjectName;
		GameObject tipObject;
		CTutorialHint parent;
		Image self;
		bool isButton;
		CUniversalObject universalObject;
		bool isUniversalObject;
		int lastUOStage;
		float time;
		int stopCount = 1;
		Transform arrowTransform;

		public void InitializeByParent(CTutorialHint _parent, TutorialArrowConfig config)
		{
			tipButton = config.tipButton;
			tipObjectName = config.tipObjectName;
			universalObject = config.universalObject;
			stopCount = config.stopCount;

			// Hidden from the start, so nothing appears before Show is called.
			GetComponentInChildren<Image>().enabled = false;
			parent = _parent;
			if (tipButton)
			{
				tipObject = tipButton.gameObject;
			}
			else if (tipObjectName != string.Empty)
			{
				Debug.Log("Find Button Name " + tipObjectName);
				// Inactive buttons are included, and with no break the last button bearing the
				// name wins.
				Button[] buttons = CLevelController.Instance.transform.GetComponentsInChildren<Button>(true);
				foreach (Button b in buttons)
				{
					if (b.name != tipObjectName)
						continue;
					tipButton = b;
				}

				Debug.Log(buttons.Length);
				Debug.Log(tipButton);

				// If no button has the name, the parent is told at once and initialization stops.
				// self stays null, so Update does nothing from then on.
				if (!tipButton)
				{
					parent.ArowDeactiv();
					return;
				}
				tipObject = tipButton.gameObject;
			}
			
			if (tipButton)
			{
				tipButton.onClick.AddListener(decriseStopCount);
				isButton = true;
			}

			// A universal object replaces any button as the arrow's target, but button clicks
			// still count down.
			if (universalObject)
			{
				Debug.Log(universalObject.name);
				Transform mainImage = universalObject.transform.Find("main_image");
				if(mainImage)
				{
					tipObject = mainImage.gameObject;
				}
				else
				{
					tipObject = universalObject.gameObject;
				}
				
				lastUOStage = universalObject.config.current_stage;
				isUniversalObject = true;
			}

			SetTransform();
			isShow = false;
			// A non-positive stopCount notifies the parent immediately, though the arrow itself
			// stays active.
			if (stopCount <= 0)
			{
				parent.ArowDeactiv();
			}
			
			self = gameObject.GetComponentInChildren<Image>();
			if(config.isHide)
			{
				self.gameObject.SetActive(false);
			}
			arrowTransform = transform.GetChild(0);
		}


		public void Show()
		{
			isShow = true;
			// Near the top of the world (y above 4.5), the arrow is turned 120 degrees about z.
			if(transform.position.y > 4.5f)
			{
				transform.localRotation = Quaternion.Euler(0, 0, 120);
			}
		}

		void SetTransform()
		{
			transform.localScale = Vector3.one;
			transform.position = tipObject.transform.position;
			// Casting to Vector2 zeroes the local z taken from the target's position.
			transform.localPosition = (Vector2)transform.localPosition;
		}

		void decriseStopCount()
		{
			// At zero, it unsubscribes, notifies the parent and deactivates itself, which also
			// stops the stage polling in Update.
			stopCount--;
			if (stopCount <= 0)
			{
				if (tipButton)
					tipButton.onClick.RemoveListener(decriseStopCount);
				parent.ArowDeactiv();
				gameObject.SetActive(false);
			}
		}

		void OnDestroy()
		{
			if (tipButton)
				tipButton.onClick.RemoveListener(decriseStopCount);
		}

		void Update()
		{
			// Skips frames until initialization has set self and found a target.
			if(self == null || tipObject == null)
			{
				if(tipObjectName != string.Empty)
					Debug.Log("Err "+ tipObjectName);
				return;
			}
			self.enabled = isShow && tipObject.activeInHierarchy;
			upAndDown();
			if (isUniversalObject)
			{
				if (lastUOStage != universalObject.config.current_stage)
				{
					lastUOStage = universalObject.config.current_stage;
					decriseStopCount();
				}
			}
		}

		void darckAndBright()
		{
			time += Time.unscaledDeltaTime * 2;
			float scale = Mathf.Sin(time) / 4 + 0.75f;
			self.color = new Color(scale, scale, scale, 1f);
		}

		void upAndDown()
		{
			// Unscaled time keeps the arrow bobbing while timeScale is 0. time advances 2 per
			// second, so the 25-unit swing repeats every π seconds.
			time += Time.unscaledDeltaTime * 2;
			arrowTransform.localPosition = new Vector3(0, Mathf.Sin(time) * 25);
		}
	}
}
