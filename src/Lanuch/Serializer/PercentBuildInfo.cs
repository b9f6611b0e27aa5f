using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 百分比建筑增益表类
    /// </summary>
    [Serializable]
    public class PercentBuildInfo
    {
        /// <summary>
        /// Each row holds one bonus for one building level. The ID and level together identify it.
        /// </summary>
        [SerializeField]
        private int percentBuildID;//		百分比建筑增益ID
        [SerializeField]
        private int buildLevel;//		建筑等级
        /// <summary>
        /// This is a percentage gain, not a flat amount.
        /// </summary>
        [SerializeField]
        private int percent;//		增益值

        public PercentBuildInfo() { }

        /// <summary>
        /// 百分比建筑增益ID
        /// </summary>
        public int PercentBuildID { get { return percentBuildID; } }

        /// <summary>
        /// 建筑等级
        /// </summary>
        public int BuildLevel { get { return buildLevel; } }

        /// <summary>
        /// 增益值
        /// </summary>
        public int Percent { get { return percent; } }
    }
}
