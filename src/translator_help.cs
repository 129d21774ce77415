using UnityEngine;
using UnityEngine.UI;


public class translator_help : MonoBehaviour
{
    public Image imgHelp1;
    public Image imgHelp2;
    public Image imgHelp3;
    public Image imgHelp4;
    public Image imgHelp5;
    public Image imgHelp6;
    public Image imgHelp7;

    public Text txtHelp1;
    public Text txtHelp2;
    public Text txtHelp3;
    public Text txtHelp4;
    public Text txtHelp5;
    public Text txtHelp6;
    public Text txtHelp7;
    public Text txtCopyright;

    /// <summary>
    /// Starts at -1, so the first Update always loads images and text.
    /// </summary>
    int iPrevLanguage = -1;
    public Text txtVideoTitle;
    // Start is called before the first frame update
    void Start()
    {
        // Application.version is the build's version string, so this label follows each build.
        txtCopyright.text = "Version: " + Application.version + "\n\nCopyright - Example Company \r\nSoftware development - Example Software Ltd\r";
    }

    // Update is called once per frame
    void Update()
    {

        string lang = "en";
        if (iPrevLanguage == globals.iSettingsLanguage)
        {
            return;
        }

        iPrevLanguage = globals.iSettingsLanguage;

        lang = globals.GetLanguageCode(globals.iSettingsLanguage);
        // Both codes fall back to the "sv" image set. For example, "fisv" loads "help/help_1_sv".
        if ("svsv" == lang || "fisv" == lang)
        {
            lang = "sv";
        }
        // The path is "help/help_<n>_<lang>" under a Resources folder. A missing image makes the
        // as-cast yield null, which clears the Image's sprite.
        imgHelp1.sprite = Resources.Load("help/help_1_" + lang, typeof(Sprite)) as Sprite;
        imgHelp2.sprite = Resources.Load("help/help_2_" + lang, typeof(Sprite)) as Sprite;
        imgHelp3.sprite = Resources.Load("help/help_3_" + lang, typeof(Sprite)) as Sprite;
        imgHelp4.sprite = Resources.Load("help/help_4_" + lang, typeof(Sprite)) as Sprite;
        imgHelp5.sprite = Resources.Load("help/help_5_" + lang, typeof(Sprite)) as Sprite;
        imgHelp6.sprite = Resources.Load("help/help_6_" + lang, typeof(Sprite)) as Sprite;
        imgHelp7.sprite = Resources.Load("help/help_7_" + lang, typeof(Sprite)) as Sprite;

        txtHelp1.text = parser.Txt("_HELP_1");
        txtHelp2.text = parser.Txt("_HELP_2");
        txtHelp3.text = parser.Txt("_HELP_3");
        txtHelp4.text = parser.Txt("_HELP_4");
        txtHelp5.text = parser.Txt("_HELP_5");
        txtHelp6.text = parser.Txt("_HELP_6");
        txtHelp7.text = parser.Txt("_HELP_7");
        txtVideoTitle.text = parser.Txt("_HELP_VIDEO");
    }
}
