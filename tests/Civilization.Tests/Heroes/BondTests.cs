/*
 * Exercises bond activation by a direct message and through the UI, in the game shared by the
 * "Game" collection. Hero1002 is obtained first if the role lacks it. Then bond 1 of Hero1001 is
 * checked at level 0, and a direct request for level 2 must be refused. Last, the hero card's
 * legend and handbook panels lead to the activate button, and the test waits for level 1 on the
 * server and then in the client's bond record.
 */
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
    /// Job 15, a hero's bonds: the legend button of the hero's card shows its story and, behind
    /// the handbook button, its bonds (HeroBondLevel); with every hero of a bond held, the bond's
    /// activate button (142) gives the hero the bond's first level on the server, and the client's
    /// bond record follows. A level above the next is refused.
    /// </summary>
    [Collection("Game")]
    public class BondTests
    {
        private const string Legend = GrowthTests.Card + "/FF/LegendInfo";

        private readonly RunningGame mGame;

        public BondTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// Sends the bond message with a leading 0, the hero's unique id, the bond id and the
        /// wanted level, so tests can ask for levels the UI would not offer.
        /// </summary>
        private static void Activate(string hero, int bond, int level)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddString(hero);
            args.AddInt(bond);
            args.AddInt(level);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BOND, args);
        }

        [Fact]
        public void TheBondsActivateButtonGivesTheHeroTheBondsFirstLevel()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            // An earlier test in the collection may already have made Hero1002, so ten fragments
            // are used only when it is missing, and the new-hero card is closed before the bag
            // opens.
            if (!held.Heroes.Any(h => h.GetString("Config") == "Hero1002"))
            {
                API.DataService.Get<MaterialInfoService>().SendUseItem("Frag1002", 10, string.Empty);
                Assert.True(mGame.FramesUntil(() => held.Heroes.Any(h => h.GetString("Config") == "Hero1002"), 60));
                BagTests.CloseNewHeroCard(mGame);
            }
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            // Starting at 0 makes the level-2 request below skip a level, and makes the later wait
            // for 1 show the button's effect.
            Assert.Equal(0, ServerWorld.BondLevel(hero, 1));

            // Level 2 before level 1: refused.
            mGame.Refused(ServerWorld.ERROR_BOND_CONDITION, () => Activate(hero.GetString("UniqueID"), 1, 2));
            Assert.Equal(0, ServerWorld.BondLevel(hero, 1));

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(GrowthTests.Card + "/FF/Controls1").Contains("Legend [button]"), 60));
            mGame.Run("click " + GrowthTests.Card + "/FF/Controls1/Choice/SubBtns/Legend");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Legend).Contains("HandBookBtn"), 60), mGame.Tree(Legend));
            mGame.Run("click " + Legend + "/LegendContent/HandBookBtn");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Legend + "/HandBook").Contains("ActiveBondBtn [button]"), 60), mGame.Tree(Legend));
            mGame.Run("click " + Legend + "/HandBook/LoopScrollRect/Cell(Clone)/Layout/CurrentBond/ActiveBondBtn");
            Assert.True(mGame.FramesUntil(() => ServerWorld.BondLevel(hero, 1) == 1, 60), mGame.Tree(Legend));
            HeroBondDataService bonds = API.DataService.Get<HeroBondDataService>();
            // The client record follows the server; `?.` treats a missing bond 1 record as not
            // yet, so the wait keeps polling instead of throwing.
            Assert.True(mGame.FramesUntil(() => bonds.GetBondRecord(hero.Index).GetDataByBondID(1)?.BondLv == 1, 60));

            mGame.Run("click " + Legend + "/btnClose");
            GrowthTests.CloseCard(mGame);
        }
    }
}
