using System;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Guide
{
    /// <summary>
    /// The guide (job 55): a guide the server gives the role starts at once over the HUD, the
    /// server keeps the step shown, and the guide's own skip ends it on both sides.
    /// </summary>
    [Collection("Game")]
    public class GuideTests : IDisposable
    {
        private const string Panel = "UICamera/GuidePanel(Clone)";

        private readonly RunningGame mGame;

        public GuideTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// A guide that a failed test left running is ended on both sides, so that it stands over
        /// no later test.
        /// </summary>
        public void Dispose()
        {
            if (Prop("GuideID") == 0)
                return;
            API.DataService.Get<GuideDataService>().EndCurGuide();
            mGame.Server.World.GiveGuide(Role(), 0);
            mGame.FramesUntil(() => API.Role.GuideID == 0, 60);
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private int Prop(string name)
        {
            ServerRole role = Role();
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : 0;
        }

        private void Skip()
        {
            mGame.Run("click " + Panel + "/Over/OverGuideBtn");
            Assert.Contains("Yes", mGame.Tree(Panel + "/Message"));
            mGame.Run("click " + Panel + "/Message/hideNode/Bg/Yes");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("GuidePanel(Clone)"), 60));
            Assert.True(mGame.FramesUntil(() => Prop("GuideID") == 0, 60));
        }

        /// <summary>
        /// The skip mark of the role on this device (the game sets it on a skip); the tests put
        /// back what they found.
        /// </summary>
        private string SkipKey
        {
            get { return "strSkipGuideKey" + API.Role.UniqueId; }
        }

        /// <summary>
        /// The server gives a guide: its pointer shows on the HUD button of its first step and the
        /// server keeps that step; a click on that button moves the guide to its next step on the
        /// panel the click opened; the guide's skip ends it on both sides.
        /// </summary>
        [Fact]
        public void AGivenGuideLeadsThroughItsStepsAndItsSkipEndsItOnTheServer()
        {
            mGame.InGame();
            Assert.Equal(0, Prop("GuideID"));
            string mark = PlayerPrefs.GetString(SkipKey);
            PlayerPrefs.DeleteKey(SkipKey);
            Assert.DoesNotContain("GuidePanel(Clone)", mGame.Tree("UICamera"));

            mGame.Server.World.GiveGuide(Role(), 2);
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("GuidePanel(Clone)"), 60));
            Assert.True(mGame.FramesUntil(() => Prop("GuideStep") == 1, 60));
            Assert.Equal(2, Prop("GuideID"));
            Assert.True(API.DataService.Get<GuideDataService>().HasGuide());

            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/parent").Contains("content \"Guide2_1\""), 30));
            mGame.Run("click UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/TaskButton");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  TaskPanel(Clone)"), 30));
            Assert.True(mGame.FramesUntil(() => Prop("GuideStep") == 2, 60));
            Assert.Equal(2, Prop("GuideID"));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/parent").Contains("content \"Guide2_2\""), 30));
            Assert.DoesNotContain("Guide2_1", mGame.Tree(Panel + "/parent"));

            Skip();
            Assert.Equal(0, Prop("GuideStep"));
            Assert.False(API.DataService.Get<GuideDataService>().HasGuide());
            mGame.Run("click UICamera/TaskPanel(Clone)/Close");
            Assert.DoesNotContain("\n  TaskPanel(Clone)", mGame.Tree("UICamera"));
            PlayerPrefs.SetString(SkipKey, mark);
        }

        /// <summary>
        /// A role that skipped the guide on this device is shown no guide its role state gives
        /// again.
        /// </summary>
        [Fact]
        public void AGuideGivenAfterASkipOnThisDeviceIsNotShown()
        {
            mGame.InGame();
            Assert.Equal(0, Prop("GuideID"));
            string mark = PlayerPrefs.GetString(SkipKey);
            PlayerPrefs.SetString(SkipKey, API.Role.UniqueId);

            mGame.Server.World.GiveGuide(Role(), 2);
            Assert.True(mGame.FramesUntil(() => API.Role.GuideID == 2, 60));
            mGame.Frames(10);
            Assert.DoesNotContain("GuidePanel(Clone)", mGame.Tree("UICamera"));
            Assert.False(API.DataService.Get<GuideDataService>().HasGuide());
            Assert.Equal(0, Prop("GuideStep"));

            mGame.Server.World.GiveGuide(Role(), 0);
            Assert.True(mGame.FramesUntil(() => API.Role.GuideID == 0, 60));
            PlayerPrefs.SetString(SkipKey, mark);
        }

        /// <summary>
        /// A story step plays its dialogue line by line on taps, and the guide goes on to its next
        /// step once the last line is passed.
        /// </summary>
        [Fact]
        public void AStoryStepPlaysItsLinesAndTheGuideGoesOnAfterTheLast()
        {
            const string Dialogue = "UICamera/DialoguePanel(Clone)";
            mGame.InGame();
            Assert.Equal(0, Prop("GuideID"));
            string mark = PlayerPrefs.GetString(SkipKey);
            PlayerPrefs.DeleteKey(SkipKey);

            mGame.Server.World.GiveGuide(Role(), 3);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Dialogue).Contains("content \"Dialogue3_1\""), 60));
            // The story's lines come from the dialogue table the role's country names (JoinCountry).
            Assert.DoesNotContain("FileName=JoinCountry", mGame.Log);
            Assert.True(mGame.FramesUntil(() => Prop("GuideStep") == 1, 60));
            Assert.DoesNotContain("GuidePanel(Clone)", mGame.Tree("UICamera"));

            mGame.Run("click " + Dialogue + "/Mask");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Dialogue).Contains("content \"Dialogue3_2\""), 30));
            Assert.Equal(1, Prop("GuideStep"));

            mGame.Run("click " + Dialogue + "/Mask");
            Assert.True(mGame.FramesUntil(() => Prop("GuideStep") == 2, 60));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/parent").Contains("content \"Guide3_2\""), 30));
            Assert.DoesNotContain("DialoguePanel(Clone)", mGame.Tree("UICamera"));

            Skip();
            PlayerPrefs.SetString(SkipKey, mark);
        }
    }
}
