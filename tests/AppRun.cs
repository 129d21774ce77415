using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// Starts the app as the host does, in a fresh data folder, as a new process would find it.
static class AppRun
{
    // globals as a new process has them, taken before any test runs
    static (FieldInfo, object)[] fresh;
    [ModuleInitializer]
    internal static void TakeFresh() => fresh = typeof(globals).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(f => !f.IsInitOnly && !f.IsLiteral).Select(f => (f, Copy(f.GetValue(null)))).ToArray();
    static object Copy(object v) => v is Array a ? a.Clone() : v is System.Collections.ICollection ? Activator.CreateInstance(v.GetType(), v) : v;

    static string sServer;

    /// <summary>The checkout this file was built from (builds may go elsewhere with --artifacts-path).</summary>
    public static string Checkout([CallerFilePath] string f = "") => Path.GetDirectoryName(Path.GetDirectoryName(f));

    /// <summary>The stand-in server, started once for all tests, with its data folder from the checkout.</summary>
    public static string Server()
    {
        if (sServer != null) return sServer;
        int port = new StandInServer().Start(0, Path.Combine(Checkout(), "stubs", "Server", "data"), NewDir());
        return sServer = "http://127.0.0.1:" + port;
    }

    /// <summary>A closed port on this machine, so every request is refused at once.</summary>
    public static string Closed()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        string s = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return s;
    }

    public static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid())).FullName;

    /// <summary>What Debug.Log wrote (to standard error) while the action ran.</summary>
    public static string Logged(Action a)
    {
        var log = new StringWriter();
        var was = Console.Error;
        Console.SetError(log);
        try { a(); }
        finally { Console.SetError(was); }
        return log.ToString();
    }

    /// <summary>The engine and globals as a new process has them.</summary>
    public static void Fresh()
    {
        EngineLoop.Reset();
        foreach (var (f, v) in fresh) f.SetValue(null, Copy(v));
    }

    /// <summary>Resets the engine and globals, builds the scene over <paramref name="dir"/> and returns its root.</summary>
    public static GameObject Start(string dir, bool bServer = false)
    {
        Fresh();
        globals.sServerUrl = bServer ? Server() : Closed();
        // async answers must not wait for xunit's context, which this thread's frames keep busy
        System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        Application.persistentDataPath = dir;
        Application.dataPath = Path.Combine(dir, "App_Data");
        return Scene.Build();
    }
}
