using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 科技树配置表类
    /// </summary>
    [Serializable]
    public class ScieTechInfo
    {
        /// <summary>
        /// One node of the technology tree. EraID groups nodes, and Pos and Weight place them
        /// within a branch.
        /// </summary>
        [SerializeField]
        private int sceTechID;//	科技ID
        [SerializeField]
        private string sceTechName;//	科技名称
        [SerializeField]
        private string sceTechIcon;//	科技图片
        [SerializeField]
        private int eraID;//	时代ID
        [SerializeField]
        private int type;//	研究类型
        [SerializeField]
        private int position;//	摆放位置
        [SerializeField]
        private int weight;//	分支权重
        [SerializeField]
        private int level;//	研究等级
        /// <summary>
        /// This is the level of the linked building that the node ties to.
        /// </summary>
        [SerializeField]
        private int buildLevel;//	关联建筑等级
        [SerializeField]
        private int modify;//	修正

        /// <summary>
        /// Unity needs this constructor to deserialize the row.
        /// </summary>
        public ScieTechInfo() { }
        /// <summary>
        ///  科技ID
        /// </summary>
        public int ScieTechID
        {
            get { return sceTechID; }
        }

        /// <summary>
        ///  科技名称
        /// </summary>
        public string ScieTechName
        {
            get { return sceTechName; }
        }

        /// <summary>
        ///  科技图片
        /// </summary>
        public string ScieTechIcon
        {
            get { return sceTechIcon; }
        }

        /// <summary>
        ///  时代ID
        /// </summary>
        public int EraID
        {
            get { return eraID; }
        }

        /// <summary>
        ///  研究类型
        /// </summary>
        public int Type
        {
            get { return type; }
        }

        /// <summary>
        ///  摆放位置
        /// </summary>
        public int Pos
        {
            get { return position; }
        }

        /// <summary>
        ///  分支权重
        /// </summary>
        public int Weight
        {
            get { return weight; }
        }

        /// <summary>
        ///  研究等级
        /// </summary>
        public int Level
        {
            get { return level; }
        }

        /// <summary>
        ///  关联建筑等级
        /// </summary>
        public int BuildLevel
        {
            get { return buildLevel; }
        }

        /// <summary>
        ///  修正
        /// </summary>
        public int Modify
        {
            get { return modify; }
        }
    }
}
