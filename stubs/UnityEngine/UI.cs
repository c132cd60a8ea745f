// Stand-in for the Unity engine (not Unity's code): the UI classes as state and events, written from
// Unity's public documentation.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}
}

namespace UnityEngine.UI
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
		// the size of the sprite's pixels
		public void SetNativeSize()
		{
			if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
		public FontStyle fontStyle;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public bool IsInteractable() => interactable;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		[SerializeField] bool m_IsOn;
		// turned on, it first turns the others of its group off; the only one on stays on unless the group allows switching off
		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				// Only toggles below the group's own object count here, unlike Unity, where the
				// group tracks every toggle assigned to it, wherever that toggle sits.
				Toggle[] others = group != null ? group.GetComponentsInChildren<Toggle>(true).Where(o => o != this && o.group == group).ToArray() : new Toggle[0];
				if (!value && group != null && !group.allowSwitchOff && !others.Any(o => o.isOn)) return;
				m_IsOn = value;
				if (value)
					foreach (Toggle other in others) other.isOn = false;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0, maxValue = 1;
		[SerializeField] float m_Value;
		public float value
		{
			get => m_Value;
			set { float v = Mathf.Clamp(value, minValue, maxValue); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
		}
	}

	public class Scrollbar : Selectable
	{
		public float value;
	}

	public class ScrollRect : UIBehaviour
	{
		public Scrollbar verticalScrollbar;
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public OnValidateInput onValidateInput;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[SerializeField] string m_Text = string.Empty;
		public bool isFocused { get; private set; }

		public string text
		{
			get => m_Text;
			set { string v = value ?? string.Empty; if (m_Text == v) return; m_Text = v; onValueChanged.Invoke(v); }
		}

		/// <summary>
		/// Focus is set at once here, unlike Unity, which activates the field on its next update.
		/// </summary>
		public void ActivateInputField() => isFocused = true;

		// a typed character goes through onValidateInput; '\0' drops it
		internal void TypeCharacter(char c)
		{
			// The index passed is always the text's length, because typing only appends, unlike
			// Unity, which passes the caret position.
			if (onValidateInput != null) c = onValidateInput(m_Text, m_Text.Length, c);
			if (c != '\0') text = m_Text + c;
		}
	}
}
