/*
 * Each frame, sets which help panel is visible from globals.bHelp and the optional tglEnable1
 * toggle. With help on, goHelp1 shows while the toggle is on and goHelp shows otherwise; with help
 * off, both are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowHelp : MonoBehaviour
{
    public GameObject goHelp;
    public GameObject goHelp1;
    public Toggle tglEnable1;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {  
        if(globals.bHelp == true)
        {
            // Unity treats an unassigned or destroyed Toggle as false here, so goHelp alone is
            // used and goHelp1 is never touched.
            if(tglEnable1)
            {
                if(tglEnable1.isOn)
                {
                    goHelp1.SetActive(true);
                    goHelp.SetActive(false);
                }
                else
                {
                    goHelp1.SetActive(false);
                    goHelp.SetActive(true);
                }
            }
            else
            {
                goHelp.SetActive(true);
            }
        }
        else
        {
            if (tglEnable1)
            {
                goHelp1.SetActive(false);
                goHelp.SetActive(false);
            }
            else
            {
                goHelp.SetActive(false);
            }
        }
	}

}
