/*
 * Lets a built object be upgraded for resources up to the limit set in CLevelConfig for its
 * upgrade type. Update enables the button only when the current stage's Need resources are
 * available. Uprgade pays, counts the upgrade, grants the stage's income with any bonus, and
 * finishes the object's work. Once the limit is reached it sets NextStage to -1 and hides the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game{
public class CObjectBuildLikeUpgrade : MonoBehaviour
{
	public Button UpgradeButton;
	public E_UPGRADE_TYPE upgradeType;
	private CUniversalObject self;
	private int curentUpgrade;
	private int maxUpgradeLevel;

	private AudioClip upgrade;
	
	// Use this for initialization
	void Start ()
	{		
		self = gameObject.GetComponent<CUniversalObject>();
		maxUpgradeLevel = CLevelConfig.Instance.GetUpgradeCountByType(upgradeType);
		reSetButton();
		upgrade = Resources.Load<AudioClip>("Restore_building");
	}

	void Update()
	{
		if (UpgradeButton != null && UpgradeButton.gameObject.activeSelf)
		{
			ResourceList need = self.config.getCurrentStage().Need.Resources;
			// Runs every frame, so the button follows resource changes at once.
			bool enough = CLevelController.Instance.EnoughResources(need);
			if (UpgradeButton.interactable != enough) 
			{
				UpgradeButton.interactable = enough;
			}
		}
		reSetButton();
	}

	public void Uprgade()
	{
		if (curentUpgrade >= maxUpgradeLevel) 
			return;
		
		ResourceList need = self.config.getCurrentStage().Need.Resources;
		
		// When the call reports false, nothing is counted or granted.
		if (!CLevelController.Instance.EnoughAndConsiderPrice(need)) return;

		self.StartSound(upgrade);

		++curentUpgrade;
		reSetButton();
		
		// With maxUpgradeLevel 2, the second upgrade sets NextStage to -1.
		if (curentUpgrade >= maxUpgradeLevel) self.NextStage = -1;

		ResourceList bonus = CLevelController.Instance.UseAllIncomeResourcesBonus(self.config.getCurrentStage().Incom.Resources);
		CLevelController.Instance.AddResource(bonus);
		self.finishWorking();
		mouseExitButton();
	}

	private void reSetButton()
	{
		// Stage 0 or below has no upgrade button to manage.
		if (self.config.current_stage <= 0)
			return;
		
		// The button appears only when the current stage needs no workers and upgrades remain.
		if (self.config.getCurrentStage().Workers.Length == 0) 
		{
			UpgradeButton.gameObject.SetActive(curentUpgrade < maxUpgradeLevel);
		}
		else
			UpgradeButton.gameObject.SetActive(false);
	}

	public void mouseEnterUpgradeButton()
	{
		Vector3 buttonPosition = CommonIncludes.getChildGameObject(gameObject, "Canvas").transform.position;
		// Places the bubble slightly right of and above the object's Canvas child.
		buttonPosition += new Vector3 (0.05f, 0.2f, 0.0f);
		Stage curentStage = self.config.getCurrentStage();
		CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo("Upgrade_building", buttonPosition, curentStage.Need.Resources, curentStage.Incom.Resources, E_PEOPLE_TYPE.E_TIME));
	}

	public void mouseExitButton()
	{
		CLevelController.Instance.gameObject.GetComponent<CBubble>().hideBubble();
	}
}
}
