/*
 * Lets the player step a play count through 2..5 with Right and Left, and mirrors it to txtAmount
 * and globals.iPlayCount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_play_multiple : MonoBehaviour

{
    /// <summary>
    /// Starts at 0, which is outside the range, so the first Update writes 2.
    /// </summary>
    int iAmountPrev = 0;
    int iAmount = 2;
    public Text txtAmount;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
       if (iAmountPrev == iAmount)
      {
            return;
      }
       iAmountPrev = iAmount;       
       txtAmount.text = iAmount.ToString();
       globals.iPlayCount = iAmount;
    }

    public void Right()
    {
        iAmount ++;
        // Right wraps 5 round to 2, and Left wraps 2 round to 5.
        if (6 == iAmount)
        {
            iAmount = 2;
        }
    }

    public void Left()
    {
        iAmount --;
        if (1 == iAmount)
        {
            iAmount = 5;
        }
    }

    public void Play()
    {
        globals.iPlayCount = iAmount;
    }
}
