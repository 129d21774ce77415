/*
 * Keeps the app's settings and view history in a SQLite database through a SimpleSQLManager,
 * copying values between tbl_settings and static fields on globals. LoadSettings reads the
 * settings columns into globals and rebuilds the favourites array from a colon-separated string.
 * SaveSettings writes the same fields back, using FavStringMake to produce that string again.
 * LogView appends viewing events to tbl_views, and the Query methods and CheckExHistory read them
 * back, counting only rows with status 1. Init and Close pass straight through to the manager.
 */
using UnityEngine;
using SimpleSQL;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using System;
using System.Net.Http;

public class dbCompany : MonoBehaviour
{
	public SimpleSQLManager dbManager;


	/// <summary>
	/// Joins the first iFavCount entries of globals.iFavourites with ':' between them. For example,
	/// a count of 3 holding 101, 104 and 111 gives "101:104:111", and a count of 0 gives "".
	/// LoadSettings splits this same format.
	/// </summary>
	string FavStringMake()
	{
		int i = 0;
		string sReturn = "";

		for( ; i < globals.iFavCount; i++)
		{
			// The separator goes in only before the second and later items, so the result never
			// starts or ends with ':'.
			if("" != sReturn)
				sReturn = sReturn+":";

			sReturn = sReturn+globals.iFavourites[i].ToString();
		}

		return sReturn;
	}


	/// <summary>
	/// Each returned row overwrites the globals, so if there are several rows the last one wins.
	/// With no rows, the globals keep their old values. The subtitle arrays are always reset to 100
	/// empty slots.
	/// </summary>
	public void LoadSettings()
	{
		string sFavs = "";
		// this returns instance of SDT, holds query results
		SimpleDataTable sdt = dbManager.QueryGeneric("select lic, userkey, timing, groups, favourites, owntime1, owntime2, owntime3, owntime4, owntime5, owntime6, owntime7, owntime8, owntimes, firsttime, language, random, volume, pgmstate, randompos from tbl_settings");
	
		globals.srt_subtitles = new string[100];
		globals.srt_begin = new int[100];
		globals.srt_end = new int[100];

		foreach (SimpleDataRow row in sdt.rows)
		{
			string sLic = row["lic"].ToString();

			// A stored "nolic" leaves the licence code already in memory unchanged.
			if(sLic != "nolic")		
				globals.sSettingsLicCode = sLic;

			globals.sSettingsUserCode = row["userkey"].ToString();

			// These unboxing casts throw InvalidCastException unless the column value comes back
			// as a boxed int.
			globals.iSettingsLanguage = (int)row["language"];
			globals.iSettingsRandomGroups = (int)row["groups"];
			globals.iSettingsTiming = (int)row["timing"];

			globals.sSettingsOwnTime1 = row["owntime1"].ToString();
			globals.sSettingsOwnTime2 = row["owntime2"].ToString();
			globals.sSettingsOwnTime3 = row["owntime3"].ToString();
			globals.sSettingsOwnTime4 = row["owntime4"].ToString();
			globals.sSettingsOwnTime5 = row["owntime5"].ToString();
			globals.sSettingsOwnTime6 = row["owntime6"].ToString();
			globals.sSettingsOwnTime7 = row["owntime7"].ToString();
			globals.sSettingsOwnTime8 = row["owntime8"].ToString();

			sFavs = row["favourites"].ToString();

			globals.iRandomSettings = (int)row["random"];
			globals.iSettingsTimingOwn = (int)row["owntimes"];
			globals.iFirstTime = (int)row["firsttime"];
			globals.iVolume = (int)row["volume"];
			globals.iPgmState = (int)row["pgmstate"];
			globals.iRandomPos = (int)row["randompos"];
		}

		// An empty favourites column skips parsing and keeps the previous favourites. Otherwise
		// each ':' piece becomes one entry, so "101:104:111" sets iFavCount to 3. Int32.Parse
		// throws on any non-numeric piece.
		if(sFavs != "")
		{
			string[] words = sFavs.Split(':');

			globals.iFavCount = 0;

			foreach(string word in words)
			{
				globals.iFavourites[globals.iFavCount] = System.Int32.Parse(word);
				globals.iFavCount ++;
			}
		}

		// A blank or "nokey" user key is replaced by a new ID. The new ID lives only in memory
		// until SaveSettings writes it.
		if((globals.sSettingsUserCode == "") || (globals.sSettingsUserCode == "nokey"))
		{
			globals.sSettingsUserCode = globals.GetUniqueID();
		}

		globals.bSettingsNeedLoad = true;
}

