/*
 * Drives one exercise icon's favourite toggle and download markers. Favourites live in the shared
 * globals.iFavourites array, where only the first iFavCount slots are used, capped at 50. Each add
 * or remove bumps iFavouritechange, rebuilds the random pool and flags the settings for saving.
 * SetIconState reads the number from the linked exIcon and sets the toggle, download button,
 * animation and offline shade. Update reruns it whenever globals.iExIconChanges moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class favourite_Icon : MonoBehaviour
{
    public Toggle tglIcon ;
    public exIcon exIcon;
    public GameObject goDownload;
    public GameObject goAniDownload;
    public GameObject goOfflineShade;
    public DownloadAll downloadall;

    private bool isFav(int iVideo)
    {
        for(int i=0;i<globals.iFavCount;i++)
        {
            if(globals.iFavourites[i]==iVideo)
            {
                return true;
            }
        }
        return false;

    }
    private void AddFav(int iFav)
    {
        // At the cap the toggle is switched back off, since nothing was stored.
        if(globals.iFavCount>=50)
        {
            globals.sMessageBoxMessage=parser.Txt("_FAVOURITES_MAX");
            tglIcon.isOn=false;
            return;
        }
        Debug.Log("AddFav"+iFav.ToString());
        globals.iFavourites[globals.iFavCount]=iFav;
        globals.iFavCount++;
        globals.iFavouritechange++;
        globals.initRandomPool();
        globals.bSettingsNeedSave=true;
    }
    private void RmFav(int iFav)
    {
        int i=0;
        bool bFound=false;
        Debug.Log("RmFav"+iFav.ToString());

        // Each entry after the first match shifts one slot left: removing 7 from [4,7,9] gives
        // [4,9,9] with count 2. Later duplicates of the value stay.
        while(i<globals.iFavCount)
        {
            if(bFound)
            {
                globals.iFavourites[i-1]=globals.iFavourites[i];
            }
            else
            {
                if(globals.iFavourites[i]==iFav)
                {
                    bFound=true;
                }
            }
            i++;
        }
        if(bFound)
        {
            globals.iFavCount--;
        }

        if(globals.iFavCount<3) { // If less than 3 favourites remaining then don't try to randomize from them
            // Only a setting of favourites alone falls back to groups; combined flag values are
            // left as they are.
            if(Constants.RANDOM_FAVOURITES==globals.iRandomSettings) {
                globals.iRandomSettings=Constants.RANDOM_GROUPS;
                globals.bSettingsNeedSave=true;
                globals.bSettingsNeedLoad=true;
            }
        }
        globals.iFavouritechange++;
        globals.initRandomPool();
        globals.bSettingsNeedSave=true;
    }

    public void SetIconState()
    {
        int exNumber=exIcon.ExNumber;

        bool bDownload=false;


        // Number 1999 is handled apart: it is hidden once all files are downloaded, and otherwise
        // shows only the animation while a download-all runs.
        if(1999==exNumber)
        {
            if(globals.AllFilesDownloaded())
            {
                gameObject.SetActive(false); // Disable possible old stuff on start menu screens from previus lanuch
            }
            else
            {
                tglIcon.gameObject.SetActive(false);
                goDownload.SetActive(false);
                if(globals.bDownloadAll)
                {
                    goAniDownload.SetActive(true);
                }
                else
                {
                    goAniDownload.SetActive(false);
                }
            }
            return;
        }
        tglIcon.isOn=isFav(exNumber);

        bDownload=!globals.DownloadCheck(exNumber);
        if(bDownload && (!ServiceConnectionManager.Instance.IsServiceAvailable))
        {
            goOfflineShade.SetActive(true);
        }else{
            goOfflineShade.SetActive(false);
        }

        goDownload.SetActive(bDownload);


        // The animation shows only while DownloadAll reports this number as in progress and it is
        // still undownloaded.
        if(downloadall.isDownloading(exNumber) && bDownload)
        {
            goAniDownload.SetActive(true);
        }
        else
        {
            goAniDownload.SetActive(false);
        }
    }


    public void StateChange()
    {
        int exNumber=exIcon.ExNumber;

        // In the favourites view, removing shows the shade over the icon and adding hides it.
        if(isFav(exNumber))
        {
            RmFav(exNumber);
            if(globals.bFavouritesView)
            {
                goOfflineShade.SetActive(true);
            }
        }
        else
        {
            AddFav(exNumber);
            if(globals.bFavouritesView)
            {
                goOfflineShade.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        int exNumber=exIcon.ExNumber;
        tglIcon.isOn=isFav(exNumber);
    }
    void Start()
    {
    }

    /// <summary>
    /// Starts at 0, so the first Update refreshes only if globals.iExIconChanges is no longer 0.
    /// </summary>
    private int iExIconChangesPrev=0;



    // Update is called once per frame
    void Update()
    {
        if(globals.iExIconChanges!=iExIconChangesPrev)
        {
            iExIconChangesPrev=globals.iExIconChanges;
            SetIconState();
        }

    }
}
