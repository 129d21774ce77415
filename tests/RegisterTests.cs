/*
 * Tests the register views on a hand-built object tree instead of a loaded scene. The constructor
 * resets app state and points the data paths at a new temp folder. It then uses reflection to give
 * every public GameObject and Toggle field of MenuHandler its own child, and builds both register
 * components the same way. The root stays inactive until a test activates it, so MenuHandler's
 * start-up runs only where a test asks for it. Dispose clears the server url and resets the engine
 * loop.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The register views through MenuHandler's start-up and state changes, as the scene runs them.
public class RegisterTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "regtest-" + Guid.NewGuid().ToString("N"));
    readonly GameObject root;
    readonly MenuHandler menu;

    public RegisterTests()
    {
        AppRun.Fresh();
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        Application.dataPath = dir + "/app";
        // The database and init are marked done, so start-up does not wait on them.
        globals.bDbLoad = 1;
        globals.bInitReady = true;
        globals.iProgramState = 0;
        globals.iProgramStateLast = 0;
        globals.iRegisterState = 0;
        globals.iFirstTime = 0;
        globals.bLicOk = false;
        // A code that is not a licence, kept to show a refused renewal leaves it unchanged.
        globals.sSettingsLicCode = "NOT-A-LICENCE";

        root = new GameObject("Menu");
        // Kept inactive while components are added and fields filled, so no start-up code runs on
        // half-wired fields.
        root.SetActive(false);
        menu = root.AddComponent<MenuHandler>();
        foreach (var f in typeof(MenuHandler).GetFields())
            if (f.FieldType == typeof(GameObject)) f.SetValue(menu, Child(root, f.Name));
            else if (f.FieldType == typeof(Toggle)) f.SetValue(menu, Child(root, f.Name).AddComponent<Toggle>());
        menu.RegisterD = Register(menu.lrRegister, "RegisterD");
        menu.RegisterP = Register(menu.lrRegister, "RegisterP");
    }

    public void Dispose()
    {
        globals.sServerUrl = "";
        EngineLoop.Reset();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static register Register(GameObject parent, string name)
    {
        var go = Child(parent, name);
        var r = go.AddComponent<register>();
        // Every public field of register gets an inactive child of its own name; SetValue would
        // throw if a field were not a GameObject.
        foreach (var f in typeof(register).GetFields())
        {
            var view = Child(go, f.Name);
            view.SetActive(false);
            f.SetValue(r, view);
        }
        return r;
    }

    static GameObject[] Views(register r) =>
        new[] { r.goEmail, r.goCode, r.goEula, r.goNoLicense, r.goStandalone, r.goLoading };

    [Fact]
    public void StateChangeShowsOnlyTheViewOfTheState()
    {
        register r = menu.RegisterD;
        // 0 e-mail, 1 code, 2 EULA, 3 no licence, 4 standalone, 5 departments: Views' order
        foreach (int state in new[] { 0, 1, 2, 4, 3, 5 })
        {
            r.StateChange(state);
            Assert.Equal(state, globals.iRegisterState);
            // After each change exactly one of the six views is active, the one at the state's
            // index.
            for (int j = 0; j < 6; j++)
                Assert.Equal(state == j, Views(r)[j].activeSelf);
        }
    }

    [Fact]
    public void RefusedRenewalOfAnExpiredPersonalLicenceOpensTheEmailView()
    {
        globals.sServerUrl = AppRun.Server();   // the stand-in refuses the renewal

        PlayerPrefs.SetString("lictype", "personal");
        root.SetActive(true);
        Assert.True(EngineLoop.RunUntil(() => menu.lrRegister.activeSelf && menu.RegisterD.goEmail.activeInHierarchy, 60));
        Assert.False(globals.bLicOk);
        Assert.Equal("NOT-A-LICENCE", globals.sSettingsLicCode);
    }
}
