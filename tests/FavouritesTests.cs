/*
 * Runs the favourites component on its own in a fresh app: lists of exercise numbers are turned
 * into codes and read back, codes are parsed, and Replace either loads a code into globals or
 * leaves the list untouched. The last test wires a dbUser to a SQL file so that what Replace
 * changes is saved to the selected list and can be read back. Dispose clears the count and the
 * save flag that Replace sets, so the next test starts empty.
 */
using SimpleSQL;
using UnityEngine;
using Xunit;

// favourites: list codes to favourites and back, the shipped codes, refusals, Replace saving the list.
public class FavouritesTests : IDisposable
{
    const string sEmpty = "0000000000000000000000000000003";   // FavouriteList.cs empty list
    readonly favourites fav;

    public FavouritesTests()
    {
        AppRun.Fresh();
        fav = new GameObject().AddComponent<favourites>();
    }

    public void Dispose()
    {
        globals.iFavCount = 0;
        globals.bSettingsNeedSave = false;
        EngineLoop.Reset();
    }

    static int[] Favs()
    {
        return globals.iFavourites.Take(globals.iFavCount).ToArray();
    }

    [Fact]
    public void RoundTrip()
    {
        Assert.Equal(sEmpty, fav.GenerateCodeFromFavourites());
        // Numbers go in unsorted and come back sorted ascending after the round trip, so a code
        // holds a set, not an order.
        new[] { 1503, 101, 702, 1204 }.CopyTo(globals.iFavourites, 0);
        globals.iFavCount = 4;
        string sCode = fav.GenerateCodeFromFavourites();
        // A code is 31 characters long whether the list is empty or not, as sEmpty shows.
        Assert.Equal(31, sCode.Length);

        fav.Replace(sCode);
        Assert.Equal(new[] { 101, 702, 1204, 1503 }, Favs());
        Assert.Equal(sCode, fav.GenerateCodeFromFavourites());
        // The colon-separated database string gives the same code, so its order does not matter
        // either.
        Assert.Equal(sCode, fav.GenerateCodeFromDbFavouriteString("1503:101:702:1204"));
    }

    [Theory]
    [InlineData("0W040O00G00000800000000G0W0020C", new[] { 202, 301, 603, 1503 })]
    [InlineData("00000000000000000000000000000W_75", new int[0])]
    public void ShippedCodes(string sCode, int[] iExpected)
    {
        Assert.True(fav.ParseCode(sCode));
        fav.Replace(sCode);
        Assert.Equal(iExpected, Favs());
    }

    [Theory]
    [InlineData("000000000000000000000000000003")]     // 30 characters
    [InlineData("0000000000000000 00000000000003")]    // a space
    public void BadCodeRefused(string sCode)
    {
        // A known list is loaded first so a refused code can be seen to leave both it and the
        // change counter as they were.
        fav.Replace("bu020000000O00000000000080100W9");
        int iChange = globals.iFavouritechange;

        Assert.False(fav.ParseCode(sCode));
        fav.Replace(sCode);
        Assert.Equal(new[] { 101, 103, 201, 202, 801 }, Favs());
        Assert.Equal(iChange, globals.iFavouritechange);
    }

    [Fact]
    public void ReplaceIsSavedToTheSelectedList()
    {
        string dir = Path.Combine(Path.GetTempPath(), "favtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var go = new GameObject();
        go.SetActive(false);
        var sql = go.AddComponent<SimpleSQLManager>();
        sql.databaseFile = Path.Combine(dir, "user.db");
        sql.schemaResource = "Db/user";
        var db = go.AddComponent<dbUser>();
        db.dbManager = sql;
        db.objFavourites = fav;
        // LoadSettings selects a list before Replace runs; its id is kept to look up the saved
        // code.
        db.LoadSettings();
        int iList = globals.iSelectedFavouriteId;
        int iChange = globals.iFavouritechange;

        fav.Replace("0W040O00G00000800000000G0W0020C");
        // Replace marks the settings as needing a save and changes iFavouritechange; SaveSettings
        // then writes the code to the selected list.
        Assert.True(globals.bSettingsNeedSave);
        Assert.NotEqual(iChange, globals.iFavouritechange);
        db.SaveSettings();

        Assert.True(db.GetFavoriteById(iList, out FavCode saved));
        // Clearing first proves that the list read back comes from the saved code alone.
        fav.ClearFavourites();
        fav.Replace(saved.code);
        Assert.Equal(new[] { 202, 301, 603, 1503 }, Favs());
        sql.Close();
        Directory.Delete(dir, true);
    }
}
