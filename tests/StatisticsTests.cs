/*
 * Drives the statistics screen through a headless app run. Start loads a fresh install past its
 * database load and seeds tbl_views rows dated whole days back. Select opens a screen through the
 * canvas's MenuHandler, and the helpers toggle, type dates, and read labels and chart bar heights
 * by scene path. Each interaction is followed by EngineLoop time so the screen can rebuild before
 * an assertion reads it. root is static state set by Start, so every path helper works only after
 * a Start, and Dispose resets the engine loop between tests.
 */
using System;
using System.Linq;
using SimpleSQL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The statistics screen (J18-J20) and goals (J21), behind the licence: the tab selected as the menu does.
public class StatisticsTests : IDisposable
{
    /// <summary>
    /// Every statistics control is found under this prefix, so Get, On and Text take paths relative
    /// to it.
    /// </summary>
    const string S = "Canvas/lrStatistics/";
    /// <summary>
    /// Set by Start and read by every helper, so a helper called before any Start has no scene to
    /// search.
    /// </summary>
    static GameObject root;

    public void Dispose() => EngineLoop.Reset();

    /// <summary>A start past the database load, with played views that many days ago.</summary>
    internal static GameObject Start(bool bServer, params int[] iDaysAgo)
    {
        root = AppRun.Start(AppRun.NewDir(), bServer);
        EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5);
        EngineLoop.Run(3.5f);   // past the downloader's start-up media check, which wipes media on a fresh install
        foreach (int d in iDaysAgo)
            Get<SimpleSQLManager>("Db").QueryGeneric("INSERT INTO tbl_views(timestamp, video, status) VALUES(?, 101, 1)", globals.GetEpoch() - d * 86400L);
        return root;
    }

    internal static T Get<T>(string path) => root.transform.Find(path).GetComponent<T>();
    /// <summary>
    /// Running one second after selecting lets the chosen screen build before the caller reads it.
    /// </summary>
    internal static void Select(int iState) { root.transform.Find("Canvas").GetComponent<MenuHandler>().select(iState); EngineLoop.Run(1); }
    /// <summary>
    /// Only ever switches a toggle on; the half-second run lets the screen rebuild for the new
    /// choice.
    /// </summary>
    internal static void On(string toggle) { Get<Toggle>(S + toggle).isOn = true; EngineLoop.Run(0.5f); }
    static string Text(string label) => Get<TMP_Text>(S + label).text;
    static void Range(DateTime b, DateTime e)
    {
        // Dates are typed as day.month.year with no leading zeros; the last test shows that
        // another form searches nothing.
        Get<TMP_InputField>(S + "txtBegin").text = b.Day + "." + b.Month + "." + b.Year;
        Get<TMP_InputField>(S + "txtEnd").text = e.Day + "." + e.Month + "." + e.Year;
        Get<Button>(S + "btnSearch").onClick.Invoke();
        // The short run first lets the click disable the button, so the wait below does not return
        // at once on the button still enabled from before.
        EngineLoop.Run(0.2f);
        EngineLoop.RunUntil(() => Get<Button>(S + "btnSearch").enabled, 30);   // off while the server answers
    }
    // bar heights: half the share of the tallest
    static double[] Bars() => root.transform.Find(S + "goStatistics/Chart").Cast<Transform>()
        .Select(b => Math.Round(b.Find("Bar").localScale.y, 3)).ToArray();
    /// <summary>
    /// Builds the expected chart: n bars of height zero with the given indexes set, so Bars(7, (5,
    /// 0.5)) is six zeros with 0.5 at index 5.
    /// </summary>
    static double[] Bars(int n, params (int i, double h)[] set)
    {
        var a = new double[n];
        foreach (var (i, h) in set) a[i] = h;
        return a;
    }

    [Fact]
    public void PersonalChartByDayAndByWeekWithTotals()
    {
        // Seeds two views from yesterday and one each from 20 and 200 days ago.
        Start(false, 1, 1, 20, 200);
        Get<dbUser>("Db").LogView(101, 1);   // as the player logs a view
        Select(5);
        // Seven daily bars end on today: yesterday's two views are the tallest at 0.5 and today's
        // one is 0.25, and the total of 3 counts only this week.
        Assert.Equal(Bars(7, (5, 0.5), (6, 0.25)), Bars());
        Assert.Equal("3", Text("labTotal"));
        // The last bar's label is today as day.month. with no year.
        Assert.Equal(DateTime.Today.Day + "." + DateTime.Today.Month + ".", root.transform.Find(S + "goStatistics/Chart").GetChild(6).Find("BarLabel").GetComponent<TMP_Text>().text);

        On("tglScaleMonth");
        // Thirty days: 20 days ago lands at index 29 − 20 = 9, yesterday at 28 and today at 29;
        // the 200-day view stays outside, so the total is 4.
        Assert.Equal(Bars(30, (9, 0.25), (28, 0.5), (29, 0.25)), Bars());
        Assert.Equal("4", Text("labTotal"));
        Assert.Equal(parser.Txt("_30_DAYS"), Text("labTitle"));

        // 12 months: 52 weeks from 363 days ago, a view 20 days ago in week 49 of them
        On("tglScaleYear");
        // The week index is (363 − days ago) / 7 rounded down: 200 days ago gives 23, 20 days ago
        // gives 49, and yesterday and today both give 51, whose three views make it the tallest; a
        // single view is a third of that, 0.167.
        Assert.Equal(Bars(52, (23, 0.167), (49, 0.167), (51, 0.5)), Bars());
        Assert.Equal("5", Text("labTotal"));

        Range(DateTime.Today.AddDays(-25), DateTime.Today.AddDays(-15));
        // Eleven days from 25 to 15 days ago; the view from 20 days ago is at index 5 and alone
        // sets the tallest bar.
        Assert.Equal(Bars(11, (5, 0.5)), Bars());
        Assert.Equal("1", Text("labTotal"));
        Assert.Equal(Get<TMP_InputField>(S + "txtBegin").text + " - " + Get<TMP_InputField>(S + "txtEnd").text, Text("labTitle"));

        // 53 days are more than 52: weeks, the last one holding today
        Range(DateTime.Today.AddDays(-52), DateTime.Today);
        // The three views from today and yesterday fill the last week at 0.5, and the view from 20
        // days ago is a third of that.
        Assert.Equal(Bars(8, (4, 0.167), (7, 0.5)), Bars());
    }

    [Fact]
    public void HrControlsShowByHrMode()
    {
        Start(false);
        // The mode is set before selecting, so the screen opens with every HR control present.
        globals.iHrMode = 2;
        Select(5);
        string[] controls = { "goHrField2/tglHrCompany", "goHrField2/btnDownload", "UserCount/labUsers",
            "goHrField2/goHrDepartment/tglHrDepartment", "goHrField2/goHrDepartment/ChangeDepartment" };
        bool[] Showing() => controls.Select(c => root.transform.Find(S + c).gameObject.activeInHierarchy).ToArray();
        Assert.Equal(new[] { true, true, true, true, true }, Showing());
        globals.iHrMode = 1;
        // One frame is enough for the controls to follow a changed mode, as the assertions show.
        EngineLoop.Frame();
        Assert.Equal(new[] { true, true, true, false, false }, Showing());
        globals.iHrMode = 0;
        EngineLoop.Frame();
        Assert.Equal(new[] { false, false, false, false, false }, Showing());
    }

    [Fact]
    public void HrMode1ChartsTheDownloadedCompanyDatabaseWithItsUsers()
    {
        // The company figures come from the two reported views; the view logged next stays local,
        // so it counts only in the personal total.
        ReportingTests.Reported(ReportingTests.Lic(), "Sales%North", 2);
        Get<dbUser>("Db").LogView(101, 1);   // not on the server yet
        globals.iHrMode = 1;
        Select(5);
        Get<Button>(S + "goHrField2/btnDownload").onClick.Invoke();
        // The search button stays disabled while the download runs.
        Assert.False(Get<Button>(S + "btnSearch").enabled);   // frames go on while it downloads
        EngineLoop.Run(0.5f);   // a user's short wait: the local download has landed by then
        Assert.True(Get<Button>(S + "btnSearch").enabled);
        On("goHrField2/tglHrCompany");
        Assert.Equal("2", Text("labTotal"));
        Assert.Equal("1", Text("UserCount/labUsers"));
        // Both reported views fall on today's bar, which is therefore the tallest.
        Assert.Equal(Bars(7, (6, 0.5)), Bars());

        On("goHrField2/tglHrPersonal");
        Assert.Equal("3", Text("labTotal"));
        // Personal mode clears the user count and adds the local view, giving 3.
        Assert.Equal("", Text("UserCount/labUsers"));
    }

    [Fact]
    public void HrMode2CountsTheSearchDepartmentByDayAndWeekAndNoData()
    {
        ReportingTests.Reported("EXAMPLECUSTOMER00001-TEST", "Production%Hall 2", 2);
        globals.iHrMode = 2;
        Select(5);
        // no search department yet: the picker opens, its leaf comes back to statistics
        On("goHrField2/goHrDepartment/tglHrDepartment");
        // State 1 is the department picker; picking down to a leaf returns to state 5 with the
        // picked path joined by %.
        Assert.Equal(1, globals.iProgramState);
        Pick("Production");
        Pick("Hall 2");
        Assert.Equal(5, globals.iProgramState);
        Assert.Equal("Production%Hall 2", globals.sDepartmentSearch);

        // the department stays chosen; a search asks the server
        Range(DateTime.Today.AddDays(-6), DateTime.Today);
        // Two views from one user, read as the total and the user count together.
        Assert.Equal("2 1", Text("labTotal") + " " + Text("UserCount/labUsers"));
        Assert.Equal(Bars(7, (6, 0.5)), Bars());

        // 12 months by week run through the current week
        On("tglScaleYear");
        EngineLoop.RunUntil(() => Get<Button>(S + "btnSearch").enabled, 30);
        // Only the last bar is checked, since it holds today whatever the weekday is.
        Assert.Equal(0.5, Bars().LastOrDefault());

        // over 52 days: weeks, sampled from a Monday nine weeks back
        DateTime monday = DateTime.Today.AddDays(-((int)DateTime.Today.DayOfWeek + 6) % 7 - 63);
        Range(monday, DateTime.Today);
        // Nine full weeks plus the current one give ten bars, with today's the tallest.
        Assert.Equal(Bars(10, (9, 0.5)), Bars());

        // two years: over 100 weeks, the last holding today
        Range(DateTime.Today.AddYears(-2), DateTime.Today);
        Assert.Equal(0.5, Bars().LastOrDefault());

        // A range with no views shows a zero total and no bars at all, and it re-enables the
        // search.
        Range(new DateTime(2020, 1, 1), new DateTime(2020, 1, 7));
        Assert.Equal("0", Text("labTotal"));
        Assert.Empty(Bars());
        Assert.True(Get<Button>(S + "btnSearch").enabled);

        // a date typed in another form searches nothing and leaves the button usable
        Get<TMP_InputField>(S + "txtBegin").text = "2020-01-01";
        Get<Button>(S + "btnSearch").onClick.Invoke();
        EngineLoop.Run(0.2f);
        Assert.True(Get<Button>(S + "btnSearch").enabled);
    }

    static void Pick(string label)
    {
        // The picker's list fills over later frames, so the helper waits for its first item before
        // searching it by label.
        EngineLoop.RunUntil(() => root.transform.Find("Canvas/lrRegister/RegisterD/goLoading/List").childCount > 0, 30);
        var items = root.transform.Find("Canvas/lrRegister/RegisterD/goLoading/List").Cast<Transform>();
        // First throws if no item has the label, failing the test right here.
        items.First(t => t.Find("Label").GetComponent<TMP_Text>().text == label).GetComponent<Toggle>().isOn = true;
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void HrServerErrorLeavesTheScreenUsable()
    {
        Start(false, 1);
        globals.sSettingsLicCode = ReportingTests.Lic();
        globals.iHrMode = 2;
        Select(5);
        On("goHrField2/tglHrCompany");
        // Started without the server, the company query fails and the total shows an error text
        // instead of a count; RunUntil returns false if the text never appears.
        Assert.True(EngineLoop.RunUntil(() => Text("labTotal") == "ER:1", 30));
        Assert.True(Get<Button>(S + "btnSearch").enabled);
        On("goHrField2/tglHrPersonal");
        // Switching back to personal shows the single local view again.
        Assert.Equal("1", Text("labTotal"));

        // HR mode 1: a failed download of the company database
        globals.iHrMode = 1;
        Get<Button>(S + "goHrField2/btnDownload").onClick.Invoke();
        // A failed download must re-enable the search button just as a finished one does.
        Assert.True(EngineLoop.RunUntil(() => Get<Button>(S + "btnSearch").enabled, 30));
    }

    [Fact]
    public void GoalsStoredAndProgressSweepsToTheAchievement()
    {
        Start(true);
        Select(5);
        On("tglTabGoals");
        const string G = S + "goGoals/";
        Get<Button>(G + "btnGoalMonth").onClick.Invoke();
        // Each period button stores its choice in iGoal at once, so the day button pressed next
        // wins.
        Assert.Equal(globals.Goal.GOAL_MONTH, globals.iGoal);
        Get<Button>(G + "btnGoalDay").onClick.Invoke();
        Get<TMP_InputField>(G + "txtGoalDay").text = "2";
        Get<TMP_InputField>(G + "txtGoalWeek").text = "5000";
        Get<TMP_InputField>(G + "txtGoalMonth").text = "";
        // The typed goals reach tbl_settings with no separate save action; only this half-second
        // run comes before the query.
        EngineLoop.Run(0.5f);
        var row = Get<SimpleSQLManager>("Db").QueryGeneric("SELECT goal, goal_day, goal_week, goal_month FROM tbl_settings").rows[0];
        // The 2 is kept, 5000 is stored as 999, and the emptied month field is stored as 1.
        Assert.Equal(new[] { 1, 2, 999, 1 }, new[] { "goal", "goal_day", "goal_week", "goal_month" }.Select(c => (int)row[c]));

        // one of two played today, the second through the player
        Get<dbUser>("Db").LogView(101, 1);
        // State 3 lists the programs; its first entry starts the player, whose end screen shows
        // goal progress.
        Select(3);
        root.transform.Find("Canvas/lrPrograms/Scroll/Content").GetChild(0).GetComponent<Button>().onClick.Invoke();
        const string E = "Canvas/lrPlayer/imgEndButtons/Goal";
        Assert.True(EngineLoop.RunUntil(() => root.transform.Find(E).gameObject.activeInHierarchy, 60));
        // With a day goal of 2 and one view logged beforehand, the slider starts at 50 and sweeps
        // to 100 over the next two seconds once the played view counts.
        Assert.Equal(50, Get<Slider>(E + "/GoProgress/ProgressSlider").value);
        EngineLoop.Run(2);
        Assert.Equal(100, Get<Slider>(E + "/GoProgress/ProgressSlider").value);
        Assert.Equal(parser.Txt("_GOALS_PROGRESS_1") + " 2/2 " + parser.Txt("_GOALS_PROGRESS_2"), Get<TMP_Text>(E + "/GoProgress/labGoal").text);
        Assert.Equal("100%", Get<TMP_Text>(E + "/GoProgress/labGoalPercentage").text);
        Assert.Contains(Get<TMP_Text>(E + "/GoProgress/labGoalBig").text, Enumerable.Range(1, 12).Select(i => parser.Txt("_ENDTEXT_ACHIEVEMENT_" + i)));
        Assert.True(Get<AudioSource>(E + "/GoalSound").isPlaying);
        Assert.True(root.transform.Find(E + "/goAnimation").gameObject.activeSelf);

        // Turning goals off hides the progress on the player's end screen.
        Get<Toggle>(G + "tglNo").isOn = true;
        EngineLoop.Run(0.2f);
        Assert.False(root.transform.Find(E + "/GoProgress").gameObject.activeSelf);
    }

    [Fact]
    public void GoalPeriodsStartAtMidnightOnMondayAndOnTheFirst()
    {
        var tz = TimeSpan.FromHours(2);
        // Midnight in a fixed +2 hour offset, so the expected Unix seconds do not depend on the
        // machine's zone.
        long At(int m, int d) => new DateTimeOffset(2026, m, d, 0, 0, 0, tz).ToUnixTimeSeconds();
        var sunday = new DateTimeOffset(2026, 3, 1, 15, 30, 0, tz);
        // The day range runs from that day's midnight up to the given moment itself.
        Assert.Equal((At(3, 1), sunday.ToUnixTimeSeconds()), TimeRanges.GetRangeUnixSeconds(globals.Goal.GOAL_DAY, sunday));
        // A Sunday still belongs to the week begun on the Monday six days earlier, while the next
        // day, a Monday, starts a new week at its own midnight.
        Assert.Equal(At(2, 23), TimeRanges.GetRangeUnixSeconds(globals.Goal.GOAL_WEEK, sunday).fromUnixSeconds);
        Assert.Equal(At(3, 2), TimeRanges.GetRangeUnixSeconds(globals.Goal.GOAL_WEEK, sunday.AddDays(1)).fromUnixSeconds);
        // Thirty days after the first is still in the same month, so the range starts on the first
        // at midnight.
        Assert.Equal(At(3, 1), TimeRanges.GetRangeUnixSeconds(globals.Goal.GOAL_MONTH, sunday.AddDays(30)).fromUnixSeconds);
        // With no goal, the range starts at zero, the Unix epoch.
        Assert.Equal(0, TimeRanges.GetRangeUnixSeconds(globals.Goal.GOAL_NO, sunday).fromUnixSeconds);
    }
}
