/*
 * Checks a server text file for a newer app revision and shows an update icon when one is found.
 * It also keeps the upgrade label in the current language and opens the download link on click.
 * Start launches the check coroutine, which waits five seconds, exits in standalone mode, and
 * compares the server's revision number with the app's.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

using UnityEngine.Video;

using System;
using SimpleSQL;

public class upgrade : MonoBehaviour {
	private string sUrlTarget="";
	public GameObject goUpdateIcon;
	public Text  txtUpgradeLabel;
	int iPrevLanguage = -1;
	private IEnumerator doVersioCheck(){
		string	version="";
		string	url="";
		string	platform="";
		int 	cur_rev=0;
		int 	new_rev=0;

		Debug.Log("doVersioCheck begin1");
		yield return new WaitForSeconds(5);
		if (globals.bStandalone) {
			Debug.Log("doVersioCheck bStandalone exiting");
            yield break;
		}
		Debug.Log("doVersioCheck begin2");

        // Application.version needs at least three dot-separated parts; for example, "2.4.17"
        // gives "2_4" for the file name and cur_rev 17 below, so a server reply of "18" shows the
        // icon.
        string[] sVersionPartsApp = Application.version.Split('.'); // current version parts
		version=sVersionPartsApp[0]+"_"+sVersionPartsApp[1];
		platform=globals.GetPlatform();
		url=globals.ServerUrl("https://updates.example/latest/"+version+"_"+platform+".txt");
		Debug.Log(url);
		using UnityWebRequest www = UnityWebRequest.Get(url);
		www.timeout=5;
		yield return www.Send();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
        } else {
            string txt=www.downloadHandler.text;
            Debug.Log(txt);
			int.TryParse(sVersionPartsApp[2], out cur_rev);
            // Reply text that does not parse as an integer leaves the icon as it was.
            if (int.TryParse(txt, out new_rev))
            {
                Debug.Log("cur_rev:" + cur_rev.ToString() + " new_rev:" + new_rev.ToString());
                if (new_rev > cur_rev)
                {
					goUpdateIcon.SetActive(true);
                    Debug.Log("upgrade available");
                }
            }
        }
	}
	public void updateClick(){
		string uri=parser.Txt("_URL_DOWNLOAD");
		Debug.Log("Url open:"+uri);
		Application.OpenURL(uri);
	}
	void Start () {
		Debug.Log("doVersioCheck");
		StartCoroutine(this.doVersioCheck());
	}
	
	// Update is called once per frame
	void Update () {
		if (iPrevLanguage==globals.iSettingsLanguage) {
			return;
		}
		// Here the index is stored, so the label is rewritten once per language change.
		iPrevLanguage=globals.iSettingsLanguage;
		txtUpgradeLabel.text=parser.Txt("_UPGRADE_AVAILABLE");
	}
}
