// Stand-in for the Unity engine: PlayerPrefs kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string Store => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		// read on first use; one key a line: i or s, tab, escaped key, tab, escaped value
		static Dictionary<string, object> P
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(Store))
					foreach (var f in File.ReadAllLines(Store).Select(l => l.Split('\t')).Where(f => f.Length == 3))
					{
						string v = Uri.UnescapeDataString(f[2]);
						prefs[Uri.UnescapeDataString(f[1])] = f[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(Store, P.Select(kv => (kv.Value is int ? "i\t" : "s\t") +
				Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
		static void Put(string key, object v) { P[key] = v; Save(); }

		public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Put(key, value);
		public static void SetString(string key, string value) => Put(key, value ?? "");
		public static bool HasKey(string key) => P.ContainsKey(key);
		public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
		public static void DeleteAll() { P.Clear(); Save(); }

		// forgets the cache; the file is read again on next use
		internal static void Reset() => prefs = null;
	}
}
