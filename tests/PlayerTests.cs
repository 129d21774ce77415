/*
 * Plays exercises on the player screen after starting the app the way ProgramsTests does and
 * selecting the programs screen. Play clicks one of group 1's tiles, Vp and Player reach the
 * vplayer component and its VideoPlayer, and each test steps EngineLoop until the awaited state
 * shows. Views reads the viewing log from user2.db so a test can check which videos were counted.
 * root is static and replaced by every Open.
 */
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// the player (J10), several in a row (J11), the customer end picture (J13)
public class PlayerTests
{
    const string P = "Canvas/lrPlayer/";
    static GameObject root;

    static void Open(string dir, bool bServer = true)
    {
        // bServer is passed on to ProgramsTests.Start; the server-error test opens with false.
        root = ProgramsTests.Start(dir, bServer);
        ProgramsTests.Select(globals.eMainState.ePrograms);
    }

    static T Get<T>(string path) => root.transform.Find(path).GetComponent<T>();
    static void Click(string path) => Get<Button>(path).onClick.Invoke();
    // a tile of group 1: 101, 102, 103, 104
    static void Play(int i) => ProgramsTests.Tiles()[i].GetComponent<Button>().onClick.Invoke();
    static vplayer Vp => Get<vplayer>("Canvas/Player");
    static VideoPlayer Player => Vp.player;

    // the views logged, as the uploader sends them
    static int[] Views(string dir)
    {
        var db = new GameObject().AddComponent<SimpleSQLManager>();
        db.databaseFile = dir + "/user2.db";
        // Only rows with status 1 are read, ordered by rowid, so the first element is the first
        // view logged.
        int[] v = db.QueryGeneric("SELECT video FROM tbl_views WHERE status = 1 ORDER BY rowid").rows.Select(r => (int)r["video"]).ToArray();
        db.Close();
        return v;
    }

    [Fact]
    public void PlaysAMissingVideoFromTheServerToTheEndScreen()
    {
        string dir = AppRun.NewDir();
        // The end image is copied in before start so the customer end picture has a file to show.
        File.Copy(ProgramsTests.ServerFile("img_end.jpg"), dir + "/img_end.jpg");
        Open(dir);
        globals.iGoal = globals.Goal.GOAL_DAY;
        // A day goal of 2 with the single view below makes the end screen show 50%.
        globals.iGoalDay = 2;
        Play(0);
        Assert.Equal((int)globals.eMainState.ePlayer, globals.iProgramState);
        Vp.tglSubtitles.isOn = true;

        // Waiting for the first subtitle line also waits out the download, since 101.mp4 is not in
        // the directory beforehand.
        Assert.True(EngineLoop.RunUntil(() => Vp.txtSrt.text != "", 10));
        Assert.True(File.Exists(dir + "/101.mp4"));
        Assert.Equal("Sit up straight with your feet on the floor.", Vp.txtSrt.text);
        Assert.InRange(Player.time, 1, 1.1);
        // By the first subtitle, one view of 101 has been logged.
        Assert.Equal(new[] { 101 }, Views(dir));

        Assert.True(EngineLoop.RunUntil(() => Vp.imgEndButtons.activeInHierarchy, 10));
        // Two more seconds let the end text appear after the end buttons show.
        EngineLoop.Run(2);
        var ends = Enumerable.Range(1, 23).Select(i => parser.Txt("_ENDTEXT_MOVEMENT_" + i));
        Assert.Contains(Vp.txtFade.text, ends);
        Assert.Equal("50%", Vp.objGoalProgress.labGoalPercentage.text);
        var pic = Get<CustomEndImage>(P + "imgEndButtons/EndImage");
        Assert.NotNull(pic.img.sprite);
        Assert.True(pic.goImgEnd.activeInHierarchy);
        Assert.False(pic.goSelectProgram.activeSelf);
    }

