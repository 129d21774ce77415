// Stand-in for the Unity engine: Application (settable paths, quit path, OpenURL), Screen, SystemInfo.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string persistent, data;

		/// <summary>
		/// Settable here, unlike Unity, where both paths are read-only.
		/// </summary>
		public static string persistentDataPath { get => persistent ??= Path.Combine(AppContext.BaseDirectory, "persistent"); set => persistent = value; }
		public static string dataPath { get => data ??= Path.Combine(AppContext.BaseDirectory, "App_Data"); set => data = value; }
		public static string version { get; set; } = "1.0";
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Asked by Quit; any handler answering false cancels.</summary>
		public static event Func<bool> wantsToQuit;
		static bool cancelled;

		public static void Quit()
		{
			cancelled = false;
			if (wantsToQuit != null)
				foreach (Func<bool> f in wantsToQuit.GetInvocationList())
					if (!f()) cancelled = true;
			if (cancelled) return;
			EngineLoop.QuitAll();
			// CancelQuit during OnApplicationQuit keeps the app running, as older Unity did
			if (!cancelled) EngineLoop.QuitRequested = true;
		}
		public static void CancelQuit() => cancelled = true;

		/// <summary>
		/// Only prints the URL here; Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.VersionString;
	}
}
