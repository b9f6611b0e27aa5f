/*
 * Read-only serializable record for one upgrade step: an ID and era, the current level and
 * duration, the level reached by upgrading, a buff string, an enemy ID, and the cost as a list of
 * II_ItemInfo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class FamousCityUpgradeInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mEra;
        [SerializeField]
        private int mCurrentLvl;
        [SerializeField]
        private int mCurrentDuration;
        [SerializeField]
        private int mUpgradeLvl;
        [SerializeField]
        private string mAddBuff;
        [SerializeField]
        private int mEnemyID;
        [SerializeField]
        private List<II_ItemInfo> mUpgradeCost;

        public int ID { get { return mID; } }
        public int Era { get { return mEra; } }
        public int CurrentLvl { get { return mCurrentLvl; } }
        public int CurrentDuration { get { return mCurrentDuration; } }
        public int UpgradeLvl { get { return mUpgradeLvl; } }
        public string AddBuff { get { return mAddBuff; } }
        public int EnemyID { get { return mEnemyID; } }
        /// <summary>
        /// Returns the cost list itself; callers that modify it change this record for every later
        /// reader.
        /// </summary>
        public List<II_ItemInfo> UpgradeCost { get { return mUpgradeCost; } }
    }
}
