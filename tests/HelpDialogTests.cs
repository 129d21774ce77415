/*
 * The constructor starts the app in a fresh directory, waits for the database load and picks a
 * language, then each test drives menus, help, dialogs and timed messages through HostConsole.
 * Visibility is checked with activeInHierarchy, and expected texts come from parser.Txt, so they
 * follow whatever language is active when read. Txt reads a TextMeshPro text if the object has one
 * and otherwise a legacy UI Text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Help (J25) and the dialogs and messages (J26), in English behind the licence, driven as the UI drives them.
public class HelpDialogTests : IDisposable
{
    readonly GameObject root;

    public HelpDialogTests()
    {
        root = AppRun.Start(AppRun.NewDir());
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        EngineLoop.Run(0.5f);
        // btnLanguage2 sets the language for every test here; the help image names below end in
        // "_en" after it.
        Do("click Canvas/lrLanguage/btnLanguage2");
    }

    public void Dispose() => EngineLoop.Reset();

    static void Do(string sLine) => HostConsole.Do(sLine);
    bool Showing(string sPath) => root.transform.Find(sPath).gameObject.activeInHierarchy;
    /// <summary>
    /// A missing TMP_Text gives null, and ?? then reads the Text component instead.
    /// </summary>
    string Txt(string sPath) => root.transform.Find(sPath).GetComponent<TMP_Text>()?.text ?? root.transform.Find(sPath).GetComponent<Text>().text;

    [Fact]
    public void HelpShowsThePageShowingInTheLanguageUntilTheScreenChanges()
    {
        const string H = "Canvas/lrHelp/";
        Do("call Canvas MenuHandler.select 3");
        Do("click Canvas/lrPrograms/tglTabFavourites");
        Do("click Canvas/MenuMain/tglHelp");
        // Help opened on the favourites tab shows the desktop text rather than the portrait one,
        // with that tab's own help key.
        Assert.True(Showing(H + "goDesktop/txtHelp"));
        Assert.False(Showing(H + "goPortrait"));
        Assert.Equal(parser.Txt("_HELP_PROGRAMS_FAVOURITES"), Txt(H + "goDesktop/txtHelp"));
        Assert.Equal("help_1_en", root.transform.Find(H + "imgHelp1").GetComponent<Image>().sprite.name);
        Assert.Equal(parser.Txt("_HELP_1"), Txt(H + "txtHelp1"));
        Assert.True(Showing("Canvas/lrPrograms/goHelp1") && !Showing("Canvas/lrPrograms/goHelp"));   // the favourites tab's overlay
        // its two pages: forward from the first, back from the second
        Assert.True(Showing(H + "goNext") && !Showing(H + "goPrev"));
        Do("click " + H + "goNext");
        Assert.True(Showing(H + "goPrev") && !Showing(H + "goNext"));

        // Changing screen closes help and turns its toggle off, and the new screen's overlay stays
        // hidden.
        Do("click Canvas/MenuMain/tglStatistics");
        Assert.False(Showing("Canvas/lrHelp"));
        Assert.False(root.transform.Find("Canvas/MenuMain/tglHelp").GetComponent<Toggle>().isOn);
        Assert.False(Showing("Canvas/lrStatistics/goHelp"));
        Do("click Canvas/MenuMain/tglHelp");
        // With help open, changing tab updates the help text and overlay without closing help.
        Do("click Canvas/lrStatistics/tglTabGoals");
        Assert.Equal(parser.Txt("_HELP_GOALS"), Txt(H + "goDesktop/txtHelp"));
        Assert.True(Showing("Canvas/lrStatistics/goHelp1"));

        Do("call Canvas MenuHandler.select 2");
        Do("click Canvas/MenuMain/tglHelp");
        Do("click Canvas/lrSettings/tglTabModify");
        string sEnglish = Txt(H + "goDesktop/txtHelp");
        Assert.Equal(parser.Txt("_HELP_SETTINGS_MODIFY"), sEnglish);
        // Changing language while help is open swaps its text and image in place; parser.Txt now
        // answers in the new language, so the same key still matches.
        Do("click Canvas/lrSettings/btnLanguage1");
        Assert.NotEqual(sEnglish, Txt(H + "goDesktop/txtHelp"));
        Assert.Equal(parser.Txt("_HELP_SETTINGS_MODIFY"), Txt(H + "goDesktop/txtHelp"));
        Assert.Equal("help_1_fi", root.transform.Find(H + "imgHelp1").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void StopDialogGoesBackOrQuitsThroughTheExitingState()
    {
        // Exit on the timing screen asks first through the stop dialog.
        Do("call Canvas MenuHandler.select 4");
        Do("click Canvas/MenuMain/btnExit");
        Assert.True(Showing("Canvas/Dialog/goDialog"));
        Assert.Equal(parser.Txt("_STOP"), Txt("Canvas/Dialog/goDialog/txtForward"));
        Do("click Canvas/Dialog/goDialog/btnBack");
        Assert.False(Showing("Canvas/Dialog/goDialog"));
        // Back hides the dialog, dialog.Instance.Status reports none open, and no quit is
        // requested.
        Assert.False(dialog.Instance.Status());
        Assert.False(EngineLoop.QuitRequested);

        Do("click Canvas/MenuMain/btnExit");
        Do("click Canvas/Dialog/goDialog/btnStop");
        // Stop sets the program state to eExiting and requests the quit.
        Assert.Equal((int)globals.eMainState.eExiting, globals.iProgramState);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void ConfirmDialogIsCancelledByAScreenChange()
    {
        Do("call Canvas MenuHandler.select 3");
        Do("click Canvas/lrPrograms/tglTabFavourites");
        // A list is selected so that delete has something to confirm.
        Do("click Canvas/lrPrograms/goFavourites/Lists/FavouriteList(Clone)[1]");
        int iLists = globals.allFavs.Count;
        Do("click Canvas/lrPrograms/goFavourites/goDeleteButton");
        Assert.True(Showing("Canvas/DialogConfirm/goDialog"));
        Assert.Equal(parser.Txt("_FAVOURITE_LIST_REMOVE"), Txt("Canvas/DialogConfirm/goDialog/labConfirm"));

        // Leaving the screen closes the confirm dialog as a cancel; coming back does not reopen
        // it, and no list is removed.
        Do("click Canvas/MenuMain/tglTiming");
        Assert.False(Showing("Canvas/DialogConfirm/goDialog"));
        Do("click Canvas/MenuMain/tglPrograms");
        Assert.False(Showing("Canvas/DialogConfirm/goDialog"));
        Assert.Equal(iLists, globals.allFavs.Count);
    }

    [Fact]
    public void MessagesShowFourSecondsAndTooltipsTwo()
    {
        Do("call Canvas MenuHandler.select 2");
        Do("click Canvas/lrSettings/btnPopup");
        Assert.Equal(parser.Txt("_USE_YOUR_OWN_FAVOURITES"), Txt("Canvas/MsgBox/goMsgBox/txtMessage"));
        // At 3.6 seconds the message still shows and by 4.1 it is gone, so it lasts about four
        // seconds; the tooltip below lasts about two.
        EngineLoop.Run(3.6f);
        Assert.True(Showing("Canvas/MsgBox/goMsgBox"));
        EngineLoop.Run(0.5f);
        Assert.False(Showing("Canvas/MsgBox/goMsgBox"));

        Do("call Canvas MenuHandler.select 4");
        Do("click Canvas/lrTiming/btnInfo");
        Assert.Equal(parser.Txt("_MOVE_REMINDER"), Txt("Canvas/Tooltip/txtTooltip"));
        EngineLoop.Run(1.6f);
        Assert.True(Showing("Canvas/Tooltip"));
        EngineLoop.Run(0.5f);
        Assert.False(Showing("Canvas/Tooltip"));
    }
}
