using System;
using System.Collections.Generic;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Welfare
{
    /// <summary>
    /// The growth tasks (job 51): once the role has come in on more days of the month than the
    /// seven-day login lasts, the HUD's growth-task button opens the grow quests, and a done one
    /// is handed in.
    /// </summary>
    [Collection("Game")]
    public class GrowthTaskTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/OtherTaskPanel(Clone)";

        private readonly RunningGame mGame;

        public GrowthTaskTests(RunningGame game)
        {
            mGame = game;
        }

        // The grow quest of Config/ExtendsXml/TaskMain.xml, done from level 1.
        private const int GROW_QUEST = 1201;

        private static int Exp(ServerRole role)
        {
            Civilization.Core.Var.IVar exp;
            return role.Props.TryGetValue("PlayerExp", out exp) ? exp.GetInt() : 0;
        }

        [Fact]
        public void AfterTheSevenDaysTheGrowthTaskButtonListsTheGrowQuestsAndHandsInADoneOne()
        {
            mGame.InGame();
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            List<int> days = new List<int>(role.LoginDays);
            int month = int.Parse(DateTime.UtcNow.ToString("yyyyMM"));
            for (int day = 1; day <= 8; day++)
            {
                if (!role.LoginDays.Contains(month * 100 + day))
                    role.LoginDays.Add(month * 100 + day);
            }
            try
            {
                // The role comes in again, on its ninth day of the month.
                mGame.AtLogin();
                mGame.InGame();
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("OtherTaskButton"), 300), mGame.Tree(Hud));
                Assert.DoesNotContain("SenvenLoginButton", mGame.Tree(Hud + "/RightMidPart"));
                int exp = Exp(role);

                mGame.Click(Hud + "/RightMidPart/LayoutGroup/OtherTaskButton");
                string list = Panel + "/MainPart/LoopVerticalScrollRect";
                Assert.True(mGame.FramesUntil(() => mGame.Tree(list).Contains("BtnGo [button]"), 60), mGame.Tree("UICamera"));
                Assert.Contains("Title \"TaskPlayerLevel\"", mGame.Tree(list));
                Assert.Contains("Text \"OtherTaskPanel001\"", mGame.Tree(Panel + "/MainPart/TaskTypeScrollRect/Cell(Clone)[0]"));

                mGame.Click(list + "/Cell(Clone)[0]/BtnGo");
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
                Assert.Null(role.Tables[ServerWorld.TASK_RECORD].Rows.Find(r => r.GetInt(0) == GROW_QUEST));
                Assert.Equal(exp + ServerWorld.FindQuest(GROW_QUEST).RewardCount, Exp(role));
                Assert.DoesNotContain("Cell(Clone)", mGame.Tree(list));
                // No grow quest left: the tips of an empty list show.
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/MainPart").Contains("Tips"), 10), mGame.Tree(Panel));

                mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
                mGame.Run("click " + Panel + "/MainPart/Close");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("OtherTaskPanel(Clone)") && !mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
            }
            finally
            {
                role.LoginDays.Clear();
                role.LoginDays.AddRange(days);
                mGame.AtLogin();
                mGame.InGame();
            }
        }
    }
}
