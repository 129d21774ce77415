using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Asks the media server every 30 s whether it answers. IsServiceAvailable stays false until it
/// has; any HTTP answer counts, a failed connection does not.
/// </summary>
public class ServiceConnectionManager : MonoBehaviour
{
    public static ServiceConnectionManager Instance { get; private set; }
    public bool IsServiceAvailable;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        while (true)
        {
            string sUrl = globals.bUsePrivateMediaServers ? "https://download1.mediahost.example/data/4.3/" : "https://mediabucket.example/data/4.3/";
            using (UnityWebRequest request = UnityWebRequest.Get(globals.ServerUrl(sUrl)))
            {
                request.timeout = 10;
                yield return request.SendWebRequest();
                IsServiceAvailable = request.responseCode > 0;
            }
            yield return new WaitForSeconds(30);
        }
    }
}
