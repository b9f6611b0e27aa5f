/*
 * Pairs a terrain code with the battle-loss line shown for it. Both are stored as serialized
 * private fields and exposed through get-only properties.
 */
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 战损台词配置
    /// </summary>
    [Serializable]
    public class PreLoseInfo
    {
        /// <summary>
        /// 地形
        /// </summary>
        [SerializeField]
        private int terrain;

        /// <summary>
        /// 战损内容
        /// </summary>
        [SerializeField]
        private string preLoseDes;

        /// <summary>
        /// Empty constructor, so Unity can create the row and then fill terrain and preLoseDes
        /// itself.
        /// </summary>
        public PreLoseInfo() { }

        /// <summary>
        /// 地形
        /// </summary>
        public int Terrain
        {
            get
            {
                return terrain;
            }
        }

        /// <summary>
        /// 战损内容
        /// </summary>
        public string PreLoseDes
        {
            get
            {
                return preLoseDes;
            }
        }
    }
}
