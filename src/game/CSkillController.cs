/*
 * Builds the skill bar for a level and runs each skill's effect. Awake reads the per-skill costs
 * from the scene's CLevelConfig, creates a CSkillButton for each skill with a positive cost, and
 * lays the buttons out in a row. Start shows an image chosen by how many buttons exist. A press
 * reaches skillPress, which starts the coroutine named by getFuncName, and the timed skills undo
 * their effect after their active time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game
{
	public class CSkillController : MonoBehaviour
	{
		public List<E_SKILL_TYPE> skills;
		private int[] SkillNeedColla;

		public float distance;
		public Vector3 startPosition;

		public CSkillButton skillButtonPrefrab;
		public List<Sprite> activeSkillSprites;
		public List<Sprite> inactiveSkillSprites;

		public List<float> SkillActiveTime;

		private Vector3 buttonPosition;
		private Vector3 random_res_position;

		void Awake ()
		{
			var skills_in_level = FindObjectOfType <CLevelConfig> ().skills;
			// Fixed order of skills; SkillNeedColla runs parallel to this list.
			skills = new List<E_SKILL_TYPE> (4);
			skills.Add (E_SKILL_TYPE.E_SKILL_FAST_SPEED);
			skills.Add (E_SKILL_TYPE.E_SKILL_MORE_RES);
			skills.Add (E_SKILL_TYPE.E_SKILL_PLUS_WORKER);
			skills.Add (E_SKILL_TYPE.E_SKILL_FREEZE);

			SkillNeedColla = new int[]{ 0, 0, 0, 0};
			// A cost of 0 means the level does not offer the skill. If the config lists a skill
			// twice, the later cost wins.
			foreach (CLevelConfig.Skill item in skills_in_level) {
				for (int i = 0; i < skills.Count; i++) {
					if (item.skill == skills [i]) {
						SkillNeedColla [i] = item.need_colla;
					}
				}
			}

			buttonPosition = startPosition;
			for (int i = 0; i < skills.Count; i++) {
				if (SkillNeedColla [i] <= 0) {
					continue;
				}
				// Sprites and active times are indexed by the enum value, not by list position, so
				// those inspector lists must follow the enum order.
				int skillIndex = (int)skills [i];
				CSkillButton _SkillButton = Instantiate (skillButtonPrefrab);
				_SkillButton.name = "BUTTON_" + skills [i].ToString ();
				_SkillButton.transform.SetParent (transform, true);
				_SkillButton.transform.localScale = new Vector3 (1, 1, 1);
				_SkillButton.transform.localPosition = buttonPosition;
				// Each created button shifts the next one by distance along x.
				buttonPosition.x += distance;
				_SkillButton.setParametrs (activeSkillSprites [skillIndex], skillPress, getFuncName (skills [i]), SkillNeedColla [i], SkillActiveTime [skillIndex]);
				if (getFuncName (skills [i]) == "SKILL_RANDOM_RES") {
					// Position of the random-resource button relative to the bar's parent, later
					// passed to AddRandomRes.
					random_res_position = GetComponent <RectTransform> ().localPosition + _SkillButton.GetComponent <RectTransform> ().anchoredPosition3D;
				}
			}
		}

		void Start ()
		{
			var skillCountImage = GetComponentInChildren <CImageHolder> ();
			var _skillCount = 0;
			for (int i = 0; i < skills.Count; i++) {
				if (SkillNeedColla [i] > 0) {
					_skillCount += 1;
				}
			}
			skillCountImage.SetSpriteByIndex (_skillCount);
			skillCountImage.GetComponent <Image> ().SetNativeSize ();
		}

		/// <summary>
		/// The returned names must match the coroutine method names below exactly, since skillPress
		/// starts them by string. Unknown types fall back to speed-up.
		/// </summary>
		private string getFuncName (E_SKILL_TYPE skillType)
		{
			switch (skillType) {
			case E_SKILL_TYPE.E_SKILL_FAST_SPEED:
				return "SKILL_SPEED_UP";
			case E_SKILL_TYPE.E_SKILL_FREEZE:
				return "SKILL_FREEZE";
			case E_SKILL_TYPE.E_SKILL_RANDOM_RES:
				return "SKILL_RANDOM_RES";
			case E_SKILL_TYPE.E_SKILL_PLUS_WORKER:
				return "SKILL_ADD_WORKER";
			case E_SKILL_TYPE.E_SKILL_MORE_RES:
				return "SKILL_MORE_RES";
			default:
				return "SKILL_SPEED_UP";
			}
		}


		private void skillPress (string f_name)
		{
			if(CInGameAwards.Instance){ 
				CInGameAwards.Instance.addProgress ("ach_bonus",1);
			}
			StartCoroutine (f_name);
		}

		/// <summary>
		/// For example, 20 s with skill_bonus_time_percent 25 gives 20 + 5 = 25 s.
		/// </summary>
		private float activeTimeWithBonus (float _time)
		{
			if (!CInGameHeroSkills.Instance) {
				return _time;
			}
			float _skill_bonus_time = CInGameHeroSkills.Instance.skill_bonus_time_percent / 100f;
			return _time + _time * _skill_bonus_time;
		}

		private IEnumerator SKILL_SPEED_UP ()
		{
			// The same amount is subtracted after the wait, so the change undoes itself. If the
			// coroutine is stopped before then, the reverse call does not run.
			CUnitController.Instance.speedUp (1.5f);
			yield return new WaitForSeconds (activeTimeWithBonus(SkillActiveTime [(int)E_SKILL_TYPE.E_SKILL_FAST_SPEED]));
			CUnitController.Instance.speedUp (-1.5f);
		}

		private IEnumerator SKILL_FREEZE ()
		{
			float _skill_time = 10;
			// Moves the level timer once by -10, with no timed undo.
			CLevelTiming.Instance.ChangeCurentTimer (-_skill_time);
			yield return null;
		}

		private IEnumerator SKILL_RANDOM_RES ()
		{
			CLevelController.Instance.AddRandomRes (random_res_position);
			yield return null;
		}

		private IEnumerator SKILL_ADD_WORKER ()
		{
			CUnitController.Instance.MagickWorkerSetActiv (true);
			yield return new WaitForSeconds (activeTimeWithBonus(SkillActiveTime [(int)E_SKILL_TYPE.E_SKILL_PLUS_WORKER]));
			CUnitController.Instance.MagickWorkerSetActiv (false);
		}

		private IEnumerator SKILL_MORE_RES ()
		{
			int addCount = 10;
			// Indices into ResourceList.BaseResources that receive the bonus.
			int[] resourcesSet = {
				0,
				2,
				3,
				4
			};
			for (int i = 0; i < resourcesSet.Length; i++) {
				CLevelController.Instance.addBonusIncomeResource (ResourceList.BaseResources [resourcesSet [i]], addCount);
			}
			// Waits the configured time without the hero bonus, then removes the same 10 from each
			// resource.
			yield return new WaitForSeconds (SkillActiveTime [(int)E_SKILL_TYPE.E_SKILL_MORE_RES]);
			for (int i = 0; i < resourcesSet.Length; i++) {
				CLevelController.Instance.addBonusIncomeResource (ResourceList.BaseResources [resourcesSet [i]], -addCount);
			}
		}
	}
}
