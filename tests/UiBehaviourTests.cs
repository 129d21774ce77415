using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The small UI behaviours (J29), each in the scene where its fields point: one case each, grouped by screen.
public class UiBehaviourTests : IDisposable
{
    const string I = "Canvas/lrSettings/Info/";
    static readonly Color black = new Color32(0, 0, 0, 255), white = new Color32(255, 255, 255, 255);
    readonly GameObject root;

    public UiBehaviourTests()
    {
        Application.targetFrameRate = -1;   // framerate sets it as the scene wakes
        root = AppRun.Start(AppRun.NewDir(), true);
        globals.bGuiSmallScreen = true;   // areaScaler finds out as the scene wakes
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        EngineLoop.Run(0.5f);
    }

    public void Dispose()
    {
        Portrait(false);
        EngineLoop.Reset();
    }

    static void Do(string sLine) => HostConsole.Do(sLine);
    GameObject Go(string sPath) => root.transform.Find(sPath).gameObject;
    T Get<T>(string sPath) => root.transform.Find(sPath).GetComponent<T>();
    static void Portrait(bool b)
    {
        Screen.width = b ? 720 : 1280;
        Screen.height = b ? 1280 : 720;
        EngineLoop.Run(0.1f);
    }

    [Fact]
    public void LoadAndCanvas()
    {
        // tuve: analytics and crash reports are off before the scene
        Assert.False(Analytics.initializeOnStartup || Analytics.enabled || Analytics.deviceStatsEnabled || PerformanceReporting.enabled
            || UnityEngine.CrashReportHandler.CrashReportHandler.enableCaptureExceptions);
        Assert.True(Analytics.limitUserTracking);
        // framerate
        Assert.Equal(30, Application.targetFrameRate);
        // areaScaler: no small screen here
        Assert.False(globals.bGuiSmallScreen);
        // gui_language: the desktop choice, not the mobile one
        Assert.True(Go("Canvas/lrLanguage/goDesktop").activeSelf);
        Assert.False(Go("Canvas/lrLanguage/goMobile").activeSelf);
        // fps: the smoothed rate, rounded up
        Assert.Equal(Mathf.Ceil(1 / Get<fps>("Canvas").deltaTime).ToString(), Get<TMP_Text>("Canvas/fpsText").text);
        // BackgroundSwitcher: the month's picture, or the one chosen
        Assert.Equal("imgSource" + DateTime.Now.Month, Get<Image>("Canvas/Bg").sprite.name);
        globals.iBackGround = 15;
        EngineLoop.Frame();
        Assert.Equal("imgSource15", Get<Image>("Canvas/Bg").sprite.name);
        // gui_bg: enlarged for portrait
        Assert.Equal(new Vector3(1, 1, 0), Go("Canvas/Bg").transform.localScale);
        Portrait(true);
        Assert.Equal(new Vector3(3, 3, 0), Go("Canvas/Bg").transform.localScale);
        // UIBlurOverlay: a capture of the screen under its material
        Do("call Canvas UIBlurOverlay.ShowBlurr");
        var blur = Get<UIBlurOverlay>("Canvas");
        Assert.True(blur.bBlurring && blur.blurImage.enabled);
        Assert.Equal(Screen.width, blur.blurImage.texture.width);
        Assert.Same(blur.blurMaterial, blur.blurImage.material);
        var first = blur.blurImage.texture;
        Do("call Canvas UIBlurOverlay.ShowBlurr");   // shown again: the earlier capture is released
        Assert.False(first);
        Assert.True(blur.blurImage.texture);
        // LoadOnActivate: settings are loaded again when its object wakes
        globals.bSettingsNeedLoad = false;
        Go("App").SetActive(false);
        Go("App").SetActive(true);
        Assert.True(globals.bSettingsNeedLoad);
    }

