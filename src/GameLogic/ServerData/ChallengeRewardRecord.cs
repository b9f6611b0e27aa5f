/*
 * Holds the rows of "challenge_reward_rec", each filled into a ChallengeRewardData giving a
 * challenge id and its reward state.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One row of "challenge_reward_rec": a challenge and whether its reward was taken.
    /// </summary>
    public class ChallengeRewardData
    {
        public int ChallengeID { get; private set; }
        public int RewardState { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The read position is reset, then the two int columns are read in order.
            varStore.Position = 0;
            ChallengeID = varStore.GetInt();
            RewardState = varStore.GetInt();
        }
    }

    public class ChallengeRewardRecord : Record<ChallengeRewardData>
    {
        public ChallengeRewardRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.CHALLENGE_REWARD_REC)
        {
        }

        protected override void ReadItemData(int row, ChallengeRewardData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
