using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 15, a hero's stats: a stat on the hero's card opens its details (HeroPropDetailService),
    /// which take the server's value apart into the hero's base (its initial value and level
    /// growth) and what its stages add (HeroStage rows), as the server added them at the advance.
    /// </summary>
    [Collection("Game")]
    public class StatsTests
    {
        private const string Detail = "UICamera/HeroPropDetail(Clone)";

        private readonly RunningGame mGame;

        public StatsTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheAttacksDetailsShowTheBaseAndWhatTheStagesAdd()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            if (hero.GetInt("Stage") == 0)
            {
                // An advance, as the advance panel sends it.
                VarStore args = VarStore.CreateVarStore();
                args.AddInt(0);
                args.AddString(hero.GetString("UniqueID"));
                args.AddString("Up1001");
                args.AddInt(1);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, args);
                Assert.True(mGame.FramesUntil(() => hero.GetInt("Stage") == 1, 60));
            }
            int stage = hero.GetInt("Stage");
            int level = hero.GetInt("Level");
            int baseAtk = 60 + 2 * (level - 1);
            Assert.Equal(baseAtk + 10 * stage, hero.Props["Atk"].GetFloat());

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            const string Attack = GrowthTests.Card + "/FF/RightHeroInfo/Info/PropInfo/Attack";
            // The card shows the base and what is added to it.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Attack).Contains("Value \"" + baseAtk + "+" + (10 * stage) + "\""), 60));
            mGame.Run("click " + Attack);
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("HeroPropDetail(Clone)"), 30));
            string detail = mGame.Tree(Detail + "/Detail");
            Assert.Contains("T2 \"Hero_BaseAtk\"\n    V \"" + baseAtk + "\"", detail.Replace("\r", string.Empty));
            Assert.Contains("T5 \"HeroCardAdvancePanel_Title:\"\n    V \"+" + (10 * stage) + "\"", detail.Replace("\r", string.Empty));
            Assert.Contains("T8 \"UI_Equip05:\"\n    V \"+0\"", detail.Replace("\r", string.Empty));

            mGame.Run("click " + Detail + "/UIFrame/Frame/btnClose");
            Assert.False(API.UIService.StateRunning<HeroPropDetailService>());
            GrowthTests.CloseCard(mGame);
        }
    }
}
