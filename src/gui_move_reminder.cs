using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_move_reminder : MonoBehaviour

{
    int iAmountPrev = 0;
    int iAmount = 10;
    public Text txtAmount;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Writes the delay to the global setting every frame.
        txtAmount.text = iAmount.ToString() + " " + parser.Txt("_SKIP_MIN");
        globals.iNotificationDelay = iAmount;
    }

    /// <summary>
    /// Cycles the delay through 10..60 minutes in steps of 10, wrapping at both ends.
    /// </summary>
    public void Right()
    {
        iAmount = iAmount + 10;
        if (70 == iAmount)
        {
            iAmount = 10;
        }
    }

    public void Left()
    {
        iAmount = iAmount - 10;
        if (iAmount == 0)
        {
            iAmount = 60;
        }
    }
}
