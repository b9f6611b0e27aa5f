using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 威望等级配置表类
    /// </summary>
    [Serializable]
    public class PrestigeLevelInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SerializeField]
        private int id;
        /// <summary>
        /// 威望等级
        /// </summary>
        [SerializeField]
        private int level;
        /// <summary>
        /// 最大威望值
        /// </summary>
        [SerializeField]
        private int maxPrestige;
        /// <summary>
        /// 属性奖励包ID集合
        /// </summary>
        [SerializeField]
        private string propPackID;

        /// <summary>
        /// Unity needs this constructor to deserialize the row.
        /// </summary>
        public PrestigeLevelInfo() { }

        /// <summary>
        /// 主键
        /// </summary>
        public int ID
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// 威望等级
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// 最大威望值
        /// </summary>
        public int MaxPrestige
        {
            get
            {
                // This is the prestige needed to fill the level, and so the cap for that level.
                return maxPrestige;
            }
        }

        /// <summary>
        /// 威望局领取奖励的属性奖励包ID集合
        /// </summary>
        public string PropPackID
        {
            get
            {
                // This is a raw string holding a set of IDs, so callers split it themselves.
                return propPackID;
            }
        }
    }
}
