/*
 * Switches the app's top-level screens. Each frame it reads globals.iProgramState, and when that
 * differs from the state it last applied, it hides the old state's panel and shows the new state's
 * panel, menu and toggle. Nothing runs until globals.bDbLoad is set. A one-time licence block then
 * picks the first state from first-run status, the stored and packaged licence codes, department
 * settings and command-line flags. UI callbacks such as select and the help methods only write
 * globals, and Update applies the panel changes on the next frame. A coroutine started in Start
 * quits the app when a countdown kept in globals runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuHandler : MonoBehaviour
{
    public GameObject MenuMain;
    public GameObject MenuPlayer;
    public GameObject MenuPlayerBig;
    public GameObject MenuPlayerP;

    public GameObject lrPrograms;
    public GameObject lrTiming;
    public GameObject lrStatistics;
    public GameObject lrSettings;
    public GameObject lrHelp;
    public GameObject lrPlayer;
    public GameObject lrLanguage;
    public GameObject lrRegister;
    public GameObject lrBuy;
    public GameObject goExiting;
    public GameObject goAccountDeleted;

    public Toggle tglPrograms;
    public Toggle tglTiming;
    public Toggle tglStatistics;
    public Toggle tglSettings;
    public Toggle tglHelp;

    public GameObject goTermsExpired;
    public terms Terms;
    register Register;
    public register RegisterD;
    public register RegisterP;

    bool bMenuPlayerVisible;

    /// <summary>
    /// Last state whose panels were applied. Update switches panels only when globals.iProgramState
    /// differs from this. The start value of 999 makes the first comparison differ unless the state
    /// is also 999.
    /// </summary>
    private int iPrevState = 999;
    /// <summary>
    /// Stays true until the one-time licence and start-state block in Update has run; both exits of
    /// that block clear it.
    /// </summary>
    bool bLocalInit = true;

    /// <summary>
    /// Registered once the first scene has loaded, so the quit hook is in place even if this component
    /// never starts.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void RunOnStart()
    {
        Application.wantsToQuit += WantsToQuit;
    }

    /// <summary>
    /// Sets the exiting state and returns true, so a quit request is never held back here.
    /// </summary>
    static bool WantsToQuit()
    {
        globals.iProgramState = (int)globals.eMainState.eExiting;
        return true;
    }

    string sPkgLic = "";

    public TextMeshProUGUI txtAccountDeleted;
    public iap Iap;
    private int bDbLoad;

    /// <summary>
    /// Update clears bWantsToQuit every frame after checking it, so a request is acted on at most
    /// once. bProgramsWantsToQuit is cleared whenever a dialog exists and reports a false status.
    /// </summary>
    private static bool bWantsToQuit = false;
    private static bool bProgramsWantsToQuit = false;

    private dialog cachedDialog = null;

    /// <summary>
    /// Looks for the dialog in order: the cached reference, then dialog.Instance, then any loaded
    /// dialog from Resources.FindObjectsOfTypeAll, which also finds inactive objects. The first hit
    /// is cached. A destroyed Unity object compares equal to null, so a lost cache falls through to
    /// the later lookups. Returns null when no dialog exists, and callers check for that.
    /// </summary>
    dialog GetDialog()
    {
        // Return the direct reference if it has not been lost.
        if (cachedDialog != null)
        {
            return cachedDialog;
        }

        // Check if Instance is available.
        if (dialog.Instance != null)
        {
            cachedDialog = dialog.Instance;
            return cachedDialog;
        }

        // Check Resources.FindObjectsOfTypeAll.
        dialog[] dialogs = Resources.FindObjectsOfTypeAll<dialog>();
        if (dialogs.Length > 0)
        {
            cachedDialog = dialogs[0];
            return cachedDialog;
        }

        // Return null if dialog is unavailable.
        return null;
    }

    /// <summary>
    /// Only writes the state; Update swaps the panels on the next frame.
    /// </summary>
    public void select(int iTab)
{
        globals.iProgramState = iTab;
    }

    /// <summary>
    /// Copies the help toggle into globals.bHelp, which Update reads every frame to show or hide
    /// the help panel.
    /// </summary>
    public void HelpSelect()
    {
        globals.bHelp = tglHelp.isOn;
    }

    /// <summary>
    /// Turns the help toggle off and clears globals.bHelp, so the help panel closes on the next
    /// Update.
    /// </summary>
    public void HelpDeSelect()
    {
        tglHelp.isOn = false;
        globals.bHelp = false;
    }

    /// <summary>
    /// Scans the command-line arguments in order and returns on the first recognised flag. For
    /// example, "-mode_settings -mode_help" gives 2. With no recognised flag it returns 4, the same
    /// value as -mode_timing, but without setting globals.iNotifyCount to 5.
    /// </summary>
    int GetCmdMode()
    {
        string[] cmd = System.Environment.GetCommandLineArgs();

        for (int c = 0; c < cmd.Length; c++)
        {
            if (cmd[c] == "-mode_timing")
            {
                globals.iNotifyCount = 5; return 4;
            }
            if (cmd[c] == "-mode_ex") return 3;
            if (cmd[c] == "-mode_settings") return 2;
            if (cmd[c] == "-mode_statistics") return 5;
            if (cmd[c] == "-mode_help") return 6;
        }
        return 4;
    }

    /// <summary>
    /// Switches to the given state after three seconds; Update then applies it like any other state
    /// change.
    /// </summary>
    public IEnumerator Debugmode(int iMode)
    {        
        yield return new WaitForSeconds(3);
        globals.iProgramState = iMode;
        yield break;
    }

    void OnApplicationQuit()
    {
        // Sets the same exiting state as WantsToQuit when this component receives the quit
        // callback.
        globals.iProgramState = (int)globals.eMainState.eExiting;
    }

    void Start()
    {
        // Both modes fall back to 0 when the key is absent.
        globals.iHrMode = PlayerPrefs.GetInt(
                "mode_hr", 0);
        globals.iDebugMode = PlayerPrefs.GetInt(
                "mode_debug", 0);
        globals.SetLicMode();
        globals.SetDataPath();
        
        // Hides the menus and most panels so nothing shows before Update enters the first state.
        // lrStatistics and lrPrograms are hidden later, in Update's one-time block.
        MenuMain.SetActive(false);
        MenuPlayer.SetActive(false);
        MenuPlayerBig.SetActive(false);
        MenuPlayerP.SetActive(false);

        lrTiming.SetActive(false);
        lrSettings.SetActive(false);
        lrHelp.SetActive(false);
        lrPlayer.SetActive(false);
        lrRegister.SetActive(false);

        lrLanguage.SetActive(false);
        lrBuy.SetActive(false);

        // The app quits 720 seconds later unless globals.currCountdownValue is raised in the
        // meantime.
        StartCoroutine (this.StartExitCounter (720));
    }

    /// <summary>
    /// Counts globals.currCountdownValue down by one each second and quits at zero. Because the
    /// value lives in globals, other code can raise it to postpone the quit. A start value of 0 or
    /// less skips the loop and quits at once.
    /// </summary>
    public IEnumerator StartExitCounter
        (float countdownValue = 720f) 
    {
        globals.currCountdownValue = countdownValue;
        while (globals.currCountdownValue > 0)
        {
            yield return new WaitForSeconds(1);
            globals.currCountdownValue--;
        }
        Application.Quit();
    }

    void Update()
    {
        if (0 == globals.bDbLoad) return;

        // Guarded by a global flag rather than a field, so it runs once even if this component is
        // recreated.
        if (!globals.bInitReady)
        {
            globals.initRandomPool();
            globals.SetNames();
            globals.bInitReady = true;
        }

        // A pending quit request becomes the exiting state only when a dialog exists and its
        // status is false.
        if (bWantsToQuit)
        {
            dialog d = GetDialog();
            if (d!=null && !d.Status())
            {
                globals.iProgramState = (int)globals.eMainState.eExiting;
                bProgramsWantsToQuit = true;
            }
        }

        dialog prgDialog = GetDialog();
        if (prgDialog != null && !prgDialog.Status())
        {
            bProgramsWantsToQuit = false;
        }

        bWantsToQuit = false;

        // A stored account-deleted flag wins every frame: it shows the notice and returns before
        // the licence block and the state switch can run.
        if (1 == PlayerPrefs.GetInt("AccountDeleted", 0))
        {
            globals.iProgramState = (int)globals.eMainState.eAccountDeleted;
            txtAccountDeleted.text 
                = parser.Txt("_ACCOUNT_DELETED_CLEAN");
            goAccountDeleted.SetActive(true);
            return;
        }

        Register = RegisterD;

        // An empty licence code counts as a first run.
        if ("" == globals.sSettingsLicCode)
        {
            if(1 != globals.iFirstTime)
                globals.iFirstTime = 1; 
        }

        if (bLocalInit)
        {
            lrStatistics.SetActive(false);
            lrPrograms.SetActive(false);

            if (1 == globals.iFirstTime)
            {
                globals.sSettingsLicCode = "";
                // also reloads the globals read from them, so no later save writes them back
                dbUser.Instance.ClearPlayerPrefs();
            }

            // A non-empty packaged licence switches to standalone mode with no activation e-mail
            // and no personal licensing.
            sPkgLic = globals.GetPkgLic();  //pkg.lic 
            if ("" != sPkgLic)
            {
                globals.bActivationEmail = false;
                globals.bStandalone = true;
                globals.bPersonalLicencing = false;
            }

            // Expiry time of the stored code; the app counts as licensed only while the current
            // time is before it.
            System.DateTime lvc
                = globals.LicenceValidate(globals.sSettingsLicCode);
            // With no stored licence type, a standalone install is marked "company" and records
            // the current EULA revision. Otherwise, a stored code outside a first run is refreshed
            // through Register.
            if ("" == PlayerPrefs.GetString("lictype"))
            {
                if (globals.bStandalone)
                {
                    PlayerPrefs.SetString("lictype", "company");
                    PlayerPrefs.SetInt("EulaRev", globals.iEulaRev);
                    PlayerPrefs.Save();
                }
                else if ("" != globals.sSettingsLicCode
                    && 1 != globals.iFirstTime)
                {
                    Register.UpdateLicense(globals.sSettingsLicCode);
                }
            }
            else if ("company" == PlayerPrefs.GetString("lictype"))
            {
                // A stored company type turns off personal licensing even without a packaged
                // licence.
                globals.bPersonalLicencing = false;
            }

            if (globals.bStandalone)
            {
                // The packaged code replaces the stored one only if it expires later. For example,
                // if the stored code expires in one month and the packaged code in a year, the
                // packaged code is taken, settings are flagged to save and load, and lvc moves to
                // the later date.
                System.DateTime pkgdue = globals.LicenceValidate(sPkgLic);
                if (pkgdue > lvc)
                {
                    globals.sSettingsLicCode = sPkgLic;
                    globals.bSettingsNeedSave = true;
                    globals.bSettingsNeedLoad = true;
                    lvc = pkgdue;
                }
            }

            if (System.DateTime.Now < lvc)
            {
                // This file only ever sets this flag to true; it never clears it.
                globals.bLicOk = true;
            }

            if (1 == globals.iFirstTime)
            {
                // A first run goes to state 0 whatever the licence result.
                globals.iProgramState = 0;
            }
            else if (globals.bLicOk)
            {
                // An unset key reads as "---", and an empty stored value is saved as "-". Both
                // mean no departments, so the checks below are skipped.
                string dept = PlayerPrefs.GetString("Departments", "---");
                if (dept == "")
                {
                    dept = "-";
                    PlayerPrefs.SetString("Departments", dept);
                    PlayerPrefs.Save();
                }

                if ("---" != dept && "-" != dept)
                {
                    // With departments configured, a changed department list or no chosen
                    // department sends the app to state 1 and makes both register instances load
                    // players. Both checks can fire and repeat the same calls.
                    if (PlayerPrefs.GetString("DepartmentsPrev", "-")
                        != PlayerPrefs.GetString("Departments", "-")
                        )
                    {
                        globals.bInitDepartments = false;
                        globals.iProgramState = 1;
                        RegisterD.StateChange(
                                (int)globals.regState.ePlayerLoad);
                        RegisterP.StateChange(
                                (int)globals.regState.ePlayerLoad);
                    }
                    if (globals.sDepartment == "" || 
                            globals.sDepartment == "-")
                    { 
                        globals.bInitDepartments = false;
                        globals.iProgramState = 1;
                        RegisterD.StateChange(
                                (int)globals.regState.ePlayerLoad);
                        RegisterP.StateChange(
                                (int)globals.regState.ePlayerLoad);
                    }
                }

                // Unless a department check chose state 1, the command line picks the start state,
                // with timing as the default.
                if (globals.iProgramState != 1)
                {
                    globals.iProgramState = GetCmdMode();
                }
            }
            else
            {
                // Unlicensed without personal licensing: both register instances show the
                // no-licence state, and the register panel is opened directly. The return skips
                // the menus and state switch for this frame, and clearing bLocalInit first keeps
                // the block from running again.
                if (!globals.bPersonalLicencing)
                {
                    RegisterD.StateChange(
                            (int)globals.regState.eStandaloneLicenseNone);
                    RegisterP.StateChange(
                            (int)globals.regState.eStandaloneLicenseNone);
                    globals.iProgramState = 1;
                    lrRegister.SetActive(true);
                    bLocalInit = false;
                    return;
                }
                else if ("" != globals.sSettingsLicCode)
                {
                    // With personal licensing and a stored code, only a licence refresh is
                    // requested; the state is left unchanged.
                    Register.UpdateLicense(globals.sSettingsLicCode);
                }
            }

            bLocalInit = false;
        }

        if (bMenuPlayerVisible)
        {
            // On small screens, portrait picks the portrait player menu and landscape-left picks
            // the big one. Other orientations leave both as they are.
            if (globals.bGuiSmallScreen)
            {
                if (globals.Orientation ==
                    DeviceOrientation.Portrait)
                {
                    MenuPlayerP.SetActive(true);
                    MenuPlayerBig.SetActive(false);
                }
                if (globals.Orientation ==
                    DeviceOrientation.LandscapeLeft)
                {
                    MenuPlayerP.SetActive(false);
                    MenuPlayerBig.SetActive(true);
                }
            }
            else
            {
                MenuPlayer.SetActive(true);
            }
        }
        else
        {
            MenuPlayer.SetActive(false);
            MenuPlayerBig.SetActive(false);
            MenuPlayerP.SetActive(false);
        }

        if (globals.bHelp)
        {
            lrHelp.SetActive(true);
        }
        else
        {
            lrHelp.SetActive(false);
        }

        // Panels change only when the state changes, and every change resets the exit timer.
        if (globals.iProgramState == iPrevState) return;
        globals.ExitTimerReset();

        //state exit
        switch (iPrevState)
        {
            case (int)globals.eMainState.eLanguage:
                lrLanguage.SetActive(false);
                break;
            case (int)globals.eMainState.eRegister:
                lrRegister.SetActive(false);
                break;
            case (int)globals.eMainState.eSettings:
                lrSettings.SetActive(false);
                break;
            case (int)globals.eMainState.ePrograms:
                lrPrograms.SetActive(false);
                break;
            case (int)globals.eMainState.eTiming:
                lrTiming.SetActive(false);
                // Leaving timing clears the notification count, including the 5 set by
                // -mode_timing.
                globals.iNotifyCount = 0;
                break;
            case (int)globals.eMainState.eStatistics:
                lrStatistics.SetActive(false);
                break;
            case (int)globals.eMainState.ePlayer:
                lrPlayer.SetActive(false);
                // The player menus disappear on the next frame, when the visibility check above
                // runs with the flag cleared.
                bMenuPlayerVisible = false;
                break;
            case (int)globals.eMainState.eBuy:
                lrBuy.SetActive(false);
                break;
            case (int)globals.eMainState.eExiting:
                goExiting.SetActive(false);
                break;
        }


        // Settings, programs and timing record themselves in iProgramStateLast, which the register
        // case reads; statistics does not record itself.
        switch (globals.iProgramState)
        {
            case (int)globals.eMainState.eLanguage:
                HelpDeSelect();
                lrLanguage.SetActive(true);
                break;
            case (int)globals.eMainState.eRegister:
                HelpDeSelect();
                MenuMain.SetActive(false);
                lrRegister.SetActive(true);

                // Entering register resets its flow unless it is on the EULA step or in a code
                // request. The reset goes to state 0 with activation e-mail on, otherwise to the
                // standalone no-docker state. Coming from settings adds an extra reset to 0 first,
                // so with e-mail off both calls run and the flow ends in no-docker.
                if ((int)globals.regState.eEula 
                        != globals.iRegisterState)
                {
                    if ((int)globals.eMainState.eSettings
                            == globals.iProgramStateLast
                            &&
                            (int)globals.regState.eCodeRequest
                            != globals.iRegisterState
                       )
                    {
                        RegisterD.StateChange(0);
                        RegisterP.StateChange(0);
                    }

                    if (
                            (int)globals.regState.eCodeRequest 
                            != globals.iRegisterState
                       )
                    {

                        if (globals.bActivationEmail)
                        {
                            RegisterD.StateChange(0);
                            RegisterP.StateChange(0);
                        }
                        else
                        {
                            RegisterD.StateChange(
                              (int)globals.regState.eStandaloneNoDocker);
                            RegisterP.StateChange(
                              (int)globals.regState.eStandaloneNoDocker);
                        }
                    }
                }
                break;
            case (int)globals.eMainState.eSettings:
                HelpDeSelect();
                MenuMain.SetActive(true);
                lrSettings.SetActive(true); 
                tglSettings.isOn = true;
                globals.iProgramStateLast
                    = (int)globals.eMainState.eSettings;
                break;
            case (int)globals.eMainState.ePrograms: 
                HelpDeSelect();
                MenuMain.SetActive(true);
                lrPrograms.SetActive(true);
                tglPrograms.isOn = true;
                globals.iProgramStateLast
                    = (int)globals.eMainState.ePrograms;
                break;
            case (int)globals.eMainState.eTiming:  
                HelpDeSelect();
                MenuMain.SetActive(true);
                lrTiming.SetActive(true);
                tglTiming.isOn = true;
                globals.iProgramStateLast
                    = (int)globals.eMainState.eTiming;
                break;
            case (int)globals.eMainState.eStatistics:
                HelpDeSelect();
                MenuMain.SetActive(true);
                lrStatistics.SetActive(true);
                tglStatistics.isOn = true;
                break;
            case (int)globals.eMainState.ePlayer: 
                HelpDeSelect();
                MenuMain.SetActive(false);
                bMenuPlayerVisible = true;
                lrPlayer.SetActive(true);
                break;
            case (int)globals.eMainState.eBuy: 
                // With personal licensing, an external page built from a localised text also
                // opens. The in-app purchase setup and the buy panel follow in either case.
                if (globals.bPersonalLicencing)
                {
                    Application.OpenURL(
                        "https://"+parser.Txt("_URL_CONTINUE"));
                }
                Iap.Initialize();
                HelpDeSelect();
                lrBuy.SetActive(true);
                break;
            case (int)globals.eMainState.eExiting:
                HelpDeSelect();
                MenuMain.SetActive(false);
                goExiting.SetActive(true);
                break;
            case (int)globals.eMainState.eAccountDeleted:
                // Unlike the other states, this one leaves the help toggle as it is.
                MenuMain.SetActive(false);
                goAccountDeleted.SetActive(true);
                break;
        }
        // Recorded last, so the next frame compares against the state just applied.
        iPrevState = globals.iProgramState;

    }
}
