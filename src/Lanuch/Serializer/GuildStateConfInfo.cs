/*
 * Holds guild state configuration and parses a compact upgrade rule string. GuildStateConfInfo is
 * a read-only record of era, levels, limits, counts and texts, plus one UpgradeAttckGuild and an
 * II_ItemInfo limit. UpgradeAttckGuild is the one type in this file built by a constructor: it
 * splits its string on ';' and turns each non-empty piece into an UpgradeGuildItemInfo, which
 * splits that piece on ':' into a guild level and an EliCount.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class GuildStateConfInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mOpenEra;
        [SerializeField]
        private int mGuildLevel;
        [SerializeField]
        private int upgradeNextToLimit;
        [SerializeField]
        private int mUpgradeFamousCityCount;
        [SerializeField]
        private int mGuildState;
        [SerializeField]
        private int mRankLimit;
        [SerializeField]
        private UpgradeAttckGuild mUpgradeAttckGuild;
        [SerializeField]
        private int mDowngradeFamousCityCount;
        [SerializeField]
        private int mGuildMemberAdd;
        [SerializeField]
        private string mDesc;
        [SerializeField]
        private string mIcon;
        [SerializeField]
        private string mPlayerEffect;
        [SerializeField]
        private II_ItemInfo mFamousLevelLimit;
        public int ID { get { return mID; } }
        public int OpenEra { get { return mOpenEra; } }
        public int GuildLevel { get { return mGuildLevel; } }
        public int UpgradeNextToLimit { get { return upgradeNextToLimit; } }
        public int UpgradeFamousCityCount { get { return mUpgradeFamousCityCount; } }
        public int GuildState { get { return mGuildState; } }
        public int RankLimit { get { return mRankLimit; } }
        public UpgradeAttckGuild UpgradeAttckGuild { get { return mUpgradeAttckGuild; } }
        public int DowngradeFamousCityCount { get { return mDowngradeFamousCityCount; } }
        public int GuildMemberAdd { get { return mGuildMemberAdd; } }
        public string Desc { get { return mDesc; } }
        public string Icon { get { return mIcon; } }
        public string PlayerEffect { get { return mPlayerEffect; } }
        public II_ItemInfo FamousLevelLimit { get { return mFamousLevelLimit; } }
    }
    [System.Serializable]
    public class UpgradeAttckGuild
    {
        [SerializeField]
        private int mID;
        /// <summary>
        /// Initialized at declaration so SetItem can Clear and Add from the constructor without a
        /// null check.
        /// </summary>
        [SerializeField]
        private List<UpgradeGuildItemInfo> lstUpgradeGuildItemInfo = new List<UpgradeGuildItemInfo>();
        /// <summary>
        /// Builds the rule list at construction: for example (4, "1:3;2:5;") gives ID 4 and two
        /// items, with the empty piece after the final ';' skipped.
        /// </summary>
        public UpgradeAttckGuild(int id, string strItemList)
        {
            mID = id;
            SetItem(strItemList);
        }

        public int ID { get { return mID; } }
        public List<UpgradeGuildItemInfo> List { get { return lstUpgradeGuildItemInfo; } }

        /// <summary>
        /// True only when the list exists and holds at least one item; an input string made only of
        /// separators yields false.
        /// </summary>
        public bool HasItem()
        {
            if (lstUpgradeGuildItemInfo != null && lstUpgradeGuildItemInfo.Count > 0)
            {
                return true;
            }

            return false;
        }

        private void SetItem(string table)
        {
            // Clearing first means each call rebuilds the list from the given string alone instead
            // of appending to earlier items.
            lstUpgradeGuildItemInfo.Clear();
            string[] Targetstr = table.Split(';');
            if (Targetstr != null && Targetstr.Length > 0)
            {
                string strStrUpgradeGuildItemInfo = string.Empty;
                for (int i = 0; i < Targetstr.Length; i++ )
                {
                    strStrUpgradeGuildItemInfo = Targetstr[i];
                    // Only empty pieces are skipped; a piece such as " " or "abc" still becomes an
                    // item whose fields are both 0.
                    if (!string.IsNullOrEmpty(strStrUpgradeGuildItemInfo))
                        lstUpgradeGuildItemInfo.Add(new UpgradeGuildItemInfo(strStrUpgradeGuildItemInfo));
                }
            }
        }
    }

    [System.Serializable]
    public class UpgradeGuildItemInfo
    {
        [SerializeField]
        private int mEliCount;
        [SerializeField]
        private int mGuildLevel;

        /// <summary>
        /// Parses one "level:count" piece. "3:7" gives GuildLevel 3 and EliCount 7; "3:x" gives
        /// GuildLevel 3 and EliCount 0 because a failed TryParse writes 0; "3:7:1" or "3" has the
        /// wrong part count and leaves both at 0.
        /// </summary>
        public UpgradeGuildItemInfo(string strUpgradeGuildItemInfo)
        {
            if (string.IsNullOrEmpty(strUpgradeGuildItemInfo))
                return;
            string[] strTemp = strUpgradeGuildItemInfo.Split(':');
            if (strTemp.Length == 2)
            {
                int value = 0;
                // Reusing value is harmless: TryParse always overwrites it, with 0 on failure, so
                // no number carries over from the first part.
                int.TryParse(strTemp[0], out value);
                mGuildLevel = value;
                int.TryParse(strTemp[1], out value);
                mEliCount = value;
            }
        }

        public int EliCount { get { return mEliCount; } }
        public int GuildLevel { get { return mGuildLevel; } }
    }
}
