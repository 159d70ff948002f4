// Stand-in for the Unity engine: UnityEngine.UI records (Graphic, Text, Image, Selectable, Button, Toggle, Slider, InputField, Canvas).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		/// <summary>
		/// Only the flag is checked here; Unity also honours the interactable setting of enclosing
		/// CanvasGroups.
		/// </summary>
		public virtual bool IsInteractable() => interactable;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[System.Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;
		public bool isOn
		{
			get => m_IsOn;
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[System.Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public bool wholeNumbers;
		float m_Min, m_Max = 1f, m_Value;

		public float minValue { get => m_Min; set { m_Min = value; Set(m_Value); } }
		public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value); } }
		public float value { get => m_Value; set => Set(value); }

		void Set(float v)
		{
			v = Mathf.Clamp(v, Mathf.Min(m_Min, m_Max), Mathf.Max(m_Min, m_Max));
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		[System.Serializable] public class SubmitEvent : UnityEvent<string> { }
		[System.Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string m_Text = "";

		public string text
		{
			get => m_Text;
			// No character limit or content validation is applied here, unlike Unity's InputField.
			set
			{
				value = value ?? "";
				if (value == m_Text) return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
