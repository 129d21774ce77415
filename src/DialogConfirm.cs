/*
 * Shows and hides a confirm/cancel dialog according to the iStatus code. The buttons write
 * iStatus, outside code may too, and Update reacts once per change by comparing it with
 * iStatusPrev. Setting 1 fills the three labels from the string fields and shows the panel.
 * Setting 0 or 2 hides the panel, blanks the labels and resets iOperation. Setting 3 only records
 * the choice and leaves the panel as it was, so a caller has to read it.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class DialogConfirm : MonoBehaviour
{
    public string strDialogText = "Dialogtext";

    public GameObject goDialog;

    public string strButoonConfirmText = "OK";
    public TextMeshProUGUI labConfirm;

    public string strButoonCancellText = "CANCELL";
    public TextMeshProUGUI labCancel;

    public TextMeshProUGUI labDialog;

    public int iOperation =0; 

    public int iStatus = 0;
    /// <summary>
    /// This is the last value Update acted on. It starts at 0, so an iStatus of 0 at start triggers
    /// nothing.
    /// </summary>
    private int iStatusPrev = 0;
    private int iPrevStateMain = 0;
    
    /*ConfirmDialog.iStatus codes:
    0=clear
    1=ask
    2=cancel
    3=confirm
    
    ConfirmDialog.iOperation codes:
    0 : default
    */

    public void ConfirmClick()
    {
        iStatus = 3;
    }

    public void CancelClick()
    {
        iStatus = 2;
    }
    
    

    // Use this for initialization
    void Start()
    {
        goDialog.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (globals.iProgramState != iPrevStateMain)
        {
            // The first program state seen after start is skipped, because iPrevStateMain is still
            // 0 then. Only a later change of state cancels the dialog.
            if (0 != iPrevStateMain)
            {
                //dog home or something. Better cancell dcialog
                iStatus = 2;
            }            
            iPrevStateMain = globals.iProgramState;
        }

        if (iStatusPrev != iStatus)
        {
            if (1 == iStatus)
            {
                goDialog.SetActive(true);
                labConfirm.text = strButoonConfirmText;
                labCancel.text = strButoonCancellText;
                labDialog.text = strDialogText;
            }

            

            if (0 == iStatus)
            {
                iOperation = 0;
                goDialog.SetActive(false);
                labConfirm.text = "";
                labCancel.text = "";
                labDialog.text = "";
             }

            if(2 == iStatus)
            {
                iOperation = 0;
                goDialog.SetActive(false);
                labConfirm.text = "";
                labCancel.text = "";
                labDialog.text = "";
            }

            iStatusPrev = iStatus;
        }
    }
}
