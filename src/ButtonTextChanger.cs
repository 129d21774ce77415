/*
 * Every frame, colours txt opaque black while this object's Toggle is on and white while it is
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class buttonTextChanger : MonoBehaviour
{
    public Text txt;
    void Update()
    {
        if (GetComponent<Toggle>().isOn)
        {
            txt.color = new Color32(0, 0, 0, 255);
        }
        else
        {
            txt.color = new Color32(255, 255, 255, 255);
        }
    }
}
