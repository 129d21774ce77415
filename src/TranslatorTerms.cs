/*
 * Fills the terms-of-use labels with translated text from parser.Txt. The work is redone only when
 * globals.iSettingsLanguage or globals.bBuyDelay differs from the values seen last time.
 */
using UnityEngine;
using UnityEngine.UI;

public class translatorTerms : MonoBehaviour
{
    public Text txtTopic;
    public Text txtBackButton;
    public Text txtTermsHeadlineP;
    public Text txtTermsline1P;
    public Text txtAcceptP;


    public Text txtTermsHeadlineL;
    public Text txtAcceptL;

    public InputField txtTerms1;
    public InputField txtTerms2;

    public InputField txtTerms1P;
    public InputField txtTerms2P;

    /// <summary>
    /// Starts at -1, so the first frame always fills the labels, whatever the language index is.
    /// </summary>
    int iPrevLanguage = -1;
    bool bPrevBuyDelay = false;
    private void Update()
    {
        // Skips the frame only when both the language and the buy-delay flag are unchanged; a
        // change in either triggers a refresh.
        if (iPrevLanguage == globals.iSettingsLanguage)
        {
            if (bPrevBuyDelay == globals.bBuyDelay)
                return;
        }

        iPrevLanguage = globals.iSettingsLanguage;
        bPrevBuyDelay = globals.bBuyDelay;
        
        txtTopic.text = parser.Txt("_TERMS_OF_USE");

        txtTermsHeadlineP.text = parser.Txt("_TERMS_OF_USE");

        txtAcceptP.text = parser.Txt("_I_HAVE_READ_THE_TERMS_OF_USE_AND_ACCEPT_THEM");
        txtBackButton.text = parser.Txt("_BACK");

        string sTermCaption = parser.Txt("_CONFIRM_EMAIL_ADDRESS");
        string sEmail = parser.Txt("_EMAIL");
        string sTermsOfUse = parser.Txt("_TERMS_OF_USE");
        string sPrivacyPolicy = parser.Txt("_PRIVACY_POLICY");
       
        string sSubscribe;
        if (globals.bBuyDelay)
        {
            sSubscribe = parser.Txt("_WAIT");
        }
        else
        {
            sSubscribe = parser.Txt("_SUBSCRIBE");
        }

        // The L labels copy the text just set on their P counterparts, so both always show the
        // same strings.
        txtTermsHeadlineL.text = txtTermsHeadlineP.text;
        txtAcceptL.text = txtAcceptP.text;
    }
}
