/*
 * Keeps a TMP input field holding a whole number: the arrows step it within 1 to 99, and OnChange
 * replaces non-integer text with 1.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

using UnityEngine.Video;

using SimpleSQL;


public class txtFieldArrows : MonoBehaviour {
	public TMP_InputField txtField;
	
	public void LeftArrowClick() {
		int i = 0;
		if (int.TryParse(this.txtField.text, out i)) {
			if (i > 1) {
				i--;
			} else {
				i = 1;
			}
		} else {
			i = 1;
		}
		this.txtField.text = i.ToString();
	}
	
	public void RightArrowClick() { 
		int i = 0;
		if (int.TryParse(this.txtField.text, out i)) {
			// Values at or above 99 stay at 99, so "150" becomes 99; the left arrow likewise turns
			// "0" or "-5" into 1.
			if (i < 99) {
				i++;
			} else {
				i = 99;
			}
		} else {
			i = 1;
		}
		this.txtField.text = i.ToString();
	}
	
	public void OnChange() {
		int i = 0;
		// Only non-numeric text is corrected here; an integer outside 1 to 99 stays as typed.
		if (!int.TryParse(this.txtField.text, out i)) {
			i = 1;
			this.txtField.text = i.ToString();
		}
	}


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
