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
    /// Job 15, a hero's advance: the card of a hero from the bag's hero list offers it; the advance
    /// panel names the hero's advance card and how many the bag holds, and its confirm (302, 0)
    /// spends one and raises the hero a stage on the server, which the card shown after it (402)
    /// and the client's hero agree on. An advance without its card is refused. Job 14, where to
    /// get an item: the advance panel's tip tells where the card comes from (AcquiringWayPanel),
    /// and its go-to opens the pub that recruits it.
    /// </summary>
    [Collection("Game")]
    public class AdvanceTests
    {
        private const string Advance = "UICamera/HeroCardAdvancePanel(Clone)";
        private const string Way = "UICamera/AcquiringWayPanel(Clone)";

        private readonly RunningGame mGame;

        public AdvanceTests(RunningGame game)
        {
            mGame = game;
        }

        internal static void StageUp(string hero, string card)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddString(hero);
            args.AddString(card);
            args.AddInt(1);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, args);
        }

        private void OpenAdvance()
        {
            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(GrowthTests.Card + "/FF/Controls1").Contains("Advanced [button]"), 60));
            mGame.Run("click " + GrowthTests.Card + "/FF/Controls1/Choice/SubBtns/Advanced");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Advance).Contains("ExpendNum \"1/"), 30));
        }

        [Fact]
        public void TheAdvancePanelsTipTellsWhereTheCardComesFromAndGoesThere()
        {
            BagTests.InGame(mGame);
            OpenAdvance();
            Assert.Contains("ExpendName \"HeroSuit_1001Upgrade3001\"", mGame.Tree(Advance));
            mGame.Run("click " + Advance + "/tips/Btn");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Way).Contains("Text \"Hero1001_GetWayDesc\""), 30));
            mGame.Run("click " + Way + "/Area/UnlockInfo/BtnGo");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("PubRecruitPanel(Clone)"), 30));

            mGame.Run("click UICamera/PubRecruitPanel(Clone)/Frame/Close");
            mGame.Run("click " + Way + "/Area/Close");
            mGame.Run("click " + Advance + "/BtnCannel");
            Assert.False(API.UIService.StateRunning<PubRecruitPanelService>());
            Assert.False(API.UIService.StateRunning<AcquiringWayPanelService>());
            Assert.False(API.UIService.StateRunning<HeroCardAdvancePanelService>());
            GrowthTests.CloseCard(mGame);
        }

        [Fact]
        public void TheAdvanceSpendsTheHerosCardAndRaisesItsStage()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            string uid = hero.GetString("UniqueID");
            int stage = hero.GetInt("Stage");
            int cards = held.Amount("Up1001");
            Assert.True(cards >= 1 && stage < hero.GetInt("Color"));

            OpenAdvance();
            Assert.Contains("ExpendNum \"1/" + cards + "\"", mGame.Tree(Advance));

            // A stage brings no talent points here: HeroPoint and PropAffect ship with no rows.
            Assert.DoesNotContain("HeroPointHas Exist", mGame.Log);
            Assert.DoesNotContain("PropAffectHas Exist", mGame.Log);
            mGame.Run("click " + Advance + "/BtnSure");
            Assert.True(mGame.FramesUntil(() => hero.GetInt("Stage") == stage + 1, 60));
            Assert.Equal(cards - 1, held.Amount("Up1001"));
            // The card shown after it, and the client's hero, at the new stage.
            BagTests.CloseNewHeroCard(mGame);
            Assert.Equal(stage + 1, API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).nStage);
            Assert.False(API.UIService.StateRunning<HeroCardAdvancePanelService>());
            GrowthTests.CloseCard(mGame);

            // Without its own card a hero does not advance: Hero1002's is not in the bag, and
            // Hero1001's is not Hero1002's.
            ServerViewObj other = held.Heroes.FirstOrDefault(h => h.GetString("Config") == "Hero1002");
            if (other == null)
            {
                API.DataService.Get<MaterialInfoService>().SendUseItem("Frag1002", 10, string.Empty);
                Assert.True(mGame.FramesUntil(() => held.Heroes.Any(h => h.GetString("Config") == "Hero1002"), 60));
                BagTests.CloseNewHeroCard(mGame);
                other = held.Heroes.First(h => h.GetString("Config") == "Hero1002");
            }
            Assert.Equal(0, held.Amount("Up1002"));
            mGame.Refused(ServerWorld.ERROR_ITEM_LACK, () => StageUp(other.GetString("UniqueID"), "Up1002"));
            mGame.Refused(ServerWorld.ERROR_ITEM_LACK, () => StageUp(other.GetString("UniqueID"), "Up1001"));
            Assert.Equal(0, other.GetInt("Stage"));
            Assert.Equal(cards - 1, held.Amount("Up1001"));
        }
    }
}
