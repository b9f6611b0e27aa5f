using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 根据时代判断属性上限配置
    /// </summary>
    [Serializable]
    public class PropTopLimitInfo
    {
        /// <summary>
        ///主键
        /// </summary>
        [SerializeField]
        private int mID;

        /// <summary>
        /// 时代编号
        /// </summary>
        [SerializeField]
        private int mEra;
        /// <summary>
        /// 属性加成上限值
        /// </summary>
        [SerializeField]
        private int mPropLimit;
        

        /// <summary>
        /// 主键
        /// </summary>
        public int ID { get { return mID; } }

        /// <summary>
        /// 时代编号
        /// </summary>
        public int Era { get { return mEra; } }
        /// <summary>
        /// 属性加成上限值
        /// </summary>
        public int PropLimit { get { return mPropLimit; } }
    }
}
