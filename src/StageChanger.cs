/*
 * Cycles through the AddResource entries, folding one into a building stage per call: positive
 * values are added to the stage income and negative values to its needs. StageIndex is one-based
 * into arr_stage.
 */
using UnityEngine;
using game;

public class StageChanger : MonoBehaviour {

	public int StageIndex;
	public ResourceList[] AddResource;  // перечисляем каждый раз, когда будет идти улучшение

	private int curentResourcesIndex;

	// Buildings
	CUniversalObject self; 
	// Use this for initialization
	void Awake () 
	{
		self=gameObject.GetComponent<game.CUniversalObject>();
	}

	public void ChangeStage()
	{
		if (AddResource == null) return;
		if (AddResource.Length <= 0) return;

		ResourceList rc = AddResource [curentResourcesIndex];
		Stage stage = self.config.arr_stage [StageIndex - 1];
		stage.Incom.Resources.AddResourceList (rc.getPositiveValues ());
		stage.Need.Resources.AddResourceList (rc.getNegativeValues ());

		// Wraps to the first entry after the last, so with three entries the order is 0, 1, 2, 0.
		curentResourcesIndex++;
		if (curentResourcesIndex >= AddResource.Length)
			curentResourcesIndex -= AddResource.Length;
	}

	internal BubbleInfo AddBubbleInfo(BubbleInfo bubbleInfo)
	{
		Sprite s = null;
		// The shown resource is the last key in the current entry.
		foreach (var res in AddResource[curentResourcesIndex])
			s = res.Key;


		bubbleInfo.buildingIncom = s;


		int nowCount =  self.config.arr_stage[StageIndex - 1].Incom.Resources[s];
		int afterCount = nowCount + AddResource[curentResourcesIndex][s];

		// Before the building reaches this stage, the bubble shows zero now and the stage's
		// current income afterwards.
		if (self.config.current_stage < StageIndex) 
		{
			afterCount = nowCount;
			nowCount = 0;
		}


		bubbleInfo.afterCount = afterCount;
		bubbleInfo.nowCount = nowCount;
		return bubbleInfo;
	}

}
