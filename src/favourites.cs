using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The favourites in globals and their list codes. A code is a set of exercises written in
/// base-64 digits (0-9, A-Z, a-z, '_', '-'; six bits a digit, lowest bit first), at least 30 of
/// them, then one format digit that is not read ('3' in new codes). Bit (group - 1) * 10 + slot - 1
/// stands for exercise group * 100 + slot; bits of exercises the catalogue lacks are skipped.
/// </summary>
public class favourites : MonoBehaviour
{
    const string sDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_-";

    // Digits of the code ParseCode last accepted, read by loadFavouritesCode.
    private List<int> iParsed = new List<int>();

    public bool isFav(int iVideo)
    {
        for (int i = 0; i < globals.iFavCount; i++)
        {
            if (globals.iFavourites[i] == iVideo)
            {
                return true;
            }
        }
        return false;
    }

    public void ClearFavourites()
    {
        globals.iFavCount = 0;
    }

    /// <summary>
    /// A code is at least 31 characters, all of them digits.
    /// </summary>
    public bool ParseCode(string sCode)
    {
        iParsed.Clear();
        if (sCode == null || sCode.Length < 31)
        {
            return false;
        }
        foreach (char c in sCode)
        {
            int iDigit = sDigits.IndexOf(c);
            if (iDigit < 0)
            {
                iParsed.Clear();
                return false;
            }
            iParsed.Add(iDigit);
        }
        return true;
    }

    /// <summary>
    /// Appends the exercises of the first iLen digits of the parsed code that are not favourites
    /// yet, up to 50 favourites.
    /// </summary>
    public void loadFavouritesCode(int iLen)
    {
        int iBits = 6 * Math.Min(iLen, iParsed.Count - 1);
        for (int iBit = 0; iBit < iBits && globals.iFavCount < 50; iBit++)
        {
            int iEx = (iBit / 10 + 1) * 100 + iBit % 10 + 1;
            if ((iParsed[iBit / 6] >> (iBit % 6) & 1) == 1 && globals.GetExType(iEx) != 0 && !isFav(iEx))
            {
                globals.iFavourites[globals.iFavCount++] = iEx;
            }
        }
    }

    /// <summary>
    /// Makes the code's exercises the favourites; a bad code changes nothing. The save request
    /// writes them to tbl_settings and to the selected list, the change count shows them.
    /// </summary>
    public void Replace(string sCode)
    {
        if (!ParseCode(sCode))
        {
            return;
        }
        ClearFavourites();
        loadFavouritesCode(sCode.Length - 1);
        globals.iFavouritechange++;
        globals.initRandomPool();
        globals.bSettingsNeedSave = true;
    }

    public string GenerateCodeFromFavourites()
    {
        return MakeCode(new ArraySegment<int>(globals.iFavourites, 0, globals.iFavCount));
    }

    /// <summary>
    /// The old tbl_settings.favourites form, e.g. "101:104:111"; "" gives the empty list.
    /// </summary>
    public string GenerateCodeFromDbFavouriteString(string sFavourites)
    {
        List<int> iList = new List<int>();
        foreach (string s in sFavourites.Split(':'))
        {
            int i;
            if (int.TryParse(s, out i))
            {
                iList.Add(i);
            }
        }
        return MakeCode(iList);
    }

    string MakeCode(IEnumerable<int> iExercises)
    {
        List<int> iDigits = new List<int>(new int[30]);
        foreach (int iEx in iExercises)
        {
            int iSlot = iEx % 100;
            if (iSlot < 1 || iSlot > 10 || globals.GetExType(iEx) == 0)
            {
                continue;
            }
            int iBit = (iEx / 100 - 1) * 10 + iSlot - 1;
            while (iDigits.Count <= iBit / 6)
            {
                iDigits.Add(0);
            }
            iDigits[iBit / 6] |= 1 << (iBit % 6);
        }
        string sCode = "";
        foreach (int iDigit in iDigits)
        {
            sCode += sDigits[iDigit];
        }
        return sCode + "3";
    }
}
