using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the button sprite to match the toggle's state.
/// </summary>
public class subButtonChanger : MonoBehaviour
{
    public Toggle toggle;
    public Image myButton;
    public Sprite firstImage;
    public Sprite secondImage;
    bool bInit = true;

    bool bPrev = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The sprite is set only when the state changes; bInit forces it on the first frame.
        if (bPrev != toggle.isOn || bInit)
        {
            if (toggle.isOn)
            {
                myButton.sprite = firstImage;
            }
            else
            {
                myButton.sprite = secondImage;
            }
        }
        bPrev = toggle.isOn;
        if (bInit)
        {
            bInit = false;
        }
    }
}