    [Fact]
    public void MainMenu()
    {
        Do("click Canvas/lrLanguage/btnLanguage2");
        Do("call Canvas MenuHandler.select 4");
        // translator_generic: the tabs' names
        Assert.Equal(parser.Txt("_MENU_TIMING"), Get<TMP_Text>("Canvas/MenuMain/tglTiming/txt").text);
        // tglColorChanger: white on the chosen tab, black on the others
        Assert.Equal(white, Get<TMP_Text>("Canvas/MenuMain/tglTiming/txt").color);
        Assert.Equal(black, Get<TMP_Text>("Canvas/MenuMain/tglPrograms/txt").color);
        // ToggleUserClickFilter: a tab turned on by code changes no screen, a click does
        Get<Toggle>("Canvas/MenuMain/tglPrograms").isOn = true;
        EngineLoop.Frame();
        Assert.Equal((int)globals.eMainState.eTiming, globals.iProgramState);
        Do("click Canvas/MenuMain/tglStatistics");
        Assert.Equal((int)globals.eMainState.eStatistics, globals.iProgramState);
        // gui_mainmenu: on a small portrait screen larger, closer, without the update mark
        globals.bGuiSmallScreen = true;
        Portrait(true);
        Assert.Equal(new Vector3(3, 3, 0), Go("Canvas/MenuMain").transform.localScale);
        Assert.Equal(20f, Get<HorizontalLayoutGroup>("Canvas/MenuMain").spacing);
        Assert.False(Go("Canvas/MenuMain/goUpdateAvailable").activeSelf);
        // gui_topbar, alone on the same bar
        Get<gui_mainmenu>("Canvas/MenuMain").enabled = false;
        Portrait(false);
        Assert.Equal(new Vector3(2, 2, 0), Go("Canvas/MenuMain").transform.localScale);
    }

    [Fact]
    public void SettingsWidgets()
    {
        Do("click Canvas/lrLanguage/btnLanguage2");
        Do("call Canvas MenuHandler.select 2");
        // translator_generic_old names the own-interval toggle, gui_text_mirror copies the name to its twin
        Assert.Equal(parser.Txt("_CUSTOMISE"), Get<Text>(I + "tglSource/txtSource").text);
        Assert.Equal(parser.Txt("_CUSTOMISE"), Get<Text>(I + "tglTarget/txtTarget").text);
        // DisabledClickController covers the widget while it is off
        Assert.True(Go(I + "goTarget").activeSelf);
        // toggleEnabler: the arrows and the field work only while it is on
        Assert.False(Get<Button>(I + "Arrows/btnLeft").interactable);
        // gui_toggle_mirror: the twin follows, with its event
        bool bTwin = false;
        Get<Toggle>(I + "tglTarget").onValueChanged.AddListener(b => bTwin = b);
        Do("set " + I + "tglSource on");
        Assert.True(bTwin);
        Assert.True(Get<TMP_InputField>(I + "Arrows/txtField").interactable);
        Assert.False(Go(I + "goTarget").activeSelf);
        // txtFieldArrows: steps within 1..99, what is no number becomes 1
        Do("set " + I + "Arrows/txtField 99");
        Do("click " + I + "Arrows/btnRight");
        Assert.Equal("99", Get<TMP_InputField>(I + "Arrows/txtField").text);
        Do("click " + I + "Arrows/btnLeft");
        Assert.Equal("98", Get<TMP_InputField>(I + "Arrows/txtField").text);
        Do("set " + I + "Arrows/txtField x");
        Do("click " + I + "Arrows/btnLeft");
        Assert.Equal("1", Get<TMP_InputField>(I + "Arrows/txtField").text);
        // mouseover
        Assert.False(Go(I + "go").activeSelf);
        Do("click " + I + "btnEnter");
        Assert.True(Go(I + "go").activeSelf);
        Do("click " + I + "btnExit");
        Assert.False(Go(I + "go").activeSelf);
        // toggleHider shows its image and ToggleColorChanger turns the label blue while the toggle is on
        Assert.False(Get<Image>("Canvas/lrSettings/Info").enabled);
        Do("set " + I + "tgl on");
        Assert.True(Get<Image>("Canvas/lrSettings/Info").enabled);
        Assert.Equal((Color)new Color32(21, 171, 226, 255), Get<TMP_Text>(I + "tgl/txt").color);
        // buttonTextChanger: black while on
        Assert.Equal(white, Get<Text>(I + "tglButton/txt").color);
        Do("set " + I + "tglButton on");
        Assert.Equal(black, Get<Text>(I + "tglButton/txt").color);
        // tabselect shows the chosen tab's page, goEnable the body figure with its page
        Do("click Canvas/lrSettings/tglTabRepeat");
        Assert.True(Go("Canvas/lrSettings/goSettingsRepeat").activeSelf);
        Assert.False(Go("Canvas/lrSettings/goSettingsRemind").activeSelf);
        Do("click Canvas/lrSettings/tglBodyGroups");
        Assert.True(Go("Body/goBody").activeInHierarchy);
        // gui_body placed the figure
        Assert.Equal(new Vector3(-1477.031f, 99.96f, 99.5f), Go("Body/goBody").transform.position);
        // RaycastExample logs what the pointer presses
        Assert.Contains("bodypart_niska_grey\n", AppRun.Logged(() => Do("point Body/goBody/bodypart_niska_grey")));
        Do("click Canvas/lrSettings/tglRandomGroups");
        Assert.False(Go("Body/goBody").activeInHierarchy);
    }

