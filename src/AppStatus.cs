using UnityEngine;

public class AppStatus : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        globals.bGuiSmallScreen = globals.isSmallScreen();
        // sleepTimeout takes seconds, so this is 600 idle seconds.
        Screen.sleepTimeout = 10 * 60; // 10 minutes
    }

    void OnApplicationFocus(bool hasFocus)
    {
    }
    void OnApplicationPause(bool pauseStatus)
    {
     }
}
