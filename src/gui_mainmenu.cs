/*
 * On small screens, sizes the main menu each frame for the current orientation: portrait gets 3x
 * scale, spacing 20 and the update-available object hidden, while landscape-left gets 2x, spacing
 * 48 and the object shown. Large screens return at once and keep the authored layout.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_mainmenu : MonoBehaviour

{
   
    public HorizontalLayoutGroup layout;
    public GameObject goUpdateAvailable;
  
     // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!globals.bGuiSmallScreen)
        {
            return;
        }

        if (globals.Orientation == DeviceOrientation.Portrait)
        {
            gameObject.transform.localScale = new Vector3(3f, 3f, 0f);
            layout.spacing = 20f;
            goUpdateAvailable.SetActive(false);
        }

        if (globals.Orientation == DeviceOrientation.LandscapeLeft)
        {
            gameObject.transform.localScale = new Vector3(2f, 2f, 0f);
            layout.spacing = 48f;
            goUpdateAvailable.SetActive(true);
        }
    }
}
