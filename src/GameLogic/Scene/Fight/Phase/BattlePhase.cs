/*
 * Handles native battle callbacks during the main battle by applying each one to its team at once.
 * Each handler ignores a zero team pointer, looks the team up by the id read from the pointer and
 * requires a non-empty parameter string. It then parses only the first resolved parameter as an
 * int id. Nothing is buffered here, unlike the preparation phase, which queues the same callbacks
 * for timed playback.
 */
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Scene.Fight.Phase
{
    public class BattlePhase : PhaseBase
    {
        public BattlePhase(Battle battle) : base(battle)
        {

        }

        public override void OnBattleTeamUseSkillHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                // If the battle does not know the team id, or the params are empty, the callback
                // is dropped without any log.
                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        // With resolved params such as ["1001", "5"], skill 1001 is played and the
                        // later entries are ignored.
                        int skillId = API.StringHelper.IntParse(param[0]);
                        team.PlaySkill(skillId);
                    }
                }
            }
        }

        public override void OnBattleTeamExecuteBuffHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        // The buff runs on the team right away, using the same first-parameter
                        // parse as the skill handler.
                        int buffId = API.StringHelper.IntParse(param[0]);
                        team.ExecuteBuff(buffId);
                    }
                }
            }
        }

        public override void OnBattleTeamAddBuffHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        int buffId = API.StringHelper.IntParse(param[0]);
                        // The add and remove handlers pass the parsed id to Team unchanged.
                        team.AddBuff(buffId);
                    }
                }
            }
        }

        public override void OnBattleTeamRemoveBuffHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);

                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        int buffId = API.StringHelper.IntParse(param[0]);
                        team.RemoveBuff(buffId);
                    }
                }
            }
        }
    }
}
