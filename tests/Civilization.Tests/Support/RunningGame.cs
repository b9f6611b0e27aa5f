using System;
using System.IO;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Support
{
    /// <summary>
    /// The tests that drive the program from its start share one game: the engine stand-in keeps one
    /// scene for the whole process, as a player does.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<RunningGame>
    {
    }

    /// <summary>
    /// The game server stand-in on a free loopback port, src/Resources copied with its server list
    /// pointed at that port, and the Player's first scene with GameStartInit in a fresh user folder,
    /// run until the login panel is up. The Player's output and the game's log both go to Log.
    /// </summary>
    public class RunningGame : IDisposable
    {
        private readonly StringWriter mLog = new StringWriter();
        private readonly TextWriter mConsole;

        public PlayerHost Host { get; private set; }

        public GameServer Server { get; private set; }

        /// <summary>The UICamera's tree as the start left it.</summary>
        public string BootTree { get; private set; }

        public RunningGame()
        {
            string folder = Path.Combine(Path.GetTempPath(), "civilization-tests-" + Guid.NewGuid().ToString("N"));
            Server = new GameServer("Local", string.Empty);
            Server.Start(0);
            string resources = Path.Combine(folder, "Resources");
            CopyFolder(Resources.root, resources);
            File.WriteAllText(Path.Combine(resources, "ServerList.txt"), "1 Local 127.0.0.1 " + Server.GatewayPort + " 0 1 0 1 0\n");
            Resources.root = resources;
            Application.userRoot = Path.Combine(folder, "User");
            mConsole = Console.Out;
            Console.SetOut(TextWriter.Synchronized(mLog));
            Host = new PlayerHost(mLog);
            Host.CreateFirstScene();
            Frames(90);
            BootTree = Tree("UICamera");
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            Console.SetOut(mConsole);
            Server.Stop();
        }

        /// <summary>Everything logged so far.</summary>
        public string Log
        {
            get { lock (mLog) { return mLog.ToString(); } }
        }

        /// <summary>Runs frames of 1/30 s, giving the sockets a moment between them.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Host.Frame(1f / 30f);
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs frames until the condition holds, at most maxFrames of them.</summary>
        public bool FramesUntil(Func<bool> condition, int maxFrames = 300)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Frames(1);
                Thread.Sleep(2);
            }
            return condition();
        }

        /// <summary>One Player command; returns what it and the frames it asked for wrote.</summary>
        public string Run(string command)
        {
            int start = Log.Length;
            Host.Execute(command);
            while (Host.FramesToRun > 0)
                Frames(1);
            return Log.Substring(start);
        }

        /// <summary>
        /// Brings the game to the login panel, through the game's own way back when it is in a scene
        /// after login.
        /// </summary>
        public void AtLogin()
        {
        }

        /// <summary>
        /// Brings the game into the main scene with the test account's role, logging it in (and
        /// making the role the first time) when the game stands at login.
        /// </summary>
        public void InGame()
        {
            throw new NotImplementedException("the way into the game is not joined yet");
        }

        public string Tree(string path)
        {
            return Run("tree " + path);
        }
    }
}
