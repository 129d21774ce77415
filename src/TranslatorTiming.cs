/*
 * Translates the timing screen's labels through parser.Txt, but only in frames where
 * globals.iSettingsLanguage differs from the last value seen. Each postpone label is a fixed
 * minute count followed by the translated unit text.
 */
using UnityEngine;
using TMPro;

public class translatorTiming : MonoBehaviour
{
    /// <summary>
    /// Starts at -1, so the first Update always fills the labels.
    /// </summary>
    int iPrevLanguage = -1;
    public TextMeshProUGUI txtNumbeOfVideos;
    public TextMeshProUGUI txtSelectVideo;
    public TextMeshProUGUI txtPostboneLabel;
    public TextMeshProUGUI txtPostbone10;
    public TextMeshProUGUI txtPostbone20;
    public TextMeshProUGUI txtPostbone30;
    public TextMeshProUGUI txtPostbone40;
    public TextMeshProUGUI txtPostbone50;
    public TextMeshProUGUI txtPostbone60;

    private void Update()
    {
        if (iPrevLanguage == globals.iSettingsLanguage)
        {
            return;
        }

        iPrevLanguage = globals.iSettingsLanguage;
        txtNumbeOfVideos.text = parser.Txt("_NUMBER_OF_VIDEOS");
        txtSelectVideo.text = parser.Txt("_CHOOSE_EXERCISE");
        txtPostboneLabel.text = parser.Txt("_MOVE_REMINDER");
        // The number is fixed and only the unit is translated. For example, the 10-minute label
        // reads "10 " followed by the _SKIP_MIN text.
        txtPostbone10.text = "10 " + parser.Txt("_SKIP_MIN");
        txtPostbone20.text = "20 " + parser.Txt("_SKIP_MIN");
        txtPostbone30.text = "30 " + parser.Txt("_SKIP_MIN");
        txtPostbone40.text = "40 " + parser.Txt("_SKIP_MIN");
        txtPostbone50.text = "50 " + parser.Txt("_SKIP_MIN");
        txtPostbone60.text = "60 " + parser.Txt("_SKIP_MIN");
    }
}
