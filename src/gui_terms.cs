using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_terms : MonoBehaviour

{
    public GameObject goTopL;
    public GameObject goTopP;

    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        // Each top bar matches one orientation; any other orientation hides both.
        if (globals.Orientation == DeviceOrientation.Portrait)
        {
            goTopP.SetActive(true);
           
        }else
        {
            goTopP.SetActive(false);
        }

        if (globals.Orientation == DeviceOrientation.LandscapeLeft)
        {
            goTopL.SetActive(true);
        }else
        {
            goTopL.SetActive(false);
        }
    }
}
