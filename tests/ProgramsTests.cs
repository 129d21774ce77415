/*
 * Drives the programs screen through the running app. Start launches it over a data folder and
 * waits for the database and the early media check. Select switches screens the way the menu does,
 * and Tiles reads back the visible exercise tiles. The download tests either use the configured
 * server or point globals.sServerUrl at SlowMedia, whose one-second delay per file keeps a fetch
 * open long enough for a screen change to land mid-download. Each test starts from a folder from
 * AppRun.NewDir, so any media found on disk was put there by that test.
 */
using System.Net;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the programs screen (J9), downloading a whole group (J12), media housekeeping (J13)
public class ProgramsTests
{
    /// <summary>
    /// Prefix under the root for every element of the programs screen; Tiles and all click paths
    /// are built on it.
    /// </summary>
    const string S = "Canvas/lrPrograms/";
    /// <summary>
    /// Shared by the static helpers, so it holds the root of whichever start ran last; a test that
    /// starts again replaces it.
    /// </summary>
    static GameObject root;

    // the app started over dir, its database loaded and the stale-media check (3 s) done
    internal static GameObject Start(string dir, bool bServer)
    {
        root = AppRun.Start(dir, bServer);
        // Waiting until Time.time passes 3.5 gives the 3 s media check half a second of slack
        // before any test looks at files or tiles.
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0 && Time.time > 3.5f, 300));
        // Only a server start waits for the connection manager to report the service, so later
        // downloads do not race its first contact.
        if (bServer) Assert.True(EngineLoop.RunUntil(() => ServiceConnectionManager.Instance.IsServiceAvailable, 30));
        // Fixed after the load, so every test compares tile labels and messages in the same
        // language.
        globals.iSettingsLanguage = 2;
        return root;
    }

    // behind the licence: a screen selected as the menu's tab does
    internal static void Select(globals.eMainState e)
    {
        // Uses the state's integer value, the same entry the menu's tabs call, then runs the
        // engine so the screen has switched before anything is asserted.
        root.transform.Find("Canvas").GetComponent<MenuHandler>().select((int)e);
        EngineLoop.Run(1);
    }

    /// <summary>
    /// The same server data folder that SlowMedia answers from and that the copy-in tests read.
    /// </summary>
    internal static string ServerFile(string name) => Path.Combine(AppRun.Checkout(), "stubs", "Server", "data", name);

    /// <summary>
    /// Only active children carrying an exIcon count, so hidden tiles never shift the indexes the
    /// tests use.
    /// </summary>
    internal static Transform[] Tiles() => root.transform.Find(S + "Scroll/Content").Cast<Transform>()
        .Where(t => t.gameObject.activeSelf && t.GetComponent<exIcon>()).ToArray();

    // the stand-in media, each answered after a second, so a download is still open when the user leaves
    static string SlowMedia()
    {
        // The listener binds to the url AppRun.Closed returns; HttpListener requires the trailing
        // slash added to the prefix.
        string url = AppRun.Closed();
        var l = new HttpListener();
        l.Prefixes.Add(url + "/");
        l.Start();
        // The accept loop runs on the thread pool, so this method returns the url at once while
        // requests keep being served.
        Task.Run(async () =>
        {
            while (true)
            {
                var c = await l.GetContextAsync();
                // Each request gets its own task, so one delayed answer does not hold back the
                // next accept.
                _ = Task.Run(() =>
                {
                    // This one-second delay is what leaves a download open while the test switches
                    // screens.
                    Thread.Sleep(1000);
                    // Only the file name of the request path is looked up under media; a missing
                    // file answers 404 with no body.
                    string f = ServerFile("media/" + Path.GetFileName(c.Request.Url.AbsolutePath));
                    c.Response.StatusCode = File.Exists(f) ? 200 : 404;
                    // When the client has already gone, the write or close throws
                    // HttpListenerException; it is swallowed so the request task does not fault.
                    try { if (File.Exists(f)) c.Response.OutputStream.Write(File.ReadAllBytes(f)); c.Response.Close(); } catch (HttpListenerException) { }
                });
            }
        });
        return url;
    }

    /// <summary>
    /// Throws if the child is absent, so a misspelt name fails the test rather than reading as
    /// hidden.
    /// </summary>
    static bool On(Transform t, string child) => t.Find(child).gameObject.activeSelf;
    /// <summary>
    /// Any text HostConsole.Do returns fails the assertion, so a click on a missing path cannot
    /// pass silently.
    /// </summary>
    static void Click(string path) => Assert.Equal("", HostConsole.Do("click " + path));

    [Fact]
    public void GroupShowsReleasedExercisesInSlotOrderThenTheDownloadTile()
    {
        Start(AppRun.NewDir(), true);
        Select(globals.eMainState.ePrograms);
        Click(S + "goGroups/tglGroup6");

        // Tiles come back in child order after the group toggle's click, and the assertion below
        // takes that as slot order.
        var tiles = Tiles();
        Assert.Equal(new[] { 601, 602, 1999 }, tiles.Select(t => t.GetComponent<exIcon>().ExNumber));   // 603 not released
        Assert.Equal(parser.Txt("EXU_602"), tiles[1].Find("labName").GetComponent<TextMeshProUGUI>().text);
        Assert.Null(tiles[0].Find("ExImage").GetComponent<Image>().sprite);   // no picture shipped
        Assert.Equal("exGuideImage_Sit_Stand", tiles[1].Find("Instructions/imgTarget").GetComponent<Image>().sprite.name);
        Assert.False(tiles[0].Find("tglIcon").GetComponent<Toggle>().isOn);
        // With an empty folder the first tile still needs its media, so goDownload shows; the
        // server is up, so goOfflineShade stays off.
        Assert.True(On(tiles[0], "goDownload"));
        Assert.False(On(tiles[0], "goOfflineShade"));
        // The trailing download tile carries no favourite star.
        Assert.False(On(tiles[2], "tglIcon"));
    }

    [Fact]
    public void StarAddsAndRemovesFavouritesUpToFifty()
    {
        Start(AppRun.NewDir(), false);
        Select(globals.eMainState.ePrograms);
        // Tile(Clone)[1] is the second tile of the group shown first; starring it leaves 102 as
        // the only entry in the first iFavCount slots.
        Click(S + "Scroll/Content/Tile(Clone)[1]/tglIcon");
        Assert.Equal(new[] { 102 }, globals.iFavourites.Take(globals.iFavCount));

        Click(S + "tglTabFavourites");
        var tile = Assert.Single(Tiles());
        Assert.Equal(102, tile.GetComponent<exIcon>().ExNumber);
        Click(S + "Scroll/Content/Tile(Clone)/tglIcon");
        Assert.Equal(0, globals.iFavCount);
        // The tile reference is kept from before the unstar; with no server and no media on disk
        // it shows the offline shade.
        Assert.True(On(tile, "goOfflineShade"));

        Click(S + "tglTabGroups");
        // Fills all fifty slots with 9000 to 9049 directly, so the next star hits the cap: the
        // count stays 50, the toggle returns to off and the message box shows _FAVOURITES_MAX.
        Enumerable.Range(9000, 50).ToArray().CopyTo(globals.iFavourites, 0);
        globals.iFavCount = 50;
        Click(S + "Scroll/Content/Tile(Clone)[0]/tglIcon");
        Assert.Equal(50, globals.iFavCount);
        Assert.False(Tiles()[0].Find("tglIcon").GetComponent<Toggle>().isOn);
        Assert.Equal(parser.Txt("_FAVOURITES_MAX"), root.transform.Find("Canvas/MsgBox/goMsgBox/txtMessage").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void OfflineOnlyDownloadedExercisesAreUnshadedAndPlay()
    {
        string dir = AppRun.NewDir();
        Start(dir, false);
        // A downloaded exercise is its number plus .mp4 in the data folder, so this copy makes 102
        // count as downloaded with no server running.
        File.Copy(ServerFile("media/ex102.mp4"), dir + "/102.mp4");
        Assert.Equal(2, root.transform.Find("App").GetComponent<downloader>().doDownload("102"));   // found, not fetched again
        Select(globals.eMainState.ePrograms);

        var tiles = Tiles();
        Assert.True(On(tiles[0], "goOfflineShade"));
        Assert.False(On(tiles[1], "goOfflineShade"));
        // A shaded tile's click leaves the state on programs; only the downloaded 102 opens the
        // player and becomes iCurrentVideo.
        tiles[0].GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.5f);
        Assert.Equal((int)globals.eMainState.ePrograms, globals.iProgramState);
        tiles[1].GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.5f);
        Assert.Equal((int)globals.eMainState.ePlayer, globals.iProgramState);
        Assert.Equal(102, globals.iCurrentVideo);
    }

    [Fact]
    public void DownloadTileFetchesTheGroupInTurnAndLeavingCancels()
    {
        string dir = AppRun.NewDir();
        Start(dir, true);
        Select(globals.eMainState.ePrograms);
        Click(S + "goGroups/tglGroup2");
        var txt = root.transform.Find(S + "txtPercentage").GetComponent<Text>();

        // With group 2 showing, index 3 is the download tile after its three exercises 201 to 203.
        Tiles()[3].GetComponent<Button>().onClick.Invoke();
        Assert.True(globals.bDownloadAll);
        // The percentage text must appear while the run is going, before bDownloadAll clears at
        // its end.
        Assert.True(EngineLoop.RunUntil(() => txt.text.EndsWith("%"), 5));
        Assert.True(EngineLoop.RunUntil(() => !globals.bDownloadAll, 30));
        Assert.All(new[] { 201, 202, 203 }, i => Assert.True(File.Exists($"{dir}/{i}.mp4")));
        // Once all three files exist, no tile of the group still shows the download mark.
        Assert.All(Tiles(), t => Assert.False(On(t, "goDownload")));

        Click(S + "goGroups/tglGroup3");
        Tiles()[3].GetComponent<Button>().onClick.Invoke();
        // Leaving for timing mid-run must end the run; five more seconds later, at least one of
        // 301 to 303 was never written.
        Select(globals.eMainState.eTiming);
        Assert.True(EngineLoop.RunUntil(() => !globals.bDownloadAll, 10));
        EngineLoop.Run(5);
        Assert.True(new[] { 301, 302, 303 }.Count(i => File.Exists($"{dir}/{i}.mp4")) < 3);
    }

    [Fact]
    public void LeavingDuringADownloadFetchesItNoMore()
    {
        string dir = AppRun.NewDir();
        Start(dir, true);
        Select(globals.eMainState.ePrograms);
        Click(S + "goGroups/tglGroup3");
        // The url is swapped after start, so only the group download below goes through the
        // delayed listener.
        globals.sServerUrl = SlowMedia();
        Tiles()[3].GetComponent<Button>().onClick.Invoke();
        // Half a second in, the first file's answer is still about half a second away when the
        // screen changes.
        EngineLoop.Run(0.5f);
        Select(globals.eMainState.eTiming);
        EngineLoop.Run(5);
        // 301 would arrive within the five seconds if its fetch outlived the screen change, so its
        // absence shows the open request was dropped.
        Assert.False(File.Exists(dir + "/301.mp4"));
    }

    [Fact]
    public void AGroupAddedDuringADownloadAllIsFetchedToo()
    {
        string dir = AppRun.NewDir();
        Start(dir, true);
        Select(globals.eMainState.ePrograms);
        Click(S + "goGroups/tglGroup2");
        Tiles()[3].GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.5f);
        Click(S + "goGroups/tglGroup3");
        // DownloadGroup is called on the running DownloadAll while group 3 shows, joining the run
        // already under way; by the time that run ends it must cover all six files.
        root.transform.Find("App").GetComponent<DownloadAll>().DownloadGroup();
        Assert.True(EngineLoop.RunUntil(() => !globals.bDownloadAll, 30));
        Assert.All(new[] { 201, 202, 203, 301, 302, 303 }, i => Assert.True(File.Exists($"{dir}/{i}.mp4")));
    }

    [Fact]
    public void ChangedMediaVersionWipesMediaAtStartAndTheEndPictureFetchWaitsForALicence()
    {
        string dir = AppRun.NewDir();
        // The reset and data path come before Start, so the version preference and the old media
        // are in place when start-up compares versions.
        EngineLoop.Reset();
        Application.persistentDataPath = dir;
        PlayerPrefs.SetString("media_version", "030000");   // media of an older set on disk
        File.Copy(ServerFile("media/ex101.mp4"), dir + "/101.mp4");

        Start(dir, true);
        // The stored 030000 differs from the app's version, so start-up removed 101.mp4 before
        // this first assertion.
        Assert.False(File.Exists(dir + "/101.mp4"));
        EngineLoop.Run(0.5f);
        // After the wipe the stored version is set to the app's own, 040300 here.
        Assert.Equal("040300", PlayerPrefs.GetString("media_version"));
        // the server has a picture for any customer, but without a licence the check never asks
        EngineLoop.Run(80);
        Assert.False(File.Exists(dir + "/img_end.jpg"));

        // the same version keeps them
        Application.Quit();
        // Quit and a second start over the same folder: the versions now match, so the newly
        // copied 102.mp4 survives.
        File.Copy(ServerFile("media/ex102.mp4"), dir + "/102.mp4");
        Start(dir, true);
        EngineLoop.Run(5);
        Assert.True(File.Exists(dir + "/102.mp4"));
    }
}
