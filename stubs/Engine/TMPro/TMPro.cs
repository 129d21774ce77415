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

	// the same field rules as the UI InputField
	public class TMP_InputField : InputField { }
}
