/*
 * Builds the scrolling list of exercise tiles under Parent, for one exercise group or for the
 * favourites, which LoadImages treats as group 0. Each rebuild destroys the tiles held in
 * goListItems, copies goTemplate for each exercise number from GetExNumber or globals.iFavourites,
 * and ends with two filler copies. Tab and group clicks set globals and rebuild the list. Update
 * fills tglGroups on its first frame and restores the saved group once settings come from the
 * database. It also rebuilds when the favourite selection, language, quality or encoding in
 * globals changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using TMPro;
using SimpleSQL;
using System.Net.Http;

public class exloader : MonoBehaviour
{
    public Transform Parent;
    public GameObject goTemplate;
    public GameObject goTemplateFiller;

    public ScrollRect myScrollRect;


    public Toggle tglTabFavourites;
    public GameObject goFavourites;

    public Toggle tglTabGroups;
    public GameObject goGroups;

    public Toggle tglGroup1;
    public Toggle tglGroup2;
    public Toggle tglGroup3;
    public Toggle tglGroup4;
    public Toggle tglGroup5;
    public Toggle tglGroup6;
    public Toggle tglGroup7;
    public Toggle tglGroup8;
    public Toggle tglGroup9;
    public Toggle tglGroup10;
    public Toggle tglGroup11;
    public Toggle tglGroup12;
    public Toggle tglGroup13;
    public Toggle tglGroup14;
    public Toggle tglGroup15;
    public Toggle tglGroup16;

    /// <summary>
    /// Tiles by list position; a position whose number is 0 stays null, so gaps can appear.
    /// </summary>
    GameObject[] goListItems = new GameObject[100];
    /// <summary>
    /// Index 0 is the favourites tab and indexes 1 to 16 are the group toggles, matching the values
    /// of globals.iSelectedGroup.
    /// </summary>
    Toggle[] tglGroups = new Toggle[17];

    public ToggleGroup tglGroup;
    /// <summary>
    /// Starting values of 999 here, and 9999 for the favourite id, make Update's change checks fire
    /// on the first frame unless globals hold those same values.
    /// </summary>
    int iQualityPrev = 999;
    int iEncodingPrev = 999;

    public downloader dnlr;
    int iLanguagePrev;
    int iSelectedFavouriteIdPrev = 9999;

    bool bInitClick = true;
    int iProgramStatePrev;
    int iFavouriteChangePrev;
    bool bFavouritesviewPrev;

    private static DeviceOrientation OrientationPrev;

    public void GroupClick(int iSelection)
    {
        Debug.Log("GroupClick:" + iSelection.ToString());
        if (globals.iSelectedGroup != iSelection)
        {
            globals.iSelectedGroup = iSelection;
            // The group is stored first, so without bRefresh, LoadImages would see the group
            // already selected and skip the rebuild.
            LoadImages(iSelection, true);
            globals.bSettingsNeedSave = true;
        }
    }

    public void TabGroupsClick()
    {
        globals.bFavouritesView = false;
        // Forced for the same reason as in GroupClick, since the group is unchanged.
        LoadImages(globals.iSelectedGroup, true);
        goGroups.SetActive(true);
        goFavourites.SetActive(false);
        tglGroups[globals.iSelectedGroup].isOn = true;
        GroupClick(globals.iSelectedGroup);//sync selection in globals
    }

    public void TabFavouritesClick()
    {
        globals.bFavouritesView = true;
        LoadImages(0, true);
        goGroups.SetActive(false);
        goFavourites.SetActive(true);
    }

    int iScollItems;

    /// <summary>
    /// Returns null for 0, so that position adds nothing, and gives a bare copy for 99999. For any
    /// other number, such as 12, the name comes from parser.Txt("EXU_12") and the picture from the
    /// Resources path ExImages/12. The number label is visible only when globals.iDebugMode is 1.
    /// </summary>
    GameObject AddListItem(int iEx, GameObject goTemplate_, Transform Parent_)
    {
        if (0 == iEx)
        {
            return null;
        }
        GameObject go_ = Instantiate(goTemplate_, Parent_);
        go_.SetActive(true);
        if (99999 != iEx)
        {
            go_.transform.Find("labNumber").GetComponent<TextMeshProUGUI>().text = iEx.ToString();
            GameObject goNumber = go_.transform.Find("labNumber").gameObject;
            if (1 == globals.iDebugMode)
            {
                goNumber.SetActive(true);
            }
            else
                goNumber.SetActive(false);

            go_.transform.Find("labName").GetComponent<TextMeshProUGUI>().text = parser.Txt("EXU_" + iEx.ToString());
            go_.transform.Find("ExImage").GetComponent<Image>().sprite = Resources.Load("ExImages/" + iEx.ToString(), typeof(Sprite)) as Sprite;

            go_.transform.GetComponent<exIcon>().ExNumber = iEx;
            go_.transform.GetComponent<favourite_Icon>().SetIconState();
        }
        return go_;

    }



    public void ScrollReset()
    {
        // In ScrollRect's normalized positions, horizontal 0 is the left edge and vertical 1 is
        // the top, so the list shows from its start.
        myScrollRect.horizontalNormalizedPosition = 0;
        myScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Walks slots 1 to 49 of the group and returns the iEx-th exercise that passes
    /// CheckReleaseSchedule; a slot holding 0 or 1999 ends the walk and is returned as is. With
    /// slots 5, 8 (not released), 12, 0, an iEx of 2 returns 12 and an iEx of 3 returns 0.
    /// </summary>
    public int GetExNumber(int iGroup, int iEx)//Returns Actual Exercisenr(RowID in database) based on selected Group 
    {
        int i = 1;
        int j = 1; //counter for how many items with this Value iEx
        int val = 0;

        for (i = 1; i < 50; i++)
        {
            val = globals.GetExNumberSub(iGroup, i);
            if (0 == val || 1999 == val)
            {
                return val;
            }

            if (true == globals.CheckReleaseSchedule(val))
            {
                if (j == iEx)
                {
                    return val;
                }
                j++;
            }
        }
        return 0;
    }

    int GetNextVideoForDownload()
    {
        // Returns the 1-based position, in the selected group, of the first exercise not yet
        // downloaded, or 0 when none is found before the group ends.
        int ii = 1;
        int val = 0;
        for (ii = 1; ii < 51; ii++)
        {
            val = GetExNumber(globals.iSelectedGroup, ii);
            print(val);
            if (1999 == val || 0 == val)
            {
                //no more in group 
                return 0;
            }
            if (true != globals.DownloadCheck(val))
            {
                return ii;
            }
        }
        return 0;
    }


    public void CleanExImages()
    {
        int ii = 0;
        // Unity's Destroy removes objects at the end of the frame, so old tiles are still present
        // until then.
        for (ii = 0; ii < 60; ii++)
        {
            if (goListItems[ii])
            {
                Destroy(goListItems[ii]);
            }
            goListItems[ii] = null;
        }
    }

    public void LoadImages(int iExGroup, bool bRefresh = false)//Select a grouptab or added/removed a favourite
    {
        int val;
        int ii = 0;
        bool bDLcnt = false;

        Debug.Log("LoadImage:" + iExGroup.ToString());
        if (iExGroup == globals.iSelectedGroup && false == bRefresh)
        {
            return;
        }

        ScrollReset();

        CleanExImages();




        if (0 == iExGroup)
        {
            for (ii = 0; ii < globals.iFavCount; ii++)
            {
                val = globals.iFavourites[ii];
                goListItems[ii] = AddListItem(val, goTemplate, Parent);
            }
        }
        else
        {
            for (ii = 0; ii < 50; ii++)
            {
                val = GetExNumber(iExGroup, ii + 1);//-> returns Actual ID based on selected group

                // GetExNumber returns 1999 for every position past the group's last released
                // exercise, so only the first such position gets a tile.
                if (1999 == val)
                {
                    if (false == bDLcnt)
                    {
                        //Only first encounter
                        bDLcnt = true;
                    }
                    else
                    {
                        //Only first encounter
                        val = 0;
                    }
                }

                if (val > 0)
                {
                    goListItems[ii] = AddListItem(val, goTemplate, Parent);
                }
            }
        }
        // The two fillers go right after the last position used, at index iFavCount or 50.
        goListItems[ii++] = AddListItem(99999, goTemplateFiller, Parent);
        goListItems[ii++] = AddListItem(99999, goTemplateFiller, Parent);

    }

    public void ShowLastSelection()
    {
        int iLastVal = globals.iLastEx;
    }

    private void OwnInit()
    {
        goTemplate.SetActive(false);
        goTemplateFiller.SetActive(false);
        globals.SetNames();
        tglGroups[0] = tglTabFavourites;
        tglGroups[1] = tglGroup1;
        tglGroups[2] = tglGroup2;
        tglGroups[3] = tglGroup3;
        tglGroups[4] = tglGroup4;
        tglGroups[5] = tglGroup5;
        tglGroups[6] = tglGroup6;
        tglGroups[7] = tglGroup7;
        tglGroups[8] = tglGroup8;
        tglGroups[9] = tglGroup9;
        tglGroups[10] = tglGroup10;
        tglGroups[11] = tglGroup11;
        tglGroups[12] = tglGroup12;
        tglGroups[13] = tglGroup13;
        tglGroups[14] = tglGroup14;
        tglGroups[15] = tglGroup15;
        tglGroups[16] = tglGroup16;

        globals.initRandomPool();//Generate random pool
        globals.SetNames();
        globals.bInitReady = true;
    }

    bool bMyEnable = true;
    private void MyEnable()
    {
        Debug.Log("exloader: script was enabled");
        Debug.Log("exloader: iSelectedGroup:" + globals.iSelectedGroup);
        // Clears the favourites tab and all sixteen group toggles.
        for (int i = 0; i < 17; i++)
        {
            // SetIsOnWithoutNotify does not raise onValueChanged, so restoring the saved group
            // runs no click handlers.
            tglGroups[i].SetIsOnWithoutNotify(false);
        }
        // A group of 999 leaves every toggle off and bMyEnable true, so MyEnable runs again each
        // frame until another group is set.
        if (999 == globals.iSelectedGroup)
            return;

        if (tglGroups[globals.iSelectedGroup])
        {
            tglGroups[globals.iSelectedGroup].SetIsOnWithoutNotify(true);
        }

        tglTabGroups.SetIsOnWithoutNotify(true);
        goGroups.SetActive(true);
        goFavourites.SetActive(false);
        LoadImages(globals.iSelectedGroup, true);
        bMyEnable = false;
    }



    // Start is called before the first frame update
    void Start()
    {
        goTemplate.SetActive(false);
        goTemplateFiller.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // tglGroups[0] is null until OwnInit fills it, so this runs on the first frame, and again
        // if that toggle is destroyed.
        if (false == tglGroups[0])
        {
            OwnInit();
        }

        if (bMyEnable)
        {
            // Waiting for the database load means globals.iSelectedGroup holds the loaded value
            // when MyEnable restores it.
            if (globals.bSettingsLoadedFromDb)
                MyEnable();
        }
        
        if (globals.iSelectedFavouriteId != iSelectedFavouriteIdPrev || globals.bReloadFavourites)
        {
            iSelectedFavouriteIdPrev = globals.iSelectedFavouriteId;
            LoadImages(0, true);
            globals.bReloadFavourites = false;
        }


        // This block runs after the favourites reload, so when both fire in one frame, its rebuild
        // decides whether groups or favourites are listed.
        if (iLanguagePrev != globals.iSettingsLanguage || globals.iQuality != iQualityPrev || globals.iEncoding != iEncodingPrev)
        {
            iLanguagePrev = globals.iSettingsLanguage;
            iQualityPrev = globals.iQuality;
            iEncodingPrev = globals.iEncoding;
            globals.SetNames();
            if (true == globals.bFavouritesView)
            {
                LoadImages(0, true);

            }
            else
            {
                LoadImages(globals.iSelectedGroup, true);
            }
            globals.iRandomize++;
        }

    }
}
