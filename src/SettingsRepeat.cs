/*
 * Copies bit flags from globals.iRandomSettings into the two toggles. A set flag only switches its
 * toggle on, and a clear flag leaves the toggle as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsRepeat : MonoBehaviour
{
    public Toggle tglBodyGroups;
    public Toggle tglRandomGroups;

    private void OnEnable()
    {

        
    }

    // Use this for initialization
    void Start ()
    {


    }
	
	// Update is called once per frame
	void Update ()
    {	
	}

    private void SettingsLoad()
    {
        // Глобальные настройки
	    if((globals.iRandomSettings& Constants.RANDOM_GROUPS) > 0) { tglRandomGroups.isOn = true; }
	    if((globals.iRandomSettings& Constants.RANDOM_BODY_GROUPS)> 0) { tglBodyGroups.isOn = true; }
        if ((globals.iRandomSettings & Constants.RANDOM_FAVOURITES) > 0) { tglRandomGroups.isOn = true; }

        return;

    }

}
