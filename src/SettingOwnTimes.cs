/*
 * Keeps at least one of eight toggles checked once any is checked: each frame it counts the
 * checked toggles and, when that count changes, locks the sole checked toggle if exactly one
 * remains, or unlocks all of them otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingOwnTimes : MonoBehaviour
{
    public Toggle tglOwnTime1, tglOwnTime2, tglOwnTime3, tglOwnTime4, 
        tglOwnTime5, tglOwnTime6, tglOwnTime7, tglOwnTime8;
    /// <summary>
    /// Count from the previous frame; it starts at 0, so a nonzero count on the first frame still
    /// triggers the check.
    /// </summary>
    int iGroupCountPrev;

    /// <summary>
    /// Returns 0 to 8, one for each toggle that is on.
    /// </summary>
    int iCountSelectedGroups()
    {
        int nResult = 0;

        if (tglOwnTime1.isOn) nResult++;
        if (tglOwnTime2.isOn) nResult++;
        if (tglOwnTime3.isOn) nResult++;
        if (tglOwnTime4.isOn) nResult++;
        if (tglOwnTime5.isOn) nResult++;
        if (tglOwnTime6.isOn) nResult++;
        if (tglOwnTime7.isOn) nResult++;
        if (tglOwnTime8.isOn) nResult++;

        return nResult;
    }

    /// <summary>
    /// Makes only checked toggles non-interactable, so with one checked it cannot be unchecked.
    /// </summary>
    void DisableSelectedGroups()
    {
        if (tglOwnTime1.isOn) tglOwnTime1.interactable = false;
        if (tglOwnTime2.isOn) tglOwnTime2.interactable = false;
        if (tglOwnTime3.isOn) tglOwnTime3.interactable = false;
        if (tglOwnTime4.isOn) tglOwnTime4.interactable = false;
        if (tglOwnTime5.isOn) tglOwnTime5.interactable = false;
        if (tglOwnTime6.isOn) tglOwnTime6.interactable = false;
        if (tglOwnTime7.isOn) tglOwnTime7.interactable = false;
        if (tglOwnTime8.isOn) tglOwnTime8.interactable = false;
    }

    void EnableGroups()
    {
        tglOwnTime1.interactable = true;
        tglOwnTime2.interactable = true;
        tglOwnTime3.interactable = true;
        tglOwnTime4.interactable = true;
        tglOwnTime5.interactable = true;
        tglOwnTime6.interactable = true;
        tglOwnTime7.interactable = true;
        tglOwnTime8.interactable = true;
    }

    void Start()
    {

    }

    void Update()
    {
        // Only deactivate for the last one
        int nGroupCount = iCountSelectedGroups();
        // Going from 1 to 2 checked re-enables all eight toggles, and going from 2 to 1 locks the
        // remaining one.
        if (nGroupCount != iGroupCountPrev)
        {
            if (1 == iCountSelectedGroups())
            {
                DisableSelectedGroups();
            }
            else
            {
                EnableGroups();
            }
        }
        iGroupCountPrev = nGroupCount;
    }
}
