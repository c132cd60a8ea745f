using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

namespace game
{
[Serializable]
public class Stage
{
	public string StageName;
	
	#region Need & Income
	[Header("Need & Income")]
	public StageNeed Need;
	public StageIncom Incom;
	#endregion Need & Income

	#region Workers
	
	[Header("Workers")]
	public bool isTwoWorkerTypes;
	public StageNeedWorker[] Workers;
	public float WorkTime;
	
	#endregion Workers

	#region Interaction
	/// <summary>
	/// If and how user can interact with the object
	/// </summary>
	[Header("Interaction")]
	public Interaction interaction;
	#endregion Interaction

	public bool isPapallelWorks = true; // working two types of worker in one time?

}

/// <summary>
/// Visible objects, make to build orders
///  
/// </summary>
[Serializable]
public class CObjectConfig 
{
	/// <summary>
	/// If no other interaction was defined on this stage execute this instead
	/// </summary>
	public UnityEvent DefaultInteraction;
	/// <summary>
	/// ID of current stage
	/// </summary>
	public int current_stage = 1;
	/// <summary>
	/// Stages list
	/// </summary>
	public Stage[] arr_stage = new Stage[1];

	public Stage getStageByName(string _name)
	{
		for (int i = 0; i < arr_stage.Length; ++i)
		{
			if (arr_stage[i].StageName == _name)
			{
				return arr_stage[i];
			}
		}
		return null;
	}
	
	public void setStageByName(string _name)
	{
		if (_name == "next") return;
		if (_name[0] == '%') // objectCreation_08 шанс 12%
		{
			int _chance = int.Parse(_name.Substring(1, 2));
			int val = UnityEngine.Random.Range(0, 100);
			if (val > _chance)
			{
				current_stage++;
				return;
			}
			else
				_name = _name.Remove(0, 3);
		}
		Debug.Log("setStageByName " + _name);
		for (int i = 0; i < arr_stage.Length; ++i)
		{
			if (arr_stage[i].StageName == _name)
			{
				current_stage = i+1;
			}
		}
	}
	
	public Stage getCurrentStage()
	{
		return current_stage > 0 && current_stage <= arr_stage.Length ? arr_stage[current_stage - 1] : null;
	}
}

[Serializable]
public class UnityEventFloat : UnityEvent<float>{}
}
