/*
 * A quit-confirmation dialog, reachable through the static Instance that Awake sets. Show opens it
 * and sets bDisplaying. Back cancels the pending quit and clears globals.bSilentQuit. Close sets
 * that flag, switches the program state to exiting and calls Application.Quit.
 */
using UnityEngine;
using UnityEngine.Networking;

public class dialog : MonoBehaviour
{
    public GameObject goDialog;
    public bool bDisplaying = false;
    public static dialog Instance;

    public bool Status ()
    {
        return bDisplaying;
    }

    public void Show()
    {
        goDialog.SetActive(true);
        bDisplaying = true;
    }
    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        goDialog.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Back()
    {
        Application.CancelQuit();
        globals.bSilentQuit = false;
        bDisplaying = false;
        goDialog.SetActive(false);
    }

    public void Close()
    {
        globals.bSilentQuit = true;
        bDisplaying = false;
        goDialog.SetActive(false);
        globals.iProgramState = (int)globals.eMainState.eExiting;
        Application.Quit();
    }
}
