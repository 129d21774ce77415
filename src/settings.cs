/*
 * Mirrors the shared settings held in the static globals class onto a settings screen of toggles
 * and text fields, and writes the user's edits back. SettingsLoad runs on OnEnable and whenever
 * globals.bDbLoad changes. It fills every control with SetIsOnWithoutNotify while
 * globals.bSaveDisable is set, so change handlers do not write half-loaded values back.
 * SettingsChange is wired to the controls; it copies them into globals only while the program
 * state is Settings, packs groups of toggles into bit masks and raises bSettingsNeedSave.
 * LicValidate matches the license field against fixed codes that switch modes, or else asks
 * globals for a license date and shows the result. Update polls globals every frame for language
 * and database-reload changes, and a coroutine deletes the account through an API client and moves
 * the program state on success.
 */
using System.Net.Http;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;

/// <summary>
/// Holds Inspector references to the controls of the settings screen; the persistent values
/// themselves live in globals, and this component keeps only a few change-tracking integers of its
/// own.
/// </summary>
public class settings : MonoBehaviour
{
    /// <summary>
    /// SettingsLoad calls one method on this object for each body-group bit that is set, so the
    /// selection restored from globals is also applied there.
    /// </summary>
    public clicktest2 clicktest2;
    /// <summary>
    /// Its TimeValidate result decides whether each own-time, begin and end field is copied into
    /// globals; text it rejects is not stored.
    /// </summary>
    public validator objValidator;
    public terms Terms;

    /// <summary>
    /// Used only by DeleteAccountTask, which awaits its DeleteAccountAsync task from a coroutine.
    /// </summary>
    private readonly ApiClient apiClient = new ApiClient();

    /// <summary>
    /// Of these three encoding objects, SettingsLoad makes only the H264 one visible.
    /// </summary>
    public GameObject goEncodingVP8;
    public GameObject goEncodingH265;
    public GameObject goEncodingH264;
    public GameObject goNotificationSound;
    public Toggle tglDarkmodeOff;
    public Toggle tglBgCustom;
    public Toggle tglDarkmodeOn;
    public Toggle tglMusicOn;
    public Toggle tglMusicOff;
    /// <summary>
    /// One toggle per video encoding; SettingsChange maps whichever is on to globals.iEncoding, and
    /// SettingsLoad maps it back.
    /// </summary>
    public Toggle tglQualityH264;
    public Toggle tglQualityVP8;
    public Toggle tglQualityH265;
    /// <summary>
    /// Quality choice panel: shown for H265 and VP8, hidden for H264, and in SettingsChange also
    /// hidden for H265 when globals.bFullMsi is true.
    /// </summary>
    public GameObject goQuality;
    public Toggle tglQualityHigh;
    public Toggle tglQualityMedium;
    public Toggle tglQualityLow;
    /// <summary>
    /// Despite its label value, this toggle selects a custom interval: SettingsChange stores the
    /// number typed in txtTimingOwn, not 75, whenever it is on.
    /// </summary>
    public Toggle tglTiming75;
    /// <summary>
    /// Custom interval in minutes for tglTiming75; the arrow buttons step it by 5 within 5 to 180,
    /// while typed text is stored as parsed.
    /// </summary>
    public TMP_InputField txtTimingOwn;
    public Toggle tglTiming30;
    public Toggle tglTiming45;
    public Toggle tglTiming60;
    public Toggle tglTiming90;
    public Toggle tglTiming120;
    /// <summary>
    /// Selects the list of fixed times instead of an interval; stored in globals.iSettingsTiming as
    /// the marker value 99999.
    /// </summary>
    public Toggle tglTimingOwn;
    public Toggle tglTimingOff;
    /// <summary>
    /// tglTimingOwn1 to tglTimingOwn8 are bits 1 to 128 of globals.iSettingsTimingOwn, each
    /// enabling the time in the matching txtTimingOwn field.
    /// </summary>
    public Toggle tglTimingOwn1;
    public Toggle tglTimingOwn2;
    public Toggle tglTimingOwn3;
    public Toggle tglTimingOwn4;
    public Toggle tglTimingOwn5;
    public Toggle tglTimingOwn6;
    public Toggle tglTimingOwn7;
    public Toggle tglTimingOwn8;
    /// <summary>
    /// tglTimingDay1 to tglTimingDay7 are bits 1, 2, 4 up to 64 of globals.iSettingsDayMask.
    /// </summary>
    public Toggle tglTimingDay1;
    public Toggle tglTimingDay2;
    public Toggle tglTimingDay3;
    public Toggle tglTimingDay4;
    public Toggle tglTimingDay5;
    public Toggle tglTimingDay6;
    public Toggle tglTimingDay7;
    /// <summary>
    /// Time strings for the eight fixed times; copied into globals only when objValidator accepts
    /// them.
    /// </summary>
    public TMP_InputField txtTimingOwn1;
    public TMP_InputField txtTimingOwn2;
    public TMP_InputField txtTimingOwn3;
    public TMP_InputField txtTimingOwn4;
    public TMP_InputField txtTimingOwn5;
    public TMP_InputField txtTimingOwn6;
    public TMP_InputField txtTimingOwn7;
    public TMP_InputField txtTimingOwn8;
    /// <summary>
    /// Start and end of the active time range, validated the same way as the fixed times.
    /// </summary>
    public TMP_InputField txtTimingBegin;
    public TMP_InputField txtTimingEnd;

