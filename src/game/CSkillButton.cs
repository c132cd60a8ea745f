/*
 * Drives one skill button: it shows whether the player can afford the skill, charges for it on
 * click, and runs a countdown ring for the skill's active time. CSkillController calls
 * setParametrs to supply a sprite, a cost and a callback. Resource changes from CLevelController
 * refresh the button's look, but those refreshes are ignored while the timer runs, until Update
 * ends it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CSkillButton : MonoBehaviour
	{

		private Image skillImage;
		private Image lightBG;
		private Image star;
		private Image goldRing;
		private Button button;

		private Color dimColor;
		private Vector3 dimSize;
		private ParticleSystem particle;

		/// <summary>
		/// Seconds left on the active timer.
		/// </summary>
		private float work;
		public float workTime;

		public bool isTimerActive;
		public AudioClip skill_press_clip;
		public AudioClip skill_stop_clip;
		public AudioClip skill_ready_clip;
		private AudioSource audioSource;
		private ResourceList need_resource = new ResourceList ();

		void Awake ()
		{
			audioSource = gameObject.AddComponent<AudioSource> ();
			
			button = gameObject.GetComponent <Button>();	
			// Child images are found by name; skillImage, lightBG, star and goldRing are all used
			// later without checks.
			foreach (Image image in gameObject.GetComponentsInChildren <Image>()) {
				if (image.name == "SkillImage") {
					skillImage = image;
				} else if (image.name == "LightBG") {
					lightBG = image;
				} else if (image.name == "Star") {
					star = image;
				} else if (image.name == "GoldRing") {
					goldRing = image;
				}
			}
			particle = gameObject.GetComponentInChildren <ParticleSystem> ();
			// The prefab's own color and scale serve as the dimmed look.
			dimColor = skillImage.color;
			dimSize = skillImage.transform.localScale;
			isTimerActive = false;
			star.enabled = false;
			goldRing.enabled = false;
		}

		public void setParametrs (Sprite activeSkill, SkillDelegate _delegate, string f_name, int needCola, float _workTime)
		{
			workTime = _workTime;
			need_resource.AddResource (ResourceList.BaseResources [1], needCola);
			skillImage.sprite = activeSkill;
			skillImage.SetNativeSize ();

			// Listeners run in the order added, so onButtonClick charges the cost and starts the
			// timer before the delegate runs the skill named f_name.
			button.onClick.AddListener (onButtonClick);
			button.onClick.AddListener (() => { _delegate (f_name);   });
		}

		void Start ()
		{
			CLevelController.Instance.OnResourceCountChange.AddListener (resourceInfoUpdate);
			resourceInfoUpdate ();
		}


		private void onButtonClick ()
		{
			OnMouseExit ();
			CSoundManager.StartSound (this, audioSource, skill_press_clip);
			enableSkill (true);
			CInGameAwards.Instance.addProgress("bonus_ready", 1);
		}


		private void resourceInfoUpdate ()
		{
			bool _enoughResources = CLevelController.Instance.EnoughResources (need_resource);
			// While the timer runs, the button stays locked and dimmed whatever the resources.
			if (isTimerActive) {
				return;
			}
			setSkillBritenes (_enoughResources);
			button.interactable = _enoughResources;
		}


		private void enableSkill (bool isEnabled)
		{
			// Turning on requires EnoughAndConsiderPrice to succeed. Turning off only hides the
			// star and ring, and leaves the button state to resourceInfoUpdate.
			if (isEnabled && !CLevelController.Instance.EnoughAndConsiderPrice (need_resource)) {
				return;
			}
			isTimerActive = isEnabled;
			setSkillBritenes (false);
			star.enabled = isEnabled;
			goldRing.enabled = isEnabled;
			if (!isEnabled) {
				return;
			}
			goldRing.fillAmount = 1;
			button.interactable = false;
			work = workTime;
		}

		private void setSkillBritenes (bool isBright)
		{
			skillImage.color = isBright ? Color.white : dimColor;
			skillImage.transform.localScale = isBright ? Vector3.one : dimSize;
			lightBG.enabled = isBright;
		}

		void Update ()
		{
			if (!isTimerActive) {
				return;
			}
			work -= Time.deltaTime;
			// For example, workTime 10 with 2.5 s elapsed gives fillAmount 0.75.
			goldRing.fillAmount = work / workTime;
			if (work < 0) {
				enableSkill (false);
				// Each finished use raises the cost by 15 of the same resource.
				need_resource.AddResource (ResourceList.BaseResources [1], 15);

				CSoundManager.StartSound (this, audioSource, skill_stop_clip);
				resourceInfoUpdate ();
			}
		}

		void OnMouseEnter ()
		{
			if (isTimerActive) {
				return;
			}

			var text = TextReplaceController.getTextByKey (skillImage.sprite.name);
			var bubble_info = new BubbleInfo (text, transform.position, need_resource);
			bubble_info.deltaTime = 0.01f;
			CLevelController.Instance.Bubble.ShowBubble (bubble_info);
			skillImage.color = Color.yellow;
		}

		void OnMouseExit ()
		{
			CLevelController.Instance.Bubble.hideBubble ();
			// Restores the lit or dimmed color after the yellow hover tint.
			skillImage.color = lightBG.enabled ? Color.white : dimColor;
		}

	}
}
