using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps at least one of a set of toggles switched on. ValueChanged counts the toggles that are on.
/// If exactly one is on, it locks that one so the user cannot turn it off; otherwise it unlocks all
/// of them. The set can hold 8, 9 or 16 toggles, depending on whether tgl9 and tgl10 are assigned.
/// </summary>
public class TogleMustHaveOneSelected : MonoBehaviour
{
    public Toggle tgl1;
    public Toggle tgl2;
    public Toggle tgl3;
    public Toggle tgl4;
    public Toggle tgl5;
    public Toggle tgl6;
    public Toggle tgl7;
    public Toggle tgl8;
    public Toggle tgl9;
    public Toggle tgl10;
    public Toggle tgl11;
    public Toggle tgl12;
    public Toggle tgl13;
    public Toggle tgl14;
    public Toggle tgl15;
    public Toggle tgl16;

    /// <summary>
    /// Counts the toggles that are on. tgl1 to tgl8 must always be assigned. A null tgl9 stops at 8
    /// toggles, and a null tgl10 stops at 9; once tgl10 is set, tgl11 to tgl16 must be set too.
    /// </summary>
    int GetSelectedCount()
    {
        int iCount = 0;
        if (tgl1.isOn) { iCount++; }
        if (tgl2.isOn) { iCount++; }
        if (tgl3.isOn) { iCount++; }
        if (tgl4.isOn) { iCount++; }
        if (tgl5.isOn) { iCount++; }
        if (tgl6.isOn) { iCount++; }
        if (tgl7.isOn) { iCount++; }
        if (tgl8.isOn) { iCount++; }
        if (null == tgl9) return iCount;
        if (tgl9.isOn) { iCount++; }
        if (null == tgl10) return iCount;
        if (tgl10.isOn) { iCount++; }
        if (tgl11.isOn) { iCount++; }
        if (tgl12.isOn) { iCount++; }
        if (tgl13.isOn) { iCount++; }
        if (tgl14.isOn) { iCount++; }
        if (tgl15.isOn) { iCount++; }
        if (tgl16.isOn) { iCount++; }
        return iCount;
    }

    /// <summary>
    /// Locks only the toggles that are on; called just when exactly one is on. The others stay
    /// interactable from an earlier EnableAll.
    /// </summary>
    void DisableSelected()
    {
        if (tgl1.isOn ) { tgl1.interactable = false; }
        if (tgl2.isOn ) { tgl2.interactable = false; }
        if (tgl3.isOn ) { tgl3.interactable = false; }
        if (tgl4.isOn ) { tgl4.interactable = false; }
        if (tgl5.isOn ) { tgl5.interactable = false; }
        if (tgl6.isOn ) { tgl6.interactable = false; }
        if (tgl7.isOn ) { tgl7.interactable = false; }
        if (tgl8.isOn ) { tgl8.interactable = false; }
        if (null == tgl9) return;
        if (tgl9.isOn ) { tgl9.interactable = false; }
        if (null == tgl10) return;
        if (tgl10.isOn) { tgl10.interactable = false; }
        if (tgl11.isOn) { tgl11.interactable = false; }
        if (tgl12.isOn) { tgl12.interactable = false; }
        if (tgl13.isOn) { tgl13.interactable = false; }
        if (tgl14.isOn) { tgl14.interactable = false; }
        if (tgl15.isOn) { tgl15.interactable = false; }
        if (tgl16.isOn) { tgl16.interactable = false; }
    }

    /// <summary>
    /// Uses the same 8/9/16 cut-offs as GetSelectedCount, so both walk the same set.
    /// </summary>
    void EnableAll()
    {
        tgl1.interactable = true;
        tgl2.interactable = true;
        tgl3.interactable = true;
        tgl4.interactable = true;
        tgl5.interactable = true;
        tgl6.interactable = true;
        tgl7.interactable = true;
        tgl8.interactable = true;
        if (null == tgl9) return;
        tgl9.interactable = true;
        if (null == tgl10) return;
        tgl10.interactable = true;
        tgl11.interactable = true;
        tgl12.interactable = true;
        tgl13.interactable = true;
        tgl14.interactable = true;
        tgl15.interactable = true;
        tgl16.interactable = true;
    }
    void Start()
    {
        
    }
    /// <summary>
    /// For example, with 8 toggles and only tgl3 on, the count is 1 and tgl3 is locked. Turning
    /// tgl5 on makes the count 2, which unlocks everything, including tgl3.
    /// </summary>
    public void ValueChanged()
    {
        int iCount = GetSelectedCount();
        if (1 == iCount)
        {
            DisableSelected();
        }
        else
        {
            EnableAll();
        }
    }
}
