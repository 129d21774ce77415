/*
 * Fetches media files over HTTP into globals.sDataPath and keeps a separate end image up to date.
 * doDownload returns 2 when the file already exists; otherwise it starts doDownloadI and returns
 * 1. doDownloadI makes up to three attempts and reports through globals.iDownloadStatus and
 * iDownloadProgress, which progressHandler updates while isDownload is set. Start launches
 * cleanup, which wipes old media once whenever the stored media version differs, and
 * doImgEndDownloadI, which polls every eight hours once a licence is valid. Update clears
 * globals.bDownloadAll when the page changes during a download, and progressHandler turns that
 * into an abort.
 */
using System.Collections;
using System.Security.Cryptography;
using UnityEngine.Networking;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class downloader : MonoBehaviour
{
    public Text txtDebug;
    public TextMeshProUGUI txtNetworkError;
    private string progress;
    private Transform loaderParent;
    private bool isDownload = false;
    private string sDowloadpath = "/data/4.3/";
    private bool bUserAbort = false;
    private string sMediaVersion = "040300";    // when breakmedia -version.txt are deleted
    /// <summary>
    /// Picks the private server for the next call. getMediaServerUrl flips it between 1 and 2 on
    /// each call.
    /// </summary>
    private int iServer = 1;

    /// <summary>
    /// With private servers on, consecutive calls alternate: a value of 1 returns the first host
    /// and sets 2. A retry in doDownloadI therefore goes to the other host.
    /// </summary>
    string getMediaServerUrl()
    {
        if (false == globals.bUsePrivateMediaServers)
        {
            return "https://mediabucket.example";
        }
        else
        {
            if (1 == iServer)
            {
                iServer = 2;
                return ("https://download1.mediahost.example");
            }
            else if (2 == iServer)
            {
                iServer = 1;
                return ("https://download2.mediahost.example");
            }
            else
            {
                //should bee impossible
                return ("");
            }
        }
    }
    // Use this for initialization
    IEnumerator cleanup()
    {
        //delete too old media objects at the first start
        if(sMediaVersion == globals.sMediaVersion)
        {
            yield return null;
        }
        else
        {
            //1.5.2.65 if delete at start these cause en error, so set a delay
            yield return new WaitForSeconds(3.0f);
            // This happens only when the stored media version differs from sMediaVersion. Saving
            // the new value makes it run once per version.
            globals.RemoveDownloadedMediaFiles();
            globals.sMediaVersion = sMediaVersion;
            globals.bPrefsNeedSave = true;
        }
        yield return null;
    }

    void Start()
    {
        StartCoroutine(doImgEndDownloadI());
        StartCoroutine(cleanup());
    }


    /// <summary>
    /// Checks the name exactly as given, without the extension doDownload adds. It returns 2 if the
    /// file is present and 1 otherwise, and starts no download.
    /// </summary>
    public int doDownloadCheck(string sFile)
    {
        txtNetworkError.text = "";
        if (File.Exists(globals.sDataPath + "/" + sFile))
        {
            print("found");
            return 2;

        }
        else
        {
            print("Not found Downloading");
            return 1;
        }
    }

    public int doDownload(string sFile, bool bHelp = false)
    {
        txtNetworkError.text = "";
        // The status is reset to 0 (busy). DownloadAll waits until doDownloadI sets it to 1 (done
        // or aborted) or 2 (failed). If the file already exists, it is set to 1 at once.
        globals.iDownloadStatus = 0;
        // The name as doDownloadI saves it, with GetFileExtension appended.
        string sFilename = globals.sDataPath + "/" + sFile + globals.GetFileExtension();
        print(sFilename);
        if (File.Exists(sFilename))
        {
            print("found");
            globals.iDownloadStatus = 1;
            return 2;
        }
        else
        {
            print("Not found Downloading");
            StartCoroutine(doDownloadI(sFile, bHelp));
            return 1;
        }
    }

    IEnumerator progressHandler(UnityWebRequest req)
    {
        // Records whether download-all was on at the start, so only a switch from on to off aborts
        // the request. A single download that starts with the flag off is never aborted here.
        bool bStatusPrev = globals.bDownloadAll;

        while (isDownload)
        {
            // downloadProgress runs from 0 to 1, so 0.42 becomes 42. The loop ends when
            // doDownloadI clears isDownload.
            globals.iDownloadProgress = (Int32)(req.downloadProgress * 100);           
            Debug.Log("Downloading : " + globals.iDownloadProgress.ToString() + "%");
            
            yield return new WaitForSeconds(.25f);
            //Stop media downloading when user exit downloader
            if (bStatusPrev && false == globals.bDownloadAll)
            {
                bStatusPrev = globals.bDownloadAll;
                bUserAbort = true;
                req.Abort();
            }
        }
    }

    IEnumerator doDownloadI(string sFile, bool bHelp)
    {
        string sUrl = "";
        string sEx = "";
        string sMediaServerUrl;
        int iRetryCount = 3;

        // Up to 3 attempts. A success or a user abort sets the count to 0 to stop the loop.
        while (iRetryCount-- > 0)
        {
            txtNetworkError.text = "";
            bUserAbort = false;
            sMediaServerUrl = getMediaServerUrl();
            // The URL is rebuilt on each attempt, so with private servers the retries alternate
            // hosts.
            sUrl = globals.ServerUrl(sMediaServerUrl + sDowloadpath + globals.GetFilename(sFile));
            if (1 == globals.iDebugMode)
            {
                txtDebug.text = sUrl;
            }
            else
            {
                txtDebug.text = "";
            }
            Debug.Log("URL:" + sUrl);

            // Create a request for the URL.
            using (UnityWebRequest request = UnityWebRequest.Get(sUrl))
            {
                request.downloadHandler = new DownloadHandlerBuffer();
                Debug.Log("Trying the download");
                isDownload = true;
                //20.11.2020 : 180 sec timeout. Otherwice downloading stops #1E5BF6
                request.timeout = 180;
                StartCoroutine(progressHandler(request));
                yield return request.SendWebRequest();
                isDownload = false;
                // Progress is set to 100 whatever the outcome. After a final failure it is reset
                // to 0 below.
                globals.iDownloadProgress = 100;
                yield return new WaitForSeconds(1.0f);
                if (request.isNetworkError || request.isHttpError)
                {
                    // An abort from progressHandler counts as done (status 1) and stops retrying,
                    // which ends the wait in DownloadAll.
                    if (bUserAbort)
                    {
                        globals.iDownloadStatus = 1;
                        iRetryCount = 0;
                    }
                    else
                    {
                        Debug.Log("Download Error");
                        Debug.Log(request.error);
                        // The while test has already decremented iRetryCount, so it is 0 on the
                        // third attempt. Only that last failure shows the error and sets status 2;
                        // earlier failures leave status at 0 and loop again.
                        if (0 == iRetryCount)
                        {
                            txtNetworkError.text = "Network Error:" + request.error + "(" + sUrl + ")";
                            globals.iDownloadStatus = 2;
                            globals.iDownloadProgress = 0;
                        }
                        request.Dispose();
                    }
                }
                else
                {
                    //2.9.2 Vaihdettu AssetBundle ja serialisaatiot pois käytöstä.
                    sEx = "";
                    sEx = globals.GetFileExtension();
                    string sFilename = globals.sDataPath + "/" + sFile + sEx;
                    Debug.Log(sFilename);
                    // The file is saved under the same name with extension that doDownload checks,
                    // so a later call finds it.
                    File.WriteAllBytes(sFilename, request.downloadHandler.data);
                    print(sFilename);
                    globals.iDownloadStatus = 1;
                    iRetryCount = 0;
                    globals.iExIconChanges++;
                }
            }
        }
        yield return null;
    }

    IEnumerator doImgEndDownloadI()
    {
        string sUrl = "";
        string sHash = "";
        string fullPath = "";
        string sShortLic;
        string sFile = "img_end.jpg";
        Debug.Log(fullPath);

        Debug.Log("doImgEndDownloadI delay:60 sec");
        // Waits 60 seconds, then polls every 10 seconds until LicenceValidate returns something
        // other than DateTime.MinValue.
        yield return new WaitForSeconds(60.0f);

        while (DateTime.MinValue == globals.LicenceValidate(globals.sSettingsLicCode))
        {
            yield return new WaitForSeconds(10.0f);
        }

        if (globals.bStandalone)
        {
            //Not in Standalone mode
            yield break;
        }

        fullPath = globals.sDataPath + "/" + sFile;
        // Only the first 20 licence characters are sent, and they are masked in the log.
        sShortLic = globals.sSettingsLicCode.Substring(0, 20);
        while (true)
        {

            if (File.Exists(fullPath))
            {
                // When a local copy exists, its MD5 is appended after an underscore. sHash keeps
                // its last value from one pass to the next.
                sHash = "_" + CalculateMD5(fullPath);
            }
            sUrl = globals.ServerUrl("https://admin.mediahost.example/imgcheck/" + sShortLic + sHash);
            Debug.Log(sUrl.Replace(sShortLic, "****"));

            // Create a request for the URL.
            using (UnityWebRequest request = UnityWebRequest.Get(sUrl))
            {
                request.downloadHandler = new DownloadHandlerBuffer();
                yield return request.SendWebRequest();
                if (request.isNetworkError)
                {
                    Debug.Log("doImgEndDownloadI Error");
                }
                else
                {
                    Debug.Log("request.responseCode:" + request.responseCode.ToString());
                    // A 200 response with more than 10 bytes replaces the file and raises
                    // globals.imgEndChanged. Any other response leaves the file as it is.
                    if (200 == request.responseCode)
                    {
                        //New image
                        if (10 < request.downloadedBytes)
                        {
                            File.WriteAllBytes(fullPath, request.downloadHandler.data);
                            Debug.Log("File.WriteAllBytes writed:" + request.downloadedBytes.ToString());
                            //Download is ready
                            globals.imgEndChanged = true;
                        }
                        else
                        {
                            Debug.Log("request.downloadedBytes" + request.downloadedBytes.ToString());
                            Debug.Log("request.data:" + request.downloadHandler.data);
                        }
                    }
                }
            }

            //3.8.0.23 Checked every 8 hours
            yield return new WaitForSeconds(28800);
        }
    }

    /// <summary>
    /// Returns the file's MD5 as 32 lowercase hex characters, without dashes.
    /// </summary>
    static string CalculateMD5(string filePath)
    {
        using (MD5 md5 = MD5.Create())
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] hash = md5.ComputeHash(stream);
                return System.BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }

    private void Update()
    {
        // Leaving the programs state during a download clears bDownloadAll. progressHandler turns
        // that into an abort only if download-all was on when the request started.
        if ((true == isDownload) && (globals.iProgramState != (int)globals.eMainState.ePrograms))
        {
            //Stop media downloading if user change page.
            globals.bDownloadAll = false;
        }
    }

}
