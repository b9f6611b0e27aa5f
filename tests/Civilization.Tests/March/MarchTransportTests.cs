/*
 * Checks that the transport service reports an army's carrying limit and sends cargo on a march.
 * The first test asks for the limit, then sends one cargo past it and one at it. The over-limit
 * send leaves only a log line and no march. The exact send marches to the rival's city and comes
 * home with no battle. MarchTests' helpers set up the army at home and the rival city on the map,
 * and Cargo builds the payload both sends share.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.March
{
    /// <summary>
    /// Transports (MarchTransPortService, 307/406): the transport panel asks what an army can
    /// carry, and the march it sends carries its cargo to the city and back; a cargo past what
    /// the army carries is refused.
    /// </summary>
    [Collection("Game")]
    public class MarchTransportTests
    {
        private readonly RunningGame game;

        public MarchTransportTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AnArmyCarriesWhatItsSoldiersCanAndNoMore()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            MarchTransPortService transport = API.DataService.Get<MarchTransPortService>();
            // The limit starts at -1 so the wait below can tell an answered query from one not yet
            // answered, since any real limit is zero or more.
            long limit = -1;
            transport.QueryTransPortLimit(army.GetString("UniqueID"), l => limit = l);
            Assert.True(game.FramesUntil(() => limit >= 0, 60));
            // Casting to long before multiplying keeps a large soldier count times the per-soldier
            // load from overflowing int.
            Assert.Equal((long)army.GetInt("SoldierCountMax") * ServerWorld.TRANSPORT_PER_SOLDIER, limit);
            // A positive limit makes both sends meaningful: at zero, the exact cargo would carry
            // nothing.
            Assert.True(limit > 0);

            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                ServerWorld.WorldCity city = MarchTests.RivalCity(game, rival);
                // The refusal shows only in the game's log, so the test reads the log and then
                // checks that the server holds no march.
                transport.TransPort(Cargo(army, limit + 1, city, role));
                Assert.True(game.FramesUntil(() => game.Log.Contains("past the load of " + army.GetString("UniqueID")), 60));
                Assert.Empty(game.Server.World.Marches);

                transport.TransPort(Cargo(army, limit, city, role));
                Assert.True(game.FramesUntil(() => game.Server.World.Marches.Exists(m => m.Army == army), 100), game.Log);
                ServerMarch march = game.Server.World.Marches.Find(m => m.Army == army);
                Assert.Equal((int)MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT, march.Type);
                // The march keeps the cargo values exactly as Cargo sent them: 1 and then the
                // amount.
                Assert.Equal(new List<long> { 1, limit }, march.Cargo);
                Assert.Equal(new[] { city.X, city.Y }, march.To);
                Assert.True(game.FramesUntil(() => API.DataService.Get<MarchingRecordService>().MineArmy.Count == 1, 100));
                Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
                // A transport fights nothing, so no battle is left computing once it is home.
                Assert.Equal(0, game.Server.World.BattlesComputing);
            }
        }

        /// <summary>
        /// A waiting caller that asks again for the same army from its answer, as a countdown
        /// refreshes itself, hears back from the next reply, not at once with the old value.
        /// </summary>
        [Fact]
        public void AQueryAskedFromItsOwnAnswerWaitsForTheNextReply()
        {
            string uid = MarchTests.ArmyAtHome(game).GetString("UniqueID");
            MarchTransPortService transport = API.DataService.Get<MarchTransPortService>();
            // Both frame numbers stay at -1 until their callbacks run.
            int first = -1;
            int second = -1;
            transport.QueryTransPortLimit(uid, l =>
            {
                first = UnityEngine.Time.frameCount;
                // If this nested query were answered at once from the reply already in hand,
                // second would equal first.
                transport.QueryTransPortLimit(uid, m => second = UnityEngine.Time.frameCount);
            });
            Assert.True(game.FramesUntil(() => second >= 0, 60));
            Assert.True(second > first, first + " " + second);
        }

        /// <summary>What ChooseArmyLogicWorldMap hands the transport: army, cargo pairs, path.</summary>
        private static VarStore Cargo(ServerViewObj army, long amount, ServerWorld.WorldCity city, ServerRole role)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddString(army.GetString("UniqueID"));
            // This 2 counts the two Int64 values that follow, and the 4 further down counts the
            // four coordinates after it: home x and y, then target x and y.
            store.AddInt(2);
            store.AddInt64(1);
            store.AddInt64(amount);
            store.AddInt(4);
            store.AddInt(role.MainCityX);
            store.AddInt(role.MainCityY);
            store.AddInt(city.X);
            store.AddInt(city.Y);
            return store;
        }
    }
}
