// Stand-in for TextMesh Pro (TMPro): text and input field components with Unity's event rules.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		string m_text = "";
		public string text { get => m_text; set => m_text = value ?? ""; }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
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
		public void ActivateInputField() => focused = true;
		// leaving the field ends the edit
		public void DeactivateInputField() { if (focused) { focused = false; onEndEdit.Invoke(m_Text); } }
	}
}
