/*
 * Keeps seven toggles in step with globals.iPlayCount as a ladder, where a count of N means
 * toggles 1 through N are on. OnEnable calls Sync, which sets the toggles and the bPrev flags from
 * the current count. Each ChangeN reacts to toggle N. When the toggle is on, ChangeN switches on
 * the rungs below it and sets the count to N. When it is off, ChangeN clears every rung above it
 * and may put toggle N back on. The bPrev flags are the shared state the ChangeN methods use to
 * decide that.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleSQL;
using System.Net.Http;

public class ExCountSelector : MonoBehaviour
{
    /// <summary>
    /// Toggle N stands for a count of N, and Sync and the ChangeN methods work to keep the checked
    /// toggles a run starting at toggle 1.
    /// </summary>
    public Toggle tglExCount1;
    public Toggle tglExCount2;
    public Toggle tglExCount3;
    public Toggle tglExCount4;
    public Toggle tglExCount5;
    public Toggle tglExCount6;
    public Toggle tglExCount7;

    float clickDelay;
    /// <summary>
    /// Last known checked state of each toggle; ChangeN forces an unchecked toggle back on when its
    /// flag is still true, and clears the flags above N whenever it clears the toggles above N.
    /// </summary>
    bool bPrev1;
    bool bPrev2;
    bool bPrev3;
    bool bPrev4;
    bool bPrev5;
    bool bPrev6;
    bool bPrev7;

    /// <summary>
    /// When bPresetN is true, the next ChangeN call only resets it and returns, so one change of
    /// toggle N is passed over without touching the count or the other toggles.
    /// </summary>
    bool bPreset1;
    bool bPreset2;
    bool bPreset3;
    bool bPreset4;
    bool bPreset5;
    bool bPreset6;
    bool bPreset7;


    // Start is called before the first frame update
    void Start()
    {
        // Unity runs the first OnEnable before Start, so this reset to 1 comes after that first
        // Sync and does not update the toggles Sync already set.
        globals.iPlayCount = 1;
    }

    private void OnEnable()
    {
        // Re-reads the count on every enable, so a count changed while this object was inactive
        // shows up in the toggles.
        Sync();
    }

    void Sync()
    {
        // Counts 0 and 1 both end up as 1; a value outside 0 to 7 matches no case and leaves the
        // toggles and bPrev flags as they were.
        switch (globals.iPlayCount)
        {
            case 1:
            case 0:
                globals.iPlayCount = 1;
                // The flags are written before the toggles because writing isOn raises
                // onValueChanged; if a ChangeN runs from that event, it finds its flag already
                // false and does not force the toggle back on.
                bPrev1 = true;
                bPrev2 = false;
                bPrev3 = false;
                bPrev4 = false;
                bPrev5 = false;
                bPrev6 = false;
                bPrev7 = false;
                // Toggles are written from 7 down to 1, so when toggle N is cleared, toggle N+1 is
                // already off, and a ChangeN run by that write has neither reason to force it
                // back.
                tglExCount7.isOn = false;
                tglExCount6.isOn = false;
                tglExCount5.isOn = false;
                tglExCount4.isOn = false;
                tglExCount3.isOn = false;
                tglExCount2.isOn = false;
                tglExCount1.isOn = true;
                break;

            case 2:
                bPrev1 = true;
                bPrev2 = true;
                bPrev3 = false;
                bPrev4 = false;
                bPrev5 = false;
                bPrev6 = false;
                bPrev7 = false;
                tglExCount7.isOn = false;
                tglExCount6.isOn = false;
                tglExCount5.isOn = false;
                tglExCount4.isOn = false;
                tglExCount3.isOn = false;
                tglExCount2.isOn = true;
                tglExCount1.isOn = true;
                break;

            case 3:
                bPrev1 = true;
                bPrev2 = true;
                bPrev3 = true;
                bPrev4 = false;
                bPrev5 = false;
                bPrev6 = false;
                bPrev7 = false;
                tglExCount7.isOn = false;
                tglExCount6.isOn = false;
                tglExCount5.isOn = false;
                tglExCount4.isOn = false;
                tglExCount3.isOn = true;
                tglExCount2.isOn = true;
                tglExCount1.isOn = true;
                break;
            
            case 4:
                bPrev1 = true;
                bPrev2 = true;
                bPrev3 = true;
                bPrev4 = true;
                bPrev5 = false;
                bPrev6 = false;
                bPrev7 = false;
                tglExCount7.isOn = false;
                tglExCount6.isOn = false;
                tglExCount5.isOn = false;
                tglExCount4.isOn = true;
                tglExCount3.isOn = true;
                tglExCount2.isOn = true;
                tglExCount1.isOn = true;
                break;
            
            case 5:
                bPrev1 = true;
                bPrev2 = true;
                bPrev3 = true;
                bPrev4 = true;
                bPrev5 = true;
                bPrev6 = false;
                bPrev7 = false;
                tglExCount7.isOn = false;
                tglExCount6.isOn = false;
                tglExCount5.isOn = true;
                tglExCount4.isOn = true;
                tglExCount3.isOn = true;
                tglExCount2.isOn = true;
                tglExCount1.isOn = true;
                break;
            
            case 6:
                bPrev1 = true;
                bPrev2 = true;
                bPrev3 = true;
                bPrev4 = true;
                bPrev5 = true;
                bPrev6 = true;
                bPrev7 = false;
                tglExCount7.isOn = false;
                tglExCount6.isOn = true;
                tglExCount5.isOn = true;
                tglExCount4.isOn = true;
                tglExCount3.isOn = true;
                tglExCount2.isOn = true;
                tglExCount1.isOn = true;
                break;

            case 7:
                bPrev1 = true;
                bPrev2 = true;
                bPrev3 = true;
                bPrev4 = true;
                bPrev5 = true;
                bPrev6 = true;
                bPrev7 = true;
                tglExCount7.isOn = true;
                tglExCount6.isOn = true;
                tglExCount5.isOn = true;
                tglExCount4.isOn = true;
                tglExCount3.isOn = true;
                tglExCount2.isOn = true;
                tglExCount1.isOn = true;
                break;
            
               
        }
    }

    /// <summary>
    /// Checking toggle 1 sets the count to 1. Unchecking it clears toggles 2 to 7 and their flags,
    /// then puts toggle 1 back on if toggle 2 was on or bPrev1 was true. Sync sets bPrev1 true for
    /// every count it handles.
    /// </summary>
    public void Change1()
    {
        bool bForceBack = false;

        if (bPreset1)
        {
            bPreset1 = false;
            return;
        }

        // Both checks read states from before the else branch runs, so toggle 2 being on still
        // counts even though that branch turns it off below.
        if ( (false == tglExCount1.isOn) && (true == tglExCount2.isOn))
        {
            bForceBack = true;
        }
        if ((false == tglExCount1.isOn) && (true == bPrev1))
        {
            bForceBack = true;
        }
        if (true == tglExCount1.isOn)
        {
            globals.iPlayCount = 1;
        }
        else
        {

            bPrev2 = false;
            bPrev3 = false;
            bPrev4 = false;
            bPrev5 = false;
            bPrev6 = false;
            bPrev7 = false;
            tglExCount7.isOn = false;
            tglExCount6.isOn = false;
            tglExCount5.isOn = false;
            tglExCount4.isOn = false;
            tglExCount3.isOn = false;
            tglExCount2.isOn = false;
        }

        if (bForceBack)
        {
            tglExCount1.isOn = true;
        }
        // Records the final state, including a forced-back true, so a later uncheck of toggle 1 is
        // undone again.
        bPrev1 = tglExCount1.isOn;
    }

    /// <summary>
    /// Same pattern one rung up. For example, with a count of 5, unchecking toggle 2 clears toggles
    /// 3 to 7 and bPrev3 to bPrev7, then sets toggle 2 back on, leaving toggles 1 and 2 checked.
    /// </summary>
    public void Change2()
    {
        bool bForceBack = false;

        if (bPreset2)
        {
            bPreset2 = false;
            return;
        }

        if ((false == tglExCount2.isOn) && (true == tglExCount3.isOn))
        {
            bForceBack = true;
        }
        if ((false == tglExCount2.isOn) && (true == bPrev2))
        {
            bForceBack = true;
        }
        if (true == tglExCount2.isOn)
        {
            globals.iPlayCount = 2;
        }
        else
        {
            bPrev3 = false;
            bPrev4 = false;
            bPrev5 = false;
            bPrev6 = false;
            bPrev7 = false;
            tglExCount7.isOn = false;
            tglExCount6.isOn = false;
            tglExCount5.isOn = false;
            tglExCount4.isOn = false;
            tglExCount3.isOn = false;

        }
        // In the uncheck path this method does not write globals.iPlayCount; it only changes
        // toggles, and each isOn write raises onValueChanged for that toggle's listeners.
        if (bForceBack)
        {
            tglExCount2.isOn = true;
        }
        bPrev2 = tglExCount2.isOn;
    }

    public void Change3()
    {
        bool bForceBack = false;

        if (bPreset3)
        {
            bPreset3 = false;
            return;
        }

        if ((false == tglExCount3.isOn) && (true == tglExCount4.isOn))
        {
            bForceBack = true;
        }
        if ((false == tglExCount3.isOn) && (true == bPrev3))
        {
            bForceBack = true;
        }
        if (true == tglExCount3.isOn)
        {
            // Fills in the rung below, so going from a count of 1 to toggle 3 leaves toggles 1, 2
            // and 3 on.
            tglExCount2.isOn = true;
            globals.iPlayCount = 3;
        }
        else
        {
            bPrev4 = false;
            bPrev5 = false;
            bPrev6 = false;
            bPrev7 = false;
            tglExCount7.isOn = false;
            tglExCount6.isOn = false;
            tglExCount5.isOn = false;
            tglExCount4.isOn = false;
        }
        if (bForceBack)
        {
            tglExCount3.isOn = true;
        }
        bPrev3 = tglExCount3.isOn;
    }

    public void Change4()
    {
        bool bForceBack = false;

        if (bPreset4)
        {
            bPreset4 = false;
            return;
        }

        if ((false == tglExCount4.isOn) && (true == tglExCount5.isOn))
        {
            bForceBack = true;
        }
        if ((false == tglExCount4.isOn) && (true == bPrev4))
        {
            bForceBack = true;
        }
        // For example, from a count of 2, checking toggle 4 turns on toggle 3 as well and gives a
        // count of 4.
        if (true == tglExCount4.isOn)
        {
            tglExCount3.isOn = true;
            tglExCount2.isOn = true;
            globals.iPlayCount = 4;
        }
        else
        {
            bPrev5 = false;
            bPrev6 = false;
            bPrev7 = false;
            tglExCount7.isOn = false;
            tglExCount6.isOn = false;
            tglExCount5.isOn = false;
        }
        if (bForceBack)
        {
            tglExCount4.isOn = true;
        }
        bPrev4 = tglExCount4.isOn;
    }

    public void Change5()
    {
        bool bForceBack = false;

        if (bPreset5)
        {
            bPreset5 = false;
            return;
        }

        if ((false == tglExCount5.isOn) && (true == tglExCount6.isOn))
        {
            bForceBack = true;
        }
        if ((false == tglExCount5.isOn) && (true == bPrev5))
        {
            bForceBack = true;
        }
        if (true == tglExCount5.isOn)
        {
            tglExCount4.isOn = true;
            tglExCount3.isOn = true;
            tglExCount2.isOn = true;
            globals.iPlayCount = 5;
        }
        else
        {
            bPrev6 = false;
            bPrev7 = false;
            tglExCount7.isOn = false;
            tglExCount6.isOn = false;
        }
        if (bForceBack)
        {
            tglExCount5.isOn = true;
        }
        bPrev5 = tglExCount5.isOn;
    }

    public void Change6()
    {
        bool bForceBack = false;

        if (bPreset6)
        {
            bPreset6 = false;
            return;
        }

        if ((false == tglExCount6.isOn) && (true == tglExCount7.isOn))
        {
            bForceBack = true;
        }
        if ((false == tglExCount6.isOn) && (true == bPrev6))
        {
            bForceBack = true;
        }
        if (true == tglExCount6.isOn)
        {
            tglExCount5.isOn = true;
            tglExCount4.isOn = true;
            tglExCount3.isOn = true;
            tglExCount2.isOn = true;
            globals.iPlayCount = 6;
        }
        else
        {
            bPrev7 = false;
            tglExCount7.isOn = false;
        }
        if (bForceBack)
        {
            tglExCount6.isOn = true;
        }
        bPrev6 = tglExCount6.isOn;
    }

    /// <summary>
    /// Toggle 7 has no rung above it, so only bPrev7 can force it back on, and the uncheck path has
    /// nothing to clear.
    /// </summary>
    public void Change7()
    {
        bool bForceBack = false;

        if (bPreset7)
        {
            bPreset7 = false;
            return;
        }

        if ((false == tglExCount7.isOn) && (true == bPrev7))
        {
            bForceBack = true;
        }
        if (true == tglExCount7.isOn)
        {
            tglExCount6.isOn = true;
            tglExCount5.isOn = true;
            tglExCount4.isOn = true;
            tglExCount3.isOn = true;
            tglExCount2.isOn = true;
            globals.iPlayCount = 7;
        }
        if (bForceBack)
        {
            tglExCount7.isOn = true;
        }
        bPrev7 = tglExCount7.isOn;
    }

    // Update is called once per frame
    public void Update()
    {
        
    }
}
