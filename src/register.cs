using System;
using UnityEngine;

/// <summary>
/// One register screen (MenuHandler holds the desktop and portrait copies). StateChange shows the
/// view for a globals.regState value and hides the others.
/// </summary>
public class register : MonoBehaviour
{
    public GameObject goEmail;
    public GameObject goCode;
    public GameObject goEula;
    public GameObject goNoLicense;
    public GameObject goStandalone;
    public GameObject goLoading;

    /// <summary>
    /// Set by a department reload or the no-licence view. MenuHandler resets the view (0 or
    /// eStandaloneNoDocker) when it then enters the register screen; that one reset is skipped,
    /// so the department picker or the no-licence view stays.
    /// </summary>
    bool bKeep = false;

    [Serializable]
    private class LicenseResponse
    {
        public string license;
    }

    public void StateChange(int iState)
    {
        if (bKeep && (0 == iState || (int)globals.regState.eStandaloneNoDocker == iState))
        {
            bKeep = false;
            return;
        }
        bKeep = (int)globals.regState.ePlayerLoad == iState
            || (int)globals.regState.eStandaloneLicenseNone == iState;
        globals.iRegisterState = iState;

        goEmail.SetActive(0 == iState);
        goCode.SetActive((int)globals.regState.eCodeRequest == iState);
        goEula.SetActive((int)globals.regState.eEula == iState);
        goNoLicense.SetActive((int)globals.regState.eStandaloneLicenseNone == iState);
        goStandalone.SetActive((int)globals.regState.eStandaloneNoDocker == iState);
        goLoading.SetActive((int)globals.regState.ePlayerLoad == iState);
    }

    /// <summary>
    /// Asks the API to renew the licence. The answer's code is kept only when LicenceValidate
    /// accepts it. A refusal without a valid licence opens the register screen, which starts at
    /// the e-mail view as the language screen would.
    /// </summary>
    public async void UpdateLicense(string licCode)
    {
        string sNew = "";

        try
        {
            sNew = (await new ApiClient().RefreshLicenseAsync(licCode, globals.sEmail)).Trim();
            if (sNew.StartsWith("{"))
            {
                sNew = JsonUtility.FromJson<LicenseResponse>(sNew).license ?? "";
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("UpdateLicense: " + e.Message);
        }

        if (DateTime.Now < globals.LicenceValidate(sNew))
        {
            globals.sSettingsLicCode = sNew;
            globals.bLicOk = true;
            globals.bSettingsNeedSave = true;
        }
        else if (!globals.bLicOk)
        {
            globals.iProgramState = (int)globals.eMainState.eRegister;
        }
    }
}
