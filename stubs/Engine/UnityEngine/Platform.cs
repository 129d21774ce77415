// Stand-in for the Unity engine: analytics, crash report and social platform switches (plain flags).
namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool initializeOnStartup { get; set; } = true;
		public static bool enabled { get; set; } = true;
		public static bool deviceStatsEnabled { get; set; } = true;
		public static bool limitUserTracking { get; set; }
	}
	public static class PerformanceReporting
	{
		public static bool enabled { get; set; } = true;
	}
}

namespace UnityEngine.CrashReportHandler
{
	public static class CrashReportHandler
	{
		public static bool enableCaptureExceptions { get; set; } = true;
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser { }
}

namespace UnityEngine
{
	// not an Android player: every call answers zero
	public static class AndroidJNI
	{
		public static System.IntPtr FindClass(string name) => System.IntPtr.Zero;
		public static System.IntPtr GetStaticFieldID(System.IntPtr clazz, string name, string sig) => System.IntPtr.Zero;
		public static int GetStaticIntField(System.IntPtr clazz, System.IntPtr fieldID) => 0;
	}
}
