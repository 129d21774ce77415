/*
 * Reads subtitle timing from tbl_srt. GetVideoMaxBeginDict maps each video to its largest end_time
 * for language 1. Start caches that map in globals.VideoDurations when the cache is empty. LoadSrt
 * fills the globals.srt_* parallel arrays with one video's lines in the current language.
 */
using UnityEngine;
using SimpleSQL;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using System.Collections.Generic;
using System;
using System.Net.Http;
using UnityEngine.UI;
using System.Globalization;          // CultureInfo

/// <summary>
/// The target of the typed query. Its property names must match the SQL aliases Video and
/// MaxEndTime.
/// </summary>
[System.Serializable]
[UnityEngine.Scripting.Preserve]
public class VideoMaxRow
{
	public int Video { get; set; }
	public long MaxEndTime { get; set; }
}

public class dbSrt : MonoBehaviour
{
	public SimpleSQLManager dbManager;
	public Text outputText;

	public Dictionary<int, long> GetVideoMaxBeginDict()
	{
		// Fixed at 1, independent of globals.iSettingsLanguage.
		int language = 1;

		var result = new Dictionary<int, long>();
		if (dbManager == null)
		{
			Debug.LogError("dbManager is not assigned.");
			return result; // Return early if dbManager is null
		}

		var tableList = dbManager.Query<VideoMaxRow>(
			 @"
            SELECT
                video         AS Video,
                MAX(end_time) AS MaxEndTime
            FROM tbl_srt
            WHERE language = ?
            GROUP BY video
            ORDER BY video;",
				language
		);


		// Log the raw typed results
		foreach (var row in tableList)
		{
			result[row.Video] = row.MaxEndTime;
			Debug.Log($"[dbSrt.GetVideoMaxBeginDict] Video={row.Video}, MaxEndTime={row.MaxEndTime}");
		}

		// Rows that arrive but leave the map empty, or holding only key 0, mean the typed mapping
		// left Video at its default. For example, three rows all mapped to 0 collapse to a single
		// entry. The same query is then rerun untyped.
		if (tableList.Count > 0)
		{
			if (result.Count == 0 || (result.Count == 1 && result.ContainsKey(0)))
			{
				Debug.LogWarning("Typed mapping looked wrong—falling back to QueryGeneric.");

				// clear any bogus typed results
				result.Clear();

				// now do the untyped, fieldless loop
				var rawTable = dbManager.QueryGeneric(
					@"
            SELECT
                video         AS Video,
                MAX(end_time) AS MaxEndTime
            FROM tbl_srt
            WHERE language = ?
            GROUP BY video
            ORDER BY video;",
					language
				);

				foreach (var row in rawTable.rows)
				{
					int vid = Convert.ToInt32(row["Video"]);
					long end = Convert.ToInt64(row["MaxEndTime"]);
					result[vid] = end;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// The arrays are sized to the row count, so iSubtitleRows always equals their length. Zero
	/// rows give empty arrays and a count of 0.
	/// </summary>
	public void LoadSrt(int iVideo)
	{
		var rows = dbManager.QueryGeneric(
			"SELECT video, language, rowid, begin_time, end_time, subtitle " +
			"FROM tbl_srt WHERE language = ? AND video = ? " +
			"ORDER BY rowid", globals.iSettingsLanguage, iVideo);

		int count = rows.rows.Count;                 // number of sentences
		globals.srt_subtitles = new string[count];
		globals.srt_begin = new int[count];
		globals.srt_end = new int[count];

		int i = 0;

		foreach (var row in rows.rows)
		{
			globals.srt_subtitles[i] = row["subtitle"].ToString();
			globals.srt_begin[i] = Convert.ToInt32(row["begin_time"]);
			globals.srt_end[i] = Convert.ToInt32(row["end_time"]);
			++i;
		}
		globals.iSubtitleRows = i;
	}

	void Start()
	{
		// The query runs only when there is no cached map, so a later dbSrt reuses the first
		// result.
		if (globals.VideoDurations == null || globals.VideoDurations.Count == 0)
		{
			globals.VideoDurations = GetVideoMaxBeginDict();
		}
		if (globals.VideoDurations != null && globals.VideoDurations.Count > 0)
		{
			foreach (var kvp in globals.VideoDurations)
			{
			}
		}
		else
		{
			Debug.LogWarning("[dbSrt.Start] globals.VideoDurations is null or empty.");
		}
	}
} // dbsrt
