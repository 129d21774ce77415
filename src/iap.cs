/*
 * Subscribe always returns false, Initialize performs no work, and Terms holds a terms reference
 * assigned in the inspector.
 */
using UnityEngine;
using TMPro;

public class iap : MonoBehaviour
{
    public terms Terms;


    public bool Subscribe()
    {
        return false;
    }

    public void Initialize()
    {
    }


}
