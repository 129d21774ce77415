/*
 * Drives the running app through HostConsole command lines and EngineLoop frames, then checks the
 * favourite state kept in globals and what the database component returns. Open starts the app in
 * a directory, waits for the database load and selects the favourites tab. A test that calls
 * Application.Quit and then Open again on the same directory checks what survived a restart. The
 * name tests call dbUser directly once the load flag is set, and Dispose resets the engine loop so
 * no scene carries into the next test.
 */
using SimpleSQL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Favourite lists on the programs screen's favourites tab, sharing them by code, dbUser's rules for
// list names and the migration of the old favourites string, and the database self-test.
public class FavouriteListTests : IDisposable
{
    /// <summary>
    /// Path prefix of the favourites tab; every control path below is built from it.
    /// </summary>
    const string F = "Canvas/lrPrograms/goFavourites/";
    /// <summary>
    /// Set by Open or AppRun.Start; Get and Showing search beneath it, so they can only run after a
    /// test has started the app.
    /// </summary>
    GameObject root;

    public void Dispose() => EngineLoop.Reset();

    static string Do(string sLine) => HostConsole.Do(sLine);
    /// <summary>
    /// Only the first iFavCount entries of iFavourites make up the current list; the rest of the
    /// array is ignored.
    /// </summary>
    static int[] Favs() => globals.iFavourites.Take(globals.iFavCount).ToArray();
    T Get<T>(string sPath) => root.transform.Find(sPath).GetComponent<T>();
    bool Showing(string sPath) => root.transform.Find(sPath).gameObject.activeInHierarchy;

    // the app started over dir, behind the licence: the programs screen's favourites tab as the menu selects it
    void Open(string dir)
    {
        root = AppRun.Start(dir);
        // Waits up to 5 seconds for bDbLoad to turn positive; the lists and the selected id come
        // from the database, so nothing else can be checked before then.
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        EngineLoop.Run(0.5f);
        // Menu index 3 opens the programs screen, and the tab toggle is clicked only once that
        // screen is showing.
        Do("call Canvas MenuHandler.select 3");
        Do("click Canvas/lrPrograms/tglTabFavourites");
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void ListIsMadeChosenKeptAndDeleted()
    {
        string dir = AppRun.NewDir();
        Open(dir);
        Do("click " + F + "btnNew");
        Assert.False(Get<Button>(F + "goDeleteButton").interactable);   // not saved yet
        Do("set " + F + "txtFavouriteName Work");
        // Clicking the editing icon ends the edit and saves the name; the new list lands first in
        // allFavs and becomes the selected one.
        Do("click " + F + "goIconEditing");
        EngineLoop.Run(0.5f);
        Assert.Equal("Work", globals.allFavs[0].name);
        Assert.Equal(globals.allFavs[0].id, globals.iSelectedFavouriteId);

        // With "Work" now in front, the first sample list has moved from clone index 6 to 7;
        // ListIsSharedByCode, on a fresh start, reaches it at 6.
        Do("click " + F + "Lists/FavouriteList(Clone)[7]");   // the first sample list
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { 202, 301, 603, 1503 }, Favs());
        Assert.Equal(4, Get<Transform>(F + "Exercises/List").childCount);
        // Tiles on the programs scroll whose numbers are favourites, in scroll order, must match
        // the list exactly, so the scroll marks the chosen list.
        Assert.Equal(Favs(), root.transform.Find("Canvas/lrPrograms/Scroll/Content").GetComponentsInChildren<exIcon>().Select(e => e.ExNumber).Where(Favs().Contains));
        Do("click " + F + "goIconEdit");   // renaming starts from the chosen list's name
        Assert.Equal(parser.Txt("_FAVOURITE_LIST_DEFAULT_1"), Get<TMP_InputField>(F + "txtFavouriteName").text);
        // Quitting saves, and the Open below restarts from the same directory and its saved
        // database.
        Application.Quit();

        Open(dir);
        // The sample list chosen before quitting, id 1, is still selected after the restart.
        Assert.Equal(1, globals.iSelectedFavouriteId);
        Assert.Equal(new[] { 202, 301, 603, 1503 }, Favs());
        Do("click " + F + "goDeleteButton");
        Assert.True(Showing("Canvas/DialogConfirm/goDialog"));
        Do("click Canvas/DialogConfirm/goDialog/btnCancel");
        Assert.False(Showing("Canvas/DialogConfirm/goDialog"));
        // Cancel removes nothing: eight lists remain, the seven samples plus "Work".
        Assert.Equal(8, globals.allFavs.Count);
        Do("click " + F + "goDeleteButton");
        Do("click Canvas/DialogConfirm/goDialog/btnConfirm");
        EngineLoop.Run(0.5f);
        Assert.Equal(7, globals.allFavs.Count);
        Assert.Equal(8, globals.iSelectedFavouriteId);   // "Work", the highest left
        // "Work" holds no exercises, so selecting it leaves the favourites empty.
        Assert.Empty(Favs());
    }

