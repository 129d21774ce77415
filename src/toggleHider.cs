/*
 * Every frame, shows this object's Image while tgl is on and hides it while tgl is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class toggleHider : MonoBehaviour
{
    public Toggle tgl;

    void Start()
    {
        
    }

    void Update()
    {
        if (tgl.isOn)
        {
            gameObject.GetComponent<Image>().enabled = true;
        }
        else
        {
            gameObject.GetComponent<Image>().enabled = false;
        }
    }
}
