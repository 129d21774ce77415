using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_toggle_mirror : MonoBehaviour

{
    public Toggle tglSource;
    public Toggle tglTarget;
    bool bPrev = false;
    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        // Copying the toggle state raises the target's own onValueChanged listeners.
        if (tglSource.isOn != bPrev)
        {
            bPrev = tglSource.isOn;
            tglTarget.isOn = tglSource.isOn;
        }
    }
}
