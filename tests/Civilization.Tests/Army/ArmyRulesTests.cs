/*
 * Checks on the in-process server and the client together that a hero leads at most one army and
 * that removing an army's general frees the hero. The test opens the formation panel through the
 * UI service the way the army panel does. It makes sure some army is led, assigning the first hero
 * if none is. It then tries to put that leader over a second army and expects a refusal. Finally
 * it removes the general and waits until the server's view objects and the client's general and
 * army services all show the hero free.
 */
using System.Linq;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Army
{
    /// <summary>
    /// The rules armies rest on (201): a hero leads one army at a time, and an army dissolved
    /// frees its hero, on the server and in the client's hero list.
    /// </summary>
    [Collection("Game")]
    public class ArmyRulesTests
    {
        private readonly RunningGame mGame;

        public ArmyRulesTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// Dispatches a formation event to the open FormationPanel with the payload that event
        /// expects. ADD_GENERAL sends the army, a flag, the hero, another flag and the city. Any
        /// other id sends the city, the army and a flag, so the hero argument is ignored there.
        /// </summary>
        private static void Send(int id, string army, string hero, string city)
        {
            VarStore data = VarStore.CreateVarStore();
            if (id == FormationPanel.ADD_GENERAL)
            {
                data.AddString(army);
                data.AddInt(1);
                data.AddString(hero);
                data.AddInt(0);
                data.AddString(city);
            }
            else
            {
                data.AddString(city);
                data.AddString(army);
                data.AddInt(1);
            }
            Helper.GUI.GetPanel<FormationPanel>().DispatchEvent(new UIEvent(id, data));
        }

        [Fact]
        public void AHeroLeadsOneArmyAndTheArmyDissolvedFreesIt()
        {
            mGame.InGame();
            ServerRole role = ArmyTests.Role(mGame);
            ServerArmies armies = mGame.Server.World.ArmiesOf(role);
            ServerHeroes heroes = mGame.Server.World.HeroesOf(role);
            string city = mGame.Server.World.CityOf(role).Uid;

            // The formation panel as the army panel opens it for an army.
            VarStore open = VarStore.CreateVarStore();
            // The payload matches what the army panel passes: an empty string, the army's uid,
            // then 0.
            open.AddString(string.Empty);
            open.AddString(armies.Armies[0].GetString("UniqueID"));
            open.AddInt(0);
            API.UIService.Open<FormationService>(open);
            // A Close button appearing in the panel's tree marks the panel as built.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(ArmyTests.Formation).Contains("Close [button]"), 100));

            // A non-empty ChiefUID marks a led army. The shared game may already hold one from
            // earlier tests, so a new one is made only when none exists.
            ServerViewObj led = armies.Armies.FirstOrDefault(a => a.GetString("ChiefUID").Length > 0);
            if (led == null)
            {
                led = armies.Armies[0];
                Send(FormationPanel.ADD_GENERAL, led.GetString("UniqueID"), heroes.Heroes[0].GetString("UniqueID"), city);
                // This waits for both sides of the link: the army's chief and the hero's army.
                Assert.True(mGame.FramesUntil(() => led.GetString("ChiefUID").Length > 0 && heroes.Heroes[0].GetString("ArmyUID").Length > 0, 60));
            }
            string armyUid = led.GetString("UniqueID");
            ServerViewObj leader = heroes.FindHero(led.GetString("ChiefUID"));

            // The refusal check needs an army with no chief and is skipped when every army is led.
            ServerViewObj other = armies.Armies.FirstOrDefault(a => a.GetString("ChiefUID").Length == 0);
            if (other != null)
            {
                // The server must answer with ERROR_HERO_IN_ARMY and change neither the other army
                // nor the leader's link.
                mGame.Refused(ServerWorld.ERROR_HERO_IN_ARMY, () => Send(FormationPanel.ADD_GENERAL, other.GetString("UniqueID"), leader.GetString("UniqueID"), city));
                Assert.Equal(string.Empty, other.GetString("ChiefUID"));
                Assert.Equal(armyUid, leader.GetString("ArmyUID"));
            }

            // Formed is compared with the client's count of armies with a general, and removing
            // the general must lower both by one, for example from 3 to 2.
            int formed = armies.Formed;
            // CHANGE_GENERAL with no hero clears the army's general on the server.
            Send(FormationPanel.CHANGE_GENERAL, armyUid, null, city);
            Assert.True(mGame.FramesUntil(() => leader.GetString("ArmyUID").Length == 0 && led.GetString("ChiefUID").Length == 0, 60));
            Assert.Equal(formed - 1, armies.Formed);
            GeneralInfoService generals = API.DataService.Get<GeneralInfoService>();
            // The client's general list trails the server, so the hero's strArmyID is polled until
            // it is empty.
            Assert.True(mGame.FramesUntil(() => generals.GetGenerals.First(g => g.strUID == leader.GetString("UniqueID")).strArmyID == string.Empty, 60));
            Assert.Equal(formed - 1, API.DataService.Get<ArmyInfoService>().GetHasGeneralCount());

            mGame.Run("click " + ArmyTests.Formation + "/UI/Close");
            // Panels sit two spaces deep under UICamera in the tree, so matching the newline and
            // indent checks that the panel itself is gone.
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  FormationPanel(Clone)"), 60));
        }
    }
}
