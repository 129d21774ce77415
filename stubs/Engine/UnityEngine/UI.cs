// Stand-in for the Unity engine: UnityEngine.UI components with Unity's event rules, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		float alpha = 1;
		public void SetAlpha(float a) => alpha = a;
		public float GetAlpha() => alpha;
	}

	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[NonSerialized] Coroutine fade;
		public Color color { get; set; } = Color.white;
		/// <summary>
		/// Unity's getter falls back to the default material when none is set; this one gives null.
		/// </summary>
		public Material material { get; set; }
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

		// fades canvasRenderer alpha on the simulated clock, as Unity's tween does
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			if (fade != null) { StopCoroutine(fade); fade = null; }
			if (duration <= 0 || !gameObject.activeInHierarchy) { canvasRenderer.SetAlpha(alpha); return; }
			fade = StartCoroutine(Fade(canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
		}
		IEnumerator Fade(float from, float to, float duration, bool unscaled)
		{
			for (float t = 0; t < duration;)
			{
				t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRenderer.SetAlpha(Mathf.Lerp(from, to, t / duration));
				yield return null;
			}
			fade = null;
		}
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public bool interactable { get; set; } = true;
		public void Select() { if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject); }
		// a press selects the object, as Unity's Selectable does
		public void OnPointerDown(PointerEventData eventData) { if (IsActive() && interactable) Select(); }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Unity also ignores clicks with any button but the left one; PointerEventData carries no
		/// button here.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get => m_Group; set => SetToggleGroup(value, true); }
		public bool isOn { get => m_IsOn; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);

		// only enabled toggles belong to their group's list, as in Unity
		protected override void OnEnable() => SetToggleGroup(m_Group, false);
		protected override void OnDisable() => SetToggleGroup(null, false);

		void SetToggleGroup(ToggleGroup g, bool setMember)
		{
			if (m_Group) m_Group.toggles.Remove(this);
			if (setMember) m_Group = g;
			if (g && IsActive())
			{
				if (!g.toggles.Contains(this)) g.toggles.Add(this);
				if (m_IsOn) g.NotifyToggleOn(this, true);
			}
		}

		// only a change fires; in an active group that forbids switching off, the last one on stays on
		void Set(bool value, bool send)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this, send);
			}
			if (send) onValueChanged.Invoke(m_IsOn);
		}

		public void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		[NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }

		// one toggle on unless switching off is allowed; the first one on wins
		protected override void Start()
		{
			if (!allowSwitchOff && !AnyTogglesOn() && toggles.Count != 0) toggles[0].isOn = true;
			foreach (var t in toggles.Where(t => t.isOn).Skip(1).ToList()) t.isOn = false;
		}
		/// <summary>
		/// Unity throws ArgumentException when the toggle is null or not in the group; this one has
		/// no such check.
		/// </summary>
		internal void NotifyToggleOn(Toggle toggle, bool send)
		{
			foreach (var t in toggles.ToList())
				if (t != toggle) { if (send) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
		}
		internal bool AnyTogglesOn() => toggles.Any(t => t.isOn);
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float m_MinValue, m_MaxValue = 1, m_Value;
		bool m_WholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
		public float value { get => m_Value; set => Set(value); }

		// clamped to min/max, rounded for whole numbers; fires only on a change
		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		string m_Text = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		bool focused;

		// the setter fires onValueChanged when the text differs
		public string text
		{
			get => m_Text;
			set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
		}
		/// <summary>
		/// Unity activates on the next update and only when the field is active and interactable;
		/// here focus is set at once, with no checks.
		/// </summary>
		public void ActivateInputField() => focused = true;
		// leaving the field ends the edit
		public void DeactivateInputField() { if (focused) { focused = false; onEndEdit.Invoke(m_Text); } }
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
		/// <summary>
		/// Dragging does nothing here, unlike Unity, which moves the content; Unity's wheel
		/// scrolling also moves the content by scrollSensitivity pixels, not by a tenth.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData) { }
		public void OnDrag(PointerEventData eventData) { }
		public void OnEndDrag(PointerEventData eventData) { }
		// a wheel notch up moves the view up a tenth of the content
		public void OnScroll(PointerEventData data) => verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition + data.scrollDelta.y / 10);
	}

	public class HorizontalLayoutGroup : UIBehaviour
	{
		public float spacing { get; set; }
	}
}
