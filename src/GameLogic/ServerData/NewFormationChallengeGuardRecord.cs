using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One guard of "challenge_guard_rec": the NPC army and whether it was defeated (1).
    /// </summary>
    public class NewFormationChallengeGuardData
    {
        public int NPCArmyID { get; private set; }
        public int NPCIsDefeated { get; private set; }

        /// <summary>
        /// A copy that keeps the guard's state when the record changes the row.
        /// </summary>
        public NewFormationChallengeGuardData Clone()
        {
            return (NewFormationChallengeGuardData)MemberwiseClone();
        }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            NPCArmyID = varStore.GetInt();
            NPCIsDefeated = varStore.GetInt();
        }
    }

    public class NewFormationChallengeGuardRecord : Record<NewFormationChallengeGuardData>
    {
        public NewFormationChallengeGuardRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.CHALLENGE_GUARD_REC)
        {
        }

        protected override void ReadItemData(int row, NewFormationChallengeGuardData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
