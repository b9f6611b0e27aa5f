/*
 * Holds the achievement rows of the player's "AchievementRec" record. ReadItemData fills one
 * AchievementData per row from that row's VarStore.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One achievement of "AchievementRec": id, stage, state and progress towards the stage.
    /// </summary>
    public class AchievementData
    {
        public int nID { get; private set; }
        public int nStage { get; private set; }
        public AchievementState eState { get; private set; }
        public long lProgress { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The read position is reset so the columns are always read from the first one. The
            // reads must follow the column order: three ints, then a 64-bit progress.
            varStore.Position = 0;
            nID = varStore.GetInt();
            nStage = varStore.GetInt();
            eState = (AchievementState)varStore.GetInt();
            lProgress = varStore.GetInt64();
        }
    }

    public class AchievementRecord : Record<AchievementData>
    {
        public AchievementRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_ACHIEVEMENTREC)
        {
        }

        protected override void ReadItemData(int row, AchievementData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
