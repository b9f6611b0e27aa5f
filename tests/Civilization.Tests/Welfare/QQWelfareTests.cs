using System;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.Launch;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Welfare
{
    /// <summary>
    /// The QQ game hall's build (job 47): the hall signs the player in, with no account typed, and
    /// the HUD's QQ buttons open the hall's gifts: the new player's gift is given once (726), the
    /// day's once a day (727), and a level's gift only once the role has reached that level (728).
    /// The blue diamond's gifts ask for a membership of the hall's, which no player has here.
    /// </summary>
    [Collection("Game")]
    public class QQWelfareTests
    {
        private const string Panel = "UICamera/QQWelfarePanel(Clone)";
        private const string Menu = Panel + "/UIFrame/LoopVerticalScrollRect/Cell(Clone)";
        private const string HUD = "UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/";
        private const string HallRole = "Hallgoer";

        private readonly RunningGame mGame;

        public QQWelfareTests(RunningGame game)
        {
            mGame = game;
        }

        private int Held(ServerRole role, string config)
        {
            ServerViewObj item = mGame.Server.World.HeroesOf(role).Items.Find(i => i.GetString("Config") == config);
            return item == null ? 0 : item.GetInt("Amount");
        }

        /// <summary>
        /// The test on a build with the channel's switch on, whose start makes the hall's helper:
        /// the login panel's Enter button logs the hall's player in (its role made the first time)
        /// and the HUD comes up. The switch is off again after, so that the other tests log in with
        /// their account.
        /// </summary>
        private void InQQGame(Action test)
        {
            QQMsgHelper hall = Helper.mQQMsgHelper;
            Helper.mQQMsgHelper = hall ?? new QQMsgHelper();
            LaunchInfo.bQQ = true;
            try
            {
                mGame.EnterGame(null, null, HallRole);
                Assert.True(mGame.FramesUntil(() => mGame.Tree(HUD).Contains("QQWelfare [button]"), 600), mGame.Tree("UICamera"));
                test();
            }
            finally
            {
                LaunchInfo.bQQ = false;
                Helper.mQQMsgHelper = hall;
            }
        }

        [Fact]
        public void TheHallSignsThePlayerInAndTheHUDOpensItsPanels()
        {
            InQQGame(() =>
            {
                // The hall's OpenID is the account, and the hall's session came after entry.
                ServerRole role = mGame.Server.World.FindRole(HallRole);
                Assert.Equal(Helper.mQQMsgHelper.openID, role.Account.Name);
                Assert.True(mGame.FramesUntil(() => role.Props.ContainsKey("BJ_Level"), 60));

                mGame.Click(HUD + "QQWelfare");
                Assert.Contains("ResNum \"3\"", mGame.Tree(Panel + "/FirstCharge/ItemScroll"));
                mGame.Run("click " + Panel + "/UIFrame/Close");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("QQWelfarePanel(Clone)"), 60));

                mGame.Click(HUD + "BlueDiamond");
                const string bd = "UICamera/BlueDiamondWelfarePanel(Clone)";
                string first = mGame.Tree(bd + "/FirstCharge");
                Assert.Contains("ResNum \"3\"", first);
                Assert.Contains("BtnGet [button disabled]", first);

                // The daily gifts by the diamond's level, each waiting for it.
                mGame.Run("toggle " + bd + "/UIFrame/LoopVerticalScrollRect/Cell(Clone)[1]");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree(bd).Contains("\n  FirstCharge"), 30), mGame.Tree(bd));
                string daily = mGame.Tree(bd + "/DiaryGift/NormalGift/Scroll");
                Assert.Contains("ResNum \"2\"", daily);
                Assert.DoesNotContain("BtnGet [button]", daily);
                mGame.Run("click " + bd + "/UIFrame/Close");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("BlueDiamondWelfarePanel(Clone)"), 60));
            });
        }

        [Fact]
        public void TheHallsGiftsAreGivenOnceAndALevelsOnlyWhenReached()
        {
            InQQGame(() =>
            {
                ServerRole role = mGame.Server.World.FindRole(HallRole);
                int held = Held(role, "Exp1001");
                Assert.True(role.Props["Level"].GetInt() < 10, "the tenth level's gift is to wait for the role");
                mGame.Click(HUD + "QQWelfare");

                // The new player's gift, then the same click again, which gives nothing more.
                mGame.Click(Panel + "/FirstCharge/BtnGet");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/FirstCharge/BtnGet").Contains("\"UI_Activity_03\""), 60));
                mGame.Run("click " + Panel + "/FirstCharge/BtnGet");
                mGame.Frames(10);
                // The button reads the gift's mark, which the server sets before it gives the items.
                Assert.True(mGame.FramesUntil(() => Held(role, "Exp1001") == held + 3, 30));

                // The day's gift.
                mGame.Run("toggle " + Menu + "[1]");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("\n  DiaryGift"), 30), mGame.Tree(Panel));
                Assert.DoesNotContain("\n  FirstCharge", mGame.Tree(Panel));
                mGame.Click(Panel + "/DiaryGift/BtnGet");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/DiaryGift/BtnGet").Contains("\"UI_Activity_03\""), 60));
                Assert.True(mGame.FramesUntil(() => Held(role, "Exp1001") == held + 4, 30));

                // The first level's gift; the tenth's waits for the level.
                mGame.Run("toggle " + Menu + "[2]");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("\n  PlayerLvGift"), 30), mGame.Tree(Panel));
                string rows = Panel + "/PlayerLvGift/LvGift/Scroll/Cell(Clone)";
                Assert.Contains("BtnGet [button disabled]", mGame.Tree(rows + "[1]"));
                mGame.Click(rows + "[0]/BtnGet");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(rows + "[0]/BtnGet").Contains("\"UI_Activity_03\""), 60), mGame.Tree(rows + "[0]"));
                Assert.True(mGame.FramesUntil(() => Held(role, "Exp1001") == held + 6, 30));
                Assert.Single(role.Tables[ServerWorld.QQ_LEVEL_GIFT_REC].Rows);

                mGame.Run("click " + Panel + "/UIFrame/Close");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("QQWelfarePanel(Clone)"), 60));
            });
        }
    }
}
