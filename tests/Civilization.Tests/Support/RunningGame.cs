using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.SystemText;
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
        // Every write goes through this one (the server's threads write too); it locks itself.
        private readonly TextWriter mSyncLog;
        private readonly TextWriter mConsole;

        public PlayerHost Host { get; private set; }

        /// <summary>The one game of the test run, for helpers that tap on it.</summary>
        public static RunningGame Current { get; private set; }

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
            mSyncLog = TextWriter.Synchronized(mLog);
            Console.SetOut(mSyncLog);
            Host = new PlayerHost(mSyncLog);
            Host.CreateFirstScene();
            Current = this;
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
            get { lock (mSyncLog) { return mLog.ToString(); } }
        }

        // Frames run so far, and the frame of the fixture's last EnterGame click.
        private int mFrame;
        private int mEnterGameFrame = -1000;

        /// <summary>Runs frames of 1/30 s, giving the sockets a moment between them.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                mFrame++;
                Host.Frame(1f / 30f);
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds, at most maxFrames of them, or more while fewer
        /// real seconds than the frames' own (1/30 s each) have gone: the server's threads answer
        /// in real time, later on a loaded machine.
        /// </summary>
        public bool FramesUntil(Func<bool> condition, int maxFrames = 300)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < maxFrames || clock.Elapsed.TotalSeconds < maxFrames / 30.0; i++)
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

        /// <summary>The test account the fixture logs in with, and the name of its role.</summary>
        public const string Account = "fixture";
        public const string Password = "fixture-pw";
        public const string RoleName = "Founder";

        private const string Login = "UICamera/LoginPanel(Clone)/UI/";
        private const string Create = "UICamera/CreatPowerPanel(Clone)/";

        public static SceneManager.SceneType Scene
        {
            get { return API.Scene.CurSceneType; }
        }

        /// <summary>
        /// Brings the game to the login panel, through the game's own way back (the settings'
        /// back to login) when it is in a scene after login; as for a player, only once the
        /// scene's loading screen has gone.
        /// </summary>
        public void AtLogin()
        {
            if (Scene != SceneManager.SceneType.LoginScene)
            {
                FramesUntil(() => !Tree("UICamera").Contains("LoadingPanel(Clone)"), 300);
                API.Setting.BackToLogin();
            }
            if (!FramesUntil(() => Scene == SceneManager.SceneType.LoginScene && Loaded("LoginPanel(Clone)"), 300))
                throw new InvalidOperationException("the login panel did not come up: " + Tree("UICamera"));
        }

        /// <summary>
        /// Types an account and password into the login panel (none on a build whose platform
        /// signs the player in) and enters the game, closing the notice board and accepting the
        /// privacy terms first when they ask for it.
        /// </summary>
        public void LogIn(string account, string password)
        {
            if (Tree("UICamera").Contains("BillboardPanel(Clone)"))
                Run("click UICamera/BillboardPanel(Clone)/btnClose");
            if (Tree(Login + "Privacy").Contains("Toggle [toggle off]"))
                Run("toggle " + Login + "Privacy/Toggle");
            if (account != null)
            {
                if (!Tree("UICamera/LoginPanel(Clone)").Contains("ChildAccountPanel"))
                    Run("click " + Login + "ChildLoginPanel/SnailAccount");
                Run("type " + Login + "ChildAccountPanel/AccountInput " + account);
                Run("type " + Login + "ChildAccountPanel/PasswordInput " + password);
                Run("click " + Login + "ChildAccountPanel/SureAccount");
            }
            // EnterGame takes a click once in 3 s (ButtonCool).
            if (mFrame - mEnterGameFrame < 100)
                Frames(100 - (mFrame - mEnterGameFrame));
            Run("click " + Login + "ChildLoginPanel/EnterGame");
            mEnterGameFrame = mFrame;
        }

        /// <summary>
        /// Brings the game into the main scene with the test account's role, logging it in (and
        /// making the role and choosing its start region the first time) when the game stands at
        /// login. Returns once the scene's loading screen has gone and its HUD is up.
        /// </summary>
        public void InGame()
        {
            if (!((Scene == SceneManager.SceneType.MainScene || Scene == SceneManager.SceneType.MainCityScene) && API.Role.Name == RoleName))
                EnterGame();
            // Panels that an earlier test left open over the HUD are backed out of, as a player does.
            if (Loaded("MainPanel(Clone)"))
            {
                BackToHud();
                return;
            }
            if (!Tree("UICamera").Contains("LoadingPanel(Clone)"))
                API.UIService.CloseAllNormalUI();
            if (!FramesUntil(() => Loaded("MainPanel(Clone)"), 600))
                throw new InvalidOperationException("the main scene's loading did not end: " + Tree("UICamera"));
            // The world's map finishes a few frames after its HUD shows.
            Frames(SettleFrames);
        }

        private const int SettleFrames = 30;

        /// <summary>Backs out of the panels opened over the HUD, the HUD's own entry staying.</summary>
        private static void BackToHud()
        {
            List<Type> stack = (List<Type>)typeof(UIServiceManager)
                .GetField("mStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(API.UIService);
            while (stack.Count > 0 && stack[stack.Count - 1] != typeof(MainPanelService))
                API.UIService.Back();
        }

        /// <summary>The loading screen gone and the panel (one of the UICamera's own) up.</summary>
        private bool Loaded(string panel)
        {
            string ui = Tree("UICamera");
            return !ui.Contains("LoadingPanel(Clone)") && ui.Contains("\n  " + panel);
        }

        /// <summary>
        /// InGame's way in from login, returning at the client's switch to the main scene, while
        /// the scene still loads.
        /// </summary>
        public void EnterGame()
        {
            EnterGame(Account, Password, RoleName);
        }

        /// <summary>EnterGame with another account (see LogIn) and its role's name.</summary>
        public void EnterGame(string account, string password, string roleName)
        {
            AtLogin();
            LogIn(account, password);
            FramesUntil(() => Scene != SceneManager.SceneType.LoginScene, 300);
            if (Scene == SceneManager.SceneType.CreatScene)
            {
                FramesUntil(() => Tree("UICamera").Contains("CreatPowerPanel(Clone)"), 100);
                if (Tree(Create.TrimEnd('/')).Contains("SureAccount"))
                {
                    Run("type " + Create + "NameNode/Creat/name " + roleName);
                    Run("click " + Create + "NameNode/Creat/SureAccount");
                }
                ChooseStartRegion();
            }
            if (!FramesUntil(() => Scene == SceneManager.SceneType.MainScene, 300))
                throw new InvalidOperationException("the game did not enter the main scene: " + Tree("UICamera"));
        }

        /// <summary>
        /// On the create panel's province map, once the provinces' states have come (the busiest
        /// region's toggle is on): a tap on the map, the choose button, and yes to the offer of the
        /// region's open province.
        /// </summary>
        public void ChooseStartRegion()
        {
            FramesUntil(() => Tree(Create + "MapNode/SelectArea").Contains("[toggle on]"), 300);
            Run("click " + Create + "MapNode/Image/DragMap");
            Run("click " + Create + "MapNode/Image/ProvinceInfo/ButtonSure");
            FramesUntil(() => Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 60);
            Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
        }

        /// <summary>
        /// Something the server refuses, done in the game, until the refusal's prompt (the text
        /// key ErrorCode and the code) rises among the system texts, one started since, not one
        /// left from before; the player is still in the game: the scene stands and no login panel
        /// came.
        /// </summary>
        public void Refused(int code, Action send)
        {
            SceneManager.SceneType scene = Scene;
            float sent = Time.time;
            send();
            Assert.True(FramesUntil(() => Prompted("ErrorCode" + code, sent), 60), Tree("UICamera"));
            Assert.Equal(scene, Scene);
            Assert.DoesNotContain("\n  LoginPanel(Clone)", Tree("UICamera"));
        }

        private static bool Prompted(string key, float since)
        {
            GameObject tips = GameObject.Find("UICamera/SystemTipsPanel(Clone)");
            return tips != null && Array.Exists(tips.GetComponentsInChildren<SystemTextItem>(),
                i => i.Index >= 0 && i.Content == key && i.RunTimer <= Time.time - since);
        }

        /// <summary>A click that something must take, then a few frames for what it opens.</summary>
        public void Click(string path)
        {
            Assert.Contains("clicked", Run("click " + path));
            Frames(5);
        }

        public string Tree(string path)
        {
            return Run("tree " + path);
        }
    }
}
