/*
 * Drives the department picker, the e-mail change and the buy screen through a full app start
 * built from StartupTests' helpers. The picker lists the Departments preference, where '/'
 * separates entries and '%' splits a top level from its leaf. So "A%x/A%y/B" first shows A and B,
 * and x and y inside A. StatisticsSearch reaches the same picker from the statistics screen's
 * department search, which fetches the list from the server for the licence code.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The department picker (J5), change of e-mail (J4) and the buy screen (J6), as the host starts the app.
public class RegistrationTests
{
    const string Picker = "Canvas/lrRegister/RegisterD/goLoading";
    const string List = Picker + "/List";

    /// <summary>
    /// Reads each row's Label text in child order, the order the picker shows.
    /// </summary>
    static string[] Items(GameObject root) =>
        root.transform.Find(List).Cast<Transform>().Select(t => t.Find("Label").GetComponent<TMP_Text>().text).ToArray();

    static GameObject StatisticsSearch(string code)
    {
        // A returning user with this refused code, started as licensed and with the server, so the
        // fetch is made for this code.
        var root = StartupTests.Started(StartupTests.Stored(StartupTests.Refused(code)), true, true);
        globals.iHrMode = 2;   // the department search shows in HR mode 2
        root.transform.Find("Canvas").GetComponent<MenuHandler>().select((int)globals.eMainState.eStatistics);
        EngineLoop.Frame();
        HostConsole.Do("click Canvas/lrStatistics/goHrField2/goHrDepartment/ChangeDepartment");
        // sDepartments leaves "---" once the fetch answers; the extra 0.2 s lets the picker
        // rebuild its rows.
        Assert.True(EngineLoop.RunUntil(() => globals.sDepartments != "---", 10));
        EngineLoop.Run(0.2f);
        return root;
    }

    [Fact]
    public void ChangedDepartmentListOpensThePickerWhoseLeafGoesToSettingsWhereChangeEmailOpensTheEmailView()
    {
        string dir = StartupTests.Stored(StartupTests.Refused("J5"));
        PlayerPrefs.SetString("Departments", "A%x/A%y/B");
        var root = StartupTests.Started(dir, true);
        Assert.Equal((int)globals.eMainState.eRegister, globals.iProgramState);
        Assert.Equal(new[] { "A", "B" }, Items(root));
        // The row for A opens its leaves x and y; goBtnPrev returns to the top level.
        HostConsole.Do("click " + List + "/Department(Clone)[0]");
        Assert.Equal(new[] { "x", "y" }, Items(root));
        HostConsole.Do("click " + Picker + "/goBtnPrev");
        Assert.Equal(new[] { "A", "B" }, Items(root));
        HostConsole.Do("click " + List + "/Department(Clone)[1]");
        // Picking leaf B stores it as Department, keeps the list as DepartmentsPrev and moves on
        // to settings.
        Assert.Equal("B", PlayerPrefs.GetString("Department"));
        Assert.Equal("A%x/A%y/B", PlayerPrefs.GetString("DepartmentsPrev"));
        Assert.True(StartupTests.Showing(root, "Canvas/lrSettings"));

        HostConsole.Do("click Canvas/lrSettings/btnChangeEmail");
        Assert.True(StartupTests.Showing(root, "Canvas/lrRegister/RegisterD/goEmail"));
        Assert.False(StartupTests.Showing(root, Picker));
    }

    [Fact]
    public void SearchDepartmentsAreFetchedForTheLicencePrefixAndALeafGoesBackToStatistics()
    {
        var root = StatisticsSearch("EXAMPLECUSTOMER00001");
        Assert.Equal("Sales%North/Sales%South/Production%Hall 1/Production%Hall 2/IT", PlayerPrefs.GetString("Departments"));
        Assert.Equal(new[] { "Sales", "Production", "IT" }, Items(root));
        HostConsole.Do("click " + List + "/Department(Clone)[2]");
        Assert.Equal("IT", globals.sDepartmentSearch);
        // From the search, the pick goes to sDepartmentSearch, sDepartment is left as a dash, and
        // control returns to statistics.
        Assert.Equal("-", globals.sDepartment);
        Assert.True(StartupTests.Showing(root, "Canvas/lrStatistics"));
    }

    [Fact]
    public void ALicenceWithoutDepartmentsStoresADash()
    {
        var root = StatisticsSearch("NODEPARTMENTS");
        // With no departments a single dash is stored, and the search lands on settings instead of
        // the picker.
        Assert.Equal("-", PlayerPrefs.GetString("Departments"));
        Assert.True(StartupTests.Showing(root, "Canvas/lrSettings"));
    }

    [Fact]
    public void BuyScreenOpensThePurchasePageUnderPersonalLicensingAndStaysUnpaid()
    {
        var root = StartupTests.Started(StartupTests.Stored(StartupTests.Refused("J6")), false);
        Assert.True(EngineLoop.RunUntil(() => StartupTests.Showing(root, "Canvas/lrRegister/RegisterD/goEmail"), 5));
        // Opening a url shows only as a printed OpenURL line, so console output is captured around
        // the click; finally restores the writer even if the click throws.
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { HostConsole.Do("click Canvas/lrRegister/RegisterD/goEmail/btnBuy"); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL https://" + parser.Txt("_URL_CONTINUE"), printed.ToString());
        Assert.True(StartupTests.Showing(root, "Canvas/lrBuy"));
        Assert.Equal(parser.Txt("_ORDER_THE_PROGRAM_STANDALONE"), root.GetComponentInChildren<translator_buy>().txtBuyTermsP.text);
        EngineLoop.Run(1);
        // A second of running must not set bLicOk, since opening the purchase page pays for
        // nothing.
        Assert.False(globals.bLicOk);
    }
}
