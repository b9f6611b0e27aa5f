/*
 * Converts a battle report carried in chat into a BattleReportUnit. TurnToReportUnitData copies
 * the ids, result and D across, then fills the unit's role side and enemy side from either the
 * Attack fields or the Defend fields, depending on BattleSubType.
 */
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Chat
{
	public class BattleReprotChatData
	{
        public string SenderUID;

		public string BattleUID;

		public int BattleType;

		public int BattleSubType;

		public int Result;

		public string Attack;

		public string AttackGuild;

		public string AttackHero;

		public int AF;

		public int ASS;

		public string Defend;

		public string DefendGuild;

		public string DefendHero;

		public int DF;

		public int DSS;

        public int ChatContentFrom;

        public int D;

        /// <summary>
        /// Each call returns a new unit. SenderUID goes to playerID, D goes to mBattleDeltaTime,
        /// and mBrrSourceType is always set to 3.
        /// </summary>
        public BattleReportUnit TurnToReportUnitData()
        {
            BattleReportUnit unitData = new BattleReportUnit();
            unitData.mstrBrrColUid = BattleUID;
            unitData.playerID = SenderUID;
            unitData.mBrrSourceType = 3;
            unitData.mBrrColSubType = BattleSubType;
            unitData.mBrrColResult = Result;
            unitData.mBattleDeltaTime = D;
            // When BattleSubType is 0, Attack, AttackGuild, AttackHero, AF and ASS fill the role
            // side and the Defend fields fill the enemy side. Any other value swaps the sides. For
            // example, with 1, mstrBrrColRoleName becomes Defend and mBrrColEnemySolidersSum
            // becomes ASS.
            if (unitData.mBrrColSubType == 0)
            {
                unitData.mstrBrrColRoleName = Attack;
                unitData.mstrBrrColRoleGuildName = AttackGuild;
                unitData.mstrBrrColRoleCmdr = AttackHero;
                unitData.mBrrColRoleFormation = AF;
                unitData.mBrrColRoleSolidersSum = ASS;
                unitData.mstrBrrColEnemyName = Defend;
                unitData.mstrBrrColEnemyGuildName = DefendGuild;
                unitData.mstrBrrColEnemyCmdr = DefendHero;
                unitData.mBrrColEnemyFormation = DF;
                unitData.mBrrColEnemySolidersSum = DSS;
            }
            else
            {
                unitData.mstrBrrColRoleName = Defend;
                unitData.mstrBrrColRoleGuildName = DefendGuild;
                unitData.mstrBrrColRoleCmdr = DefendHero;
                unitData.mBrrColRoleFormation = DF;
                unitData.mBrrColRoleSolidersSum = DSS;
                unitData.mstrBrrColEnemyName = Attack;
                unitData.mstrBrrColEnemyGuildName = AttackGuild;
                unitData.mstrBrrColEnemyCmdr = AttackHero;
                unitData.mBrrColEnemyFormation = AF;
                unitData.mBrrColEnemySolidersSum = ASS;
            }
            return unitData;
        }
    }
}
