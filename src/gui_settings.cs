using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_settings : MonoBehaviour

{
    public GameObject goSettings;
    public GameObject goPortrait;
    public GameObject goLandscape;
    public GameObject goDesktop;
    public GameObject goMobile;
    public GameObject goDeleteAccountStd;
    DeviceOrientation OrientationPrev;
    // Start is called before the first frame update
    void Start()
    {
        // Large screens shrink the settings panel to 70 percent.
        if (globals.isSmallScreen() == false)
        {
            goSettings.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
        }
        goMobile.SetActive(false);
        goDesktop.SetActive(true);
        goDeleteAccountStd.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
