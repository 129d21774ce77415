/*
 * Every frame, makes one toggle drive a group of controls. While tglSource is on, tglTarget is
 * forced on and it, both buttons and the input field accept input. While tglSource is off, all of
 * them are forced off and locked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class toggleEnabler : MonoBehaviour
{
    public Toggle tglSource;
    public Toggle tglTarget;
    public Button btnLeft;
    public Button btnRight;
    public TMP_InputField txtInput;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (tglSource.isOn)
        {
            // SetIsOnWithoutNotify sets the state without running tglTarget's onValueChanged
            // listeners on every frame.
            tglTarget.SetIsOnWithoutNotify(true);
            tglTarget.interactable = true;
            btnLeft.interactable = true;
            btnRight.interactable = true;
            txtInput.interactable = true;
            
        }
        else
        {
            tglTarget.SetIsOnWithoutNotify(false);
            tglTarget.interactable = false;
            btnLeft.interactable = false;
            btnRight.interactable = false;
            txtInput.interactable = false;
        }
    }
}
