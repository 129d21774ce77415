/*
 * Copies the shared download percentage into a text label every frame. A progress of 42 shows
 * "42%", and a progress of zero or below leaves the label empty.
 */
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DownloadProgress : MonoBehaviour
{
    public UnityEngine.UI.Text txtPercentage;
    // Use this for initialization
    void Start()
    {
        txtPercentage.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        if (0 < globals.iDownloadProgress)
        {
            txtPercentage.text = globals.iDownloadProgress.ToString() + "%";
        }
        else
        {
            txtPercentage.text = "";
        }
    }
}
