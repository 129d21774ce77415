/*
 * Starts the external launcher with a notify argument. Update calls it at most once every 60
 * seconds of game time while globals.iNotifyCount is nonzero, lowering the count after each
 * launch.
 */
using UnityEngine;
using System.Diagnostics;

public class toast : MonoBehaviour
{
    float alerttime;
    void Notify()
    {
        string sSound = "";

        // The sound setting picks a file name; a value outside 0 to 4 keeps the initial value.
        switch (globals.iNotificationSound)
        {
            case 0:
                sSound = "mute.wav";
                break;
            case 1:
                sSound = "";
                break;
            case 2:
                sSound = "waves.wav";
                break;
            case 3:
                sSound = "birds.wav";
                break;
            case 4:
                sSound = "whistle.wav";
                break;
        }

        // The launcher is expected in the folder above the application's data folder.
        string toastLauncher = Application.dataPath + "/../breaklauncher.exe";
        UnityEngine.MonoBehaviour.print(toastLauncher);
        Process notifier = new Process();
        notifier.StartInfo.FileName = toastLauncher;
        notifier.StartInfo.Arguments = "-notify " + globals.iSettingsLanguage.ToString() + " " + sSound;
        notifier.Start();
        notifier.Dispose();
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (0 == globals.iNotifyCount)
        {
            return;
        }
        if (Time.time > alerttime)
        {
            Notify();
            // alerttime starts at 0, so the first launch happens at once. For example, a count of
            // 3 fires at about 0, 60 and 120 seconds.
            alerttime = Time.time + 60;
            globals.iNotifyCount -= 1;
        }
    }
}
