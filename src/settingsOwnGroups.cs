/*
 * Manages sixteen group toggles and a sitting/standing pair. On every group change, GroupChange
 * counts the checked groups. That count decides whether the sitting and standing toggles may be
 * used, and both are then cleared. DisableSelectedGroups locks each checked group against further
 * clicks, and EnableGroups unlocks all sixteen again. The helpers share only the toggle fields
 * assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class settingsOwnGroups : MonoBehaviour
{
    /// <summary>
    /// Every group toggle must be assigned; each method reads or writes all sixteen without a null
    /// check.
    /// </summary>
    public Toggle tglGroup1;
    public Toggle tglGroup2;
    public Toggle tglGroup3;
    public Toggle tglGroup4;
    public Toggle tglGroup5;
    public Toggle tglGroup6;
    public Toggle tglGroup7;
    public Toggle tglGroup8;
    public Toggle tglGroup9;
    public Toggle tglGroup10;
    public Toggle tglGroup11;
    public Toggle tglGroup12;
    public Toggle tglGroup13;
    public Toggle tglGroup14;
    public Toggle tglGroup15;
    public Toggle tglGroup16;
    /// <summary>
    /// These two toggles are unlocked only when at least one checked group allows both postures.
    /// </summary>
    public Toggle tglSitting;
    public Toggle tglStanding;

    /// <summary>
    /// Not used anywhere in this class.
    /// </summary>
    int iGroupCountPrev = 0;

    // Количество выбранных групп
    private int iCountSelectedGroups()
    {
        // Every checked group allows sitting, but groups 7, 8, 9, 11 and 16 do not allow standing.
        // The combined test below is therefore true only if at least one other group is checked.
        bool bCanStand = false;
        bool bCanSit = false;
        int i = 0;

        // Each checked toggle adds one to the count, so the result runs from 0 to 16.
        if (tglGroup1.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup2.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup3.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup4.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup5.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup6.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup7.isOn){ i++; bCanSit = true;  }
        if (tglGroup8.isOn){ i++; bCanSit = true; }
        if (tglGroup9.isOn){ i++; bCanSit = true; }
        if (tglGroup10.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup11.isOn){ i++; bCanSit = true;  }
        if (tglGroup12.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup13.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup14.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup15.isOn){ i++; bCanSit = true; bCanStand = true; }
        if (tglGroup16.isOn){ i++; bCanSit = true;  }

        // Example: with only groups 7 and 8 checked, i is 2 and bCanStand stays false, so both
        // posture toggles are locked. Adding group 1 unlocks them.
        if(bCanSit && bCanStand)
        {
            tglSitting.interactable = true;
            tglStanding.interactable = true;
        }
        else
        {
            tglSitting.interactable = false;
            tglStanding.interactable = false;
        }

        // Both posture toggles are switched off on every call, whatever the count, so the user
        // must choose again after any group change.
        tglStanding.isOn = false;
        tglSitting.isOn = false;

        // With no group checked, the result is 0 and both posture toggles end up locked and off.
        return i;
    }

    /// <summary>
    /// Unchecked groups keep their current interactable state; only checked ones are locked.
    /// </summary>
    private void DisableSelectedGroups()
    {
        if (tglGroup1.isOn){ tglGroup1.interactable = false;  }
        if (tglGroup2.isOn){ tglGroup2.interactable = false;  }
        if (tglGroup3.isOn){ tglGroup3.interactable = false;  }
        if (tglGroup4.isOn){ tglGroup4.interactable = false;  }
        if (tglGroup5.isOn){ tglGroup5.interactable = false;  }
        if (tglGroup6.isOn){ tglGroup6.interactable = false; }
        if (tglGroup7.isOn){ tglGroup7.interactable = false; }
        if (tglGroup8.isOn){ tglGroup8.interactable = false; }
        if (tglGroup9.isOn){ tglGroup9.interactable = false; }
        if (tglGroup10.isOn){ tglGroup10.interactable = false; }
        if (tglGroup11.isOn){ tglGroup11.interactable = false; }
        if (tglGroup12.isOn){ tglGroup12.interactable = false; }
        if (tglGroup13.isOn){ tglGroup13.interactable = false; }
        if (tglGroup14.isOn){ tglGroup14.interactable = false; }
        if (tglGroup15.isOn){ tglGroup15.interactable = false; }
        if (tglGroup16.isOn){ tglGroup16.interactable = false; }
    }

    /// <summary>
    /// Unlocks all sixteen groups whether or not they are checked, undoing DisableSelectedGroups.
    /// </summary>
    private void EnableGroups()
    {
        tglGroup1.interactable = true;
        tglGroup2.interactable = true;
        tglGroup3.interactable = true;
        tglGroup4.interactable = true;
        tglGroup5.interactable = true;
        tglGroup6.interactable = true;
        tglGroup7.interactable = true;
        tglGroup8.interactable = true;
        tglGroup9.interactable = true;
        tglGroup10.interactable = true;
        tglGroup11.interactable = true;
        tglGroup12.interactable = true;
        tglGroup13.interactable = true;
        tglGroup14.interactable = true;
        tglGroup15.interactable = true;
        tglGroup16.interactable = true;
    }

    // Use this for initialization
    void Start()
    {
    }
	
    // Кнопка выбора группы
    public void GroupChange()
    {
        // The count is discarded; the call is made for its effect on the sitting and standing
        // toggles.
        iCountSelectedGroups();
    }

}