    /// <summary>
    /// The three random-mode toggles; each replaces globals.iRandomSettings as a whole in
    /// SettingsChange.
    /// </summary>
    public Toggle tglBodyGroups;
    public Toggle tglRandomGroups;
    public Toggle tglRandomFav;
    public GameObject tglRandomFavTooltip;
    /// <summary>
    /// Group containing the random-mode toggles; Update clears its allowSwitchOff once any mode is
    /// on.
    /// </summary>
    public ToggleGroup tab3;
    /// <summary>
    /// Sitting and standing are flag bits added on top of whichever random mode is chosen.
    /// </summary>
    public Toggle tglRandomSitting;
    public Toggle tglRandomStanding;
    /// <summary>
    /// tglRandomGroup1 to tglRandomGroup16 are bits 1 up to 32768 of globals.iSettingsRandomGroups.
    /// </summary>
    public Toggle tglRandomGroup1;
    public Toggle tglRandomGroup2;
    public Toggle tglRandomGroup3;
    public Toggle tglRandomGroup4;
    public Toggle tglRandomGroup5;
    public Toggle tglRandomGroup6;
    public Toggle tglRandomGroup7;
    public Toggle tglRandomGroup8;
    public Toggle tglRandomGroup9;
    public Toggle tglRandomGroup10;
    public Toggle tglRandomGroup11;
    public Toggle tglRandomGroup12;
    public Toggle tglRandomGroup13;
    public Toggle tglRandomGroup14;
    public Toggle tglRandomGroup15;
    public Toggle tglRandomGroup16;
    /// <summary>
    /// Sit and stand are bits 1 and 2 of globals.iSettingsBodyGroups; tglBodyGroup1 to
    /// tglBodyGroup9 follow as bits 4 up to 1024.
    /// </summary>
    public Toggle tglBodySit;
    public Toggle tglBodyStand;
    public Toggle tglBodyGroup1;
    public Toggle tglBodyGroup2;
    public Toggle tglBodyGroup3;
    public Toggle tglBodyGroup4;
    public Toggle tglBodyGroup5;
    public Toggle tglBodyGroup6;
    public Toggle tglBodyGroup7;
    public Toggle tglBodyGroup8;
    public Toggle tglBodyGroup9;
    /// <summary>
    /// Notification sounds map to globals.iNotificationSound as mute 0, default 1, waves 2, birds 3
    /// and whistle 4.
    /// </summary>
    public Toggle tglNotificationWaves;
    public Toggle tglNotificationBirds;
    public Toggle tglNotificationWhistle;
    public Toggle tglNotificationDefault;
    public Toggle tglNotificationMute;
    public GameObject goEmail;
    public TMP_InputField txtLic;
    public TextMeshProUGUI txtLicValid;
    /// <summary>
    /// Panel of fixed-time fields, visible only while tglTimingOwn is on.
    /// </summary>
    public GameObject goOwnTimes;
    /// <summary>
    /// Time range panel, hidden while timing is switched off.
    /// </summary>
    public GameObject goTimeScope;
    public GameObject goGroups;
    public GameObject goMeeting;
    /// <summary>
    /// Mapping is inverted: the On toggle stores globals.iMeeting as 0 and the Off toggle stores 1.
    /// </summary>
    public Toggle tglMeetingOn;
    public Toggle tglMeetingOff;
    public TextMeshProUGUI txtEmail;

    public TextMeshProUGUI labVersion;
    public GameObject goDeleteAccount;
    public TextMeshProUGUI txtDeleteAccountError;

    /// <summary>
    /// Language last recorded by ShowLanguage; Update calls ShowLanguage whenever globals differs
    /// from it.
    /// </summary>
    private int iVisibleLanguage;
    /// <summary>
    /// Starts at 0, so the first Update with any other language reruns LicValidate once.
    /// </summary>
    private int iSettingsLanguagePrev;
    /// <summary>
    /// Last seen copy of globals.bDbLoad; any difference makes Update reload the screen.
    /// </summary>
    private int bDbLoad;

    /// <summary>
    /// Compares the exact text of txtLic, with no trimming or case folding, against fixed codes
    /// that set autorun, debug or HR mode and request a prefs save; those codes leave
    /// globals.dtLicenceValid untouched. Any other text is passed to globals.LicenceValidate.
    /// SettingsLoad, SettingsChange and Update on a language change all call it, so the message is
    /// rebuilt in the current language.
    /// </summary>
    public void LicValidate()
    {
        string sTime = "";
        if ("AUT189A89CA428DF7CE353DB8D79C" == txtLic.text)
        {
            txtLicValid.text = "Autorun mode activated";
            globals.iModeAutorun = 1;
            globals.bPrefsNeedSave = true;
        }
        else if ("AUT189A89CA428DF7CE353DB8D79E" == txtLic.text)
        {
            txtLicValid.text = "Autorun mode deactivated";
            globals.iModeAutorun = 0;
            globals.bPrefsNeedSave = true;
        }
        else if ("DBG189A89CA428DF7CE353DB8D79C" == txtLic.text)
        {
            txtLicValid.text = "Debug mode activated";
            globals.iDebugMode = 1;
            globals.bPrefsNeedSave = true;
        }
        else if ("DBG189A89CA428DF7CE353DB8D79E" == txtLic.text)
        {
            txtLicValid.text = "Debug mode deactivated";
            globals.iDebugMode = 0;
            globals.bPrefsNeedSave = true;
        }
        else if ("BBA1189A89CA428DF7CE353DB8D79C" == txtLic.text)
        {
            txtLicValid.text = "HR mode activated";
            globals.iHrMode = 1;
            globals.bPrefsNeedSave = true;
        }
        else if ("BBA1189A89CA428DF7CE353DB8D79E" == txtLic.text)
        {
            txtLicValid.text = "HR mode2 activated";
            globals.iHrMode = 2;
            globals.bPrefsNeedSave = true;
        }
        else if ("BBA1189A89CA428DF7CE353DB8D79D" == txtLic.text)
        {
            txtLicValid.text = "HR mode disactivated";
            globals.iHrMode = 0;
            globals.bPrefsNeedSave = true;
        }
        else
        {
            // A default DateTime from LicenceValidate means the key was rejected; any other value
            // is turned into a display date by LicenceValidUntilDate.
            globals.dtLicenceValid = globals.LicenceValidate(txtLic.text);
            if (default(System.DateTime) == globals.dtLicenceValid)
            {
                txtLicValid.text = parser.Txt("_INVALID_LICENSE_KEY");
                Debug.Log("Settings:LicValidate: Expired license");
            }
            else
            {
                System.DateTime dtDate = globals.LicenceValidUntilDate(globals.dtLicenceValid);
                // Built from the date parts without zero padding, so the fifth day of the third
                // month shows as 5.3. followed by the year.
                sTime = dtDate.Day.ToString() + "." + dtDate.Month.ToString() + "." + dtDate.Year.ToString();
                txtLicValid.text = parser.Txt("_LICENSE_VALID_UNTIL") + sTime;
                Debug.Log("Settings:LicValidate: Valid license");
            }
        }
    }

