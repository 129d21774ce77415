using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The start (host/): the scene loads the user database and opens the screen the licence rules choose.
[Collection("app")]
public class HostTests
{
    // globals as a new process has them, taken before any test runs
    static (FieldInfo, object)[] fresh;
    [ModuleInitializer]
    internal static void TakeFresh() => fresh = typeof(globals).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(f => !f.IsInitOnly && !f.IsLiteral).Select(f => (f, Copy(f.GetValue(null)))).ToArray();
    static object Copy(object v) => v is Array a ? a.Clone() : v is System.Collections.ICollection ? Activator.CreateInstance(v.GetType(), v) : v;

    // a new process as far as the engine and the app's statics go
    static GameObject Start(string dir)
    {
        EngineLoop.Reset();
        foreach (var (f, v) in fresh) f.SetValue(null, Copy(v));
        // servers: a closed port on this machine, so every request is refused at once
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        globals.sServerUrl = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        // async answers must not wait for xunit's context, which this thread's frames keep busy
        System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        Application.persistentDataPath = dir;
        Application.dataPath = Path.Combine(dir, "App_Data");
        return Scene.Build();
    }

    static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid())).FullName;

    [Fact]
    public void FirstLaunchLoadsTheDatabaseAndOpensTheLanguageScreen()
    {
        var root = Start(NewDir());
        Assert.True(EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5));
        EngineLoop.Run(0.5f);
        Assert.Equal((int)globals.eMainState.eLanguage, globals.iProgramState);
        Assert.True(root.transform.Find("Canvas/lrLanguage").gameObject.activeInHierarchy);
        Assert.False(root.transform.Find("Canvas/lrSettings").gameObject.activeInHierarchy);
    }

    [Fact]
    public void StoredLicenceThatIsNotValidOpensTheRegisterScreen()
    {
        string dir = NewDir();
        Start(dir);
        EngineLoop.RunUntil(() => globals.bDbLoad > 0, 5);
        // 30 characters whose check digits cannot be hex, so the check refuses them; stored as the app does
        var rnd = new System.Random();
        globals.sSettingsLicCode = new string(Enumerable.Range(0, 25).Select(_ => (char)('A' + rnd.Next(26))).ToArray()) + "ZZZZZ";
        Assert.Equal(default(DateTime), globals.LicenceValidate(globals.sSettingsLicCode));
        globals.iProgramState = (int)globals.eMainState.eRegister;
        globals.bSettingsNeedSave = true;
        EngineLoop.Run(0.5f);
        Application.Quit();

        var root = Start(dir);
        Assert.True(EngineLoop.RunUntil(() => globals.iProgramState == (int)globals.eMainState.eRegister, 300));
        EngineLoop.Run(0.5f);
        Assert.Equal(30, globals.sSettingsLicCode.Length);
        Assert.False(globals.bLicOk);
        Assert.True(root.transform.Find("Canvas/lrRegister").gameObject.activeInHierarchy);
        Assert.False(root.transform.Find("Canvas/lrLanguage").gameObject.activeInHierarchy);
    }
}
