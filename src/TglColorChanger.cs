/*
 * Every frame, colours the TextMeshPro label black or white from this object's Toggle state. By
 * default black shows while the toggle is off; setting bInvert makes black show while it is on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class tglColorChanger : MonoBehaviour
{
    public bool bInvert;
    public TextMeshProUGUI txt;
    void Update()
    {
        bool bPressed = false;
        Toggle tgl = GetComponent<Toggle>();
        if (bInvert)
        {
            bPressed = tgl.isOn;
        }
        else
        {
            // Not inverted: the toggle being off counts as pressed, so the label turns black.
            bPressed = (false == tgl.isOn);
        }
        if (bPressed)
        {
            txt.color = new Color32(0, 0, 0, 255);
        }
        else
        {
            txt.color = new Color32(255, 255, 255, 255);
        }
    }
}
