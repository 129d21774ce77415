using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows globals.sMessageBoxMessage whenever it changes and hides it 4 seconds later.
/// </summary>
public class msgBox : MonoBehaviour
{
	public GameObject goMsgBox;
	public TextMeshProUGUI txtMessage;

	private string sMessageBoxMessagePrev = "";

	/// <summary>
	/// Clearing both strings keeps Update from showing the box again.
	/// </summary>
	public void msgBoxHide()
	{
		globals.sMessageBoxMessage = "";
		sMessageBoxMessagePrev = "";
		goMsgBox.SetActive(false);
	}

	private IEnumerator MsgBoxHide(float time)
	{
		yield return new WaitForSeconds(time);
		msgBoxHide();
		yield break;
	}

	void Start()
	{
		goMsgBox.SetActive(false);
	}

	void Update()
	{
		// Posting the same text twice does nothing. Each new text stops the earlier hide timer and
		// starts its own, so a newer message shows its full 4 seconds.
		if (globals.sMessageBoxMessage != sMessageBoxMessagePrev)
		{
			txtMessage.text
				= globals.sMessageBoxMessage;
			sMessageBoxMessagePrev = globals.sMessageBoxMessage;
			goMsgBox.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(this.MsgBoxHide(4.0f));
		}
	}


}