    [Fact]
    public void ListIsSharedByCode()
    {
        Open(AppRun.NewDir());
        Do("click " + F + "Lists/FavouriteList(Clone)[6]");   // the first sample list
        Do("click " + F + "btnShare");
        // The share dialog's code is put on the clipboard by hand so the receive dialog's paste
        // button has text to read.
        GUIUtility.systemCopyBuffer = Get<TMP_InputField>("Canvas/Share/goDialog/txtFavouriteCode").text;

        const string R = "Canvas/Receive/goDialog/";
        Do("click " + F + "btnReceive");
        Assert.False(Showing("Canvas/Share/goDialog"));
        Do("set " + R + "txtCode 0W040O00G00000800000000G0W002");   // one digit short
        // The action buttons stay hidden while the field holds an invalid code; the paste below
        // replaces it with the full code.
        Assert.False(Showing(R + "goButtons"));
        Do("click " + R + "btnPaste");
        Assert.True(Showing(R + "goButtons"));
        // btnNew makes a new list from the code; the seven samples take ids 1 to 7, so the new
        // list gets 8 and is selected.
        Do("click " + R + "goButtons/btnNew");
        EngineLoop.Run(0.5f);
        Assert.Equal(8, globals.iSelectedFavouriteId);
        Assert.Equal(new[] { 202, 301, 603, 1503 }, Favs());

        // right-click paste into the field, then the edit ends
        GUIUtility.systemCopyBuffer = "0000qb000000800W50000000000W108";
        Do("click " + F + "btnReceive");
        // A right-click on the field pastes the clipboard into it, and the assert checks the text
        // arrived whole.
        Do("point " + R + "txtCode right");
        var code = Get<TMP_InputField>(R + "txtCode");
        Assert.Equal(GUIUtility.systemCopyBuffer, code.text);
        // onEndEdit is invoked by hand, as when the field loses focus, so the code is checked and
        // the buttons can show.
        code.onEndEdit.Invoke(code.text);
        // AddButton merges the code into the selected list rather than making a new one: 401 and
        // 403 follow the four exercises already there.
        Do("click " + R + "goButtons/AddButton");
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { 202, 301, 603, 1503, 401, 403 }, Favs());
        // The merged list is written back to list 8, and its stored code equals the code generated
        // from the current favourites.
        Assert.True(Get<dbUser>("Db").GetFavoriteById(8, out FavCode saved));
        Assert.Equal(Get<favourites>("Db").GenerateCodeFromFavourites(), saved.code);

        Do("click " + F + "btnShare");
        // Switching to the timing screen closes the open share dialog.
        Do("click Canvas/MenuMain/tglTiming");
        Assert.False(Showing("Canvas/Share/goDialog"));
    }

    [Fact]
    public void DatabaseSelfTestPasses()
    {
        root = AppRun.Start(AppRun.NewDir());
        // Runs dbtest.RunAllDatabaseTests on the Db/Test object through the console and passes
        // only when the captured log holds its success line.
        Assert.Contains("All database migration tests passed", AppRun.Logged(() => Do("call Db/Test dbtest.RunAllDatabaseTests")));
    }

    [Fact]
    public void OldFavouritesBecomeTheSelectedList()
    {
        string dir = AppRun.NewDir();
        var go = new GameObject();
        // The object stays inactive, so Unity calls none of the manager's Awake or Start while its
        // file and schema are set by hand.
        go.SetActive(false);
        var sql = go.AddComponent<SimpleSQLManager>();
        sql.databaseFile = Path.Combine(dir, "user.db");
        sql.schemaResource = "Db/user";
        // Writes favourites in the old colon-separated form before the app has ever run, giving
        // the start-up migration something to convert.
        sql.Execute("UPDATE tbl_settings SET favourites = ?", "101:104:202");
        // Closed so the app can open the same file.
        sql.Close();

        root = AppRun.Start(dir);
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        // After migration there are seven lists whose names are their default text keys in double
        // brackets, ordered 0, 6, 5, 3, 4, 2, 1, with list 0 first.
        Assert.Equal(new[] { 0, 6, 5, 3, 4, 2, 1 }.Select(n => $"[[_FAVOURITE_LIST_DEFAULT_{n}]]"), globals.allFavs.Select(f => f.name));
        Assert.Equal(globals.allFavs[0].id, globals.iSelectedFavouriteId);
        // The selected first list holds the three numbers from the old string, and its stored code
        // matches the code generated from them.
        Assert.Equal(new[] { 101, 104, 202 }, Favs());
        Assert.Equal(Get<favourites>("Db").GenerateCodeFromFavourites(), globals.allFavs[0].code);
    }

    [Fact]
    public void NamesStayUnique()
    {
        root = AppRun.Start(AppRun.NewDir());
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        var db = Get<dbUser>("Db");
        const string s = "1\\2 50%_";   // LIKE's escape character and wildcards, literal in names
        // The first use keeps the name as given; each later duplicate gets the next " (n)" suffix,
        // so the backslash, % and _ are matched only literally.
        var a = db.AddFavoriteCode(s, "");
        Assert.Equal(s + " (1)", db.AddFavoriteCode(s, "").name);
        Assert.Equal(s + " (2)", db.AddFavoriteCode(s, "").name);
        // A name of only a space is saved as "Untitled".
        var c = db.AddFavoriteCode(" ", "");
        Assert.Equal("Untitled", c.name);
        // Renaming c to the taken name gives the next free suffix; (1) and (2) already exist, so
        // it becomes (3).
        Assert.Equal(s + " (3)", db.UpdateFavoriteNameByIdUnique(c.id, s));
        Assert.Equal(s, db.UpdateFavoriteNameByIdUnique(a.id, s));   // its own name stays
        Assert.Equal("Untitled", db.UpdateFavoriteNameByIdUnique(c.id, ""));
        // An id with no list renames nothing and returns an empty string.
        Assert.Equal("", db.UpdateFavoriteNameByIdUnique(9999, "x"));
    }
}
