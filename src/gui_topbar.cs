using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_topbar : MonoBehaviour

{
    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        // Only small screens are scaled, depending on orientation.
        if (!globals.bGuiSmallScreen)
        {
            return;
        }

        if (globals.Orientation == DeviceOrientation.Portrait)
        {
            gameObject.transform.localScale = new Vector3(3f, 3f, 0f);
        }

        if (globals.Orientation == DeviceOrientation.LandscapeLeft)
        {
            gameObject.transform.localScale = new Vector3(2f, 2f, 0f);
        }
    }
}
