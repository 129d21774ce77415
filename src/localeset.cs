/*
 * Declares a P/Invoke binding to the Windows GetSystemDefaultLCID function in KERNEL32.DLL, which
 * returns the system default locale identifier; Start and Update perform no work.
 */
using System.Runtime.InteropServices;
using UnityEngine.UI;
using UnityEngine;
using TMPro;


public class localeset : MonoBehaviour
{
    [DllImport("KERNEL32.DLL")]
    static extern int GetSystemDefaultLCID();

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
