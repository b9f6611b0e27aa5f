using System.Linq;
using System.Text.RegularExpressions;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 16, a hero's talents: the talent button of the hero's card opens its talent trees
    /// (HeroTalentTreePanel, which asks the server for each tree's points, 304/404), a tree a tab;
    /// a point chosen shows its detail, whose upgrade button raises it: the hero's talent points
    /// are taken on the server, and the hero's TalentTreeRec follows, so the card names the tree
    /// the hero has put most in. A point whose point before it has not been learnt is refused, as
    /// is one past the hero's points, with the prompt the player sees, the game staying.
    /// </summary>
    [Collection("Game")]
    public class TalentTests
    {
        internal const string Talents = "UICamera/HeroTalentTreePanel(Clone)";
        private const string TalentState = GrowthTests.Card + "/FF/RightHeroInfo/Info/KBG/talentbg/TalentState";

        private readonly RunningGame mGame;

        public TalentTests(RunningGame game)
        {
            mGame = game;
        }

        private static void Raise(string hero, int point)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddString(hero);
            args.AddInt(point / 100);
            args.AddInt(point);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE, args);
        }

        private static void OpenCard(RunningGame game, string shows)
        {
            BagTests.OpenBag(game, 0, "Hero1001");
            game.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(game.FramesUntil(() => game.Tree(TalentState).Contains(shows), 60));
        }

        /// <summary>
        /// The hero's card, then its talent trees from the card's talent button.
        /// </summary>
        internal static void OpenTalents(RunningGame game)
        {
            OpenCard(game, "TalentTreeType");
            game.Run("click " + GrowthTests.Card + "/FF/RightHeroInfo/Info/KBG/talentbg/TalentBtn");
            // On the tree the hero has put most in.
            Assert.True(game.FramesUntil(() => Regex.IsMatch(game.Tree(Talents), @"TalentTree0\d\(Clone\)"), 30), game.Tree("UICamera"));
        }

        /// <summary>
        /// A point of the open tree chosen, its detail's upgrade button clicked, until the point
        /// shows its new level.
        /// </summary>
        private void Learn(int point)
        {
            string tree = Talents + "/TalentTree0" + point / 100 + "/TalentTree0" + point / 100 + "(Clone)/TalentP" + point;
            mGame.Run("click " + tree + "/Icon");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Talents + "/Detail").Contains("btnUpgrade [button]"), 30), mGame.Tree(Talents));
            mGame.Run("click " + Talents + "/Detail/btnUpgrade");
            // The point shows its first level of three.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(tree + "/Points").Contains("HeroTalentTree016"), 60), mGame.Tree(tree));
        }

        [Fact]
        public void PointsLearntFromTheirDetailTakeTheHerosTalentPointsAndTheCardNamesThatTree()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            string uid = hero.GetString("UniqueID");
            Assert.Equal(0, ServerWorld.TalentLevel(hero, 201));
            Assert.Equal(ServerWorld.HERO_TALENT_POINTS, hero.GetInt("TalentPoint"));

            OpenTalents(mGame);
            Assert.Contains("TalentP102", mGame.Tree(Talents + "/TalentTree01"));
            mGame.Run("toggle " + Talents + "/BtnToggles/Tree02");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Talents + "/TalentTree02").Contains("TalentP202"), 30), mGame.Tree(Talents));

            // The second point of tree 2 needs its first: its detail offers no upgrade, and the
            // server refuses it until that is learnt.
            mGame.Run("click " + Talents + "/TalentTree02/TalentTree02(Clone)/TalentP202/Icon");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Talents + "/Detail").Contains("btnUpgrade [button disabled]"), 30), mGame.Tree(Talents + "/Detail"));
            mGame.Refused(ServerWorld.ERROR_SKILL_NOT_FOUND, () => Raise(uid, 202));
            Assert.Equal(0, ServerWorld.TalentLevel(hero, 202));
            Assert.Equal(ServerWorld.HERO_TALENT_POINTS, hero.GetInt("TalentPoint"));
            Learn(201);
            Learn(202);
            Assert.Equal(1, ServerWorld.TalentLevel(hero, 201));
            Assert.Equal(1, ServerWorld.TalentLevel(hero, 202));
            mGame.Run("toggle " + Talents + "/BtnToggles/Tree01");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Talents + "/TalentTree01").Contains("TalentP101"), 30), mGame.Tree(Talents));
            Learn(101);
            Assert.Equal(0, hero.GetInt("TalentPoint"));
            HeroTalentDataService talents = API.DataService.Get<HeroTalentDataService>();
            Assert.True(mGame.FramesUntil(() => talents.GetTalentTreeIDByMaxNodeCount(hero.Index) == 2, 30));
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).TalentPoint == 0, 30));

            // With no points left, the point's next level is refused with the prompt; the panels
            // then close by their buttons back to the HUD, the player still in the game.
            mGame.Refused(ServerWorld.ERROR_SKILL_NOT_FOUND, () => mGame.Run("click " + Talents + "/Detail/btnUpgrade"));
            Assert.Equal(1, ServerWorld.TalentLevel(hero, 101));
            mGame.Run("click " + Talents + "/BtnClose");
            Assert.False(API.UIService.StateRunning<HeroTalentTreePanelService>());
            GrowthTests.CloseCard(mGame);
            Assert.Contains("\n  MainPanel(Clone)", mGame.Tree("UICamera"));
            Assert.NotEqual(SceneManager.SceneType.LoginScene, RunningGame.Scene);
            // The card opened again names tree 2.
            OpenCard(mGame, "TalentTreeType2");
            GrowthTests.CloseCard(mGame);
            foreach (string table in new[] { "TalentTree", "TalentPoint", "PropAttri" })
                Assert.DoesNotContain(table + "Has Exist", mGame.Log);
        }
    }
}
