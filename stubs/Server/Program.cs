// Stand-in for the app's servers: dotnet run --project stubs/Server -- --port <port> --data <dir> --store <dir>
using System;
using System.Threading;

string Arg(string name) => args[Array.IndexOf(args, name) + 1];
int port = new StandInServer().Start(int.Parse(Arg("--port")), Arg("--data"), Arg("--store"));
Console.WriteLine("listening on http://127.0.0.1:" + port);
Thread.Sleep(Timeout.Infinite);
