/*
 * Sends the city's building and reserves messages as its panels would and checks how the
 * in-process server applies or refuses them. Each test enters the city through CityTestsBase and
 * then inspects the server's city directly: build queue, plot timers and levels, district unlocks,
 * recruit batches and the role's resources. Refused wraps a send and expects the named error code.
 * Tests that start a build or recruitment cancel it again, so the shared city is left with an
 * empty queue, and the resource test restores the row it replaces.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The rules the server holds a city to, sent as the city's panels send them: the build queue's
    /// limit, what a role can pay, the free finish's reach, and the reserves' limits.
    /// </summary>
    [Collection("Game")]
    public class CityRulesTests : CityTestsBase
    {
        public CityRulesTests(RunningGame game)
            : base(game)
        {
        }

        /// <summary>
        /// These are the plots and building types the tests address. The locked-district test
        /// expects building on LumberChunk to fail while district LockedArea reads 0.
        /// </summary>
        private const int LockedArea = 2, LumberChunk = 6, LumberType = 9, TaxationChunk = 2, TaxationType = 12, CampChunk = 3, CampType = 2, TechChunk = 4, TechType = 16;

        /// <summary>
        /// The city is looked up on each use, so it always reflects the server's current city.
        /// </summary>
        private ServerCity City
        {
            get { return game.Server.World.CityOf(Role); }
        }

        /// <summary>A building message (104) as the city's panels send it: operation, type, plot, then the rest.</summary>
        private void Building(int op, int type, int chunk, int item = 0)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(op);
            args.AddInt(type);
            args.AddInt(chunk);
            // Only operation 3 carries an extra value, placed before the city uid, and the
            // free-finish test sends -2 there.
            if (op == 3)
                args.AddInt(item);
            args.AddString(City.Uid);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, args);
            // Ten frames give the message time to reach the server, and tests that need the result
            // still poll.
            game.Frames(10);
        }

        private long Timer(int chunk)
        {
            // TimerEnd is 0 on a plot with no running build, as the refused cases assert.
            return City.Find(chunk).TimerEnd;
        }

        [Fact]
        public void TwoBuildsAtOnceAndNoThird()
        {
            EnterCity();
            Assert.Empty(City.Queue);
            // Resource 1 is read first and must be back at this value once operation 2 has emptied
            // the queue.
            long crop = ServerWorld.ResourceOf(Role, 1);
            Building(1, TechType, TechChunk);
            Building(1, CampType, CampChunk);
            Assert.True(game.FramesUntil(() => City.Queue.Count == 2, 60));
            // The queue keeps plots in the order their builds were started.
            Assert.Equal(new[] { TechChunk, CampChunk }, City.Queue.ToArray());
            Assert.True(Timer(TechChunk) > 0 && Timer(CampChunk) > 0);

            // A third build while two are running is refused, and the taxation plot gets no timer.
            game.Refused(ServerWorld.ERROR_BUILD_QUEUE_FULL, () => Building(1, TaxationType, TaxationChunk));
            Assert.Equal(0, Timer(TaxationChunk));
            Assert.Equal(2, City.Queue.Count);

            Building(2, TechType, TechChunk);
            Building(2, CampType, CampChunk);
            Assert.True(game.FramesUntil(() => City.Queue.Count == 0, 60));
            Assert.Equal(crop, ServerWorld.ResourceOf(Role, 1));
        }

        [Fact]
        public void NoUpgradeTheRoleCannotPayFor()
        {
            EnterCity();
            ServerTable resources = Role.Tables[ServerWorld.RESOURCE_REC];
            // Row 3 is replaced by a copy whose column 1 is one less than the next tech level's
            // cost of resource 4, for example 999 against a cost of 1000. The original row is put
            // back in finally.
            VarStore stone = resources.Rows[3];
            VarStore poor = VarStore.CreateVarStore();
            for (int c = 0; c < stone.GetCount(); c++)
            {
                if (c == 1)
                    poor.AddInt64(ServerWorld.BuildCost(City.Find(TechChunk).Level + 1, 4) - 1);
                else
                    poor.AddVar(stone.GetVar(c));
            }
            resources.Rows[3] = poor;
            try
            {
                long crop = ServerWorld.ResourceOf(Role, 1);
                // A refused upgrade takes nothing, so resource 1 must also be unchanged.
                game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => Building(1, TechType, TechChunk));
                Assert.Equal(0, Timer(TechChunk));
                Assert.Equal(crop, ServerWorld.ResourceOf(Role, 1));
            }
            finally
            {
                resources.Rows[3] = stone;
            }
        }

        [Fact]
        public void NothingIsBuiltInALockedDistrict()
        {
            EnterCity();
            // With the district at 0, the refusal leaves no building on the plot and nothing
            // queued.
            Assert.Equal(0, City.Areas[LockedArea]);
            game.Refused(ServerWorld.ERROR_AREA_LOCKED, () => Building(1, LumberType, LumberChunk));
            Assert.Null(City.Find(LumberChunk));
            Assert.Empty(City.Queue);
        }

        /// <summary>A reserves message (105): recruit (1) with a count, or cancel (2).</summary>
        private void Reserves(int op, int campType, int count = 0)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(op);
            args.AddInt(campType);
            args.AddString(City.Uid);
            if (op == 1)
                args.AddInt(count);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF, args);
            game.Frames(10);
        }

        [Fact]
        public void ReservesOneBatchAtATimeWithinTheCampsBatchAndCancelGivesTheCostBack()
        {
            EnterCity();
            // A recruitment left running in the shared city is cancelled first, because a running
            // one would make the next request busy.
            if (City.Recruits.Exists(r => r.Type == CampType && r.End > 0))
                Reserves(2, CampType);
            Assert.True(game.FramesUntil(() => !City.Recruits.Exists(r => r.Type == CampType && r.End > 0), 60));
            long wood = ServerWorld.ResourceOf(Role, 2);
            // The camp allows RECRUIT_BATCH_PER_LEVEL per camp level, for example 30 at 10 per
            // level and level 3. Both one more than that and zero are refused.
            int batch = ServerWorld.RECRUIT_BATCH_PER_LEVEL * City.Find(CampChunk).Level;

            game.Refused(ServerWorld.ERROR_RECRUIT_COUNT, () => Reserves(1, CampType, batch + 1));
            game.Refused(ServerWorld.ERROR_RECRUIT_COUNT, () => Reserves(1, CampType, 0));
            Assert.DoesNotContain(City.Recruits, r => r.Type == CampType && r.End > 0);

            Reserves(1, CampType, batch);
            // A camp runs one batch at a time, so a second request while one runs is refused as
            // busy.
            game.Refused(ServerWorld.ERROR_RECRUIT_BUSY, () => Reserves(1, CampType, 1));
            Assert.True(game.FramesUntil(() => City.Recruits.Exists(r => r.Type == CampType && r.End > 0), 60));
            ServerRecruit recruit = City.Recruits.Find(r => r.Type == CampType && r.End > 0);
            Assert.Equal(batch, recruit.Count);
            Assert.Single(City.Recruits, r => r.Type == CampType && r.End > 0);
            // Resource 2 drops by RECRUIT_COST per recruit, and cancelling gives it all back.
            Assert.Equal(wood - ServerWorld.RECRUIT_COST * batch, ServerWorld.ResourceOf(Role, 2));

            Reserves(2, CampType);
            Assert.True(game.FramesUntil(() => !City.Recruits.Exists(r => r.Type == CampType && r.End > 0), 60));
            Assert.Equal(wood, ServerWorld.ResourceOf(Role, 2));
        }

        [Fact]
        public void FreeFinishOnlyWithinFreeTimeAndOnlyOfARunningBuild()
        {
            EnterCity();
            int level = City.Find(TechChunk).Level;
            // With no build running on the tech plot, the free finish is refused and the level
            // stays.
            game.Refused(ServerWorld.ERROR_BUILD_NOT_RUNNING, () => Building(3, TechType, TechChunk, -2));
            Assert.Equal(level, City.Find(TechChunk).Level);

            // Level 2 takes no longer than the free finish reaches: it ends at once.
            if (level < 2)
            {
                Assert.True(ServerWorld.BuildSeconds(2) <= ServerWorld.FREE_SPEED_UP_SECONDS);
                Building(1, TechType, TechChunk);
                // The free finish is sent only once a timer is running, since a plot without one
                // is refused as shown above.
                Assert.True(game.FramesUntil(() => Timer(TechChunk) > 0, 60));
                Building(3, TechType, TechChunk, -2);
                Assert.True(game.FramesUntil(() => Timer(TechChunk) == 0, 60));
                Assert.Equal(2, City.Find(TechChunk).Level);
            }
            // Level 3 takes longer: the free finish is refused until it is within reach.
            Assert.True(ServerWorld.BuildSeconds(3) > ServerWorld.FREE_SPEED_UP_SECONDS);
            level = City.Find(TechChunk).Level;
            Building(1, TechType, TechChunk);
            // A build longer than the free reach gets RESOURCE_LACK, and it keeps running at the
            // same level.
            game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => Building(3, TechType, TechChunk, -2));
            Assert.True(Timer(TechChunk) > 0);
            Assert.Equal(level, City.Find(TechChunk).Level);
            // The running build is cancelled so the queue is empty for the other tests.
            Building(2, TechType, TechChunk);
            Assert.True(game.FramesUntil(() => City.Queue.Count == 0, 60));
        }
    }
}