	/// <summary>
	/// The UPDATE has no WHERE clause, so it writes every row of tbl_settings. firsttime is always
	/// stored as 0, which marks the first run as done.
	/// </summary>
	public void SaveSettings()
	{
		string query = "";

		string sFavouritesString = FavStringMake();

		query = "UPDATE tbl_settings set lic = ?";
		query = query + ", userkey = ?";
		query = query + ", language = "+globals.iSettingsLanguage.ToString();
		query = query + ", groups = "+globals.iSettingsRandomGroups.ToString();
		query = query + ", timing = "+globals.iSettingsTiming.ToString();
		query = query + ", owntimes = "+globals.iSettingsTimingOwn.ToString();

		query = query + ", owntime1 = ?";
		query = query + ", owntime2 = ?";
		query = query + ", owntime3 = ?";
		query = query + ", owntime4 = ?";
		query = query + ", owntime5 = ?";
		query = query + ", owntime6 = ?";
		query = query + ", owntime7 = ?";
		query = query + ", owntime8 = ?";

		query = query + ", favourites = '"+sFavouritesString+"'";
		query = query + ", random = "+globals.iRandomSettings.ToString();
		query = query + ", owntimes = "+globals.iSettingsTimingOwn.ToString();
		query = query + ", volume = "+globals.iVolume.ToString();
		query = query + ", pgmstate = "+globals.iPgmState.ToString();
		query = query + ", randompos = "+globals.iRandomPos.ToString();

		query = query + ", firsttime = 0";

		// Arguments bind to the '?' placeholders in order: lic, userkey, then owntime1 to
		// owntime8. Adding a placeholder means adding its argument at the matching position.
		dbManager.QueryGeneric(query,
			globals.sSettingsLicCode,
			globals.sSettingsUserCode,
			globals.sSettingsOwnTime1,
			globals.sSettingsOwnTime2,
			globals.sSettingsOwnTime3,
			globals.sSettingsOwnTime4,
			globals.sSettingsOwnTime5,
			globals.sSettingsOwnTime6,
			globals.sSettingsOwnTime7,
			globals.sSettingsOwnTime8);	
	}

	/// <summary>
	/// The timestamp is SQLite's current Unix time in seconds. Logging a view with status 1 clears
	/// bFirstQueryDone.
	/// </summary>
	public void LogView(int ivideo, int iStatus)
	{
		string query = "";

		query = "INSERT INTO tbl_views(timestamp, video, status) VALUES(strftime('%s','now'), ";
		query = query+ivideo.ToString()+", "+iStatus.ToString()+")";

		dbManager.QueryGeneric(query);
		if(iStatus == 1)
			globals.bFirstQueryDone = false;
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
	/// Both bounds are exclusive. For example, lBegin 100 and lEnd 200 count status-1 rows with
	/// timestamps 101 to 199. count(*) yields one row, whose value is returned.
	/// </summary>
	public int QueryCount(long lBegin, long lEnd)
	{
		string query = "";
		int iAnswer = 0;

		query = "select count(*) as exCount from tbl_views WHERE timestamp>"+lBegin.ToString()+" AND timestamp<"+lEnd.ToString()+"  and status=1";
		print(query);
		SimpleDataTable sdtView = dbManager.QueryGeneric(query);

		foreach (SimpleDataRow rowView in sdtView.rows)
		{
			iAnswer = (int)rowView["exCount"];
		}

		return iAnswer;
	}
	/// <summary>
	/// Counts distinct userkey values in the same exclusive window instead of counting rows.
	/// </summary>
	public int QueryUserCount(long lBegin, long lEnd)
	{
		string query = "";
		int iAnswer = 0;

		query = "select count(distinct userkey) as usercount from tbl_views WHERE timestamp>"+lBegin.ToString()+" AND timestamp<"+lEnd.ToString()+"  and status=1";

		SimpleDataTable sdtView = dbManager.QueryGeneric(query);

		foreach (SimpleDataRow rowView in sdtView.rows)
		{
			iAnswer = (int)rowView["usercount"];
		}

		return iAnswer;
	}
	/// <summary>
	/// Each timestamp is turned into a UTC calendar date, and the distinct dates are counted. Views
	/// at 09:00 and 21:00 on the same UTC day count as 1.
	/// </summary>
	public int QueryTotalDays(long lBegin, long lEnd)
	{
		string query = "";
		int iAnswer = 0;

		query = "select count(*) as days from (select distinct  strftime('%Y-%m-%d',date(timestamp,'unixepoch')) from tbl_views WHERE timestamp>"+lBegin.ToString()+" AND timestamp<"+lEnd.ToString()+"  and status=1)" ;

		SimpleDataTable sdtView = dbManager.QueryGeneric(query);

		foreach (SimpleDataRow rowView in sdtView.rows)
		{
			iAnswer = (int)rowView["days"];
		}

		return iAnswer;
	}
	public int QueryTotalCount(long lBegin, long lEnd)
	{
		string query = "";
		int iAnswer = 0;

		query = "select count(*) as excount from tbl_views WHERE timestamp>"+lBegin.ToString()+" AND timestamp<"+lEnd.ToString()+"  and status=1";

		SimpleDataTable sdtView = dbManager.QueryGeneric(query);

		foreach (SimpleDataRow rowView in sdtView.rows)
		{
			iAnswer = (int)rowView["excount"];
		}

		return iAnswer;
	}
	/// <summary>
	/// No WHERE clause, so nextview is set on every settings row.
	/// </summary>
	public void NextViewSet(long lNextView)
	{
		string query = "";

		query = "UPDATE tbl_settings SET nextview = "+lNextView.ToString();
		dbManager.QueryGeneric(query);	
	}
	/// <summary>
	/// Returns false if iVideo is among the iDeep most recent status-1 views, and true otherwise.
	/// For example, with iDeep 3 and recent videos 9, 7, 5, video 7 gives false and video 2 gives
	/// true. An iDeep of 0 returns nothing, so the result is true.
	/// </summary>
	public bool CheckExHistory(int iVideo, int iDeep)
	{
		string query = "";

		query = "select video from tbl_views where status = 1 order by timestamp desc limit "+iDeep.ToString();
		SimpleDataTable sdtView = dbManager.QueryGeneric(query);

		print(0);

		
		globals.srt_subtitles = new string[100];
		globals.srt_begin = new int[100];
		globals.srt_end = new int[100];

		foreach (SimpleDataRow rowView in sdtView.rows)
		{
			int iDBVideo = (int)rowView["video"];
			if(iVideo == iDBVideo)
				return false;
		}

		return true;
	}


	void Start()
	{
	}
	void Update()
    {
    }
}
