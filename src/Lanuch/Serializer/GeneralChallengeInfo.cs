/*
 * Read-only serializable record for one challenge round: round ID, NPC ID, Terrian value, a
 * message and a reward string. It keys on a round rather than on a difficulty and army index as
 * EliteChallengeInfo does.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class GeneralChallengeInfo
    {
        [SerializeField]
        private int mRoundID;
        [SerializeField]
        private int mNpcID;
        [SerializeField]
        private int mTerrian;
        [SerializeField]
        private string mShowMessage;
        [SerializeField]
        private string mReward;

        public int RoundID { get { return mRoundID; } }
        public int NpcID { get { return mNpcID; } }
        public int Terrian { get { return mTerrian; } }
        public string ShowMessage { get { return mShowMessage; } }
        public string Reward { get { return mReward; } }
    }
}
