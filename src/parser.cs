using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the current language from Resources/Lang/texts.txt, read once. A line is a key and
/// its texts separated by tabs, one column per language id as FlagIcon numbers them (1 Finnish,
/// 2 English); "\n" is a line break and '#' starts a comment line. A language without its text
/// gets the English one, a missing key the key itself.
/// </summary>
public static class parser
{
    const int iEnglish = 2;
    static Dictionary<string, string[]> texts;

    public static string Txt(string sKey)
    {
        if (texts == null)
        {
            Load();
        }
        string[] s;
        if (sKey == null || !texts.TryGetValue(sKey, out s))
        {
            return sKey;
        }
        int i = globals.iSettingsLanguage;
        return (i > 0 && i < s.Length && "" != s[i]) ? s[i] : s[iEnglish];
    }

    static void Load()
    {
        texts = new Dictionary<string, string[]>();
        TextAsset ta = Resources.Load("Lang/texts") as TextAsset;
        if (ta == null)
        {
            return;
        }
        foreach (string sLine in ta.text.Split('\n'))
        {
            string[] s = sLine.TrimEnd('\r').Replace("\\n", "\n").Split('\t');
            if (s.Length > iEnglish && !s[0].StartsWith("#"))
            {
                texts[s[0]] = s;
            }
        }
    }
}
