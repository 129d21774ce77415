/*
 * Declares three Text references and a language marker starting at 999, but Start and Update have
 * empty bodies, so nothing in this class writes any text.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

using UnityEngine.Video;

using SimpleSQL;
using System.Security.Cryptography;


public class translator_register : MonoBehaviour {
	public Text txtTopic;
	public Text txtConfirmEmail;
	public Text txtConfirmLic;

	int iSettingsLanguagePrev=999;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update() {
	}
}
