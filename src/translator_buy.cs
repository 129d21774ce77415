/*
 * Every frame, rewrites every buy-screen label with translated text from parser.Txt, with no
 * language-change check. Each string goes to both the P and the L label of a pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class translator_buy : MonoBehaviour
{
    public Text txtTitle;
    public Text txtBack;
    public Text txtBuyTermsP;
    public Text txtBuyTermsL;
    public Text txtButtonSubscribeP;
    public Text txtButtonSubscribeL;
    public Text txtButtonTermsP;
    public Text txtButtonTermsL;
    public Text txtButtonPrivacyP;
    public Text txtButtonPrivacyL;

    int iPrevLanguage;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        string txtBuyTerms;
        string strSubscribe;
        string sWait;
        string sTermsOfUse;
        string sPrivacyPolicy;

        txtTitle.text = parser.Txt("_SUBSCRIBE");
        txtBack.text = parser.Txt("_BACK");

        sTermsOfUse= parser.Txt("_TERMS_OF_USE");
        sPrivacyPolicy= parser.Txt("_PRIVACY_POLICY");

        sWait = parser.Txt("_WAIT");
        strSubscribe = parser.Txt("_SUBSCRIBE");
        
        // globals.bPersonalLicencing chooses which of two translated texts fills both terms
        // labels.
        if (globals.bPersonalLicencing)
        {
            txtBuyTerms = parser.Txt("_ORDER_THE_PROGRAM_STANDALONE");
        }
        else
        {
            txtBuyTerms = parser.Txt("_BREAK_PRO_SERVICE_STOPPED");
        }
        txtBuyTermsP.text = txtBuyTerms;
        txtBuyTermsL.text = txtBuyTerms;
        txtButtonTermsP.text = sTermsOfUse;
        txtButtonTermsL.text = sTermsOfUse;

        // While globals.bBuyDelay is set, both subscribe buttons show the wait text instead of the
        // subscribe text.
        if (globals.bBuyDelay)
        {
            txtButtonSubscribeP.text = sWait;
            txtButtonSubscribeL.text = sWait;
        }
        else
        {
            txtButtonSubscribeP.text = strSubscribe;
            txtButtonSubscribeL.text = strSubscribe;
        }

        txtButtonPrivacyP.text = sPrivacyPolicy;
        txtButtonPrivacyL.text = sPrivacyPolicy;
    }
}
