using System;
using System.Linq;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using Civilization.Tests.Army;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// A locked district of the main city: its guard shown on a tap, and an army of the role sent
    /// against it as the army chooser sends it.
    /// </summary>
    [Collection("Game")]
    public class DistrictTests : CityTestsBase
    {
        public DistrictTests(RunningGame game)
            : base(game)
        {
        }

        private const int District = 3;
        private const string Unlock = "UICamera/UnLockRegionPanel(Clone)/";

        /// <summary>An army of the role led by a hero, formed on the formation panel if none is.</summary>
        private ServerViewObj FormedArmy()
        {
            ServerArmies armies = game.Server.World.ArmiesOf(Role);
            ServerViewObj led = armies.Armies.FirstOrDefault(a => a.GetString("ChiefUID").Length > 0);
            if (led != null)
                return led;
            ServerHeroes heroes = game.Server.World.HeroesOf(Role);
            ServerViewObj hero = heroes.Heroes.First(h => h.GetString("ArmyUID").Length == 0);
            led = armies.Armies[0];
            VarStore open = VarStore.CreateVarStore();
            open.AddString(string.Empty);
            open.AddString(led.GetString("UniqueID"));
            open.AddInt(0);
            API.UIService.Open<FormationService>(open);
            Assert.True(game.FramesUntil(() => game.Tree(ArmyTests.Formation).Contains("Close [button]"), 100), game.Tree("UICamera"));
            VarStore data = VarStore.CreateVarStore();
            data.AddString(led.GetString("UniqueID"));
            data.AddInt(1);
            data.AddString(hero.GetString("UniqueID"));
            data.AddInt(0);
            data.AddString(game.Server.World.CityOf(Role).Uid);
            Helper.GUI.GetPanel<FormationPanel>().DispatchEvent(new UIEvent(FormationPanel.ADD_GENERAL, data));
            Assert.True(game.FramesUntil(() => led.GetString("ChiefUID").Length > 0, 60));
            game.Run("click " + ArmyTests.Formation + "/UI/Close");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("\n  FormationPanel(Clone)"), 60));
            return led;
        }

        /// <summary>The army sent against a district's guard, as the army chooser sends it (123).</summary>
        private void SendArmy(ServerViewObj army)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(1);
            args.AddInt(District);
            args.AddString(army.GetString("UniqueID"));
            args.AddString(game.Server.World.CityOf(Role).Uid);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, args);
            game.Frames(10);
        }

        /// <summary>
        /// A tap on the locked district shows its guard and offers the attack; an army with no
        /// hero can't take it, a formed one that leads as many soldiers as the guard does, and the
        /// city shows the district unlocked.
        /// </summary>
        [Fact]
        public void AFormedArmySentAgainstTheGuardUnlocksTheDistrict()
        {
            EnterCity();
            ServerViewObj army = FormedArmy();
            EnterCity();
            ServerCity city = game.Server.World.CityOf(Role);
            Assert.Equal(0, city.Areas[District]);
            game.Run("click BuildRoot/Region_" + District);
            Assert.True(game.FramesUntil(() => game.Tree(Unlock + "Area").Contains("Attack"), 30), game.Tree("UICamera"));
            Assert.Contains("Power \"" + ServerWorld.AREA_GUARD_SOLDIERS + "\"", game.Tree(Unlock + "Area/HeadInfo"));
            game.Run("click " + Unlock + "Area/Close");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("UnLockRegionPanel(Clone)"), 30));

            ServerViewObj empty = game.Server.World.ArmiesOf(Role).Armies.FirstOrDefault(a => a.GetString("ChiefUID").Length == 0);
            if (empty != null)
            {
                game.Refused(ServerWorld.ERROR_AREA_CONDITION, () => SendArmy(empty));
                Assert.Equal(0, city.Areas[District]);
            }
            SendArmy(army);
            Assert.True(game.FramesUntil(() => city.Areas[District] == ServerWorld.AREA_UNLOCKED, 60));
            MainCityDataService data = API.DataService.Get<MainCityDataService>();
            Assert.True(game.FramesUntil(() => data.bUnLockArea(District) == Civilization.Logic.InnerCity.RegionState.UNLOCKED, 60));
        }
    }
}
