// The start: `--data <dir>` is the app's data folder; every other argument stays on the command
// line for the app (-mode_*, -server <url>), read through Environment.GetCommandLineArgs().
using UnityEngine;

int i = Array.IndexOf(args, "--data");
string data = Path.GetFullPath(i >= 0 ? args[i + 1] : "data");
Directory.CreateDirectory(data);
Application.persistentDataPath = data;
// as a Windows player: <install>/<product>_Data, with pkg.lic and breaklauncher.exe in <install>
Application.dataPath = Directory.CreateDirectory(Path.Combine(data, "App_Data")).FullName;
Scene.Build();
HostConsole.Run(Console.In, Console.Out);
