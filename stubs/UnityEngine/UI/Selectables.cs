// Part of the Unity engine stand-in: the UI controls (Button, Toggle, ToggleGroup, Slider, InputField). A click, toggle or typed text
// from the host reaches them as a touch would, and they raise the same events the game listens to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] bool m_Interactable = true;
		public Graphic targetGraphic;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public virtual bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return m_Interactable;
				}
			return m_Interactable;
		}
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		/// <summary>
		/// Both pointer handlers do nothing here; Unity's pointer-down on a left press selects this
		/// interactable object and updates its visual state.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;

		public ToggleGroup group
		{
			get => m_Group;
			set { m_Group?.UnregisterToggle(this); m_Group = value; if (m_Group != null && isActiveAndEnabled) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
		}
		public bool isOn { get => m_IsOn; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && isActiveAndEnabled)
			{
				if (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			// Turns the checkmark graphic on or off. Unity instead fades the graphic's alpha and
			// leaves it enabled.
			if (graphic != null) graphic.enabled = m_IsOn;
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		protected virtual void OnEnable() { if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this, false); } }
		protected virtual void OnDisable() { m_Group?.UnregisterToggle(this); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		[NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();
		public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

		internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
		internal void UnregisterToggle(Toggle t) => m_Toggles.Remove(t);
		public void NotifyToggleOn(Toggle toggle) => NotifyToggleOn(toggle, true);
		public void NotifyToggleOn(Toggle toggle, bool sendCallback)
		{
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != toggle)
				{
					if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
				}
		}
		public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
		public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);
		public void SetAllTogglesOff() { bool old = m_AllowSwitchOff; m_AllowSwitchOff = true; foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false; m_AllowSwitchOff = old; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		public Direction direction;
		public void SetDirection(Direction direction, bool includeRectLayouts) => this.direction = direction;
		[SerializeField] float m_Value;
		public float minValue = 0f;
		public float maxValue = 1f;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();
		public RectTransform fillRect;
		public RectTransform handleRect;

		public float value { get => m_Value; set => Set(value, true); }
		public float normalizedValue { get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); set => value = Mathf.Lerp(minValue, maxValue, value); }
		public void SetValueWithoutNotify(float input) => Set(input, false);

		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
			if (wholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public ContentType contentType;
		public InputType inputType;
		public LineType lineType;
		public bool readOnly;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public bool isFocused { get; private set; }

		public string text
		{
			get => m_Text;
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}

		/// <summary>
		/// Focus here starts and ends at once and shows no keyboard; Unity starts editing on a
		/// later frame.
		/// </summary>
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) ActivateInputField(); }

		/// What a player's typing does: the text changes and editing ends.
		public void Type(string input)
		{
			if (readOnly || !IsInteractable()) return;
			isFocused = true;
			text = input;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}
	}
}
