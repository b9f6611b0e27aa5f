/*
 * Checks components that the start-up and the host scene attach, using the shared RunningGame.
 * After start, the updater's log line and the login panel must be present and GameStartInit must
 * be gone. The LogCollector must write errors but not warnings to its LogBefore file, and ShowFps
 * must draw only when Config.bDisplayFps is set. V_Main must pass native messages to the game on
 * the next frame. Tests that change global settings or create objects restore or destroy them
 * before they end.
 */
using System;
using System.IO;
using System.Reflection;
using Civilization.GameLogic;
using Civilization.Tests.Support;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.EngineAttached
{
    /// <summary>
    /// The components the start and the host's scene attach: the updater that GameStartInit adds,
    /// the log collector it makes (kept in its pre-login mode while the settings leave the catcher
    /// off), the frame-rate readout and the native-message receiver of the UWP host's scene.
    /// </summary>
    [Collection("Game")]
    public class StartComponentsTests
    {
        private readonly RunningGame mGame;

        public StartComponentsTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void UpdaterLoadsTheDataSwitchesToLoginAndRemovesItsObject()
        {
            Assert.Contains("Updater  OnCompleteGameDataInit", mGame.Log);
            Assert.Contains("LoginPanel(Clone)", mGame.BootTree);
            // Once the data is loaded and the login is shown, the start object must no longer be
            // in the scene.
            Assert.Null(GameObject.Find("GameStartInit"));
        }

        [Fact]
        public void LogCollectorKeepsTheLastError()
        {
            GameObject collector = GameObject.Find("LogCollector");
            Assert.NotNull(collector);
            // The collector's file lives beside the data folder, in UnityLog.
            string file = Application.dataPath + "/../UnityLog/LogBefore.txt";

            // Two errors with unique texts are logged; the file must hold the second one and only
            // one entry naming the check, so the earlier error is replaced.
            Debug.LogError("collector check " + Guid.NewGuid());
            string marker = "collector check " + Guid.NewGuid();
            Debug.LogError(marker);
            Debug.LogWarning("only a warning");

            string text = File.ReadAllText(file);
            Assert.Contains(marker, text);
            Assert.DoesNotContain("only a warning", text);
            // The text is split on each entry's "logString = " prefix so that entries can be
            // counted; the warning must not appear at all.
            Assert.Single(text.Split(new[] { "logString = " }, StringSplitOptions.None), s => s.Contains("collector check "));
        }

        [Fact]
        public void ShowFpsDrawsTheFrameRateOnlyWhenTheSettingsAskForIt()
        {
            // With the setting at its default, two frames must draw nothing.
            GameObject quiet = new GameObject("ShowFps");
            quiet.AddComponent<ShowFps>();
            mGame.Frames(2);
            Assert.Empty(GUILayout.s_Drawn);

            // The setting is global, so its value is saved here and put back in finally even if an
            // assertion fails.
            bool before = Civilization.Launch.Utils.Config.bDisplayFps;
            Civilization.Launch.Utils.Config.bDisplayFps = true;
            GameObject shown = new GameObject("ShowFps");
            try
            {
                shown.AddComponent<ShowFps>();
                mGame.Frames(40);
                // Exactly one line must be drawn, built from the game time's current and average
                // frame rates.
                Assert.Equal(new[] { "FPS:" + API.GameTime.GameFPS + "AVG:" + API.GameTime.AverageGameFps }, GUILayout.s_Drawn);
            }
            finally
            {
                Civilization.Launch.Utils.Config.bDisplayFps = before;
                UnityEngine.Object.Destroy(quiet);
                UnityEngine.Object.Destroy(shown);
            }
        }

        [Fact]
        public void VMainHandsNativeMessagesToTheGameThread()
        {
            GameObject host = new GameObject("V_Main");
            V_Main main = host.AddComponent<V_Main>();
            string received = null;
            // The delegate records the command and data it receives as "command:data".
            main.SetMessageDelegate((command, data) => received = command + ":" + data);
            mGame.Frames(1);
            Assert.Same(main, V_Main.Instance);
            // The native callback is read from InterOp's private static field and is called below
            // just as the native side would call it.
            var native = (Func<int, string, string>)typeof(InterOp).GetField("mCallback", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            // Nothing is delivered during the native call; the message arrives on the next frame,
            // with its command turned into UWP_ON_LOGIN_CALLBACK.
            native((int)InterOpCommand.LoginCallBack, "token");
            Assert.Null(received);
            mGame.Frames(1);
            Assert.Equal(LoginCallbackDefine.UWP_ON_LOGIN_CALLBACK + ":token", received);

            // The wait panel is opened first so that CloseBlockPanel can be seen removing it from
            // the UI camera's tree.
            API.CommonUI.OpenWaitPanel();
            mGame.Frames(5);
            Assert.Contains("SystemWaitPanel", mGame.Tree("UICamera"));
            native((int)InterOpCommand.CloseBlockPanel, string.Empty);
            mGame.Frames(5);
            Assert.DoesNotContain("SystemWaitPanel", mGame.Tree("UICamera"));
            UnityEngine.Object.Destroy(host);
        }
    }
}
