/*
 * Fills up to sixteen TextMeshPro labels with translations. Label n gets parser.Txt of keyn, which
 * is set in the Inspector, so one component serves any screen. The work is done only in frames
 * where globals.iSettingsLanguage differs from the last value seen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class translator_generic : MonoBehaviour
{
    public TextMeshProUGUI txtText1;
    public TextMeshProUGUI txtText2;
    public TextMeshProUGUI txtText3;
    public TextMeshProUGUI txtText4;
    public TextMeshProUGUI txtText5;
    public TextMeshProUGUI txtText6;
    public TextMeshProUGUI txtText7;
    public TextMeshProUGUI txtText8;
    public TextMeshProUGUI txtText9;
    public TextMeshProUGUI txtText10;
    public TextMeshProUGUI txtText11;
    public TextMeshProUGUI txtText12;
    public TextMeshProUGUI txtText13;
    public TextMeshProUGUI txtText14;
    public TextMeshProUGUI txtText15;
    public TextMeshProUGUI txtText16;

    public string key1;
    public string key2;
    public string key3;
    public string key4;
    public string key5;
    public string key6;
    public string key7;
    public string key8;
    public string key9;
    public string key10;
    public string key11;
    public string key12;
    public string key13;
    public string key14;
    public string key15;
    public string key16;

    /// <summary>
    /// Starts at -1, so the first Update always fills the labels.
    /// </summary>
    int iPrevLanguage = -1;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (iPrevLanguage == globals.iSettingsLanguage)
        {
            return;
        }

        iPrevLanguage = globals.iSettingsLanguage;
        // This uses UnityEngine.Object's bool conversion, which is false for an unassigned or
        // destroyed label. Unused slots can stay empty: with only txtText1 and txtText3 set, only
        // those two are written.
        if (txtText1)
        {
            txtText1.text = parser.Txt(key1);
        }

        if (txtText2)
        {
            txtText2.text = parser.Txt(key2);
        }
        if (txtText3)
        {
            txtText3.text = parser.Txt(key3);
        }
        if (txtText4)
        {
            txtText4.text = parser.Txt(key4);
        }
        if (txtText5)
        {
            txtText5.text = parser.Txt(key5);
        }
        if (txtText6)
        {
            txtText6.text = parser.Txt(key6);
        }
        if (txtText7)
        {
            txtText7.text = parser.Txt(key7);
        }
        if (txtText8)
        {
            txtText8.text = parser.Txt(key8);
        }
        if (txtText9)
        {
            txtText9.text = parser.Txt(key9);
        }
        if (txtText10)
        {
            txtText10.text = parser.Txt(key10);
        }
        if (txtText11)
        {
            txtText11.text = parser.Txt(key11);
        }
        if (txtText12)
        {
            txtText12.text = parser.Txt(key12);
        }
        if (txtText13)
        {
            txtText13.text = parser.Txt(key13);
        }
        if (txtText14)
        {
            txtText14.text = parser.Txt(key14);
        }
        if (txtText15)
        {
            txtText15.text = parser.Txt(key15);
        }
        if (txtText16)
        {
            txtText16.text = parser.Txt(key16);
        }
    }
}
