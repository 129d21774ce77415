using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets a button or event switch a given toggle on.
/// </summary>
public class tglActivate : MonoBehaviour
{
    public Toggle tglToggle;

    /// <summary>
    /// Click on the toggle.
    /// </summary>
    public void SetSelected()
    {
        // Only ever turns the toggle on; in a toggle group this turns the others off.
        tglToggle.isOn = true;
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
