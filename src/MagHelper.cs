/*
 * Steps a magnetic scroll view one item forward or back and keeps globals.iRandomPos in step with
 * it. The position wraps within 0 to iRandomPoolSize - 1, and settings are marked for saving after
 * each step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MagneticScrollView;

public class MagHelper : MonoBehaviour
{
    public MagneticScrollRect magneticScrollView;

    //---------------------------
    public void OnDisable()
    {
    }

    //---------------------------
    public void OnEnable()
    {
    }

    //---------------------------
    public void Next()
    {
        magneticScrollView.ScrollForward();
        globals.iRandomPos++;
        // With a pool of 5, position 4 advances to 5 and wraps to 0.
        if (globals.iRandomPos >= globals.iRandomPoolSize)
        {
            globals.iRandomPos = 0;
        }
        globals.bSettingsNeedSave = true;
    }

    //---------------------------
    public void Prev()
    {
        magneticScrollView.ScrollBack();
        globals.iRandomPos--;
        // Going back from 0 wraps to the last index, which is 4 for a pool of 5.
        if (globals.iRandomPos < 0)
        {
            globals.iRandomPos = globals.iRandomPoolSize - 1;
        }
        globals.bSettingsNeedSave = true;
    }

    void Start()
    {
    }
    //---------------------------
    void Update()
    {
    }
}
