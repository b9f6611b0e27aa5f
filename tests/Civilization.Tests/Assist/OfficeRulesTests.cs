using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Assist
{
    /// <summary>
    /// The server's rules under the offices, sent as the office panels send them: a hero takes
    /// only an open office of a hero of the role, and holds one office at a time; only the hero in an office
    /// leaves it. What is refused changes nothing.
    /// </summary>
    [Collection("Game")]
    public class OfficeRulesTests : IDisposable
    {
        private const int Tallage = (int)HeroAssistDef.OfficerType.OT_TALLAGE;
        private const int Farming = (int)HeroAssistDef.OfficerType.OT_FARMING;
        private const int Warcraft = (int)HeroAssistDef.OfficerType.OT_WARCRAFT;

        private readonly RunningGame game;

        public OfficeRulesTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>A hero that a failed test left in office leaves it, free for the tests after.</summary>
        public void Dispose()
        {
            int held = HeroIn(Tallage);
            if (held != 0)
            {
                Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE, held, Tallage);
                game.FramesUntil(() => HeroIn(Tallage) == 0, 60);
            }
        }

        private ServerRole Role
        {
            get { return game.Server.World.FindAccount(RunningGame.Account).Roles[0]; }
        }

        private int HeroIn(int officerType)
        {
            return Role.Tables[ServerWorld.OFFICER_REC].Rows[ServerWorld.OfficeRow(Role, officerType)].GetInt(2);
        }

        private static void Send(int msg, int hero, int officerType)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(hero);
            args.AddInt(officerType);
            args.AddInt((int)HeroAssistDef.AssistJobType.AJT_OFFICER);
            Helper.Net.SendCustom(msg, args);
        }

        private string State(ServerViewObj hero)
        {
            return HeroIn(Tallage) + "/" + HeroIn(Farming) + "/" + HeroIn(Warcraft) + "/" + hero.GetInt("CurOfficer") + "/" + hero.GetInt("SumState");
        }

        private void Refused(ServerViewObj hero, int code, Action send)
        {
            string before = State(hero);
            game.Refused(code, send);
            Assert.Equal(before, State(hero));
        }

        [Fact]
        public void AHeroTakesOneOpenEmptyOfficeAndOnlyItsHolderLeavesIt()
        {
            game.InGame();
            ServerViewObj hero = game.Server.World.HeroesOf(Role).Heroes.Find(h => h.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_OFFICER);
            Assert.NotNull(hero);
            Assert.Equal(0, HeroIn(Tallage));
            Assert.Equal(0, HeroIn(Farming));
            Assert.Equal(0, hero.GetInt("CurOfficer"));

            // A closed office, a hero the role has not, and leaving an office not held.
            Refused(hero, ServerWorld.ERROR_OFFICE_NOT_OPEN, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE, hero.Index, Warcraft));
            Refused(hero, ServerWorld.ERROR_HERO_NOT_FOUND, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE, 9999, Tallage));
            Refused(hero, ServerWorld.ERROR_NOT_IN_OFFICE, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE, hero.Index, Tallage));

            Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE, hero.Index, Tallage);
            // The office's row first, then the hero's office and state.
            Assert.True(game.FramesUntil(() => HeroIn(Tallage) == hero.Index && hero.GetInt("SumState") == (int)HeroAssistDef.SumState.SS_TAKEOFFICE, 60));
            Assert.Equal(Tallage, hero.GetInt("CurOfficer"));
            Assert.Equal((int)HeroAssistDef.SumState.SS_TAKEOFFICE, hero.GetInt("SumState"));

            // One office a hero; the held office leaves only with its holder.
            Refused(hero, ServerWorld.ERROR_HERO_IN_OFFICE, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE, hero.Index, Farming));
            Refused(hero, ServerWorld.ERROR_NOT_IN_OFFICE, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE, hero.Index, Farming));

            Send(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE, hero.Index, Tallage);
            Assert.True(game.FramesUntil(() => HeroIn(Tallage) == 0 && hero.GetInt("SumState") == (int)HeroAssistDef.SumState.SS_NONE, 60));
            Assert.Equal(0, hero.GetInt("CurOfficer"));
            Assert.Equal((int)HeroAssistDef.SumState.SS_NONE, hero.GetInt("SumState"));
        }
    }
}
