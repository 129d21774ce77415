/*
 * While OnEnter has set the hover flag and OnLeave has not cleared it, a right-click replaces the
 * input field's text with the system clipboard.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class mouse_paste : MonoBehaviour
{
	bool bIsOver;

	public TMP_InputField txtField;

	public void OnEnter()
	{
		bIsOver = true;
	}

	public void OnLeave()
	{
		bIsOver = false;
	}

	void Start()
	{
	}

	void Update()
	{
		if (!bIsOver) return;

		if (Input.GetMouseButtonDown(1))
		{
			// Replaces the whole text rather than inserting at the caret.
			txtField.text
				= GUIUtility.systemCopyBuffer;
		}
	}


}
