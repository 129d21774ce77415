using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Translates the closing text.
/// </summary>
public class translator_bg : MonoBehaviour
{
    public Text txtEndText;
    int iPrevLanguage = -1;
    // Start is called before the first frame update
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
        // Runs only when the language index differs from the last one applied.
        txtEndText.text = parser.Txt("_SEE_YOU_SOON");
    }
}