    [Fact]
    public void PauseSeekReplayAndBack()
    {
        Open(AppRun.NewDir());
        Play(1);
        Assert.True(EngineLoop.RunUntil(() => globals.bVideoPrepared && Player.isPlaying, 10));
        EngineLoop.Run(0.6f);   // past the start, where each frame plays
        Vp.btnPause.onClick.Invoke();
        double t = Player.time;
        EngineLoop.Run(1);
        // While paused, the player's time stays exactly where it stopped.
        Assert.Equal(t, Player.time);
        Vp.btnPlay.onClick.Invoke();
        EngineLoop.Run(0.5f);
        Assert.True(Player.time > t);

        Vp.bar2.value = 0.8f;
        // Setting the seek bar to 0.8 jumps to 80% of the frames, cut down to a whole frame.
        Assert.Equal((long)(Player.frameCount * 0.8f), Player.frame);
        Assert.True(EngineLoop.RunUntil(() => Vp.imgEndButtons.activeInHierarchy, 2));
        Click(P + "imgEndButtons/btnReplay");
        Assert.True(EngineLoop.RunUntil(() => Player.isPlaying, 5));
        Assert.InRange(Player.time, 0, 0.5);
        // Replay restarts the same video from near its start.
        Assert.Equal(102, globals.iSelectedVideo);
        Vp.btnStop.onClick.Invoke();
        EngineLoop.Run(0.5f);
        Assert.Equal((int)globals.eMainState.ePrograms, globals.iProgramState);
    }

    [Fact]
    public void MuteAndSubtitlesKeptForTheNextVideoAndAfterARestart()
    {
        string dir = AppRun.NewDir();
        Open(dir);
        Play(0);
        EngineLoop.Run(1);
        Vp.tglMute.isOn = true;
        Vp.tglSubtitles.isOn = true;
        EngineLoop.Run(0.5f);
        // With both toggles on iPgmState holds 3, and the same value comes back after the restart
        // below, so it is saved with the settings.
        Assert.Equal(3, globals.iPgmState);
        Application.Quit();

        Open(dir);
        Play(1);
        EngineLoop.Run(1);
        Assert.True(Vp.tglMute.isOn);
        Assert.True(Vp.tglSubtitles.isOn);
        Assert.Equal(3, globals.iPgmState);
    }

    [Fact]
    public void ServerErrorShowsTheNetworkErrorInTheErrorPanel()
    {
        Open(AppRun.NewDir(), false);
        globals.iSelectedVideo = 101;
        // Called directly with iSelectedVideo set, skipping the tile's own service check.
        Vp.exPlayClick();   // as a tile does when the service answers
        Assert.True(EngineLoop.RunUntil(() => Vp.goError.activeInHierarchy, 10));
        Assert.StartsWith("Network Error:", Get<downloader>("App").txtNetworkError.text);
        // The downloader's error text is moved under the player's error panel, so it shows there.
        Assert.Same(Vp.goError.transform, Get<downloader>("App").txtNetworkError.transform.parent);
        Click(P + "goError/btnBack");
        EngineLoop.Run(0.5f);
        Assert.Equal((int)globals.eMainState.ePrograms, globals.iProgramState);
    }

    [Fact]
    public void ChosenCountPlaysInARowFromTheRandomPool()
    {
        string dir = AppRun.NewDir();
        Open(dir);
        ProgramsTests.Select(globals.eMainState.eTiming);
        Get<Toggle>("Canvas/lrTiming/ExCount/tglExCount3").isOn = true;
        // Turning on the third count toggle sets iPlayCount to 3.
        Assert.Equal(3, globals.iPlayCount);
        Click("Canvas/lrTiming/Carousel/goPlay");
        int iFirst = globals.iCurrentVideo;

        // Up to 60 seconds for all three videos to play through to the end buttons.
        Assert.True(EngineLoop.RunUntil(() => Vp.imgEndButtons.activeInHierarchy, 60));
        int[] views = Views(dir);
        Assert.Equal(3, views.Length);
        Assert.Equal(3, views.Distinct().Count());
        Assert.Equal(iFirst, views[0]);
        // Three distinct views, the first the video chosen at start, all taken from the random
        // pool.
        Assert.All(views, v => Assert.Contains(v, globals.iRandomPool));
    }
}
