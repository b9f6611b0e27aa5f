/*
 * Describes one asset to load on entering a city: a load type code plus the asset's name and path.
 * Each is held in a serialized private field and exposed read-only.
 */
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 进入城池配置
    /// </summary>
    [Serializable]
    public class PreEnTryCityInfo
    {
        [SerializeField]
        private int loadType;//加载类型
        [SerializeField]
        private string assetName;//加载名称
        [SerializeField]
        private string assetPath;//加载路径

        /// <summary>
        /// Leaves all fields at their defaults; values come only from Unity deserialization.
        /// </summary>
        public PreEnTryCityInfo() { }

        /// <summary>
        /// 加载类型
        /// </summary>
        public int LoadType
        {
            get
            {
                return loadType;
            }
        }

        /// <summary>
        /// 要加载模型名称
        /// </summary>
        public string AssetName
        {
            get
            {
                return assetName;
            }
        }

        /// <summary>
        /// 加载路径
        /// </summary>
        public string AssetPath
        {
            get
            {
                return assetPath;
            }
        }
    }
}
