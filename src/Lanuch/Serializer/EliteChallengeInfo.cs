/*
 * Read-only serializable record for one challenge entry: difficulty ID, army index, Terrian value,
 * NPC ID, and two strings for a message and a reward.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class EliteChallengeInfo
    {
        [SerializeField]
        private int mDifficultID;
        [SerializeField]
        private int mArmyIndex;
        [SerializeField]
        private int mTerrian;
        [SerializeField]
        private int mNpcID;
        [SerializeField]
        private string mShowMessage;
        /// <summary>
        /// Unlike the item lists in other records here, the reward is a single string; this class
        /// does not split it.
        /// </summary>
        [SerializeField]
        private string mReward;

        public int DifficultID { get { return mDifficultID; } }
        public int ArmyIndex { get { return mArmyIndex; } }
        public int Terrian { get { return mTerrian; } }
        public int NpcID { get { return mNpcID; } }
        public string ShowMessage { get { return mShowMessage; } }
        public string Reward { get { return mReward; } }
    }
}
