using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Checks the clock texts of the settings: hour 0-23, '.' or ':', minutes 00-59, as they are
/// stored ("8.50", "17.00", "08:00").
/// </summary>
public class validator : MonoBehaviour
{
    public bool TimeValidate(string sTime)
    {
        return sTime != null && Regex.IsMatch(sTime, @"^([01]?[0-9]|2[0-3])[.:][0-5][0-9]\z");
    }
}
