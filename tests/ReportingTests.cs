using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Background reporting (J22 view upload, J23 database upload) and the update check (J24), on the simulated clock.
public class ReportingTests : IDisposable
{
    static readonly HttpClient http = new HttpClient();

    public void Dispose() => EngineLoop.Reset();

    /// <summary>A licence code of its own 20-character prefix; 25 characters, so the check refuses it.</summary>
    internal static string Lic() => ("J11" + Guid.NewGuid().ToString("N").ToUpperInvariant()).Substring(0, 20) + "-TEST";

    /// <summary>The reporting server's answer, as statistics asks it.</summary>
    internal static string Ask(string path) => http.GetStringAsync(AppRun.Server() + "/reporting.samplevendor.example/" + path).Result;
    static string Users(string lic, string dept) => Ask("report/usercount/" + lic.Substring(0, 20) + "/0/4102444800/" + Uri.EscapeDataString(dept));

    /// <summary>A start whose user, with that code and department, played views that reached the reporting server.</summary>
    internal static GameObject Reported(string lic, string dept, int views)
    {
        var root = StatisticsTests.Start(true);
        globals.sSettingsLicCode = lic;
        globals.sDepartment = dept;   // as the department picker stores it
        for (int i = 0; i < views; i++) StatisticsTests.Get<dbUser>("Db").LogView(101, 1);
        for (int s = 0; s < 120 && Users(lic, dept) != "OK:1:" + views + ":1"; s += 5) EngineLoop.Run(5);
        return root;
    }

    [Fact]
    public void ViewsUploadWithADepartmentAndWaitWithout()
    {
        string lic = Lic();
        Reported(lic, "Sales%North", 2);
        Assert.Equal("OK:1:2:1", Users(lic, "Sales%North"));
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd") + ":2", Ask("report/excount/" + lic.Substring(0, 20) + "/0/4102444800/day/-"));

        lic = Lic();
        StatisticsTests.Start(true);
        globals.sSettingsLicCode = lic;
        StatisticsTests.Get<dbUser>("Db").LogView(101, 1);
        EngineLoop.Run(60);
        Assert.Equal("OK:0:0:0", Users(lic, "-"));
    }

    [Fact]
    public void ViewsUploadAfterAnErrorOrAShortAnswer()
    {
        // asked for the last stored view, the server first fails with an empty answer, then answers one character
        string[] answers = { "", "K", "OK:0" };
        int iAsked = 0;
        bool bUploaded = false;
        string url = AppRun.Closed();
        var l = new HttpListener();
        l.Prefixes.Add(url + "/");
        l.Start();
        Task.Run(() =>
        {
            while (true)
            {
                var c = l.GetContext();
                string text = c.Request.RawUrl.Contains("/get_ref/") ? answers[Math.Min(iAsked++, 2)] : "OK";
                bUploaded |= c.Request.RawUrl.Contains("/upload/");
                c.Response.StatusCode = text == "" ? 500 : 200;
                c.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(text));
                c.Response.Close();
            }
        });
        try
        {
            StatisticsTests.Start(true);
            globals.sServerUrl = url;
            globals.sSettingsLicCode = Lic();
            globals.sDepartment = "Sales";
            StatisticsTests.Get<dbUser>("Db").LogView(101, 1);
            Assert.True(EngineLoop.RunUntil(() => bUploaded, 150));
            Assert.Equal(3, iAsked);
        }
        finally { l.Close(); }
    }

    // company licensing with a reporting address, last upload that many seconds ago; the first check is at 50 s
    static int UploadedAgo(int iAgo)
    {
        StatisticsTests.Start(true);
        globals.bPersonalLicencing = false;
        globals.sReporting = "reports.example/db";
        globals.sDepartments = "-";
        int i = globals.iReportUpload = globals.GetEpoch() - iAgo;
        EngineLoop.Run(50);
        EngineLoop.RunUntil(() => globals.iReportUpload != i, 30);
        return globals.iReportUpload;
    }

    [Fact]
    public void DatabaseUploadsAtMostEveryFourHoursAndKeepsTheTime()
    {
        int i = UploadedAgo(4 * 3600 - 60);
        Assert.InRange(globals.GetEpoch() - i, 4 * 3600 - 60, 4 * 3600 - 50);

        i = UploadedAgo(4 * 3600 + 60);
        Assert.InRange(globals.GetEpoch() - i, 0, 10);
        Assert.Equal(i, PlayerPrefs.GetInt("ReportUpload"));
    }

    [Fact]
    public void NewerRevisionShowsTheUpdateIconThatOpensTheDownloadPage()
    {
        var root = StatisticsTests.Start(true);
        var icon = root.transform.Find("Canvas/MenuMain/goUpdateAvailable");
        Assert.True(EngineLoop.RunUntil(() => icon.gameObject.activeSelf, 30));
        var out0 = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { icon.GetComponent<Button>().onClick.Invoke(); }
        finally { Console.SetOut(out0); }
        Assert.Contains("OpenURL " + parser.Txt("_URL_DOWNLOAD"), sw.ToString());
    }

    [Fact]
    public void NoUpdateIconForTheSameRevisionOrAStandaloneInstall()
    {
        var root = StatisticsTests.Start(true);
        Application.version = "4.3.40";   // the server's revision file holds 40
        EngineLoop.Run(30);
        Assert.False(root.transform.Find("Canvas/MenuMain/goUpdateAvailable").gameObject.activeSelf);

        string dir = AppRun.NewDir();
        File.WriteAllText(dir + "/pkg.lic", Lic());   // beside the app: a standalone install
        root = AppRun.Start(dir, true);
        EngineLoop.Run(7);
        Assert.True(globals.bStandalone);
        Assert.False(root.transform.Find("Canvas/MenuMain/goUpdateAvailable").gameObject.activeSelf);
    }
}
