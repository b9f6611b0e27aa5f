using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 16, a hero's talents: the talent button of the hero's card opens its talent trees
    /// (HeroTalentTreePanel, which asks the server for each tree's points, 304/404); points raised
    /// as a point's upgrade button sends them take the hero's talent points on the server, and the
    /// hero's TalentTreeRec follows, so the card names the tree the hero has put most in. A point
    /// whose point before it has not been learnt is refused.
    /// </summary>
    [Collection("Game")]
    public class TalentTests
    {
        private const string Talents = "UICamera/HeroTalentTreePanel(Clone)";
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
            Helper.Net.SendCustom(304, args);
        }

        private void OpenCard(string shows)
        {
            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(TalentState).Contains(shows), 60));
        }

        [Fact]
        public void PointsRaisedInATreeTakeTheHerosTalentPointsAndTheCardNamesThatTree()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            string uid = hero.GetString("UniqueID");
            Assert.Equal(0, ServerWorld.TalentLevel(hero, 201));
            Assert.Equal(ServerWorld.HERO_TALENT_POINTS, hero.GetInt("TalentPoint"));

            OpenCard("TalentTreeType1");
            mGame.Run("click " + GrowthTests.Card + "/FF/RightHeroInfo/Info/KBG/talentbg/TalentBtn");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("HeroTalentTreePanel(Clone)"), 30));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Talents).Contains("TalentTree01(Clone)"), 30));

            // The second point of tree 2 needs its first: refused until that is learnt.
            Raise(uid, 202);
            mGame.Frames(20);
            Assert.Equal(0, ServerWorld.TalentLevel(hero, 202));
            Assert.Equal(ServerWorld.HERO_TALENT_POINTS, hero.GetInt("TalentPoint"));
            Raise(uid, 201);
            Assert.True(mGame.FramesUntil(() => ServerWorld.TalentLevel(hero, 201) == 1, 60));
            Raise(uid, 202);
            Assert.True(mGame.FramesUntil(() => ServerWorld.TalentLevel(hero, 202) == 1, 60));
            Assert.Equal(ServerWorld.HERO_TALENT_POINTS - 2, hero.GetInt("TalentPoint"));
            HeroTalentDataService talents = API.DataService.Get<HeroTalentDataService>();
            Assert.True(mGame.FramesUntil(() => talents.GetTalentTreeIDByMaxNodeCount(hero.Index) == 2, 30));
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).TalentPoint == ServerWorld.HERO_TALENT_POINTS - 2, 30));

            mGame.Run("click " + Talents + "/BtnClose");
            Assert.False(API.UIService.StateRunning<HeroTalentTreePanelService>());
            GrowthTests.CloseCard(mGame);
            // The card opened again names tree 2.
            OpenCard("TalentTreeType2");
            GrowthTests.CloseCard(mGame);
        }
    }
}
