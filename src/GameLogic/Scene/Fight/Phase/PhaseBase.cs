/*
 * Base for battle phases. It holds the battle they act on and declares the four native team
 * callbacks that each phase must handle, each taking a team pointer and a parameter string.
 */
using System;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Scene.Fight.Phase
{
    public abstract class PhaseBase : EventDispatcher
    {
        /// <summary>
        /// Set once by the constructor. Subclasses use it to resolve team ids.
        /// </summary>
        protected Battle battle;

        public abstract void OnBattleTeamUseSkillHandler(IntPtr pTeam, string pParams);

        public abstract void OnBattleTeamExecuteBuffHandler(IntPtr pTeam, string pParams);

        public abstract void OnBattleTeamAddBuffHandler(IntPtr pTeam, string pParams);

        public abstract void OnBattleTeamRemoveBuffHandler(IntPtr pTeam, string pParams);

        public PhaseBase(Battle battle)
        {
            this.battle = battle;
        }
    }
}
