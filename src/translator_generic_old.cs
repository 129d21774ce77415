/*
 * Works like translator_generic, but for up to five legacy UI Text labels. Label n gets parser.Txt
 * of keyn, and only in frames where the language index has changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class translator_generic_old : MonoBehaviour
{
    public Text txtText1;
    public Text txtText2;
    public Text txtText3;
    public Text txtText4;
    public Text txtText5;

    public string key1;
    public string key2;
    public string key3;
    public string key4;
    public string key5;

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
        // An unassigned label fails this Unity object check and is skipped, so fewer than five
        // pairs can be used.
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
    }
}
