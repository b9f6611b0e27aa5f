using System.Linq;
using Civilization.Tests.Army;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Troops
{
    /// <summary>
    /// Job 7: an army's conscription button in the formation panel opens the refill panel
    /// (RecruitPanel), which fills the army's heroes from the city's reserves.
    /// </summary>
    [Collection("Game")]
    public class RefillTests
    {
        internal const string Refill = "UICamera/RecruitPanel(Clone)";

        private readonly RunningGame mGame;

        public RefillTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// An army of the role with a chief, the role's armies home: the first formed one, or one
        /// formed now by dragging a free hero's card onto the create slot.
        /// </summary>
        internal static ServerViewObj FormedArmy(RunningGame game)
        {
            March.MarchTests.ArmiesHome(game);
            ServerRole role = ArmyTests.Role(game);
            ServerArmies armies = game.Server.World.ArmiesOf(role);
            ServerViewObj army = armies.Armies.FirstOrDefault(a => a.GetString("ChiefUID").Length > 0);
            if (army != null)
                return army;
            ServerViewObj hero = game.Server.World.HeroesOf(role).Heroes.First(h => h.GetString("ArmyUID").Length == 0);
            ArmyTests.OpenArmyPanel(game);
            game.Click(ArmyTests.ArmyPanel + "/CreatArmy");
            Assert.True(game.FramesUntil(() => game.Tree(ArmyTests.Formation).Contains(hero.GetString("UniqueID")), 100));
            ArmyTests.DragCardToCreateSlot(game, hero.GetString("UniqueID"));
            game.Click(ArmyTests.Formation + "/UI/CreatPanel/GeneralInfo/CreatBtn");
            Assert.True(game.FramesUntil(() => armies.OfHero(hero.GetString("UniqueID")) != null, 100));
            game.Click(ArmyTests.Formation + "/UI/Close");
            game.Click(ArmyTests.ArmyPanel + "/Close");
            return armies.OfHero(hero.GetString("UniqueID"));
        }

        /// <summary>
        /// The army panel's row of the army the chief leads (the row shows the chief's name), and
        /// the formation panel it opens.
        /// </summary>
        internal static void OpenArmy(RunningGame game, ServerViewObj chief)
        {
            ArmyTests.OpenArmyPanel(game);
            Assert.True(game.FramesUntil(() => game.Tree(ArmyTests.ArmyPanel).Contains("Cell(Clone)"), 100));
            string[] rows = game.Tree(ArmyTests.ArmyPanel + "/LoopVerticalScrollRect").Split("\n  Cell(Clone)");
            int row = System.Array.FindIndex(rows, r => r.Contains("\"HeroSuit_" + chief.GetInt("CharacterSuitID") + "\"")) - 1;
            game.Click(ArmyTests.ArmyPanel + "/LoopVerticalScrollRect/Cell(Clone)[" + row + "]/BaseHero/Hero/Component/imgFrame");
            Assert.True(game.FramesUntil(() => game.Tree(ArmyTests.Formation).Contains("BtnDissolve [button]"), 100));
        }

        /// <summary>
        /// The army's chief, emptied of soldiers, and its type's reserves in the city set to
        /// reserves; then the army panel's row of the army, and the formation panel's conscription
        /// button to the refill panel.
        /// </summary>
        internal static ServerViewObj OpenRefill(RunningGame game, long reserves)
        {
            ServerViewObj army = FormedArmy(game);
            ServerRole role = ArmyTests.Role(game);
            ServerViewObj chief = game.Server.World.HeroesOf(role).FindHero(army.GetString("ChiefUID"));
            chief.SetProp("SoldierCount", Civilization.Core.Var.VAR_TYPE.VAR_TYPE_INT, 0);
            // The army's other heroes (a trade army has five) are full, so the gap is the chief's.
            foreach (ServerViewObj other in game.Server.World.HeroesOf(role).Heroes.Where(h => h != chief && h.GetString("ArmyUID") == army.GetString("UniqueID")))
                other.SetProp("SoldierCount", Civilization.Core.Var.VAR_TYPE.VAR_TYPE_INT, other.GetInt("SoldierCountMax"));
            game.Server.World.CityOf(role).Reserves[ServerWorld.ReserveOf(chief)] = reserves;
            OpenArmy(game, chief);
            // Conscription opens to an army short of its troops.
            Assert.True(game.FramesUntil(() => game.Tree(ArmyTests.Formation).Contains("Conscription [button]"), 100));
            game.Click(ArmyTests.Formation + "/UI/ShowPanel/Conscription");
            Assert.True(game.FramesUntil(() => game.Tree(Refill).Contains("txtTroops \"0(+"), 100));
            return chief;
        }

        internal static void CloseAll(RunningGame game)
        {
            foreach (string panel in new[] { Refill + "/UI", "UICamera/SaveArmyPanel(Clone)", ArmyTests.Formation + "/UI", ArmyTests.ArmyPanel })
            {
                if (game.Tree("UICamera").Contains("\n  " + panel.Split('/')[1]))
                    game.Click(panel + "/Close");
            }
        }

        [Fact]
        public void RefillFillsTheChiefFromTheReservesAndClosesWhenFull()
        {
            mGame.InGame();
            ServerRole role = ArmyTests.Role(mGame);
            long crop = ServerWorld.ResourceOf(role, 1);
            ServerViewObj chief = OpenRefill(mGame, 300);
            int max = chief.GetInt("SoldierCountMax");

            // The panel offers the whole gap, within the reserves, and its crop and wood.
            string shown = mGame.Tree(Refill);
            Assert.Contains("txtTroops \"0(+" + max + ")/" + max + "\"", shown);
            Assert.Contains("Num \"" + max + "/", shown);
            mGame.Click(Refill + "/UI/btnSureRecruit");

            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  RecruitPanel(Clone)"), 100), mGame.Tree(Refill));
            Assert.Equal(max, chief.GetInt("SoldierCount"));
            Assert.Equal(300 - max, mGame.Server.World.CityOf(role).Reserves[ServerWorld.ReserveOf(chief)]);
            Assert.Equal(crop - ServerWorld.REFILL_COST * max, ServerWorld.ResourceOf(role, 1));
            CloseAll(mGame);
        }

        [Fact]
        public void RefillPastTheReservesIsHeldToThemAndRefusedOnceTheyAreSpent()
        {
            mGame.InGame();
            ServerViewObj chief = OpenRefill(mGame, 30);
            ServerRole role = ArmyTests.Role(mGame);

            // More than the reserves typed in is held to them.
            mGame.Run("type " + Refill + "/UI/Item1/Has/InputField 80");
            Assert.Contains("txtTroops \"0(+30)/", mGame.Tree(Refill));

            // Reserves spent elsewhere meanwhile: the server refuses the refill, and nothing moves.
            mGame.Server.World.CityOf(role).Reserves[ServerWorld.ReserveOf(chief)] = 10;
            mGame.Refused(ServerWorld.ERROR_REFILL_RESERVES, () => mGame.Click(Refill + "/UI/btnSureRecruit"));
            Assert.Equal(0, chief.GetInt("SoldierCount"));
            Assert.Equal(10, mGame.Server.World.CityOf(role).Reserves[ServerWorld.ReserveOf(chief)]);
            Assert.Contains("\n  RecruitPanel(Clone)", mGame.Tree("UICamera"));
            CloseAll(mGame);
        }
    }
}
