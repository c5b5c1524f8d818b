// The start: plays Unity's part for the game. Usage: dotnet run --project example -- [saveFolder]
using System;
using System.IO;

var path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "lansano-save");
Host.Boot(path);
Host.Run(300);
Console.WriteLine($"ended in scene: {Host.Scene}");
Host.Server.Stop();
