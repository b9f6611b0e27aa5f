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
    /// Job 15, a hero's evolution: a hero at its top stage shows the evolve button on its card;
    /// HeroEvoPanel shows the evolution's cost and conditions, and its confirm (317) makes the
    /// hero the evolved hero on the server (233), shown on the new-hero card. A hero below its
    /// top stage or skill level, or without the evolution card, does not evolve.
    /// </summary>
    [Collection("Game")]
    public class EvolveTests
    {
        private const string Evo = "UICamera/HeroEvoPanel(Clone)";

        private readonly RunningGame mGame;

        public EvolveTests(RunningGame game)
        {
            mGame = game;
        }

        private static void GM(string command)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddWideStr(command);
            Helper.Net.SendCustom(NetHelper.CLIENT_CUSTOMMSG_GM, args);
        }

        private static void Evolve(string config)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddString(config);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EVOLUTION, args);
        }

        /// <summary>
        /// The role's first Hero1002 (made from fragments if it has none), the one the evolution
        /// takes.
        /// </summary>
        private ServerViewObj FirstHero1002(ServerHeroes held)
        {
            if (!held.Heroes.Any(h => h.GetString("Config") == "Hero1002"))
            {
                API.DataService.Get<MaterialInfoService>().SendUseItem("Frag1002", 10, string.Empty);
                Assert.True(mGame.FramesUntil(() => held.Heroes.Any(h => h.GetString("Config") == "Hero1002"), 60));
                BagTests.CloseNewHeroCard(mGame);
            }
            return held.Heroes.First(h => h.GetString("Config") == "Hero1002");
        }

        /// <summary>
        /// Raises the hero to its top stage and its skill to the evolution's level with cards the
        /// GM tools put in the bag.
        /// </summary>
        private void Raise(ServerHeroes held, ServerViewObj hero)
        {
            string uid = hero.GetString("UniqueID");
            int stages = hero.GetInt("Color") - hero.GetInt("Stage");
            if (stages > 0)
            {
                GM("additem Up1002 " + stages);
                Assert.True(mGame.FramesUntil(() => held.Amount("Up1002") >= stages, 60));
            }
            for (int i = 0; i < stages; i++)
                AdvanceTests.StageUp(uid, "Up1002");
            GM("additem Skill1002 30");
            Assert.True(mGame.FramesUntil(() => held.Amount("Skill1002") >= 30, 60));
            for (int level = int.Parse(hero.GetString("Skill").Split(':')[1]); level < ServerWorld.EVOLVE_SKILL_LEVEL; level++)
            {
                HeroRulesTests.Cultivate(2, uid, 102, "Skill1002", level < 3 ? level : 3);
                int next = level + 1;
                Assert.True(mGame.FramesUntil(() => hero.GetString("Skill") == "102:" + next, 60), hero.GetString("Skill"));
            }
            Assert.True(mGame.FramesUntil(() => hero.GetInt("Stage") == hero.GetInt("Color"), 60));
        }

        /// <summary>
        /// One evolution card in the bag.
        /// </summary>
        private void GiveCard(ServerHeroes held)
        {
            if (held.Amount("Evo1002") == 0)
                GM("additem Evo1002 1");
            // The evolve panel shows the client's count of it, which comes after the server's.
            Assert.True(mGame.FramesUntil(() => held.Amount("Evo1002") == 1 && API.DataService.Get<MaterialInfoService>().GetMaterialCardCount("Evo1002") == 1, 60));
        }

        [Fact]
        public void TheEvolvePanelMakesAHeroAtItsTopTheEvolvedHero()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = FirstHero1002(held);
            string uid = hero.GetString("UniqueID");
            Raise(held, hero);
            GiveCard(held);
            long copper = mGame.Server.World.Copper(mGame.Server.World.FindAccount(RunningGame.Account).Roles[0]);

            // The roster shows the role's Hero1002s in no set order: the one raised shows the
            // evolve button on its card.
            BagTests.OpenBag(mGame, 0, "Hero1002");
            for (int i = 0; ; i++)
            {
                Assert.True(i < held.Heroes.Count);
                mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1002[" + i + "]");
                if (mGame.FramesUntil(() => mGame.Tree(GrowthTests.Card + "/FF/Controls1").Contains("Evo [button]"), 30))
                    break;
                mGame.Click(GrowthTests.Card + "/FF/btnClose");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("NewHeroCardInfoPanel(Clone)"), 60));
            }
            mGame.Run("click " + GrowthTests.Card + "/FF/Controls1/Choice/SubBtns/Evo");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Evo).Contains("BtnEvo [button]"), 60), mGame.Tree(Evo));
            // The evolved hero's stats show once its card has loaded.
            Assert.True(mGame.FramesUntil(() => !mGame.Tree(Evo + "/HeroCompare/PropChange/Attack").Contains("textAfterValue \"\""), 60));
            string panel = mGame.Tree(Evo);
            Assert.Contains("CostCard \"Evo1002\"\n        CostValue \"1/1\"", panel);
            Assert.Contains("CostValue \"500/" + copper.ToString("N0") + "\"", panel);

            mGame.Run("click " + Evo + "/BtnEvo");
            Assert.True(mGame.FramesUntil(() => hero.GetString("Config") == "Hero2002", 60));
            Assert.Equal(0, held.Amount("Evo1002"));
            Assert.Equal(copper - 500, mGame.Server.World.Copper(mGame.Server.World.FindAccount(RunningGame.Account).Roles[0]));
            Assert.Equal("202:1", hero.GetString("Skill"));
            Assert.Contains("textAfterValue \"" + (int)hero.Props["Atk"].GetFloat() + "UIHeroBoardPanel10\"", panel);
            BagTests.CloseNewHeroCard(mGame);
            Assert.False(API.UIService.StateRunning<HeroEvoPanelService>());
            Assert.Equal("Hero2002", API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).strID);
            GrowthTests.CloseCard(mGame);
        }

        [Fact]
        public void AHeroBelowItsTopStageDoesNotEvolveAndASkillStopsAtTheEvolutionsLevel()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = FirstHero1002(held);
            GiveCard(held);
            Assert.True(hero.GetInt("Stage") < hero.GetInt("Color"));
            mGame.Refused(ServerWorld.ERROR_EVOLVE_CONDITION, () => Evolve("Hero1002"));
            Assert.Equal("Hero1002", hero.GetString("Config"));
            Assert.Equal(1, held.Amount("Evo1002"));
            Raise(held, hero);
            int cards = held.Amount("Skill1002");
            mGame.Refused(ServerWorld.ERROR_HERO_LEVEL_MAX, () => HeroRulesTests.Cultivate(2, hero.GetString("UniqueID"), 102, "Skill1002", 3));
            Assert.Equal("102:" + ServerWorld.EVOLVE_SKILL_LEVEL, hero.GetString("Skill"));
            Assert.Equal(cards, held.Amount("Skill1002"));

            // At its top it evolves, so the role's next Hero1002 is the first again.
            Evolve("Hero1002");
            Assert.True(mGame.FramesUntil(() => hero.GetString("Config") == "Hero2002", 60));
            BagTests.CloseNewHeroCard(mGame);
        }

        /// <summary>
        /// An evolved hero, evolving the first Hero1002 when the role has none.
        /// </summary>
        private ServerViewObj Evolved(ServerHeroes held)
        {
            ServerViewObj hero = held.Heroes.FirstOrDefault(h => h.GetString("Config") == "Hero2002");
            if (hero == null)
            {
                hero = FirstHero1002(held);
                Raise(held, hero);
                GiveCard(held);
                Evolve("Hero1002");
                Assert.True(mGame.FramesUntil(() => hero.GetString("Config") == "Hero2002", 60));
                BagTests.CloseNewHeroCard(mGame);
            }
            return hero;
        }

        [Fact]
        public void AnEvolvedHerosLearnSlotOpensTheLearningThatAsksItsCopperAndCard()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = Evolved(held);
            int troops = hero.Tables[ServerWorld.TROOP_TABLE].Rows.Count;

            // Its last learn slot (the card pads them up to the fourth troop type).
            BagTests.OpenBag(mGame, 0, "Hero2002");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero2002");
            const string Scroll = GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier/RightSoldierTypeScroll";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Scroll).Contains("Learn [button]"), 60), mGame.Tree(Scroll));
            // The troop types may come twice as the card shows; the slot is tapped once they stand.
            mGame.Frames(20);
            mGame.Run("click " + Scroll + "/Cell(Clone)[3]/Learn");
            const string Learn = "UICamera/SoldierLearnPanel(Clone)";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Learn).Contains("Copper"), 60), mGame.Tree(Scroll));
            Assert.Contains("value \"1M/", mGame.Tree(Learn + "/Copper"));
            mGame.Run("click " + Learn + "/Close");
            Assert.False(API.UIService.StateRunning<SoldierLearnPanelService>());
            GrowthTests.CloseCard(mGame);

            // Without the copper and card the server teaches it nothing.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(12);
            args.AddString(hero.GetString("UniqueID"));
            mGame.Refused(ServerWorld.ERROR_ITEM_LACK, () => Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, args));
            Assert.Equal(troops, hero.Tables[ServerWorld.TROOP_TABLE].Rows.Count);
        }

        [Fact]
        public void AnEvolvedHerosTroopAtLevelSevenOpensItsEvolution()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            Evolved(held);
            // Each evolved hero holds the learnt troop type (learning takes a million copper that
            // no role here comes by), raised to level 7 with its cards.
            GM("additem Soldier13 12");
            Assert.True(mGame.FramesUntil(() => held.Amount("Soldier13") >= 12, 60));
            foreach (ServerViewObj hero in held.Heroes.Where(h => h.GetString("Config") == "Hero2002"))
            {
                var troops = hero.Tables[ServerWorld.TROOP_TABLE].Rows;
                if (troops.Exists(t => t.GetInt(1) == 13))
                    continue;
                VarStore learnt = VarStore.CreateVarStore();
                learnt.AddInt(hero.GetInt("SoldierType"));
                learnt.AddInt(13);
                learnt.AddInt(1301);
                learnt.AddInt(1);
                troops.Add(learnt);
                for (int level = 1; level < 7; level++)
                {
                    VarStore args = VarStore.CreateVarStore();
                    args.AddInt(5);
                    args.AddString(hero.GetString("UniqueID"));
                    args.AddInt(1300 + level);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, args);
                    Assert.True(mGame.FramesUntil(() => troops.Exists(t => t.GetInt(2) == 1301 + level), 60));
                }
            }

            BagTests.OpenBag(mGame, 0, "Hero2002");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero2002");
            const string Soldier = GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier";
            // The card lists the troop types the server's answer brings: the learnt one too.
            int types = held.Heroes.First(h => h.GetString("Config") == "Hero2002").Tables[ServerWorld.TROOP_TABLE].Rows.Count;
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/RightSoldierTypeScroll").Split("Soldier [button]").Length - 1 == types, 60), mGame.Tree(Soldier));
            mGame.Run("click " + Soldier + "/RightSoldierTypeScroll/Cell(Clone)[2]/Soldier");
            mGame.Run("click " + Soldier + "/Left/btnSoldierFun");
            const string Evo = "UICamera/HeroSoldierEvoPanel(Clone)";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Evo).Contains("CostName"), 60), mGame.Tree(Soldier));
            string panel = mGame.Tree(Evo);
            Assert.Contains("CostName \"1,000/", panel);
            // The troop evolution itself is for the newer worlds only.
            Assert.Contains("Text \"UI_SoldierEvoBtn2\"", panel);

            mGame.Run("click " + Evo + "/BtnClose");
            Assert.False(API.UIService.StateRunning<HeroSoldierEvoPanelService>());
            GrowthTests.CloseCard(mGame);
        }
    }
}
