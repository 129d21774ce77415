/*
 * Periodically uploads the local user2.db file to a reporting server as a multipart form. One
 * coroutine, started in Start, waits 50 seconds and then checks once an hour. It posts the file
 * when reporting is configured, the licence is not personal, no departments string of three or
 * more characters is set, and four hours have passed since globals.iReportUpload. A successful
 * post updates that timestamp and marks prefs for saving.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class uploader : MonoBehaviour
{
    void Start() { StartCoroutine(Upload()); }

    IEnumerator Upload()
    {
        int iLastUpload = 0;
        string sFile = Application.persistentDataPath + "/user2.db";

        //care to not overload server with such
        yield return new WaitForSeconds(50);

        while (true)
        {
            if (!string.IsNullOrEmpty(globals.sReporting) && !globals.bPersonalLicencing)
            {
                if (string.IsNullOrEmpty(globals.sDepartments) || globals.sDepartments.Length < 3)
                {
                    iLastUpload = globals.iReportUpload;
                    // For example, with the epoch at 100000 and the last upload at 85000, 100000 -
                    // 14400 = 85600 is greater, so an upload starts; because the check runs
                    // hourly, uploads land between four and about five hours apart.
                    if ((globals.GetEpoch() - (60 * 60 * 4)) > iLastUpload) // upload every 4 hours
                    {
                        string srv = "https://" + globals.sReporting;
                        Debug.Log("reporting server:" + srv);
                        if (srv.Length > 10)
                        {
                            byte[] fileBytes = null;
                            bool fileReadSuccess = false;

                            // A missing file or a read failure only skips this cycle; the loop
                            // tries again after the hourly wait.
                            try
                            {
                                if (File.Exists(sFile))
                                {
                                    // Read all bytes safely allows OS to handle file locking better in some cases than File.Copy
                                    fileBytes = File.ReadAllBytes(sFile);
                                    fileReadSuccess = true;
                                }
                                else
                                {
                                    Debug.LogWarning("Upload skipped: Database file does not exist yet.");
                                }
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("Error reading db for upload: " + e.Message);
                            }

                            if (fileReadSuccess && fileBytes != null)
                            {
                                // construct multipart form data
                                // Create form with FILE BYTES
                                List<IMultipartFormSection> aForm = new List<IMultipartFormSection>();
                                aForm.Add(new MultipartFormFileSection("file", fileBytes, "user2.db", "application/x-binary"));

                                string sReporting = globals.ServerUrl("https://" + globals.sReporting);

                                // Create request
                                using (UnityWebRequest www = UnityWebRequest.Post(sReporting, aForm))
                                {
                                    www.timeout = 60; // Give it a minute

                                    yield return www.SendWebRequest();

                                    // On a connection or protocol error iReportUpload is left
                                    // unchanged, so the next hourly check retries.
                                    if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                                    {
                                        Debug.Log(www.error);
                                    }
                                    else
                                    {
                                        Debug.Log("Form upload complete!:" + sReporting);
                                        globals.iReportUpload = globals.GetEpoch();
                                        globals.bPrefsNeedSave = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(3600); // every 1h
        }
    }
}
