using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Heroes;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Assist
{
    /// <summary>
    /// A hero's assistant career, from its card: the careers panel (AssistLearnPanel) with each
    /// career's copper and policy (OfficerExp's LearnCond), reached straight for a hero with no
    /// career or through its career's panel (AssistInfoPanel) for one with a career.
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
    }
}
