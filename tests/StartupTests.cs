/*
 * Starts the whole app through AppRun to drive start-up, the licence check and the language
 * choice. Refused builds a 30-character code the check rejects. Stored runs one unlicensed start
 * that saves a code and quits, so the folder is no longer a first launch. Started starts over a
 * folder and forces bLicOk to stand for a passed or failed check. Tests chain them as
 * Started(Stored(Refused(prefix)), bLic) to get a returning user with or without a licence.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Start-up and screens (J1), the licence check (J2) and the language (J3), as the host starts the app.
public class StartupTests
{
    /// <summary>A 30-character code the check refuses: its check digits are not hex.</summary>
    internal static string Refused(string prefix) => prefix.PadRight(25, '0') + "ZZZZZ";

    /// <summary>A data folder whose first run stored <paramref name="code"/>, so later starts are not first launches.</summary>
    internal static string Stored(string code)
    {
        // PadRight never shortens, so a prefix of up to 25 characters gives 30 characters here,
        // and a longer one gives more.
        string dir = AppRun.NewDir();
        // The first start over the new folder; the code, the state and the save flag set after it
        // are written during the 0.5 s run, before the quit.
        Started(dir, false);
        globals.sSettingsLicCode = code;
        globals.iProgramState = (int)globals.eMainState.eRegister;
        globals.bSettingsNeedSave = true;
        EngineLoop.Run(0.5f);
        Application.Quit();
        return dir;
    }

    /// <summary>A start and its start-up frames; bLic: behind the licence, with the state a passed check sets.</summary>
    internal static GameObject Started(string dir, bool bLic, bool bServer = false)
    {
        var root = AppRun.Start(dir, bServer);
        // Set straight after start, before the start-up frames run, so those frames already see
        // the outcome of the check.
        globals.bLicOk = bLic;
        // The result of RunUntil is not asserted here, so a slow load goes on to the frames
        // regardless.
        EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5);
        EngineLoop.Run(0.2f);
        return root;
    }

    /// <summary>
    /// activeInHierarchy counts a view only when all of its parents are active too.
    /// </summary>
    internal static bool Showing(GameObject root, string path) => root.transform.Find(path).gameObject.activeInHierarchy;

    [Fact]
    public void LicensedStartOpensTimingThenOnePanelATabAccountDeletedLocksAndIdleQuitsThroughExiting()
    {
        var root = Started(Stored(Refused("J1")), true);
        var menu = root.transform.Find("Canvas").GetComponent<MenuHandler>();
        // A licensed returning start lands on timing, with its tab toggled on.
        Assert.Equal((int)globals.eMainState.eTiming, globals.iProgramState);
        Assert.True(menu.lrTiming.activeSelf && menu.tglTiming.isOn);

        menu.select((int)globals.eMainState.ePrograms);
        EngineLoop.Frame();
        Assert.True(menu.lrPrograms.activeSelf && menu.tglPrograms.isOn);
        Assert.False(menu.lrTiming.activeSelf || menu.tglTiming.isOn);

        globals.iAccountDeleted = 1;   // stored as a deletion the API confirmed
        // Saving the flag makes the next select see the deletion and go to eAccountDeleted instead
        // of settings.
        globals.bPrefsNeedSave = true;
        menu.select((int)globals.eMainState.eSettings);
        EngineLoop.Run(0.2f);
        Assert.Equal((int)globals.eMainState.eAccountDeleted, globals.iProgramState);
        Assert.Equal(parser.Txt("_ACCOUNT_DELETED_CLEAN"), menu.txtAccountDeleted.text);
        Assert.True(menu.goAccountDeleted.activeSelf);
        Assert.False(menu.lrSettings.activeSelf);

        // Idling 700 leaves the quit unrequested and 30 more requests it, passing through the
        // eExiting state.
        EngineLoop.Run(700, 1);
        Assert.False(EngineLoop.QuitRequested);
        EngineLoop.Run(30, 1);
        Assert.True(EngineLoop.QuitRequested);
        Assert.Equal((int)globals.eMainState.eExiting, globals.iProgramState);
    }

    [Fact]
    public void RegisterLicenceFieldRefusesAWrongKeyAndStoresNothing()
    {
        string code = Refused("J2");
        string dir = Stored(code);
        // With lictype company and no licence, register shows the no-licence view, where the key
        // field is.
        PlayerPrefs.SetString("lictype", "company");
        var root = Started(dir, false);
        const string view = "Canvas/lrRegister/RegisterD/goNoLicense";
        Assert.True(Showing(root, view));
        // The key is checked as it is set; a refused one leaves dtLicenceValid at its default and
        // the stored code in place.
        HostConsole.Do("set " + view + "/txtLicKey " + Refused("WRONG"));
        Assert.Equal(default(DateTime), globals.dtLicenceValid);
        Assert.Equal(code, globals.sSettingsLicCode);
        Assert.False(globals.bLicOk);
        Assert.True(Showing(root, view));
    }

    [Fact]
    public void SettingsLicenceFieldRefusesAWrongKeyAndKeepsModeCodesOverARestart()
    {
        string code = Refused("J2");
        string dir = Stored(code);
        var root = Started(dir, true);
        root.transform.Find("Canvas").GetComponent<MenuHandler>().select((int)globals.eMainState.eSettings);
        EngineLoop.Frame();
        HostConsole.Do("set Canvas/lrSettings/txtLic " + Refused("WRONG"));
        Assert.Equal(parser.Txt("_INVALID_LICENSE_KEY"), root.GetComponentInChildren<settings>().txtLicValid.text);
        // autorun on, debug on, HR mode 2
        foreach (var m in new[] { "AUT189A89CA428DF7CE353DB8D79C", "DBG189A89CA428DF7CE353DB8D79C", "BBA1189A89CA428DF7CE353DB8D79E" })
            HostConsole.Do("set Canvas/lrSettings/txtLic " + m);
        EngineLoop.Run(0.5f);
        Application.Quit();

        Started(dir, false);
        Assert.Equal((1, 1, 2), (globals.iModeAutorun, globals.iDebugMode, globals.iHrMode));
        Assert.Equal(code, globals.sSettingsLicCode);
    }

    [Fact]
    public void PkgLicIsAStandaloneLicenceThatStillMustPassTheCheck()
    {
        string dir = AppRun.NewDir();
        // A pkg.lic in the data folder makes the install standalone with lictype company, yet its
        // code is not taken as sSettingsLicCode because it fails the check.
        File.WriteAllText(Path.Combine(dir, "pkg.lic"), Refused("PKG"));
        var root = Started(dir, false);
        Assert.True(Showing(root, "Canvas/lrLanguage"));
        Assert.True(globals.bStandalone);
        Assert.Equal("company", PlayerPrefs.GetString("lictype"));
        Assert.False(globals.bLicOk);
        Assert.Equal("", globals.sSettingsLicCode);
        // without activation e-mail, registration is the standalone view
        HostConsole.Do("click Canvas/lrLanguage/btnLanguage2");
        Assert.True(Showing(root, "Canvas/lrRegister/RegisterD/goStandalone"));
    }

    [Fact]
    public void FirstLaunchWipesPreferencesAndTheLanguageChoiceMovesOnAndRelabels()
    {
        string dir = AppRun.NewDir();
        EngineLoop.Reset();
        Application.persistentDataPath = dir;
        // Written before the very first start, to show that the first launch wipes it.
        PlayerPrefs.SetInt("mode_hr", 1);
        var root = Started(dir, false);
        Assert.True(Showing(root, "Canvas/lrLanguage"));
        HostConsole.Do("click Canvas/lrLanguage/btnLanguage1");
        Assert.Equal(1, globals.iSettingsLanguage);
        Assert.True(Showing(root, "Canvas/lrRegister/RegisterD/goEmail"));
        // a later save of the preferences does not bring back what the first launch wiped
        globals.bPrefsNeedSave = true;
        EngineLoop.Run(0.5f);
        Assert.Equal(0, PlayerPrefs.GetInt("mode_hr", -1));

        // licensed: on to settings; its labels and the menu's flag follow each choice
        dir = Stored(Refused("J3"));
        root = Started(dir, true);
        root.transform.Find("Canvas").GetComponent<MenuHandler>().select((int)globals.eMainState.eLanguage);
        EngineLoop.Frame();
        // Each button switches the language and lands on settings; the reminder tab's label and
        // the menu's single flag sprite must follow each choice.
        foreach (var (button, label, flag) in new[] { ("lrLanguage/btnLanguage2", "Reminder", "FlagEn"),
            ("lrSettings/btnLanguage1", "Muistutus", "FlagFi"), ("lrSettings/btnLanguage2", "Reminder", "FlagEn") })
        {
            HostConsole.Do("click Canvas/" + button);
            Assert.Equal((int)globals.eMainState.eSettings, globals.iProgramState);
            Assert.Contains("\"" + label + "\"", HostConsole.Do("show Canvas/lrSettings/tglTabRemind"));
            // Joins every flag sprite name in the menu, so two flags shown at once would fail the
            // comparison.
            Assert.Equal(flag, string.Join(",", Regex.Matches(HostConsole.Do("show Canvas/MenuMain"), @"sprite (Flag\w+)").Select(m => m.Groups[1].Value)));
        }
        EngineLoop.Run(0.5f);
        Application.Quit();
        // After the quit, the last choice, 2, is what a new start reads.
        Started(dir, false);
        Assert.Equal(2, globals.iSettingsLanguage);
    }

    [Fact]
    public void ScreensOpenedBeforeALanguageIsChosenShowTheDefaultLanguage()
    {
        // a first launch: language 0, whose texts are the English ones
        var root = Started(AppRun.NewDir(), true);
        Assert.Equal(0, globals.iSettingsLanguage);
        // Labels are either TMP_Text or legacy UI Text; the first lookup falls through to the
        // second when no TMP_Text is present.
        string Txt(string path) => root.transform.Find("Canvas/" + path).GetComponent<TMPro.TMP_Text>()?.text
            ?? root.transform.Find("Canvas/" + path).GetComponent<UnityEngine.UI.Text>().text;
        // Screens are selected by raw state numbers through the host console, without going
        // through the menu.
        HostConsole.Do("call Canvas MenuHandler.select 4");
        Assert.Equal(parser.Txt("_MENU_TIMING"), Txt("MenuMain/tglTiming/txt"));
        Assert.Equal("60 " + parser.Txt("_SKIP_MIN"), Txt("lrTiming/txtPostbone60"));
        HostConsole.Do("click Canvas/MenuMain/tglHelp");
        // sprite?.name turns a missing sprite into a failed comparison instead of a null error.
        Assert.Equal("help_1_en", root.transform.Find("Canvas/lrHelp/imgHelp1").GetComponent<UnityEngine.UI.Image>().sprite?.name);
        Assert.Equal(parser.Txt("_HELP_1"), Txt("lrHelp/txtHelp1"));
        HostConsole.Do("call Canvas MenuHandler.select 2");
        Assert.Equal(parser.Txt("_CUSTOMISE"), Txt("lrSettings/Info/tglSource/txtSource"));
        HostConsole.Do("call Canvas MenuHandler.select 8");
        Assert.Equal(parser.Txt("_I_HAVE_READ_THE_TERMS_OF_USE_AND_ACCEPT_THEM"), Txt("lrBuy/txtAcceptL"));
        HostConsole.Do("call Canvas MenuHandler.select 1");
        HostConsole.Do("call Canvas/lrRegister/RegisterD register.StateChange 5");   // the department picker
        Assert.Equal(parser.Txt("_SELECT_DEPARTMENT"), Txt("lrRegister/RegisterD/goLoading/txtTopic"));
        // The exiting screen's text must also be in the default language before any choice has
        // been made.
        HostConsole.Do("call Canvas MenuHandler.select 11");
        Assert.Equal(parser.Txt("_SEE_YOU_SOON"), Txt("goExiting/txtEndText"));
    }
}
