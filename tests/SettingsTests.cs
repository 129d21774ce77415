/*
 * Tests the settings screen through a full start over a data folder. Open starts the app, waits
 * for the database, sets the e-mail and language, then selects settings and keeps its settings
 * component in set. Do sends console lines that click toggles or type into fields, and the
 * assertions read the resulting globals and toggles. Persistence tests quit and open the same
 * folder again, so the second Open reads what the first run stored.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings screen (J7) and deleting the account (J8), behind the licence: the screen is
// selected as the menu does once the database has loaded.
public class SettingsTests : System.IDisposable
{
    /// <summary>
    /// Replaced by every Open, so a test that opens twice checks the second start's component.
    /// </summary>
    GameObject root;
    settings set;

    public void Dispose() => EngineLoop.Reset();

    void Open(string dir, bool bServer = false, string sEmail = "")
    {
        root = AppRun.Start(dir, bServer);
        // The half second after the load lets start-up finish before the e-mail and language below
        // are overwritten.
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        EngineLoop.Run(0.5f);
        globals.sEmail = sEmail;   // PlayerPrefs "email", wiped by a start without licence
        globals.iSettingsLanguage = 2;   // chosen on the language screen; a row without one loads as new
        root.transform.Find("Canvas").GetComponent<MenuHandler>().select((int)globals.eMainState.eSettings);
        EngineLoop.Run(0.5f);
        set = root.GetComponentInChildren<settings>();
    }

    static void Do(params string[] lines) { foreach (var l in lines) HostConsole.Do(l); }

    [Fact]
    public void ChangesAreStoredAndLoadTheSameAfterRestart()
    {
        string dir = AppRun.NewDir();
        Open(dir);
        Do("click Canvas/lrSettings/tglTiming45", "click Canvas/lrSettings/tglTimingDay6", "set Canvas/lrSettings/txtTimingBegin 7.30",
            "click Canvas/lrSettings/tglQualityLow", "click Canvas/lrSettings/tglMusicOff", "click Canvas/lrSettings/tglNotificationWhistle",
            "click Canvas/lrSettings/tglMeetingOff", "click Canvas/lrSettings/tglBodyGroup1", "click Canvas/lrSettings/tglRandomGroup16",
            "click Canvas/lrSettings/btnBgRight", "click Canvas/lrSettings/btnBgRight");
        // iSettingsRandomGroups is a bit mask with group n at bit n-1: the default groups 1 to 11
        // give 2047, and clicking group 16 adds bit 15, 32768. The two right clicks on the
        // background end at 2.
        Assert.Equal((45, 63, "7.30", 0, false, 4, 1, 63, 2047 + 32768, 2),
            (globals.iSettingsTiming, globals.iSettingsDayMask, globals.sSettingsTimingBegin, globals.iQuality, globals.bMusic,
             globals.iNotificationSound, globals.iMeeting, globals.iSettingsBodyGroups, globals.iSettingsRandomGroups, globals.iBackGround));
        Application.Quit();

        Open(dir);
        Assert.Equal((45, 63, "7.30", 0, false, 4, 1, 63, 2047 + 32768, 2),
            (globals.iSettingsTiming, globals.iSettingsDayMask, globals.sSettingsTimingBegin, globals.iQuality, globals.bMusic,
             globals.iNotificationSound, globals.iMeeting, globals.iSettingsBodyGroups, globals.iSettingsRandomGroups, globals.iBackGround));
        // After the restart the toggles themselves must match the stored values; background 2
        // shows as tglBgCustom with sprite imgSource2.
        Assert.True(set.tglTiming45.isOn && set.tglTimingDay6.isOn && set.tglQualityLow.isOn && set.tglMusicOff.isOn && set.tglNotificationWhistle.isOn
            && set.tglMeetingOff.isOn && set.tglBodyGroup1.isOn && set.tglRandomGroup16.isOn && set.tglBgCustom.isOn);
        Assert.False(set.tglDarkmodeOff.isOn || set.tglTiming60.isOn || set.tglQualityHigh.isOn);
        Assert.Equal("7.30", set.txtTimingBegin.text);
        Assert.Equal("imgSource2", root.transform.Find("Canvas/Bg").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void OwnTimeIsStoredOnlyWhenValid()
    {
        Open(AppRun.NewDir());
        Do("click Canvas/lrSettings/tglTimingOwn", "set Canvas/lrSettings/txtTimingOwn1 25.00", "set Canvas/lrSettings/txtTimingOwn2 7.15");
        // 25.00 is refused as a time, so sSettingsOwnTime1 keeps 8.50 while the field still shows
        // what was typed; the valid 7.15 is stored, and own timing sets iSettingsTiming to 99999.
        Assert.Equal((99999, "8.50", "7.15"), (globals.iSettingsTiming, globals.sSettingsOwnTime1, globals.sSettingsOwnTime2));
        Assert.Equal("25.00", set.txtTimingOwn1.text);
    }

    [Fact]
    public void CustomIntervalArrowsStayWithin5And180()
    {
        Open(AppRun.NewDir());
        Do("click Canvas/lrSettings/btnTimingOwnRight");   // no number yet: 15
        Assert.Equal(15, globals.iSettingsTiming);
        Do("click Canvas/lrSettings/btnTimingOwnLeft", "click Canvas/lrSettings/btnTimingOwnLeft", "click Canvas/lrSettings/btnTimingOwnLeft");
        // Three left clicks from 15 end at 180 and one right click from 180 gives 5, so the arrows
        // wrap at both ends of 5 to 180.
        Assert.Equal(180, globals.iSettingsTiming);
        Do("click Canvas/lrSettings/btnTimingOwnRight");
        Assert.Equal(5, globals.iSettingsTiming);
        Assert.True(set.tglTiming75.isOn && !set.tglTiming60.isOn);
    }

    [Fact]
    public void GroupChoiceLocksPostureAndKeepsOneGroupOn()
    {
        Open(AppRun.NewDir());
        // default groups 1..11; leave 4 (both postures) and the sitting-only ones (7, 8, 9, 11)
        foreach (int n in new[] { 1, 2, 3, 5, 6, 10 }) Do("click Canvas/lrSettings/tglRandomGroup" + n);
        Assert.True(set.tglRandomSitting.interactable && set.tglRandomStanding.interactable);
        Do("click Canvas/lrSettings/tglRandomGroup4");
        // Dropping group 4, the last one with both postures, leaves only sitting groups, so
        // neither posture toggle can be changed.
        Assert.False(set.tglRandomSitting.interactable || set.tglRandomStanding.interactable);
        foreach (int n in new[] { 7, 8, 9, 11 }) Do("click Canvas/lrSettings/tglRandomGroup" + n);
        // Clicking off the last group is refused: 11 stays on and the mask is bit 10 alone, 1024.
        Assert.True(set.tglRandomGroup11.isOn);
        Assert.Equal(1024, globals.iSettingsRandomGroups);
        Do("click Canvas/lrSettings/tglRandomGroup1", "click Canvas/lrSettings/tglRandomSitting");
        // With group 1 back the posture is free again, and choosing sitting adds RANDOM_SITTING to
        // the mode value 2.
        Assert.Equal(2 + Constants.RANDOM_SITTING, globals.iRandomSettings);
        // the own times keep one on the same way
        Do("click Canvas/lrSettings/tglTimingOwn");
        for (int n = 1; n <= 8; n++) Do("click Canvas/lrSettings/tglTimingOwn" + n);
        // Clicking all eight own times off leaves the last one on: bit 7, 128.
        Assert.Equal(128, globals.iSettingsTimingOwn);
    }

    [Fact]
    public void RandomFavouritesNeedThreeFavourites()
    {
        string dir = AppRun.NewDir();
        Open(dir);
        Do("click Canvas/lrSettings/tglTabRepeat", "click Canvas/lrSettings/tglRandomFav");
        // With fewer than three favourites the toggle cannot be used, and the click does not turn
        // it on.
        Assert.False(set.tglRandomFav.interactable || set.tglRandomFav.isOn);
        globals.iFavCount = 3;
        // The wait runs the loop after iFavCount changes, so the screen can enable the toggle
        // before it is clicked.
        Do("wait 0.1", "click Canvas/lrSettings/tglRandomFav");
        Assert.True(set.tglRandomFav.isOn && !set.tglRandomGroups.isOn);
        // Favourites mode is 1 in iRandomSettings and turns the groups mode off.
        Assert.Equal(1, globals.iRandomSettings);
        Do("click Canvas/lrSettings/tglRandomSitting");
        Application.Quit();

        // started again with fewer than three favourites no mode is on; other changes keep the bits
        Open(dir);
        Assert.False(set.tglRandomFav.isOn || set.tglRandomGroups.isOn || set.tglBodyGroups.isOn);
        Do("click Canvas/lrSettings/tglTimingDay6", "click Canvas/lrSettings/tglTimingDay6");
        // Toggling a day twice makes settings save again, and the stored 1 plus RANDOM_SITTING is
        // kept even though no mode toggle shows on.
        Assert.Equal(1 + Constants.RANDOM_SITTING, globals.iRandomSettings);
    }

    [Fact]
    public void BodyFigureClickChoosesTheBodyGroup()
    {
        Open(AppRun.NewDir());
        Do("click Canvas/lrSettings/tglTabRepeat", "click Canvas/lrSettings/tglBodyGroups");
        Assert.True(root.transform.Find("Body/goBody/bodypart_hartiat_red").gameObject.activeSelf);   // loaded: 59 has upper body
        Do("point Body/goBody/bodypart_jalat_grey");
        Assert.True(set.tglBodyGroup6.isOn && root.transform.Find("Body/goBody/bodypart_jalat_red").gameObject.activeSelf);
        // Clicking the feet figure turns on body group 6, adding 128 to the loaded 59, and sets
        // the mode to 16.
        Assert.Equal((16, 59 + 128), (globals.iRandomSettings, globals.iSettingsBodyGroups));
    }

    [Fact]
    public void DeletedAccountIsStoredAndLocksTheApp()
    {
        // The e-mail carries a trailing space, which the deletion still accepts.
        Open(AppRun.NewDir(), true, "Bernd@company.example ");
        Do("click Canvas/lrSettings/btnDeleteAccount", "click Canvas/lrSettings/goDeleteAccount/btnDelete");
        Assert.True(EngineLoop.RunUntil(() => globals.iProgramState == (int)globals.eMainState.eAccountDeleted, 15));
        // The deletion is kept as AccountDeleted 1, so later starts stay locked.
        Assert.Equal(1, PlayerPrefs.GetInt("AccountDeleted", 0));
        Assert.True(root.transform.Find("Canvas/goAccountDeleted").gameObject.activeInHierarchy);
    }

    [Fact]
    public void DeleteRefusedOrUnreachableShowsTheAnswer()
    {
        Open(AppRun.NewDir(), true, "nobody@company.example");
        Do("click Canvas/lrSettings/btnDeleteAccount", "click Canvas/lrSettings/goDeleteAccount/btnDelete");
        Assert.True(EngineLoop.RunUntil(() => set.txtDeleteAccountError.text != "", 15));
        // The server refuses an unknown address, and its answer text, starting with rc:0, is shown
        // in the dialog.
        Assert.StartsWith("rc:0", set.txtDeleteAccountError.text);

        // Without a server the request fails: nothing is stored and the dialog stays open with the
        // failure text.
        Open(AppRun.NewDir(), false, "anna@company.example");
        Do("click Canvas/lrSettings/btnDeleteAccount", "click Canvas/lrSettings/goDeleteAccount/btnDelete");
        Assert.True(EngineLoop.RunUntil(() => set.txtDeleteAccountError.text != "", 15));
        Assert.Contains("failed", set.txtDeleteAccountError.text);
        Assert.Equal(0, PlayerPrefs.GetInt("AccountDeleted", 0));
        Assert.True(set.goDeleteAccount.activeSelf);
    }
}
