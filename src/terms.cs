using Microsoft.Win32;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Reads installer values from the Windows registry; this works only on Windows builds.
/// </summary>
public class terms : MonoBehaviour
{
    /// <summary>
    /// Чтение данных с реестра
    /// </summary>
    /// <param name="sValue">Имя записи</param>
    public static string GetRegKeyLM(string sValue)
    {
        string sKey = "";

        // Для 64х битной версии
        sKey = "SOFTWARE\\WOW6432Node\\BREAK PRO\\BREAK PRO\\";
        // The 64-bit location is tried first; an empty value also counts as missing and falls back
        // to the 32-bit key.
        string sRegValue = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\" + sKey, sValue, "");

        if ((null == sRegValue) || ("" == sRegValue))
        {
            // Для 32х битной версии
            sKey = "SOFTWARE\\BREAK PRO\\BREAK PRO\\";
            sRegValue = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\" + sKey, sValue, "");

            // Ключ не найден
            if (null == sRegValue)
            {
                sRegValue = "";
                return sRegValue;
            }
        }

        return sRegValue;
    }

    /// <summary>
    /// Чтение данных с реестра
    /// </summary>
    /// <param name="sValue">Имя записи</param>
    private string GetRegKeyCU(string sValue)
    {
        string sKey = "";

        // Для 64х битной версии
        sKey = "SOFTWARE\\WOW6432Node\\BREAK PRO\\MSI\\";
        // Same two-step lookup as GetRegKeyLM, under the current user's hive.
        string sRegValue = (string)Registry.GetValue("HKEY_CURRENT_USER\\" + sKey, sValue, "");

        if ((null == sRegValue) || ("" == sRegValue))
        {
            // Для 32х битной версии
            sKey = "SOFTWARE\\BREAK PRO\\MSI\\";
            sRegValue = (string)Registry.GetValue("HKEY_CURRENT_USER\\" + sKey, sValue, "");

            // Ключ не найден
            if (null == sRegValue)
            {
                sRegValue = "";
                return sRegValue;
            }
        }

        return sRegValue;
    }
}
