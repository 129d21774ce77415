/*
 * Holds five menu label references and a language index, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class translatorMenu : MonoBehaviour
{
    int iPrevLanguage;
    public Text txtPrograms;
    public Text txtTiming;
    public Text txtStatistics;
    public Text txtSettings;
    public Text txtHelp;
}
