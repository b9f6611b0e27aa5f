/*
 * Serializable Unity record that pairs an era and index with a vitality count and a reward; every
 * property is read-only, and Reward stays a raw string that this class does not parse.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class VitalityRewardInfo
    {
        [SerializeField]
        private int mEra;

        [SerializeField]
        private int mIndex;

        [SerializeField]
        private int mVitalityCount;

        [SerializeField]
        private string mReward;

        public int Era
        {
            get { return mEra; }
        }

        public int Index
        {
            get { return mIndex; }
        }

        public int VitalityCount
        {
            get { return mVitalityCount; }
        }

        public string Reward
        {
            get { return mReward; }
        }
    }
}
