using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One challenge of "challenge_rec": its type, the stage reached, the count done today and the army out on it.
    /// </summary>
    public class ChallengeData
    {
        public int ChallengeType { get; private set; }
        public int mCurIndex;
        public int ChallengeCount { get; private set; }
        public string PlayerArmyUID { get; private set; }
        public long ChallengeStartTime { get; private set; }
        public ChallengeState ChallengeState { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            ChallengeType = varStore.GetInt();
            mCurIndex = varStore.GetInt();
            ChallengeCount = varStore.GetInt();
            PlayerArmyUID = varStore.GetString();
            ChallengeStartTime = varStore.GetInt64();
            ChallengeState = (ChallengeState)varStore.GetInt();
        }
    }

    public class ChallengeRecord : Record<ChallengeData>
    {
        public ChallengeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CHALLENGE_REC)
        {
        }

        protected override void ReadItemData(int row, ChallengeData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// True when a row has this challenge type.
        /// </summary>
        public bool HasChallenge(int challengeType)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ChallengeType == challengeType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first row of this challenge type, or null.
        /// </summary>
        public ChallengeData GetChallengeData(int challengeType)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ChallengeType == challengeType)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }
}
