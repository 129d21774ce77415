/*
 * Turns user choices into a next-view time, stores it through db and then quits the application.
 * DelayHour and DelayMin add a number of minutes to the current Unix time, and Delay does the same
 * with globals.iNotificationDelay. Start first stores 0. Update watches a static quit request
 * together with the dialog's status.
 */
using UnityEngine;
using System;
using TMPro;
using System.Runtime.InteropServices;

public class timing : MonoBehaviour
{
    public dbUser db;
    public notifications Notifications;
    public dialog myDialog;
    public TMP_InputField txtHour;

    [DllImport("plugintest")]
    private static extern int Minimize();

    static bool bWantsToQuit = false;
	static bool bProgramsWantsToQuit = false;
    static bool WantsToQuit()
    {
        globals.iProgramState = (int)globals.eMainState.eExiting;
        return true;
    }

    [RuntimeInitializeOnLoadMethod]
    static void RunOnStart()
    {
    }

    public void SkipNow()
    {
        Debug.Log("SkipNow pressed");
        Application.Quit();
    }

    public void DelayHour()
    {
        int iMin = 0;
        // Text that does not parse as an integer does nothing. For example, "2" becomes 120
        // minutes.
        if (int.TryParse(txtHour.text, out iMin))
        {
            DelayMin(iMin * 60);
        }
    }

    public void DelayMin(int iMin)
    {
        DateTime theTime = DateTime.Now;
        long iNextView = 0;
        // Minutes become seconds on top of the current Unix time. For example, 120 minutes adds
        // 7200.
        iNextView = globals.ToUnixTime(theTime) + (iMin * 60);
        db.NextViewSet(iNextView);
        Application.Quit();
    }

    public void Delay()
    {
        int iMin = globals.iNotificationDelay;
        DateTime theTime = DateTime.Now;
        long iNextView = 0;
        iNextView = globals.ToUnixTime(theTime) + (iMin * 60);
        db.NextViewSet(iNextView);
        Application.Quit();
    }

    void Start()
    {
        // Every scene start resets the stored next-view time to 0 before any delay button can set
        // it.
        db.NextViewSet(0);
    }

    // Update is called once per frame
    void Update()
    {
        // A quit request is acted on only in a frame where the dialog reports false. The flag is
        // cleared at the end of every frame, so a request not honoured in its own frame is
        // dropped.
        if (bWantsToQuit && false == myDialog.Status())
        {
           globals.iProgramState = (int)globals.eMainState.eExiting;
            bProgramsWantsToQuit = true;
        }

        if (false == myDialog.Status())
        {
            bProgramsWantsToQuit = false;
        }

        bWantsToQuit = false;
    }
}
