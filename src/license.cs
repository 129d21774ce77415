/*
 * Checks a 30-character licence code and turns the day count inside it into
 * globals.dtLicenceValid. The code splits into a 20-character key, a 5-digit count of days since
 * the Unix epoch, and a 5-character check. The check must equal the first five characters of
 * Md5Sum computed over the key, the days and a fixed salt string. Validate works on the main entry
 * field, shows the expiry and stores the code; ValidateSettings repeats the check on the settings
 * field and only updates the date.
 */
using System;
using System.Text;
using SimpleSQL;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class license : MonoBehaviour
{
    public TMP_InputField txtLicKey;
    public Toggle tglTermsAccept;
    public TMP_InputField txtLicKeySettings;
    public Text txtLicValid;

    //--------------------------------------
    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // encrypt bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the encrypted bytes back to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0').ToUpper();
    }

    //--------------------------------------
    public void Validate()
    {
        string sKey = "";
        string sDaysSince1970 = "";
        string sDaysSince1970Chk = "";
        string sKeyChk = "";
        DateTime dtValidUntil;
        string sValid;

        // Any length other than 30, including an empty field, resets the date to
        // default(DateTime).
        if (30 == txtLicKey.text.Length)
        {
            sKey = txtLicKey.text.Substring(0, 20);
            sDaysSince1970 = txtLicKey.text.Substring(20, 5);
            sDaysSince1970Chk = txtLicKey.text.Substring(25, 5);
            // The comparison is case-sensitive, so the check characters must be uppercase hex to
            // match.
            sKeyChk = Md5Sum(sKey + sDaysSince1970 + "YOUR_LICENSE_SALT").Substring(0, 5);

            if (sDaysSince1970Chk == sKeyChk) //validation ok
            {
                // Days become seconds before conversion; a day field of 00010 gives 10 * 86400 =
                // 864000 seconds. Convert.ToInt64 throws FormatException if the field is not
                // numeric.
                globals.dtLicenceValid = globals.FromUnixTime(Convert.ToInt64(sDaysSince1970) * 60 * 60 * 24);
                dtValidUntil = globals.LicenceValidUntilDate(globals.dtLicenceValid);
                // Shown as day.month.year without zero padding; day 5 of month 3 yields "5.3."
                // followed by the year.
                sValid = dtValidUntil.Day.ToString() + "." +
                    dtValidUntil.Month.ToString() + "." +
                    dtValidUntil.Year.ToString();
                txtLicValid.text = parser.Txt("_LICENSE_VALID_UNTIL") + sValid;
                globals.sSettingsLicCode = txtLicKey.text;
                globals.bSettingsNeedLoad = true;
                return;
            }
            else //validation failed
            {
                // On failure only the date is reset; txtLicValid and the stored code keep their
                // previous values.
                globals.dtLicenceValid = new DateTime(); ;
            }
        }
        else //validation failed
        {
            globals.dtLicenceValid = new DateTime(); ;
        }
    }

    //--------------------------------------
    public void ValidateSettings()
    {
        string sKey = "";
        string sDaysSince1970 = "";
        string sDaysSince1970Chk = "";
        string sKeyChk = "";
        DateTime dtValidUntil;
        string sValid;

        if (30 == txtLicKeySettings.text.Length)
        {
            sKey = txtLicKeySettings.text.Substring(0, 20);
            sDaysSince1970 = txtLicKeySettings.text.Substring(20, 5);
            sDaysSince1970Chk = txtLicKeySettings.text.Substring(25, 5);
            sKeyChk = Md5Sum(sKey + sDaysSince1970 + "YOUR_LICENSE_SALT").Substring(0, 5);

            if (sDaysSince1970Chk == sKeyChk) //validation ok
            {
                globals.dtLicenceValid = globals.FromUnixTime(Convert.ToInt64(sDaysSince1970) * 60 * 60 * 24);
            }
            else //validation failed
            {
                globals.dtLicenceValid = new DateTime(); ;
            }
        }
        else //validation failed
        {
            globals.dtLicenceValid = new DateTime(); ;
        }
    }

    //--------------------------------------
    void Start()
    {
    }

    //--------------------------------------
    void Update()
    {
    }
}
