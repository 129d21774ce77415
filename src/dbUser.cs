/*
 * Stores and restores the app's settings, favourite lists and exercise-view history in a local
 * SQLite database through SimpleSQLManager, and a few device settings through PlayerPrefs, all by
 * copying values to and from static fields on globals. Awake loads PlayerPrefs, Start logs an
 * initial view and starts the reporting coroutine, and Update watches the globals save and load
 * flags every frame so other code requests writes by setting flags. LoadSettings reads
 * tbl_settings, runs MigrateDb when that read fails, and moves old PlayerPrefs keys into the
 * table. SaveSettings writes them back and refreshes the code stored for the selected favourite
 * list. Upload periodically asks a reporting server for its last timestamp and posts newer views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SimpleSQL;
using UnityEngine;
using UnityEngine.Networking;

public class dbUser: MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at whichever instance woke last and is null until then.
    /// </summary>
    public static dbUser Instance { get;  private set; }
    /// <summary>
    /// Dereferenced by the favourites migration and by SaveSettings to turn favourites into codes,
    /// so it must be assigned before either runs.
    /// </summary>
    public favourites objFavourites;
    /// <summary>
    /// Null until assigned; every database method here dereferences it without a check.
    /// </summary>
    public SimpleSQLManager dbManager = null;
    void Awake()
    {
        Instance = this;
        // Runs before Start, so the PlayerPrefs globals are filled before Start logs the first
        // view and the upload coroutine begins.
        LoadPlayerPrefs();
    }

    /// <summary>
    /// Returns the name actually stored, or an empty string when no row has this id. Blank names
    /// become "Untitled" before the uniqueness check.
    /// </summary>
    public string UpdateFavoriteNameByIdUnique(int id, string desiredName)
    {
        const string sqlSelectSelf = "SELECT id FROM fav_codes WHERE id = ?";

        if (dbManager.QueryGeneric(sqlSelectSelf, id).rows.Count == 0) return string.Empty;
        if (string.IsNullOrWhiteSpace(desiredName)) desiredName = "Untitled";

        // Leaves this row out of the search, so renaming a list to its own current name keeps that
        // name instead of getting a suffix.
        string finalName = FindAvailableNameExcludingId(desiredName, id);

        dbManager.Execute("UPDATE fav_codes SET name = ? WHERE id = ?", finalName, id);

        var q = dbManager.QueryGeneric("SELECT name FROM fav_codes WHERE id = ?", id);
        // Reads the name back after the update and falls back to the computed name if the column
        // comes back null.
        return q.rows.Count > 0 ? (q.rows[0]["name"]?.ToString() ?? finalName) : finalName;
    }

    /// <summary>
    /// Returns the stored code, or an empty string when the id is not found, so callers cannot tell
    /// a missing row from an empty code. SaveSettings calls it with the selected favourite id.
    /// </summary>
    public string UpdateFavoriteCodeById(int id, string newCode)
    {
        if (dbManager.QueryGeneric("SELECT id FROM fav_codes WHERE id = ?", id).rows.Count == 0)
            return string.Empty;

        if (newCode == null) newCode = string.Empty;

        dbManager.Execute("UPDATE fav_codes SET code = ? WHERE id = ?", newCode, id);

        var q = dbManager.QueryGeneric("SELECT code FROM fav_codes WHERE id = ?", id);
        return q.rows.Count > 0 ? (q.rows[0]["code"]?.ToString() ?? newCode) : newCode;
    }



    /// <summary>
    /// Same numbering as FindAvailableName but ignores the row with excludeId, for renames. With
    /// "Work (2)" held by another row, "Work" held by a third and no "Work (1)", the result is
    /// "Work (1)".
    /// </summary>
    string FindAvailableNameExcludingId(string baseName, int excludeId)
    {
        // Escapes LIKE wildcards so only the literal base plus " (" ... ")" is matched in SQL; the
        // regex below then keeps only names whose bracket holds digits.
        string like = EscapeLike(baseName);
        var q = dbManager.QueryGeneric(
            $"SELECT name FROM fav_codes WHERE (name = ? OR name LIKE ? ESCAPE '\\') AND id <> ?",
            baseName, like + " (%)", excludeId);

        var used = new HashSet<int>();
        bool baseEverExists = false;

        foreach (var row in q.rows)
        {
            string name = row["name"]?.ToString() ?? "";
            if (name.Equals(baseName, StringComparison.OrdinalIgnoreCase)) { baseEverExists = true; continue; }
            var m = Regex.Match(name, "^" + Regex.Escape(baseName) + " \\((\\d+)\\)$", RegexOptions.IgnoreCase);
            if (m.Success && int.TryParse(m.Groups[1].Value, out int n)) used.Add(n);
        }

        if (!baseEverExists) return baseName;

        int k = 1;
        while (used.Contains(k)) k++;
        return $"{baseName} ({k})";
    }

    /// <summary>
    /// Picks a name no other row uses, in the form "Base" or "Base (n)". With rows "Work", "Work
    /// (1)" and "Work (3)", used is {1, 3} and k stops at 2, giving "Work (2)". If only "Work (1)"
    /// exists, "Work" itself is free and is returned unchanged.
    /// </summary>
    string FindAvailableName(string baseName)
    {
        // Exakte Basis und alle "Base (n)" sammeln
        string like = EscapeLike(baseName);
        var q = dbManager.QueryGeneric(
            $"SELECT name FROM fav_codes WHERE name = ? OR name LIKE ? ESCAPE '\\'",
            baseName, like + " (%)");

        var used = new HashSet<int>();
        bool baseEverExists = false;

        foreach (var row in q.rows)
        {
            string name = row["name"]?.ToString() ?? "";
            // The exact base name only marks that a suffix is needed; it never adds a number to
            // used.
            if (name.Equals(baseName, StringComparison.OrdinalIgnoreCase))
            {
                baseEverExists = true;
                continue;
            }
            // Requires the whole name to be the base, one space and digits in parentheses, so
            // "Work (1) copy" or "Work (a)" take no number.
            var m = Regex.Match(name, "^" + Regex.Escape(baseName) + " \\((\\d+)\\)$", RegexOptions.IgnoreCase);
            if (m.Success && int.TryParse(m.Groups[1].Value, out int n))
                used.Add(n);
        }

        // The lowest free number starting at 1 is chosen, so gaps left by deleted lists are filled
        // before higher numbers.
        if (!baseEverExists) return baseName;

        int k = 1;
        while (used.Contains(k)) k++;
        return $"{baseName} ({k})";
    }

    /// <summary>
    /// Backslash is escaped first so the backslashes added for % and _ are not doubled. For example
    /// 50%_a becomes 50\%\_a, matching the ESCAPE '\' clause in the callers.
    /// </summary>
    static string EscapeLike(string s)
    {
        if (s == null) return "";
        return s.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
    }

    /// <summary>
    /// Inserts a new list under a unique name and returns it as read back from the table. Blank
    /// names become "Untitled"; blank codes, spaces included, are stored as an empty string.
    /// </summary>
    public FavCode AddFavoriteCode(string name, string code)
    {
        if (string.IsNullOrWhiteSpace(name)) name = "Untitled";
        if (string.IsNullOrWhiteSpace(code)) code = "";

        string finalName = FindAvailableName(name);

        dbManager.Execute(
            "INSERT INTO fav_codes (name, code) VALUES (?, ?)",
            finalName, code
        );

        // last_insert_rowid() refers to the insert just run on this connection; indexing rows[0]
        // throws if that read returns nothing.
        var q = dbManager.QueryGeneric("SELECT id, name, code FROM fav_codes WHERE id = last_insert_rowid()");
        var row = q.rows[0];

        return new FavCode
        {
            id = System.Convert.ToInt32(row["id"]),
            name = row["name"]?.ToString() ?? finalName,
            code = row["code"]?.ToString() ?? code
        };
    }

    /// <summary>
    /// Fills fav and returns true when the id exists; otherwise fav is null and the result is
    /// false. Null columns come back as empty strings.
    /// </summary>
    public bool GetFavoriteById(int id, out FavCode fav)
    {
        var q = dbManager.QueryGeneric("SELECT id, name, code FROM fav_codes WHERE id = ?", id);
        if (q.rows.Count == 0) { fav = null; return false; }
        var row = q.rows[0];
        fav = new FavCode
        {
            id   = System.Convert.ToInt32(row["id"]),
            name = row["name"]?.ToString() ?? "",
            code = row["code"]?.ToString() ?? ""
        };
        return true;
    }

    /// <summary>
    /// Joins the first iFavCount entries of globals.iFavourites with colons, for example 3, 7, 12
    /// gives "3:7:12", and a count of 0 gives "". LoadSettings parses this format back.
    /// </summary>
    string FavStringMake()
    {
        int i = 0;
        string s = "";
        while (i < globals.iFavCount)
        {
            // Since every entry renders as at least one digit, s is empty only before the first
            // entry, so no separator leads the string.
            if ("" != s)
            {
                s = s + ":";
            }
            s = s + globals.iFavourites[i];
            i++;
        }
        return s;
    }

    /// <summary>
    /// Brings the schema up to date inside one write transaction. BEGIN IMMEDIATE takes the write
    /// lock at the start, and each step tolerates objects that already exist, so running it again
    /// is harmless.
    /// </summary>
    public void MigrateDb()
    {
        try
        {
            dbManager.QueryGeneric("BEGIN IMMEDIATE");
            
            AddColumn("tbl_settings", "timing_start", "TEXT", "'08:00'");
            AddColumn("tbl_settings", "timing_end", "TEXT", "'17:00'");
            AddColumn("tbl_settings", "timing_mask", "INTEGER", "31", "NOT NULL");
            AddColumn("tbl_settings", "notification_sound", "INTEGER", "1", "NOT NULL");
            AddColumn("tbl_settings", "meeting", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "bodygroups", "INTEGER", "59", "NOT NULL");
            AddColumn("tbl_settings", "dbversion", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "goal", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "goal_day", "INTEGER", "5", "NOT NULL");
            AddColumn("tbl_settings", "goal_week", "INTEGER", "20", "NOT NULL");
            AddColumn("tbl_settings", "goal_month", "INTEGER", "60", "NOT NULL");
            AddColumn("tbl_settings", "favcode_selected", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "whatsnew", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "lastgroup", "INTEGER", "1", "NOT NULL");
            AddColumn("tbl_settings", "positivepos", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "qualityh264", "INTEGER", "0", "NOT NULL");
            // A default of 999 marks a quality that has never been set; LoadSettings replaces it
            // with 2 the first time it reads the row.
            AddColumn("tbl_settings", "quality", "INTEGER", "999", "NOT NULL");
            AddColumn("tbl_settings", "bg", "INTEGER", "0", "NOT NULL");
            AddColumn("tbl_settings", "music", "INTEGER", "1", "NOT NULL");

            // Stamps every row with schema version 40300 whether or not any column was added.
            dbManager.QueryGeneric("UPDATE tbl_settings SET dbversion = 40300 WHERE dbversion IS NULL OR dbversion <> 40300");

            // neue Tabelle für Favoriten-Codes
            dbManager.Execute(@"CREATE TABLE IF NOT EXISTS fav_codes (
                                id   INTEGER PRIMARY KEY AUTOINCREMENT,
                                name TEXT    NOT NULL,
                                code TEXT    NOT NULL
                            )");
            dbManager.Execute("CREATE INDEX IF NOT EXISTS idx_fav_codes_name ON fav_codes(name)");

            // Migrate old favourites data to fav_codes table
            MigrateOldFavouritesToFavCodes();

            dbManager.QueryGeneric("COMMIT");
        }
        catch (Exception e)
        {
            // On any failure the transaction is rolled back and the exception is rethrown, so
            // LoadSettings' retry query fails too and the caller sees the error.
            try { dbManager.QueryGeneric("ROLLBACK"); } catch { /* ignore rollback errors */ }
            Debug.LogError(e);
            throw;
        }
    }

    /// <summary>
    /// Builds the DDL by interpolation, for example ("tbl_settings", "goal", "INTEGER", "0", "NOT
    /// NULL") gives ALTER TABLE tbl_settings ADD COLUMN goal INTEGER NOT NULL DEFAULT 0. Callers
    /// here pass only fixed strings.
    /// </summary>
    void AddColumn(string table, string column, string type, string defaultValue, string extra = "")
    {
        string sql = $"ALTER TABLE {table} ADD COLUMN {column} {type} {extra} DEFAULT {defaultValue}";
        try
        {
            dbManager.QueryGeneric(sql);
        }
        catch (Exception e)
        {
            string msg = e.ToString();
            // A column that already exists is recognised only by the error text, so other errors
            // still propagate and abort MigrateDb.
            if (msg.IndexOf("duplicate column", StringComparison.OrdinalIgnoreCase) >= 0
                || msg.IndexOf("already exists", StringComparison.OrdinalIgnoreCase) >= 0)
                return;
            throw;
        }
    }

    /// <summary>
    /// Every key has a default, so missing keys leave globals at known values. EulaRev defaults to
    /// the value already in globals, so a missing key keeps the built-in revision.
    /// </summary>
    public void LoadPlayerPrefs()
    {
        globals.iModeAutorun = PlayerPrefs.GetInt("mode_autorun", 0);
        globals.iDebugMode = PlayerPrefs.GetInt("mode_debug", 0);
        globals.iHrMode = PlayerPrefs.GetInt("mode_hr", 0);

        globals.sEmail = PlayerPrefs.GetString("email", "");
        globals.iAccountDeleted = PlayerPrefs.GetInt("AccountDeleted", 0);
        globals.sLicType = PlayerPrefs.GetString("lictype", "");
        globals.iEulaRev = PlayerPrefs.GetInt("EulaRev", globals.iEulaRev);
        
        globals.sDepartments = PlayerPrefs.GetString("Departments", "---");
        globals.sDepartment = PlayerPrefs.GetString("Department", "-");
        globals.sDepartmentsPrev = PlayerPrefs.GetString("DepartmentsPrev", "-");
        globals.sReporting= PlayerPrefs.GetString("Reporting", "");
        globals.iReportingCheck = PlayerPrefs.GetInt("ReportingCheck", 0);
        globals.iReportUpload = PlayerPrefs.GetInt("ReportUpload", 0);

        globals.sMediaVersion = PlayerPrefs.GetString("media_version", "");
        
        globals.iLastEx = PlayerPrefs.GetInt("LastEx", 0);
        globals.iWindowPosX = PlayerPrefs.GetInt("pX", 0);
        globals.iWindowPosY = PlayerPrefs.GetInt("pY", 0);
        globals.iWindowPosZ = PlayerPrefs.GetInt("pZ", 0);
        globals.iWindowPosW = PlayerPrefs.GetInt("pW", 0);
        globals.sResolution = PlayerPrefs.GetString("Resolution", "");
        globals.sPkgType = PlayerPrefs.GetString("pkgtype", "");
        // Only the email length is logged, not the address.
        Debug.Log(
            "LoadPlayerPrefs: " +
            "mode_autorun=" + globals.iModeAutorun + ", " +
            "mode_debug=" + globals.iDebugMode + ", " +
            "mode_hr=" + globals.iHrMode + ", " +
            "AccountDeleted=" + globals.iAccountDeleted + ", " +
            "lictype=" + globals.sLicType + ", " +
            "EulaRev=" + globals.iEulaRev + ", " +
            "LastEx=" + globals.iLastEx + ", " +
            "media_version=" + globals.sMediaVersion + ", " +
            "ReportingCheck=" + globals.iReportingCheck + ", " +
            "ReportUpload=" + globals.iReportUpload + ", " +
            "Resolution=" + globals.sResolution + ", " +
            "pkgtype=" + globals.sPkgType + ", " +
            "email_len=" + (globals.sEmail != null ? globals.sEmail.Length : 0) + ", " +
            "Departments=" + globals.sDepartments + ", " +
            "Department=" + globals.sDepartment
        );
    }

    /// <summary>
    /// Null strings are written as the same defaults LoadPlayerPrefs uses, so a save then load
    /// round-trip gives the same values.
    /// </summary>
    public void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("mode_autorun", globals.iModeAutorun);
        PlayerPrefs.SetInt("mode_debug", globals.iDebugMode);
        PlayerPrefs.SetInt("mode_hr", globals.iHrMode);
        
        PlayerPrefs.SetString("email", globals.sEmail ?? "");
        PlayerPrefs.SetInt("AccountDeleted", globals.iAccountDeleted);
        PlayerPrefs.SetString("lictype", globals.sLicType ?? "");
        PlayerPrefs.SetInt("EulaRev", globals.iEulaRev);
        PlayerPrefs.SetString("Departments", globals.sDepartments ?? "---");
        PlayerPrefs.SetString("Department", globals.sDepartment ?? "-");
        PlayerPrefs.SetString("DepartmentsPrev", globals.sDepartmentsPrev ?? "-");
        PlayerPrefs.SetString("Reporting", globals.sReporting ?? "");
        PlayerPrefs.SetInt("ReportingCheck", globals.iReportingCheck);
        PlayerPrefs.SetInt("ReportUpload", globals.iReportUpload);

        PlayerPrefs.SetString("media_version", globals.sMediaVersion ?? "");

        PlayerPrefs.SetInt("LastEx", globals.iLastEx);
        PlayerPrefs.SetInt("pX", globals.iWindowPosX);
        PlayerPrefs.SetInt("pY", globals.iWindowPosY);
        PlayerPrefs.SetInt("pZ", globals.iWindowPosZ);
        PlayerPrefs.SetInt("pW", globals.iWindowPosW);
        PlayerPrefs.SetString("Resolution", globals.sResolution ?? "");
        PlayerPrefs.SetString("pkgtype", globals.sPkgType ?? "");

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Wipes every PlayerPrefs key, including keys LoadSettings has not yet migrated, then reloads
    /// so the globals fall back to their defaults.
    /// </summary>
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        LoadPlayerPrefs();
    }

    /// <summary>
    /// Runs only while fav_codes is empty. The six defaults are inserted first and the converted
    /// old list last, so the old list gets the highest id, lists first in ListFavoriteCodes and
    /// becomes the selected favourite.
    /// </summary>
    private void MigrateOldFavouritesToFavCodes()
    {
        try
        {
            var countResult = dbManager.QueryGeneric("SELECT COUNT(*) as count FROM fav_codes");
            int existingCount = 0;
            if (countResult.rows.Count > 0)
                existingCount = System.Convert.ToInt32(countResult.rows[0]["count"]);

            if (existingCount == 0)
            {
                AddDefaultFavouriteCodes();
                // An empty old favourites value still produces a list, with whatever code the
                // converter returns for an empty string.
                var settingsResult = dbManager.QueryGeneric("SELECT favourites FROM tbl_settings LIMIT 1");
                if (settingsResult.rows.Count > 0)
                {
                    string fav = settingsResult.rows[0]["favourites"]?.ToString() ?? "";
                    string convertedCode = objFavourites.GenerateCodeFromDbFavouriteString(fav);
                    var favCode = AddFavoriteCode("[[_FAVOURITE_LIST_DEFAULT_0]]", convertedCode);
                    // No WHERE clause, so every settings row gets the new selected id.
                    dbManager.Execute("UPDATE tbl_settings SET favcode_selected = ?", favCode.id);

                    if(!string.IsNullOrWhiteSpace(fav))
                        Debug.Log($"Migrated old favourites '{fav}' to fav_codes table with ID {favCode.id}");
                    else
                        Debug.Log($"Created empty migrated favourites list with ID {favCode.id}");
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Error during favourites migration: {e}");
        }
    }

    /// <summary>
    /// Each entry goes through AddFavoriteCode, so the stored names are the [[...]] keys that
    /// GetTranslatedFavouriteName later resolves. A failure stops the remaining inserts and is only
    /// logged.
    /// </summary>
    private void AddDefaultFavouriteCodes()
    {
        try
        {
            // Add default favourite codes as requested
            var defaultCodes = new[]
            {
                new { name = "[[_FAVOURITE_LIST_DEFAULT_1]]", code = "0W040O00G00000800000000G0W0020C" },
                new { name = "[[_FAVOURITE_LIST_DEFAULT_2]]", code = "0000qb000000800W50000000000W108" },
                new { name = "[[_FAVOURITE_LIST_DEFAULT_4]]", code = "440W1W00W0000G000000000W0000XIB" },
                new { name = "[[_FAVOURITE_LIST_DEFAULT_3]]", code = "bu020000000O00000000000080100W9" },
                new { name = "[[_FAVOURITE_LIST_DEFAULT_5]]", code = "00000000000C0mM0000000O00G2G00C" },
                new { name = "[[_FAVOURITE_LIST_DEFAULT_6]]", code = "00000000000000000000000000000W_75" }
            };

            foreach (var item in defaultCodes)
            {
                var favCode = AddFavoriteCode(item.name, item.code);
                Debug.Log($"Added default favourite code: {item.name} with ID {favCode.id}");
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Error adding default favourite codes: {e}");
        }
    }

    /// <summary>
    /// Names wrapped in double brackets are treated as text keys: "[[_FAVOURITE_LIST_DEFAULT_1]]"
    /// loses two characters at each end and "_FAVOURITE_LIST_DEFAULT_1" is passed to parser.Txt.
    /// Other names, and null or blank names, are returned unchanged.
    /// </summary>
    public string GetTranslatedFavouriteName(string storedName)
    {
        if (string.IsNullOrWhiteSpace(storedName)) return storedName;
        if (storedName.StartsWith("[[") && storedName.EndsWith("]]"))
        {
            return parser.Txt(storedName.Substring(2, storedName.Length - 4));
        }

        return storedName;
    }

    /// <summary>
    /// Returns every list with the newest id first; null name or code columns become empty strings.
    /// </summary>
    public List<FavCode> ListFavoriteCodes(bool sortByNameAsc = true)
    {
        string sql = "SELECT id, name, code FROM fav_codes ORDER BY id DESC";

        var data = dbManager.QueryGeneric(sql);

        var result = new List<FavCode>(data.rows.Count);
        foreach (var row in data.rows)
        {
            result.Add(new FavCode
            {
                id   = System.Convert.ToInt32(row["id"]),
                name = row["name"]?.ToString() ?? "",
                code = row["code"]?.ToString() ?? ""
            });
        }
        return result;
    }
    /// <summary>
    /// True when Execute reports at least one deleted row; an unknown id returns false.
    /// </summary>
    public bool DeleteFavoriteById(int id)
    {
        var q = dbManager.Execute("DELETE FROM fav_codes WHERE id = ?", id);
        return q > 0;
    }

    /// <summary>
    /// Copies tbl_settings into globals, migrates leftover PlayerPrefs keys into the table, parses
    /// the old favourites string and fills defaults for a first run. It finishes by setting
    /// bSettingsLoadedFromDb and incrementing bDbLoad.
    /// </summary>
    public void LoadSettings()
    {

        string  sFav = "";
        SimpleDataTable result = null;
        bool bNewSettings = false;
                
        Debug.Log("LoadSettings");
        string sSql = 
            "select " +
            "lic, userkey, timing, groups, favourites, owntime1, owntime2, owntime3, owntime4, owntime5, owntime6, owntime7, owntime8, " +
            "owntimes, firsttime, language, random, volume, pgmstate, randompos, " +
            "timing_start, timing_end, timing_mask, notification_sound, meeting, " +
            "bodygroups, goal, goal_day, goal_week, goal_month, favcode_selected, whatsnew, " +
            "lastgroup, positivepos, qualityh264, quality, bg, music " +
            "from tbl_settings";

        // A failing select, for example on an older table without the newer columns, triggers
        // MigrateDb and one retry; a second failure propagates.
        try {
            result = dbManager.QueryGeneric(sSql);
        } catch (Exception e) {
            print(e.ToString());
            MigrateDb();
            result = dbManager.QueryGeneric(sSql);
        }
        globals.srt_subtitles = new string[100];
        globals.srt_begin = new int[100];
        globals.srt_end = new int[100];

        // Every row overwrites the same globals, so with several rows the last one wins. The
        // direct (int) casts only succeed when the value is boxed as int; the later columns are
        // wrapped in try blocks so a failed cast keeps the previous value or the stated fallback.
        foreach (SimpleDataRow s in result.rows)
        {
            string sLicKey;
            sLicKey = s["lic"].ToString();
            // The stored value "nolic" leaves any licence code already in globals untouched.
            if ("nolic" != sLicKey)
            {
                globals.sSettingsLicCode = sLicKey;
            }
            globals.sSettingsUserCode = s["userkey"].ToString();
            globals.iSettingsLanguage = (int)s["language"];

            globals.iSettingsRandomGroups = (int)s["groups"];
            globals.iSettingsTiming = (int)s["timing"];

            globals.sSettingsOwnTime1 = s["owntime1"].ToString().Trim();
            globals.sSettingsOwnTime2 = s["owntime2"].ToString().Trim();
            globals.sSettingsOwnTime3 = s["owntime3"].ToString().Trim();
            globals.sSettingsOwnTime4 = s["owntime4"].ToString().Trim();
            globals.sSettingsOwnTime5 = s["owntime5"].ToString().Trim();
            globals.sSettingsOwnTime6 = s["owntime6"].ToString().Trim();
            globals.sSettingsOwnTime7 = s["owntime7"].ToString().Trim();
            globals.sSettingsOwnTime8 = s["owntime8"].ToString().Trim();

            sFav = s["favourites"].ToString();
            globals.iRandomSettings = (int)s["random"];
            globals.iSettingsTimingOwn = (int)s["owntimes"];
            globals.iFirstTime = (int)s["firsttime"];
            globals.iVolume = (int)s["volume"];
            globals.iPgmState = (int)s["pgmstate"];
            globals.iRandomPos = (int)s["randompos"];

            globals.sSettingsTimingBegin = s["timing_start"].ToString();
            globals.sSettingsTimingEnd = s["timing_end"].ToString();
            globals.iSettingsDayMask = (int)s["timing_mask"];
            globals.iNotificationSound = (int)s["notification_sound"];

            globals.iMeeting = (int)s["meeting"];
            globals.iSettingsBodyGroups = (int)s["bodygroups"];
            globals.iGoal = (globals.Goal)s["goal"];
            globals.iGoalDay = (int)s["goal_day"];
            globals.iGoalWeek = (int)s["goal_week"];
            globals.iGoalMonth = (int)s["goal_month"];
            globals.iSelectedFavouriteId = (int)s["favcode_selected"];
            globals.iWhatsNew = (int)s["whatsnew"];
            try { globals.iSelectedGroup = (int)s["lastgroup"]; }
            catch { globals.iSelectedGroup = 1; }
            // Both 0 and 999 are mapped to group 1.
            if (globals.iSelectedGroup == 0 || 999 == globals.iSelectedGroup) { globals.iSelectedGroup = 1; }

            try { globals.iPositivePos = (int)s["positivepos"]; }
            catch { globals.iPositivePos = 0; }

            try { globals.iEncoding = (int)s["qualityh264"]; }
            catch { /* use default */ }

            try { globals.iQuality = (int)s["quality"]; }
            catch { /* use default */ }

            // 999 is the column default from MigrateDb, so this runs once per database. The
            // quality becomes 2, and an encoding still at 0 becomes 1 in the same pass; both are
            // written back at once.
            bool bQualityMigrated = (globals.iQuality == 999);
            if (bQualityMigrated)
            {
                globals.iQuality = 2;
                try { dbManager.Execute("UPDATE tbl_settings SET quality = ?", globals.iQuality); } catch { }
            }
            if (bQualityMigrated && globals.iEncoding == 0)
            {
                globals.iEncoding = 1;
                try { dbManager.Execute("UPDATE tbl_settings SET qualityh264 = ?", globals.iEncoding); } catch { }
            }

            try { globals.iBackGround = (int)s["bg"]; }
            catch { /* use default */ }

            try { globals.bMusic = ((int)s["music"]) != 0; }
            catch { /* use default */ }
        }

        globals.allFavs = ListFavoriteCodes();

        // The string is the FavStringMake format. Entries equal to 0 or 1999 are dropped, so
        // "4:0:9" gives iFavCount 2 with 4 and 9. int.Parse throws on an empty or non-numeric part
        // such as the gap in "4::9", which ends LoadSettings there.
        if ("" != sFav)
        {
            string[] sFavs = sFav.Split(':');
            globals.iFavCount = 0;
            foreach (string s in sFavs)
            {
                int j = int.Parse(s);
                if (0 != j && 1999 != j)
                {
                    globals.iFavourites[globals.iFavCount++] = j;
                }
            }
            // Bumped only when a favourites string was present, so other code can notice a new
            // list.
            globals.iFavouritechange++;
        }
        // A missing user key, blank or the literal "nokey", is replaced with a generated id, which
        // is saved on the next SaveSettings.
        if ("" == globals.sSettingsUserCode || "nokey" == globals.sSettingsUserCode)
        {
            globals.sSettingsUserCode = globals.GetUniqueID();
        }
        Debug.Log("Departments:" + globals.sDepartments);
        Debug.Log("sDepartment:" + globals.sDepartment);


        // Each older PlayerPrefs key is copied into tbl_settings when it differs from the table
        // value and then deleted, so the move happens once per device.
        if (PlayerPrefs.HasKey("PositivePos"))
        {
            int migratedPositivePos = PlayerPrefs.GetInt("PositivePos", globals.iPositivePos);
            if (migratedPositivePos != globals.iPositivePos)
            {
                globals.iPositivePos = migratedPositivePos;
                dbManager.Execute("UPDATE tbl_settings SET positivepos = ?", globals.iPositivePos);
            }
            PlayerPrefs.DeleteKey("PositivePos");
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("qualityh264"))
        {
            int migratedEncoding = PlayerPrefs.GetInt("qualityh264", globals.iEncoding);
            if (migratedEncoding != globals.iEncoding)
            {
                globals.iEncoding = migratedEncoding;
                dbManager.Execute("UPDATE tbl_settings SET qualityh264 = ?", globals.iEncoding);
            }
            PlayerPrefs.DeleteKey("qualityh264");
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("quality"))
        {
            int migratedQuality = PlayerPrefs.GetInt("quality", globals.iQuality);
            if (migratedQuality != globals.iQuality)
            {
                globals.iQuality = migratedQuality;
                dbManager.Execute("UPDATE tbl_settings SET quality = ?", globals.iQuality);
            }
            PlayerPrefs.DeleteKey("quality");
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("music"))
        {
            int migratedMusic = PlayerPrefs.GetInt("music", 1);
            globals.bMusic = (migratedMusic != 0);
            dbManager.Execute("UPDATE tbl_settings SET music = ?", migratedMusic);
            PlayerPrefs.DeleteKey("music");
            PlayerPrefs.Save();
        }
        // When darkmode is 1 and bg reads as 999, background 13 is chosen; otherwise bg is used,
        // with 0 when only darkmode exists. Both keys are then removed.
        if (PlayerPrefs.HasKey("bg") || PlayerPrefs.HasKey("darkmode"))
        {
            int migratedbg = PlayerPrefs.GetInt("bg", 999);
            if((PlayerPrefs.GetInt("darkmode", 0)==1) && (migratedbg == 999)) 
            {
                globals.iBackGround = 13;
            }
            else
            {
                globals.iBackGround = PlayerPrefs.GetInt("bg", 0);
            }
            dbManager.Execute("UPDATE tbl_settings SET bg = ?", globals.iBackGround);
            if (PlayerPrefs.HasKey("bg"))
            {
                PlayerPrefs.DeleteKey("bg");
            }
            if (PlayerPrefs.HasKey("darkmode"))
            {
                PlayerPrefs.DeleteKey("darkmode");
            }

            PlayerPrefs.Save();
        }


        // Called for its side effect of filling sReporting; the returned flag is ignored here.
        IsReportingActive();

        // Only in random mode 1 is the position checked against the favourite count; 5 with 3
        // favourites resets to 0.
        if (globals.iRandomPos >= globals.iFavCount && 1 == globals.iRandomSettings)
        {
            globals.iRandomPos = 0;
        }

        // Any of these empty or zero values marks the settings as new, and the block below then
        // overwrites the whole group of scheduling defaults in memory. They reach the database
        // only when SaveSettings runs later.
        if (0 == globals.iFirstTime && 0 == globals.iSettingsLanguage)
        {
            globals.iSettingsLanguage = 1;
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime1)
        {
            globals.sSettingsOwnTime1 = "8.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime2)
        {
            globals.sSettingsOwnTime2 = "9.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime3)
        {
            globals.sSettingsOwnTime3 = "10.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime4)
        {
            globals.sSettingsOwnTime4 = "11.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime5)
        {
            globals.sSettingsOwnTime5 = "12.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime6)
        {
            globals.sSettingsOwnTime6 = "13.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime7)
        {
            globals.sSettingsOwnTime7 = "14.50";
            bNewSettings = true;
        }
        if ("" == globals.sSettingsOwnTime8)
        {
            globals.sSettingsOwnTime8 = "15.50";
            bNewSettings = true;
        }
        if (0 == globals.iRandomSettings)
        {
            bNewSettings = true;
        }
        if (0 == globals.iSettingsRandomGroups)
        {
            bNewSettings = true;
        }
        if (0 == globals.iSettingsBodyGroups)
        {
            bNewSettings = true;
        }
        if (bNewSettings == true)
        {
            globals.iRandomSettings = 2;
            globals.iSettingsRandomGroups = 2047;
            globals.iSettingsBodyGroups = 59;

            globals.iSettingsTiming = 60;
            globals.iSettingsDayMask = 31;
            globals.iSettingsTimingOwn = 255;
            globals.iNotificationSound = 1;
            globals.sSettingsTimingBegin = "8.00";
            globals.sSettingsTimingEnd = "17.00";

            globals.iVolume = 100;

            globals.iSettingsRandomGroups = 2047;
            globals.iSettingsBodyGroups = 59;
            globals.iMeeting = 0;
        }
        globals.bSettingsLoadedFromDb = true;
        globals.bDbLoad = globals.bDbLoad + 1;
    }

    /// <summary>
    /// Writes the in-memory settings over every row of tbl_settings, since the UPDATE has no WHERE
    /// clause, then stores the favourites code for the selected list.
    /// </summary>
    public void SaveSettings()
    {
        string sSql = "";

        string sFav = "";
        string sCode = "";

        sFav = FavStringMake();


        // Skips the write while the values still look unset, the same states LoadSettings treats
        // as a new installation, so an incomplete load never overwrites good data.
        if (globals.iRandomSettings == 0)
        {
            return;
        }
        if ("" == globals.sSettingsOwnTime1 ||
            "" == globals.sSettingsOwnTime2 ||
            "" == globals.sSettingsOwnTime3 ||
            "" == globals.sSettingsOwnTime4 ||
            "" == globals.sSettingsOwnTime5 ||
            "" == globals.sSettingsOwnTime6 ||
            "" == globals.sSettingsOwnTime7 ||
            "" == globals.sSettingsOwnTime8
            )
        {
            return;
        }
        // Strings go in as ? parameters in the order of the argument list below, while integers
        // are appended as literals; adding a ? column means adding its argument at the matching
        // position.
        sSql = "UPDATE tbl_settings set lic = ?";
        sSql = sSql + ", userkey = ?";
        sSql = sSql + ", language = " + globals.iSettingsLanguage.ToString();
        sSql = sSql + ", groups = " + globals.iSettingsRandomGroups.ToString();
        sSql = sSql + ", timing = " + globals.iSettingsTiming.ToString();
        sSql = sSql + ", owntimes = " + globals.iSettingsTimingOwn.ToString();
        sSql = sSql + ", owntime1 = ?";
        sSql = sSql + ", owntime2 = ?";
        sSql = sSql + ", owntime3 = ?";
        sSql = sSql + ", owntime4 = ?";
        sSql = sSql + ", owntime5 = ?";
        sSql = sSql + ", owntime6 = ?";
        sSql = sSql + ", owntime7 = ?";
        sSql = sSql + ", owntime8 = ?";
        sSql = sSql + ", favourites = ?";
        sSql = sSql + ", random = " + globals.iRandomSettings.ToString();
        sSql = sSql + ", owntimes = " + globals.iSettingsTimingOwn.ToString();
        sSql = sSql + ", volume = " + globals.iVolume.ToString();
        sSql = sSql + ", pgmstate = " + globals.iPgmState.ToString();
        sSql = sSql + ", randompos = " + globals.iRandomPos.ToString();

        sSql = sSql + ", timing_start = ?";
        sSql = sSql + ", timing_end = ?";
        sSql = sSql + ", timing_mask = " + globals.iSettingsDayMask.ToString();
        sSql = sSql + ", notification_sound = " + globals.iNotificationSound.ToString();
        sSql = sSql + ", meeting = " + globals.iMeeting.ToString();
        sSql = sSql + ", bodygroups = " + globals.iSettingsBodyGroups.ToString();
        sSql = sSql + ", goal = " + ((int)globals.iGoal).ToString();
        sSql = sSql + ", goal_day = " + globals.iGoalDay.ToString();
        sSql = sSql + ", goal_week = " + globals.iGoalWeek.ToString();
        sSql = sSql + ", goal_month = " + globals.iGoalMonth.ToString();
        sSql = sSql + ", favcode_selected = " + globals.iSelectedFavouriteId.ToString();
        sSql = sSql + ", whatsnew = " + globals.iWhatsNew.ToString();
        sSql = sSql + ", lastgroup = " + globals.iSelectedGroup.ToString();
        sSql = sSql + ", positivepos = " + globals.iPositivePos.ToString();
        sSql = sSql + ", qualityh264 = " + globals.iEncoding.ToString();
        sSql = sSql + ", quality = " + globals.iQuality.ToString();
        sSql = sSql + ", bg = " + globals.iBackGround.ToString();
        sSql = sSql + ", music = " + (globals.bMusic ? 1 : 0).ToString();
        // Every save clears firsttime, so a later load no longer treats the settings as a first
        // run.
        sSql   +=  ", firsttime = 0";

        Debug.Log(sSql);
        dbManager.QueryGeneric(sSql,
            globals.sSettingsLicCode,
            globals.sSettingsUserCode,
            globals.sSettingsOwnTime1,
            globals.sSettingsOwnTime2,
            globals.sSettingsOwnTime3,
            globals.sSettingsOwnTime4,
            globals.sSettingsOwnTime5,
            globals.sSettingsOwnTime6,
            globals.sSettingsOwnTime7,
            globals.sSettingsOwnTime8,
            sFav,
            (globals.sSettingsTimingBegin).ToString(),
            (globals.sSettingsTimingEnd).ToString());

        sCode = objFavourites.GenerateCodeFromFavourites();
        // The selected list's code is regenerated from the current favourites; an id with no row,
        // such as 0, changes nothing.
        UpdateFavoriteCodeById(globals.iSelectedFavouriteId, sCode);

        Debug.Log("SaveSettings UpdateFavoriteCodeById id:" + globals.iSelectedFavouriteId.ToString() + " Code;" + sCode);
    }

    /// <summary>
    /// Appends a view with the current Unix time in seconds, then closes the connection, copies
    /// user.db over user2.db and opens the connection again. The copy happens while no connection
    /// from this object is open.
    /// </summary>
    public void LogView(int ivideo, int iStatus)
    {
        string  sSql = "";

        sSql = "INSERT INTO tbl_views(timestamp, video, status) VALUES(strftime('%s','now'), " + ivideo.ToString() + ", " + iStatus.ToString() + ")";
        dbManager.QueryGeneric(sSql);


        // Status 1 clears bFirstQueryDone.
        if (1 == iStatus)
        {
            globals.bFirstQueryDone = false;
        }

        dbManager.Close();
        
        System.IO.File.Copy(Application.persistentDataPath + "/user.db", Application.persistentDataPath + "/user2.db", true);

        dbManager.Initialize(true);
    }

    public void Close()
    {
        dbManager.Close();
    }

    public void Init()
    {
        dbManager.Initialize(true);
    }
    /// <summary>
    /// The lower bound is inclusive here but exclusive in the other counters, so a view stamped
    /// exactly at lBegin counts here and not in QueryCountMax or QueryTotalCount. Every counter
    /// returns 0 when no row comes back.
    /// </summary>
    public int QueryCount(long lBegin, long lEnd)
    {
        string sSql = "";
        int iCount = 0;

        sSql = "select count(*) as exCount from tbl_views WHERE timestamp>=" + lBegin.ToString() + " AND timestamp<" + lEnd.ToString() + "  and status=1";
        var sqlQuery = dbManager.QueryGeneric(sSql);

        foreach (SimpleDataRow s in sqlQuery.rows)
        {
            iCount = (int)s["exCount"];
        }
        return iCount;
    }
    public int QueryCountMax(long lBegin, long lEnd)
    {
        string sSql = "";
        int iCount = 0;

        sSql = "select count(*) as exCount from tbl_views WHERE timestamp>" + lBegin.ToString() + " AND timestamp<" + lEnd.ToString() + "  and status=1";
        var sqlQuery = dbManager.QueryGeneric(sSql);

        foreach (SimpleDataRow s in sqlQuery.rows)
        {
            iCount = (int)s["exCount"];
        }
        return iCount;
    }

    /// <summary>
    /// Counts distinct userkey values among status-1 views strictly inside the range.
    /// </summary>
    public int QueryUserCount(long lBegin, long lEnd)
    {
        string sSql = "";
        int iCount = 0;

        sSql = "select count(distinct userkey) as usercount from tbl_views WHERE timestamp>" + lBegin.ToString() + " AND timestamp<" + lEnd.ToString() + "  and status=1";
        var sqlQuery = dbManager.QueryGeneric(sSql);

        foreach (SimpleDataRow s in sqlQuery.rows)
        {
            iCount = (int)s["usercount"];
        }
        return iCount;
    }

    /// <summary>
    /// Counts distinct UTC calendar dates, because date(..., 'unixepoch') works in UTC; views at
    /// 23:30 and at 00:30 the next morning UTC count as 2 days.
    /// </summary>
    public int QueryTotalDays(long lBegin, long lEnd)
    {
        string sSql = "";
        int iCount = 0;

        sSql = "select count(*) as days from (select distinct  strftime('%Y-%m-%d',date(timestamp,'unixepoch')) from tbl_views WHERE timestamp>" + lBegin.ToString() + " AND timestamp<" + lEnd.ToString() + "  and status=1)";
        var sqlQuery = dbManager.QueryGeneric(sSql);

        foreach (SimpleDataRow s in sqlQuery.rows)
        {
            iCount = (int)s["days"];
        }
        return iCount;
    }

    public int QueryTotalCount(long lBegin, long lEnd)
    {
        string sSql = "";
        int iCount = 0;

        sSql = "select count(*) as excount from tbl_views WHERE timestamp>" + lBegin.ToString() + " AND timestamp<" + lEnd.ToString() + "  and status=1";
        var sqlQuery = dbManager.QueryGeneric(sSql);

        foreach (SimpleDataRow s in sqlQuery.rows)
        {
            iCount = (int)s["excount"];
        }
        return iCount;
    }


    /// <summary>
    /// Writes the value into every settings row.
    /// </summary>
    public void NextViewSet(long lNextView)
    {
        string sSql = "";
        sSql = "UPDATE tbl_settings SET nextview = " + lNextView.ToString();
        dbManager.QueryGeneric(sSql);
    }

    /// <summary>
    /// Returns false when iVideo is among the last iDeep completed views, newest first, and true
    /// otherwise. With recent videos 5, 9, 2 and iDeep 3, video 9 gives false and video 7 gives
    /// true. It also replaces the three subtitle arrays with fresh 100-slot arrays.
    /// </summary>
    public bool CheckExHistory(int iVideo, int iDeep)
    {
        SimpleDataTable result = null;
        result = dbManager.QueryGeneric("select video from tbl_views where status = 1 order by timestamp desc limit " + (iDeep).ToString());


        globals.srt_subtitles = new string[100];
        globals.srt_begin = new int[100];
        globals.srt_end = new int[100];

        foreach (SimpleDataRow s in result.rows)
        {
            if(iVideo == (int)s["video"])
            {
                return false;
            }

        }
        return true;
    }

    /// <summary>
    /// Builds a JSON array of status-1 views after lBegin with the video field always 0, for
    /// example [{"ts":100,"v":0,"s":1}] with newline separators. No matching rows give "[", two
    /// newlines and "]".
    /// </summary>
    public string GetUploadData(long lBegin)
    {
        string sSql = "";
        string sData = "";
        string sRet = "";

        sSql = "select timestamp, 0 as video, status from tbl_views WHERE timestamp>" + lBegin.ToString() + " AND status=1 ORDER BY timestamp";
        Debug.Log(sSql);
        var sqlQuery = dbManager.QueryGeneric(sSql);
        
        foreach (SimpleDataRow s in sqlQuery.rows)
        {
            if ("" != sData)
            {
                sData = sData + ",\n";
            }

            sRet = "{\"ts\":" + s["timestamp"].ToString() + ",";
            sRet = sRet + "\"v\":" + s["video"].ToString() + ",";
            sRet = sRet + "\"s\":" + s["status"].ToString() + "}";
            
            sData = sData + sRet;

        }

        sData = "[\n" + sData + "\n]";


        return sData;
    }

    /// <summary>
    /// Fills sReporting once from globals.GetRegKeyLM when empty and flags PlayerPrefs for saving
    /// when that finds a value. Reporting counts as active only when the department name is longer
    /// than 3 characters, so the "-" default is inactive.
    /// </summary>
    bool IsReportingActive()
    {
        if("" == globals.sReporting)
        {
            globals.sReporting = globals.GetRegKeyLM("reportserver");
            if ("" != globals.sReporting)
            {
                globals.bPrefsNeedSave = true;
            }
        }

        if (globals.sDepartment.Length > 3)
        {
            Debug.Log("Reporting2 30s sec pre delay");
            return true;
        }
        else
        {
            Debug.Log("Reporting2 No department defined");
        }

        return false;
    }

    /// <summary>
    /// Percent-encodes every character, so "A b" becomes %41%20%62. Uri.HexEscape throws for
    /// characters above U+00FF.
    /// </summary>
    string ownencode(string strIn)
    {
        string encodedData = "";
        for (int i = 0; i < strIn.Length; i++)
        {
            char charToEncode = strIn[i];
            encodedData += System.Uri.HexEscape(charToEncode);
        }
        return encodedData;
    }
    
    /// <summary>
    /// Encodes to UTF-8 and keeps ASCII bytes as they are while percent-escaping the rest, so "é"
    /// becomes %C3%A9.
    /// </summary>
    public string EncodeUnicode(string s)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        return string.Join("", bytes.Select(b =>
            b <= 0x7F
                ? ((char)b).ToString()
                : Uri.HexEscape((char)b)));
    }

    /// <summary>
    /// Runs for the app's lifetime. It waits 5 s, then polls until the licence code has 20
    /// characters, because the URLs use its first 20. Each round first waits 30 s; an inactive
    /// round adds an hour, and a round that completes the upload step adds three hours.
    /// </summary>
    IEnumerator Upload()
    {

        string url = "";
        string jsondata = "";
        int iLastView = 0;


        yield return new WaitForSeconds(5f);
        Debug.Log("Reporting2 init delay done");

        while (globals.sSettingsLicCode.Length < 20)
        {
            yield return new WaitForSeconds(5f);
        }
        Debug.Log("Reporting2 Lic ok");

        while (true) {
            yield return new WaitForSeconds((float)30.0);
            Debug.Log("Reporting2 30s sec pre delay");
            if (false == IsReportingActive()){
                Debug.Log("Reporting2 is not active");
                yield return new WaitForSeconds((float)3600.0);
                continue;
            }
            Debug.Log("Reporting2 is active");
            string department = globals.sDepartment;
            if ("" == globals.sDepartment)
            {
                department = "-";
            }
            else
            {
                department = globals.sDepartment;
            }


            url = globals.ServerUrl(globals.sReportingServer) + "/get_ref/" + globals.sSettingsLicCode.Substring(0, 20) + "/" + globals.GetUserKey()+ "/" + globals.sSettingsUserCode + "/" + UnityWebRequest.EscapeURL(department) + "?fix=1";
            
            // The licence prefix is replaced before logging.
            Debug.Log("lastid:" + url.Replace(globals.sSettingsLicCode.Substring(0, 20), "****"));

            var wwwx = UnityWebRequest.Get(url);
            wwwx.timeout = 50;

            yield return wwwx.SendWebRequest();
            // Only connection errors are handled here; an HTTP error reply falls through and is
            // read as text, which then fails the OK check.
            if (wwwx.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.Log(wwwx.error);
                wwwx.Dispose();
            }
            else
            {
                jsondata = wwwx.downloadHandler.text;
                wwwx.Dispose();
                // The reply must start with "OK" followed by one separator character and the last
                // id the server already holds; anything else, a shorter reply included, skips this
                // round and retries after the 30 s wait.
                if (jsondata.Length > 2 && "OK" == jsondata.Substring(0, 2))
                {
                    Debug.Log("LastView succeed:" + jsondata);
                    // The number starts after "OK" and one separator, so "OK:123" yields 123. If
                    // parsing fails, iLastView becomes 0 and every completed view with a positive
                    // timestamp is uploaded.
                    int.TryParse(jsondata.Substring(3), out iLastView);
                    Debug.Log("iLastview:" + iLastView.ToString());
                }
                else
                {
                    Debug.Log("LastView failed!:" + jsondata);
                    continue;
                }

                jsondata = GetUploadData(iLastView);

                url = globals.ServerUrl(globals.sReportingServer) + "/upload/" + globals.sSettingsUserCode;
                Debug.Log("reporting server:" + url);


                // Any reply past the OK check reaches the three-hour wait below, whether the
                // upload succeeded or failed.
                if (url.Length > 10)
                {
                    WWWForm form = new WWWForm();

                    form.AddField("data", jsondata);

                    wwwx = UnityWebRequest.Post(url, form);
                    wwwx.timeout = 50;

                    yield return wwwx.SendWebRequest();

                    if (wwwx.isNetworkError || wwwx.isHttpError)
                    {
                        Debug.Log(wwwx.error);
                    }
                    else
                    {
                        jsondata = wwwx.downloadHandler.text;
                        if ("OK" == jsondata)
                        {
                            Debug.Log("Form upload complete!:" + jsondata);
                        }
                        else
                        {
                            Debug.Log("Upload failed!:" + jsondata);
                        }
                    }
                    wwwx.Dispose();
                }
                yield return new WaitForSeconds((float)3 * 60 * 60);
            }
        }
    }

    /// <summary>
    /// The INITIAL view also runs LogView's close, copy and reopen of the database once at startup.
    /// </summary>
    void Start()
    {
        LogView(0, (int)globals.ExStatus.INITIAL);
        StartCoroutine(Upload());
    }
    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        // Same save conditions as Update, so pending changes requested during the last frame are
        // still written on exit.
        if (globals.bSettingsNeedSave && globals.iProgramState != 0 && false == globals.bSaveDisable)
        {
            SaveSettings();
            globals.bSettingsNeedSave = false;
        }
        if (globals.bPrefsNeedSave) { SavePlayerPrefs(); globals.bPrefsNeedSave = false; }
    }
    // Update is called once per frame
    void Update()
    {
        // Saves, PlayerPrefs writes and reloads happen here when their flags are set; the flags
        // are cleared afterwards, and a throwing call leaves its flag set, so it is retried on the
        // next frame.
        if (globals.bSettingsNeedSave && globals.iProgramState != 0 && false == globals.bSaveDisable)
        {
            SaveSettings();
            globals.bSettingsNeedSave = false;
        }
        if (globals.bPrefsNeedSave) { SavePlayerPrefs(); globals.bPrefsNeedSave = false; }

        if (globals.bSettingsNeedLoad)
        {
            LoadSettings();
            globals.bSettingsNeedLoad = false;
        }
    }
}