    /// <summary>
    /// Reads the static int field SDK_INT of android.os.Build$VERSION through JNI, which is the
    /// device's Android API level; these JNI calls need an Android player to run.
    /// </summary>
    public int GetSDKLevel()
    {
        var clazz = AndroidJNI.FindClass("android.os.Build$VERSION");
        var fieldID = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
        int sdkLevel = AndroidJNI.GetStaticIntField(clazz, fieldID);

        return sdkLevel;
    }

    bool h265CapableDevice()
    {
        return false;
    }

    /// <summary>
    /// Selects the custom-interval toggle without firing its own event, then stores the current
    /// state through SettingsChange.
    /// </summary>
    public void TimingOwnClick()
    {
        tglTiming75.SetIsOnWithoutNotify(true);
        SettingsChange();
    }

    /// <summary>
    /// Steps the custom interval up by 5 and wraps: 12 becomes 17, 175 becomes 180, 180 or anything
    /// higher becomes 5, and text that is not an integer becomes 15.
    /// </summary>
    public void TimingOwnRight()
    {
        int iTiming = 0;

        if (int.TryParse(txtTimingOwn.text, out iTiming))
        {
            if (iTiming < 180)
            {
                iTiming += 5;
            }
            else
            {
                iTiming = 5;
            }
        }
        else
        {
            iTiming = 15;
        }

        txtTimingOwn.text = iTiming.ToString();

        // The toggle is set before SettingsChange so that SettingsChange reads the new text as the
        // timing value.
        tglTiming75.SetIsOnWithoutNotify(true);
        SettingsChange();
    }

    /// <summary>
    /// Steps the custom interval down by 5 and wraps: 10 becomes 5, 7 becomes 2, 5 or less becomes
    /// 180, and unparseable text becomes 15.
    /// </summary>
    public void TimingOwnLeft()
    {
        int iTiming = 0;

        if (int.TryParse(txtTimingOwn.text, out iTiming))
        {
            if (iTiming > 5)
            {
                iTiming -= 5;
            }
            else
            {
                iTiming = 180;
            }
        }
        else
        {
            iTiming = 15;
        }

        txtTimingOwn.text = iTiming.ToString();

        tglTiming75.SetIsOnWithoutNotify(true);
        SettingsChange();
    }

    /// <summary>
    /// Moves the background index down within 1 to 24, so 0 or 1 wraps to 24. The custom toggle is
    /// set first because SettingsChange overwrites the index only while a dark-mode toggle is on.
    /// </summary>
    public void bgLeft()
    {
        tglBgCustom.SetIsOnWithoutNotify(true);
        if (globals.iBackGround <= 1)
        {
            globals.iBackGround = 24;
        }
        else
        {
            globals.iBackGround -= 1;
        }

        SettingsChange();
    }

    public void bgRight()
    {
        tglBgCustom.SetIsOnWithoutNotify(true);
        // Only exactly 24 wraps back to 1; for example 23 goes to 24, then 24 goes to 1.
        if (globals.iBackGround == 24)
        {
            globals.iBackGround = 1;
        }
        else
        {
            globals.iBackGround += 1;
        }

        SettingsChange();
    }

    /// <summary>
    /// Clears the shown address and switches to the Email state, recording Settings in
    /// iProgramStateLast.
    /// </summary>
    public void changeEmail()
    {
        txtEmail.text = "";
        globals.iProgramStateLast = (int)globals.programState.Settings;
        globals.iProgramState = (int)globals.programState.Email;
    }