    [Fact]
    public void StatisticsAndPrograms()
    {
        Do("click Canvas/lrLanguage/btnLanguage2");
        Do("call Canvas MenuHandler.select 5");
        // tglActivate: the goals button opens the goals tab
        Do("click Canvas/lrStatistics/btnGoals");
        Assert.True(Get<Toggle>("Canvas/lrStatistics/tglTabGoals").isOn);
        Assert.True(Go("Canvas/lrStatistics/goGoals").activeSelf);
        Do("call Canvas MenuHandler.select 3");
        // scrollpass: the wheel over a tile scrolls the list
        var scroll = Get<ScrollRect>("Canvas/lrPrograms/Scroll");
        scroll.verticalNormalizedPosition = 0.5f;
        Get<scrollpass>("Canvas/lrPrograms/Scroll/Content/Tile(Clone)").OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -2) });
        Assert.Equal(0.3f, scroll.verticalNormalizedPosition, 3);
    }

    [Fact]
    public void Player()
    {
        const string P = "Canvas/lrPlayer/";
        Do("click Canvas/lrLanguage/btnLanguage2");
        Do("call Canvas MenuHandler.select 3");
        Do("click Canvas/lrPrograms/Scroll/Content/Tile(Clone)[0]");
        // gui_player shows the exit button
        Assert.True(Go(P + "goFadeExitButton").activeSelf);
        // subButtonChanger: the mute button's picture follows its toggle
        Assert.Equal("secondImage", Get<Image>(P + "tglMute/myButton").sprite.name);
        Do("set " + P + "tglMute on");
        Assert.Equal("firstImage", Get<Image>(P + "tglMute/myButton").sprite.name);
        // exiconhandler: paused, add or remove as the video is a favourite or not; playing, neither
        Assert.True(EngineLoop.RunUntil(() => globals.bVideoPrepared, 30));
        Do("click " + P + "btnPause");
        Assert.True(Go(P + "btnAddFav").activeSelf && !Go(P + "btnRmFav").activeSelf);
        globals.iFavourites[0] = globals.iSelectedVideo;
        globals.iFavCount = 1;
        EngineLoop.Frame();
        Assert.True(Go(P + "btnRmFav").activeSelf && !Go(P + "btnAddFav").activeSelf);
        Do("click " + P + "btnPlay");
        Assert.False(Go(P + "btnAddFav").activeSelf || Go(P + "btnRmFav").activeSelf);
    }

    [Fact]
    public void BuyAndExiting()
    {
        Do("click Canvas/lrLanguage/btnLanguage2");
        Do("call Canvas MenuHandler.select 8");
        // gui_terms: the top bar of the orientation
        Assert.True(Go("Canvas/lrBuy/goTopL").activeSelf && !Go("Canvas/lrBuy/goTopP").activeSelf);
        Portrait(true);
        Assert.True(Go("Canvas/lrBuy/goTopP").activeSelf && !Go("Canvas/lrBuy/goTopL").activeSelf);
        // translatorTerms
        Assert.Equal(parser.Txt("_TERMS_OF_USE"), Get<Text>("Canvas/lrBuy/txtTopic").text);
        Assert.Equal(parser.Txt("_I_HAVE_READ_THE_TERMS_OF_USE_AND_ACCEPT_THEM"), Get<Text>("Canvas/lrBuy/txtAcceptL").text);
        // translator_bg: the goodbye on the exiting screen
        Do("call Canvas MenuHandler.select 11");
        Assert.Equal(parser.Txt("_SEE_YOU_SOON"), Get<Text>("Canvas/goExiting/txtEndText").text);
    }
}
