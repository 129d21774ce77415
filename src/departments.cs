/*
 * Builds a drill-down list of departments from the single string in globals.sDepartments. Entries
 * in it are separated by '/', and the levels inside an entry by '%'. Each list shows the distinct
 * next-level names under the chosen prefix. Click reads the full path of the checked row and
 * either opens the deeper list or, when nothing lies below, stores the path and leaves the screen.
 * Update sets the list up once each time globals.bInitDepartments is cleared, first fetching the
 * string from the API when it holds "---".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

public class departments : MonoBehaviour {
    public Transform Parent;
    public GameObject goDepartment;
    public GameObject goBtnPrev;
    public GameObject goBtnBack;

    public UnityEngine.UI.ScrollRect MainScroll;
    public UnityEngine.UI.Button btnConfirm;
    private int iItems = 0;
    /// <summary>
    /// Holds the rows of the current level. Only the first iItems slots are in use, and ClearItems
    /// destroys exactly those.
    /// </summary>
    private GameObject[] goListItems = new GameObject[1000];
    private string sSelected = "";
    private string sDepartmentPrev = "";
    private string sDepartmentPrev1 = "";
    /// <summary>
    /// Counts the rows made since the last ClearItems. Counts 0 to 100 pass the check, so 101 rows
    /// are created and the 102nd call returns null.
    /// </summary>
    private int iSafety;
    private readonly ApiClient apiClient = new ApiClient();

    [Serializable]
    private class DepartmentsResponse
    {
        public string departments;
    }

    private void ClearItems()
    {
        int i = 0;

        for (i = 0; i < iItems; i++)
        {
            Destroy(goListItems[i]);
            goListItems[i] = null;
        }

        iItems = 0;
        iSafety = 0;
        MainScroll.horizontalNormalizedPosition = 0;
        MainScroll.verticalNormalizedPosition = 1;
    }

    public void Click()
    {
        string str = "";

        str = GetSelection();

        // The Prev button is shown only when a path was checked.
        sDepartmentPrev1 = sDepartmentPrev;
        sDepartmentPrev = str;
        if ("" != sDepartmentPrev)
        {
            goBtnPrev.SetActive(true);
        }
        else
        {
            goBtnPrev.SetActive(false);
        }
        ClearItems();
        // CreateList returns true when the selected path has children; the deeper list is then
        // shown and nothing is stored. With nothing checked the path is "", so the top level is
        // simply rebuilt.
        if (CreateList(globals.sDepartments, str))
        {
            //New list created behind
            return;
        }
        if ("" != str)
        {
            sSelected = str;
            Debug.Log("Selected:" + sSelected);
            // A pending department search uses up its flag and receives the path. Otherwise the
            // path becomes the saved department and prefs are marked for saving.
            if (globals.bDepartmentSearch)
            {
                globals.bDepartmentSearch = false;
                globals.sDepartmentSearch = sSelected;
            }
            else
            {
                globals.sDepartmentsPrev = globals.sDepartments;
                globals.sDepartment = sSelected;
                globals.bPrefsNeedSave = true;
            }
            // Returns to Statistics (5) if that is where the user came from, otherwise to Settings
            // (2).
            if ((int)globals.eMainState.eStatistics == globals.iProgramStateLast)
            {
                globals.iProgramState = (int)globals.eMainState.eStatistics;
            }
            else
            {
                //Clearnecessary states
                globals.iProgramState = (int)globals.eMainState.eSettings; //Menu
            }
        }
    }

    /// <summary>
    /// This always returns to the top level, not one step up.
    /// </summary>
    public void ClicPrev()
    {
        ClearItems();
        CreateList(globals.sDepartments, "");
        goBtnPrev.SetActive(false);
    }

    /// <summary>
    /// Returns the Path text of the first checked row, which is the full '%'-joined prefix, or ""
    /// when no row is checked.
    /// </summary>
    private string GetSelection()
    {
        int i = 0;
        Toggle tgl;

        for (i = 0; i < iItems; i++)
        {
            GameObject goItem = goListItems[i];
            // Slots past the AddListItem limit hold null.
            if (null == goItem)
            {
                continue;
            }
            tgl = goItem.transform.GetComponent<Toggle>();
            if (tgl.isOn)
            {
                return goItem.transform.Find("Path").GetComponent<TextMeshProUGUI>().text;
            }
        }
        return "";
    }

    IEnumerator UpdateReportingDepartments()
    {
        string licenceKey = "";
        string deps;

        // This runs only when the licence code has at least 20 characters, and only those first 20
        // are sent. With a shorter code the coroutine ends without changing any state.
        if (globals.sSettingsLicCode.Length >= 20)
        {
            licenceKey = globals.sSettingsLicCode.Substring(0, 20);
            Task<string> apiTask =  apiClient.GetDepartmentsAsync(licenceKey) ;
            yield return new WaitUntil(() => apiTask.IsCompleted);

            if (apiTask.IsFaulted || apiTask.IsCanceled)
            {
                Debug.LogError(apiTask.Exception?.GetBaseException().Message ?? "Unknown error");
                globals.iProgramState = (int)globals.eMainState.eSettings;
                yield break;
            }
            deps = ExtractDepartmentText(apiTask.Result);
            Debug.Log(deps);
            globals.sDepartments = deps;
            // A usable list needs at least one '/', so "A/B" splits into 2 parts. A response
            // without '/' is replaced by "-", and the screen returns to Settings.
            if (globals.sDepartments.Split('/').Length >= 2)
            {
                globals.bPrefsNeedSave = true;
                CreateList(globals.sDepartments, "");
            }
            else
            {
                globals.sDepartments = "-";
                globals.bPrefsNeedSave = true;
                globals.iProgramState = (int)globals.eMainState.eSettings;
            }
        }
    }

    private bool CreateList(string sDepartments, string sBegin = "")
    {
        bool bRet = false;
        string[] sLines;
        int i = 0;
        int j = 0;
        Dictionary<string, string> strDict;

        ClearItems();

        // A non-empty prefix gets '%' appended so it matches whole levels only. "Sales" becomes
        // "Sales%", which matches "Sales%North" but not "SalesOffice%X".
        if ("" != sBegin)
        {
            sBegin += "%";
        }

        strDict = new Dictionary<string, string>();

        sLines = sDepartments.Split('/');
        i = 0;
        for (i = 0; i < sLines.Length; i++)
        {
            // A "-" entry stops the build and returns false, leaving the list empty.
            if ("-" == sLines[i])
            {
                return false;
            }
            // A line must be longer than the prefix, so an entry equal to a parent path adds no
            // row. For "Sales%North%East" under "Sales%", aSub[0] is "North" and the row's path is
            // "Sales%North".
            if (sLines[i].Length > sBegin.Length)
            {
                if (sBegin == sLines[i].Substring(0, sBegin.Length))
                {
                    //This line belongs to the list
                    string[] aSub;
                    //Drop front
                    aSub = sLines[i].Substring(sBegin.Length).Split('%');
                    // Several entries can share a next level, so the dictionary keeps one row per
                    // name, in the order first seen.
                    if (!strDict.ContainsKey(aSub[0]))
                    {
                        strDict.Add(aSub[0], aSub[0]);
                        // Past the row limit AddListItem returns null. That slot is still stored
                        // and counted, and GetSelection skips it.
                        goListItems[j] = AddListItem(aSub[0], sBegin + aSub[0]);
                        j++;
                        bRet = true;
                    }
                }
            }
        }
        iItems = j;
        return (bRet);
    }

    private GameObject AddListItem(string sValue, string sPath)
    {
        if (iSafety++ > 100)
        {
            Debug.LogError("AddListItem safety triggered");
            return null;
        }
        GameObject go = GameObject.Instantiate(goDepartment, Parent);
        go.SetActive(true);
        go.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = sValue;
        go.transform.Find("Path").GetComponent<TextMeshProUGUI>().text = sPath;
        return go;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The Back button is shown only when a previous program state exists.
        if (0 == globals.iProgramStateLast)
        {
            goBtnBack.SetActive(false);
        }
        else
        {
            goBtnBack.SetActive(true);
        }
        // Setup happens once, until other code clears globals.bInitDepartments. The value "---"
        // makes it fetch from the API instead of building from the stored string.
        if (false == globals.bInitDepartments)
        {
            //ViewState rule:
            //- Departments backbutton always hides
            sDepartmentPrev1 = "";
            sDepartmentPrev = "";
            goBtnPrev.SetActive(false);

            if ("---" == globals.sDepartments)
            {
                StartCoroutine(UpdateReportingDepartments());
            }
            else
            {
                CreateList(globals.sDepartments, "");
            }

            globals.bInitDepartments = true;
        }
    }

    /// <summary>
    /// Accepts either a JSON object with a departments field or plain text. Null or empty input
    /// gives "-". An object that fails to parse, or has no departments value, falls through to the
    /// trimmed raw text.
    /// </summary>
    private string ExtractDepartmentText(string raw)
    {
        if (string.IsNullOrEmpty(raw))
        {
            return "-";
        }

        string trimmed = raw.Trim();

        if (trimmed.StartsWith("{"))
        {
            try
            {
                DepartmentsResponse payload = JsonUtility.FromJson<DepartmentsResponse>(trimmed);
                if (!string.IsNullOrEmpty(payload?.departments))
                {
                    return payload.departments;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("departments ExtractDepartmentText JSON parse failed: " + ex.Message);
            }
        }

        return trimmed;
    }

}
