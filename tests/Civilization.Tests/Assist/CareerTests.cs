using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.City;
using Civilization.Tests.Heroes;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Assist
{
    /// <summary>
    /// A hero's assistant career, from its card: the careers panel (AssistLearnPanel) with each
    /// career's copper and policy (OfficerExp's LearnCond), reached straight for a hero with no
    /// career or through its career's panel (AssistInfoPanel) for one with a career, which shows
    /// the career's skills (AJSkill), each opening its info (AssistSkillInfoPanel).
    /// </summary>
    [Collection("Game")]
    public class CareerTests
    {
        internal const string Learn = "UICamera/AssistLearnPanel(Clone)/Area/G/";

        private readonly RunningGame game;

        public CareerTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// The careers panel of the bag's first hero of a kind, on the merchant's career.
        /// </summary>
        internal static void MerchantOf(RunningGame game, string kind)
        {
            BagTests.OpenBag(game, 0, kind);
            game.Click(BagTests.Bag + "/GeneralScroll/" + kind);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/NewHeroCardInfoPanel(Clone)").Contains("AJJob [button]"), 60));
            game.Click("UICamera/NewHeroCardInfoPanel(Clone)/FF/Controls1/Choice/SubBtns/AJJob");
            if (game.Tree("UICamera").Contains("AssistInfoPanel(Clone)"))
            {
                game.Click("UICamera/AssistInfoPanel(Clone)/Area/G/Bottom/BtnTurn");
                game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            }
            Assert.True(game.FramesUntil(() => game.Tree(Learn + "Top/ProfessionScroll").Contains("AJT_MERCHANT_Desc"), 60), game.Tree("UICamera"));
            game.Click(Learn + "Top/ProfessionScroll/Cell(Clone)[1]/btn");
        }

        /// <summary>
        /// The role's merchant: when it has none, a hero whose policy reaches the merchant's
        /// (Hero1005, recruited at the tavern) learns the career from its card.
        /// </summary>
        internal static ServerViewObj Merchant(RunningGame game)
        {
            ServerRole role = game.Server.World.FindAccount(RunningGame.Account).Roles[0];
            List<ServerViewObj> heroes = game.Server.World.HeroesOf(role).Heroes;
            Predicate<ServerViewObj> merchant = h => h.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_MERCHANT;
            if (!heroes.Exists(merchant))
            {
                BourseTests.FreeHero(game, role, "Hero1005");
                MerchantOf(game, "Hero1005");
                game.Click(Learn + "Bottom/LearnBtn");
                // The career's skill comes after the career itself.
                Assert.True(game.FramesUntil(() => heroes.Exists(h => merchant(h) && h.Tables[ServerWorld.ASSIST_SKILL_REC].Rows.Exists(r => r.GetInt(0) == ServerWorld.CareerSkills[1, 1])), 60));
                CloseCard(game);
            }
            return heroes.Find(merchant);
        }

        internal static void CloseCard(RunningGame game)
        {
            if (game.Tree("UICamera").Contains("AssistLearnPanel(Clone)"))
                game.Click("UICamera/AssistLearnPanel(Clone)/Mask");
            GrowthTests.CloseCard(game);
        }

        /// <summary>
        /// A hero whose policy is short of the merchant's is not offered the switch: the learn
        /// button stays off, and the hero keeps its career.
        /// </summary>
        [Fact]
        public void AHeroShortOfTheMerchantsPolicyCannotSwitchToIt()
        {
            ServerHeroes held = BagTests.InGame(game);
            System.Predicate<ServerViewObj> merchant = h => h.GetString("Config") == "Hero1001" && h.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_MERCHANT;
            Assert.True(held.Heroes.Find(h => h.GetString("Config") == "Hero1001").Props["Policy"].GetFloat() < ServerWorld.Careers[1, 2]);
            MerchantOf(game, "Hero1001");
            Assert.Contains("LearnBtn [button disabled]", game.Tree(Learn + "Bottom"));
            game.Run("click " + Learn + "Bottom/LearnBtn");
            game.Frames(10);
            Assert.False(held.Heroes.Exists(merchant));
            CloseCard(game);
            Assert.DoesNotContain("HeroCardsPanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// A career learnt brings its skills in place of the career's before: the merchant's card
        /// shows the merchant's skill, whose icon opens its info; switched to the officer's career,
        /// the hero holds the officer's skill instead.
        /// </summary>
        [Fact]
        public void ALearntCareerShowsItsSkillWhoseInfoOpensFromItsIcon()
        {
            BagTests.InGame(game);
            ServerViewObj hero = Merchant(game);
            List<VarStore> skills = hero.Tables[ServerWorld.ASSIST_SKILL_REC].Rows;
            Assert.Equal(new[] { ServerWorld.CareerSkills[1, 1] }, skills.ConvertAll(r => r.GetInt(0)));

            const string Skills = "UICamera/AssistInfoPanel(Clone)/Area/G/Mid/SkillScroll";
            const string Info = "UICamera/AssistSkillInfoPanel(Clone)";
            BagTests.OpenBag(game, 0, "Hero1005");
            game.Click(BagTests.Bag + "/GeneralScroll/Hero1005");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/NewHeroCardInfoPanel(Clone)").Contains("AJJob [button]"), 60));
            game.Click("UICamera/NewHeroCardInfoPanel(Clone)/FF/Controls1/Choice/SubBtns/AJJob");
            Assert.True(game.FramesUntil(() => game.Tree(Skills).Contains("AJSkill_Name_2"), 60), game.Tree("UICamera"));
            game.Click(Skills + "/Cell(Clone)/skillIcon");
            Assert.True(game.FramesUntil(() => game.Tree(Info).Contains("CurrentSkillDesc \"AJSkill_Desc_2_1\""), 30), game.Tree("UICamera"));
            game.Click(Info + "/btnClose");
            Assert.False(API.UIService.StateRunning<AssistSkillInfoPanelService>());

            // Switched to the officer's career, the hero holds the officer's skill in its place.
            game.Click("UICamera/AssistInfoPanel(Clone)/Area/G/Bottom/BtnTurn");
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            Assert.True(game.FramesUntil(() => game.Tree(Learn + "Top/ProfessionScroll").Contains("AJT_OFFICER_Desc"), 60), game.Tree("UICamera"));
            game.Click(Learn + "Top/ProfessionScroll/Cell(Clone)[0]/btn");
            game.Click(Learn + "Bottom/LearnBtn");
            Assert.True(game.FramesUntil(() => hero.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_OFFICER
                && skills.Exists(r => r.GetInt(0) == ServerWorld.CareerSkills[0, 1]), 60));
            Assert.Equal(new[] { ServerWorld.CareerSkills[0, 1] }, skills.ConvertAll(r => r.GetInt(0)));
            CloseCard(game);
            // A merchant again, for the tests after.
            Merchant(game);
        }
    }
}
