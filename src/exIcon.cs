/*
 * Turns a click on an exercise tile into either a group download or playback of that exercise. The
 * click is refused when the video isn't downloaded and either the service is unavailable or a
 * download-all is running. Otherwise ExNumber is stored in globals.iSelectedVideo, and the click
 * goes on to DownloadAll or vplayer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class exIcon : MonoBehaviour
{
    public exloader exloader;
    public DownloadAll downloadall;
    public vplayer vplayer;
    public int ExNumber;

    public void click()//Button2	onClick()
    {
        
        bool bOffine = false;
        bool bVidAvail = false;
        // With no ServiceConnectionManager instance, the tile is treated as online.
        if (ServiceConnectionManager.Instance != null)
        {
            if (!ServiceConnectionManager.Instance.IsServiceAvailable)
            {
                bOffine = true;
            }
        }

        bVidAvail = globals.DownloadCheck(ExNumber);
        if (bOffine && !bVidAvail)
        {
            Debug.Log("click ignored because we are offline");
            return;
        }

        if (!bVidAvail && globals.bDownloadAll)
        {
            Debug.Log("click ignored because of globals.bDownloadAll");
            return;
        }


        globals.iSelectedVideo = ExNumber;
        if (1999 == ExNumber)
        {
            downloadall.DownloadGroup();
            return;
        }


        vplayer.exPlayClick();
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


}
