/*
 * Rescales the background object goBg when globals.Orientation changes. Portrait uses 3x, and
 * landscape-left uses 1.5x on small screens and 1x otherwise; any other orientation keeps the last
 * scale.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_bg : MonoBehaviour

{
    public GameObject goBg;
    /// <summary>
    /// Defaults to DeviceOrientation.Unknown, so the first Update applies a scale unless the
    /// orientation is still Unknown.
    /// </summary>
    DeviceOrientation dePrev;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
       
        // Only the orientation is compared, so a change in globals.bGuiSmallScreen alone does not
        // rescale.
        if (dePrev != globals.Orientation)
        {
            if (globals.bGuiSmallScreen)
            {
                if (globals.Orientation == DeviceOrientation.Portrait)
                {
                    goBg.transform.localScale = new Vector3(3f, 3f, 0f);
                }

                if (globals.Orientation == DeviceOrientation.LandscapeLeft)
                {
                    goBg.transform.localScale = new Vector3(1.5f, 1.5f, 0f);
                }
            }
            else
            {
                if (globals.Orientation == DeviceOrientation.Portrait)
                {
                    goBg.transform.localScale = new Vector3(3f, 3f, 0f);
                }

                // DeviceOrientation.LandscapeLeft
                if (globals.Orientation == DeviceOrientation.LandscapeLeft)
                {
                    goBg.transform.localScale = new Vector3(1f, 1f, 0f);
                }
            }


            dePrev = globals.Orientation;
        }

    }
}
