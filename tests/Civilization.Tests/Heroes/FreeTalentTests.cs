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
    /// Job 16, free talents: the fourth tab of the talent trees, opened from the hero's card, shows
    /// the hero's free slots (TalentBookConfig); an open slot opens the books to learn
    /// (TalentTreeLearnPanel), and the book chosen and learnt there (327) takes the slot on the
    /// server and is spent from the bag, which the tab then shows. A slot the hero's level has not
    /// reached is refused.
    /// </summary>
    [Collection("Game")]
    public class FreeTalentTests
    {
        private const string Talents = TalentTests.Talents;
        private const string Learn = "UICamera/TalentTreeLearn(Clone)";

        private readonly RunningGame mGame;

        public FreeTalentTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void ABookLearntInAnOpenSlotTakesItAndIsSpent()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            int books = held.Amount("TalentBook1001");
            Assert.True(books >= 1 && hero.GetInt("Level") < 50);
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles.Single();
            long copper = mGame.Server.World.Copper(role);

            TalentTests.OpenTalents(mGame);
            mGame.Run("toggle " + Talents + "/BtnToggles/Tree04");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Talents).Contains("TalentTree04(Clone)"), 30), mGame.Tree(Talents));
            const string Slots = Talents + "/TalentTree04/TalentTree04(Clone)/Sub/Scroll";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Slots).Contains("Lock"), 30), mGame.Tree(Talents));
            mGame.Run("click " + Slots + "/Cell(Clone)/Frame");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("TalentTreeLearn(Clone)"), 30));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Learn + "/ToLearn/IconScroll").Contains("Cell(Clone)"), 30));
            mGame.Run("click " + Learn + "/ToLearn/IconScroll/Cell(Clone)/Frame");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Learn + "/Detail").Contains("btnUpgrade [button]"), 30), mGame.Tree(Learn + "/Detail"));
            mGame.Run("click " + Learn + "/Detail/btnUpgrade");
            Assert.True(mGame.FramesUntil(() => mGame.Server.World.FreeTalentsOf(hero).ContainsKey(0), 60));
            Assert.Equal("TalentBook1001", mGame.Server.World.FreeTalentsOf(hero)[0]);
            Assert.Equal(books - 1, held.Amount("TalentBook1001"));
            Assert.False(API.UIService.StateRunning<TalentTreeLearnPanelService>());
            Assert.Equal(copper - 100, mGame.Server.World.Copper(role));
            // The tab shows the book in its slot.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Slots + "/Cell(Clone)").Contains("UnLockTxt \"TalentBook1001\""), 30), mGame.Tree(Slots));

            // The second slot opens at level 50: a book sent for it is refused.
            VarStore learn = VarStore.CreateVarStore();
            learn.AddInt(0);
            learn.AddString(hero.GetString("UniqueID"));
            learn.AddInt(1);
            learn.AddString("TalentBook1001");
            mGame.Refused(ServerWorld.ERROR_TALENT_BOOK, () => Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, learn));
            Assert.False(mGame.Server.World.FreeTalentsOf(hero).ContainsKey(1));
            Assert.Equal(books - 1, held.Amount("TalentBook1001"));

            mGame.Run("click " + Talents + "/BtnClose");
            Assert.False(API.UIService.StateRunning<HeroTalentTreePanelService>());
            GrowthTests.CloseCard(mGame);
        }
    }
}
