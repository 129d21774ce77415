/*
 * Every frame, tints the label a fixed RGB colour (21, 171, 226) while tgl is on and plain white
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToggleColorChanger : MonoBehaviour
{
    public Toggle tgl;
    public TextMeshProUGUI txt;

    void Start()
    {
        
    }
    void Update()
    {
        if (tgl.isOn)
        {
            txt.color = new Color32(21, 171, 226, 255);
        }
        else
        {
            txt.color = Color.white;
        }
    }
}
