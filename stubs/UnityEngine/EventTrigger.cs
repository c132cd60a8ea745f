// Stand-in for the Unity engine (not Unity's code): EventTrigger, through which a scene wires a UI
// object's pointer events to the game's handlers, written from Unity's public documentation.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerEnter, PointerExit }

	public class BaseEventData { }

	public class EventTrigger : MonoBehaviour
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Send(EventTriggerType type, BaseEventData eventData)
		{
			foreach (Entry entry in triggers)
				if (entry.eventID == type) entry.callback.Invoke(eventData);
		}

		public virtual void OnPointerEnter(BaseEventData eventData) => Send(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(BaseEventData eventData) => Send(EventTriggerType.PointerExit, eventData);
	}
}
