using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_timing : MonoBehaviour

{
    public GameObject goTiming;
    public GameObject goHorisontal;
    public GameObject goVertical;
    public GameObject goDesktop;
    public GameObject goMobile;

    // Start is called before the first frame update
    void Start()
    {
        if (globals.isSmallScreen() == false)
        {
            // Large screens shrink the timing panel to 70 percent.
            goTiming.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
        }
        goDesktop.SetActive(true);
        goMobile.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
