/*
 * A deserialized miracle upgrade row keyed by ID. It records the current level and duration, the
 * level and time after upgrading, an Era and an Index, a TypeLvl, an EnemyID, and an AddBuff
 * string. The cost is an II_ItemInfo list. All values are set by Unity when the table loads and
 * are exposed through read-only getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class MiracleUpgradeInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mTypeLvl;
        [SerializeField]
        private int mIndex;
        [SerializeField]
        private int mEra;
        /// <summary>
        /// CurrentLvl and UpgradeLvl are stored separately, so one row describes a single step from
        /// one level to the next.
        /// </summary>
        [SerializeField]
        private int mCurrentLvl;
        [SerializeField]
        private int mUpgradeLvl;
        [SerializeField]
        private int mCurrentDuration;
        [SerializeField]
        private int mUpgradeTime;
        [SerializeField]
        private string mAddBuff;
        [SerializeField]
        private int mEnemyID;
        [SerializeField]
        private List<II_ItemInfo> mUpgradeCost;

        public int ID { get { return mID; } }
        public int TypeLvl { get { return mTypeLvl; } }
        public int Index { get { return mIndex; } }
        public int Era { get { return mEra; } }
        public int CurrentLvl { get { return mCurrentLvl; } }
        public int UpgradeLvl { get { return mUpgradeLvl; } }
        public int CurrentDuration { get { return mCurrentDuration; } }
        public int UpgradeTime { get { return mUpgradeTime; } }
        public string AddBuff { get { return mAddBuff; } }
        public int EnemyID { get { return mEnemyID; } }
        /// <summary>
        /// Returns the stored cost list itself; changes made through it persist in the loaded row.
        /// </summary>
        public List<II_ItemInfo> UpgradeCost { get { return mUpgradeCost; } }
    }
}
