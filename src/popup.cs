using TMPro;
using UnityEngine;

public class popup : MonoBehaviour {
    public string txtPopup;  // Assign this in Inspector (e.g., "popup1" or "popup2")

    public void DoPopup() {
        // Stores the localized text in globals.sMessageBoxMessage and also logs it.
        Debug.Log(globals.sMessageBoxMessage = parser.Txt(txtPopup));
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
