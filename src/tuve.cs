/*
 * Turns off Unity Analytics startup, analytics, device statistics, crash-report exception capture
 * and performance reporting, and limits user tracking, all before the first scene loads. Both
 * static methods run automatically through RuntimeInitializeOnLoadMethod.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Analytics;
public class tuve : MonoBehaviour {
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void InitStepOne() {
		// Override/prevent analytics initialize process
		Analytics.initializeOnStartup = false;
	}

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void OnRunTimeMethodLoad()
	{
		//blocks deprecated performance reporting and crash reporting systems
		UnityEngine.CrashReportHandler.CrashReportHandler.enableCaptureExceptions = false;
		UnityEngine.Analytics.Analytics.enabled = false;
		UnityEngine.Analytics.Analytics.deviceStatsEnabled = false;
		UnityEngine.Analytics.Analytics.limitUserTracking = true;
		// A MissingMethodException from the PerformanceReporting setter is caught so startup
		// continues when that member is unavailable.
		try{UnityEngine.Analytics.PerformanceReporting.enabled = false;}	catch(System.MissingMethodException)	{}
	}

}
