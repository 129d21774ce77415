/*
 * Holds the app's shared state as plain static fields: settings, PlayerPrefs values, screen
 * states, favourites, player and download flags. The other classes read and write these fields
 * directly, and nothing here locks them. The exercise catalogue is parsed from a text resource on
 * first use and then cached, sorted by group and slot. All exercise lookups go through that cache:
 * slot to id, release check, type, remote file name and download checks. initRandomPool builds a
 * shuffled pool from the random settings and GetRandomVideo then walks it. Time, licence-code,
 * platform and server-URL helpers are plain functions over these values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Shared state of the app: settings, screen states, the exercise catalogue, the random pool,
/// licence check, time and server helpers.
/// </summary>
public static class globals
{
    public enum eMainState
    {
        eLanguage = 0,
        eRegister = 1,
        eSettings = 2,
        ePrograms = 3,
        eTiming = 4,
        eStatistics = 5,
        ePlayer = 7,
        eBuy = 8,
        eExiting = 11,
        eAccountDeleted = 12
    }

    // settings.cs names for the same screen states
    public enum programState
    {
        Email = 1,
        Settings = 2,
        LoadDbDone = 9  // no panel; MenuHandler moves on to eAccountDeleted
    }

    // register sub-views; 0 is the activation e-mail view, 5 the department list (statistics.cs)
    public enum regState
    {
        eCodeRequest = 1,
        eEula = 2,
        eStandaloneLicenseNone = 3,
        eStandaloneNoDocker = 4,
        ePlayerLoad = 5
    }

    public enum Goal
    {
        GOAL_NO = 0,
        GOAL_DAY = 1,
        GOAL_WEEK = 2,
        GOAL_MONTH = 3
    }

    // tbl_views.status; 1 is a played view
    public enum ExStatus
    {
        INITIAL = 0
    }

    // iEncoding (column qualityh264, 0 migrates to H264) and iQuality (999 migrates to 2)
    public enum videoSystem
    {
        /// <summary>
        /// The encoding and quality members share values (H265 and QualityLow are both 0, VP8 and
        /// QualityHigh both 2), so a number only has meaning next to the field it came from:
        /// iEncoding or iQuality.
        /// </summary>
        EnumEncodingH265 = 0,
        EnumEncodingH264 = 1,
        EnumEncodingVP8 = 2,
        EnumQualityLow = 0,
        EnumQualityMedium = 1,
        EnumQualityHigh = 2
    }

    //settings (tbl_settings)
    public static string sSettingsLicCode = "";
    public static string sSettingsUserCode = "";
    public static int iSettingsLanguage;
    public static int iSettingsRandomGroups;
    public static int iSettingsTiming;
    public static int iSettingsTimingOwn;
    public static string sSettingsOwnTime1 = "";
    public static string sSettingsOwnTime2 = "";
    public static string sSettingsOwnTime3 = "";
    public static string sSettingsOwnTime4 = "";
    public static string sSettingsOwnTime5 = "";
    public static string sSettingsOwnTime6 = "";
    public static string sSettingsOwnTime7 = "";
    public static string sSettingsOwnTime8 = "";
    public static string sSettingsTimingBegin = "";
    public static string sSettingsTimingEnd = "";
    public static int iSettingsDayMask;
    public static int iSettingsBodyGroups;
    public static int iRandomSettings;
    public static int iFirstTime;
    public static int iVolume;
    public static int iPgmState;
    public static int iRandomPos;
    public static int iNotificationSound;
    public static int iMeeting;
    public static Goal iGoal = Goal.GOAL_NO;
    public static int iGoalDay;
    public static int iGoalWeek;
    public static int iGoalMonth;
    public static int iSelectedFavouriteId;
    public static int iWhatsNew;
    /// <summary>
    /// AllFilesDownloaded compares catalogue groups against this value, so until it is set only
    /// rows whose group is 999 are checked.
    /// </summary>
    public static int iSelectedGroup = 999;
    public static int iPositivePos;
    public static int iEncoding;
    public static int iQuality;
    public static int iBackGround;
    public static bool bMusic;

    //PlayerPrefs
    public static int iModeAutorun;
    public static int iDebugMode;
    public static int iHrMode;
    public static string sEmail = "";
    public static int iAccountDeleted;
    public static string sLicType = "";
    public static int iEulaRev = 1;
    public static string sDepartments = "---";
    public static string sDepartment = "-";
    public static string sDepartmentsPrev = "";
    public static string sReporting = "";
    public static int iReportingCheck;
    public static int iReportUpload;
    public static string sMediaVersion = "";
    public static int iLastEx;
    public static int iWindowPosX;
    public static int iWindowPosY;
    public static int iWindowPosZ;
    public static int iWindowPosW;
    public static string sResolution = "";
    public static string sPkgType = "";

    //favourites
    public static int[] iFavourites = new int[100];
    public static int iFavCount;
    public static int iFavouritechange;
    public static List<FavCode> allFavs = new List<FavCode>();
    public static bool bFavouritesView;
    public static bool bReloadFavourites;

    //load/save requests and states
    public static bool bSettingsNeedSave;
    public static bool bSettingsNeedLoad;
    public static bool bPrefsNeedSave;
    public static bool bSaveDisable;
    public static bool bSettingsLoaded;
    public static bool bSettingsLoadedFromDb;
    public static int bDbLoad;  // counter of DB loads
    public static bool bInitReady;
    public static int iProgramState;
    public static int iProgramStateLast;
    public static int iProgramStateSub;
    public static int iRegisterState;
    public static bool bHelp;
    public static int iNotifyCount;
    public static int iNotificationDelay;
    public static string sMessageBoxMessage = "";
    public static bool bSilentQuit;
    /// <summary>
    /// ExitTimerReset restores this same starting value; change both together.
    /// </summary>
    public static float currCountdownValue = 720;

    //licence
    public static bool bLicOk;
    public static bool bActivationEmail = true;
    public static bool bStandalone;
    public static bool bPersonalLicencing = true;
    public static bool bBuyDelay;
    public static bool bFullMsi;
    public static DateTime dtLicenceValid;

    //player, programs and downloads
    public static int iSelectedVideo;
    public static int iCurrentVideo;
    public static int iPlayCount = 0;
    public static float fGoalStateBeforeSet;
    public static bool bVideoPrepared;
    public static bool bDownloadAll;
    public static bool bDownloading;
    public static int iDownloadStatus;
    public static int iDownloadProgress;
    public static int iExIconChanges;
    public static bool bUsePrivateMediaServers = false;
    public static string sDataPath = "";
    public static string imgEnd = "img_end.jpg";
    public static bool imgEndChanged = true;
    public static bool bGuiSmallScreen;
    /// <summary>
    /// The pool is empty and its size 0 until initRandomPool runs, so GetRandomVideo returns 0
    /// before then.
    /// </summary>
    public static int[] iRandomPool = new int[0];
    public static int iRandomPoolSize;
    public static int iRandomize;

    //subtitles and durations (dbSrt)
    public static string[] srt_subtitles = new string[100];
    public static int[] srt_begin = new int[100];
    public static int[] srt_end = new int[100];
    public static int iSubtitleRows;
    public static Dictionary<int, long> VideoDurations = new Dictionary<int, long>();

    //statistics, goals, departments
    public static bool bStatCompany;
    public static bool bFirstQueryDone;
    public static bool bInitDepartments;
    public static bool bDepartmentSearch;
    public static string sDepartmentSearch = "";
    public static int iCalculateGoal;
    public static bool bGoalReached;

    //servers
    public static string sReportingServer = "https://reporting.samplevendor.example";
    public static string sReportingServerHr = "https://reporting.samplevendor.example";
    public static string sServerUrl = "";   // -server <base-url>, "" = off

    /// <summary>
    /// Arguments are read in pairs and the last "-server" wins. A "-server" in the final position
    /// has no value after it, so the loop bound skips it.
    /// </summary>
    static globals()
    {
        string[] cmd = Environment.GetCommandLineArgs();
        for (int c = 0; c + 1 < cmd.Length; c++)
        {
            if (cmd[c] == "-server") sServerUrl = cmd[c + 1];
        }
    }

    /// <summary>
    /// With -server, https://host/path becomes base-url/host/path; otherwise url as it is.
    /// </summary>
    public static string ServerUrl(string url)
    {
        int i = url.IndexOf("://");
        if ("" == sServerUrl || i < 0) return url;
        return sServerUrl.TrimEnd('/') + "/" + url.Substring(i + 3);
    }

    //--------------------------------------
    // exercise catalogue (Resources/Data/catalogue.txt)
    class exRow
    {
        /// <summary>
        /// One catalogue line: id, group, slot, type, body mask, release date (yyyy-MM-dd) and
        /// remote name, in that column order.
        /// </summary>
        public int iId, iGroup, iSlot, iType, iBody;
        public DateTime dtRelease;
        public string sRemote;
    }

    /// <summary>
    /// Null until the first successful Catalogue call; after that it is reused and never reloaded.
    /// </summary>
    static List<exRow> exRows;

    /// <summary>
    /// If the resource is missing, a new empty list is returned and nothing is cached, so the next
    /// call tries again. A field that fails to parse throws out of this call; exRows is already
    /// assigned by then, so later calls return the rows read so far, unsorted.
    /// </summary>
    static List<exRow> Catalogue()
    {
        if (exRows != null) return exRows;
        TextAsset ta = Resources.Load("Data/catalogue") as TextAsset;
        if (ta == null) return new List<exRow>();
        exRows = new List<exRow>();
        foreach (string sLine in ta.text.Split('\n'))
        {
            // Trim removes the trailing '\r' of CRLF files. Lines with fewer than seven fields or
            // starting with '#' are skipped, and extra fields are ignored.
            string[] p = sLine.Trim().Split(';');
            if (p.Length < 7 || p[0].StartsWith("#")) continue;
            exRow r = new exRow();
            r.iId = int.Parse(p[0]);
            r.iGroup = int.Parse(p[1]);
            r.iSlot = int.Parse(p[2]);
            r.iType = int.Parse(p[3]);
            r.iBody = int.Parse(p[4]);
            r.dtRelease = DateTime.ParseExact(p[5], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            r.sRemote = p[6];
            exRows.Add(r);
        }
        // Sorting by group and then slot lets GetExNumberSub index a group's rows by position,
        // because FindAll keeps this order.
        exRows.Sort((a, b) => a.iGroup != b.iGroup ? a.iGroup - b.iGroup : a.iSlot - b.iSlot);
        return exRows;
    }

    static exRow FindEx(int iEx)
    {
        return Catalogue().Find(r => r.iId == iEx);
    }

    public static void SetNames()
    {
        // Parses the catalogue early so the first lookup does not pay for it.
        Catalogue();
    }

    /// <summary>
    /// Exercise id at a 1-based slot of a group; after the last one 1999 (download-all tile),
    /// then 0.
    /// </summary>
    public static int GetExNumberSub(int iGroup, int iSlot)
    {
        // The position in the group counts, not the iSlot value. If group 2 has slots 1, 3 and 7,
        // then slot 2 gives the id of the slot-3 row, slot 4 gives 1999 and slot 5 gives 0.
        List<exRow> rows = Catalogue().FindAll(r => r.iGroup == iGroup);
        if (iSlot >= 1 && iSlot <= rows.Count) return rows[iSlot - 1].iId;
        if (rows.Count > 0 && iSlot == rows.Count + 1) return 1999;
        return 0;
    }

    public static bool CheckReleaseSchedule(int iEx)
    {
        // Unknown ids are never released. dtRelease is midnight with no time zone, so an exercise
        // counts from the start of that day on the local clock.
        exRow r = FindEx(iEx);
        return r != null && r.dtRelease <= DateTime.Now;
    }

    public static int GetExType(int iEx)
    {
        exRow r = FindEx(iEx);
        return r == null ? 0 : r.iType;
    }

    public static string GetFileExtension()
    {
        // DownloadCheck, GetFilename and RemoveDownloadedMediaFiles all build names with this one
        // extension.
        return ".mp4";
    }

    // remote name on the media server
    public static string GetFilename(string sFile)
    {
        int iEx;
        // A known numeric id maps to its remote name (id 12 with remote "x" gives "x.mp4"). Any
        // other text, such as "intro", is kept as given ("intro.mp4").
        exRow r = int.TryParse(sFile, out iEx) ? FindEx(iEx) : null;
        return (r == null ? sFile : r.sRemote) + GetFileExtension();
    }

    // same path as downloader.cs saves and vplayer.cs plays
    public static bool DownloadCheck(int iEx)
    {
        // Local files are named by id, not by remote name. SetDataPath must run first; with
        // sDataPath empty the check looks for "/12.mp4".
        return File.Exists(sDataPath + "/" + iEx + GetFileExtension());
    }

    // every released exercise of the selected group is on disk
    public static bool AllFilesDownloaded()
    {
        // Unreleased exercises are not required. A group with no rows gives true.
        foreach (exRow r in Catalogue())
        {
            if (r.iGroup == iSelectedGroup && CheckReleaseSchedule(r.iId) && !DownloadCheck(r.iId))
                return false;
        }
        return true;
    }

    public static void RemoveDownloadedMediaFiles()
    {
        if (!Directory.Exists(sDataPath)) return;
        foreach (string sFile in Directory.GetFiles(sDataPath, "*" + GetFileExtension()))
        {
            int iEx;
            // Only files whose name is a whole number, as DownloadCheck creates, are deleted;
            // other .mp4 files in the folder stay.
            if (int.TryParse(Path.GetFileNameWithoutExtension(sFile), out iEx))
                File.Delete(sFile);
        }
    }

    //--------------------------------------
    // random pool
    static System.Random rnd = new System.Random();
    /// <summary>
    /// Read position in iRandomPool. It keeps advancing across GetRandomVideo calls and is reset
    /// only by initRandomPool.
    /// </summary>
    static int iRandomNext;

    /// <summary>
    /// Released exercises of the random mode (favourites, groups or body groups), filtered by
    /// the sitting/standing bits, in random order.
    /// </summary>
    public static void initRandomPool()
    {
        List<int> pool = new List<int>();
        int iPosture = 0;
        // Posture 0 means no posture filter. With one or both bits set, the final filter keeps
        // only exercises whose type shares a bit with it.
        if ((iRandomSettings & Constants.RANDOM_SITTING) > 0) iPosture |= Constants.EXTYPE_SIT;
        if ((iRandomSettings & Constants.RANDOM_STANDING) > 0) iPosture |= Constants.EXTYPE_STAND;

        // favourites need at least 3, as in playlist.cs
        if ((iRandomSettings & Constants.RANDOM_FAVOURITES) > 0 && iFavCount >= 3)
        {
            // Favourite ids missing from the catalogue are dropped. Duplicate favourites stay in,
            // which makes them more likely to come up.
            for (int i = 0; i < iFavCount; i++)
                if (FindEx(iFavourites[i]) != null) pool.Add(iFavourites[i]);
        }
        else
        {
            bool bBody = (iRandomSettings & Constants.RANDOM_BODY_GROUPS) > 0;
            // body groups carry their own posture bits (1 sit, 2 stand)
            if (bBody) iPosture |= iSettingsBodyGroups & 3;
            foreach (exRow r in Catalogue())
            {
                // Take iSettingsBodyGroups 13 (binary 1101): bit 1 adds sitting to the posture,
                // the mask 12 remains, and a row whose body is 4 is in. In group mode, bit (group
                // - 1) selects a group, so group 3 needs bit value 4.
                bool bIn = bBody ? (r.iBody & iSettingsBodyGroups & ~3) != 0
                    : (iSettingsRandomGroups & (1 << (r.iGroup - 1))) != 0;
                if (bIn) pool.Add(r.iId);
            }
        }
        pool.RemoveAll(i => !CheckReleaseSchedule(i) || (iPosture != 0 && (GetExType(i) & iPosture) == 0));

        // A Fisher-Yates shuffle: each position swaps with a random earlier or equal one, giving
        // every order the same chance.
        for (int i = pool.Count - 1; i > 0; i--)
        {
            int j = rnd.Next(i + 1);
            int t = pool[i]; pool[i] = pool[j]; pool[j] = t;
        }
        iRandomPool = pool.ToArray();
        iRandomPoolSize = iRandomPool.Length;
        iRandomNext = 0;
    }

    // next id of the pool, not the one now playing unless it is the only one; offline only
    // downloaded ones; 0 when none
    public static int GetRandomVideo()
    {
        // When ServiceConnectionManager has no instance, the app is treated as online. The loop
        // tries each pool entry at most once per call.
        bool bOffline = ServiceConnectionManager.Instance != null && !ServiceConnectionManager.Instance.IsServiceAvailable;
        for (int n = 0; n < iRandomPoolSize; n++)
        {
            // With pool [5, 8], the current video 5 and the cursor at 0: 5 is skipped, 8 is
            // returned, and the cursor ends at 2.
            int iEx = iRandomPool[iRandomNext++ % iRandomPoolSize];
            if ((iEx != iCurrentVideo || 1 == iRandomPoolSize) && (!bOffline || DownloadCheck(iEx))) return iEx;
        }
        return 0;
    }

    //--------------------------------------
    // time: Unix seconds (UTC), local wall-clock input
    static readonly DateTime dtEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long ToUnixTime(DateTime dt)
    {
        // Local and Unspecified times are converted from local time to UTC first. The cast cuts
        // off fractions of a second toward zero.
        return (long)(dt.ToUniversalTime() - dtEpoch).TotalSeconds;
    }

    public static DateTime FromUnixTime(long lSeconds)
    {
        // Returns a local-time DateTime, the inverse of ToUnixTime to the whole second.
        return dtEpoch.AddSeconds(lSeconds).ToLocalTime();
    }

    public static int GetEpoch()
    {
        return (int)ToUnixTime(DateTime.UtcNow);
    }

    public static void ExitTimerReset()
    {
        currCountdownValue = 720;
    }

    //--------------------------------------
    // licence: 20-char key, 5-digit days since 1970, 5-char check (as license.cs)
    public static DateTime LicenceValidate(string sCode)
    {
        // Any failure gives default(DateTime), the minimum value, which callers can test for. The
        // check characters are compared before the days are parsed.
        if (sCode == null || 30 != sCode.Length) return default(DateTime);
        string sKey = sCode.Substring(0, 20);
        string sDays = sCode.Substring(20, 5);
        long lDays;
        // The check is the first five characters of license.Md5Sum over the key, the days and a
        // fixed suffix. NumberStyles.None allows digits only, with no sign or spaces.
        if (license.Md5Sum(sKey + sDays + "YOUR_LICENSE_SALT").Substring(0, 5) != sCode.Substring(25, 5)
            || !long.TryParse(sDays, System.Globalization.NumberStyles.None, null, out lDays))
            return default(DateTime);
        // Days become seconds since 1970, for example 19000 × 86400 = 1,641,600,000, which is then
        // converted to local time.
        return FromUnixTime(lDays * 60 * 60 * 24);
    }

    public static DateTime LicenceValidUntilDate(DateTime dt)
    {
        // Returns its argument unchanged.
        return dt;
    }

    // pkg.lic beside the app, "" when absent
    public static string GetPkgLic()
    {
        // The file sits in the folder above Application.dataPath. Its contents are trimmed so a
        // trailing newline does not reach the code check.
        string sFile = Application.dataPath + "/../pkg.lic";
        return File.Exists(sFile) ? File.ReadAllText(sFile).Trim() : "";
    }

    public static void SetLicMode()
    {
        // The same three values are set on every call, whatever the licence or package.
        bPersonalLicencing = true;
        bActivationEmail = true;
        bStandalone = false;
    }

    //--------------------------------------
    // places and device
    public static void SetDataPath()
    {
        sDataPath = Application.persistentDataPath;
    }

    public static bool isSmallScreen()
    {
        // Only the operating system decides this; the actual screen size is not looked at.
        return OperatingSystem.IsAndroid() || OperatingSystem.IsIOS();
    }

    public static DeviceOrientation Orientation
    {
        // A square screen counts as LandscapeLeft. No other orientation is ever returned.
        get { return Screen.height > Screen.width ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeLeft; }
    }

    public static string GetPlatform()
    {
        // Any system not matched below is reported as "linux".
        if (OperatingSystem.IsWindows()) return "windows";
        if (OperatingSystem.IsMacOS()) return "mac";
        if (OperatingSystem.IsAndroid()) return "android";
        if (OperatingSystem.IsIOS()) return "ios";
        return "linux";
    }

    // help picture suffix per language id (FlagIcon.cs order)
    public static string GetLanguageCode(int iLanguage)
    {
        string[] sCodes = { "en", "fi", "en", "fisv", "ru", "da", "et", "svsv", "no", "pl", "de", "es", "zh", "nl", "ja", "fr" };
        // Id 0, out-of-range ids and id 2 all give "en"; for example, 4 gives "ru".
        return (iLanguage > 0 && iLanguage < sCodes.Length) ? sCodes[iLanguage] : "en";
    }

    public static string GetUniqueID()
    {
        // A new 32-hex-character value on every call, so unlike GetUserKey it cannot identify an
        // installation twice.
        return Guid.NewGuid().ToString("N");
    }

    // installation key: this machine and user
    public static string GetUserKey()
    {
        // The same machine name and user name always give the same 16 characters.
        return license.Md5Sum(Environment.MachineName + "/" + Environment.UserName).Substring(0, 16);
    }

    // HKLM value through terms.cs, "" where there is no registry
    public static string GetRegKeyLM(string sValue)
    {
        try
        {
            // A null registry value becomes "". Only PlatformNotSupportedException is caught;
            // other errors reach the caller.
            return terms.GetRegKeyLM(sValue) ?? "";
        }
        catch (PlatformNotSupportedException)
        {
            return "";
        }
    }
}
