using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Translates the department selection screen.
/// </summary>
public class translator_departments : MonoBehaviour
{
    int iPrevLanguage = -1;
    public Text txtTopic;
    public Text txtBackButton;
    public Text txtSelectDepartment;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Texts are refreshed only when the language index changes.
        if (iPrevLanguage == globals.iSettingsLanguage)
        {
            return;
        }

        iPrevLanguage = globals.iSettingsLanguage;

        txtTopic.text = parser.Txt("_SELECT_DEPARTMENT");
        txtBackButton.text = parser.Txt("_BACK");
        txtSelectDepartment.text = parser.Txt("_SELECT_DEPARTMENT");
    }
}
