/*
 * Drives a download indicator every frame from globals.bDownloading and globals.iDownloadProgress.
 * While a download runs, it shows the download and handle objects and a percentage text. Otherwise
 * it hides them, showing the arrow only in the download-all status. Other code sets the status
 * through the SetStatus methods and reads it back through the Query methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class downloadIconHandler : MonoBehaviour
{
    private int iStatus = 0; // 0=Normal, 1=DownloadAll
    public GameObject goButton;
    public GameObject goDownload;
    public GameObject goArrow;
    public GameObject goHandle;
    public GameObject goText;
    public Text txtPercentage;
    private bool bDowloading = false;
    private bool bFavModePrev = true;
    // Use this for initialization
    void Start()
    {
        txtPercentage.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        // When goButton is assigned, the global flag decides bDowloading and iStatus is reset to 0
        // on every frame. SetStatusDownloadAll and SetStatusDownloading then hold only until the
        // next Update. Without goButton, those setters keep their values.
        if (null != goButton)
        {
            if (false == globals.bDownloading)
            {
                bDowloading = false;
                iStatus = 0;
            }
            else
            {
                bDowloading = true;
                iStatus = 0;
            }
        }
        if (true == bDowloading)
        {
            goDownload.SetActive(true);
            goHandle.SetActive(true);
            if (0 == iStatus)
            {
                goText.SetActive(true);
                // Progress of 100 or below zero hides the number, so only 0 to 99 shows as text,
                // for example "0%".
                if ((100 == globals.iDownloadProgress) || (globals.iDownloadProgress < 0))
                {
                    txtPercentage.text = "";
                }
                else
                {
                    txtPercentage.text = globals.iDownloadProgress.ToString() + "%";
                }
                goArrow.SetActive(false);
            }
            else
            {
                goText.SetActive(false);
                goArrow.SetActive(true);
            }
        }
        else
        {
            if (0 == iStatus)
            {
                goDownload.SetActive(false);
                goArrow.SetActive(false);
            }
            if (1 == iStatus)
            {
                goDownload.SetActive(true);
                goArrow.SetActive(true);
            }
            goHandle.SetActive(false);
            goText.SetActive(false);
        }

        // Reaching 100 clears the local flag. With goButton set, the next frame sets it again for
        // as long as globals.bDownloading stays true.
        if (100 == globals.iDownloadProgress)
        {
            bDowloading = false;
        }
    }

    public void SetStatusNormal()
    {
        iStatus = 0;
    }

    public void SetStatusDownloadAll()
    {
        iStatus = 1;
    }

    public void SetStatusDownloading()
    {
        bDowloading = true;
    }

    public void SetStatusDownloadingEnded()
    {
        bDowloading = false;
    }

    public bool QueryDownloadAllIcon()
    {
        if (1 == iStatus)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True in the download-all status or while a download is under way.
    /// </summary>
    public bool QueryDownload()
    {
        if ((1 == iStatus) || (true == bDowloading))
        {
            return true;
        }
        return false;
    }

    public void HoverOn()
    {
    }

    public void HoverOff()
    {
    }

}
