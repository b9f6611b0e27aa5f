// Stands in for the host's part of the Unity engine: makes the first scene, runs frames and takes typed commands (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class PlayerProgram
{
    /// <summary>
    /// dotnet run --project stubs/Player [--fps N] [--resources DIR] [--data DIR] [--commands FILE]
    /// Commands come from the file, else from standard input, one a line; the player stops on quit or at their end.
    /// </summary>
    public static int Main(string[] args)
    {
        int fps = 30;
        string commands = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--fps": fps = Math.Max(1, int.Parse(args[i + 1])); break;
                case "--resources": Resources.root = Path.GetFullPath(args[i + 1]); break;
                case "--data": Application.userRoot = Path.GetFullPath(args[i + 1]); break;
                case "--commands": commands = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }

        var host = new PlayerHost(Console.Out);
        host.CreateFirstScene();
        var input = commands != null ? new StreamReader(commands) : Console.In;

        // Lines are read on their own thread so that frames keep running while nothing is typed.
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var frameTime = TimeSpan.FromSeconds(1.0 / fps);
        var clock = Stopwatch.StartNew();
        var next = clock.Elapsed;
        while (!host.Stopped)
        {
            if (host.FramesToRun == 0)
            {
                if (lines.TryTake(out var line)) host.Execute(line);
                else if (lines.IsCompleted) { host.Quit(); break; }
                if (host.Stopped) break;
            }
            host.Frame(1f / fps);
            next += frameTime;
            var wait = next - clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            else next = clock.Elapsed;
        }
        return 0;
    }
}