    /// <summary>
    /// Copies globals onto every control. globals.bSaveDisable stays true for the whole fill, so
    /// SettingsChange drops any event raised meanwhile, and it is cleared only after the license
    /// check and the random pool rebuild, together with setting bSettingsLoaded.
    /// </summary>
    public void SettingsLoad()
    {
        globals.bSaveDisable = true;

        Debug.Log("[SettingsLoad] entering, using values: iRandomSettings=" + globals.iRandomSettings + ", iSettingsBodyGroups=" + globals.iSettingsBodyGroups);
        goMeeting.SetActive(true);

        goEncodingVP8.SetActive(false);
        goEncodingH265.SetActive(false);
        goEncodingH264.SetActive(true);

        // Quality panel follows the stored encoding; if iEncoding matches none of the three
        // values, the toggles and the panel keep their previous state.
        if (globals.iEncoding == (int)globals.videoSystem.EnumEncodingH265)
        {
            tglQualityH265.SetIsOnWithoutNotify(true);
            goQuality.SetActive(true);
        }

        if ((int)globals.videoSystem.EnumEncodingH264 == globals.iEncoding)
        {
            tglQualityH264.SetIsOnWithoutNotify(true);
            goQuality.SetActive(false);
        }

        if ((int)globals.videoSystem.EnumEncodingVP8 == globals.iEncoding)
        {
            tglQualityVP8.SetIsOnWithoutNotify(true);
            goQuality.SetActive(true);
        }

        if (false == globals.bMusic)
        {
            tglMusicOff.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglMusicOn.SetIsOnWithoutNotify(true);
        }

        // Background 0 is dark mode off and 13 is dark mode on; any other value is a custom index
        // from bgLeft or bgRight.
        if (0 == globals.iBackGround)
        {
            tglDarkmodeOff.SetIsOnWithoutNotify(true);
        }
        else if (13 == globals.iBackGround)
        {
            tglDarkmodeOn.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglBgCustom.SetIsOnWithoutNotify(true);
            // the custom index lives only in globals: a change raised while a dark-mode toggle is
            // still on from before would store 0 over it
            tglDarkmodeOff.SetIsOnWithoutNotify(false);
            tglDarkmodeOn.SetIsOnWithoutNotify(false);
        }

        // Only the toggle for a matching quality is switched on; an unknown value leaves all three
        // as they were.
        if ((int)globals.videoSystem.EnumQualityHigh == globals.iQuality)
        {
            tglQualityHigh.SetIsOnWithoutNotify(true);
        }

        if ((int)globals.videoSystem.EnumQualityMedium == globals.iQuality)
        {
            tglQualityMedium.SetIsOnWithoutNotify(true);
        }

        if ((int)globals.videoSystem.EnumQualityLow == globals.iQuality)
        {
            tglQualityLow.SetIsOnWithoutNotify(true);
        }

        // Timing

        bool timingOwnValue = true;

        // Each preset toggle is turned on only for its exact value and explicitly off otherwise,
        // so a stale choice from an earlier load cannot remain. timingOwnValue stays true only
        // when no preset and neither 0 nor 99999 matched.
        if (30 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTiming30.SetIsOnWithoutNotify(true);
        }
        else
            tglTiming30.SetIsOnWithoutNotify(false);

        if (45 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTiming45.SetIsOnWithoutNotify(true);
        }
        else
            tglTiming45.SetIsOnWithoutNotify(false);

        if (60 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTiming60.SetIsOnWithoutNotify(true);
        }
        else
            tglTiming60.SetIsOnWithoutNotify(false);

        if (90 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTiming90.SetIsOnWithoutNotify(true);
        }
        else
            tglTiming90.SetIsOnWithoutNotify(false);

        if (120 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTiming120.SetIsOnWithoutNotify(true);
        }
        else
            tglTiming120.SetIsOnWithoutNotify(false);

        if (0 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTimingOff.SetIsOnWithoutNotify(true);
        }
        else
            tglTimingOff.SetIsOnWithoutNotify(false);

        if (99999 == globals.iSettingsTiming)
        {
            timingOwnValue = false;
            tglTimingOwn.SetIsOnWithoutNotify(true);
        }
        else
            tglTimingOwn.SetIsOnWithoutNotify(false);

        // A value outside the presets, for example 25, is shown in txtTimingOwn with the
        // custom-interval toggle on.
        if (timingOwnValue)
        {
            txtTimingOwn.text = globals.iSettingsTiming.ToString();
            tglTiming75.SetIsOnWithoutNotify(true);
        }
        else
            tglTiming75.SetIsOnWithoutNotify(false);

        if (tglTimingOwn.isOn)
            goOwnTimes.SetActive(true);
        else
            goOwnTimes.SetActive(false);

        // iRandomSettings bits: Constants.RANDOM_FAVOURITES, RANDOM_GROUPS, RANDOM_BODY_GROUPS,
        // RANDOM_SITTING and RANDOM_STANDING.
        if ((globals.iRandomSettings & Constants.RANDOM_FAVOURITES) > 0)
            tglRandomFav.SetIsOnWithoutNotify(true);

        // This method only switches the three mode toggles on and never off, unlike sitting and
        // standing below, which are set both ways.
        if ((globals.iRandomSettings & Constants.RANDOM_GROUPS) > 0)
            tglRandomGroups.SetIsOnWithoutNotify(true);

        if ((globals.iRandomSettings & Constants.RANDOM_BODY_GROUPS) > 0)
            tglBodyGroups.SetIsOnWithoutNotify(true);

        if ((globals.iRandomSettings & Constants.RANDOM_SITTING) > 0)
            tglRandomSitting.SetIsOnWithoutNotify(true);
        else
            tglRandomSitting.SetIsOnWithoutNotify(false);
        if ((globals.iRandomSettings & Constants.RANDOM_STANDING) > 0)
            tglRandomStanding.SetIsOnWithoutNotify(true);
        else
            tglRandomStanding.SetIsOnWithoutNotify(false);

        // Days

        if ((globals.iSettingsDayMask & 1) > 0)
            tglTimingDay1.SetIsOnWithoutNotify(true);
        else
            tglTimingDay1.SetIsOnWithoutNotify(false);

        // Bit n-1 of the day mask drives tglTimingDayn; for example, a mask of 65 turns on Day1
        // and Day7 only.
        if ((globals.iSettingsDayMask & 2) > 0)
            tglTimingDay2.SetIsOnWithoutNotify(true);
        else
            tglTimingDay2.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsDayMask & 4) > 0)
            tglTimingDay3.SetIsOnWithoutNotify(true);
        else
            tglTimingDay3.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsDayMask & 8) > 0)
            tglTimingDay4.SetIsOnWithoutNotify(true);
        else
            tglTimingDay4.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsDayMask & 16) > 0)
            tglTimingDay5.SetIsOnWithoutNotify(true);
        else
            tglTimingDay5.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsDayMask & 32) > 0)
            tglTimingDay6.SetIsOnWithoutNotify(true);
        else
            tglTimingDay6.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsDayMask & 64) > 0)
            tglTimingDay7.SetIsOnWithoutNotify(true);
        else
            tglTimingDay7.SetIsOnWithoutNotify(false);

        // Body Groups

        if ((globals.iSettingsBodyGroups & 1) > 0)
            tglBodySit.SetIsOnWithoutNotify(true);
        else
            tglBodySit.SetIsOnWithoutNotify(false);

        // Bits 1 and 2 restore sit and stand; the nine group bits below also call their clicktest2
        // method, but only when the bit is set.
        if ((globals.iSettingsBodyGroups & 2) > 0)
            tglBodyStand.SetIsOnWithoutNotify(true);
        else
            tglBodyStand.SetIsOnWithoutNotify(false);

        // Bit 4 is body group 1; the matching clicktest2 method runs only for set bits, so a
        // cleared bit calls nothing.
        if ((globals.iSettingsBodyGroups & 4) > 0)
        {
            tglBodyGroup1.SetIsOnWithoutNotify(true);
            clicktest2.clickNiskahartiaseutu();
        }
        else
            tglBodyGroup1.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 8) > 0)
        {
            tglBodyGroup2.SetIsOnWithoutNotify(true);
            clicktest2.clickYlavartalo();
        }
        else
            tglBodyGroup2.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 16) > 0)
        {
            tglBodyGroup3.SetIsOnWithoutNotify(true);
            clicktest2.clickKyynarvarret();
        }
        else
            tglBodyGroup3.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 32) > 0)
        {
            tglBodyGroup4.SetIsOnWithoutNotify(true);
            clicktest2.clickKeskivartalo();
        }
        else
            tglBodyGroup4.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 64) > 0)
        {
            tglBodyGroup5.SetIsOnWithoutNotify(true);
            clicktest2.clickLantio();
        }
        else
            tglBodyGroup5.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 128) > 0)
        {
            tglBodyGroup6.SetIsOnWithoutNotify(true);
            clicktest2.clickJalat();
        }
        else
            tglBodyGroup6.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 256) > 0)
        {
            tglBodyGroup7.SetIsOnWithoutNotify(true);
            clicktest2.clickSilmat();
        }
        else
            tglBodyGroup7.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 512) > 0)
        {
            tglBodyGroup8.SetIsOnWithoutNotify(true);
            clicktest2.clickAanenhuolto();
        }
        else
            tglBodyGroup8.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsBodyGroups & 1024) > 0)
        {
            tglBodyGroup9.SetIsOnWithoutNotify(true);
            clicktest2.clickMindfulness();
        }
        else
            tglBodyGroup9.SetIsOnWithoutNotify(false);

        // Random Groups

        if ((globals.iSettingsRandomGroups & 1) > 0)
            tglRandomGroup1.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup1.SetIsOnWithoutNotify(false);

        // Bit 1 shifted left by n-1 drives random group n; for example, 32768 is group 16 and 3 is
        // groups 1 and 2.
        if ((globals.iSettingsRandomGroups & 2) > 0)
            tglRandomGroup2.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup2.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 4) > 0)
            tglRandomGroup3.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup3.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 8) > 0)
            tglRandomGroup4.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup4.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 16) > 0)
            tglRandomGroup5.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup5.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 32) > 0)
            tglRandomGroup6.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup6.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 64) > 0)
            tglRandomGroup7.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup7.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 128) > 0)
            tglRandomGroup8.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup8.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 256) > 0)
            tglRandomGroup9.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup9.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 512) > 0)
            tglRandomGroup10.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup10.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 1024) > 0)
            tglRandomGroup11.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup11.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 2048) > 0)
            tglRandomGroup12.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup12.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 4096) > 0)
            tglRandomGroup13.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup13.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 8192) > 0)
            tglRandomGroup14.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup14.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 16384) > 0)
            tglRandomGroup15.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup15.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsRandomGroups & 32768) > 0)
            tglRandomGroup16.SetIsOnWithoutNotify(true);
        else
            tglRandomGroup16.SetIsOnWithoutNotify(false);

        // Timing own

        if ((globals.iSettingsTimingOwn & 1) > 0)
            tglTimingOwn1.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn1.SetIsOnWithoutNotify(false);

        // Same bit layout as the day mask: bit n-1 enables fixed time n.
        if ((globals.iSettingsTimingOwn & 2) > 0)
            tglTimingOwn2.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn2.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsTimingOwn & 4) > 0)
            tglTimingOwn3.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn3.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsTimingOwn & 8) > 0)
            tglTimingOwn4.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn4.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsTimingOwn & 16) > 0)
            tglTimingOwn5.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn5.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsTimingOwn & 32) > 0)
            tglTimingOwn6.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn6.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsTimingOwn & 64) > 0)
            tglTimingOwn7.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn7.SetIsOnWithoutNotify(false);

        if ((globals.iSettingsTimingOwn & 128) > 0)
            tglTimingOwn8.SetIsOnWithoutNotify(true);
        else
            tglTimingOwn8.SetIsOnWithoutNotify(false);

        // Stored time strings are restored as they are, with no validation on load.
        txtTimingOwn1.text = globals.sSettingsOwnTime1;
        txtTimingOwn2.text = globals.sSettingsOwnTime2;
        txtTimingOwn3.text = globals.sSettingsOwnTime3;
        txtTimingOwn4.text = globals.sSettingsOwnTime4;
        txtTimingOwn5.text = globals.sSettingsOwnTime5;
        txtTimingOwn6.text = globals.sSettingsOwnTime6;
        txtTimingOwn7.text = globals.sSettingsOwnTime7;
        txtTimingOwn8.text = globals.sSettingsOwnTime8;

        txtTimingBegin.text = globals.sSettingsTimingBegin;
        txtTimingEnd.text = globals.sSettingsTimingEnd;

        txtLic.text = globals.sSettingsLicCode;

        txtEmail.text = globals.sEmail;

        // The email panel is shown only when a non-empty address is stored.
        if ("" != txtEmail.text)
        {
            goEmail.SetActive(true);
        }
        else
        {
            goEmail.SetActive(false);
        }

        // Each sound toggle matches one exact value; a stored value outside 0 to 4 leaves all five
        // off.
        if (0 == globals.iNotificationSound)
        {
            tglNotificationMute.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglNotificationMute.SetIsOnWithoutNotify(false);
        }

        if (1 == globals.iNotificationSound)
        {
            tglNotificationDefault.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglNotificationDefault.SetIsOnWithoutNotify(false);
        }

        if (2 == globals.iNotificationSound)
        {
            tglNotificationWaves.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglNotificationWaves.SetIsOnWithoutNotify(false);
        }

        if (3 == globals.iNotificationSound)
        {
            tglNotificationBirds.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglNotificationBirds.SetIsOnWithoutNotify(false);
        }

        if (4 == globals.iNotificationSound)
        {
            tglNotificationWhistle.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglNotificationWhistle.SetIsOnWithoutNotify(false);
        }

        // 0 turns on the Meeting On toggle and any other value turns on Off, the reverse of what
        // SettingsChange writes for each toggle.
        if (0 == globals.iMeeting)
        {
            tglMeetingOn.SetIsOnWithoutNotify(true);
        }
        else
        {
            tglMeetingOff.SetIsOnWithoutNotify(true);
        }

        // The license is checked against the code just loaded into txtLic, and the random pool is
        // rebuilt from the restored settings before saving is allowed again.
        LicValidate();
        globals.initRandomPool();

        globals.bSaveDisable = false;
        globals.bSettingsLoaded = true;
    }

    // Triggers when user changed some setting
    public void SettingsChange()
    {
        // Don't do anything if not settings tab
        if ((int)globals.programState.Settings != globals.iProgramState)
            return;

        // SettingsLoad sets this flag while it fills the controls, so a change event raised in
        // that window returns here without writing half-loaded values into globals.
        if (globals.bSaveDisable)
        {
            return;
        }

        if (tglMusicOn.isOn)
        {
            globals.bMusic = true;
        }
        else
        {
            globals.bMusic = false;
        }

        // With the custom background toggle on, neither line runs and the index set by bgLeft or
        // bgRight is kept.
        if (tglDarkmodeOn.isOn)
            globals.iBackGround = 13;
        if (tglDarkmodeOff.isOn)
            globals.iBackGround = 0;

        // Unlike SettingsLoad, here the quality panel is hidden for H265 when globals.bFullMsi is
        // true.
        if (tglQualityH265.isOn)
        {
            globals.iEncoding = (int)globals.videoSystem.EnumEncodingH265;
            if (globals.bFullMsi)
            {
                goQuality.SetActive(false);
            }
            else
            {
                goQuality.SetActive(true);
            }
        }

        if (tglQualityH264.isOn)
        {
            globals.iEncoding = (int)globals.videoSystem.EnumEncodingH264;
            goQuality.SetActive(false);
        }

        if (tglQualityVP8.isOn)
        {
            globals.iEncoding = (int)globals.videoSystem.EnumEncodingVP8;
            goQuality.SetActive(true);
        }

        if (tglQualityHigh.isOn)
        {
            globals.iQuality = (int)globals.videoSystem.EnumQualityHigh;
        }

        if (tglQualityMedium.isOn)
        {
            globals.iQuality = (int)globals.videoSystem.EnumQualityMedium;
        }

        if (tglQualityLow.isOn)
        {
            globals.iQuality = (int)globals.videoSystem.EnumQualityLow;
        }

        // Timing
        if (tglTimingOwn.isOn)
            goOwnTimes.SetActive(true);
        else
            goOwnTimes.SetActive(false);

        // The time range only matters while some timing is active, so its panel is hidden when
        // timing is off.
        if (tglTimingOff.isOn)
            goTimeScope.SetActive(false);
        else
            goTimeScope.SetActive(true);

        // The checks run in order and later ones win, so if several toggles were on at once, the
        // fixed-times marker 99999 takes precedence.
        if (tglTiming30.isOn)
            globals.iSettingsTiming = 30;
        if (tglTiming45.isOn)
            globals.iSettingsTiming = 45;
        if (tglTiming60.isOn)
            globals.iSettingsTiming = 60;
        // Typed text is stored as parsed with no range check, so "200" stores 200, while
        // non-numeric text stores 15.
        if (tglTiming75.isOn)
        {
            int iTmp = 0;
            if (!int.TryParse(txtTimingOwn.text, out iTmp))
            {
                iTmp = 15;
            }
            globals.iSettingsTiming = iTmp;
        }

        
        if (tglTiming90.isOn)
            globals.iSettingsTiming = 90;
        if (tglTiming120.isOn)
            globals.iSettingsTiming = 120;
        if (tglTimingOff.isOn)
            globals.iSettingsTiming = 0;
        if (tglTimingOwn.isOn)
            globals.iSettingsTiming = 99999;

        // Favourites, groups and body-groups each replace the whole value; with none of them on the
        // stored mode stays. Sitting and Standing are then added on top, e.g. groups + Sitting = 2 +
        // Sitting, so their old bits are cleared first.
        globals.iRandomSettings &= ~(Constants.RANDOM_SITTING | Constants.RANDOM_STANDING);
        // If more than one mode toggle is on, the last assignment wins: body groups over groups
        // over favourites.
        if (tglRandomFav.isOn)
            globals.iRandomSettings = Constants.RANDOM_FAVOURITES;

        if (tglRandomGroups.isOn)
            globals.iRandomSettings = Constants.RANDOM_GROUPS;

        if (tglBodyGroups.isOn)
            globals.iRandomSettings = Constants.RANDOM_BODY_GROUPS;

        if (tglRandomSitting.isOn)
            globals.iRandomSettings += Constants.RANDOM_SITTING;
            
        if (tglRandomStanding.isOn)
            globals.iRandomSettings += Constants.RANDOM_STANDING;

        // Rebuilt from zero on each change; for example, Day1 and Day3 on give 1 + 4 = 5.
        globals.iSettingsDayMask = 0;
        if (tglTimingDay1.isOn)
            globals.iSettingsDayMask += 1;
        if (tglTimingDay2.isOn)
            globals.iSettingsDayMask += 2;
        if (tglTimingDay3.isOn)
            globals.iSettingsDayMask += 4;
        if (tglTimingDay4.isOn)
            globals.iSettingsDayMask += 8;
        if (tglTimingDay5.isOn)
            globals.iSettingsDayMask += 16;
        if (tglTimingDay6.isOn)
            globals.iSettingsDayMask += 32;
        if (tglTimingDay7.isOn)
            globals.iSettingsDayMask += 64;

        // The old mask is kept so that any change in body groups resets globals.iRandomPos to 0.
        int iBodyGroupsOld = globals.iSettingsBodyGroups;
        globals.iSettingsBodyGroups = 0;
        if (tglBodySit.isOn)
            globals.iSettingsBodyGroups += 1;
        if (tglBodyStand.isOn)
            globals.iSettingsBodyGroups += 2;
        if (tglBodyGroup1.isOn)
            globals.iSettingsBodyGroups += 4;
        if (tglBodyGroup2.isOn)
            globals.iSettingsBodyGroups += 8;
        if (tglBodyGroup3.isOn)
            globals.iSettingsBodyGroups += 16;
        if (tglBodyGroup4.isOn)
            globals.iSettingsBodyGroups += 32;
        if (tglBodyGroup5.isOn)
            globals.iSettingsBodyGroups += 64;
        if (tglBodyGroup6.isOn)
            globals.iSettingsBodyGroups += 128;
        if (tglBodyGroup7.isOn)
            globals.iSettingsBodyGroups += 256;
        if (tglBodyGroup8.isOn)
            globals.iSettingsBodyGroups += 512;
        if (tglBodyGroup9.isOn)
            globals.iSettingsBodyGroups += 1024;

        if (iBodyGroupsOld != globals.iSettingsBodyGroups) globals.iRandomPos = 0;

        // Same reset rule for the random groups: a changed mask sets iRandomPos back to 0.
        int iSettingsRandomGroupsOld = globals.iSettingsRandomGroups;
        globals.iSettingsRandomGroups = 0;
        if (tglRandomGroup1.isOn)
            globals.iSettingsRandomGroups += 1;
        if (tglRandomGroup2.isOn)
            globals.iSettingsRandomGroups += 2;
        if (tglRandomGroup3.isOn)
            globals.iSettingsRandomGroups += 4;
        if (tglRandomGroup4.isOn)
            globals.iSettingsRandomGroups += 8;
        if (tglRandomGroup5.isOn)
            globals.iSettingsRandomGroups += 16;
        if (tglRandomGroup6.isOn)
            globals.iSettingsRandomGroups += 32;
        if (tglRandomGroup7.isOn)
            globals.iSettingsRandomGroups += 64;
        if (tglRandomGroup8.isOn)
            globals.iSettingsRandomGroups += 128;
        if (tglRandomGroup9.isOn)
            globals.iSettingsRandomGroups += 256;
        if (tglRandomGroup10.isOn)
            globals.iSettingsRandomGroups += 512;
        if (tglRandomGroup11.isOn)
            globals.iSettingsRandomGroups += 1024;
        if (tglRandomGroup12.isOn)
            globals.iSettingsRandomGroups += 2048;
        if (tglRandomGroup13.isOn)
            globals.iSettingsRandomGroups += 4096;
        if (tglRandomGroup14.isOn)
            globals.iSettingsRandomGroups += 8192;
        if (tglRandomGroup15.isOn)
            globals.iSettingsRandomGroups += 16384;
        if (tglRandomGroup16.isOn)
            globals.iSettingsRandomGroups += 32768;

        if (iSettingsRandomGroupsOld != globals.iSettingsRandomGroups) globals.iRandomPos = 0;

        // Own-time enable mask is rebuilt from zero just like the day mask.
        globals.iSettingsTimingOwn = 0;
        if (tglTimingOwn1.isOn)
            globals.iSettingsTimingOwn += 1;
        if (tglTimingOwn2.isOn)
            globals.iSettingsTimingOwn += 2;
        if (tglTimingOwn3.isOn)
            globals.iSettingsTimingOwn += 4;
        if (tglTimingOwn4.isOn)
            globals.iSettingsTimingOwn += 8;
        if (tglTimingOwn5.isOn)
            globals.iSettingsTimingOwn += 16;
        if (tglTimingOwn6.isOn)
            globals.iSettingsTimingOwn += 32;
        if (tglTimingOwn7.isOn)
            globals.iSettingsTimingOwn += 64;
        if (tglTimingOwn8.isOn)
            globals.iSettingsTimingOwn += 128;

        // A rejected time leaves the previously stored value in globals, while the field keeps
        // showing the rejected text until the next SettingsLoad.
        if (objValidator.TimeValidate(txtTimingOwn1.text))
        {
            globals.sSettingsOwnTime1 = txtTimingOwn1.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn2.text))
        {
            globals.sSettingsOwnTime2= txtTimingOwn2.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn3.text))
        {
            globals.sSettingsOwnTime3 = txtTimingOwn3.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn4.text))
        {
            globals.sSettingsOwnTime4 = txtTimingOwn4.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn5.text))
        {
            globals.sSettingsOwnTime5 = txtTimingOwn5.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn6.text))
        {
            globals.sSettingsOwnTime6 = txtTimingOwn6.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn7.text))
        {
            globals.sSettingsOwnTime7 = txtTimingOwn7.text;
        }
        if (objValidator.TimeValidate(txtTimingOwn8.text))
        {
            globals.sSettingsOwnTime8 = txtTimingOwn8.text;
        }

        if (objValidator.TimeValidate(txtTimingBegin.text))
        {
            globals.sSettingsTimingBegin = txtTimingBegin.text;
        }
        if (objValidator.TimeValidate(txtTimingEnd.text))
        {
            globals.sSettingsTimingEnd = txtTimingEnd.text;
        }

        // Later checks win, so whistle takes precedence if several sound toggles are on.
        if (tglNotificationMute.isOn)
            globals.iNotificationSound = 0;
        if (tglNotificationDefault.isOn)
            globals.iNotificationSound = 1;
        if (tglNotificationWaves.isOn)
            globals.iNotificationSound = 2;
        if (tglNotificationBirds.isOn)
            globals.iNotificationSound = 3;
        if (tglNotificationWhistle.isOn)
            globals.iNotificationSound = 4;

        // Meeting On stores 0 and Off stores 1, matching what SettingsLoad expects.
        if (tglMeetingOn.isOn)
            globals.iMeeting = 0;
        if (tglMeetingOff.isOn)
            globals.iMeeting = 1;

        // The license is rechecked so edits to txtLic show at once, the random pool is rebuilt
        // from the new settings, iRandomize is bumped once per accepted change, and the save flag
        // is set last.
        LicValidate();
        globals.initRandomPool();
        globals.iRandomize++;

        globals.bSettingsNeedSave = true;
    }

    /// <summary>
    /// Records the language currently in globals; Update calls this only when the two differ, so it
    /// runs once per change.
    /// </summary>
    public void ShowLanguage()
    {
        iVisibleLanguage = globals.iSettingsLanguage;
    }

    /// <summary>
    /// Stores the language and then routes to Settings when globals.bLicOk is true, refreshing the
    /// license field, or to Email otherwise. A save is requested unless iFirstTime is 1.
    /// </summary>
    public void SelectLanguage(int iLanguage)
    {
        globals.iSettingsLanguage = iLanguage;

        if (globals.bLicOk)
        {
            txtLic.text = globals.sSettingsLicCode;
            globals.iProgramState = (int)globals.programState.Settings;
        }
        else
        {
            globals.iProgramState = (int)globals.programState.Email;
        }

        if (1 != globals.iFirstTime)
        {
            globals.bSettingsNeedSave = true;
        }
    }

    //Event trigger on end edit if not same as before
    public void SelectLanguage2(int iLanguage)
    {
        // Ignored during SettingsLoad so that filling the language control does not count as a
        // user edit.
        if (globals.bSaveDisable)
        {
            return;
        }

        // When the language really changes while H265 encoding is selected, downloaded media files
        // are removed before the new language is stored.
        if (globals.iSettingsLanguage != iLanguage)
        {
            if (globals.iEncoding == (int)globals.videoSystem.EnumEncodingH265)
            {
                globals.RemoveDownloadedMediaFiles();
            }
        }

        globals.iSettingsLanguage = iLanguage;

        globals.bSettingsNeedSave = true;
    }

    public void LicFieldDisable()
    {
    }

    /// <summary>
    /// Shows the notification sound panel and labels the screen with "V." followed by
    /// Application.version.
    /// </summary>
    void Start()
    {
        goNotificationSound.SetActive(true);

        labVersion.text = "V." + Application.version;
    }

    /// <summary>
    /// Runs every time the settings object becomes active, so values changed elsewhere in globals
    /// appear each time the screen opens.
    /// </summary>
    void OnEnable()
    {
        SettingsLoad();
    }

    // Update is called once per frame
    void Update()
    {
        // The license message comes from parser.Txt, so a language change reruns LicValidate to
        // rebuild it in the new language.
        if (iSettingsLanguagePrev != globals.iSettingsLanguage)
        {
            LicValidate();
            iSettingsLanguagePrev = globals.iSettingsLanguage;
        }

        if (iVisibleLanguage != globals.iSettingsLanguage)
            ShowLanguage();

        // Any change of globals.bDbLoad, in either direction, reloads every control from globals.
        if (globals.bDbLoad != bDbLoad)
        {
            SettingsLoad();
            bDbLoad = globals.bDbLoad;
        }

        // Don't allow Random Favourite if not 3 favourites
        if (globals.iFavCount >= 3)
        {
            // With three or more favourites, the favourites random mode can be chosen and its
            // tooltip is hidden.
            tglRandomFav.interactable = true;
            tglRandomFavTooltip.SetActive(false);
        }
        else
        {
            // With fewer than three, the toggle is locked and switched off without an event;
            // globals.iRandomSettings is not changed until the next SettingsChange.
            tglRandomFav.interactable = false;
            tglRandomFav.SetIsOnWithoutNotify(false);
            tglRandomFavTooltip.SetActive(true);
        }

        // Once any random mode is on, switching the group off is disabled so that one mode always
        // stays selected; nothing here sets it back to true.
        if (tab3.allowSwitchOff)
        {
            if (tglRandomGroups.isOn || tglRandomFav.isOn || tglBodyGroups.isOn)
            {
                tab3.allowSwitchOff = false;
            }
        }
    }

    /// <summary>
    /// Coroutine that starts the API call with the address trimmed and lowercased, then polls the
    /// task each frame with WaitUntil instead of blocking the main thread. A faulted or cancelled
    /// task shows its base error message, and any reply other than exactly "rc:1" is shown as it is
    /// in the error label.
    /// </summary>
    private System.Collections.IEnumerator DeleteAccountTask(string sEmail)
    {
        string apiResult = "";
        string sEmailClean = sEmail.Trim().ToLower();
        var apiTask = apiClient.DeleteAccountAsync(sEmailClean);
        yield return new WaitUntil(() => apiTask.IsCompleted);

        if (apiTask.IsFaulted || apiTask.IsCanceled)
        {
            // A cancelled task carries no Exception, so "Unknown error" is shown in that case.
            string errText = apiTask.Exception?.GetBaseException().Message ?? "Unknown error";
            Debug.LogError(errText);
            txtDeleteAccountError.text = errText;
            yield break;
        }

        apiResult = apiTask.Result;
        Debug.Log(apiResult);
        // On success the dialog closes, the account is flagged as deleted for the prefs save, and
        // the program state moves to LoadDbDone.
        if ("rc:1" == apiResult)
        {
            goDeleteAccount.SetActive(false);
            goDeleteAccount.SetActive(false);
            globals.iAccountDeleted = 1;
            globals.bPrefsNeedSave = true;
            globals.iProgramState = (int)globals.programState.LoadDbDone;
        }
        else
        {
            txtDeleteAccountError.text = apiResult;
        }
    }

    /// <summary>
    /// Deletes the account for the address shown on screen; the coroutine belongs to this
    /// component, so it stops if the settings object is disabled before the reply arrives.
    /// </summary>
    public void DeleteAccount()
    {
        StartCoroutine(DeleteAccountTask(txtEmail.text.Trim()
        ));
    }

    //////////// Delete Account ///////////

    // When pressing "Delete account" button
    public void DeleteAccountAsk()
    {
        // Clears any error left over from an earlier attempt before showing the confirmation
        // dialog.
        txtDeleteAccountError.text = "";
        Debug.Log("DeleteAccountAsk click");
        goDeleteAccount.SetActive(true);
    }

    public void DeleteAccountCancel()
    {
        // Closes the confirmation dialog without calling the API.
        Debug.Log("DeleteAccountCancel click");
        goDeleteAccount.SetActive(false);
    }
}
