using System;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	// what a stage takes; NeedShow is the bubble's picture of a need that is not there yet
	[Serializable]
	public class StageNeed
	{
		public ResourceList Resources = new ResourceList();
		public Sprite NeedShow;
	}

	// what a stage gives
	[Serializable]
	public class StageIncom
	{
		public ResourceList Resources = new ResourceList();
	}

	// who works a stage, and the animation of the work
	[Serializable]
	public class StageNeedWorker
	{
		public E_PEOPLE_TYPE workerType;
		public string Animation = string.Empty;
	}

	// events at the start (with the work's time) and the end of a stage's work
	[Serializable]
	public class Interaction
	{
		public UnityEventFloat StartInteraction = new UnityEventFloat();
		public UnityEvent EndInteraction = new UnityEvent();
	}

	// the tutorial arrow's target: a button (or a button's name) or an object, and how many clicks or stages it waits for
	[Serializable]
	public class TutorialArrowConfig
	{
		public UnityEngine.UI.Button tipButton;
		public string tipObjectName = string.Empty;
		public CUniversalObject universalObject;
		public int stopCount = 1;
		public bool isHide;
	}

	// what the level asks for: a resource and its count
	[Serializable]
	public class CObective
	{
		public Sprite Resource;
		public int Count;
	}
}

namespace CustomEvents
{
}
