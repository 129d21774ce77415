using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The start (host/): the scene loads the user database and opens the screen the licence rules choose.
public class HostTests
{
    [Fact]
    public void FirstLaunchLoadsTheDatabaseAndOpensTheLanguageScreen()
    {
        var root = AppRun.Start(AppRun.NewDir());
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        EngineLoop.Run(0.5f);
        Assert.Equal((int)globals.eMainState.eLanguage, globals.iProgramState);
        Assert.True(root.transform.Find("Canvas/lrLanguage").gameObject.activeInHierarchy);
        Assert.False(root.transform.Find("Canvas/lrSettings").gameObject.activeInHierarchy);
    }

    [Fact]
    public void StoredLicenceThatIsNotValidOpensTheRegisterScreen()
    {
        string dir = AppRun.NewDir();
        AppRun.Start(dir);
        EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5);
        // 30 characters whose check digits cannot be hex, so the check refuses them; stored as the app does
        var rnd = new System.Random();
        globals.sSettingsLicCode = new string(Enumerable.Range(0, 25).Select(_ => (char)('A' + rnd.Next(26))).ToArray()) + "ZZZZZ";
        Assert.Equal(default(DateTime), globals.LicenceValidate(globals.sSettingsLicCode));
        globals.iProgramState = (int)globals.eMainState.eRegister;
        globals.bSettingsNeedSave = true;
        EngineLoop.Run(0.5f);
        Application.Quit();

        var root = AppRun.Start(dir);
        Assert.True(EngineLoop.RunUntil(() => globals.iProgramState == (int)globals.eMainState.eRegister, 300));
        EngineLoop.Run(0.5f);
        Assert.Equal(30, globals.sSettingsLicCode.Length);
        Assert.False(globals.bLicOk);
        Assert.True(root.transform.Find("Canvas/lrRegister").gameObject.activeInHierarchy);
        Assert.False(root.transform.Find("Canvas/lrLanguage").gameObject.activeInHierarchy);
    }
}
