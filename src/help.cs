/*
 * Keeps the help text in step with whichever app page is showing. Every frame, Update tests the
 * pages in a fixed priority (language, program favourites, program list, timing, statistics,
 * goals, then the settings subpages), using globals.iProgramState and each page object's
 * activeSelf. It copies the first match's localized string from parser.Txt into all three help
 * text fields and returns. Only the favourites page keeps the page counter and shows arrows; every
 * other match resets the counter to 1 and hides both arrows. When nothing matches, the texts and
 * arrows are left as they were.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class help : MonoBehaviour
{
    public TextMeshProUGUI txtHelp;
    public TextMeshProUGUI txtHelpLandscape;
    public TextMeshProUGUI txtHelpPortrait;
    public GameObject goLanguage; //language page
    public GameObject goPrograms;
    public GameObject goProgramsP; //programs page portrait orientation
    public GameObject goProgramsL; //programs page landscape orientation
    public GameObject goProgramsFavourites;
    public GameObject goProgramsFavouritesP;
    public GameObject goProgramsFavouritesL;
    public GameObject goTiming;
    public GameObject goStatistics;
    public GameObject goStatisticsGoals;
    public GameObject goSettingsRemind;
    public GameObject goSettingsRemindP;
    public GameObject goSettingsRepeatFavourites;
    public GameObject goSettingsRepeatFavouritesP;
    public GameObject goSettingsRepeatGroups;
    public GameObject goSettingsRepeatGroupsP;
    public GameObject goSettingsRepeatBody;
    public GameObject goSettingsRepeatBodyP;
    public GameObject goSettingsModify;
    public GameObject goSettingsModifyP;
    public string sKeyLanguage;
    public string sKeyPrograms;
    public string sKeyProgramsFavourites;
    public string sKeyTiming;
    public string sKeyStatistics;
    public string sKeySettingsRemind;
    public string sKeySettingsRepeatFavourites;
    public string sKeySettingsRepeatGroups;
    public string sKeySettingsRepeatBody;
    public string sKeySettingsModify;
    /// <summary>
    /// Help sub-page for the favourites page; 1 is the first page, and any other value is treated
    /// as the second.
    /// </summary>
    private int iPage = 1;
    public GameObject goPrev;
    public GameObject goNext;

    public void PrevClick()
    {
        iPage--;
        SetPrevNextStatus();
    }
    /// <summary>
    /// No bounds are enforced here. Page 1 shows only the next arrow and page 2 only the prev
    /// arrow, which keeps arrow clicks between pages 1 and 2.
    /// </summary>
    public void NextClick()
    {
        iPage++;
        SetPrevNextStatus();
    }
    private void SetPrevNextStatus()
    {
        bool bShowArrows = false; //show arrows only for fav programs page
        if (((int)globals.eMainState.ePrograms == globals.iProgramState) && (goProgramsFavourites.activeSelf))
        {
            bShowArrows = true;
        }
        // Outside the favourites page, both arrows are hidden before the page number is looked at.
        if (!bShowArrows)
        {
            goNext.SetActive(false);
            goPrev.SetActive(false);
            return;
        }
        if (1==this.iPage) //page1 - next only
        {
            goNext.SetActive(true);
            goPrev.SetActive(false);
        }
        else //page2 - prev only
        {
            goNext.SetActive(false);
            goPrev.SetActive(true);
        }

    }
    /// <summary>
    /// Called by every page except favourites, so returning to favourites always starts at page 1.
    /// </summary>
    private void ResetPageAndUpdateArrows()
    {
        this.iPage = 1;
        SetPrevNextStatus();
    }
    void Start()
    {
        // Both arrows stay hidden until Update finds the favourites page.
        goNext.SetActive(false);
        goPrev.SetActive(false);
    }
    void Update()
    {
        bool bActive = false;
        // The language page is checked first and wins whatever iProgramState is.
        if (goLanguage.activeSelf)
        {
            txtHelp.text = parser.Txt(sKeyLanguage);
            txtHelpLandscape.text = parser.Txt(sKeyLanguage);
            txtHelpPortrait.text = parser.Txt(sKeyLanguage);
            ResetPageAndUpdateArrows();
            return;
        }


        if ((int)globals.eMainState.ePrograms == globals.iProgramState)
        {
            // Favourites is tested before the program list, so it wins if both are active. It
            // calls SetPrevNextStatus and keeps iPage instead of resetting it.
            bActive = goProgramsFavourites.activeSelf;
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeyProgramsFavourites);
                txtHelpLandscape.text = parser.Txt(sKeyProgramsFavourites);
                txtHelpPortrait.text = parser.Txt(sKeyProgramsFavourites);
                SetPrevNextStatus();
                return;
            }
            bActive = goPrograms.activeSelf;
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeyPrograms);
                txtHelpLandscape.text = parser.Txt(sKeyPrograms);
                txtHelpPortrait.text = parser.Txt(sKeyPrograms);
                ResetPageAndUpdateArrows();
                return;
            }
        }
        // Timing is checked in any program state, after the programs pages.
        if (goTiming.activeSelf)
        {
            txtHelp.text = parser.Txt(sKeyTiming);
            txtHelpLandscape.text = parser.Txt(sKeyTiming);
            txtHelpPortrait.text = parser.Txt(sKeyTiming);
            ResetPageAndUpdateArrows();
            return;
        }
        if ((int)globals.eMainState.eStatistics == globals.iProgramState)
        {
            if (goStatistics.activeSelf)
            {
                txtHelp.text = parser.Txt(sKeyStatistics);
                txtHelpLandscape.text = parser.Txt(sKeyStatistics);
                txtHelpPortrait.text = parser.Txt(sKeyStatistics);
                ResetPageAndUpdateArrows();
                return;
            }
            if (goStatisticsGoals.activeSelf)
            {
                // Goals uses a fixed key rather than one set in the inspector.
                txtHelp.text = parser.Txt("_HELP_GOALS");
                txtHelpLandscape.text = parser.Txt("_HELP_GOALS");
                txtHelpPortrait.text = parser.Txt("_HELP_GOALS");
                ResetPageAndUpdateArrows();
                return;
            }

        }
        if ((int)globals.eMainState.eSettings == globals.iProgramState) //settings
        {
            // Only DeviceOrientation.Portrait selects the P variant; every other orientation,
            // including PortraitUpsideDown, tests the base object. Settings pages are tested in
            // this order: remind, modify, repeat favourites, repeat groups, repeat body.
            if (globals.Orientation == DeviceOrientation.Portrait)
            {
                bActive = goSettingsRemindP.activeSelf;
            }
            else
            {
                bActive = goSettingsRemind.activeSelf;
            }
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeySettingsRemind);
                txtHelpLandscape.text = parser.Txt(sKeySettingsRemind);
                txtHelpPortrait.text = parser.Txt(sKeySettingsRemind);
                ResetPageAndUpdateArrows();
                return;
            }

            if (globals.Orientation == DeviceOrientation.Portrait)
            {
                bActive = goSettingsModifyP.activeSelf;
            }
            else
            {
                bActive = goSettingsModify.activeSelf;
            }
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeySettingsModify);
                txtHelpLandscape.text = parser.Txt(sKeySettingsModify);
                txtHelpPortrait.text = parser.Txt(sKeySettingsModify);
                ResetPageAndUpdateArrows();
                return;
            }

            if (globals.Orientation == DeviceOrientation.Portrait)
            {
                bActive = goSettingsRepeatFavouritesP.activeSelf;
            }
            else
            {
                bActive = goSettingsRepeatFavourites.activeSelf;
            }
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeySettingsRepeatFavourites);
                txtHelpLandscape.text = parser.Txt(sKeySettingsRepeatFavourites);
                txtHelpPortrait.text = parser.Txt(sKeySettingsRepeatFavourites);
                ResetPageAndUpdateArrows();
                return;
            }

            if (globals.Orientation == DeviceOrientation.Portrait)
            {
                bActive = goSettingsRepeatGroupsP.activeSelf;
            }
            else
            {
                bActive = goSettingsRepeatGroups.activeSelf;
            }
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeySettingsRepeatGroups);
                txtHelpLandscape.text = parser.Txt(sKeySettingsRepeatGroups);
                txtHelpPortrait.text = parser.Txt(sKeySettingsRepeatGroups);
                ResetPageAndUpdateArrows();
                return;
            }


            if (globals.Orientation == DeviceOrientation.Portrait)
            {
                bActive = goSettingsRepeatBodyP.activeSelf;
            }
            else
            {
                bActive = goSettingsRepeatBody.activeSelf;
            }
            if (bActive)
            {
                txtHelp.text = parser.Txt(sKeySettingsRepeatBody);
                txtHelpLandscape.text = parser.Txt(sKeySettingsRepeatBody);
                txtHelpPortrait.text = parser.Txt(sKeySettingsRepeatBody);
                ResetPageAndUpdateArrows();
                return;
            }
        }
    }
}
