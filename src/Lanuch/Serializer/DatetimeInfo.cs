/*
 * Two read-only records: one holds an ID, an opening string, quality, NPC type, a list of option
 * IDs, a closing option and a background string; the other pairs an item ID string with a count.
 * Nothing in either class writes its private fields, so their values come only from Unity
 * serialization.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class DailyAffairsInfo
    {
        [SerializeField]
        private int mID;

        [SerializeField]
        private string mStartSoliloquy;

        [SerializeField]
        private int mQuality;

        [SerializeField]
        private int mNpcType;

        [SerializeField]
        private List<int> mOption;

        [SerializeField]
        private int mOverOption;

        [SerializeField]
        private string mBG;

        public int ID { get { return mID; } }
        public string StartSoliloquy { get { return mStartSoliloquy; } }
        public int Quality { get { return mQuality; } }
        public int NpcType { get { return mNpcType; } }
        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that edits it changes this
        /// record for every later reader.
        /// </summary>
        public List<int> Option { get { return mOption; } }
        public int OverOption { get { return mOverOption; } }
        public string BG { get { return mBG; } }
    }

    [System.Serializable]
    public class DailyWorldTreasureInfo
    {
        [SerializeField]
        private string mItemID;
        [SerializeField]
        private int mNum;
        public string ItemID
        {
            get
            {
                return mItemID;
            }
        }
        public int Num
        {
            get
            {
                return mNum;
            }
        }
    }
}
