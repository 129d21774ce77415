/*
 * Each frame, shows or hides go to follow tgl: visible while the toggle is on, or while it is off
 * when bInvert is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class tabselect : MonoBehaviour {

    public Toggle   tgl;
    public GameObject go;
    public bool bInvert;

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
	    // Both tgl and go must be assigned, since they are read every frame without a null check.
	    if(true == bInvert)
	    {
            if (tgl.isOn)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
        }
	    else
	    {
            if (tgl.isOn)
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
	}
}
