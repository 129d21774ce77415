/*
 * Tests the break reminder screen through a headless app run. Open starts the app in a given data
 * folder, waits for the database and, when the server is used, for the service, then selects the
 * timing screen in language 2. The carousel is rebuilt whenever iRandomize or the language
 * changes, so tests change globals, bump iRandomize and run the loop before reading item labels.
 * Settings reads columns back from tbl_settings to check what the screen stored, and reopening the
 * same folder shows what persisted.
 */
using SimpleSQL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the break reminder screen (J14): carousel, postpone and skip, the launcher's notifications
public class TimingTests
{
    // behind the licence: the database loaded, then the screen selected as the menu's tab does
    static GameObject Open(string dir, bool bServer)
    {
        var root = AppRun.Start(dir, bServer);
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 300));
        // Without the service, the carousel falls back to the offline list of downloaded videos
        // only, as the offline test shows.
        if (bServer) Assert.True(EngineLoop.RunUntil(() => ServiceConnectionManager.Instance.IsServiceAvailable, 30));
        globals.iSettingsLanguage = 2;
        root.transform.Find("Canvas").GetComponent<MenuHandler>().select((int)globals.eMainState.eTiming);
        EngineLoop.Run(1);
        return root;
    }

    static Transform[] Items(GameObject root) =>
        root.transform.Find("Canvas/lrTiming/Carousel/Content").Cast<Transform>().ToArray();
    static string Text(Transform t, string name) => t.Find(name).GetComponent<TextMeshProUGUI>().text;
    static void Click(GameObject root, string path)
    {
        root.transform.Find("Canvas/lrTiming/" + path).GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.5f);
    }
    static long Settings(GameObject root, string col) =>
        Convert.ToInt64(root.transform.Find("Db").GetComponent<SimpleSQLManager>().QueryGeneric("select " + col + " from tbl_settings").rows[0][col]);

    [Fact]
    public void CarouselFromTheStoredPositionPlaysTheSelectedOne()
    {
        var root = Open(AppRun.NewDir(), true);
        var items = Items(root);
        int iEx = globals.iRandomPool[0];
        // The carousel holds at most 30 items, fewer when the pool is smaller.
        Assert.Equal(Math.Min(30, globals.iRandomPoolSize), items.Length);
        Assert.Equal(parser.Txt("EXU_" + iEx), Text(items[0], "labName"));
        long lMs = globals.VideoDurations[iEx];
        // Duration is minutes:seconds from milliseconds, so 95000 ms shows as 1:35.
        Assert.Equal($"{lMs / 60000}:{lMs / 1000 % 60:D2}", Text(items[0], "labDuration"));

        Click(root, "Carousel/goNext");
        // Moving the carousel stores the new position at once.
        Assert.Equal(1, Settings(root, "randompos"));
        // a new language rebuilds the carousel from the stored position, and the labels follow
        globals.iSettingsLanguage = 1;
        EngineLoop.Run(0.5f);
        iEx = globals.iRandomPool[1];
        Assert.Equal(parser.Txt("EXU_" + iEx), Text(Items(root)[0], "labName"));
        // The postpone labels also follow the new language.
        Assert.Equal("60 " + parser.Txt("_SKIP_MIN"), Text(root.transform.Find("Canvas/lrTiming"), "txtPostbone60"));

        Items(root)[0].GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.5f);
        // Clicking an item plays it, switching to the player state with that video.
        Assert.Equal((int)globals.eMainState.ePlayer, globals.iProgramState);
        Assert.Equal(iEx, globals.iCurrentVideo);
    }

    [Fact]
    public void PostponeStoresTheNextViewAndQuitsOpeningClearsItSkipQuits()
    {
        string dir = AppRun.NewDir();
        var root = Open(dir, false);
        Click(root, "Postpone/btnRight");
        Click(root, "Postpone/btnRight");
        long lNow = globals.ToUnixTime(DateTime.Now);
        Click(root, "Postpone/btnDelay");
        Assert.True(EngineLoop.QuitRequested);
        // Two steps right and then delay store nextview about 30 minutes ahead; two seconds of
        // slack cover the time between reading now and the store.
        Assert.InRange(Settings(root, "nextview") - lNow, 30 * 60, 30 * 60 + 2);

        root = Open(dir, false);
        // Opening the screen again in the same folder clears the stored postponement.
        Assert.Equal(0, Settings(root, "nextview"));
        Click(root, "btnSkip");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void FavouritesNeedThreeElseTheRandomPool()
    {
        var root = Open(AppRun.NewDir(), true);
        globals.iRandomSettings = 1;
        new[] { 102, 203, 301 }.CopyTo(globals.iFavourites, 0);
        // Three favourites are present but only two are counted, below the three needed, so the
        // random pool is used.
        globals.iFavCount = 2;
        globals.iRandomPos = globals.iRandomPoolSize;   // a stored position past the pool starts it over
        globals.iRandomize++;   // as a settings change asks for a rebuild
        EngineLoop.Run(0.5f);
        Assert.Equal(Math.Min(30, globals.iRandomPoolSize), Items(root).Length);
        Assert.Equal(parser.Txt("EXU_" + globals.iRandomPool[0]), Text(Items(root)[0], "labName"));

        globals.iFavCount = 3;
        globals.iRandomPos = 1;
        globals.iRandomize++;
        EngineLoop.Run(0.5f);
        // With three counted, the carousel lists only favourites, starting from position 1 and
        // wrapping: 203, 301, 102.
        Assert.Equal(new[] { 203, 301, 102 }.Select(i => parser.Txt("EXU_" + i)), Items(root).Select(t => Text(t, "labName")));
        globals.iRandomPos = 3;   // past the favourites
        globals.iRandomize++;
        EngineLoop.Run(0.5f);
        // Position 3 is past the favourites and starts them over from 102.
        Assert.Equal(new[] { 102, 203, 301 }.Select(i => parser.Txt("EXU_" + i)), Items(root).Select(t => Text(t, "labName")));
    }

    [Fact]
    public void OfflineOnlyDownloadedOnesElseTheIntro()
    {
        string dir = AppRun.NewDir();
        var root = Open(dir, false);
        // Offline with nothing downloaded, the single item is EXU_0 shown in the error label, and
        // play is hidden.
        Assert.Equal(parser.Txt("EXU_0"), Text(Items(root).Single(), "labNameError"));
        Assert.False(root.transform.Find("Canvas/lrTiming/Carousel/goPlay").gameObject.activeSelf);

        int iEx = globals.iRandomPool[3];
        // An empty file named after the video is enough for it to count as downloaded.
        File.WriteAllBytes(Path.Combine(dir, iEx + globals.GetFileExtension()), new byte[0]);
        globals.iRandomize++;
        EngineLoop.Run(0.5f);
        Assert.Equal(parser.Txt("EXU_" + iEx), Text(Items(root).Single(), "labName"));
    }

    [Fact]
    public void AutorunPlaysTheSelectedOneAfterFiveSeconds()
    {
        var root = Open(AppRun.NewDir(), true);
        globals.iModeAutorun = 1;
        // After 4.5 s the screen is still up; one more second passes the five-second autorun
        // delay.
        EngineLoop.Run(4.5f);
        Assert.Equal((int)globals.eMainState.eTiming, globals.iProgramState);
        EngineLoop.Run(1);
        Assert.Equal((int)globals.eMainState.ePlayer, globals.iProgramState);
        Assert.Equal(globals.iRandomPool[0], globals.iCurrentVideo);
    }

    [Fact]
    public void LauncherNotifiesFiveTimesSixtySecondsApart()
    {
        string dir = AppRun.NewDir();
        Directory.CreateDirectory(Path.Combine(dir, "App_Data"));   // the player's data folder; the launcher is beside it
        File.Copy(Path.Combine(AppRun.Checkout(), "stubs", "breaklauncher.exe"), Path.Combine(dir, "breaklauncher.exe"));
        Open(dir, false);
        globals.iNotificationSound = 3;
        globals.iNotifyCount = 5;   // as MenuHandler sets it for -mode_timing
        string log = Path.Combine(dir, "breaklauncher.log");
        string[] Calls(int n)
        {
            // The launcher runs as its own process outside the simulated loop, so its log is
            // polled in real time, up to 100 × 50 ms or five seconds, until it has n lines.
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < n); i++) Thread.Sleep(50);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        // The first notification comes at once, and no other within the first 59 seconds.
        EngineLoop.Run(59, 0.5f);
        Assert.Single(Calls(1));
        EngineLoop.Run(300, 0.5f);
        // Gives the last launcher call real time to write its line before the log is read.
        Thread.Sleep(200);
        var calls = Calls(5);
        Assert.Equal(5, calls.Length);
        // Every call carries the same notify arguments and sound file.
        Assert.All(calls, c => Assert.EndsWith(" -notify 2 birds.wav", c));
    }
}
