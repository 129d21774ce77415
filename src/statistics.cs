/*
 * Draws a bar chart of usage counts over a date range on the statistics screen. Search sends the
 * request either to GetReportV1, which queries the local db or dbCompany per day or per week, or
 * to the GetCompanyReport2 coroutine, which asks a reporting server for totals and then for
 * per-period counts. Both paths fill the shared iValues and sLabels arrays and clone goBarTemplate
 * through AddBar into goListItems. They then label the axis at fifths of the largest value. Update
 * watches globals for changes to screen state, language, department and HR mode. It re-runs the
 * first query through SearchDelay after the screen is entered. DownloadCompanyReport closes
 * dbCompany, fetches a replacement database file, writes it and reopens the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class statistics : MonoBehaviour
{
    public Toggle tglTabStatistics;
    public Toggle tglTabGoals;
    public TMP_Text sDepartmenSearch;
    public Transform BarTemplateParent;
    public GameObject goBarTemplate;
    public GameObject goChangeDepartment;
    public Toggle tglHrPersonal;
    public Toggle tglHrCompany;
    public Toggle tglHrDepartment;
    public Toggle tglScaleWeek;
    public Toggle tglScaleMonth;
    public Toggle tglScaleYear;
    public Button        btnSearch;
    public TMP_Text sLabel100;
    public TMP_Text sLabel80;
    public TMP_Text sLabel60;
    public TMP_Text sLabel40;
    public TMP_Text sLabel20;
    public TMP_Text sLabel0;
    public TMP_Text labTitle;
    public TMP_Text labTotal;
    public TMP_Text labUsers;
    public TMP_Text labDepartment;
    public TMP_InputField txtBegin;
    public TMP_InputField txtEnd;
    public dbUser               db;
    public dbCompany            dbCompany;
    public register             Register;
    public GameObject           UserCount;
    public GameObject           ChangeDepartment;
    public GameObject goHrField1;
    public GameObject goHrField2;
    public GameObject goHrDepartment;

    /// <summary>
    /// When non-zero, this holds a Time.time deadline at which Update calls Search once and resets
    /// it to zero.
    /// </summary>
    private float fOwnDelay = 0;
    /// <summary>
    /// The last language seen by Update; a different globals.iSettingsLanguage forces the first
    /// query to run again.
    /// </summary>
    private int iPrevLanguage = 0;

    /// <summary>
    /// Set by CompanyReportDownload: 1 while downloading, 2 after an error, 3 once the file is
    /// written.
    /// </summary>
    private int iDownloadStatus;
    /// <summary>
    /// Holds up to 1000 bar objects, as many as the values and labels below.
    /// </summary>
    GameObject[] goListItems = new GameObject[1000];
    private Image[] Bars = new Image[1000];
    private Text[]  BarLabels = new Text[1000];
    /// <summary>
    /// iValues and sLabels are parallel arrays that hold one count and one day.month label per bar,
    /// reused by both report paths.
    /// </summary>
    private int[]                iValues = new int[1000];
    private string[] sLabels = new string[1000];
    /// <summary>
    /// This starts at 999, so the first Update sees a change unless iHrMode itself is 999 and lays
    /// out the HR fields.
    /// </summary>
    private int                iHrModePrev = 999;
    private bool               bHrModeUsersPrev = true;
    private string             sSelected = "";
    private string             progress = "";
    private string             sDepartmentPrev = "";
    private string             sDepartmentSearchPrev = "";
    private string             sBegin         = "";
    private string             sEnd           = "";
    /// <summary>
    /// This starts at 999, so the first Update treats the current program state as new.
    /// </summary>
    private int                iProgramStatePrev = 999;

    // Use this for initialization
    void Start()
    {
        labDepartment.text = "";
        sLabel100.text = "";
        sLabel80.text = ""; 
        sLabel60.text = ""; 
        sLabel40.text = ""; 
        sLabel20.text = ""; 
        sLabel0.text = "";
    }

    // Добавить гистограмму
    GameObject AddBar(string sLabel, float fValue, GameObject goTemplate_, Transform Parent_)
    {
        // The clone is parented under Parent_ and activated, since the template itself may be
        // inactive.
        GameObject goClone = Instantiate(goTemplate_, Parent_);
        goClone.SetActive(true);

        // The template must have a child named BarLabel with a TextMeshProUGUI component, or this
        // line throws.
        goClone.transform.Find("BarLabel").GetComponent<TextMeshProUGUI>().text = sLabel;

        // fValue arrives as a 0 to 1 fraction of the maximum and is halved, so the tallest bar
        // gets a Y scale of 0.5 and a 0.6 bar gets 0.3.
        fValue /= 2;
        goClone.transform.Find("Bar").transform.localScale = new Vector3(1, fValue, 1);

        return goClone;
    }

    /// <summary>
    /// Only bar clones and the total and user labels are cleared; the axis labels keep their last
    /// values.
    /// </summary>
    public void CleanBars()
    {
        int i = 0;
        // Walks all slots and nulls them, so a later chart starts from an empty list.
        for (i = 0; i < goListItems.Length; i++)
        {
            if (null != goListItems[i])
            {
                Destroy(goListItems[i]);
            }

            goListItems[i] = null;
        }

        labTotal.text = "";
        labUsers.text = "";
    }

    // Выбрали компанию
    public void SelectCompanyUsage()
    {
        sSelected = "";
        GetCompanyReport();
    }

    /// <summary>
    /// If several scale toggles are on, the last match wins (year over month over week). If none is
    /// on, iDays stays 0.
    /// </summary>
    public void SetScale()
    {
        int iDays = 0;

        if (tglScaleWeek.isOn)
        {
            iDays = 7;
            labTitle.text = parser.Txt("_7_DAYS");
        }

        if (tglScaleMonth.isOn)
        {
            iDays = 30;
            labTitle.text = parser.Txt("_30_DAYS");
        }

        if (tglScaleYear.isOn)
        {
            iDays = 364;
            labTitle.text = parser.Txt("_12_MONTHS");
        }

        DateTime dEnd = DateTime.Now;
        // The range includes today: for a week, 1 - 7 = -6, so it begins six days ago. With iDays
        // 0 the begin date becomes tomorrow.
        DateTime dBegin = DateTime.Now.AddDays((1 - iDays));

        // Day and month are written without zero padding, matching the d.M.yyyy pattern that
        // ParseDate expects.
        sBegin = dBegin.Day.ToString() + "." + dBegin.Month.ToString() + "." + dBegin.Year.ToString();
        sEnd = dEnd.Day.ToString() + "." + dEnd.Month.ToString() + "." + dEnd.Year.ToString();

        txtBegin.text = sBegin;
        txtEnd.text = sEnd;

        CleanBars();

        labTotal.text = "";
        labUsers.text = "";


    }

    /// <summary>
    /// Callers append a time, so the input must read day.month.year HH:mm:ss. With a null provider
    /// the current culture is used, and text that does not match throws FormatException.
    /// </summary>
    private DateTime ParseDate(string sDate)
    {
        string sFrm = "d\'.\'M\'.\'yyyy HH:mm:ss";
        return DateTime.ParseExact(sDate, sFrm, null);
    }

    public void SearchClick()
    {
        // The title shows the typed range, replacing any scale title that SetScale set.
        labTitle.text = txtBegin.text + " - "+ txtEnd.text;
        if (tglHrPersonal.isOn)
        {
            // Choosing the personal toggle makes GetReportV1 read db instead of dbCompany.
            globals.bStatCompany = false;
        }
        Search();
    }

    // Кнопка поиска
    public void Search()
    {
        // This runs only while the statistics screen is current, so a delayed call after leaving
        // the screen does nothing.
        if ((int)globals.eMainState.eStatistics != globals.iProgramState)
        {
            return;
        }

        sBegin = txtBegin.text;
        sEnd = txtEnd.text;

        // In HR mode 0 the local report is always used. Otherwise the personal toggle picks the
        // local report, and anything else goes to the company path.
        if (0 == globals.iHrMode)
        {
            GetReportV1();
        }
        else
        {
            if (tglHrPersonal.isOn)
            {
                GetReportV1();
            }
            else
            {
                GetCompanyReport();
            }
        }
    }

    public void DepartmentClick()
    {
        // This acts only when no search department is set, opening the department picker. With one
        // already set, the click does nothing.
        if ("" == globals.sDepartmentSearch)
        {
            changeDepartmentSearch();
            return;
        }
    }

    private void GetReportV1()
    {
        int     i = 0;
        float fMaxValue = 0;
        DateTime dCurrent_, dBegin_, dEnd_;
        int iMaxbars = 52;
        int iMax = 0;
        int iAll = 0;
        long    end_;
        long start_;
        int iDays = 0;

        globals.ExitTimerReset(); // Сброс таймаута выхода

        // The range runs from one second after midnight on the begin day to the last second of the
        // end day.
        dCurrent_ = ParseDate(sBegin + " 00:00:01");
        dEnd_ = ParseDate(sEnd + " 23:59:59");
        dBegin_ = dCurrent_;

        // Example: a seven-day range spans just under seven days, so the ceiling gives 7. Any
        // range over 52 days switches to weekly buckets.
        iDays = (int)Math.Ceiling((dEnd_ - dBegin_).TotalDays);

        CleanBars();

        // There are at most 52 buckets, so a year shown by week fits, while longer ranges are cut
        // at 52 weeks.
        for (i = 0; i < iMaxbars; i++)
        {
            start_ = globals.ToUnixTime(dCurrent_);

            if (iDays > 52)
            {
                // A week is 7 × 86400 seconds; each bucket covers start_ to end_ in Unix seconds.
                end_ = start_ + 604800; // +7 Дней
            }
            else
            {
                end_ = start_ + 86400;  // +1 день
            }

            if (globals.bStatCompany)
            {
                iValues[i] = dbCompany.QueryCount(start_, end_);
            }
            else
            {
                iValues[i] = db.QueryCount(start_, end_);
            }

            iAll += iValues[i];

            if (iValues[i] > iMax) { iMax = iValues[i]; }
            sLabels[i] = dCurrent_.Day.ToString() + "." + dCurrent_.Month.ToString() + ".";
            if (iDays > 52)
            {
                dCurrent_ = dCurrent_.AddDays(7); // Следующая неделя
            }
            else
            {
                dCurrent_ = dCurrent_.AddDays(1); // Следующий день
            }

            // i is advanced before the break so it counts the bucket just filled. For seven days,
            // the loop stops with i = 7.
            if (dCurrent_ >= dEnd_)
            {
                i++;
                break;
            }
        }

        // From here on iMaxbars is the number of buckets actually filled.
        iMaxbars = i;

        for (i = 0; i < iMaxbars; i++)
        {
            float fValue = 0;

            string sLabel = "";

            float fFirstDay = 0;

            if (iMax == 0)
            {
                fValue = 0f;
            }
            else
            {
                // Each bar is scaled to the largest bucket, so the tallest is 1.0; an all-zero
                // range gives flat bars without dividing by zero.
                fValue = (float)iValues[i] / (float)iMax;
            }

            // This is the spacing between labelled bars, with seven divisions of the bar count.
            fFirstDay = (float)iMaxbars / 7;

            sLabel = sLabels[i];

            // With more than 8 bars, only the first, the last and each truncated multiple of
            // fFirstDay keep a label. Example: 30 bars gives fFirstDay ≈ 4.29, labelling 0, 4, 8,
            // 12, 17, 21, 25 and 29.
            if(iMaxbars > 8)
            {
                if (
                    (i != 0) && (i != iMaxbars - 1) &&
                    (i != (int)(fFirstDay * 1)) &&
                    (i != (int)(fFirstDay * 2)) &&
                    (i != (int)(fFirstDay * 3)) &&
                    (i != (int)(fFirstDay * 4)) &&
                    (i != (int)(fFirstDay * 5)) &&
                    (i != (int)(fFirstDay * 6)) &&
                    (i != (int)(fFirstDay * 7)))
                {
                    sLabel = "";
                }
            }

            goListItems[i] = AddBar(sLabel, fValue, goBarTemplate, BarTemplateParent);
        }

        // The axis labels mark the maximum and 80, 60, 40 and 20 percent of it, each with one
        // decimal.
        fMaxValue = iMax;
        sLabel100.text = fMaxValue.ToString("F1");
        sLabel80.text = (fMaxValue * 0.8).ToString("F1");
        sLabel60.text = (fMaxValue * 0.6).ToString("F1");
        sLabel40.text = (fMaxValue * 0.4).ToString("F1");
        sLabel20.text = (fMaxValue * 0.2).ToString("F1");
        sLabel0.text = "0";

        int iTotal = 0;
        // The total uses the full begin-to-end span, not the capped buckets, so it can exceed the
        // sum of the drawn bars.
        if (globals.bStatCompany)
        {
            dbCompany.QueryTotalDays(globals.ToUnixTime(dBegin_), globals.ToUnixTime(dEnd_));
            iTotal = dbCompany.QueryTotalCount(globals.ToUnixTime(dBegin_), globals.ToUnixTime(dEnd_));
        }
        else
        {
            db.QueryTotalDays(globals.ToUnixTime(dBegin_), globals.ToUnixTime(dEnd_));
            iTotal = db.QueryTotalCount(globals.ToUnixTime(dBegin_), globals.ToUnixTime(dEnd_));
        }

        labTotal.text = iTotal.ToString();

        // The user count exists only for company data; in personal mode labUsers keeps the blank
        // that CleanBars set.
        if(globals.bStatCompany)
        {
            int iUsers = dbCompany.QueryUserCount(globals.ToUnixTime(dBegin_), globals.ToUnixTime(dEnd_));
            labUsers.text = iUsers.ToString();
        }
    }

    private IEnumerator CompanyReportDownload(string sFile)
    {
        // The requested file name, licence prefix plus .db, is appended to the static path.
        string url = globals.ServerUrl("https://reporting.samplevendor.example/static/" + sFile);

        UnityEngine.Debug.Log("Company report download started");

        iDownloadStatus = 1;

        var www = new WWW(url);

        // Polls once a frame until the download ends, so the app keeps running meanwhile.
        while (!www.isDone)
        {
            progress = "downloaded " + (www.progress * 100).ToString() + "%";
            print(progress);

            // An error seen while polling marks the status failed, but the loop keeps waiting
            // until the request reports done.
            if (www.error != null)
            {
                iDownloadStatus = 2;
            }
            yield return null;
        }

        if (www.error != null)
        {
            UnityEngine.Debug.Log(www.error);
            iDownloadStatus = 2;
        }
        else
        {
            // The file is always saved as company.db in persistent data, whatever name was
            // requested.
            File.WriteAllBytes(Application.persistentDataPath + "/company.db", www.bytes);
            UnityEngine.Debug.Log("Download compleed");
            iDownloadStatus = 3;
        }
        // The database, new or old, is reopened only after any new file is written, since
        // DownloadCompanyReport closed it first.
        dbCompany.Init();

        // This re-enables the search button that DownloadCompanyReport disabled, on success and on
        // failure alike.
        btnSearch.enabled = true;
    }

    // Ждем полсекунды
    IEnumerator SearchDelay()
    {
        print(Time.time);
        // The wait uses scaled game time; Search's own state check drops the call if the screen
        // was left meanwhile.
        yield return new WaitForSeconds(0.5f);

        print(Time.time);
        Search();
    }

    // Получить со сервера общее время использования в компании
    public void GetCompanyReport()
    {
        // Only HR mode 2 asks the server, optionally filtered by department. Other modes read the
        // local company database, showing "-" until the totals are filled.
        if (2 == globals.iHrMode)
        {
            if (tglHrDepartment.isOn)
            {
                if ("" == globals.sDepartmentSearch)
                {
                    // Department mode with no department chosen opens the picker instead of
                    // reporting; the user must search again afterwards.
                    changeDepartmentSearch();
                    return;
                }

                StartCoroutine(GetCompanyReport2(globals.sDepartmentSearch));
            }
            else
            {
                StartCoroutine(GetCompanyReport2(""));
            }
        }
        else
        {
            labTotal.text = "-";
            labUsers.text = "-";
            globals.bStatCompany = true;
            GetReportV1();
        }
    }

    public void DownloadCompanyReport()
    {
        // The download applies only in HR mode 1; other modes return before touching the database
        // or the button.
        if (1 != globals.iHrMode)
        {
            return;
        }

        btnSearch.enabled = false;

        dbCompany.Close();

        // The licence code must have at least 20 characters, or Substring throws here.
        string sCode = globals.sSettingsLicCode.Substring(0, 20);

        // Run on dbCompany, which stays active, so leaving the screen does not stop the download
        // with the database closed.
        dbCompany.StartCoroutine(CompanyReportDownload(sCode + ".db"));

    }

    /// <summary>
    /// Weeks start on Monday, and week 1 is the first week with at least four days in the new year,
    /// using the current culture's calendar.
    /// </summary>
    public int GetWeekNumber(DateTime dtWhen)
    {
        return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dtWhen, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
    }

    // Запрос статистики
    private IEnumerator GetCompanyReport2(string sDepartment)
    {
        DateTime    d;
        string url;
        Dictionary<string,string> dic;

        // Parsed before the button is disabled, so a date typed in another form leaves it usable.
        DateTime dtBegin = ParseDate(sBegin + " 00:00:00");
        DateTime dtEnd = ParseDate(sEnd + " 23:59:59");

        btnSearch.enabled = false;

        {
            labTotal.text = "-";
            labUsers.text = "-";
        }


        // Гистограма

        CleanBars();
        // The short wait gives the emptied chart a frame or more to show before the requests
        // start.
        yield return new WaitForSeconds(0.1f);

        if ("" == sDepartment)
        {
            // An empty department is sent as "-" so the last path segment of both URLs is never
            // empty.
            sDepartment = "-";
        }

        string[] words;
        
        string sDate = "";
        int iBars = 0;
        int iMaxval = 0;
        float fMaxValue = 0;
        bool bWeekmode = false;
        string sMode = "";
        string sFormat = "";

        TimeSpan tspanDiff = dtEnd - dtBegin;

        // Whole days are used here, unlike the ceiling in GetReportV1, so a range must exceed 52
        // full days to switch to weeks.
        if ((int)tspanDiff.TotalDays > 52)
        {
            bWeekmode = true;
            sMode = "week";
        }
        else
        {
            bWeekmode = false;
            sMode = "day";
        }

        UserCount.SetActive(true);

        globals.bStatCompany = true;

        // The path holds the licence prefix, the begin and end as Unix seconds, and the escaped
        // department.
        url = globals.ServerUrl(globals.sReportingServerHr) + "/report/usercount/" +
            globals.sSettingsLicCode.Substring(0,20) +
            "/" + (globals.ToUnixTime(dtBegin)).ToString() + "/" +
            (globals.ToUnixTime(dtEnd)).ToString() + "/" +
            UnityWebRequest.EscapeURL(sDepartment);

        // EscapeURL encodes spaces as '+', which is swapped for %20 to suit a path segment.
        url = url.Replace("+", "%20");

        // The log masks the licence prefix with *** so it does not appear in log output.
        UnityEngine.Debug.Log(url.Replace(globals.sSettingsLicCode.Substring(0, 20), "***"));

        UnityWebRequest www = UnityWebRequest.Get(url);
        // Each request is abandoned after 50 seconds.
        www.timeout = 50;
        yield return www.Send();

        if (www.isNetworkError || www.isHttpError)
        {
            UnityEngine.Debug.Log(www.error);

            labTotal.text = "ER:1";
            labUsers.text = "???";

            btnSearch.enabled = true;
            yield break;
        }

        UnityEngine.Debug.Log(www.downloadHandler.text);

        string sResult1 = www.downloadHandler.text;

        int total_count = 0;

        words = sResult1.Split(':');

        // The reply must be exactly OK:users:total:n. For example, OK:12:340:5 shows 12 users and
        // a total of 340.
        if ((4 != words.Length) || ("OK" != words[0]))
        {
            // This error goes to the object named txtStatTotal and its Text component, not to
            // labTotal.
            UnityEngine.GameObject.Find("txtStatTotal").GetComponent<Text>().text = "ER:2";

            btnSearch.enabled = true;
            yield break;
        }

        total_count = int.Parse(words[2]);
        // The fourth field is not kept, but a non-integer there throws and ends the coroutine.
        Int32.Parse(words[3]);

        labTotal.text = total_count.ToString();

        labUsers.text = words[1].ToString();

        url = globals.ServerUrl(globals.sReportingServerHr) + "/report/excount/" +
            globals.sSettingsLicCode.Substring(0, 20) +
            "/" + (globals.ToUnixTime(dtBegin)).ToString() + "/" +
            (globals.ToUnixTime(dtEnd)).ToString() + "/"+
            sMode + "/" +
            UnityWebRequest.EscapeURL(sDepartment);
        url = url.Replace("+", "%20");
        UnityEngine.Debug.Log(url.Replace(globals.sSettingsLicCode.Substring(0, 20), "***"));

        www = UnityWebRequest.Get(url);
        www.timeout = 50;
        yield return www.Send();

        if (www.isNetworkError || www.isHttpError)
        {
            UnityEngine.Debug.Log(www.error);

            labTotal.text = "ER:3";
            labUsers.text = "???";

            btnSearch.enabled = true;
            yield break;
        }

        string sResult = www.downloadHandler.text;
        UnityEngine.Debug.Log(sResult);

        // A NO_DATA reply ends the report with totals shown and no bars.
        if("NO_DATA" != sResult)
        {
            words = www.downloadHandler.text.Split(',');
        }
        else
        {
            btnSearch.enabled = true;
            yield break;
        }

        // The body is comma-separated key:value pairs; pieces that do not split into exactly two
        // are skipped, and a repeated key makes Add throw.
        dic = new Dictionary<string, string>();
        for (int i = 0; i < words.Length; i++)
        {
            string[] split_ = words[i].Split(':');
            if(2 == split_.Length)
            {
                dic.Add(split_[0], split_[1]);
            }
        }

        d = dtBegin;

        // Date

        int iCount = 0;
        int value_ = 0;

        // In week mode a step is looked up while its week has begun by the end day, so the current
        // week is counted.
        while ((bWeekmode ? d.AddDays(-((int)d.DayOfWeek + 6) % 7) : d) <= dtEnd)
        {
            // The loop test moves d back to its week's Monday: Sunday (0) goes back (0 + 6) % 7 =
            // 6 days, and Monday (1) goes back 0.
            if (bWeekmode)
            {
                int iWk = GetWeekNumber(d);
                // The week key is d's calendar year, a dash and the two-digit week number, so week
                // 5 gives yyyy-05.
                sDate = String.Format(d.ToString("yyyy-"+iWk.ToString("00")));
            }
            else
            {
                sDate = String.Format(d.ToString("yyyy-MM-dd"));
            }

            // A period missing from the reply counts as 0; a non-integer value throws.
            if (dic.ContainsKey(sDate))
            {
                value_ = int.Parse(dic[sDate]);
            }
            else
            {
                value_ = 0;
            }

            // There is one slot per step, so the range must stay within the 1000 slots of iValues
            // and sLabels.
            iValues[iCount] = value_;

            if (value_ > iMaxval) { iMaxval = value_; }
            sLabels[iCount] = d.Day.ToString() + "." + d.Month.ToString() + ".";

            iCount++;

            if (bWeekmode)
            {
                d = d.AddDays(7);
            }
            else
            {
                d = d.AddDays(1);
            }
        }

        int iFirstDay = iBars / 7;

        string sLabel = "";

        // Bars
        if (iMaxval > 0)
        {
            // An all-zero range draws no bars, though the axis labels are still set to 0 below.
            iBars = iCount;

            for (iCount = 0; iCount < iBars; iCount++)
            {
                float fBarheight = 0;

                if (iMaxval == 0)
                {
                    fBarheight = 0f;
                }
                else
                {
                    fBarheight = (float)iValues[iCount] / (float)iMaxval;
                }

                // Up to 7 bars all get labels. Longer charts label the first, the last and any
                // quarter point that falls on a whole index: 30 bars labels 0, 15 and 29, since
                // 7.5 and 22.5 are skipped.
                if (iBars <= 7)
                {
                    sLabel = sLabels[iCount];
                }
                else
                {
                    if ((iCount == 0) || (iCount == (iBars - 1)) || (iCount == (iBars * 0.25)) || (iCount == (iBars * 0.5)) || (iCount == (iBars * 0.75)))
                    {
                        sLabel = sLabels[iCount];
                    }
                    else
                    {
                        sLabel = "";
                    }
                }

                goListItems[iCount] = AddBar(sLabel, fBarheight, goBarTemplate, BarTemplateParent);
            }
        }

        // Labels
        fMaxValue = iMaxval;

        // Above 100 the axis shows whole numbers; for example, a maximum of 250 gives 250, 200,
        // 150, 100, 50 and 0.
        if(fMaxValue > 100)
        {
            sFormat = "F0";
        }
        else
        {
            sFormat = "F1";
        }

        sLabel100.text = fMaxValue.ToString(sFormat);
        sLabel80.text = (fMaxValue * 0.8).ToString(sFormat);
        sLabel60.text = (fMaxValue * 0.6).ToString(sFormat);
        sLabel40.text = (fMaxValue * 0.4).ToString(sFormat);
        sLabel20.text = (fMaxValue * 0.2).ToString(sFormat);
        sLabel0.text = "0";


        btnSearch.enabled = true;
    }

    public void GetPersonalReport()
    {
        // The local personal database is selected before searching, so GetReportV1 reads db.
        globals.bStatCompany = false;
        Search();
    }

    public void changeDepartment()
    {
        globals.bInitDepartments = false;

        // Statistics is recorded as the screen to return to, and Register is moved to its
        // sub-state 5.
        globals.iProgramStateLast = (int)globals.eMainState.eStatistics;
        Register.StateChange(5);

        globals.iProgramState = (int)globals.eMainState.eRegister;
    }

    public void changeDepartmentSearch()
    {
        globals.bInitDepartments = false;
        // Same as changeDepartment, but the flag marks the register screen as choosing a search
        // department.
        globals.bDepartmentSearch = true;

        globals.iProgramStateLast = (int)globals.eMainState.eStatistics;
        Register.StateChange(5);

        globals.iProgramState = (int)globals.eMainState.eRegister;
    }

    // Update is called once per frame
    void Update ()
	{
        if (1 == globals.iProgramStateSub)
        {
            // Selects the goals tab without firing its change listeners, then consumes the
            // one-shot request.
            tglTabGoals.SetIsOnWithoutNotify(true);
            globals.iProgramStateSub = 0;
        }

        if (globals.iProgramState != iProgramStatePrev)
        {
            if ((int)globals.eMainState.eStatistics == globals.iProgramState)
            {
                // Entering the statistics screen clears the first-query flag so the block below
                // runs the default query again.
                globals.bFirstQueryDone = false;
            }
            iProgramStatePrev = globals.iProgramState;
        }

        string sDepartments = globals.sDepartments;

        if(iPrevLanguage != globals.iSettingsLanguage)
        {
            iPrevLanguage = globals.iSettingsLanguage;
            globals.bFirstQueryDone = false;
        }

        // Unity's null test skips this when the search label is not assigned.
        if (sDepartmenSearch)
        {
            if (sDepartmentSearchPrev != globals.sDepartmentSearch)
            {
                sDepartmentSearchPrev = globals.sDepartmentSearch;
                // A '%' in the stored department is shown as '/', and null is shown as empty.
                sDepartmenSearch.text = ((globals.sDepartmentSearch)??"").Replace("%", "/");
                // The bars belonged to the previous department, so they are cleared until a new
                // search is made.
                CleanBars();
            }
        }

        if (sDepartmentPrev != globals.sDepartment)
        {
            labDepartment.text = (globals.sDepartment).Replace("%", "/");
            sDepartmentPrev = globals.sDepartment;
            CleanBars();
        }

        // With a department list of "-" or "---", the change button and the department label are
        // hidden in every HR mode.
        if (("-" == sDepartments) || ("---" == sDepartments))
        {
            goChangeDepartment.SetActive(false);
            labDepartment.text = "";
        }
        else
             if (0 == globals.iHrMode)
        {
            goChangeDepartment.SetActive(true);
        }
        else if (true == tglHrPersonal.isOn)
        {
            goChangeDepartment.SetActive(true);
        }
        else
        {
            goChangeDepartment.SetActive(false);
        }

        if (((int)globals.eMainState.eStatistics == globals.iProgramState) && (false == globals.bFirstQueryDone))
        {
            // The default first query is the last week in personal mode. Setting isOn here may
            // fire those toggles' own listeners.
            tglScaleWeek.isOn = true;
            SetScale();
            tglHrPersonal.isOn = true;
            // The search runs half a second later through SearchDelay, and the flag stops this
            // block from repeating every frame.
            StartCoroutine(SearchDelay());
            globals.bFirstQueryDone = true;
        }

        // Передключение режима корпоративной / персональной версии
        if (iHrModePrev != globals.iHrMode)
        {
            // Mode 0 shows the personal layout; any other mode shows the HR fields and user count.
            // In mode 1 the department field is also hidden.
            if (0 == globals.iHrMode)
            {
                goHrField1.SetActive(true);
                goHrField2.SetActive(false);
                UserCount.SetActive(false);
            }
            else
            {
                goHrField1.SetActive(false);
                goHrField2.SetActive(true);
                UserCount.SetActive(true);

                if(1 == globals.iHrMode)
                {
                    goHrDepartment.SetActive(false);
                }
            }
            iHrModePrev = globals.iHrMode;
        }

        // Задержка запроса данных при смене департамента
        if (fOwnDelay != 0)
        {
            // Search runs once when the deadline passes, and the reset to zero keeps it from
            // repeating.
            if (Time.time >= fOwnDelay)
            {
                fOwnDelay = 0;
                Search();
            }
        }
    }
}
